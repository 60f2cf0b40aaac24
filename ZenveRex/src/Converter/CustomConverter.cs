/*
 * Two WPF binding converters that turn values into display text and back. WeatherConverter maps
 * the weather enum to text from MainWindow.MainLanguageManager and matches that text back without
 * regard to case. SDRConverter shows a double with one decimal, shows the Weather_None text for
 * NaN or non-double values, and parses text back to a double, with NaN as the fallback.
 */
using System;
using System.Windows.Data;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof(NormTests.Weather), typeof(string))]
    public class WeatherConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string temp = string.Empty;
            // A value that is not this enum, or an enum value not listed below, yields an empty
            // string.
            if (value is NormTests.Weather)
            {
                switch ((NormTests.Weather)value)
                {
                    case NormTests.Weather.None:
                        temp = MainWindow.MainLanguageManager["Weather_None"];
                        break;
                    case NormTests.Weather.Sunny:
                        temp = MainWindow.MainLanguageManager["Weather_Sunny"];
                        break;
                    case NormTests.Weather.Cloudy:
                        temp = MainWindow.MainLanguageManager["Weather_Cloudy"];
                        break;
                    case NormTests.Weather.Rain:
                        temp = MainWindow.MainLanguageManager["Weather_Rain"];
                        break;
                }
            }
            return temp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                string temp = (string)value;
                // The comparison ignores case. The Weather_None text, unknown text and non-string
                // values all fall through to None.
                if (string.Compare(temp, MainWindow.MainLanguageManager["Weather_Sunny"], true) == 0)
                {
                    return NormTests.Weather.Sunny;
                }
                else if (string.Compare(temp, MainWindow.MainLanguageManager["Weather_Cloudy"], true) == 0)
                {
                    return NormTests.Weather.Cloudy;
                }
                else if (string.Compare(temp, MainWindow.MainLanguageManager["Weather_Rain"], true) == 0)
                {
                    return NormTests.Weather.Rain;
                }
            }
            return NormTests.Weather.None;
        }
    }

    [ValueConversion(typeof(double), typeof(string))]
    public class SDRConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string temp = string.Empty;
            if (value is double)
            {
                double dValue = (double)value;
                if (!double.IsNaN(dValue))
                {
                    // Uses the current thread culture rather than the culture argument, so 3.14159
                    // becomes "3.1" with the local decimal separator.
                    temp = string.Format("{0:f1}", dValue);
                }
            }
            // A NaN or a non-double value shows the Weather_None text instead of a number.
            if (string.IsNullOrEmpty(temp))
            {
                temp = MainWindow.MainLanguageManager["Weather_None"];
            }
            return temp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                try
                {
                    string temp = (string)value;
                    double dValue;
                    // Parsing also uses the current culture. The Weather_None placeholder text
                    // does not parse, so it reaches the NaN return, and NaN survives a round trip.
                    if (double.TryParse(temp, out dValue))
                    {
                        return dValue;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("[SDRConverter.ConvertBack]: {0}", ex.ToString()));
                }
            }
            // A double coming back unchanged is passed through as it is.
            if (value is double)
            {
                return value;
            }
            return Double.NaN;
        }
    }
}
