using System;
using System.Windows.Data;
using TalbeRel;

namespace JalsaLia.UI.Core.Converter
{
    /// <summary>
    /// 浮點數轉換
    /// </summary>
    public class DoubleValueConverter : IValueConverter
    {
        /// <summary>
        /// 小數點位
        /// </summary>
        private int _figure = 2;

        /// <summary>
        /// 預設浮點轉換class
        /// </summary>
        public DoubleValueConverter()
        {

        }

        /// <summary>
        /// 宣告浮點轉換class
        /// </summary>
        /// <param name="figure">小數點</param>
        public DoubleValueConverter(int figure)
        {
            // figure is the number of decimal places; 2 is used when no count is given.
            _figure = figure;
        }

        /// <summary>
        /// 小數點位數
        /// </summary>
        public int Fixture
        {
            get { return _figure; }
            set { _figure = value; }
        }

        /// <summary>
        /// 轉換
        /// </summary>
        /// <param name="value">數值</param>
        /// <param name="targetType">目標型態</param>
        /// <param name="parameter">參數</param>
        /// <param name="culture">文化型態</param>
        /// <returns>轉換後數值</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string rv = string.Empty;

            try
            {
                // A null value or any failure in conversion or formatting is caught, and an empty
                // string is returned.
                double d = CastUtility.ToDouble(value.ToString());
                string format = @"0.";

                // Builds e.g. "0.00" for 2 places: 3.14159 gives "3.14", 5 gives "5.00" and .5
                // gives "0.50".
                for (int i = 0; i < _figure; i++)
                {
                    format += @"0";
                }

                rv = d.ToString(format);
            }
            catch
            {
            }

            return rv;
        }

        /// <summary>
        /// 轉換
        /// </summary>
        /// <param name="value">數值</param>
        /// <param name="targetType">目標型態</param>
        /// <param name="parameter">參數</param>
        /// <param name="culture">文化型態</param>
        /// <returns>轉換後數值</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or blank input returns 0. Text that is not a number leaves the source unchanged.
            double rv = 0;
            try
            {
                string text = value.ToString();
                if (text.Trim().Length > 0 && !double.TryParse(text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentCulture, out rv))
                {
                    return Binding.DoNothing;
                }
                rv = CastUtility.ToDouble(value.ToString());
            }
            catch
            {
            }

            return rv;
        }
    }
}
