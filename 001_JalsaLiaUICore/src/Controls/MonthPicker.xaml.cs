/*
 * Month selector that keeps a DateTime dependency property and a text box showing it as
 * year/two-digit month in step. Typed text becomes a date only when GetFixDate reads it back: on
 * Up/Down keys, on leaving the box, or when the scroll bar moves. Each of these paths first turns
 * the text into the first day of a month and then shifts it by whole months. The change callback
 * then rewrites the text. The changing flag is used only by the scroll bar handler, to ignore the
 * event raised when it resets the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// MonthPicker.xaml 的互動邏輯
    /// </summary>
    public partial class MonthPicker : UserControl    
    {
        /// <summary>
        /// 動作狀態,避免同時操作控制項與本體,産生重複觸發的事件
        /// </summary>
        private bool changing = false;

        /// <summary>
        /// 建構子
        /// </summary>
        public MonthPicker()
        {
            // InitializeComponent has to run first so that MonthBox exists before the next line
            // writes to it.
            InitializeComponent();
            // The change callback does not run for the default value, so the box is filled here.
            MonthBox.Text = SelectedDate.Year.ToString() + "/" + SelectedDate.Month.ToString("00");
        }

        #region "MonthPicker客製屬性"

        /// <summary>
        /// SelectedDate binds two-way and starts at today. WPF does not raise the change callback
        /// for the registered default, so the constructor fills the box with it.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
                               DependencyProperty.Register("SelectedDate", typeof(DateTime),
                               typeof(MonthPicker), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnSelectedDateChanged)));

        /// <summary>
        /// 選取的日期
        /// </summary>
        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// 選取日期改變,更新輸入欄位
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnSelectedDateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            //轉換型別
            MonthPicker picker = obj as MonthPicker;

            if (picker != null)
            {
                // Only the year and month are shown, so a bound date such as 2024-03-15 appears as
                // 2024/03 while SelectedDate keeps its day. Key and scroll steps reach the box
                // through this rewrite.
                DateTime date = (DateTime)e.NewValue;
                picker.MonthBox.Text = date.Year.ToString() + "/" + date.Month.ToString("00");
            }
        }

        /// <summary>
        /// 由輸入字串取得修正後的年月日期
        /// </summary>
        /// <param name="date">年月字串</param>
        /// <returns>該月1號</returns>
        private static DateTime GetFixDate(string date)
        {          

            // 輸入的月份字串不為空
            if (!string.IsNullOrEmpty(date))
            {
                //年份字串
                string year = string.Empty;
                //月份字串
                string month = string.Empty;

                //取得修正字串
                date = date.Trim().ToUpper();

                //找到”/”開始解析年月份
                if (date.IndexOf("/") > 0)
                {
                    //年份取出
                    year = date.Substring(0, date.IndexOf("/"));

                    //月份字串
                    month = date.Substring(date.IndexOf("/") + 1);

                    //清除日期
                    if (month.IndexOf("/") > 0)
                    {
                        // Anything after a second slash is dropped, so "2024/03/15" yields the
                        // month text "03".
                        month = month.Substring(0, month.IndexOf("/"));
                    }
                }
                else
                {
                    //設定為今天
                    DateTime now = DateTime.Today;

                    //年份
                    year = now.Year.ToString();

                    //月份字串                    
                    month = date;
                }

                //月份
                int mon = 0;

                //解析月份不成功
                if (!int.TryParse(month, out mon))
                {
                    // Month text that is not an integer falls back to the current month. This
                    // includes text that starts with a slash, such as "/5", which takes the
                    // no-slash branch.
                    DateTime now = DateTime.Today;

                    //設定為今天月份
                    mon = now.Month;
                }

                //大於12
                if (mon > 12)
                {
                    // Months out of range are clamped, not wrapped: "2023/15" becomes December
                    // 2023 and "2023/0" becomes January 2023.
                    mon = 12;
                }

                //小於1
                if (mon < 1)
                {
                    mon = 1;
                }

                // The year is checked by parsing year/month/1 with the current culture's date
                // rules, so a year that is not numeric or not valid fails here.
                DateTime d;

                //回傳日期 年 月 1號
                if (DateTime.TryParse(year + "/" + mon.ToString() + "/1", out d))
                {
                    return d;
                }
                else
                {
                    // When the year cannot be parsed, the clamped month is kept with the current
                    // year, so "abc/3" gives March 1 of this year.
                    DateTime now = DateTime.Today;
                    return new DateTime(now.Year, mon, 1);
                }
            }

            //回傳目前
            return new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        }
        #endregion

        #region "控制項事件"

        #region "輸入欄位事件"
        /// <summary>
        /// keydown事件
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件</param>
        private void MonthBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //轉換型別
            TextBox txbMonth= sender as TextBox;

            //輸入的型態是月份
            if (txbMonth != null && txbMonth.Name=="MonthBox")
            {

                //按鍵
                switch (e.Key)
                {
                    //往上,月份往上
                    case Key.Up:
                      
                        //日期與月份
                        SelectedDate = GetFixDate(txbMonth.Text);
                        // The text is parsed first so that a month typed but not yet committed is
                        // the base for the step. AddMonths carries into the year, so 2024/12
                        // becomes 2025/01.
                        SelectedDate = SelectedDate.AddMonths(1);
                        // Selecting the rewritten text lets the next keystroke replace it. Handled
                        // keeps the TextBox from also acting on the arrow key.
                        MonthBox.SelectAll();
                        e.Handled = true;

                        break;

                    //往下,月份往下
                    case Key.Down:
                        
                        //日期與月份
                        SelectedDate = GetFixDate(txbMonth.Text);
                        // This is the same as the Up case with a step of minus one month, so
                        // 2024/01 becomes 2023/12.
                        SelectedDate = SelectedDate.AddMonths(-1);
                        MonthBox.SelectAll();
                        e.Handled = true;

                        break;
                }
            }
        }

        /// <summary>
        /// 輸入資料遺失焦點
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件</param>
        private void MonthBox_LostFocus(object sender, RoutedEventArgs e)
        {
            //轉換成月份控制項
            TextBox txbMonth = sender as TextBox;

            //名稱為月份
            if (txbMonth != null && txbMonth.Name == "MonthBox")
            {
                //修正月份控制項與修正日期
                SelectedDate = GetFixDate(txbMonth.Text);
                // The text is written directly because the change callback does not run when the
                // result equals the current SelectedDate. Without this, retyping "2024/3" for an
                // unchanged March 2024 would keep the unpadded text.
                txbMonth.Text = SelectedDate.Year.ToString() + "/" + SelectedDate.Month.ToString("00");
            }
        }

        #endregion

        #region"捲軸事件"

        /// <summary>
        /// 捲軸數值改變
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件參數</param>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //不在改變中
            if (!changing)
            {
                // Resetting the bar to 0 further down raises ValueChanged again. A move from 0 to
                // -1 would then be followed by one from -1 to 0 that undoes the step, so the flag
                // makes that second call return at once.
                changing = true;

                //輸入欄位取得焦點
                MonthBox.Focus();
                //日期與月份
                SelectedDate = GetFixDate(MonthBox.Text);

                //保留捲軸差異度
                int idiff = (int)(e.OldValue - e.NewValue);
                // The step is old minus new, truncated to an int: 0 to -1 adds one month, 0 to 1
                // subtracts one, and a move of less than 1 does nothing.
                if (idiff != 0)
                {
                    //月份補正
                    SelectedDate = SelectedDate.AddMonths(idiff);
                    MonthBox.SelectAll();
                }

                e.Handled = true;

                //捲軸回0
                scrollBar.Value = 0;

                changing = false;
            }
        }

        #endregion

        #endregion

    }
}
