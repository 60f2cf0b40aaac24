/*
 * Formats a pressure value, taken to be in bar, as text with a unit suffix for one-way WPF
 * bindings. The static Unit and DefaultDecimalPlaces fields are shared by every instance, so
 * changing them affects all later conversions. A binding's ConverterParameter overrides the number
 * of decimal places.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(double), typeof(string))]
    public class PreasureValueConverter : IValueConverter
    {
        public static double ConvertBarToMilliBar(double value)
        {
            return value * 1000;
        }

        public static double ConvertMilliBarToBar(double value)
        {
            return value / 1000;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and DBNull are passed through unchanged instead of being formatted.
            if (value == null || value is DBNull)
                return value;

            int decimalPlaces = DefaultDecimalPlaces;
            string unit = string.Empty;
            PreasureUnit currentUnit = Unit;

            if (parameter != null)
            {
                // For example, the parameter "3" with Unit MilliBar turns 1.2345 into "1234.500
                // mbar", using the current culture's decimal separator.
                decimalPlaces = System.Convert.ToInt32(parameter);
            }

            double d = System.Convert.ToDouble(value);

            switch (currentUnit)
            {
                case PreasureUnit.MilliBar:
                    d = ConvertBarToMilliBar(d);
                    unit = "mbar";
                    break;

                case PreasureUnit.Bar:
                    unit = "bar";
                    break;

                // Any other unit leaves the value unscaled and the suffix empty, so the text ends
                // in a space.
                default:
                    break;
            }

            return string.Format("{0:F" + decimalPlaces + "} {1}", d, unit);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static PreasureUnit Unit = PreasureUnit.MilliBar;

        public static int DefaultDecimalPlaces = 2;
    }

}
