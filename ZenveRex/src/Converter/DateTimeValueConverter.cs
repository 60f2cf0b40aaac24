/*
 * WPF value converters that format a TimeSpan as hours:minutes:seconds:milliseconds text and parse
 * such text back, and that show the longitude or latitude of a GPGGAData record as text. Each
 * Convert returns an empty string when the value has the wrong type. Only the time converter
 * supports converting back; the two GPS converters throw there, so they suit one-way bindings
 * only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Diagnostics;
using TELTAVIO.Data.NMEA;
using System.Globalization;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class TimeSpanValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;
            if (value is TimeSpan)
            {
                TimeSpan timespan = (TimeSpan)value;
                // Only the Hours component is used, so whole days are dropped: 1 day, 2 h, 3 min,
                // 4.005 s gives "02:03:04:005".
                result = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D3}", timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan result = TimeSpan.Zero;
            if (value is string)
            {
                try
                {
                    // Empty parts are removed, so "12::30:05" splits into three parts and parses
                    // as 12 h 30 min 5 s.
                    string[] values = ((string)value).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    // With four parts the last is milliseconds, so "01:02:03:045" becomes 1 h 2
                    // min 3 s 45 ms. Any count other than three or four leaves TimeSpan.Zero.
                    if (values.Length == 4)
                    {
                        result = new TimeSpan(0, System.Convert.ToInt32(values[0]), System.Convert.ToInt32(values[1]), 
                            System.Convert.ToInt32(values[2]), System.Convert.ToInt32(values[3]));
                    }
                    else if (values.Length == 3)
                    {
                        result = new TimeSpan(0, System.Convert.ToInt32(values[0]), System.Convert.ToInt32(values[1]), System.Convert.ToInt32(values[2]), 0);
                    }
                }
                catch (Exception exc)
                {
                    // Non-numeric or out-of-range parts end up here, and the binding receives
                    // TimeSpan.Zero instead of an exception.
                    Debug.WriteLine(string.Format("Unerwartete Exception in TimeSpanValueConverter.ConvertBack. {0}", exc));
                }
            }

            return result;
        }

        #endregion
    }
    [ValueConversion(typeof(GPGGAData), typeof(string))]
    public class GPSDataToLongitudeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GPGGAData)
            {
                var gps = value as GPGGAData;
                return gps.LongitudeValue.ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws on every call, so a two-way binding that writes back through this converter
            // fails.
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(GPGGAData), typeof(string))]
    public class GPSDataToLatitudeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GPGGAData)
            {
                var gps = value as GPGGAData;
                return gps.LatitudeValue.ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
