/*
 * Describes one calendar day in Japanese terms: its era and era year, its national holiday and its
 * rokki name. The date is fixed once through the DateTime setter. Each of Era, JYear, Holiday and
 * Rokki is worked out on first read by a private static checker, then cached in a field that
 * starts at -1. The string properties index static name tables with those cached numbers. Holidays
 * come from fixed month rules plus two equinox day tables, so they are only known from 2007
 * through 2050; eras use JapaneseCalendar and rokki use JapaneseLunisolarCalendar, each within its
 * own range.
 */
using System;
using JalsaLia.UI.Core.Util;
using System.Globalization;

namespace JalsaLia.UI.Core.Ledger
{
    /// <summary>
    /// 日本でのカレンダーを表す「日」情報を表すクラスです。
    /// </summary>
    public class JapaneseDayInfo : VMBase
    {
        /// <summary>
        /// Rokki names indexed by RokkiChecker's result. Entry 0 is empty, and in-range results 1
        /// to 6 pick the named entries, so the order here fixes which name each value gets.
        /// </summary>
        private static string[] _rokkiName = {
					string.Empty, "大安", "赤口", "先勝", "友引", "先負", "仏滅", };

        /// <summary>
        /// Holiday names indexed directly by the int that HolidayChecker returns, so the
        /// EnumHolidayName values must follow this order. Entry 0 is the empty name.
        /// </summary>
        private static string[] _holidayName = {
					 string.Empty
					, "振替休日", "国民の休日", "元日", "成人の日", "建国記念の日", "春分の日", "昭和の日", "憲法記念日", "みどりの日", "こどもの日"
					, "海の日", "敬老の日", "秋分の日", "体育の日", "文化の日", "勤労感謝の日", "天皇誕生日" };

        /// <summary>
        /// Era names indexed by the number JapaneseCalendar.GetEra returns, which counts from 1 at
        /// Meiji. Entry 0 is empty.
        /// </summary>
        private static string[] _eraName = {
			string.Empty, "明治", "大正", "昭和", "平成", "令和" };

        /// <summary>
        /// Shared by every instance: EraChecker uses _jc and RokkiChecker uses _jlc.
        /// </summary>
        private static JapaneseCalendar _jc = new JapaneseCalendar();
        private static JapaneseLunisolarCalendar _jlc = new JapaneseLunisolarCalendar();

        /// <summary>
        /// Lower bound for EraChecker. Earlier dates get EnumEra.None and year 0.
        /// </summary>
        private static DateTime _jcMinSupportedDateTime = new DateTime(1873, 1, 1);
        /// <summary>
        /// The holiday range matches the equinox tables, which have one entry per year from 2007.
        /// HolidayChecker must reject dates outside this range before it indexes the tables.
        /// </summary>
        private static DateTime _minHolidaySupportedDateTime = new DateTime(2007, 1, 1);
        /// <summary>
        /// Set to the last millisecond of 2050, so every time of day on the last day still counts.
        /// 2050 maps to index 43, the last entry of each table.
        /// </summary>
        private static DateTime _maxHolidaySupportedDateTime = new DateTime(2050, 12, 31, 23, 59, 59, 999);

        /// <summary>
        /// Day of March of the vernal equinox, indexed by Year - 2007. There are 44 entries, one
        /// per year from 2007 to 2050; for example, 2020 reads index 13.
        /// </summary>
        private static byte[] _Syunbun = {//春分の日は2007年3月21日～2050年12月31日で設定。
										 21,20,20,21,21,20,20,21,21,20
										,20,21,21,20,20,21,21,20,20,20
										,21,20,20,20,21,20,20,20,21,20
										,20,20,21,20,20,20,21,20,20,20
										,21,20,20,20};

        /// <summary>
        /// Day of September of the autumnal equinox, laid out like _Syunbun: 44 entries indexed by
        /// Year - 2007.
        /// </summary>
        private static byte[] _Syuubun = {//秋分の日は2007年9月21日～2050年12月31日で設定。
										 23,23,23,23,23,22,23,23,23,22
										,23,23,23,22,23,23,23,22,23,23
										,23,22,23,23,23,22,23,23,23,22
										,23,23,23,22,23,23,23,22,22,23
										,23,22,22,23};


        /// <summary>
        /// The day itself. DateTime.MinValue means it is not yet set.
        /// </summary>
        private DateTime _dateTime;
        /// <summary>
        /// Cached results, where -1 means not yet computed. _era and _jyear are only written
        /// together, by EraChecker.
        /// </summary>
        private int _era;
        private int _jyear;
        private int _holiday;
        private int _rokki;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public JapaneseDayInfo()
        {
            // Every cache starts at -1, so the first read of Era, JYear, Holiday or Rokki runs its
            // checker.
            this._dateTime = DateTime.MinValue;			//日付ＭｉｎＶａｌｕｅは未設定の日付
            this._era = -1;
            this._jyear = -1;
            this._holiday = -1;
            this._rokki = -1;
        }

        /// <summary>
        /// 標準日付クラスの日付情報を取得・設定します
        /// </summary>
        /// <remarks>
        /// クラスの値がDateTime.MinValueを保持している場合に限り設定できます
        /// </remarks>
        public DateTime DateTime
        {
            get { return this._dateTime; }
            set
            {
                // The date can be set only while it still holds MinValue, and later assignments
                // are ignored. The caches are never reset, so Era, JYear, Holiday and Rokki must
                // not be read before the date is set, or they stay computed for MinValue.
                if (this._dateTime == DateTime.MinValue)
                {
                    this._dateTime = value;
                }
            }
        }

        /// <summary>
        /// 日付情報の年を取得しまう。
        /// </summary>
        public int Year { get { return this._dateTime.Year; } }

        /// <summary>
        /// 日付情報の月を取得いた罪ます。
        /// </summary>
        public int Month { get { return this._dateTime.Month; } }

        /// <summary>
        /// 日付情報の日を取得しまう。
        /// </summary>
        public int Day { get { return this._dateTime.Day; } }

        /// <summary>
        /// 日付情報の曜日を取得します。
        /// </summary>
        public DayOfWeek DayOfWeek { get { return this._dateTime.DayOfWeek; } }

        /// <summary>
        /// 該当日付の元号設定を取得いたします。
        /// </summary>
        public int Era
        {
            get
            {
                if (this._era == -1)
                {
                    // One call fills both _era and _jyear, so a later JYear read is served from
                    // the cache as well.
                    EraChecker(this._dateTime, out this._era, out this._jyear);
                }
                return this._era;
            }
        }

        /// <summary>
        /// 該当日付の元号文字列（明治、大正、昭和、平成、令和）を取得します。存在しない場合はstring.Empty
        /// </summary>
        public string EraStr { get { return _eraName[this.Era]; } }

        /// <summary>
        /// 該当日付の年情報を取得いたします。
        /// </summary>
        public int JYear
        {
            get
            {
                if (this._jyear == -1)
                {
                    EraChecker(this._dateTime, out this._era, out this._jyear);
                }
                return this._jyear;
            }
        }

        /// <summary>
        /// 該当日付の祝日情報を取得いたします。
        /// </summary>
        public int Holiday
        {
            get
            {
                if (this._holiday == -1)
                {
                    this._holiday = HolidayChecker(this._dateTime);
                }
                return this._holiday;
            }
        }

        /// <summary>
        /// 該当日付の祝日を表す文字列（Holiday）を取得します。存在しない場合は、string.Empty
        /// </summary>
        public string HolidayStr { get { return _holidayName[this.Holiday]; } }

        /// <summary>
        /// 該当日付が祝日かどうかのフラグを取得します。
        /// </summary>
        public bool IsHoliday { get { return this.Holiday != (int)EnumHolidayName.None; } }

        /// <summary>
        /// 該当日付の六輝情報を取得いたします。
        /// </summary>
        public int Rokki
        {
            get
            {
                if (this._rokki == -1)
                {
                    this._rokki = RokkiChecker(this._dateTime);
                }
                return this._rokki;
            }
        }

        /// <summary>
        /// 該当日付の六輝情報を表す文字列（Rokki）を取得します。
        /// </summary>
        public string RokkiStr { get { return _rokkiName[this.Rokki]; } }

        //***************************************************************************
        #region Private methods

        private static void EraChecker(DateTime dateTime, out int era, out int jyear)
        {
            // Only dates from 1873 up to the calendar's own maximum are looked up. GetEra gives
            // the era number that indexes _eraName, and GetYear gives the year within that era;
            // for example, 2018-03-05 gives era 4 and year 30.
            if (_jcMinSupportedDateTime <= dateTime && dateTime <= _jc.MaxSupportedDateTime)
            {
                era = _jc.GetEra(dateTime);
                jyear = _jc.GetYear(dateTime);
            }
            else
            {
                // Outside the range the year is 0, not -1, so the cache still counts as filled.
                era = (int)EnumEra.None;
                jyear = 0;
            }
        }

        private static int RokkiChecker(DateTime dateTime)
        {
            // Dates outside the lunisolar calendar's range return EnumRokki.None instead of being
            // passed to the calendar calls below.
            if (dateTime < _jlc.MinSupportedDateTime || _jlc.MaxSupportedDateTime < dateTime)
            {
                return (int)EnumRokki.None;
            }
            int year = _jlc.GetYear(dateTime);
            // Keeps the year at 1 or more before it is passed to GetLeapMonth.
            if (year == 0)
            {
                //年が0となる場合は1年として扱う
                year = 1;
            }
            int month = _jlc.GetMonth(dateTime);
            // GetLeapMonth gives the position of the leap month within that lunar year, or 0 when
            // the year has none.
            int leapMonth = _jlc.GetLeapMonth(year, _jlc.GetEra(dateTime));
            // GetMonth counts a leap month as a month of its own, so from the leap month on the
            // number is one too high. Decrementing gives the leap month the number of the month it
            // repeats; for example, with leapMonth 5, month 5 becomes 4 and month 7 becomes 6.
            if (leapMonth != 0 && month >= leapMonth)
            {
                month--;
            }
            // The rokki comes from lunar month plus lunar day, taken mod 6 and shifted into 1 to
            // 6. For example, lunar month 1, day 1 gives (1 + 1) % 6 + 1 = 3, which is 先勝 in
            // _rokkiName.
            return (month + _jlc.GetDayOfMonth(dateTime)) % 6 + 1;
        }

        private static int HolidayChecker(DateTime dateTime)
        {
            // Rejecting dates outside 2007 to 2050 first keeps Year - 2007 inside the equinox
            // tables.
            if (dateTime < _minHolidaySupportedDateTime || _maxHolidaySupportedDateTime < dateTime)
            {
                return (int)EnumHolidayName.None;
            }

            // Each month case checks fixed dates first and substitute Mondays after. Months
            // without a case, June and August, fall through to None.
            switch (dateTime.Month)
            {
                case 1:
                    if (dateTime.Day == 1)
                    {
                        return (int)EnumHolidayName.New_Years_Day;
                    }
                    // A Monday on the 2nd is the substitute for New Year's Day falling on Sunday.
                    // A Monday on days 8 to 14 is the second Monday.
                    if (dateTime.DayOfWeek == DayOfWeek.Monday)
                    {
                        if (dateTime.Day == 2)
                        {
                            return (int)EnumHolidayName.Substitute_Holiday;
                        }
                        // (Day - 1) / 7 is the zero-based week of the month: days 1 to 7 give 0
                        // and days 8 to 14 give 1. For example, Monday the 8th gives 7 / 7 = 1.
                        if ((dateTime.Day - 1) / 7 == 1)
                        {
                            return (int)EnumHolidayName.Coming_of_Age_Day;
                        }
                    }
                    break;
                case 2:
                    if (dateTime.Day == 11)
                    {
                        return (int)EnumHolidayName.National_Foundation_Day;
                    }
                    if (dateTime.Day == 12 && dateTime.DayOfWeek == DayOfWeek.Monday)
                    {
                        return (int)EnumHolidayName.Substitute_Holiday;
                    }
                    break;
                case 3:
                    // The equinox day is read from this year's table entry. The Monday right after
                    // it is its substitute.
                    if (dateTime.Day == _Syunbun[dateTime.Year - 2007])
                    {
                        return (int)EnumHolidayName.Vernal_Equinox_Day;
                    }
                    if (dateTime.DayOfWeek == DayOfWeek.Monday && dateTime.Day == _Syunbun[dateTime.Year - 2007] + 1)
                    {
                        return (int)EnumHolidayName.Substitute_Holiday;
                    }
                    break;
                case 4:
                    if (dateTime.Day == 29)
                    {
                        return (int)EnumHolidayName.Showa_Day;
                    }
                    if (dateTime.Day == 30 && dateTime.DayOfWeek == DayOfWeek.Monday)
                    {
                        return (int)EnumHolidayName.Substitute_Holiday;
                    }
                    break;
                case 5:
                    if (dateTime.Day == 3)
                    {
                        return (int)EnumHolidayName.Constitution_Memorial_Day;
                    }
                    if (dateTime.Day == 4)
                    {
                        return (int)EnumHolidayName.Nature_Day;
                    }
                    if (dateTime.Day == 5)
                    {
                        return (int)EnumHolidayName.Children_Day;
                    }
                    // May 6 is a substitute when one of May 3 to 5 falls on a Sunday. Monday
                    // covers a Sunday on the 5th, Tuesday a Sunday on the 4th, and Wednesday a
                    // Sunday on the 3rd.
                    if (dateTime.Day == 6 && ((dateTime.DayOfWeek == DayOfWeek.Monday) || (dateTime.DayOfWeek == DayOfWeek.Tuesday) || (dateTime.DayOfWeek == DayOfWeek.Wednesday)))
                    {
                        return (int)EnumHolidayName.Substitute_Holiday;
                    }
                    break;
                case 7:
                    // Third Monday: (Day - 1) / 7 == 2 holds for days 15 to 21.
                    if (dateTime.DayOfWeek == DayOfWeek.Monday && (dateTime.Day - 1) / 7 == 2)
                    {
                        return (int)EnumHolidayName.Marine_Day;
                    }
                    break;
                case 9:
                    if (dateTime.DayOfWeek == DayOfWeek.Monday && (dateTime.Day - 1) / 7 == 2)
                    {
                        return (int)EnumHolidayName.Respect_for_the_Aged_Day;
                    }
                    if (dateTime.Day == _Syuubun[dateTime.Year - 2007])
                    {
                        return (int)EnumHolidayName.Autumnal_Equinox_Day;
                    }
                    if ((dateTime.DayOfWeek == DayOfWeek.Monday) && (dateTime.Day == _Syuubun[dateTime.Year - 2007] + 1))
                    {
                        return (int)EnumHolidayName.Substitute_Holiday;
                    }
                    // This is a Tuesday between the third Monday and an equinox on Wednesday. (Day
                    // - 2) / 7 == 2 means days 16 to 22, so the Monday before fell on days 15 to
                    // 21. For example, Tuesday the 22nd with an equinox entry of 23 gives (22 - 2)
                    // / 7 = 2.
                    if ((dateTime.DayOfWeek == DayOfWeek.Tuesday) && (dateTime.Day + 1 == _Syuubun[dateTime.Year - 2007]) && (dateTime.Day - 2) / 7 == 2)
                    {
                        return (int)EnumHolidayName.Kokumin_no_Kyujitsu;
                    }
                    break;
                case 10:
                    if (dateTime.DayOfWeek == DayOfWeek.Monday && (dateTime.Day - 1) / 7 == 1)
                    {
                        return (int)EnumHolidayName.Health_and_Sports_Day;
                    }
                    break;
                case 11:
                    if (dateTime.Day == 3)
                    {
                        return (int)EnumHolidayName.Culture_Day;
                    }
                    if (dateTime.Day == 23)
                    {
                        return (int)EnumHolidayName.Labor_Thanksgiving_Day;
                    }
                    // Mondays on the 4th and the 24th follow Sundays on the 3rd and the 23rd.
                    if ((dateTime.DayOfWeek == DayOfWeek.Monday) && (dateTime.Day == 4 || dateTime.Day == 24))
                    {
                        return (int)EnumHolidayName.Substitute_Holiday;
                    }
                    break;
                case 12:
                    if (dateTime.Day == 23)
                    {
                        return (int)EnumHolidayName.The_Emperors_Birthday;
                    }
                    if (dateTime.Day == 24 && dateTime.DayOfWeek == DayOfWeek.Monday)
                    {
                        return (int)EnumHolidayName.Substitute_Holiday;
                    }
                    break;
            }
            // Reached for every in-range date that matched no rule.
            return (int)EnumHolidayName.None;
        }

        #endregion Private methods
    }
}
