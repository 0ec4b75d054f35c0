/*
 * Writes a DataGrid's rows to a CSV or Excel file through ExcelExportUtil, optionally keeping only
 * the rows a predicate accepts. Each save copies the accepted items, in the grid's current view
 * order, into a list. It then builds the column layout from the grid's visible, named, non-ignored
 * columns in display order and passes both to the exporter. Format, alignment and width come from
 * DataGridColumnAttribute values on each column. TargetDataGrid must be set first; without it a
 * save returns without writing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using TalbeRel.Excel;
using TalbeRel.Excel.Format;

using System.IO;
using TalbeRel.Logging;

namespace JalsaLia.UI.Core.Controls
{
	/// <summary>
	/// DataGridのコンテンツと表示情報をエクセルファイルとして保存するクラス
	/// </summary>
	public class DataGridExportContents
	{
		static private ILog Log = Logger.GetLog(typeof(DataGridExportContents));

        /// <summary>
        /// 対象とするDataGridオブジェクト
        /// </summary>
		internal DataGrid TargetDataGrid
		{
			// The grid can be set from within the assembly, but only this class reads it.
			private get;
			set;
		}

		/// <summary>
		/// 対象のDataGridオブジェクトを全部csvファイルとして保存する
		/// </summary>
		/// <param name="path"></param>
		public void SaveToCSV(string path)
		{
            // A filter that accepts every row makes this a full export.
            SaveToCSV(path, delegate(object rowdata)
            {
                return true;
            });
		}

        /// <summary>
        /// 対象のDataGridオブジェクトの行データのうち、指定した条件に見たす行だけをcsvファイルとして保存する
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemFilter"></param>
        public void SaveToCSV(string path, Predicate<object> itemFilter)
        {
            // The filter runs once per row before any file is written. Any failure, including one
            // thrown by the filter or the exporter, is logged and rethrown as an
            // ApplicationException with the original as its inner exception.
            try
            {
                if (TargetDataGrid == null) return;

                List<object> list = new List<object>();
                foreach (object item in TargetDataGrid.Items)
                {
                    if (itemFilter(item))
                    {
                        list.Add(item);
                    }
                }

                //フォーマット情報取得
                ColInfSet set = GetColumnsInfo(this.TargetDataGrid);

                if (set == null) return;

                ExcelExportUtil.Create(FormatType.CSV, path, set, list.GetEnumerator());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw new ApplicationException("Excelファイルの出力に失敗しました", ex);
            }
        }

        /// <summary>
        /// 対象のDataGridオブジェクトを全部xlsファイルとして保存する
        /// </summary>
        /// <param name="path"></param>
        public void SaveToXLS(string path)
        {
            SaveToXLS(path, delegate(object x)
            {
                return true;
            });
        }

        /// <summary>
        /// 対象のDataGridオブジェクトの行データのうち、指定した条件に見たす行だけをxlsファイルとして保存する
        /// </summary>
        /// <param name="path"></param>
        /// <param name="itemFilter"></param>
        public void SaveToXLS(string path, Predicate<object> itemFilter)
        {
            // Same steps as the CSV overload; only FormatType.Excel differs.
            try
            {
                if (TargetDataGrid == null) return;

                List<object> list = new List<object>();
                foreach (object item in TargetDataGrid.Items)
                {
                    if (itemFilter(item))
                    {
                        list.Add(item);
                    }
                }

                //フォーマット情報取得
                ColInfSet set = GetColumnsInfo(this.TargetDataGrid);

                if (set == null) return;

                ExcelExportUtil.Create(FormatType.Excel, path, set, list.GetEnumerator());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw new ApplicationException("Excelファイルの出力に失敗しました", ex);
            }
        }

		/// <summary>
		/// DataGridのカラム情報からExcelの列情報に変換する
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		private ColInfSet GetColumnsInfo(DataGrid grid)
		{
			// Columns are sorted by DisplayIndex so the file's column order matches what the user
			// sees after reordering. Columns that are hidden, marked ExportIgnore, or unnamed are
			// skipped.
			ColInfSet setinf = new ColInfSet();

			List<DataGridColumn> colList = new List<DataGridColumn>();
			foreach (DataGridColumn col in grid.Columns)
			{
				colList.Add(col);
			}

			//インデックス昇順にすること
			colList.Sort(delegate(DataGridColumn x, DataGridColumn y)
			{
				return x.DisplayIndex.CompareTo(y.DisplayIndex);
			});

			foreach (DataGridColumn col in colList)
			{
				//表示状態になっていること
				if (col.Visibility != Visibility.Visible)
				{
					continue;
				}

				//出力設定がされていないこと
				bool ignoreState = (bool)(col.GetValue(DataGridColumnAttribute.ExportIgnoreProperty));
				if (ignoreState)
				{
					continue;
				}

				//キー名が設定されていること
				string keyName = (string)(col.GetValue(DataGridColumnAttribute.ColumnNameProperty));
				if (string.IsNullOrEmpty(keyName))
				{
					continue;
				}

				//ヘッダ情報
				string header = (string)col.Header;

				//属性情報
				FormatLocalType formatLocal = (FormatLocalType)(col.GetValue(DataGridColumnAttribute.ExportFormatProperty));
				string formatDataStr = (string)(col.GetValue(DataGridColumnAttribute.ExportDateFormatProperty));
				FormatAlignment alignment = (FormatAlignment)(col.GetValue(DataGridColumnAttribute.ExportAlignmentProperty));

				//列幅情報
				double width = (double)(col.GetValue(DataGridColumnAttribute.ExportWidthProperty));
				// double.MinValue marks an unset export width, and the on-screen width is scaled
				// instead; for example, ActualWidth 170 gives 20.
				if (width == double.MinValue)
				{
					width = col.ActualWidth / 8.5;
				}

				ColInf colFormatInfo = new ColInf();
				colFormatInfo.KeyName = keyName;
				colFormatInfo.Header = header;
				colFormatInfo.FormatLocal = formatLocal;
				// A null date format leaves ColInf's own FormatDataStr value unchanged.
				if (formatDataStr != null)
				{
					colFormatInfo.FormatDataStr = formatDataStr;
				}
				colFormatInfo.Alignment = alignment;
				colFormatInfo.ColWidth = width;

				setinf.Add(colFormatInfo);
			}

			return setinf;
		}
	}
}
