/*
 * Checks JapaneseDayInfoEx for era, holiday and rokuyo values, and JapaneseOneMonth for month
 * layout and titles. Day builds a day from a date alone, and every other property asserted here is
 * derived from that DateTime. The cases sit on era boundaries, fixed and Monday holidays,
 * substitute and in-between holidays, and the lunar new year.
 */
using System;
using JalsaLia.UI.Core.Ledger;
using Xunit;

namespace JalsaLia.Tests.UICore
{
    public class LedgerTests
    {
        static JapaneseDayInfoEx Day(int y, int m, int d)
        {
            return new JapaneseDayInfoEx { DateTime = new DateTime(y, m, d) };
        }

        [Fact]
        public void EraAndEraYearCrossHeiseiToReiwa()
        {
            var last = Day(2019, 4, 30);
            Assert.Equal((int)EnumEra.Heisei, last.Era);
            Assert.Equal("平成", last.EraStr);
            // The last day before Reiwa is still Heisei 31.
            Assert.Equal(31, last.JYear);

            var first = Day(2019, 5, 1);
            Assert.Equal((int)EnumEra.Reiwa, first.Era);
            // The first year is written as 元年, and later years, months and days are zero-padded to
            // two digits.
            Assert.Equal("令和元年05月01日", first.ToStringWithGengou());
            Assert.Equal("令和02年01月02日", Day(2020, 1, 2).ToStringWithGengou());

            // Before the supported range there is no era, and the plain date is written.
            var old = Day(1872, 12, 31);
            Assert.Equal((int)EnumEra.None, old.Era);
            Assert.Equal(string.Empty, old.EraStr);
            Assert.Equal("1872年12月31日", old.ToStringWithGengou());
        }

        [Fact]
        public void HolidaysAndTheirNames()
        {
            // 2015-01-12 is the second Monday of January.
            var d = Day(2015, 1, 12);
            Assert.True(d.IsHoliday);
            Assert.Equal((int)EnumHolidayName.Coming_of_Age_Day, d.Holiday);
            Assert.Equal("成人の日", d.HolidayStr);
            Assert.Equal("元日", Day(2015, 1, 1).HolidayStr);
            Assert.Equal("天皇誕生日", Day(2015, 12, 23).HolidayStr);
            // The day after a holiday is an ordinary day with an empty name.
            Assert.False(Day(2015, 1, 13).IsHoliday);
            Assert.Equal(string.Empty, Day(2015, 1, 13).HolidayStr);
            // Outside 2007..2050 no holiday is computed.
            Assert.False(Day(2006, 1, 1).IsHoliday);
        }

        [Fact]
        public void SubstituteAndCitizensHolidays()
        {
            // 2015-05-03 was a Sunday, so Wednesday 05-06 is the substitute holiday.
            Assert.Equal("振替休日", Day(2015, 5, 6).HolidayStr);
            // In 2016 May 3 fell on a Tuesday, so May 6 gets no substitute holiday.
            Assert.False(Day(2016, 5, 6).IsHoliday);
            // 2015-09-22 lies between 敬老の日 (09-21) and 秋分の日 (09-23).
            Assert.Equal("敬老の日", Day(2015, 9, 21).HolidayStr);
            Assert.Equal("国民の休日", Day(2015, 9, 22).HolidayStr);
            Assert.Equal("秋分の日", Day(2015, 9, 23).HolidayStr);
        }

        [Fact]
        public void Rokuyo()
        {
            // 2023-01-22 is 旧暦 1/1, always 先勝; the next day is 友引.
            Assert.Equal((int)EnumRokki.Sensho, Day(2023, 1, 22).Rokki);
            Assert.Equal("先勝", Day(2023, 1, 22).RokkiStr);
            Assert.Equal("友引", Day(2023, 1, 23).RokkiStr);
            // 2023-03-22 is 閏2月1日, counted as month 2: 友引.
            Assert.Equal("友引", Day(2023, 3, 22).RokkiStr);
        }

        [Fact]
        public void OneMonthTitleAndFirstWeekday()
        {
            var mon = new JapaneseOneMonth<JapaneseDayInfoEx>(2019, 5);
            // Days are indexed from 0, so index 30 is May 31.
            Assert.Equal(31, mon.Count);
            Assert.Equal(new DateTime(2019, 5, 31), mon[30].DateTime);
            Assert.Equal((int)DayOfWeek.Wednesday, mon.FirstDayOfWeek);
            // May 2019 opens on a Wednesday. Three leading cells plus 31 days make 34 cells, which
            // needs 5 rows of 7.
            Assert.Equal(5, mon.Weeks);
            Assert.Equal("2019年05月", mon.Title);
            // The title's era follows the month: May 2019 is Reiwa and April 2019 is Heisei.
            Assert.Equal("2019年(令和元年)05月", mon.TitleWithGengou);
            Assert.Equal("2019年(平成31年)04月", new JapaneseOneMonth<JapaneseDayInfoEx>(2019, 4).TitleWithGengou);

            // An invalid month shows the current month instead.
            var now = new JapaneseOneMonth<JapaneseDayInfoEx>(2019, 13);
            // The expected date is taken from today, so it changes with the run date.
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), now[0].DateTime);
        }
    }
}
