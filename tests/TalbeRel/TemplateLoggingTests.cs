/*
 * Drives GenTextMergeProcessor over a dictionary-backed data source, and checks logging and
 * profiling output. The merge asks the source for each 【】 field and for the count of a
 * 《｛count｝body》 block. It repeats the body that many times and resolves unnumbered 当事者 fields in
 * it to 〈１〉, 〈２〉 and so on, while malformed blocks are copied through as text. The logger test
 * reads the log file named in the app config, and the profiler test uses static state, so it
 * clears it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JalsaLia.TemplateEngine;
using JalsaLia.TemplateEngine.GenText;
using TalbeRel;
using TalbeRel.Logging;
using Xunit;

namespace JalsaLia.Tests.TalbeRel
{
    public class TemplateLoggingTests
    {
        /// <summary>
        /// Records every expression asked for. Count queries are recorded with a leading # and
        /// return 2 for any expression containing 当事者〈数〉 and 0 otherwise; unknown fields give null.
        /// </summary>
        class DataSource : ITEDataSource
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public readonly List<string> Asked = new List<string>();
            public string GetStringValue(string expr) { Asked.Add(expr); string v; return Values.TryGetValue(expr, out v) ? v : null; }
            public long GetCollectionCount(string expr) { Asked.Add("#" + expr); return expr.Contains("当事者〈数〉") ? 2 : 0; }
            public ITEDataEnumCtx GetEnumCtx(string expr) { return null; }
        }

        [Fact]
        public void MergeFillsFieldsAndRepeatsBlocks()
        {
            var ds = new DataSource();
            ds.Values["事件名"] = "損害<賠償>";
            ds.Values["当事者〈１〉・氏名"] = "甲";
            ds.Values["当事者〈２〉・氏名"] = "乙";
            var p = new GenTextMergeProcessor("件:【事件名】/《｛【当事者〈数〉】｝[【当事者・氏名】]》/【不明】.", ds);
            p.DoMerge();
            // Field values are HTML-escaped, the block repeats twice with 甲 and 乙, and the unknown
            // field yields nothing.
            Assert.Equal("件:損害&lt;賠償&gt;/[甲][乙]/.", p.ToString());
            Assert.Contains("#当事者〈数〉", ds.Asked);
            Assert.Throws<ArgumentNullException>(() => new GenTextMergeProcessor("x", null));
        }

        /// <summary>
        /// A value that itself looks like a field, such as 【原告】, is not merged again. Prefixes like
        /// 事件〈１〉・ and the 『略』 marker carry the loop index into the body's fields, and a blank after
        /// 【 is ignored. Without a closing 》 or ｝ the block head is copied verbatim, while later
        /// fields still merge.
        /// </summary>
        [Theory]
        [InlineData("【事件名】/《｛【当事者〈数〉】｝[【当事者・氏名】【当事者代理人】]》", "【原告】/[甲代][乙代]")]
        [InlineData("《｛【 事件〈１〉・当事者〈数〉】｝[【事件〈１〉・当事者・氏名】]》", "[甲][乙]")]
        [InlineData("《｛【事件『略』〈１〉・当事者〈数〉】｝[【事件〈１〉『略』・当事者・氏名】]》", "[甲][乙]")]
        [InlineData("《｛【当事者〈数〉『略』】｝[【当事者『略』・氏名】]》", "[甲][乙]")]
        [InlineData("《｛【当事者〈数〉・】｝x》", "xx")]
        [InlineData("《｛【当事者〈数〉】｝[【当事者・氏名】]/【件】", "《｛【当事者〈数〉】｝[]/K")]
        [InlineData("《｛【当事者〈数〉】[a]》", "《｛【当事者〈数〉】[a]》")]
        [InlineData("《｛【当事者〈数〉】[a]》《｛【当事者〈数〉】｝b》", "《｛【当事者〈数〉】[a]》bb")]
        public void MergeParsesLoopHeadsAndEnds(string doc, string expected)
        {
            var ds = new DataSource();
            ds.Values["事件名"] = "【原告】";
            ds.Values["原告"] = "X";
            ds.Values["件"] = "K";
            ds.Values["当事者代理人"] = "代";
            foreach (var head in new[] { "", "事件〈１〉・", "事件〈１〉『略』・" })
            {
                ds.Values[head + "当事者〈１〉・氏名"] = "甲";
                ds.Values[head + "当事者〈２〉・氏名"] = "乙";
            }
            ds.Values["当事者〈１〉『略』・氏名"] = "甲";
            ds.Values["当事者〈２〉『略』・氏名"] = "乙";
            var p = new GenTextMergeProcessor(doc, ds);
            // Running the merge on a task with a timeout turns a merge that never ends on
            // malformed input into a failed assertion instead of a hung test run.
            var merge = System.Threading.Tasks.Task.Run(() => p.DoMerge());
            Assert.True(merge.Wait(5000), "DoMerge did not end");
            Assert.Equal(expected, p.ToString());
        }

        [Fact]
        public void LoggerWritesToTheFileNamedInAppConfig()
        {
            var marker = Guid.NewGuid().ToString();
            Logger.Write("Cat", LogSeverity.Information, "info " + marker);
            Logger.GetLog(typeof(TemplateLoggingTests)).Write(new InvalidOperationException("boom"), "err " + marker, LogSeverity.Error);
            Logger.Write("Cat", LogSeverity.Verbose, "verbose " + marker);
            var path = Path.GetFullPath("jalsalia-tests.log");
            string text;
            // FileShare.ReadWrite lets the file be read while the logger may still hold it open
            // for writing.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                text = new StreamReader(fs).ReadToEnd();
            Assert.Contains("[Cat]info " + marker, text);
            // A log from GetLog(typeof(...)) is tagged with the type's short name, and the
            // exception's type and message are written too.
            Assert.Contains("[TemplateLoggingTests]err " + marker, text);
            Assert.Contains("System.InvalidOperationException: boom", text);
            // the source switch admits Information and above only
            Assert.DoesNotContain("verbose " + marker, text);
        }

        [Fact]
        public void StressProfilerReportsSessionsAndCounts()
        {
            StressProfiler.Clear();
            StressProfiler.StartSession("sess");
            StressProfiler.Start("Load");
            // Names match without regard to case. All three spellings land on one entry, reported
            // as Load with a count of 2, the number of Stop calls here.
            StressProfiler.Start("load");
            StressProfiler.Stop("LOAD");
            StressProfiler.Start("Load");
            StressProfiler.Stop("Load");
            var report = StressProfiler.Report();
            Assert.Contains("---- sess ----", report);
            Assert.Contains("[Load] (2)", report);
            Assert.Contains("[SUBTOTAL] (2)", report);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "prof.txt");
            // ToFile creates the missing GUID directory.
            StressProfiler.ToFile(path);
            Assert.True(File.Exists(path));
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
