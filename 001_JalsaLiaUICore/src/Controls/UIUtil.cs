/*
 * Static helpers for walking the WPF visual tree and for addressing DataGrid rows and cells by
 * number. The first four methods pass straight through to WPFUIUtil. The DataGrid helpers use an
 * item index for rows and DisplayIndex for columns. When a row or cell container does not exist
 * yet, they scroll the grid so that one is created and then ask again. Lookups that fail return
 * null or -1 and do not throw; the exception is getColumnIndex, which reads the column directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JalsaLia.UI.Core.Util;

namespace JalsaLia.UI.Core.Controls {
    /// <summary>
    /// UI操作ユーティリティクラス。
    /// </summary>
    public static class UIUtil {

        /// <summary>
        /// 指定されたDependencyObjectから、指定した型を最初に見つける。
        /// </summary>
        /// <typeparam name="Type">型</typeparam>
        /// <param name="target">DependencyObject</param>
        /// <returns>指定された型に一致した場合、オブジェクト、それ以外の場合はnull</returns>
        public static Type getChildDependencyObject<Type>(DependencyObject target) where Type : DependencyObject {
            // Delegates the downward search for the first descendant of the requested type to
            // WPFUIUtil; the result is null when none matches.
            return WPFUIUtil.GetChildDependencyObject<Type>(target);
        }

        /// <summary>
        /// 指定されたDependencyObjectから、指定した型を最初に見つける。
        /// </summary>
        /// <typeparam name="Type">型</typeparam>
        /// <param name="target">DependencyObject</param>
        /// <returns>指定された型に一致した場合、オブジェクト、それ以外の場合はnull</returns>
        public static Type getParentDependencyObject<Type>(DependencyObject target) where Type : DependencyObject {
            // Delegates the upward search for the nearest ancestor of the requested type to
            // WPFUIUtil.
            return WPFUIUtil.GetParentDependencyObject<Type>(target);
        }
        /// <summary>
        /// 親のUIを取得する
        /// </summary>
        /// <param name="child">現在のUI</param>
        /// <returns>親のUI</returns>
        public static DependencyObject getParentObject(this DependencyObject child) {
            // Extension form of WPFUIUtil.GetParentObject for a single step up from a child
            // element.
            return WPFUIUtil.GetParentObject(child);
        }
        /// <summary>
        /// データ表示箇所のUIを取得する
        /// </summary>
        /// <param name="itemscontrol">リストビュー</param>
        /// <param name="obj">データ</param>
        /// <returns>データ表示箇所のUI</returns>
        public static DependencyObject getContainerFormObject(this ItemsControl itemscontrol, object obj) {
            // Returns whatever WPFUIUtil.GetContainerFormObject yields for the data object within
            // the given ItemsControl.
            return WPFUIUtil.GetContainerFormObject(itemscontrol, obj);
        }












        #region データグリッド操作関連

        #region Cell取得関連
        /// <summary>
        /// 指定の行列に対応する DataGridCell を返す
        /// </summary>
        /// <param name="grid">DataGird</param>
        /// <param name="row">行</param>
        /// <param name="column">列</param>
        /// <returns>指定箇所に対応したDataGridCell</returns>
        public static DataGridCell getCell(this DataGrid grid, int row, int column) {
            // The column argument is a display index, but ContainerFromIndex uses the cell's
            // position in the Columns collection. The first fetch is therefore accepted only if
            // its DisplayIndex matches. Otherwise every position is scanned, for example after the
            // user reorders columns so that collection index 0 is shown at display 2.
            if (grid == null) return null;
            // 行を指定して行情報を取得する
            DataGridRow dataGridRow = grid.getRow(row);
            if (dataGridRow != null) {
                // 行要素から、セル全体をラップする DataGridCellsPresenter を取得
                DataGridCellsPresenter presenter = getChildDependencyObject<DataGridCellsPresenter>(dataGridRow);
                if (presenter != null) {
                    // セル位置を指定してセル情報を取得する
                    DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                    // A null container usually means the column has not been generated yet.
                    // Scrolling the row and that column into view creates it before retrying. The
                    // range check keeps ColumnFromDisplayIndex inside the column count.
                    if (cell == null && column < grid.getColumnsCount()) {
                        grid.ScrollIntoView(dataGridRow, grid.ColumnFromDisplayIndex(column));
                        cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);

                    }
                    if (cell != null && cell.getColumnIndex() == column) {
                        return cell;
                    } else {
                        // 順・逆順両対応の為列全部検索する。（遅いかも・・・）
                        for (int n = 0; n < grid.getColumnsCount(); n++) {
                            cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(n);
                            if (cell == null) {
                                // Scrolls to the column shown at the requested display index.
                                grid.ScrollIntoView(dataGridRow, grid.ColumnFromDisplayIndex(column));
                                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(n);

                            }
                            if (cell != null && cell.getColumnIndex() == column) {
                                return cell;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 指定セルを DataGridCell を返す
        /// </summary>
        /// <param name="info">DataGrid セル情報</param>
        /// <returns>指定箇所に対応したDataGridCell</returns>
        public static DataGridCell getCell(this DataGridCellInfo info) {
            // Without both a column and an item there is no cell to resolve, so null is returned.
            // Otherwise the column's content element for that item is found, and the walk goes up
            // from it to the enclosing DataGridCell.
            if (info.Column == null) {
                return null;
            }
            if (info.Item == null) {
                return null;
            }
            return getParentDependencyObject<DataGridCell>(info.Column.GetCellContent(info.Item));
        }
        #endregion

        #region Row取得関連

        /// <summary>
        /// 指定 DataGridCell の行を返す
        /// </summary>
        /// <param name="cell">DataGridCell</param>
        /// <returns>指定箇所の対応したDataGridRow</returns>
        public static DataGridRow getRow(this DataGridCell cell) {
            // A cell's row is its nearest DataGridRow ancestor; a null cell gives null.
            if (cell == null) return null;
            return getParentDependencyObject<DataGridRow>(cell);
        }
        /// <summary>
        /// 指定番目の行を返す
        /// </summary>
        /// <param name="grid">DataGrid</param>
        /// <param name="index">指定行</param>
        /// <returns>指定箇所の対応したDataGridRow</returns>
        public static DataGridRow getRow(this DataGrid grid, int index) {
            if (grid == null) return null;
            // ContainerFromIndex gives null for rows that are not generated. When the index is
            // below the item count, the item is scrolled into view and the lookup is tried again.
            // The result can still be null.
            DataGridRow dataGridRow = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (dataGridRow == null && index < grid.getRowsCount()) {
                grid.ScrollIntoView(grid.Items[index]);
                dataGridRow = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);

            }
            // CurrentCellのindexが0以上でなおかつ存在する前提で取り出しているのでNullは想定されない。

            return dataGridRow;
        }
        #endregion

        #region index取得関連
        /// <summary>
        /// DataGridRowからインデックスを取得
        /// </summary>
        /// <param name="grid">データグリッド</param>
        /// <param name="row">指定DataGridRow</param>
        /// <returns>行番号</returns>
        public static int getRowIndex(this DataGrid grid, DataGridRow row) {
            if (grid != null) {
                try {
                    // IndexFromContainer gives the row's item index in this grid. Any exception is
                    // shown in a message box, and -1 is returned, the same as for a null grid.
                    return grid.ItemContainerGenerator.IndexFromContainer(row);
                } catch (Exception e) {
                    MessageBox.Show(e.Message);
                }

            }
            return -1;
        }
        /// <summary>
        /// DataGridRowから行番号を取得
        /// </summary>
        /// <param name="row">指定DataGridRow</param>
        /// <returns>行番号</returns>
        public static int getRowIndex(this DataGridRow row) {
            if (row != null) {
                // The owning grid is found by walking up from the row, so callers need not know
                // it.
                var grid = getParentDependencyObject<DataGrid>(row);
                if (grid != null) {
                    return grid.getRowIndex(row);
                }
            }
            return -1;
        }



        /// <summary>
        /// 行番号を取得
        /// </summary>
        /// <param name="cell">指定セル</param>
        /// <returns>行番号</returns>
        public static int getRowIndex(this DataGridCell cell) {
            // The chain runs from the cell to its row, then to its grid, then to the index; a
            // missing link at any step gives -1.
            if (cell != null) {
                var row = cell.getRow();
                if (row != null) {
                    return row.getRowIndex();
                }
            }
            return -1;
        }
        /// <summary>
        /// 行番号を取得
        /// </summary>
        /// <param name="grid">DataGrid</param>
        /// <param name="cell">指定セル</param>
        /// <returns>行番号</returns>
        public static int getRowIndex(this DataGrid grid, DataGridCell cell) {
            if (grid != null) {
                // Uses the given grid instead of searching for one, but still needs the cell's
                // row; a cell with no row gives -1.
                var row = cell.getRow();
                if (row != null) {
                    return grid.getRowIndex(row);
                }
            }
            return -1;
        }

        /// <summary>
        /// DataColumn表示順を返す
        /// </summary>
        /// <param name="info">DataGridCellInfo</param>
        /// <returns>DataColumn表示順</returns>
        public static int getColumnIndex(this DataGridCellInfo info) {
            // Returns DisplayIndex, the on-screen order, not the index in the Columns collection;
            // the two differ after columns are reordered.
            return info.Column.DisplayIndex;
        }
        /// <summary>
        /// DataColumn表示順を返す
        /// </summary>
        /// <param name="cell">DataGridCell</param>
        /// <returns>DataColumn表示順</returns>
        public static int getColumnIndex(this DataGridCell cell) {
            // Wrapping the cell in a DataGridCellInfo is how the cell's column is reached.
            return new DataGridCellInfo(cell).getColumnIndex();
        }
        #endregion

        #region Count取得関連

        /// <summary>
        /// DataGridの行数を返す
        /// </summary>
        /// <param name="grid">DataGrid</param>
        /// <returns>DataGridの行数</returns>
        public static int getRowsCount(this DataGrid grid) {
            // Counts the Items view. When the grid allows adding rows, the new-item placeholder is
            // part of Items and so is counted.
            return grid.Items.Count;
        }

        /// <summary>
        /// DataGridCellの列数を返す
        /// </summary>
        /// <param name="grid">DataGrid</param>
        /// <returns>DataGridCellの列数</returns>
        public static int getColumnsCount(this DataGrid grid) {
            // Counts every column in the Columns collection, including collapsed ones, so
            // navigation bounds include hidden columns.
            return grid.Columns.Count;
        }
        #endregion

        #endregion

    }
}
