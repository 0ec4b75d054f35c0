/*
 * View model for a month calendar that lays out a six-week grid of day cells around a key date and
 * tracks one selected date. Every change of the key date goes through justify, which rebuilds
 * DayList and raises the notifications for the grid and header. This holds whether the change
 * comes from the property or from the month, year and date commands. Each cell's PropertyChanged
 * is wired back here, so choosing a day updates SelectedDate. The selected date is shown in a
 * display style that can be picked in a style selector dialog.
 */
using JalsaLia.Model.Style;
using JalsaLia.UI.Core.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace JalsaLia.UI.InputSupport.Calendar
{
    public class CalendarVM : VMBase
    {
        List<IDateInfo> _dayList = new List<IDateInfo>();

        /// <summary>
        /// Any date inside the month the grid shows; justify uses only its year and month.
        /// </summary>
        DateTime _keyDate = DateTime.Today;
        DateTime _selectedDate = DateTime.Today;

        string _title = string.Empty;
        string _style = string.Empty;

        RelayCommandSet _cmdSet = new RelayCommandSet();

        public CalendarVM()
        {
            // Builds the grid at construction, so DayList already holds all 42 cells when first
            // bound.
            justify();
        }


        public string Title { get => _title; set { _title = value; OnPropertyChanged(nameof(Title)); } }

        public string Style
        {
            get => _style;
            set
            {
                _style = value;
                OnPropertyChanged(nameof(Style));
                // The date text depends on the style, so it is re-raised as well.
                OnPropertyChanged(nameof(DateString));
            }
        }

        public string DateString
        {
            get
            {
                string s = string.Empty;
                // Formats through the system style category 日付 with the chosen style. When
                // ApplySystemStyle returns false, the default DateTime text is used instead.
                if (StyleUtility.ApplySystemStyle("日付", _selectedDate.ToString(), _style, ref s)) return s;
                return _selectedDate.ToString();
            }
        }

        public List<IDateInfo> DayList { get => _dayList; }

        public DateTime SelectedDate { get => _selectedDate; set { _selectedDate = value; OnPropertyChanged(nameof(SelectedDate)); OnPropertyChanged(nameof(DateString)); } }

        /// <summary>
        /// Setting this rebuilds the grid, whereas SelectedDate changes only the chosen value and
        /// its text.
        /// </summary>
        public DateTime KeyDate { get => _keyDate; set { _keyDate = value; justify(); OnPropertyChanged(nameof(KeyDate)); } }

        public string KeyMonthString
        {
            get
            {
                // Two lines: the Western year and month, then the era name and era year in
                // parentheses, produced by a Japanese culture using the Japanese calendar.
                string s = _keyDate.ToString("yyyy年MM月");
                var cultureInfo = new System.Globalization.CultureInfo("ja-JP", true);
                cultureInfo.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                s += "\n";
                s += _keyDate.ToString("(ggyy年)", cultureInfo);
                return s;
            }
        }

        private void justify()
        {
            DateTime firstOfMonth = new DateTime(_keyDate.Year, _keyDate.Month, 1);
            int wd = 0;
            // Maps the first day's weekday to its column in a Sunday-first row. For example, a
            // month starting on Wednesday gives wd 3, so the grid starts three days earlier, on
            // the preceding Sunday.
            switch (firstOfMonth.DayOfWeek)
            {
                case DayOfWeek.Sunday: wd = 0; break;
                case DayOfWeek.Monday: wd = 1; break;
                case DayOfWeek.Tuesday: wd = 2; break;
                case DayOfWeek.Wednesday: wd = 3; break;
                case DayOfWeek.Thursday: wd = 4; break;
                case DayOfWeek.Friday: wd = 5; break;
                case DayOfWeek.Saturday: wd = 6; break;
            }

            DateTime gridStart = firstOfMonth.AddDays(-wd);
            // A new list each rebuild, so a grid bound to DayList sees the change.
            _dayList = new List<IDateInfo>();

            // 祝日取得
            var holidays = JalsaLia.Model.Calendar.HolidaySetting.GetHolidaySetting();

            // Six full weeks are enough for any month: the largest offset, 6, plus 31 days is 37,
            // within 42.
            for (int i = 0; i < 42; i++)
            {
                // GetDayInfo returns a titled cell only for holidays and null otherwise, so
                // ordinary days fall back to a plain DateInfo.
                DateInfo di = DateInfo.GetDayInfo(gridStart.AddDays(i)) as DateInfo ?? new DateInfo(gridStart.AddDays(i));
                // Cells are new on each rebuild, and each one gets this handler, so selecting any
                // visible cell reaches this model.
                di.PropertyChanged += di_PropertyChanged;
                // Days from the neighbouring months are greyed. Comparing the month number alone
                // is enough, because the 42 days never reach the same month of another year.
                if (_keyDate.Month != di.Date.Month) di.Background = System.Windows.Media.Brushes.LightGray;

                _dayList.Add(di);
            }

            OnPropertyChanged(nameof(KeyDate));
            OnPropertyChanged(nameof(KeyMonthString));
            OnPropertyChanged(nameof(DayList));
        }

        /// <summary>
        /// Exceptions here are swallowed, so a failing selection leaves SelectedDate unchanged
        /// instead of propagating into the cell's notification.
        /// </summary>
        private void di_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                //選択された時
                if (TalbeRel.StringUtility.IsEqual(e.PropertyName, "selected"))
                {
                    DateInfo info = sender as DateInfo;
                    if (info != null) SelectedDate = info.Date;
                }
            }
            catch { }
        }



        #region command

        /// <summary>
        /// Commands are fetched from _cmdSet by name. Each handler receives its parameter as an
        /// object and reads it through its text.
        /// </summary>
        public ICommand SetMonthCommand { get => _cmdSet.GetCommand("SetMonth", onSetMonth); }

        void onSetMonth(object par)
        {
            if (par == null) return;
            int i = TalbeRel.CastUtility.ToInt(par.ToString());
            // Only months 1 to 12 are accepted. The year is kept and the key moves to the 1st, so
            // parameter 3 moves the grid to March of the same year.
            if (1 > i || i > 12) return;
            int y = _keyDate.Year;
            _keyDate = new DateTime(y, i, 1);
            justify();
        }

        public ICommand AddMonthCommand { get => _cmdSet.GetCommand("AddMonth", onAddMonth); }

        void onAddMonth(object par)
        {
            if (par == null) return;
            int i = TalbeRel.CastUtility.ToInt(par.ToString());
            if (i == 0) return;
            // A negative count goes back. If the target month is shorter, AddMonths clamps the day
            // to that month's last day, which does not matter here because justify uses only the
            // month.
            _keyDate = _keyDate.AddMonths(i);
            justify();
        }

        public ICommand AddYearCommand { get => _cmdSet.GetCommand("AddYear", onAddYear); }

        void onAddYear(object par)
        {
            if (par == null) return;
            int i = TalbeRel.CastUtility.ToInt(par.ToString());
            if (i == 0) return;
            // Works like AddMonth but in whole years; a null parameter or zero changes nothing.
            _keyDate = _keyDate.AddYears(i);
            justify();
        }

        public ICommand SelectStyleCommand { get => _cmdSet.GetCommand("SelectStyle", onSelectStyle); }

        void onSelectStyle(object par)
        {
            IAPIStringResult res =
                InputSupportManager.PopupDialog(InputSupportType.StyleSelector, "日付", _style, null);
            // Style is replaced only when the dialog reports success, and its setter refreshes
            // DateString.
            if (res.Succeeded) Style = res.Result;

        }


        public ICommand SetDateCommand { get => _cmdSet.GetCommand("SetDate", onSetDate); }

        void onSetDate(object par)
        {
            if (par == null) return;
            string s = par.ToString();
            int y = KeyDate.Year;
            int m = KeyDate.Month;
            // Today is the value for 今日 and for any unrecognised parameter; an unrecognised one
            // selects today without moving the grid.
            DateTime date = DateTime.Today;
            switch (s)
            {
                case "年始": date = new DateTime(y, 1, 1); _keyDate = date; justify(); break;
                case "年末": date = new DateTime(y, 12, 31); _keyDate = date; justify(); break;
                case "月始": date = new DateTime(y, m, 1); _keyDate = date; justify(); break;
                // Last day of the month is the first of the next month minus one day; for February
                // in a leap year this gives the 29th.
                case "月末": date = new DateTime(y, m, 1); date = date.AddMonths(1).AddDays(-1); _keyDate = date; justify(); break;
                case "今日": _keyDate = date; justify(); break;
                // The two special values only set the selected date from DateTimeConstant and
                // leave the grid where it is.
                case "(未定)": date = DateTimeConstant.DATE_UNDEFINED; break;
                case "空白": date = DateTimeConstant.DATE_EMPTY; break;


            }
            // Every case ends here, so the date text updates even when the grid was not rebuilt.
            SelectedDate = date;


        }


        #endregion
    }
}
