/*
 * Tests the model rules under DocumentAdapter. HensuuUtility splits a variable into body and style
 * and finds XML nodes by name path, falling back to xDomain. KVBagUtility parses G2 key=value
 * text. StyleUtility renders node collections and applies a system style per domain, and
 * StyleFactory supplies each domain's default style.
 */
using System.Linq;
using System.Xml;
using JalsaLia.Model;
using JalsaLia.Model.Style;
using Xunit;

namespace JalsaLia.Tests.ValnoTo
{
    /// <summary>
    /// The rules DocumentAdapter's jobs rest on: variable analysis, node search, G2 parsing, system
    /// styles and the shipped data read through the product's factories.
    /// </summary>
    public class ModelTests
    {
        [Fact]
        public void AnalyzeSplitsBodyAndStyle()
        {
            string body = null, style = null;
            // The 【】 are stripped and a trailing [..] becomes the style, with both returned
            // through the ref arguments.
            Assert.True(HensuuUtility.Analyze("【原告・氏名[全角]】", ref body, ref style));
            Assert.Equal("原告・氏名", body);
            Assert.Equal("全角", style);
            // A bare name without 【】 is accepted too, with an empty style.
            Assert.True(HensuuUtility.Analyze("氏名", ref body, ref style));
            Assert.Equal("氏名", body);
            Assert.Equal("", style);
            // Out-of-order brackets return false, and the style is still reset to "".
            Assert.False(HensuuUtility.Analyze("【名前]様式[】", ref body, ref style));
            Assert.Equal("", style);
        }

        [Fact]
        public void EnumNodeFindsByPathAtAnyDepthThenByDomain()
        {
            var doc = new XmlDocument();
            // The 乙 under 甲 sits one level deeper inside <x>. A second 乙 with domain 日付 is in the
            // list, and 丙 with domain 日付 is at the root.
            doc.LoadXml("<r><list><container xName=\"甲\"><x><item xName=\"乙\">1</item></x></container>"
                + "<item xName=\"乙\" xDomain=\"日付\">2</item></list><item xName=\"丙\" xDomain=\"日付\">3</item></r>");

            // The path 甲・乙 finds only the 乙 under 甲, even through the extra <x> level.
            Assert.Equal(new[] { "1" }, HensuuUtility.EnumNode("甲・乙", doc).Select(n => n.InnerText));
            Assert.Equal(new[] { "1", "2" }, HensuuUtility.EnumNode("乙", doc).Select(n => n.InnerText));
            // No element is named 日付, so matching falls to xDomain, giving 2 and 3 in document
            // order.
            Assert.Equal(new[] { "2", "3" }, HensuuUtility.EnumNode("日付", doc).Select(n => n.InnerText));
            Assert.Empty(HensuuUtility.EnumNode("丁", doc));
            // A null document yields null, not an empty sequence.
            Assert.Null(HensuuUtility.EnumNode("乙", (XmlDocument)null));
        }

        [Fact]
        public void G2StringParsesQuotesAndEscapes()
        {
            // Spaces, tabs and the ideographic space separate items, and quotes keep spaces inside
            // a value. Per the asserts, $b gives a double quote and $M$J gives \n. Only the first
            // = splits, and a key without = gets "".
            var kvb = KVBagUtility.FromG2String("  a=1 b=\"x y\"\u3000c=$bq$b\td=l1$M$Jl2 e=k=v f");
            Assert.Equal("1", kvb["a"]);
            Assert.Equal("x y", kvb["b"]);
            Assert.Equal("\"q\"", kvb["c"]);
            Assert.Equal("l1\nl2", kvb["d"]);
            Assert.Equal("k=v", kvb["e"]);
            Assert.Equal("", kvb["f"]);
            // Input of separators only gives null.
            Assert.Null(KVBagUtility.FromG2String(" \u3000"));
            // One bag per line, and the blank line adds none, hence 2.
            Assert.Equal(2, KVBagListUtility.FromG2String("a=1\n\nb=2").Count);

            // 行末の改行は値に入らず、次の行は別の項目になる
            kvb = KVBagUtility.FromG2String("a=1\r\nb=\"x y\"\r\nc=3\r\n");
            // Keys come back in input order, and CRLF ends each item.
            Assert.Equal(new[] { "a", "b", "c" }, kvb.Keys.ToArray());
            Assert.Equal("1", kvb["a"]);
            Assert.Equal("3", kvb["c"]);
        }

        [Fact]
        public void NodeRenderingKeepsEarlierTextPastEmptyOrStylelessParts()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<r><item xName=\"a\">甲</item><item xName=\"b\"></item><item xName=\"c\">丙</item>"
                + "<list><container xDomain=\"当事者\"><item xName=\"氏名\">甲</item></container>"
                + "<container xDomain=\"未定義\"><item xName=\"氏名\">乙</item></container>"
                + "<container xDomain=\"当事者\"><item xName=\"氏名\">丙</item></container></list></r>");
            var items = doc.DocumentElement.ChildNodes.Cast<XmlNode>().ToList();

            string result;
            // The empty item b adds nothing, and non-empty parts are joined with \n.
            Assert.True(StyleUtility.EvalNodeCollection(items.Take(2).ToList(), "", out result));
            Assert.Equal("甲", result);
            Assert.True(StyleUtility.EvalNodeCollection(items.Take(3).ToList(), "", out result));
            Assert.Equal("甲\n丙", result);

            string list = null;
            // The container whose domain is 未定義 is skipped, leaving 甲、丙.
            Assert.True(StyleUtility.EvalNodeStyle(items[3], "氏名のみ", ref list));
            Assert.Equal("甲、丙", list);
        }

        /// <summary>
        /// Amounts are grouped by 億 and 万, and empty groups are dropped, so 2200000000 gives ２２億.
        /// 12345678901 is past the int range and still renders. 1234.50 drops its trailing zero,
        /// and 文字 text passes through unchanged.
        /// </summary>
        [Theory]
        [InlineData("日付", "2026/04/01", "和暦", "令和８年４月１日")]
        [InlineData("日付", "2026/04/01", "西暦半角", "2026年4月1日")]
        [InlineData("時刻", "9:5", "午前午後", "午前９時０５分")]
        [InlineData("時刻", "15:30", "AMPM", "PM 3:30")]
        [InlineData("時刻", "0:10", "時計", "午前１２時１０分")]
        [InlineData("時刻", "12:00", "太政官達337", "午後零時００分")]
        [InlineData("金額", "123456789", "全角", "１億２３４５万６７８９")]
        [InlineData("金額", "1234.50", "半角カンマ", "1,234.5")]
        [InlineData("数値", "1234567", "全角カンマ", "１，２３４，５６７")]
        [InlineData("番号", "ＡＢ１２", "半角", "AB12")]
        [InlineData("郵便番号", "1234567", "半角", "123-4567")]
        [InlineData("郵便番号", "123-4567", "5", "5")]
        [InlineData("郵便番号", "１２３－４５６７", "半角", "123-4567")]
        [InlineData("金額", "2200000000", "全角", "２２億")]
        [InlineData("金額", "12345678901", "半角", "123億4567万8901")]
        [InlineData("文字", "そのまま", "全角", "そのまま")]
        public void ApplySystemStyleFormatsEachDomain(string domain, string source, string style, string expected)
        {
            string result = null;
            Assert.True(StyleUtility.ApplySystemStyle(domain, source, style, ref result));
            Assert.Equal(expected, result);
        }

        [Fact]
        public void SentinelsSurviveTheTextRoundTrip()
        {
            string result = null;
            // Sentinel constants go through ToString and are recognized again from text.
            StyleUtility.ApplySystemStyle("時刻", DateTimeConstant.TIME_UNDEFINED.ToString(), "24", ref result);
            Assert.Equal("(未定)", result);
            StyleUtility.ApplySystemStyle("時刻", DateTimeConstant.TIME_ALLDAY.ToString(), "24", ref result);
            Assert.Equal("終日", result);
            StyleUtility.ApplySystemStyle("日付", DateTimeConstant.DATE_UNDEFINED.ToString(), "簡易半角", ref result);
            Assert.Equal("    /  /  ", result);
            // An empty date keeps the layout with blanks in place of the digits.
            StyleUtility.ApplySystemStyle("日付", "", "西暦半角", ref result);
            Assert.Equal("    年  月  日", result);
        }

        [Theory]
        [InlineData("日付", "2026/04/01")]
        [InlineData("時刻", "9:05")]
        [InlineData("金額", "1234")]
        [InlineData("数値", "1234")]
        [InlineData("番号", "12")]
        [InlineData("郵便番号", "1234567")]
        public void UnknownStyleFallsBackToADefaultTheSwitchKnows(string domain, string source)
        {
            string byDefault = null, byUnknown = null;
            // The default style must be in the domain's style set, and an unknown style must
            // render the same non-empty text as that default.
            string def = StyleFactory.Instance.GetDefaultStyle(domain);
            Assert.Contains(def, StyleFactory.Instance.GetStyleSet(domain).Keys);
            StyleUtility.ApplySystemStyle(domain, source, def, ref byDefault);
            StyleUtility.ApplySystemStyle(domain, source, "未知のスタイル", ref byUnknown);
            Assert.Equal(byDefault, byUnknown);
            Assert.NotEqual("", byUnknown);
        }
    }
}
