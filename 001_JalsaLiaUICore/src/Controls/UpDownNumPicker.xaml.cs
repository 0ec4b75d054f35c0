/*
 * Integer spinner whose Value is stepped by Interval with the Up/Down keys or a scroll bar, or
 * typed into UDTextBox. Stepped values pass through LimitRange, which clamps to
 * RangeMin..RangeMax, or jumps to the opposite end when Toggle is true. Typed values are stripped
 * down to digits and a sign but not range-checked. The scroll bar and text handlers share the
 * _canOperate flag, so their own writes back to the scroll bar or text box are ignored. The flag
 * stays false until the constructor finishes.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// UpDownNumPicker.xaml 的互動邏輯
    /// </summary>
    public partial class UpDownNumPicker : UserControl
    {
        /// <summary>
        /// 操作相不相衝突
        /// </summary>
        private bool _canOperate;

        #region "可設定物件屬性"

        /// <summary>
        /// 值
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(UpDownNumPicker), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 值
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 轉動模式
        /// </summary>
        public static readonly DependencyProperty ToggleProperty = DependencyProperty.Register("Toggle", typeof(bool), typeof(UpDownNumPicker), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 轉動模式
        /// </summary>
        public bool Toggle
        {
            get { return (bool)GetValue(ToggleProperty); }
            set { SetValue(ToggleProperty, value); }
        }

        /// <summary>
        /// 區間值“最小”
        /// </summary>
        public static readonly DependencyProperty RangeMinProperty = DependencyProperty.Register("RangeMin", typeof(int), typeof(UpDownNumPicker), new FrameworkPropertyMetadata(100, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 極小
        /// </summary>
        public int RangeMin
        {
            get
            {
                return (int)GetValue(RangeMinProperty);
            }
            set
            {
                SetValue(RangeMinProperty, value);
            }
        }

        /// <summary>
        /// 區間值“最大”
        /// </summary>
        public static readonly DependencyProperty RangeMaxProperty = DependencyProperty.Register("RangeMax", typeof(int), typeof(UpDownNumPicker), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 最大
        /// </summary>
        public int RangeMax
        {
            get
            {
                return (int)GetValue(RangeMaxProperty);
            }
            set
            {
                SetValue(RangeMaxProperty, value);
            }
        }

        /// <summary>
        /// 間格
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(int), typeof(UpDownNumPicker), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 間格
        /// </summary>
        public int Interval
        {
            get
            {
                return (int)GetValue(IntervalProperty);
            }
            set
            {
                SetValue(IntervalProperty, value);
            }
        }

        /// <summary>
        /// 捲軸寬度
        /// </summary>
        public double UpDownWidth
        {
            get
            {
                // The width lives on the scroll bar itself rather than in a dependency property,
                // so it cannot be a binding target and is only usable after InitializeComponent.
                return scrollBar.Width;
            }
            set
            {
                scrollBar.Width = value;
            }
        }
        #endregion

        /// <summary>
        /// 建構子
        /// </summary>
        public UpDownNumPicker()
        {
            InitializeComponent();

            // These local values replace the registered defaults (RangeMin 100, RangeMax 1) with a
            // range of 1 to 100. Values set in markup where the control is used are applied after
            // the constructor and take their place.
            UpDownWidth = 18;
            RangeMin = 1;
            RangeMax = 100;
            Interval = 1;
            // The field starts false, so any TextChanged or ValueChanged raised during
            // InitializeComponent is ignored.
            _canOperate = true;
        }

        #region "事件"


        /// <summary>
        /// 數值區間
        /// </summary>
        /// <param name="value">數值</param>
        /// <returns>回傳數值</returns>
        private int LimitRange(int value)
        {
            //最小
            if (value < RangeMin)
            {
                //轉動模式
                if (Toggle)
                {
                    // Toggle jumps to the opposite end instead of wrapping by the overshoot. With
                    // a range of 1..100 and Interval 5, 98 + 5 = 103 gives 1, and 3 - 5 = -2 gives
                    // 100.
                    return RangeMax;
                }
                else
                {
                    return RangeMin;
                }
            }
            else if (value > RangeMax) //最大
            {
                //轉動模式
                if (Toggle)
                {
                    return RangeMin;
                }
                else
                {
                    return RangeMax;
                }
            }
            else //介於範圍內
            {
                return value;
            }
        }


        /// <summary>
        /// 捲軸數值改變
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件參數</param>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_canOperate)
            {
                // Clearing the flag makes the ValueChanged raised by resetting the bar to 0 do
                // nothing. The step is (int)(old - new) times Interval, so a move from 0 to -1
                // with Interval 5 adds 5 before LimitRange.
                _canOperate = false;


                //區間數值
                Value = LimitRange(Value + (int)(e.OldValue - e.NewValue) * Interval);

                //重新定位捲軸0
                scrollBar.Value = 0;

                _canOperate = true;
            }
        }


        /// <summary>
        /// 輸入數值改變
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件參數</param>
        private void UDTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_canOperate)
            {
                //輸入值
                TextBox tb = sender as TextBox;

                if (tb != null)
                {
                    // Everything except digits and '-' is removed, then all minus signs are merged
                    // into one leading sign: "a1-2" becomes "-12" and "12abc" becomes "12".
                    string text = tb.Text;

                    //正規化取得文字
                    Regex regex = new Regex(@"[^-0-9]");
                    string number = regex.Replace(text, string.Empty);

                    if (number.IndexOf("-") != -1)
                    {
                        number = "-" + number.Replace("-", string.Empty);
                    }

                    int newValue;
                    int oldValue = Value;

                    // Text that still does not parse becomes RangeMin; this includes an empty box,
                    // a lone "-", or a number beyond the int range. The result does not pass
                    // through LimitRange, so typing 500 with a 1..100 range keeps 500.
                    newValue = int.TryParse(number, out newValue) ? newValue : RangeMin;
                    if (oldValue != newValue)
                    {
                        Value = newValue;
                    }
                    // The box is rewritten to the plain form of the value, for example "007" to
                    // "7". The flag is cleared meanwhile so the TextChanged this raises is
                    // ignored.
                    if (text != newValue.ToString("D"))
                    {
                        _canOperate = false;
                        tb.Text = newValue.ToString("D");
                        _canOperate = true;
                    }
                }
            }
        }

        /// <summary>
        /// keydown事件
        /// </summary>
        /// <param name="sender">物件</param>
        /// <param name="e">事件</param>
        private void UDTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //輸入的型態
            if (sender is TextBox && (sender as TextBox).Name == "UDTextBox")
            {
                switch (e.Key)
                {
                    // Keys apply the same LimitRange rule as the scroll bar and start from Value.
                    // Value already follows the typed text because TextChanged updates it.
                    case Key.Up:
                        //之間間隔往上
                        Value = LimitRange(Value + Interval);
                        break;

                    case Key.Down:
                        //之間間隔往下
                        Value = LimitRange(Value - Interval);
                        break;
                }
            }
        }
        #endregion
    }
}
