/*
 * Writes a sequence of objects to an .xls workbook through ExcelCreator.XlsCreator: optional free
 * cells from ViewHeader at the top, then a bordered header row from the ColInf set, then one
 * bordered row per item. Execute creates the book, lets DoHeader return the row it used for the
 * column headers, starts DoWork on the row below, and saves only if both succeed. Cell addresses
 * are built as A1-style text from zero-based column counters. Values are fetched by reflection
 * along dotted property paths that may include [n] index segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using TalbeRel.Excel.Format;

namespace TalbeRel.Excel
{
    /// <summary>
    /// ExcelCreaterのシングルトン
    /// </summary>
    class ExcelCreater
    {
        public XlsHeader ViewHeader { set; get; }
        public XlsFooter ViewFooter { set; get; }


        /// <summary>
        /// Per object, not static: the first Instance access on an object creates and keeps another
        /// ExcelCreater, and callers set ViewHeader and call Execute on that returned object.
        /// </summary>
        private ExcelCreater _Instance;
        public ExcelCreater Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ExcelCreater();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Same dotted-path walk as the CSV writer, plus segments written as [n], which read the
        /// Item indexer with index n: "Lines.[0].Name" reads Lines, then Lines[0], then Name. Any
        /// exception, such as a non-numeric or out-of-range index, is swallowed and gives null.
        /// </summary>
        private object GetObjValue(object obj, String keyName)
        {
            try
            {
                var key = keyName;
                var bindKey = String.Empty;
                if (keyName.Contains("."))
                {
                    var currentKey = key.Substring(0, key.IndexOf("."));

                    //次のバインドキー
                    bindKey = key.Substring(key.IndexOf(".") + 1);

                    //今のキー
                    key = currentKey;
                }

                var type = obj.GetType();

                //インデックスアクセス
                if (key.Contains("[") && key.Contains("]"))
                {
                    var p = type.GetProperty("Item");
                    if (p != null)
                    {
                        // Every bracket is removed, so the segment must be nothing but [n]; other
                        // text around the brackets makes Int32.Parse throw and the result null.
                        var indexText = key.Replace("[", String.Empty).Replace("]", String.Empty);
                        var idx = Int32.Parse(indexText);
                        var value = p.GetValue(obj, new object[] { idx });
                        return (value != null && false == String.IsNullOrEmpty(bindKey)) ? GetObjValue(value, bindKey) : value;
                    }
                }
                else
                {
                    //プロパティアクセス
                    var p = type.GetProperty(key);
                    if (p != null)
                    {
                        if (false == String.IsNullOrEmpty(bindKey))
                        {
                            var value = p.GetValue(obj, null);
                            // Stops at a null intermediate value instead of recursing into it.
                            return value != null ? GetObjValue(value, bindKey) : null;
                        }
                        else
                        {
                            return p.GetValue(obj, null);
                        }
                    }
                }

            }
            catch { }

            return null;
        }


        public void Execute(String path, ColInfSet cis, System.Collections.IEnumerator itr)
        {
            // Any old file at the path is removed before the book is created there.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            ExcelCreator.XlsCreator xlCreator = new ExcelCreator.XlsCreator();

            xlCreator.CreateBook(path, 1, ExcelCreator.xlVersion.v2000);

            try
            {
                //まずはヘッダ部分出力
                int nRowStart = 1;
                // DoHeader returns the row that holds the column headers, so data starts one row
                // below it.
                nRowStart = DoHeader(xlCreator, cis);

                //次に書き込み
                DoWork(xlCreator, cis, itr, nRowStart + 1);
            }
            catch
            {
                //書き込みに失敗したら保存せずにブックを閉じる
                xlCreator.CloseBook(false);
                // On any failure the book is closed without saving and the exception is rethrown,
                // so a partly written workbook is not kept.
                throw;
            }

            // Saving happens only here, after every row was written.
            xlCreator.CloseBook(true);
        }

        /// <summary>
        /// headerの生成やな
        /// </summary>
        /// <param name="xlCreator"></param>
        /// <param name="cis"></param>
        private int DoHeader(ExcelCreator.XlsCreator xlCreator, ColInfSet cis)
        {
            //行のスタートオフセットを作る
            int pagesetterRow = 0;

            //ページセッターのみを黙々と書くゾーン
            if (this.ViewHeader != null)
            {
                // Each XlsContent goes to its own Row and Column, both 1-based; entries with a
                // zero or negative coordinate are skipped and an error on any one cell is ignored.
                foreach (var xh in this.ViewHeader)
                {
                    try
                    {
                        //row,col一致する
                        var rowcol = String.Empty;
                        if (xh.Row > 0 && xh.Column > 0)
                        {
                            // The column becomes a single letter, so Column 3, Row 2 gives "C2";
                            // this covers columns 1 to 26.
                            rowcol = ((Char)(Convert.ToInt32('A') + xh.Column - 1)).ToString() + xh.Row;
                            var c = xlCreator.Cell(rowcol);
                            if (c != null)
                            {
                                c.Value = xh.Value;

                                //headerIndex用に使う
                                if (pagesetterRow < xh.Row)
                                {
                                    // Tracks the largest row used so the column headers can go
                                    // below it.
                                    pagesetterRow = xh.Row;
                                }
                            }
                        }
                    }
                    catch { }
                }

                //ページセッターの処理
                if (pagesetterRow > 0)
                {
                    // Leaves one empty row: entries reaching row 3 put the column headers on row
                    // 5.
                    pagesetterRow += 2;
                }
            }

            //ヘッダーの実書き込み
            if (pagesetterRow < 1)
            {
                // With no ViewHeader, or nothing placed from it, the column headers go on row 1.
                pagesetterRow = 1;
            }

            //Headerの生成
            {
                int nColumn = 0;
                foreach (ColInf ci in cis)
                {
                    var address = String.Empty;
                    // nColumn is zero-based; 0 to 25 map to A to Z, and the counter advances in
                    // both branches.
                    if (nColumn < 26)
                    {
                        var letter = (Char)(nColumn++ + Convert.ToInt32('A'));
                        address = letter.ToString() + pagesetterRow.ToString();
                    }
                    else
                    {
                        // From 26 on, two letters: 26 gives AA, 27 gives AB, 51 gives AZ, 52 gives
                        // BA, up to ZZ at 701.
                        var firstLetter = (Char)(nColumn / 26 + Convert.ToInt32('A') - 1);
                        var secondLetter = (Char)(nColumn % 26 + Convert.ToInt32('A'));
                        address = firstLetter.ToString() + secondLetter.ToString() + pagesetterRow.ToString();
                        nColumn++;
                    }
                    var c = xlCreator.Cell(address);
                    // A zero or negative ColWidth leaves the sheet's default width.
                    if (ci.ColWidth > 0)
                    {
                        c.ColWidth = ci.ColWidth;
                    }
                    c.Value = ci.Header;
                    // Header and data cells both get a continuous border on all four sides.
                    DoLine(c, ExcelCreator.xlLineStyle.xlContinuous);
                }
                return pagesetterRow;
            }
        }

        private void DoLine(ExcelCreator.XlsCell xlCell, ExcelCreator.xlLineStyle xlLine)
        {
            xlCell.Attr.LineBottom = xlLine;
            xlCell.Attr.LineLeft = xlLine;
            xlCell.Attr.LineRight = xlLine;
            xlCell.Attr.LineTop = xlLine;
        }

        /// <summary>
        /// Maps FormatAlignment to the component's horizontal position; any other value, such as
        /// Normal, becomes General.
        /// </summary>
        private ExcelCreator.xlPosHorz GetPosHorz(FormatAlignment align)
        {
            switch (align)
            {
                case FormatAlignment.Center: return ExcelCreator.xlPosHorz.xlPosHorzCenter;
                case FormatAlignment.Right: return ExcelCreator.xlPosHorz.xlPosHorzRight;
                case FormatAlignment.Left: return ExcelCreator.xlPosHorz.xlPosHorzLeft;
                default: return ExcelCreator.xlPosHorz.xlPosHorzGeneral;
            }
        }

        private void DoWork(ExcelCreator.XlsCreator xlCreator, ColInfSet cis, System.Collections.IEnumerator itr, int rowStart)
        {
            // rowStart is the row after the column headers; each item fills one row, left to right
            // in ColInfSet order.
            int nRow = rowStart;
            while (itr.MoveNext())
            {
                int nColumn = 0;
                foreach (ColInf ci in cis)
                {
                    var address = String.Empty;
                    // Same column lettering as DoHeader, so data stays under its header.
                    if (nColumn < 26)
                    {
                        var letter = (Char)(nColumn++ + Convert.ToInt32('A'));
                        address = letter.ToString() + nRow.ToString();
                    }
                    else
                    {
                        var firstLetter = (Char)(nColumn / 26 + Convert.ToInt32('A') - 1);
                        var secondLetter = (Char)(nColumn % 26 + Convert.ToInt32('A'));
                        address = firstLetter.ToString() + secondLetter.ToString() + nRow.ToString();
                        nColumn++;
                    }
                    var c = xlCreator.Cell(address);
                    c.Attr.PosHorz = GetPosHorz(ci.Alignment);
                    // Values come through GetObjValue, so a bad path gives null rather than an
                    // error.
                    var val = GetObjValue(itr.Current, ci.KeyName);
                    switch (ci.FormatLocal)
                    {
                        case FormatLocalType.Number:
                            if (false == String.IsNullOrEmpty(ci.FormatDataStr))
                            {
                                c.Attr.Format = ci.FormatDataStr;
                            }
                            // Null gives ColInf.InitializeValue, an empty string unless set;
                            // otherwise Convert.ToInt32 rounds fractions (2.6 becomes 3) and
                            // throws on non-numeric text, which aborts the whole export through
                            // Execute's catch.
                            c.Value = (val == null) ? ci.InitializeValue : Convert.ToInt32(val);
                            break;

                        case FormatLocalType.Number3Kugiri:
                            // Fixed thousands-separator format, so 1234567 shows as 1,234,567;
                            // FormatDataStr is ignored for this type.
                            c.Attr.Format = "#,###";
                            c.Value = (val == null) ? ci.InitializeValue : Convert.ToInt32(val);
                            break;

                        case FormatLocalType.Double:
                            if (false == String.IsNullOrEmpty(ci.FormatDataStr))
                            {
                                c.Attr.Format = ci.FormatDataStr;
                            }
                            // Keeps fractions; FormatDataStr, when set, becomes the cell's number
                            // format.
                            c.Value = (val == null) ? ci.InitializeValue : Convert.ToDouble(val);
                            break;

                        case FormatLocalType.Date:
                            if (val == null)
                            {
                                c.Value = ci.InitializeValue;
                                break;
                            }
                            // The date is written as formatted text, not as a date value, using
                            // FormatDataStr with the current culture; a value that is not a
                            // DateTime makes the cast throw and aborts the export.
                            DateTime dtm = (DateTime)val;
                            c.Value = dtm.ToString(ci.FormatDataStr);
                            break;

                        case FormatLocalType.String:
                        default:
                            if (false == String.IsNullOrEmpty(ci.FormatDataStr))
                            {
                                c.Attr.Format = ci.FormatDataStr;
                            }
                            // FormatDataStr is set as the cell format while the value is plain
                            // ToString text; null becomes an empty string, not InitializeValue.
                            c.Value = (val == null) ? String.Empty : val.ToString();
                            break;
                    }

                    DoLine(c, ExcelCreator.xlLineStyle.xlContinuous);
                }
                //行を一つずらす
                nRow++;
            }
        }
    }
}
