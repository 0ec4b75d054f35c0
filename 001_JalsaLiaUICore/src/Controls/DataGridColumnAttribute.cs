/*
 * Declares attached properties that can be set on any DependencyObject, such as a DataGrid column,
 * in XAML or code. They carry a display name, a flag for whether the user may hide the column, and
 * Excel export settings: ignore flag, format type, date format, alignment and width. Each property
 * has a static Get/Set pair that wraps GetValue/SetValue and casts the stored object back to the
 * registered type. The class only stores these values and does no export itself.
 */
using System;
using System.Windows.Controls;
using TalbeRel.Excel.Format;

namespace JalsaLia.UI.Core.Controls
{
	/// <summary>
	/// Holds no instance state: every value lives in the DependencyObject it is attached to, so the
	/// same column object carries its own settings wherever it is passed.
	/// </summary>
	public static class DataGridColumnAttribute
	{
	    // 項目名
        public static readonly System.Windows.DependencyProperty ColumnNameProperty = System.Windows.DependencyProperty.RegisterAttached("ColumnName", typeof(String), typeof(JalsaLia.UI.Core.Controls.DataGridColumnSettingHelper), new System.Windows.FrameworkPropertyMetadata(null));
        /// <summary>
        /// ColumnName is registered with DataGridColumnSettingHelper as its owner type, not this
        /// class, so an attribute written in XAML names that owner. An object that never had the
        /// name set returns null, because the metadata default is null.
        /// </summary>
        public static string GetColumnName(System.Windows.DependencyObject dpo) {
            return (String)dpo.GetValue(ColumnNameProperty);
        }
        public static void SetColumnName(System.Windows.DependencyObject dpo, String value) {
            dpo.SetValue(ColumnNameProperty, value);
        }

        // 非表示項目
        public static readonly System.Windows.DependencyProperty CanUserHideProperty = System.Windows.DependencyProperty.RegisterAttached("CanUserHide", typeof(Boolean), typeof(JalsaLia.UI.Core.Controls.DataGridColumnSettingHelper), new System.Windows.FrameworkPropertyMetadata(false));
        /// <summary>
        /// Also registered under DataGridColumnSettingHelper. The default of false means a column
        /// is not user-hideable unless marked, and the cast to bool is safe on unset objects
        /// because the default is a boolean.
        /// </summary>
        public static bool GetCanUserHide(System.Windows.DependencyObject dpo) {
            return (Boolean)dpo.GetValue(CanUserHideProperty);
        }
        public static void SetCanUserHide(System.Windows.DependencyObject dpo, Boolean value) {
            dpo.SetValue(CanUserHideProperty, value);
        }

        #region Excel出力情報

        // Excel出力無視
        public static readonly System.Windows.DependencyProperty ExportIgnoreProperty = System.Windows.DependencyProperty.RegisterAttached("ExportIgnore", typeof(Boolean), typeof(DataGridColumnAttribute), new System.Windows.PropertyMetadata(false));
        /// <summary>
        /// Defaults to false, so every column takes part in export unless it is explicitly marked
        /// to be ignored.
        /// </summary>
        public static bool GetExportIgnore(System.Windows.DependencyObject dpo) {
            return (Boolean)dpo.GetValue(ExportIgnoreProperty);
        }
        public static void SetExportIgnore(System.Windows.DependencyObject dpo, Boolean value) {
            dpo.SetValue(ExportIgnoreProperty, value);
        }

        // Excel出力タイプ
        public static readonly System.Windows.DependencyProperty ExportFormatProperty = System.Windows.DependencyProperty.RegisterAttached("ExportFormat", typeof(FormatLocalType), typeof(DataGridColumnAttribute), new System.Windows.PropertyMetadata(FormatLocalType.Miteigi));
        /// <summary>
        /// An unset column reports FormatLocalType.Miteigi, the registered default, rather than
        /// throwing or returning null, because the enum cast always receives that stored default.
        /// </summary>
        public static FormatLocalType GetExportFormat(System.Windows.DependencyObject dpo) {
            return (FormatLocalType)dpo.GetValue(ExportFormatProperty);
        }
        public static void SetExportFormat(System.Windows.DependencyObject dpo, FormatLocalType value) {
            dpo.SetValue(ExportFormatProperty, value);
        }

        // Excel出力日付書式
        public static readonly System.Windows.DependencyProperty ExportDateFormatProperty = System.Windows.DependencyProperty.RegisterAttached("ExportDateFormat", typeof(String), typeof(DataGridColumnAttribute), new System.Windows.PropertyMetadata(null));
        /// <summary>
        /// Returns null when no date format was attached, so callers must handle null and not an
        /// empty string.
        /// </summary>
        public static string GetExportDateFormat(System.Windows.DependencyObject dpo) {
            return (string)dpo.GetValue(ExportDateFormatProperty);
        }
        public static void SetExportDateFormat(System.Windows.DependencyObject dpo, String value) {
            dpo.SetValue(ExportDateFormatProperty, value);
        }

        // Excel出力整列
        public static readonly System.Windows.DependencyProperty ExportAlignmentProperty = System.Windows.DependencyProperty.RegisterAttached("ExportAlignment", typeof(FormatAlignment), typeof(DataGridColumnAttribute), new System.Windows.PropertyMetadata(FormatAlignment.Normal));
        /// <summary>
        /// Unset columns report FormatAlignment.Normal, the registered default.
        /// </summary>
        public static FormatAlignment GetExportAlignment(System.Windows.DependencyObject dpo) {
            return (FormatAlignment)dpo.GetValue(ExportAlignmentProperty);
        }
        public static void SetExportAlignment(System.Windows.DependencyObject dpo, FormatAlignment value) {
            dpo.SetValue(ExportAlignmentProperty, value);
        }

        // Excel出力幅
        public static readonly System.Windows.DependencyProperty ExportWidthProperty = System.Windows.DependencyProperty.RegisterAttached("ExportWidth", typeof(Double), typeof(DataGridColumnAttribute), new System.Windows.PropertyMetadata(Double.MinValue));
        /// <summary>
        /// The default is Double.MinValue, not zero, so a column that never had an export width set
        /// reports Double.MinValue, which is distinguishable from an explicit width of 0.
        /// </summary>
        public static double GetExportWidth(System.Windows.DependencyObject dpo) {
            return (double)dpo.GetValue(ExportWidthProperty);
        }
        public static void SetExportWidth(System.Windows.DependencyObject dpo, double value) {
            dpo.SetValue(ExportWidthProperty, value);
        }

        #endregion
	}
}
