/*
 * Tests the view models behind the input dialogs by running their commands and setting their
 * properties directly, then checking the strings and lists they produce. Most cases read shipped
 * data such as style sets, formulas and document parts, so their expectations follow that data.
 * The style-setting test writes the real default-style file, then puts back its old bytes or
 * deletes it. The calculator tests load a formula context into the private _ctx field and call the
 * private onSetupVM through reflection, so renaming either member breaks them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JalsaLia.Model;
using JalsaLia.Model.Formula;
using JalsaLia.Model.Style;
using JalsaLia.UI.InputSupport.Paragraph;
using JalsaLia.UI.InputSupport.SheetSelector;
using JalsaLia.UI.InputSupport.Style;
using JalsaLia.UI.InputSupport.Time;
using JalsaLia.UI.InputSupport.VariableCalculator;
using TalbeRel;
using Xunit;

namespace JalsaLia.Tests.InputSupport
{
    /// <summary>
    /// 入力支援ダイアログのビューモデル（WPF の型を持たず Mono で読めるもの）。
    /// スタイル・数式・文例は ValnoTo の出力に置かれた PluginData を読む。
    /// </summary>
    public class InputSupportVMTests
    {
        [Fact]
        public void TimeCommandsCarryAndWrapIntoTimeString()
        {
            var vm = new TimeVM();
            vm.Style = "24";
            vm.SetTimeCategoryCommand.Execute("午後");
            vm.SetHourCommand.Execute("3");
            vm.SetMinuteCommand.Execute("50");
            // 午後 with hour 3 and minute 50 gives 15:50 in the 24 style. Adding 15 minutes carries
            // past 59 into the hour, giving 16:05.
            vm.AddMinuteCommand.Execute("15");
            Assert.Equal("16:05", vm.TimeString);

            // 16 − 17 = −1 wraps round to 23, while the minutes stay at 05.
            vm.AddHourCommand.Execute("-17");
            Assert.Equal("23:05", vm.TimeString);

            // The 終日 category replaces the whole time string with its own name.
            vm.SetTimeCategoryCommand.Execute("終日");
            Assert.Equal("終日", vm.TimeString);
        }

        [Fact]
        public void SheetSelectorListsIndexEntriesWithFileNameAndSummary()
        {
            var kvb = new KVBag();
            kvb.SetValue("title", "売買代金");
            kvb.SetValue("事件番号", "令和6年(ワ)第1号");
            kvb.SetValue("事件詳細区分", "通常");
            kvb.SetValue("事件名", "売買代金請求事件");
            // The dictionary key becomes FileName and the title entry becomes Title.
            var vm = new SheetSelectorVM(new Dictionary<string, IKVBag> { { "sheet1.xml", kvb } });

            SheetContext sc = vm.List.Single();
            Assert.Equal("sheet1.xml", sc.FileName);
            Assert.Equal("売買代金", sc.Title);
            // Summary joins the case number and the detail with a full-width space, then puts the
            // case name on a new line indented by two full-width spaces.
            Assert.Equal("令和6年(ワ)第1号\u3000通常\n\u3000\u3000売買代金請求事件", sc.Summary);
        }

        [Fact]
        public void StyleSelectorListsTheDomainsStyleSet()
        {
            var vm = new StyleSelectorVM(StyleFactory.Instance.GetStyleSet("時刻"));
            Assert.Contains("二四", vm.List.Select(sc => sc.Name));
            // The list holds exactly one entry per style in the domain's set.
            Assert.Equal(StyleFactory.Instance.GetStyleSet("時刻").Count, vm.List.Count);
        }

        [Fact]
        public void StyleSettingSaveReachesStyleFactoryAndItsFile()
        {
            // SaveStyleCommand writes this file, so its bytes are kept here and put back in
            // finally. If the file did not exist before, it is deleted instead.
            string path = Path.Combine(PluginEnv.BASE_PATH, "Style", "DefaultStyle.xml");
            byte[] before = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                // 実在しないドメインで試し、並行する他のテストの既定スタイルを変えない
                var vm = new StyleSettingVM();
                vm.Style["試験ドメイン"] = "試験スタイル";
                vm.SaveStyleCommand.Execute(null);

                // One save both updates the in-memory default in StyleFactory and writes the file.
                Assert.Equal("試験スタイル", StyleFactory.Instance.DefaultStyle["試験ドメイン"]);
                Assert.Equal("試験スタイル", KVBag.LoadXmlFile(path)["試験ドメイン"]);
                // The file must still give 日付 the default StyleFactory holds, so the save does not
                // drop entries it did not change.
                Assert.Equal(StyleFactory.Instance.GetDefaultStyle("日付"), KVBag.LoadXmlFile(path)["日付"]);
            }
            finally
            {
                if (before == null) File.Delete(path); else File.WriteAllBytes(path, before);
            }
        }

        [Fact]
        public void FormulaSelectorListsShippedFormulaByTitle()
        {
            var vm = new FormulaSelectorVM();
            // List is keyed by title; for this shipped formula, the value under the title is the
            // same string.
            Assert.Equal("遅延損害金", vm.List["遅延損害金"]);
        }

        [Fact]
        public void VarCalcEvaluatesFormulasInOrderIntoStyledResult()
        {
            // 数式は選択ダイアログ経由でしか入らないので、SelectFormula が行う設定をそのまま行う
            var vm = new VarCalcVM();
            vm.Style = "半角カンマ";
            typeof(VarCalcVM).GetField("_ctx", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(vm, FormulaFactory.Instance.LoadFormula("遅延損害金"));
            // onSetupVM is invoked after _ctx is set, since the ValueList read next must hold that
            // context's variables.
            typeof(VarCalcVM).GetMethod("onSetupVM", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            var values = vm.ValueList.ToDictionary(v => v.Name);
            // Setting each input's Value recomputes the dependent values with no further call.
            values["元金"].Value = "1000000";
            values["年利"].Value = "3";
            values["日数"].Value = "73";

            // 6000 equals 30,000 (one year's 3% on 1,000,000) times 73/365, and 合計 adds it to the
            // principal. Result shows 損害金 in the 半角カンマ style as 6,000.
            Assert.Equal("6000", values["損害金"].Value);
            Assert.Equal("1006000", values["合計"].Value);
            Assert.Equal("6,000", vm.Result);
        }

        [Fact]
        public void VarCalcRestylingFormatsTheRawResultAgain()
        {
            // 千単位に縮める書式でも、出力スタイルを選び直すたびに縮まない
            var vm = new VarCalcVM();
            FormulaContext ctx = FormulaFactory.Instance.LoadFormula("遅延損害金");
            // The trailing comma in #,##0, divides by 1000, so a raw 6000 is shown as 6.
            ctx.BaseSetting.SetValue("format", "#,##0,");
            typeof(VarCalcVM).GetField("_ctx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, ctx);
            typeof(VarCalcVM).GetMethod("onSetupVM", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            var values = vm.ValueList.ToDictionary(v => v.Name);
            values["元金"].Value = "1000000";
            values["年利"].Value = "3";
            values["日数"].Value = "73";
            // Here Style is set only after the inputs. The second, identical assignment must
            // format the raw 6000 again; scaling the shown 6 by 1000 once more would round to 0.
            vm.Style = "半角カンマ";
            Assert.Equal("6", vm.Result);
            vm.Style = "半角カンマ";
            Assert.Equal("6", vm.Result);
        }

        [Fact]
        public void ParagraphTreeListsPartsAndSelectionGivesContent()
        {
            var vm = new ParagraphSelectorVM();
            // The root node is the DocumentParts folder itself. Folders appear as DirectoryNode
            // and parts as FileNode.
            Assert.Equal("DocumentParts", vm.Root.Title);

            var folder = vm.Root.ChildNodes.OfType<DirectoryNode>().Single(n => n.Title == "訴状");
            var part = folder.ChildNodes.OfType<FileNode>().Single(n => n.Title == "訴訟費用");
            vm.SelectedItem = part;
            // Selecting a part loads its text into Text.
            Assert.StartsWith("訴訟費用は被告の負担とする。", vm.Text);

            vm.SelectedItem = folder;
            // Selecting a folder clears Text to null.
            Assert.Null(vm.Text);
        }
    }
}
