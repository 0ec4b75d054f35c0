/*
 * Calendar helpers: boundary dates for day, week, month and year, same-period checks, and a
 * conversion between DateTime and a 14-digit yyyyMMddHHmmss number. Boundary methods return
 * midnight values with Kind Unspecified; day and week tails are the start of the next period (an
 * exclusive end), while month and year tails are the last day itself at midnight. The same-period
 * checks nest, IsSameDay calling IsSameMonth calling IsSameYear. The numeric form is built by
 * ToLongValue and taken apart two digits at a time by FromLongValue, with ToDateTimeField and
 * FromDateTimeField wrapping it as text.
 */
using System;

namespace TalbeRel
{
    /// <summary>
    /// 日付Utility。日付Utilityを作ったほうがよかったかもしれません。
    /// </summary>
    public class DateUtility
    {
        public static String ToDateTimeField(DateTime source)
        {
            // Example: 2011-12-15 10:59:30 gives "20111215105930"; fractions of a second are lost.
            return ToLongValue(source).ToString();
        }

        /// <summary>
        /// GetDateTimeFieldで取得したstringをDateTimeに
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime FromDateTimeField(String source)
        {
            // The text goes through CastUtility.ToLong with 0 as the second argument;
            // FromLongValue maps zero or negative values to DateTime.MinValue.
            return FromLongValue(CastUtility.ToLong(source, 0));
        }

        /// <summary>
        /// 二つの日付が同日かどうかの判定
        /// </summary>
        /// <param name="var1"></param>
        /// <param name="var2"></param>
        /// <returns></returns>
        public static Boolean IsSameDay(DateTime var1, DateTime var2)
        {
            // The checks cascade from year to month to day, so the time of day and DateTimeKind
            // play no part.
            if (false == DateUtility.IsSameMonth(var1, var2))
            {
                return false;
            }
            if (var1.Day != var2.Day)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 二つの日付が同週かどうかの判定
        /// </summary>
        /// <param name="var1"></param>
        /// <param name="var2"></param>
        /// <returns></returns>
        public static Boolean IsSameWeek(DateTime var1, DateTime var2)
        {
            // Two dates share a week when they have the same Sunday-based week head: Sunday
            // 2011-12-11 and Saturday 2011-12-17 do, but that Saturday and Sunday 2011-12-18 do
            // not.
            if (DateUtility.GetWeekHead(var1) != DateUtility.GetWeekHead(var2))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 日付の週頭日を取得する
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public static DateTime GetWeekHead(DateTime var)
        {
            // i is the number of days since the preceding Sunday, so weeks run Sunday to Saturday.
            var i = 0;
            switch (var.DayOfWeek)
            {
                case DayOfWeek.Sunday: i = 0; break;
                case DayOfWeek.Monday: i = 1; break;
                case DayOfWeek.Tuesday: i = 2; break;
                case DayOfWeek.Wednesday: i = 3; break;
                case DayOfWeek.Thursday: i = 4; break;
                case DayOfWeek.Friday: i = 5; break;
                case DayOfWeek.Saturday: i = 6; break;
            }
            // Example: Wednesday 2011-12-14 15:00 minus 3 days is Sunday 2011-12-11 15:00.
            var dtm = var.AddDays(-1 * i);
            // Rebuilding from year, month and day drops the time, giving 2011-12-11 00:00.
            return new DateTime(dtm.Year, dtm.Month, dtm.Day);
        }

        /// <summary>
        /// 日付の週末日を取得する(週末日は翌週頭の0時0分0秒)
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public static DateTime GetWeekTail(DateTime var)
        {
            // The following Sunday at midnight, e.g. 2011-12-18 00:00 for any day of that week, so
            // a range check against it should use less-than.
            return DateUtility.GetWeekHead(var).AddDays(7);
        }

        /// <summary>
        /// 日付の日頭時分秒を取得する
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime GetDayHead(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, 0);
        }

        /// <summary>
        /// 日付の日末時分秒を取得する(日末時分秒は翌日の0時0分0秒)
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime GetDayTail(DateTime date)
        {
            // Adds a day before truncating, so 2011-12-15 23:59 gives 2011-12-16 00:00.
            date = date.AddDays(1);
            return DateUtility.GetDayHead(date);
        }

        /// <summary>
        /// 日付の年頭日を取得する
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime GetYearHead(DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>
        /// 日付の年末日を取得する
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime GetYearTail(DateTime date)
        {
            // Unlike the day and week tails, this is December 31 itself at 00:00, so any later
            // time on that day lies past it.
            return new DateTime(date.Year, 12, 31);
        }

        /// <summary>
        /// 日付の月頭日を取得する
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime GetMonthHead(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// 日付の月末日を取得する
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime GetMonthTail(DateTime date)
        {
            // Steps: first of the month, one month on, one day back; 2012-02-10 gives 2012-02-01,
            // then 2012-03-01, then 2012-02-29.
            var result = DateUtility.GetMonthHead(date);
            result = result.AddMonths(1);
            result = result.AddDays(-1);
            return result;
        }

        /// <summary>
        /// 二つの日付が同月かどうかの判定
        /// </summary>
        /// <param name="var1"></param>
        /// <param name="var2"></param>
        /// <returns></returns>
        public static Boolean IsSameMonth(DateTime var1, DateTime var2)
        {
            if (false == DateUtility.IsSameYear(var1, var2))
            {
                return false;
            }
            if (var1.Month != var2.Month)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 二つの日付が同年かどうかの判定
        /// </summary>
        /// <param name="var1"></param>
        /// <param name="var2"></param>
        /// <returns></returns>
        public static Boolean IsSameYear(DateTime var1, DateTime var2)
        {
            if (var1.Year != var2.Year)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// DateTimeをlongの値に変換する。
        /// </summary>
        /// <param name="dtm"></param>
        /// <returns></returns>
        public static Int64 ToLongValue(DateTime dtm)
        {
            // ToString uses the current culture's calendar; the digit string is then converted
            // with CastUtility.ToLong.
            String dateString = dtm.ToString("yyyyMMddHHmmss");
            return CastUtility.ToLong(dateString);
        }

        /// <summary>
        /// longの値をDateTimeに変換する。分解能は秒
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime FromLongValue(Int64 source)
        {
            // Zero or negative input yields DateTime.MinValue without decoding.
            if (source <= 0)
            {
                return DateTime.MinValue;
            }
            //10進数に変換
            decimal remaining = source;
            // Each step takes the last two decimal digits and drops them: 20111215105930 gives ss
            // 30, mm 59, hh 10, dd 15, mo 12, leaving 2011 as the year.
            int ss = (int)(remaining % 100);
            remaining = Math.Floor(remaining / 100);
            int mm = (int)(remaining % 100);
            remaining = Math.Floor(remaining / 100);
            int hh = (int)(remaining % 100);
            remaining = Math.Floor(remaining / 100);
            int dd = (int)(remaining % 100);
            remaining = Math.Floor(remaining / 100);
            int mo = (int)(remaining % 100);
            remaining = Math.Floor(remaining / 100);
            int yyyy = (int)remaining;
            // A component out of range, such as month 13 or second 60, makes the DateTime
            // constructor throw ArgumentOutOfRangeException.
            return new DateTime(yyyy, mo, dd, hh, mm, ss);
        }

        /// <summary>
        /// 現在時刻(秒までのDateTimeを取得)
        /// </summary>
        /// <returns></returns>
        public static DateTime GetNow()
        {
            DateTime now = DateTime.Now;
            // Truncates to whole seconds by rebuilding from components; the result's Kind is
            // Unspecified.
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }
    }
}
