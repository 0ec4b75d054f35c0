/*
 * Represents one cell of the calendar grid: a date, an optional title, and brushes for text and
 * background. A holiday table is loaded into a static field and looked up by an eight-digit
 * year-month-day key. The lookup both names holidays in GetDayInfo and colours Sundays and
 * holidays red in Foreground. SelectedCommand only raises a change notification named Selected,
 * which the owning view model listens for to take the cell's date.
 */
using JalsaLia.Model.Calendar;
using JalsaLia.Model.Style;
using JalsaLia.UI.Core.Util;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace JalsaLia.UI.InputSupport.Calendar
{
    public class DateInfo : VMBase, IDateInfo
    {
        public static bool IsHoliday(DateTime date)
        {
            // 日曜日
            if (date.DayOfWeek == DayOfWeek.Sunday) return true;
            // Zero-padded year, month and day form the eight-character key the holiday table uses;
            // for example, month 3 and day 5 become 03 and 05.
            string key = (date.Year).ToString("0000") + date.Month.ToString("00") + date.Day.ToString("00");
            if (_holidays.ContainsKey(key)) return true;
            return false;
        }

        /// <summary>
        /// For a holiday in the table, a DateInfo titled with the holiday's name; otherwise null.
        /// </summary>
        public static IDateInfo GetDayInfo(DateTime date)
        {
            // Uses the same key format as IsHoliday, so both lookups agree.
            string dtstring = (date.Year).ToString("0000") + date.Month.ToString("00") + date.Day.ToString("00");
            // 祝日は詳細
            if (_holidays.ContainsKey(dtstring))
            {
                DateInfo info = new DateInfo(date);
                info.Title = _holidays[dtstring];
                return info;
            }
            return null;
        }

        RelayCommandSet _cmdSet = new RelayCommandSet();

        /// <summary>
        /// Shared by all cells and filled once, when the type is first used.
        /// </summary>
        static TalbeRel.IKVBag _holidays = JalsaLia.Model.Calendar.HolidaySetting.GetHolidaySetting();

        DateTime _date = DateTime.Today;
        string _title = string.Empty;

        public DateInfo(DateTime date)
        {
            _date = date;
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get => _title; set => _title = value; }

        /// <summary>
        /// 日付
        /// </summary>
        public DateTime Date { get => _date; }

        /// <summary>
        /// 日
        /// </summary>
        public int Day { get => _date.Day; }

        /// <summary>
        /// フォアグラウンド
        /// </summary>
        public System.Windows.Media.Brush Foreground
        {
            get
            {
                // A holiday is checked before Saturday, so a Saturday holiday is drawn red, not
                // blue.
                if (IsHoliday(_date)) return System.Windows.Media.Brushes.Red;
                if (_date.DayOfWeek == DayOfWeek.Saturday) return System.Windows.Media.Brushes.Blue;
                return System.Windows.Media.Brushes.Black;
            }
        }

        System.Windows.Media.Brush _background = System.Windows.Media.Brushes.White;
        /// <summary>
        /// Setting this raises no notification, which is why CalendarVM assigns it before adding
        /// the cell to the grid.
        /// </summary>
        public System.Windows.Media.Brush Background { get => _background; set => _background = value; }


        #region command



        public ICommand SelectedCommand { get => _cmdSet.GetCommand("Selected", onSelected); }

        void onSelected(object par)
        {
            // Selection is reported as a property change rather than stored; CalendarVM's handler
            // then reads the sender's Date.
            OnPropertyChanged("Selected");
        }

        #endregion
    }
}
