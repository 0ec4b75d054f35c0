/*
 * Parses strings into numbers and dates using the current culture, returning a fallback value
 * instead of throwing on bad or null input.
 */
using System;
using System.Globalization;

namespace TalbeRel
{
    /// <summary>
    /// 型変換Utility。変換できないときは例外を投げずに既定値を返す。
    /// </summary>
    public static class CastUtility
    {
        public static long ToLong(string s)
        {
            return ToLong(s, 0);
        }

        public static long ToLong(string s, long defaultValue)
        {
            long val;
            // NumberStyles.Integer allows surrounding white space and a leading sign but no group
            // separators, so "1,234" yields the default.
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out val) ? val : defaultValue;
        }

        /// <summary>
        /// "1,234"のような桁区切り、符号、小数点を受け付ける。失敗は0。
        /// </summary>
        public static decimal ToDecimal(string s)
        {
            decimal val;
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out val) ? val : 0m;
        }

        public static int ToInt(string s)
        {
            int val;
            // Values outside the int range also fail and give 0; for example "3000000000" gives 0.
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out val) ? val : 0;
        }

        public static double ToDouble(string s)
        {
            double val;
            // Float combined with AllowThousands accepts exponents and group separators, so in a
            // culture with comma grouping both "1,500" and "1.5e3" give 1500.
            return double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out val) ? val : 0d;
        }

        /// <summary>
        /// "9:5"のような時刻や現在のカルチャのDateTime.ToString()の文字列を解釈する。失敗はDateTime.MinValue。
        /// </summary>
        public static DateTime ToDateTime(string s)
        {
            DateTime val;
            return DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out val) ? val : DateTime.MinValue;
        }
    }
}
