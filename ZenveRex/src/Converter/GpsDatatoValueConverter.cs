/*
 * Converts a GPGGAData value into a "latitude, longitude" display string; the binding is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using TELTAVIO.Data.NMEA;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof(GPGGAData), typeof(string))]
    public class GPSDataToValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is GPGGAData)
            {
                GPGGAData data = (GPGGAData)value;
                // Both numbers are formatted with the current thread culture, not the culture
                // argument, so 48.1 and 11.5 become "48.1, 11.5".
                return data.LatitudeValue.ToString() + ", " + (data.LongitudeValue).ToString();
            }
            // Any null or non-GPGGAData value shows as "---".
            return "---";
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotImplementedException();
        }


    }
}
