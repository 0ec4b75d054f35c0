/*
 * Defines the attached property ExportContents, which links a DataGridExportContents object to the
 * DataGrid it is attached to. GetExportContents creates and stores a per-element instance the
 * first time it finds none. Storing a value, whether lazily or through SetExportContents or XAML,
 * runs OnExportContentsChanged, which points the object's TargetDataGrid at the owning element
 * when that element is a DataGrid. A caller can therefore read the property and get an object
 * already tied to its grid.
 */
using System.Windows.Controls;
using System.Windows;
	
namespace JalsaLia.UI.Core.Controls
{
    #region 添付プロパティを定義するクラス

    public static class DataGridExportHelper
    {
        #region プロパティの取得／設定する関数

        /// <summary>
        /// ExportContentsを取得します。
        /// </summary>
        public static DataGridExportContents GetExportContents(DependencyObject dpo)
        {
            // 未設定なら、その要素専用のインスタンスを作って設定する（TargetDataGridが設定される）
            DataGridExportContents contents = (DataGridExportContents)dpo.GetValue(ExportContentsProperty);
            // The null check means lazy creation happens only once per element. The Set call below
            // fires the change callback, which fills in TargetDataGrid before the instance is
            // returned.
            if (contents == null)
            {
                contents = new DataGridExportContents();
                SetExportContents(dpo, contents);
            }
            return contents;
        }

        /// <summary>
        /// ExportContentsを設定します。
        /// </summary>
        public static void SetExportContents(DependencyObject dpo, DataGridExportContents value)
        {
            dpo.SetValue(ExportContentsProperty, value);
        }

        #endregion

        #region ExportContentsプロパティの値が変更されたイベント

        /// <summary>
        /// ExportContentsプロパティの値が変更された時に呼ばれます。
        /// </summary>
        private static void OnExportContentsChanged(
            DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            DataGridExportContents setting = (DataGridExportContents)e.NewValue;
            // Clearing the property to null leaves the previous object's TargetDataGrid as it was.
            if (setting == null)
                return;

            // On an element that is not a DataGrid, the object is still stored, but its
            // TargetDataGrid is never set.
            if (!(dpo is DataGrid))
                return;
            setting.TargetDataGrid = (DataGrid)dpo;

            return;
        }

        #endregion

        #region 添付プロパティの定義（static readonly + RegistAttchedProperty）

        /// <summary>
        /// 添付プロパティ“ExportContents“を定義します。
        /// </summary>
        /// <remarks>
        /// 添付プロパティをXAMLに書く時の名前は、
        /// クラス名＋プロパティ名となります。
        /// 
        /// 例：DataGridExportHelper.ExportContents
        /// </remarks>
        public static readonly DependencyProperty ExportContentsProperty =
            DependencyProperty.RegisterAttached("ExportContents", typeof(DataGridExportContents),
            typeof(DataGridExportHelper), new PropertyMetadata(null,
            new PropertyChangedCallback(OnExportContentsChanged)));

        #endregion
    }

    #endregion
}
