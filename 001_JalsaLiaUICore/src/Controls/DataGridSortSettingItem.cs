/*
 * Holds one column's sort setting as a plain pair: the column name and its SortOrder.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalsaLia.UI.Core.Controls {
    public class DataGridSortSettingItem {
        /// <summary>
        /// 列の名前
        /// </summary>
        public string ColumnName { get; set; }
       
        /// <summary>
        /// ソート状態
        /// </summary>
        public SortOrder SortOrder { get; set; }

    }

   
}
