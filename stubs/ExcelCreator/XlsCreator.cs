// Stand-in for the commercial ExcelCreator component (not served by any registry).
// It offers only the members that 002_TalbeRel's Excel/ExcelCreater.cs uses and writes a real
// .xls file by handing on to NPOI's HSSFWorkbook.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelCreator
{
    public enum xlVersion { v2000 }

    public enum xlLineStyle { xlContinuous }

    public enum xlPosHorz { xlPosHorzGeneral, xlPosHorzLeft, xlPosHorzCenter, xlPosHorzRight }

    /// <summary>
    /// A book being written; Cell addresses ("A1", "AB12") refer to its first sheet.
    /// </summary>
    public class XlsCreator
    {
        private string fileName;
        private HSSFWorkbook book;
        private readonly Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();

        public void CreateBook(string fileName, int sheetCount, xlVersion version)
        {
            this.fileName = fileName;
            book = new HSSFWorkbook();
            for (int i = 1; i <= Math.Max(1, sheetCount); i++)
            {
                book.CreateSheet("Sheet" + i);
            }
            styles.Clear();
        }

        public XlsCell Cell(string address)
        {
            int col = 0, i = 0;
            for (; i < address.Length && char.IsLetter(address[i]); i++)
            {
                col = col * 26 + (char.ToUpperInvariant(address[i]) - 'A' + 1);
            }
            int row = int.Parse(address.Substring(i));
            ISheet sheet = book.GetSheetAt(0);
            IRow r = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell c = r.GetCell(col - 1) ?? r.CreateCell(col - 1);
            return new XlsCell(this, c);
        }

        public void CloseBook(bool save)
        {
            if (save)
            {
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    book.Write(fs);
                }
            }
            book.Close();
            book = null;
        }

        // Cells with the same lines, alignment and format share one style (.xls allows ~4000).
        internal ICellStyle GetStyle(BorderStyle top, BorderStyle bottom, BorderStyle left, BorderStyle right,
            HorizontalAlignment horz, string format)
        {
            string key = string.Join("|", top, bottom, left, right, horz, format);
            ICellStyle style;
            if (!styles.TryGetValue(key, out style))
            {
                style = book.CreateCellStyle();
                style.BorderTop = top;
                style.BorderBottom = bottom;
                style.BorderLeft = left;
                style.BorderRight = right;
                style.Alignment = horz;
                if (!string.IsNullOrEmpty(format))
                {
                    style.DataFormat = book.CreateDataFormat().GetFormat(format);
                }
                styles.Add(key, style);
            }
            return style;
        }
    }

    public class XlsCell
    {
        private readonly ICell cell;

        internal XlsCell(XlsCreator owner, ICell cell)
        {
            this.cell = cell;
            this.Attr = new XlsAttr(owner, cell);
        }

        public XlsAttr Attr { get; private set; }

        public object Value
        {
            set
            {
                if (value == null) cell.SetBlank();
                else if (value is DateTime) cell.SetCellValue((DateTime)value);
                else if (value is bool) cell.SetCellValue((bool)value);
                else if (value is sbyte || value is byte || value is short || value is ushort || value is int
                    || value is uint || value is long || value is ulong || value is float || value is double
                    || value is decimal) cell.SetCellValue(Convert.ToDouble(value));
                else cell.SetCellValue(value.ToString());
            }
        }

        /// <summary>
        /// Column width in characters.
        /// </summary>
        public double ColWidth
        {
            set { cell.Sheet.SetColumnWidth(cell.ColumnIndex, (int)(value * 256)); }
        }
    }

    /// <summary>
    /// Lines, horizontal position and number format of one cell.
    /// </summary>
    public class XlsAttr
    {
        private readonly XlsCreator owner;
        private readonly ICell cell;

        internal XlsAttr(XlsCreator owner, ICell cell)
        {
            this.owner = owner;
            this.cell = cell;
        }

        // xlContinuous, the only line style, is drawn as a thin border.
        public xlLineStyle LineTop
        {
            set { Apply(BorderStyle.Thin, null, null, null, null, null); }
        }

        public xlLineStyle LineBottom
        {
            set { Apply(null, BorderStyle.Thin, null, null, null, null); }
        }

        public xlLineStyle LineLeft
        {
            set { Apply(null, null, BorderStyle.Thin, null, null, null); }
        }

        public xlLineStyle LineRight
        {
            set { Apply(null, null, null, BorderStyle.Thin, null, null); }
        }

        public xlPosHorz PosHorz
        {
            set
            {
                HorizontalAlignment h;
                switch (value)
                {
                    case xlPosHorz.xlPosHorzLeft: h = HorizontalAlignment.Left; break;
                    case xlPosHorz.xlPosHorzCenter: h = HorizontalAlignment.Center; break;
                    case xlPosHorz.xlPosHorzRight: h = HorizontalAlignment.Right; break;
                    default: h = HorizontalAlignment.General; break;
                }
                Apply(null, null, null, null, h, null);
            }
        }

        public string Format
        {
            set { Apply(null, null, null, null, null, value ?? string.Empty); }
        }

        // Keeps the cell's other settings and changes the given ones.
        private void Apply(BorderStyle? top, BorderStyle? bottom, BorderStyle? left, BorderStyle? right,
            HorizontalAlignment? horz, string format)
        {
            ICellStyle cur = cell.CellStyle;
            string curFormat = cur.DataFormat == 0 ? string.Empty : cur.GetDataFormatString();
            cell.CellStyle = owner.GetStyle(top ?? cur.BorderTop, bottom ?? cur.BorderBottom, left ?? cur.BorderLeft,
                right ?? cur.BorderRight, horz ?? cur.Alignment, format ?? curFormat);
        }
    }
}
