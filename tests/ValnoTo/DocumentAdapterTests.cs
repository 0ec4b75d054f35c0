/*
 * Builds one case folder in the temp directory and drives DocumentAdapter against it. The folder
 * holds a UTF-8 variable list, an Index file in code page 932 and one sheet with a date, an
 * amount, a plaintiff container and a list of two defendants. The .docx path given to the adapter
 * is never created, so the adapter locates its data through the path's folder alone. Each call
 * passes a bracketed variable with an optional style. Success returns 0 with formatted text, and
 * failure returns -1 and sets the value to an empty string.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using JalsaLia.UI.ValnoTo;
using Xunit;

namespace JalsaLia.Tests.ValnoTo
{
    /// <summary>
    /// The macro's calls through DocumentAdapter over a small case folder built here.
    /// </summary>
    public class DocumentAdapterTests
    {
        /// <summary>
        /// Built once when the class is first used, so every test shares this folder.
        /// </summary>
        static readonly string CaseDir = BuildCase();

        static string BuildCase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "valnoto-case-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // 裁判所 exists only in this list and not in sheet1.xml, yet 【裁判所】 still resolves, so the
            // adapter reads both files.
            File.WriteAllText(Path.Combine(dir, "変数一覧.xml"),
                "<container xName=\"変数一覧\"><item xName=\"裁判所\" xDomain=\"文字\">東京地方裁判所</item></container>", Encoding.UTF8);
            // The single Index line names sheet1.xml in the key=value form that
            // KVBagUtility.FromG2String parses.
            File.WriteAllText(Path.Combine(dir, "Index"),
                "sheet1.xml=\"XMLFileName=sheet1.xml title=訴状\"\n", Encoding.GetEncoding(932));
            // Format slots: {0} container name, {1} name, {2} postal code, {3} address.
            string party = "<container xName=\"{0}\" xDomain=\"当事者\"><item xName=\"氏名\" xDomain=\"氏名\">{1}</item>"
                + "<item xName=\"郵便番号\" xDomain=\"郵便番号\">{2}</item><item xName=\"住所\" xDomain=\"住所\">{3}</item></container>";
            File.WriteAllText(Path.Combine(dir, "sheet1.xml"), "<container xName=\"訴状\">"
                + "<item xName=\"提訴日\" xDomain=\"日付\">2026/04/01</item>"
                + "<item xName=\"訴額\" xDomain=\"金額\">1234567</item>"
                + string.Format(party, "原告", "山田太郎", "1000001", "東京都千代田区")
                + "<list xName=\"被告一覧\" xDomain=\"当事者一覧\">"
                + string.Format(party, "被告", "鈴木一郎", "5300001", "大阪市北区")
                + string.Format(party, "被告", "佐藤花子", "4600001", "名古屋市中区")
                + "</list></container>", Encoding.UTF8);
            return dir;
        }

        static string Doc { get { return Path.Combine(CaseDir, "訴状.docx"); } }

        static string Wide(string s)
        {
            // Shifts ASCII digits to full-width by offset, for example '8' to '８', and leaves
            // every other character as it is.
            return new string(s.Select(c => c >= '0' && c <= '9' ? (char)(c - '0' + '０') : c).ToArray());
        }

        /// <summary>
        /// A style in brackets changes the rendering, for example 1234567 with 全角 gives １２３万４５６７
        /// and the 原告 postal code with 半角 gives 100-0001.
        /// </summary>
        [Theory]
        [InlineData("【提訴日】", "令和８年４月１日")]
        [InlineData("【訴額[全角]】", "１２３万４５６７")]
        [InlineData("【原告・郵便番号[半角]】", "100-0001")]
        [InlineData("【裁判所】", "東京地方裁判所")]
        [InlineData("【原告】", "東京都千代田区　山田太郎")]
        [InlineData("【原告[宛名]】", "〒１００－０００１\n東京都千代田区\n山田太郎")]
        [InlineData("【被告一覧[氏名のみ]】", "鈴木一郎、佐藤花子")]
        public void GetValueFormatsItemsContainersAndLists(string hensuu, string expected)
        {
            // Starts non-empty so the check proves the adapter overwrites the value.
            string value = "x";
            Assert.Equal(0, new DocumentAdapter().GetValue(Doc, hensuu, ref value));
            Assert.Equal(expected, value);
        }

        /// <summary>
        /// The second case has its brackets out of order, which HensuuUtility.Analyze rejects. The
        /// third names nothing in either file.
        /// </summary>
        [Theory]
        [InlineData("【被告】")]
        [InlineData("【被告]様式[】")]
        [InlineData("【どこにもない】")]
        public void GetValueFailsWithMinusOneAndEmptyValue(string hensuu)
        {
            string value = "x";
            Assert.Equal(-1, new DocumentAdapter().GetValue(Doc, hensuu, ref value));
            Assert.Equal(string.Empty, value);
        }

        [Fact]
        public void GetValueGivesMinusOneWhenTheIndexNamesAMissingSheet()
        {
            string dir = Path.Combine(Path.GetTempPath(), "valnoto-broken-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The Index points at a sheet file that is never written.
            File.WriteAllText(Path.Combine(dir, "Index"), "missing.xml=\"XMLFileName=missing.xml\"\n", Encoding.GetEncoding(932));
            string value = "x";
            Assert.Equal(-1, new DocumentAdapter().GetValue(Path.Combine(dir, "訴状.docx"), "【提訴日】", ref value));

            // 先に別の文書を読んだアダプタでも、その文書の値を返さない
            var adapter = new DocumentAdapter();
            Assert.Equal(0, adapter.GetValue(Doc, "【提訴日】", ref value));
            Assert.Equal(-1, adapter.GetValue(Path.Combine(dir, "訴状.docx"), "【提訴日】", ref value));
            Assert.Equal(string.Empty, value);
        }

        [Fact]
        public void EditValueOfTodayNeedsNoDocumentData()
        {
            // Japanese calendar, so "gg" prints the era name and "y" the era year. Wide then turns
            // the digits full-width to match the adapter's output.
            var ci = new CultureInfo("ja-JP", true);
            ci.DateTimeFormat.Calendar = new JapaneseCalendar();
            string value = string.Empty;
            var adapter = new DocumentAdapter();
            // This folder does not exist, yet 【＃今日】 still returns 0.
            string noCase = Path.Combine(Path.GetTempPath(), "no-such-case", "a.docx");

            Assert.Equal(0, adapter.EditValue(noCase, "【＃今日】", ref value));
            Assert.Equal(Wide(DateTime.Today.ToString("ggy年M月d日", ci)), value);
            // With 簡易半角 the date comes back as half-width yyyy/MM/dd.
            Assert.Equal(0, adapter.EditValue(noCase, "【＃今日[簡易半角]】", ref value));
            Assert.Equal(DateTime.Today.ToString("yyyy/MM/dd"), value);
        }
    }
}
