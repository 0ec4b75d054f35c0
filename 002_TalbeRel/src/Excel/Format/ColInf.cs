/*
 * Describes one output column for the CSV and Excel writers: header text, the dotted property path
 * of its value, value type and display format, alignment, width and sort settings. ColInfSort
 * holds a priority and an order direction for a column.
 */
using System;

namespace TalbeRel.Excel.Format
{
    /// <summary>
    /// カラム情報
    /// </summary>
    public class ColInf
    {
        /// <summary>
        /// Backing field for InitializeValue, which never returns null.
        /// </summary>
        private object _InitializeValue = null;

        /// <summary>
        /// ヘッダー文字列
        /// </summary>
        public String Header { set; get; }

        /// <summary>
        /// 値を取得するプロパティのパス
        /// </summary>
        public String KeyName { set; get; }

        public Int64 ColumnIndex { set; get; }

        public Double Width { set; get; }

        public String BindingPath { set; get; }

        /// <summary>
        /// ソート情報
        /// </summary>
        public ColInfSort SortInfo { set; get; }


        /// <summary>
        /// Reading or writing creates SortInfo first if it was set to null, so this property works
        /// even after SortInfo is cleared.
        /// </summary>
        public ColInfSortOrderBy SortOrderBy
        {
            get
            {
                if (this.SortInfo == null)
                {
                    this.SortInfo = new ColInfSort();
                }

                return this.SortInfo.OrderBy;
            }
            set
            {
                if (this.SortInfo == null)
                {
                    this.SortInfo = new ColInfSort();
                }
                this.SortInfo.OrderBy = value;
            }
        }

        /// <summary>
        /// ColWidth, not Width, is what the Excel writer applies, and only when it is above zero.
        /// </summary>
        public Double ColWidth { set; get; }


        public FormatLocalType FormatLocal { set; get; }
        /// <summary>
        /// ToStringの時に引数に指定するフォーマットの値
        /// </summary>
        public String FormatDataStr { set; get; }

        public FormatAlignment Alignment { set; get; }

        public ColInf()
        {
            //ソートするための情報
            this.SortInfo = new ColInfSort();
        }

        public Object InitializeValue 
        {
            get
            {
                // Null, whether unset or assigned, is replaced by an empty string and stored, so
                // empty Number, Double and Date cells are written as empty text.
                if (null == this._InitializeValue)
                {
                    this._InitializeValue = String.Empty;
                }
                return this._InitializeValue;
            }
            set
            {
                this._InitializeValue = value;
            }
        }
    }

    public class ColInfSort
    {
        public int Priority { set; get; }
        public ColInfSortOrderBy OrderBy { set; get; }
    }
}
