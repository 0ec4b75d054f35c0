/*
 * Checks the delimited-text reader and writer on literal text and on fields written and read back.
 * It then drives the export utility into CSV and .xls files in the temp folder and opens them
 * again, the .xls through NPOI's HSSFWorkbook, to check layout, formats and values. Columns and
 * Items supply a shared column set and two rows whose nested and missing values exercise dotted
 * key paths. Each export test names its file with a new GUID and deletes it after reading.
 */
using System;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using TalbeRel.CSV;
using TalbeRel.Excel;
using TalbeRel.Excel.Format;
using Xunit;

namespace JalsaLia.Tests.TalbeRel
{
    public class CsvExcelTests
    {
        /// <summary>
        /// Collects every record until Read returns false, one GetItems array per record; the
        /// reader is disposed as the rows are returned.
        /// </summary>
        static string[][] ReadAll(string text)
        {
            using (var r = new XSVReader(new StringReader(text)))
            {
                var rows = new System.Collections.Generic.List<string[]>();
                while (r.Read()) rows.Add(r.GetItems());
                return rows.ToArray();
            }
        }

        [Fact]
        public void ReaderReturnsEveryRecordWithQuotedFields()
        {
            // In record one, a quoted comma stays inside its field and a trailing comma gives an
            // empty third field. Record two turns a doubled quote into one quote, and the last
            // line is still a record without a CRLF.
            var rows = ReadAll("a,\"b,c\",\r\n\"x\"\"y\",2\r\nlast");
            Assert.Equal(3, rows.Length);
            Assert.Equal(new[] { "a", "b,c", "" }, rows[0]);
            Assert.Equal(new[] { "x\"y", "2" }, rows[1]);
            Assert.Equal(new[] { "last" }, rows[2]);
            // ParseCSVString returns only the fields of the first record in its input.
            Assert.Equal(new[] { "p", "q" }, XSVUtility.ParseCSVString("p,q\r\nr"));
        }

        [Fact]
        public void WrittenFieldsReadBackUnchanged()
        {
            // The fields hold a comma, a quote, an embedded CRLF, an empty string and non-ASCII
            // text, and reading back must give each one unchanged.
            var fields = new[] { "plain", "com,ma", "quo\"te", "line\r\nbreak", "", "日本語" };
            var sw = new StringWriter();
            using (var w = new XSVWriter(sw))
            {
                foreach (var f in fields) w.AddField(f);
                w.Write();
                w.AddField("second");
                w.Write();
                // The text is read while the writer is still open, so each Write must already have
                // passed its record to the StringWriter.
                var rows = ReadAll(sw.ToString());
                Assert.Equal(2, rows.Length);
                Assert.Equal(fields, rows[0]);
                Assert.Equal(new[] { "second" }, rows[1]);
            }
        }

        /// <summary>
        /// Child and Tags give the dotted key paths Child.Name and Tags.[1] something to walk into.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public int Amount { get; set; }
            public DateTime Day { get; set; }
            public Item Child { get; set; }
            public System.Collections.Generic.List<string> Tags { get; set; }
        }

        /// <summary>
        /// Four columns: plain text 20 characters wide, a right-aligned amount with thousands
        /// grouping, a date with an explicit pattern, and a nested property path.
        /// </summary>
        static ColInfSet Columns()
        {
            return new ColInfSet
            {
                new ColInf { Header = "名前", KeyName = "Name", ColWidth = 20 },
                new ColInf { Header = "金額", KeyName = "Amount", FormatLocal = FormatLocalType.Number3Kugiri, Alignment = FormatAlignment.Right },
                new ColInf { Header = "日付", KeyName = "Day", FormatLocal = FormatLocalType.Date, FormatDataStr = "yyyy/MM/dd" },
                new ColInf { Header = "子", KeyName = "Child.Name" },
            };
        }

        /// <summary>
        /// The second item has no Child, so its Child.Name column must come out empty rather than
        /// fail.
        /// </summary>
        static Item[] Items()
        {
            return new[]
            {
                new Item { Name = "甲野", Amount = 1234, Day = new DateTime(2020, 3, 4), Child = new Item { Name = "乙" } },
                new Item { Name = "丙", Amount = 5, Day = new DateTime(2021, 12, 31) },
            };
        }

        [Fact]
        public void CreateCsvWritesHeaderAndRowsInShiftJis()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            ExcelExportUtil.Create(FormatType.CSV, path, Columns(), Items().GetEnumerator());
            // The CSV is read as code page 932 (Shift_JIS). Every field is quoted, numbers too,
            // and the amount 1234 has no thousands separator even though its column asks for one.
            // The date uses the yyyy/MM/dd pattern.
            var lines = File.ReadAllText(path, System.Text.Encoding.GetEncoding(932)).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            File.Delete(path);
            Assert.Equal(new[]
            {
                "\"名前\",\"金額\",\"日付\",\"子\"",
                "\"甲野\",\"1234\",\"2020/03/04\",\"乙\"",
                "\"丙\",\"5\",\"2021/12/31\",\"\"",
            }, lines);
        }

        [Fact]
        public void CsvExportOfAQuoteReadsBackAsOneField()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            // Only Name is set, so the other three columns hold default or empty values, but the
            // row must still split into exactly four fields. Row 0 is the header.
            ExcelExportUtil.Create(FormatType.CSV, path, Columns(), new[] { new Item { Name = "引用\"あり, カンマ" } }.GetEnumerator());
            var rows = ReadAll(File.ReadAllText(path, System.Text.Encoding.GetEncoding(932)));
            File.Delete(path);
            Assert.Equal(4, rows[1].Length);
            Assert.Equal("引用\"あり, カンマ", rows[1][0]);
        }

        [Fact]
        public void ExcelPageHeaderLandsInItsCellAndIndexedKeyGivesTheElement()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            // Tags.[1] selects the element at index 1, so with tags a and b the cell gets b.
            var cis = new ColInfSet { new ColInf { Header = "名前", KeyName = "Name" }, new ColInf { Header = "札", KeyName = "Tags.[1]" } };
            var setter = new XlsPageSetter { Header = new XlsHeader { new XlsContent { Row = 3, Column = 1, Value = "表題" } } };
            var items = new[] { new Item { Name = "甲野", Tags = new System.Collections.Generic.List<string> { "a", "b" } } };
            ExcelExportUtil.Create(FormatType.Excel, path, cis, items.GetEnumerator(), setter);
            using (var fs = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                // Header content at Row 3, Column 1 lands at zero-based row 2, column 0. With this
                // header, the column titles move down to row index 4 and the first item to row
                // index 5.
                Assert.Equal("表題", sheet.GetRow(2)?.GetCell(0)?.StringCellValue);
                Assert.Equal("名前", sheet.GetRow(4).GetCell(0).StringCellValue);
                Assert.Equal("b", sheet.GetRow(5).GetCell(1).StringCellValue);
            }
            File.Delete(path);
        }

        [Fact]
        public void CreateExcelWritesXlsReadableByNpoi()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
            ExcelExportUtil.Create(FormatType.Excel, path, Columns(), Items().GetEnumerator());
            using (var fs = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                // Row 0 holds the four column titles, and row 1 is the first item.
                Assert.Equal(new[] { "名前", "金額", "日付", "子" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
                var r1 = sheet.GetRow(1);
                Assert.Equal("甲野", r1.GetCell(0).StringCellValue);
                // The amount is stored as a number with format #,### and right alignment, and data
                // cells get a thin top border.
                Assert.Equal(1234d, r1.GetCell(1).NumericCellValue);
                Assert.Equal("#,###", r1.GetCell(1).CellStyle.GetDataFormatString());
                Assert.Equal(NPOI.SS.UserModel.HorizontalAlignment.Right, r1.GetCell(1).CellStyle.Alignment);
                Assert.Equal(NPOI.SS.UserModel.BorderStyle.Thin, r1.GetCell(1).CellStyle.BorderTop);
                // The date comes back as text already formatted with yyyy/MM/dd, not as a date
                // value.
                Assert.Equal("2020/03/04", r1.GetCell(2).StringCellValue);
                Assert.Equal("乙", r1.GetCell(3).StringCellValue);
                Assert.Equal("丙", sheet.GetRow(2).GetCell(0).StringCellValue);
                // Width is counted in 1/256 of a character, so ColWidth 20 gives 20 × 256 = 5120.
                Assert.Equal(20 * 256, sheet.GetColumnWidth(0));
            }
            File.Delete(path);
        }
    }
}
