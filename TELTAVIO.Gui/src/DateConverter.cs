/*
 * Turns a DateTime into its short date string in the current thread's culture and parses text back
 * with DateTime.Parse; the culture argument is not used in either direction.
 */
using System;
using System.Windows.Data;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(DateTime), typeof(DateTime))]
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((DateTime)value).ToShortDateString();
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return DateTime.Parse(value.ToString());
        }

    }
}
