/*
 * Turns a GPGGAData value into its own ToString text for display through a WPF binding. Null or
 * any other type yields an empty string. Conversion is one-way: ConvertBack throws, so a binding
 * that writes back would raise NotImplementedException.
 */
using System;
using System.Windows.Data;
using TELTAVIO.Data.NMEA;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof(GPGGAData), typeof(string))]
    public class GPSDataToRawStringConverter :IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is GPGGAData)
            {
                GPGGAData _val = (GPGGAData) value;
                return _val.ToString();
            }
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
