/*
 * Converts a bound value to true when it is non-null and false when it is null, for one-way
 * bindings; ConvertBack always throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(Object), typeof(Boolean))]
    public class NotNullBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
