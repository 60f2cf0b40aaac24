/*
 * Turns a float minute count into a display string, switching to hours for whole multiples of 60;
 * the binding is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof(float), typeof(string))]
    public class SingleMinuteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is float)
            {
                string szUnit = " min";
                float fMin = (float)value;
                // Only whole hours switch unit: 120 gives "2 Std", while 90 stays "90 min" and 30
                // stays "30 min".
                if (fMin >= 60 && fMin % 60 == 0)
                {
                    fMin /= 60;
                    szUnit = " Std";
                }
                return String.Format("{0}{1}", fMin, szUnit);
            }
            // Non-float values, including boxed doubles or ints, are printed unchanged without a
            // unit; null yields an empty string.
            return String.Format("{0}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotImplementedException();
        }


    }
}
