/*
 * Runs a modal month-calendar dialog for picking one date. On load it binds a month built from
 * StartDate as the DataContext. The repeat buttons rebuild the month shifted by their named
 * amount, and clicking a day stores it and re-marks the grid. The picked day is shown by reusing
 * each day's IsEventDay flag. After the dialog closes, callers read IsSelectDate and SelectedDate;
 * OK closes the dialog only once a date is picked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JalsaLia.UI.Core.Ledger;

namespace JalsaLia.UI.Core.Tools
{
    /// <summary>
    /// KoyomiSimple.xaml の相互作用ロジック
    /// </summary>
    public partial class KoyomiSimple : Window
    {
        /// <summary>
        /// Null until a day is clicked; then it holds midnight of the clicked day.
        /// </summary>
        DateTime? _selectedDate;
        bool _isSelectDate;

        public KoyomiSimple()
        {
            this.InitializeComponent();

            // StartDate defaults to today. Set it before the window loads to open on another
            // month.
            this.StartDate = DateTime.Today;
            this._selectedDate = null;
            this._isSelectDate = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.ConnectMonth(new JapaneseOneMonth<JapaneseDayInfoEx>(this.StartDate.Year, this.StartDate.Month));
        }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Returns MinValue when no date was picked.
        /// </summary>
        public DateTime SelectedDate { get { return this._selectedDate == null ? DateTime.MinValue : (DateTime)this._selectedDate; } }
        public bool IsSelectDate { get { return this._isSelectDate; } }

        private void MonthChange(object sender, RoutedEventArgs e)
        {
            DateTime dt;
            int changeMonth = 0;
            JapaneseOneMonth<JapaneseDayInfoEx> mon = null;

            // The event source is the RepeatButton that was clicked, and its Name picks the shift
            // in months. Any other source shows the current month.
            string buttonName = (e.OriginalSource as RepeatButton == null ? string.Empty : ((RepeatButton)e.OriginalSource).Name);
            switch (buttonName)
            {
                case "Minus10Years":
                    changeMonth = -120;
                    break;
                case "Minus1Year":
                    changeMonth = -12;
                    break;
                case "Minus1Month":
                    changeMonth = -1;
                    break;
                case "Plus1Month":
                    changeMonth = 1;
                    break;
                case "Plus1Year":
                    changeMonth = 12;
                    break;
                case "Plus10Years":
                    changeMonth = 120;
                    break;
                default:
                    changeMonth = 0;
                    break;
            }
            if (changeMonth == 0)
            {
                mon = new JapaneseOneMonth<JapaneseDayInfoEx>();
            }
            else
            {
                dt = ((JapaneseOneMonth<JapaneseDayInfoEx>)this.DataContext)[0].DateTime;
                // Shifting past the range DateTime can hold throws. In that case the month clamps
                // to the first or last month DateTime supports.
                try
                {
                    dt = ((JapaneseOneMonth<JapaneseDayInfoEx>)this.DataContext)[0].DateTime.AddMonths(changeMonth);
                }
                catch
                {
                    dt = (changeMonth > 0 ? DateTime.MaxValue : DateTime.MinValue);
                }
                mon = new JapaneseOneMonth<JapaneseDayInfoEx>(dt.Year, dt.Month);
            }

            this.ConnectMonth(mon);
        }

        private void ConnectMonth(JapaneseOneMonth<JapaneseDayInfoEx> mon)
        {
            // With no selection, the month keeps its flags. Otherwise every day's flag is reset
            // and only the selected day is set, so another month shows the selection only if it
            // contains that day.
            if (this._selectedDate != null)
            {
                foreach (var item in mon)
                {
                    if (item.IsEventDay == true)
                    {
                        item.IsEventDay = false;
                    }
                    if (item.DateTime.Date == (DateTime)this._selectedDate)
                    {
                        item.IsEventDay = true;
                    }
                }
            }

            // Rebinding is skipped when the month object is the same. The flag changes then reach
            // the view through PropertyChanged.
            if (this.DataContext != mon)
            {
                this.DataContext = mon;
            }
        }

        private void SelectDate(object sender, RoutedEventArgs e)
        {
            // Each day button's Content is its JapaneseDayInfoEx.
            var sel = (JapaneseDayInfoEx)((Button)e.OriginalSource).Content;
            this._selectedDate = sel.DateTime;
            this.OKButton.IsEnabled = true;
            this.SelectDataCaption.Text = sel.ToStringWithGengou();
            // Re-marks the current month so the highlight moves to the new day.
            this.ConnectMonth((JapaneseOneMonth<JapaneseDayInfoEx>)this.DataContext);
        }
        private void SelectCancel(object sender, RoutedEventArgs e)
        {
            this._isSelectDate = false;

            this.DialogResult = false;
            this.Close();
        }
        private void SelectOK(object sender, RoutedEventArgs e)
        {
            // Pressing OK without a picked date keeps the dialog open.
            if (this._selectedDate != null)
            {
                this._isSelectDate = true;

                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show(@"日付を選択した後、決定ボタンを押してください", @"日付選択中...");
            }
        }

    }
}
