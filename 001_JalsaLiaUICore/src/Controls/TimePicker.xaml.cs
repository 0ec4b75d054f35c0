/*
 * Hour-and-minute picker that keeps three dependency properties in step: the SelectedTime string
 * and the integer Hours and Minutes. Setting SelectedTime normalizes it with GetFixTimeString and
 * parses it into Hours and Minutes. Changing either integer rebuilds SelectedTime as HH:mm, and
 * that round trip repairs values out of range, so stepping one past 23 or 59, or below 0, wraps.
 * Up/Down keys and the scroll bar commit the box text into SelectedTime first and then step Hours
 * or Minutes. The changeMode field picks which one and is read from the caret position. Losing
 * focus rewrites the box in normal form and blanks midnight unless CanMidnight is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TalbeRel;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// TimePicker.xaml 的互動邏輯
    /// </summary>
    public partial class TimePicker : UserControl
    {
        /// <summary>
        /// 建構子
        /// </summary>
        public TimePicker()
        {
            InitializeComponent();
        }

        #region "TimePicker客製屬性"

        /// <summary>
        /// 選取的時間
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty
                               = DependencyProperty.Register("SelectedTime", typeof(string),
                               typeof(TimePicker), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnSelectedTimeChanged)));

        /// <summary>
        /// An empty or null value leaves Hours and Minutes as they were, because
        /// OnSelectedTimeChanged only updates them when the normalized text is not empty.
        /// </summary>
        public string SelectedTime
        {
            get { return (string)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        /// <summary>
        /// 選取時間改變,取得小時與分鐘
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnSelectedTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            //轉換型別
            TimePicker picker = obj as TimePicker;
            if (picker != null)
            {
                int hour = 0;
                int min = 0;
                // Normalizing first turns input such as "PM 3:15" into "15:15". It also brings
                // hours and minutes out of range back to a clock time, so an Hours value of 24
                // that arrives as "24:00" comes back as 00:00.
                string fixedTime=GetFixTimeString(e.NewValue as string);

                if (!string.IsNullOrEmpty(fixedTime))
                {
                    DateTime now = DateTime.Today;
                    // Today's date is put in front so the HH:mm text can be parsed as a full
                    // DateTime with the current culture. If that parse fails, hour and minute stay
                    // 0 and both properties are set to 0.
                    string preDate = now.Year.ToString() + @"/" + now.Month.ToString() + @"/" + now.Day.ToString() + " ";
                    DateTime time;

                    //日期時間解析
                    if (DateTime.TryParse(preDate + fixedTime, out time))
                    {
                        hour = time.Hour;
                        min = time.Minute;
                    }

                    // Setting Hours fires OnTimeChanged, which writes SelectedTime again with the
                    // new hour and the old minutes and re-enters this callback. The nesting ends
                    // because a dependency property raises no callback when it is set to the value
                    // it already has.
                    picker.Hours = hour;
                    picker.Minutes = min;
                }
            }
        }


        #region "屬性"
        /// <summary>
        /// 小時
        /// </summary>
        public static readonly DependencyProperty HoursProperty
                               = DependencyProperty.Register("Hours", typeof(int),
                               typeof(TimePicker), new UIPropertyMetadata(0, OnTimeChanged));

        public int Hours
        {
            get { return (int)GetValue(HoursProperty); }
            set { SetValue(HoursProperty, value); }
        }


        /// <summary>
        /// 分鐘
        /// </summary>
        public static readonly DependencyProperty MinutesProperty
                               = DependencyProperty.Register("Minutes", typeof(int),
                               typeof(TimePicker), new UIPropertyMetadata(0, OnTimeChanged));

        public int Minutes
        {
            get { return (int)GetValue(MinutesProperty); }
            set { SetValue(MinutesProperty, value); }
        }

        /// <summary>
        /// 時間值改變
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            //轉換型別
            TimePicker picker = obj as TimePicker;

            if (picker != null)
            {
                // No range check happens here. Hours 10 with Minutes -1 produces "10:-01", which
                // the SelectedTime callback turns into 10:59 before setting Minutes to 59. Hours
                // 23 plus one gives "24:15", which wraps to 00:15.
                picker.SelectedTime = picker.Hours.ToString("00") + ":" + picker.Minutes.ToString("00");
            }
        }

        #endregion

        /// <summary>
        /// 可接受0點出現
        /// </summary>
        public static readonly DependencyProperty CanMidnightProperty
                         = DependencyProperty.Register("CanMidnight", typeof(bool),
                         typeof(TimePicker), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 可接受0點出現
        /// </summary>
        public bool CanMidnight
        {
            get
            {
                return (bool)GetValue(CanMidnightProperty);
            }
            set
            {
                SetValue(CanMidnightProperty, value);
            }
        }

        /// <summary>
        /// 可用按鍵改變時間
        /// </summary>
        public static readonly DependencyProperty CanKeyTimeChangeProperty
                         = DependencyProperty.Register("CanKeyTimeChange", typeof(bool),
                        typeof(TimePicker), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        /// <summary>
        /// 可用按鍵改變時間
        /// </summary>
        public bool CanKeyTimeChange
        {
            get
            {
                return (bool)GetValue(CanKeyTimeChangeProperty);
            }
            set
            {
                SetValue(CanKeyTimeChangeProperty, value);
            }
        }

        #region "擷取時間字串"
        /// <summary>
        /// 由輸入字串取得修正後的時間字串
        /// </summary>
        /// <param name="time">時間字串</param>
        /// <returns>HH:mm 字串</returns>
        private static string GetFixTimeString(string time)
        {
            //時間字串不為空
            if (!string.IsNullOrEmpty(time))
            {
                //小時
                int hour = 0;
                //分
                int minute = 0;

                //字串取得
                time = time.Trim().ToUpper();

                //下午
                bool afternoon = false;
                //上午
                bool morning = false;

                //去掉AM之前的文字
                if (time.IndexOf("AM") >= 0)
                {
                    // Everything up to and including the marker is dropped, so the time must
                    // follow it. "AM 12:05" keeps " 12:05", the leading space is accepted by
                    // int.TryParse, and hour 12 in the morning later becomes 00:05.
                    time = time.Substring(time.IndexOf("AM") + 2);
                    morning = true;
                }
                //去掉PM之前的文字,設定為下午
                if (time.IndexOf("PM") >= 0)
                {
                    // If both markers appear, the PM cut works on what remains after the AM cut,
                    // and afternoon wins in the 12-hour adjustment below.
                    time = time.Substring(time.IndexOf("PM") + 2);
                    afternoon = true;
                }

                //找到”:”開始解析
                if (time.IndexOf(":") > 0)
                {
                    // The part before the colon is the hour and the part after it is the minute.
                    // Either part that is not an integer counts as 0, so "x:30" gives 00:30.
                    int parsed = 0;

                    //解析整數,無法解析則為0
                    if (int.TryParse(time.Substring(0, time.IndexOf(":")), out parsed))
                    {
                        hour = parsed;
                    }

                    //分
                    int MinuteLen = time.Length - time.IndexOf(":") - 1;

                    // A trailing colon such as in "9:" leaves no minute text, so the minute stays
                    // 0.
                    if (MinuteLen > 0)
                    {
                        //解析整數,無法解析則為0
                        if (int.TryParse(time.Substring(time.IndexOf(":") + 1, MinuteLen), out parsed))
                        {
                            minute = parsed;
                        }
                    }
                }
                else
                {
                    //直接時間數字
                    int tmphour = 0;

                    //解析整數,無法解析則為0
                    if (int.TryParse(time, out tmphour))
                    {
                        // Without a colon the whole text is read as the hour: "7" gives 07:00.
                        // ":30" also lands here because its colon is at index 0, fails to parse,
                        // and gives 00:00. Whitespace-only input trims to empty, also gives 00:00,
                        // while null or empty input returns an empty string.
                        hour = tmphour;
                    }
                }

                //代表下午,小時直接補上12 (PM 12 is noon, AM 12 is midnight)
                if (afternoon && hour != 12)
                {
                    // PM adds 12 except to 12 itself: "PM 3" gives 15 and "PM 12" stays 12.
                    hour += 12;
                }
                else if (morning && !afternoon && hour == 12)
                {
                    hour = 0;
                }

                //修正小時大於23則減去24小時
                while (hour > 23)
                {
                    // Hours are reduced by whole days, so 24 becomes 0 and 30 becomes 6. This is
                    // what makes a step up from 23 wrap to 00.
                    hour -= 24;
                }

                //小時小於0則修正為23點
                if (hour < 0)
                {
                    // Any negative hour becomes 23 whatever its size, so -1 and -5 both give 23.
                    hour = 23;
                }

                //修正分鐘
                if (minute > 59)
                {
                    // Minutes over 59 reset to 0 without carrying into the hour, so "10:75" gives
                    // 10:00. Any negative minute becomes 59.
                    minute = 0;
                }
                //分鐘小於0則修正為59分
                if (minute < 0)
                {
                    minute = 59;
                }

                //回應字串
                return hour.ToString("00") + ":" + minute.ToString("00");

            }

            //時間字串為空
            return "";

        }

        #endregion

        #endregion


        #region "控制項事件"

        /// <summary>
        /// 動作狀態,避免同時操作控制項與本體,産生重複觸發的事件
        /// </summary>
        private bool changing = false;

        #region "輸入欄位事件"

        /// <summary>
        /// 改變模式
        /// </summary>
        private string changeMode = "hour";

        /// <summary>
        /// keydown事件
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件</param>
        private void TimeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //轉換型別
            TextBox txbTime = sender as TextBox;

            //輸入的型態是時間
            if (txbTime != null && txbTime.Name == "TimeBox")
            {
                //改變模式
                changeMode = GetModeFromCursor();

                //按鍵
                switch (e.Key)
                {
                    //往上,小時往上,分鐘往上
                    case Key.Up:

                        //不能用按鍵控制時間離開
                        if (!CanKeyTimeChange)
                        {
                            // With key changes turned off the key is not marked handled, so the
                            // TextBox handles it as usual.
                            break;
                        }

                        //小時與分鐘
                        SelectedTime = txbTime.Text;

                        // SelectedTime was just set from the box so that a half-typed value is the
                        // base for the step. changeMode was read from the caret at the start of
                        // this handler.
                        if (changeMode == "minute")
                        {
                            // Minutes 59 plus one becomes 60, which the round trip through
                            // SelectedTime turns into 00 with the hour unchanged.
                            Minutes += 1;
                        }
                        else
                        {
                            Hours += 1;
                        }

                        e.Handled = true;

                        // Selecting the part named by changeMode again also sets SelectionStart,
                        // so the next key press reads the same mode from the caret.
                        ChangeSelect();

                        break;

                    //往下,下降
                    case Key.Down:

                        //不能用按鍵控制時間離開
                        if (!CanKeyTimeChange)
                        {
                            break;
                        }

                        //小時與分鐘
                        SelectedTime = txbTime.Text;

                        if (changeMode == "minute")
                        {
                            Minutes -= 1;
                        }
                        else
                        {
                            Hours -= 1;
                        }

                        e.Handled = true;

                        ChangeSelect();

                        break;

                    // Right and Left act only when they change the mode. Otherwise the key stays
                    // unhandled and the TextBox moves the caret as usual.
                    case Key.Right:

                        //向右切換到分鐘
                        if (changeMode != "minute")
                        {
                            changeMode = "minute";
                            e.Handled = true;
                            ChangeSelect();
                        }

                        break;

                    case Key.Left:

                        //向左切換到小時
                        if (changeMode != "hour")
                        {
                            changeMode = "hour";
                            e.Handled = true;
                            ChangeSelect();
                        }

                        break;
                }

            }
        }
 
        /// <summary>
        /// 輸入欄位取得焦點
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件</param>
        private void TimeBox_GotFocus(object sender, RoutedEventArgs e)
        {
            //轉換成時間控制項
            TextBox txbTime = sender as TextBox;

            //名稱為時間
            if (txbTime != null && txbTime.Name == "TimeBox")
            {
                // This selects the part for the last mode used, which is hour until the mode is
                // changed, so focusing the box highlights digits ready to be typed over.
                ChangeSelect();
            }
        }

        /// <summary>
        /// 輸入資料遺失焦點
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件</param>
        private void TimeBox_LostFocus(object sender, RoutedEventArgs e)
        {           
            //轉換成時間控制項
            TextBox txbTime = sender as TextBox;

            //名稱為時間
            if (txbTime != null && txbTime.Name == "TimeBox")
            {
                //修正後的時間字串
                string fixedTime = GetFixTimeString(txbTime.Text);

                //空字串
                if (string.IsNullOrEmpty(fixedTime))
                {
                    // GetFixTimeString returns an empty string only for null or empty text. A
                    // cleared box therefore stays cleared, and SelectedTime becomes empty, which
                    // leaves Hours and Minutes at their old values.
                    txbTime.Text = "";
                }
                else
                {
                    //凌晨時分且設定為不出現
                    if (fixedTime == "00:00")
                    {
                        //不接受凌晨
                        if (!CanMidnight)
                        {
                            // "00:00" also comes from input that cannot be read, such as "abc" or
                            // spaces only, so with CanMidnight false those are blanked as well.
                            txbTime.Text = "";
                        }
                        else
                        {
                            txbTime.Text = GetFixTimeString(txbTime.Text);
                        }
                    }
                    else
                    {
                        txbTime.Text = GetFixTimeString(txbTime.Text);
                    }
                }

                //小時與分鐘
                SelectedTime = txbTime.Text;
            }
        }

        #region "擷取時間字串"

        /// <summary>
        /// 依照游標位置決定模式
        /// </summary>
        private string GetModeFromCursor()
        {

            // The caret decides the mode. In "09:30" the colon is at index 2, so a caret at 3 to 5
            // means minute and 0 to 2 means hour. Text with no colon is always hour.
            if (TimeBox.Text.IndexOf(":") >= 0)
            {
                //游標在分隔號之後
                if (TimeBox.SelectionStart > TimeBox.Text.IndexOf(":"))
                {
                    return "minute";
                }
            }

            return "hour";

        }

        /// <summary>
        /// 改變選取範圍
        /// </summary>
        private void ChangeSelect()
        {
            //含有分隔號
            if (TimeBox.Text.IndexOf(":") >= 0)
            {
                //分鐘選取部分文字
                if (changeMode == "minute")
                {
                    // The selection starts just after the colon, which also leaves SelectionStart
                    // where GetModeFromCursor will read minute mode.
                    TimeBox.SelectionStart = TimeBox.Text.IndexOf(":") + 1;
                    TimeBox.SelectionLength = TimeBox.Text.Length - TimeBox.Text.IndexOf(":");
                }
                //小時選取部分文字
                else
                {
                    // This selects the characters before the colon, for example "09" in "09:30".
                    TimeBox.SelectionStart = 0;
                    TimeBox.SelectionLength = TimeBox.Text.IndexOf(":");
                }
            }
            else
            {
                // Without a colon there is no minute part, so the mode falls back to hour and the
                // whole text is selected.
                changeMode = "hour";

                //全選
                TimeBox.SelectAll();
            }

        }
        #endregion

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
                // Resetting the bar to 0 below raises ValueChanged again. A move from 0 to -1
                // would then be followed by -1 to 0 and undo the step, so the flag makes that call
                // return at once.
                changing = true;

                //輸入欄位取得焦點
                TimeBox.Focus();
                //小時與分鐘
                SelectedTime = TimeBox.Text;
                

                // The step is old minus new, truncated: 0 to -1 steps up by one and 0 to 1 steps
                // down. The mode is taken from the caret at this point.
                int idiff = (int)(e.OldValue - e.NewValue);
                changeMode = GetModeFromCursor();

                if (idiff != 0)
                {
                    //分鐘處理
                    if (changeMode == "minute")
                    {
                       // Minutes or Hours may leave their range here, and the SelectedTime round
                       // trip wraps them, so Hours 0 with a step of -1 becomes 23.
                       Minutes += idiff;
                    }
                    //小時處理
                    else
                    {
                        Hours += idiff;
                    }

                    //改變選取範圍
                    ChangeSelect();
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
