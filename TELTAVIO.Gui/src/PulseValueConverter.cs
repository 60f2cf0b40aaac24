/*
 * One-way converter that formats a numeric value as a fixed-point string. The number of decimals
 * comes from the converter parameter, or otherwise from DefaultDecimalPlaces; a value of 12 with
 * parameter 2 gives "12.00". Null and DBNull are passed back unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(int), typeof(string))]
    public class PulseValueConverter : IValueConverter
    {
        /// <summary>
        /// Static, so changing it affects every instance that is used without a parameter.
        /// </summary>
        public static int DefaultDecimalPlaces=1;

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double pulse_value;

            int decimal_places=DefaultDecimalPlaces;

            if(value==null || value is DBNull)
            {
                return value;
            }

            if(parameter!=null)
            {
                // specifies decimal places to 
                // fortmat with
                decimal_places= System.Convert.ToInt32(parameter);
            }
            
            pulse_value=System.Convert.ToDouble(value);

            // Builds a format such as "{0:F1}", so 3.14159 becomes "3.1". The current culture
            // applies, because the culture argument is not used.
            return string.Format("{0:F" + decimal_places + "}", pulse_value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
