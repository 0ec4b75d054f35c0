/*
 * Formats DateTime values into fixed text layouts (slash form, ISO 8601-like text, compact digit
 * strings and Japanese era forms) and parses such text back. Methods that take DateTime? return an
 * empty string for null. FromIso8601 catches parse errors and returns a default value, and
 * GetDateTimeFromFormatString returns null when the text does not match. Several helpers route
 * through one another: FromIso8601Short rebuilds its input and hands it to FromIso8601, Now
 * round-trips the clock through ToIso8601, and the Get…String family all call GetDateTimeString
 * with an invariant format.
 */
using System;
using System.Globalization;

namespace TalbeRel
{
    /// <summary>
    /// 日付csUtility
    /// </summary>
    public static class DateTimeUtility
    {
        /// <summary>
        /// 二つの日付の比較
        /// </summary>
        /// <param name="var1"></param>
        /// <param name="var2"></param>
        /// <returns></returns>
        public static Boolean IsEqual(DateTime var1, DateTime var2)
        {
            // Compares the two values as ISO text to the whole second, so fractions of a second
            // and DateTimeKind are ignored: 10:00:00.100 and 10:00:00.900 on the same day count as
            // equal.
            return ToIso8601(var1).Equals(ToIso8601(var2));
        }
        /// <summary>
        /// yyyy/MM/dd HH:mm:ss形式の日付文字列の取得。
        /// </summary>
        /// <param name="dtm"></param>
        /// <returns></returns>
        public static String FormatString(DateTime dtm)
        {
            // In a custom format '/' and ':' stand for the current culture's date and time
            // separators, so the output has literal slashes and colons only under cultures that
            // use them.
            return dtm.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// yyyy-mm-ddThh:mm:ss形式の文字列を返す
        /// </summary>
        /// <param name="dtm"></param>
        /// <returns></returns>
        public static String ToIso8601(DateTime dtm)
        {
            // The 'T' is quoted as a literal; no fraction or offset is written, so the text keeps
            // only whole seconds and loses DateTimeKind.
            return dtm.ToString("yyyy-MM-dd'T'HH:mm:ss");
        }

        /// <summary>
        /// yyyyMMddTHHmmss
        /// </summary>
        /// <param name="dtm"></param>
        /// <returns></returns>
        public static String ToIso8601Short(DateTime dtm)
        {
            // Example: 2011-12-15 10:59:30 becomes 20111215T105930, the form FromIso8601Short
            // reads back.
            return dtm.ToString("yyyyMMdd'T'HHmmss");
        }

        /// <summary>
        /// yyyyMMdd|TH[HH[mm[ss]]]
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime FromIso8601Short(String source)
        {
            // split[0] is the date part, and split[1] is used as the time part only when the text
            // holds exactly one 'T'.
            var split = source.Split('T');
            // Placeholder for a date part that is not eight characters; it cannot be parsed, so
            // such input ends as DateTime.MinValue through FromIso8601.
            var date = "0000-00-00";
            if (split[0].Length == 8)
            {
                date = split[0];
                // Inserts dashes: 20111215 becomes 2011-12-15.
                date = date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2);
            }
            var time = "00:00:00";
            // A missing time part, or one not exactly six characters such as T1059, leaves
            // midnight; 105930 becomes 10:59:30.
            if (split.Length == 2 && split[1].Length == 6)
            {
                time = split[1];
                time = time.Substring(0, 2) + ":" + time.Substring(2, 2) + ":" + time.Substring(4, 2);
            }
            // Example: 20111215T105930 is rebuilt as 2011-12-15T10:59:30 and parsed; any parse
            // failure yields DateTime.MinValue.
            return FromIso8601(date + "T" + time);
        }

        /// <summary>
        /// yyyy-mm-ddThh:mm:ss形式の文字列からDateTimeを返す
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime FromIso8601(String source)
        {
            // DateTime.MinValue is the result whenever parsing fails.
            return FromIso8601(source, DateTime.MinValue);
        }

        /// <summary>
        /// yyyy-mm-ddThh:mm:ss形式の文字列からDateTimeを返す
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DateTime FromIso8601(String source, DateTime defaultValue)
        {
            var retDtm = defaultValue;
            try
            {
                // A null provider means the current culture; RoundtripKind keeps a trailing Z as
                // Utc and an offset as Local, and text with neither stays Unspecified. Any
                // exception, including the one for null input, leaves the default in place.
                retDtm = DateTime.Parse(source, null, DateTimeStyles.RoundtripKind);
            }
            catch { }
            return retDtm;
        }

        /// <summary>
        /// DateTimeで返される情報の中で、ミリ秒がISO8601とマッチしないので、
        /// マッチするように変換して返す
        /// </summary>
        public static DateTime Now()
        {
            // Formatting to ISO text and parsing it back drops the sub-second part; the result has
            // Kind Unspecified because the text carries no zone.
            return FromIso8601(ToIso8601(DateTime.Now));
        }

        /// <summary>
        /// 日付からwareki日付の文字列を取得する
        /// 例:H23年12月15日
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static String GetWarekiDateString(DateTime? datetime)
        {
            // A new ja-JP culture is built on each call so its calendar can be switched to the
            // Japanese era calendar without touching any shared culture object.
            var culture = new CultureInfo("ja-JP", true);
            culture.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
            var date = String.Empty;
            if (datetime.HasValue)
            {
                try
                {
                    // gg writes the era name and y the year within that era, so 2011-12-15 comes
                    // out as Heisei year 23, month 12, day 15.
                    date = datetime.Value.ToString("ggy年M月d日", culture);
                }
                catch
                {
                    // Formatting throws for dates outside the Japanese calendar's supported range;
                    // the fallback prints the Gregorian year with the current culture instead.
                    date = datetime.Value.ToString("yyyy年M月d日");
                }
            }
            return date;
        }

        /// <summary>
        /// 日付からwareki日付時刻の文字列を取得する
        /// 例:H23年12月15日 10時59分
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static String GetWarekiDateTimeString(DateTime? datetime)
        {
            var culture = new CultureInfo("ja-JP", true);
            culture.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
            var date = String.Empty;
            if (datetime.HasValue)
            {
                try
                {
                    // Same era handling as GetWarekiDateString with hour and minute added; H is
                    // 24-hour and neither field is zero-padded, so 09:05 prints as 9時5分.
                    date = datetime.Value.ToString("ggy年M月d日 H時m分", culture);
                }
                catch
                {
                    date = datetime.Value.ToString("yyyy年M月d日 H時m分");
                }
            }
            return date;
        }

        /// <summary>
        /// 日付からyyyy/MM/ddの文字列を取得する
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static String GetDateString(DateTime? datetime)
        {
            return DateTimeUtility.GetDateTimeString(datetime, "yyyy/MM/dd");
        }

        /// <summary>
        /// 日付からyyyy/MM/dd HH:mmの文字列を取得する
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static String GetDateTimeString(DateTime? datetime)
        {
            return DateTimeUtility.GetDateTimeString(datetime, "yyyy/MM/dd HH:mm");
        }

        /// <summary>
        /// yyyyMMddHHmmssの文字列を取得する
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static String GetSimpleDateTimeString(DateTime? datetime)
        {
            return DateTimeUtility.GetDateTimeString(datetime, "yyyyMMddHHmmss");
        }

        /// <summary>
        /// yyyyMMddの文字列を取得する
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static String GetSimpleDateString(DateTime? datetime)
        {
            return DateTimeUtility.GetDateTimeString(datetime, "yyyyMMdd");
        }

        /// <summary>
        /// DB用のyyyyMMddHHmmssfffの文字列を取得する
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static String GetDBDateTimeString(DateTime? datetime)
        {
            // fff adds milliseconds, giving 17 digits, e.g. 20111215105930123.
            return DateTimeUtility.GetDateTimeString(datetime, "yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// 指定のフォーマットの文字列を取得する
        /// (文字列とフォーマットはInvariantで解析されます)
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static String GetDateTimeString(DateTime? datetime, String format)
        {
            string date = String.Empty;
            if (datetime.HasValue)
            {
                // InvariantInfo keeps '/' and ':' literal and uses the Gregorian calendar whatever
                // the current culture is; null input yields an empty string.
                date = datetime.Value.ToString(format, DateTimeFormatInfo.InvariantInfo);
            }
            return date;
        }

        /// <summary>
        /// yyyyMMddHHmmss から DateTimeを変換
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DateTime? GetDateTimeFromSimpleDateTimeString(String data)
        {
            return GetDateTimeFromFormatString(data, "yyyyMMddHHmmss");
        }

        /// <summary>
        /// yyyyMMdd から DateTimeを変換
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DateTime? GetDateTimeFromSimpleDateString(String data)
        {
            return GetDateTimeFromFormatString(data, "yyyyMMdd");
        }

        /// <summary>
        /// yyyyMMddHHmmssfff から DateTimeを変換
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DateTime? GetDateTimeFromDBDateTimeString(String data)
        {
            return GetDateTimeFromFormatString(data, "yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// 所定のフォーマットから DateTimeを変換
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DateTime? GetDateTimeFromFormatString(String data, String format)
        {
            DateTime date;
            // The text must match the format exactly under the invariant culture: for yyyyMMdd,
            // both 2011121510 and 2011-12-15 fail and give null, as does a null string.
            if (DateTime.TryParseExact(data, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }
    }
}
