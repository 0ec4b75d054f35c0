/*
 * Tests how DataGridColumnSetting saves its columns to a key-value bag and restores or merges
 * them. The bag holds the comma-joined key list under |ColumnKeys| and one Key.Field entry per
 * saved field. Restoring fills unsaved fields from ColumnSettingDataDefault when one is set, and
 * MergeSettings reconciles a saved bag with the columns added through AddDefaultSetting. Layout
 * renders the result as Key=DisplayIndex in display order for compact comparison.
 */
using System.Linq;
using JalsaLia.UI.Core.Controls;
using TalbeRel;
using Xunit;

namespace JalsaLia.Tests.UICore
{
    public class DataGridColumnSettingTests
    {
        /// <summary>
        /// Builds a column with every field set. DisplayName is the key plus 名, which later shows
        /// whether a value came from the defaults.
        /// </summary>
        static DataGridColumnSettingItem Item(string key, int index, double width, WidthUnit unit)
        {
            return new DataGridColumnSettingItem
            {
                ColumnKey = key, DisplayName = key + "名", DisplayIndex = index,
                Width = width, WidthUnit = unit, Visible = TriState.True, SortOrder = SortOrder.None
            };
        }

        static string Layout(DataGridColumnSetting s)
        {
            return string.Join(" ", s.GetSettingListOrderbyIndex().Select(i => i.ColumnKey + "=" + i.DisplayIndex));
        }

        [Fact]
        public void SavedBagRestoresEveryColumn()
        {
            var s = new DataGridColumnSetting();
            s.AddDefaultSetting(Item("A", 0, 80.5, WidthUnit.Pixel));
            s.AddDefaultSetting(Item("B", 1, 2, WidthUnit.Star));
            // ResetSettings makes the defaults the current columns, and the edits below apply to
            // that current copy.
            s.ResetSettings();
            s.GetSetting("B").SortOrder = SortOrder.Desc;
            s.GetSetting("B").Visible = TriState.False;

            IKVBag bag = s.ColumnSettingData;
            // The key list is stored comma-joined in column order.
            Assert.Equal("A,B", bag["|ColumnKeys|"]);

            var r = new DataGridColumnSetting();
            r.ColumnSettingData = bag;
            Assert.Equal("A=0 B=1", Layout(r));
            // ToString covers every field, so equal strings show that each column came back whole,
            // including B's sort order and hidden state.
            Assert.Equal(s.GetSetting("A").ToString(), r.GetSetting("A").ToString());
            Assert.Equal(s.GetSetting("B").ToString(), r.GetSetting("B").ToString());
            Assert.True(r.ExistsUserSortColumn());
            r.ClearSortOrder();
            Assert.False(r.ExistsUserSortColumn());

            // A bag without the column list leaves no columns.
            r.ColumnSettingData = new KVBag();
            Assert.False(r.ExistsCurrentData());
        }

        [Fact]
        public void MissingSavedValuesComeFromTheDefaultBag()
        {
            var d = new DataGridColumnSetting();
            d.AddDefaultSetting(Item("A", 0, 50, WidthUnit.Pixel));
            d.AddDefaultSetting(Item("B", 1, 60, WidthUnit.Pixel));
            d.ResetSettings();

            var saved = new KVBag();
            saved.Add("|ColumnKeys|", "B,X");
            saved.Add("B.DisplayIndex", "0");
            saved.Add("B.Width", "99");

            var s = new DataGridColumnSetting();
            s.ColumnSettingDataDefault = d.ColumnSettingData;
            s.ColumnSettingData = saved;
            // The column list comes from the defaults; A has no saved index, so all of A is read
            // from them, while B keeps its saved fields and leaves the rest unset.
            Assert.Equal(50, s.GetSetting("A").Width);
            Assert.Equal(WidthUnit.Pixel, s.GetSetting("A").WidthUnit);
            Assert.Equal(0, s.GetSetting("B").DisplayIndex);
            Assert.Equal(99, s.GetSetting("B").Width);
            Assert.Null(s.GetSetting("B").DisplayName);
            Assert.Equal(WidthUnit.UnDefined, s.GetSetting("B").WidthUnit);
            // X appears only in the saved list and not in the defaults, so it is not a column and
            // the lookup throws.
            Assert.Throws<System.ApplicationException>(() => s.GetSetting("X"));

            // Resetting discards the saved values, so B's width returns to the default of 60.
            s.ResetSettings();
            Assert.Equal(60, s.GetSetting("B").Width);
        }

        [Fact]
        public void MergeDropsUnknownInsertsNewAndFillsUnset()
        {
            var saved = new KVBag();
            saved.Add("|ColumnKeys|", "A,B,Old");
            saved.Add("A.DisplayIndex", "0");
            saved.Add("A.Width", "80");
            saved.Add("A.WidthUnit", "Pixel");
            saved.Add("Old.DisplayIndex", "1");
            saved.Add("B.DisplayIndex", "2");
            saved.Add("B.Width", "80");
            saved.Add("B.WidthUnit", "Pixel");

            var s = new DataGridColumnSetting();
            s.AddDefaultSetting(Item("A", 0, 10, WidthUnit.Auto));
            s.AddDefaultSetting(Item("B", 1, 2, WidthUnit.Star));
            s.AddDefaultSetting(Item("C", 1, 30, WidthUnit.Pixel));
            s.ColumnSettingData = saved;
            // Old has no default and is dropped. C is new in the defaults and takes its default
            // index 1, so the saved B at 2 follows it.
            s.MergeSettings();

            Assert.Equal("A=0 C=1 B=2", Layout(s));
            // A keeps its saved pixel width against an Auto default; B takes the Star default.
            Assert.Equal("A名", s.GetSetting("A").DisplayName);
            Assert.Equal(80, s.GetSetting("A").Width);
            Assert.Equal(WidthUnit.Pixel, s.GetSetting("A").WidthUnit);
            Assert.Equal(WidthUnit.Star, s.GetSetting("B").WidthUnit);
            Assert.Equal(2, s.GetSetting("B").Width);
            // B saved no visibility, so the default True fills it.
            Assert.Equal(TriState.True, s.GetSetting("B").Visible);
            Assert.Throws<System.ApplicationException>(() => s.GetSetting("Old"));
        }
    }
}
