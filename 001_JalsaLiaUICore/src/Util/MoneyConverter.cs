/*
 * Formats a bound number as a money string with thousands separators, and parses edited text back
 * to a decimal; input that cannot be parsed becomes an empty string one way and null the other.
 */
using System;
using System.Windows.Data;

namespace JalsaLia.UI.Core.Util
{
    public class MoneyConverter : IValueConverter
    {

        #region IValueConverter メンバー

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            try
            {
                if (value != null)
                {
                    decimal val = 0;
                    if (decimal.TryParse(value.ToString(), out val))
                    {
                        // A value with a fraction keeps one decimal place, rounded by the format:
                        // 1234.56 gives "1,234.6", while 1234 gives "1,234".
                        if (Math.Floor(val) != val)
                        {
                            ret = val.ToString("###,##0.0");
                        }
                        else
                        {
                            ret = val.ToString("###,##0");
                        }
                    }

                }
            }
            catch { }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                if (value != null)
                {
                    decimal val = 0;
                    if (decimal.TryParse(value.ToString(), out val))
                    {
                        // The result is a boxed decimal, whatever targetType asks for.
                        return val;
                    }
                }

            }
            catch { }

            // Reached for null input or for text that does not parse.
            return null;
        }

        #endregion
    }

}
