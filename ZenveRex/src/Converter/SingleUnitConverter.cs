/*
 * Formats a bound value for display by appending the binding's ConverterParameter as a suffix when
 * that parameter is a string; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof(Single), typeof(String))]
    public class SingleUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string p = string.Empty;

            if (parameter is string)
            {
                p = (string)parameter;
            }




            // For example, value 2.5 with parameter " bar" gives "2.5 bar". A null value gives
            // just the suffix. A non-string parameter adds nothing.
            return string.Format("{0}{1}", value, p);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
