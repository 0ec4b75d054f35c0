/*
 * Maps a bound DateTime to a background brush for calendar cells. Today is yellow; Sundays and
 * dates in the static Holidays list are light red; Saturdays are light blue; every other date is
 * white. The today check runs first, so today stays yellow even on a weekend or holiday.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Collections;
using System.Windows.Media;
using System.Globalization;

namespace JalsaLia.UI.Core.Controls
{
    public class BackgroundConverter : IValueConverter
    {
        /// <summary>
        /// Static, so every converter instance shares one list. Null means only weekends are
        /// coloured. Contains compares whole DateTime values including the time part, so an entry
        /// matches only a bound value with the same time.
        /// </summary>
        public static IList<DateTime> Holidays { get; set; }

        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed DateTime. Null or any other type throws here.
            DateTime date = (DateTime)value;
            // 今日 黄色を表示
            if (date.Date == DateTime.Today)
            {
                return new SolidColorBrush(Colors.Yellow);
            }
            // 日曜日・祝日 赤を表示
            if (date.DayOfWeek == DayOfWeek.Sunday || (Holidays != null && Holidays.Contains(date)))
            {
                return new SolidColorBrush(Color.FromRgb(255, 128, 128));
            }
            // 土曜日 青を表示
            else if (date.DayOfWeek == DayOfWeek.Saturday)
            {
                return new SolidColorBrush(Color.FromRgb(128, 170, 255));
            }
            // 上記以外 白を表示
            return new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// No reverse conversion is provided; it always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

    }
}
