/*
 * A DataGrid subclass that keeps the user editing while moving between cells. Whenever the current
 * cell changes, it tries to begin editing and moves focus into the editor inside the cell. A cell
 * style, installed in the constructor, hooks PreviewKeyDown on every cell so that Enter, Tab and
 * the arrow keys commit the edit and jump to the next editable cell, skipping read-only cells and
 * wrapping at row or grid ends. Before doing that, keys that the inner TextBox, ComboBox or
 * calendar needs are left to them. The rightflg field ties the two right-click handlers to
 * CellEditEnding so that a right-click does not end an edit. All row and column positions come
 * from UIUtil extensions: item index for rows, DisplayIndex for columns.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace JalsaLia.UI.Core.Controls {
    /// <summary>
    /// 法務専用DataGridクラス。
    /// </summary>
    public class LegalDataGrid : DataGrid {

        /// <summary>
        /// Set by the tunnelling preview right-click handler and cleared by the bubbling
        /// right-click handler or by CellEditEnding. While it is true, an edit ending is cancelled,
        /// so a right-click keeps the cell in edit mode.
        /// </summary>
        private bool rightflg;

        /// <summary>
        /// イベントハンドラを登録。
        /// </summary>
        public LegalDataGrid() {

            // リードオンリ時のセルの配色を指定
            var brush = new SolidColorBrush(Colors.LightGray);

            // LostKeyboardFocus bubbles, so the grid sees focus loss from controls inside its
            // cells, including ComboBox editors.
            this.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(LostKeyboardFocusdHandler);
            // An implicit style for DataGridCell placed in the grid's own resources. Cells in this
            // grid find it before any outer implicit DataGridCell style, and because it has no
            // BasedOn, an outer style is not merged in.
            var st = new Style();
            st.TargetType = typeof(DataGridCell);
            //セルの入力イベント
            st.Setters.Add(new EventSetter(UIElement.PreviewKeyDownEvent, new KeyEventHandler(PreviewKeyDownHandler)));
            //リードオンリ時のセルの配色を指定
            var tr = new Trigger();
            // The trigger applies only while a cell's IsReadOnly is true. Such cells get a light
            // gray background, black text and zero margin, padding and border.
            tr.Property = DataGridCell.IsReadOnlyProperty;
            tr.Value = true;
            tr.Setters.Add(new Setter(BackgroundProperty, brush));
            tr.Setters.Add(new Setter(MarginProperty, new Thickness(0)));
            tr.Setters.Add(new Setter(PaddingProperty, new Thickness(0)));
            tr.Setters.Add(new Setter(BorderThicknessProperty, new Thickness(0)));
            tr.Setters.Add(new Setter(ForegroundProperty, new SolidColorBrush(Colors.Black)));
            st.Triggers.Add(tr);
            // Keying the style by the target type is what makes it implicit: no cell needs to
            // reference it by name.
            this.Resources.Add(typeof(DataGridCell), st);

            // This handler is what puts each newly current cell into edit mode. The key handler
            // below relies on that, because it treats any cell that is not editing as untouchable.
            this.CurrentCellChanged += new EventHandler<EventArgs>(CurrentCellChangedHandler);

            // One brush object is shared by both grid-line properties.
            var gridbrush = new SolidColorBrush(Colors.DarkGray);
            this.HorizontalGridLinesBrush = gridbrush;
            this.VerticalGridLinesBrush = gridbrush;

            // The selection and load handlers both scroll the selected row into view: the
            // selection handler once the grid is loaded, and the load handler for a selection made
            // before the grid was loaded.
            this.SelectionChanged += new SelectionChangedEventHandler(SelectionChangedHandler);
            this.Loaded += new RoutedEventHandler(LoadedHandler);

            // The preview (tunnelling) event fires before the bubbling MouseRightButtonDown. Any
            // CellEditEnding raised between them sees rightflg set to true.
            this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(PreviewMouseRightButtonDownHandler);
            this.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(CellEditEndingHandler);
            this.MouseRightButtonDown += new MouseButtonEventHandler(MouseRightButtonDownHandler);

        }

        /// <summary>
        /// 右クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseRightButtonDownHandler(object sender, MouseButtonEventArgs e) {
            // The click has passed through the grid, so later edit endings are no longer treated
            // as caused by the right-click.
            rightflg = false;
        }

        /// <summary>
        /// 右クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewMouseRightButtonDownHandler(object sender, MouseButtonEventArgs e) {
            // Marks the start of a right-click before child elements react to it.
            rightflg = true;
        }

        /// <summary>
        /// 右クリックだったら編集モードに入らない
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CellEditEndingHandler(object sender, DataGridCellEditEndingEventArgs e) {
            // Cancelling keeps the cell in edit mode. The flag is cleared so that only the first
            // edit ending during this click is blocked.
            if (rightflg) {
                e.Cancel = true;
                rightflg = false;
            }

        }


        /// <summary>
        /// ロードされた時に以前選択されていた行へスクロールさせる。
        /// </summary>
        /// <param name="sender">イベント駆動元</param>
        /// <param name="e">イベント引数</param>
        private void LoadedHandler(object sender, RoutedEventArgs e) {
            // Exceptions from layout or scrolling are swallowed, so a failure here never stops the
            // grid from loading.
            try {
                // Runs only when visible and something is selected. UpdateLayout first brings the
                // row containers up to date so that ScrollIntoView has a laid-out grid to work on.
                if (IsVisible && SelectedItem != null)
                {
                    UpdateLayout();
                    ScrollIntoView(SelectedItem);
                }
            } catch { }

        }

        /// <summary>
        /// 選択行一番上表示
        /// </summary>
        /// <param name="sender">イベント駆動元</param>
        /// <param name="e">イベント引数</param>
        private void SelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // IsLoaded keeps this from scrolling before the grid exists on screen; the Loaded
                // handler covers that case. Errors are swallowed, as in the Loaded handler.
                if (e.AddedItems != null && SelectedItem != null && IsVisible && IsLoaded )
                {
                    UpdateLayout();
                    ScrollIntoView(SelectedItem);
                }
            }catch{}
        }

        /// <summary>
        /// フォーカスが外れた時に編集モードから抜ける。<br/>
        /// コンボボックスがキーボードフォーカスを失った時に、編集モードから抜ける。
        /// </summary>
        /// <param name="sender">イベント駆動元</param>
        /// <param name="e">イベント引数</param>
        private void LostKeyboardFocusdHandler(object sender, KeyboardFocusChangedEventArgs e) {

            // Acts only when the element losing focus is a ComboBox. Moving into one of its own
            // ComboBoxItems means the drop-down list is being used, so editing continues. Editable
            // combos are left alone as well.
            var cb = e.OldFocus as ComboBox;
            if (cb != null) {

                var newItem = e.NewFocus as ComboBoxItem;
                if (newItem == null && !cb.IsEditable) {
                    // Walks up from the combo to its DataGridCell and leaves edit mode there, so
                    // focus leaving a non-editable combo for anything other than its list ends the
                    // cell edit.
                    var cell = UIUtil.getParentDependencyObject<DataGridCell>(cb);
                    cell.IsEditing = false;
                }
            }
        }

        /// <summary>
        /// セルのフォーカスが変わったら自動的に編集モードに入り、<br/>
        /// コントロールのFocusを取る。
        /// </summary>
        /// <param name="sender">イベント駆動元</param>
        /// <param name="e">イベント引数</param>
        private void CurrentCellChangedHandler(object sender, EventArgs e) {

            // BeginEdit returns false when the cell cannot edit, for example when it is read-only,
            // and then nothing is focused. On success the editor inside the cell is located from
            // CurrentCell through the UIUtil extension.
            if (this.BeginEdit()) {
                var cell = this.CurrentCell.getCell();
                if (cell == null) return;

                // A TextBox is focused first. An editable ComboBox contains one, so this also
                // focuses the text part of an editable combo.
                var tb = UIUtil.getChildDependencyObject<TextBox>(cell);
                if (tb != null) {
                    tb.Focus();
                }

                // A non-editable ComboBox takes focus away from any TextBox found above and opens
                // its drop-down at once. The early return skips the DatePicker step.
                var cb = UIUtil.getChildDependencyObject<ComboBox>(cell);
                if (cb != null && !cb.IsEditable) {
                    cb.Focus();
                    cb.IsDropDownOpen = true;
                    return;
                }

                // For a DatePicker, focus goes to its inner TextBox and the IME is switched off,
                // so a date is typed directly and not through the input method.
                var dp = UIUtil.getChildDependencyObject<DatePicker>(cell);
                if (dp != null) {
                    tb = UIUtil.getChildDependencyObject<TextBox>(dp);
                    tb.Focus();

                    InputMethod.SetPreferredImeState(tb, InputMethodState.Off);
                }
            }
        }

        /// <summary>
        /// キーボード入力の衝突回避処理。<br/>
        /// マウスクリック編集モードに入った時も対象。<br/>
        /// <br/>
        /// ・TextBoxからのEnterは改行としてみなし、セル移動しない。<br/>
        ///   但し、CTRLキーが同時押され、単一行の時はEnterイベント処理する。<br/>
        /// ・上下キーはComboBoxに対してイベント処理を行わない。<br/>
        /// ・TextBoxからのEnterはすべてのキーが入力可能な場合にセルが移動しない。<br/>
        /// ・TextBoxから左右キーはComboBoxに対してイベント処理を行わない。<br/>
        /// </summary>
        /// <param name="sender">イベント駆動元</param>
        /// <param name="e">イベント引数</param>
        private void PreviewKeyDownHandler(object sender, KeyEventArgs e) {

            // Sender is the DataGridCell because the handler is attached through the cell style's
            // EventSetter. OriginalSource is the element inside the cell that actually has the
            // key, and the casts below classify it as a list item, text box, combo or calendar
            // day.
            var cell = sender as DataGridCell;
            var info = new DataGridCellInfo(cell);

            if (cell != null) {
                var index = cell.getRowIndex();
                var cindex = cell.getColumnIndex();

                var item = e.OriginalSource as ComboBoxItem;
                var tb = e.OriginalSource as TextBox;
                var cb = e.OriginalSource as ComboBox;
                var dayBtn = e.OriginalSource as CalendarDayButton;

                //TextBoxからのEnterは他優先、編集モードのみ
                if (tb != null && tb.AcceptsReturn && e.Key == Key.Return && (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control) {
                    return;
                }
                var isDropDown = false;
                // A key from a TextBox inside an editable ComboBox is its text part. isDropDown
                // records that for the Up/Down cases. While the list is open, Up/Down belong to
                // the combo. cb is then cleared so that the rest of the method treats the source
                // as a plain TextBox.
                if (tb != null && cb == null) {
                    cb = UIUtil.getChildDependencyObject<ComboBox>(cell);
                    if (cb != null && cb.IsEditable) {
                        isDropDown = true; //上下スクロール＿Tabで抜ける
                        if (cb.IsDropDownOpen) {
                            if (e.Key == Key.Up || e.Key == Key.Down) {
                                return;
                            }
                        }
                    }
                    cb = null;
                }
                //コンボがドロップダウン時は、他優先
                if (cb != null && e.Key == Key.Down && cb.IsDropDownOpen) {
                    return;
                }
                // Inside an open drop-down list, Up and Down move between items and are not grid
                // navigation.
                if (item != null) {
                    if (e.Key == Key.Up || e.Key == Key.Down) { //上下キーは他優先
                        return;
                    }
                }
                // Arrow keys on a calendar day button move within the DatePicker's calendar.
                if (dayBtn != null) {
                    if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right) { //上下キーは他優先
                        return;
                    }

                }

                //readonlyは事前に取得、他優先、編集モードのみ
                if (!cell.IsEditing) {
                    e.Handled = true; //通知しない

                    return;

                }

                // From here, cell means the target cell. Only a branch that finds a target makes
                // the method commit and move at the end; a null target leaves the key to the
                // focused control.
                cell = null;
                switch (e.Key) {
                    case Key.Return: //↑下,Enter、Shift＋↑↓
                        // Enter on a list item first commits that item's Content as the combo's
                        // SelectedItem, so the choice is kept before leaving the cell.
                        if (item != null) {
                            cb = UIUtil.getParentDependencyObject<ComboBox>(item);
                            if (cb != null) {
                                cb.SelectedItem = item.Content;
                            }
                        }

                        // Shift+Enter walks backward: previous column, then the last column of the
                        // previous row. In row 0 it wraps to the last column of the same row. The
                        // loop steps again while the target is read-only, and a null cell stops
                        // the search with no move.
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                            do { // readonlyはセルを進めて取得して判定処理
                                if (cindex > 0) {
                                    cell = this.getCell(index, cindex - 1);
                                } else {
                                    if (index > 0) {
                                        // CurrentCell の index が 0 以上なので 1 以上で -1 が安全
                                        cell = this.getCell(index - 1, this.getColumnsCount() - 1);
                                    } else {
                                        cell = this.getCell(index, this.getColumnsCount() - 1);
                                    }
                                }
                                if (cell == null) {
                                    break;
                                }
                                index = cell.getRowIndex();
                                cindex = cell.getColumnIndex();
                            } while (cell.IsReadOnly);
                        } else {
                            // Plain Enter walks forward. For example, with 3 columns at row 1,
                            // column 2: the target is (2,0); if that is read-only, the loop
                            // continues to (2,1). In the last row it wraps to column 0 of the same
                            // row.
                            do { // readonlyはセルを進めて取得して判定処理
                                if (cindex < this.getColumnsCount() - 1) {
                                    cell = this.getCell(index, cindex + 1);
                                } else {
                                    if (index < this.getRowsCount() - 1) {
                                        // CurrentCell の index が0 以上なので +1 で rowcount を超えるのは想定されない
                                        cell = this.getCell(index + 1, 0);
                                    } else {
                                        cell = this.getCell(index, 0);
                                    }
                                }
                                if (cell == null) {
                                    break;
                                }
                                index = cell.getRowIndex();
                                cindex = cell.getColumnIndex();
                            } while (cell.IsReadOnly);
                        }
                        break;
                    case Key.Up://前へ
                        do { // readonlyはセルを進めて取得して判定処理
                            // In a wrapping TextBox, Up leaves the cell only when the end of the
                            // selection is on the first line. Otherwise the loop breaks with no
                            // target, and the TextBox moves the caret up a line.
                            if (tb != null && tb.TextWrapping == TextWrapping.Wrap && tb.GetLineIndexFromCharacterIndex(tb.SelectionStart + tb.SelectionLength) > 0) {
                                break;
                            }
                            // In row 0 no cell is fetched, so the target stays null. For the text
                            // part of an editable combo, the key is then swallowed so that the
                            // combo does not change its selection.
                            if (index > 0) {
                                cell = this.getCell(index - 1, cindex);
                            }
                            if (cell == null) {
                                if (isDropDown) {
                                    e.Handled = true; //通知しない
                                }
                                break;
                            }
                            index = cell.getRowIndex();
                            cindex = cell.getColumnIndex();
                        } while (cell.IsReadOnly);
                        break;
                    case Key.Down: //次へ
                        do { // readonlyはセルを進めて取得して判定処理
                            // Down leaves a wrapping TextBox only from its last line (LineCount -
                            // 1). The row below in the same column is the target, and no target is
                            // found on the last row.
                            if (tb != null && tb.TextWrapping == TextWrapping.Wrap && tb.GetLineIndexFromCharacterIndex(tb.SelectionStart + tb.SelectionLength) < tb.LineCount - 1) {
                                break;
                            }
                            if (index < this.getRowsCount() - 1) {
                                cell = this.getCell(index + 1, cindex);
                            }
                            if (cell == null) {
                                if (isDropDown) {
                                    e.Handled = true; //通知しない
                                }
                                break;
                            }
                            index = cell.getRowIndex();
                            cindex = cell.getColumnIndex();
                        } while (cell.IsReadOnly);
                        break;
                    case Key.Left:
                        // Left leaves a TextBox only when the caret is at 0 with nothing selected.
                        // It moves within the row, wrapping from column 0 to the last column
                        // without changing row.
                        if (tb == null || tb.CaretIndex <= 0 && tb.SelectionLength <= 0) {
                            if (item != null) {
                                cb = UIUtil.getParentDependencyObject<ComboBox>(item);
                                if (cb != null) {
                                    cb.SelectedItem = item.Content;
                                }
                            }

                            do { // readonlyはセルを進めて取得して判定処理
                                if (cindex > 0) {
                                    cell = this.getCell(index, cindex - 1);
                                } else {
                                    cell = this.getCell(index, this.getColumnsCount() - 1);
                                }
                                if (cell == null) {
                                    break;
                                }
                                index = cell.getRowIndex();
                                cindex = cell.getColumnIndex();
                            } while (cell.IsReadOnly);
                        }
                        break;
                    case Key.Right:
                        // Right leaves a TextBox only when the caret is at the end of its text. It
                        // moves within the row and wraps from the last column back to column 0 of
                        // the same row.
                        if (tb == null || tb.CaretIndex >= tb.Text.Length) {
                            if (item != null) {
                                cb = UIUtil.getParentDependencyObject<ComboBox>(item);
                                if (cb != null) {
                                    cb.SelectedItem = item.Content;
                                }
                            }


                            do { // readonlyはセルを進めて取得して判定処理
                                if (cindex < this.getColumnsCount() - 1) {
                                    cell = this.getCell(index, cindex + 1);
                                } else {
                                    cell = this.getCell(index, 0);
                                }
                                if (cell == null) {
                                    break;
                                }
                                index = cell.getRowIndex();
                                cindex = cell.getColumnIndex();
                            } while (cell.IsReadOnly);
                        }
                        break;
                    case Key.Tab:
                        // Tab follows the same path as Enter, including committing a list item and
                        // wrapping at row ends, but without the multi-line TextBox exemption that
                        // applies to Enter.
                        if (item != null) {
                            cb = UIUtil.getParentDependencyObject<ComboBox>(item);
                            if (cb != null) {
                                cb.SelectedItem = item.Content;
                            }
                        }


                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                            // readonlyはセルを進めて取得して判定処理
                            do {
                                if (cindex > 0) {
                                    cell = this.getCell(index, cindex - 1);
                                } else {
                                    if (index > 0) {
                                        // CurrentCell の index が 0 以上なので 1 以上で -1 が安全
                                        cell = this.getCell(index - 1, this.getColumnsCount() - 1);
                                    } else {
                                        cell = this.getCell(index, this.getColumnsCount() - 1);
                                    }
                                }
                                if (cell == null) {
                                    break;
                                }
                                index = cell.getRowIndex();
                                cindex = cell.getColumnIndex();
                            } while (cell.IsReadOnly);
                        } else {
                            do { // readonlyはセルを進めて取得して判定処理
                                if (cindex < this.getColumnsCount() - 1) {
                                    cell = this.getCell(index, cindex + 1);
                                } else {
                                    if (index < this.getRowsCount() - 1) {
                                        // CurrentCell の index が0 以上なので +1 で rowcount を超えるのは想定されない
                                        cell = this.getCell(index + 1, 0);
                                    } else {
                                        cell = this.getCell(index, 0);
                                    }
                                }
                                if (cell == null) {
                                    break;
                                }
                                index = cell.getRowIndex();
                                cindex = cell.getColumnIndex();
                            } while (cell.IsReadOnly);
                        }
                        break;
                    case Key.Escape: //ComboBoxにフォーカスがある場合aはドップダウンメニューを抜けて再フォーカスする
                        // Escape from an open list targets the current cell itself, so the code
                        // below commits the edit and puts focus back on the cell.
                        if (item != null) {

                            cell = this.getCell(index, cindex);
                        }
                        break;
                    case Key.F4:
                        // F4 in a DatePicker's text box opens its calendar. No target is set, so
                        // the key is not marked handled.
                        if (tb != null) {

                            var dp = UIUtil.getParentDependencyObject<DatePicker>(tb);
                            if (dp != null) {

                                dp.IsDropDownOpen = true;
                            }
                        }
                        break;

                }

                // For a found target: commit the current edit, stop the key from reaching the
                // grid, select the target row by its data item, and focus the target cell.
                if (cell != null) {
                    this.CommitEdit();
                    e.Handled = true; //通知しない

                    this.SelectedItem = cell.getRow().DataContext;
                    cell.Focus();

                }
            }
        }
    }
}
