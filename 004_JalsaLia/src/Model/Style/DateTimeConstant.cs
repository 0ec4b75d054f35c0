using System;
using System.Runtime.InteropServices;

namespace JalsaLia.Model.Style
{
    /// <summary>
    /// 日付・時刻の特殊値と、時刻スタイルの時表記テーブル
    /// 特殊値は ToString と CastUtility.ToDateTime を往復して比較されるため、秒以下を持たない
    /// </summary>
    [ComVisible(false)]
    public static class DateTimeConstant
    {
        /// <summary>
        /// 日付（未定）
        /// </summary>
        public static readonly DateTime DATE_UNDEFINED = new DateTime(9999, 12, 31);

        /// <summary>
        /// 日付（空白）
        /// </summary>
        public static readonly DateTime DATE_EMPTY = DateTime.MinValue;

        /// <summary>
        /// 時刻（未定）
        /// </summary>
        public static readonly DateTime TIME_UNDEFINED = new DateTime(9999, 12, 31, 23, 58, 0);

        /// <summary>
        /// 時刻（終日）
        /// </summary>
        public static readonly DateTime TIME_ALLDAY = new DateTime(9999, 12, 31, 23, 59, 0);

        /// <summary>
        /// AMPM　（0時～23時、後ろに分が付く）
        /// </summary>
        public static readonly string[] TIME_AMPM =
        {
            "AM 0:", "AM 1:", "AM 2:", "AM 3:", "AM 4:", "AM 5:", "AM 6:", "AM 7:", "AM 8:", "AM 9:", "AM 10:", "AM 11:",
            "PM 0:", "PM 1:", "PM 2:", "PM 3:", "PM 4:", "PM 5:", "PM 6:", "PM 7:", "PM 8:", "PM 9:", "PM 10:", "PM 11:"
        };

        /// <summary>
        /// 午前午後
        /// </summary>
        public static readonly string[] TIME_AMPM_J =
        {
            "午前０時", "午前１時", "午前２時", "午前３時", "午前４時", "午前５時", "午前６時", "午前７時", "午前８時", "午前９時", "午前１０時", "午前１１時",
            "午後０時", "午後１時", "午後２時", "午後３時", "午後４時", "午後５時", "午後６時", "午後７時", "午後８時", "午後９時", "午後１０時", "午後１１時"
        };

        /// <summary>
        /// CLOCK　（0時を12時と表記）
        /// </summary>
        public static readonly string[] TIME_AMPM_CLOCK =
        {
            "AM 12:", "AM 1:", "AM 2:", "AM 3:", "AM 4:", "AM 5:", "AM 6:", "AM 7:", "AM 8:", "AM 9:", "AM 10:", "AM 11:",
            "PM 12:", "PM 1:", "PM 2:", "PM 3:", "PM 4:", "PM 5:", "PM 6:", "PM 7:", "PM 8:", "PM 9:", "PM 10:", "PM 11:"
        };

        /// <summary>
        /// 時計　（0時を12時と表記）
        /// </summary>
        public static readonly string[] TIME_AMPM_CLOCK_J =
        {
            "午前１２時", "午前１時", "午前２時", "午前３時", "午前４時", "午前５時", "午前６時", "午前７時", "午前８時", "午前９時", "午前１０時", "午前１１時",
            "午後１２時", "午後１時", "午後２時", "午後３時", "午後４時", "午後５時", "午後６時", "午後７時", "午後８時", "午後９時", "午後１０時", "午後１１時"
        };

        /// <summary>
        /// 二四　（24時間表記）
        /// </summary>
        public static readonly string[] TIME_24_J =
        {
            "０時", "１時", "２時", "３時", "４時", "５時", "６時", "７時", "８時", "９時", "１０時", "１１時",
            "１２時", "１３時", "１４時", "１５時", "１６時", "１７時", "１８時", "１９時", "２０時", "２１時", "２２時", "２３時"
        };

        /// <summary>
        /// 太政官達337　（午前零時～午前十一時、午後零時～午後十一時）
        /// </summary>
        public static readonly string[] TIME_AMPM_337 =
        {
            "午前零時", "午前一時", "午前二時", "午前三時", "午前四時", "午前五時", "午前六時", "午前七時", "午前八時", "午前九時", "午前十時", "午前十一時",
            "午後零時", "午後一時", "午後二時", "午後三時", "午後四時", "午後五時", "午後六時", "午後七時", "午後八時", "午後九時", "午後十時", "午後十一時"
        };
    }
}
