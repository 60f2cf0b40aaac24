using System;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(double), typeof(string))]
    public class ConductivityValueConverter : IValueConverter
    {
        /// <summary>
        /// Static and writable: changing it alters every binding that passes no ConverterParameter.
        /// </summary>
        public static int DefaultDecimalPlaces = 0;
        public static readonly string UnitText = "µS";

        #region IValueConverter Members
        /// <summary>
        /// Funktion zur Konvertierung aus der Quelle in das Ziel
        /// </summary>
        /// <param name="value">Wert der Quelle</param>
        /// <param name="targetType">Datentyp des Zielobjektes</param>
        /// <param name="parameter">Zusätzlicher Parameter</param>
        /// <param name="culture">Kulturspezifische Information</param>
        /// <returns>Konvertierter Wert</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int decimalPlaces = DefaultDecimalPlaces;

            // Missing values show as blank text rather than "0 µS".
            if (value == null || value is System.DBNull)
            {
                return string.Empty;
            }

            if (value is string && string.IsNullOrEmpty((string)value))
            {
                return string.Empty;
            }

            if (parameter != null)
            {
                // ConverterParameter overrides the decimals; non-numeric text here throws
                // FormatException.
                decimalPlaces = System.Convert.ToInt32(parameter);
            }

            // Non-numeric strings, such as whitespace, throw here.
            double val =  System.Convert.ToDouble(value);
            // Example: 12.345 with parameter 1 gives "12.3 µS"; number and separator follow the
            // current thread culture, not the culture argument.
            return String.Format(String.Concat("{0:F", decimalPlaces, "} ", UnitText), val);
        }
        /// <summary>
        /// Funktion zur Konvertierung aus dem Ziel in die Quelle
        /// </summary>
        /// <param name="value">Wert des Ziels</param>
        /// <param name="targetType">Datentyp der Quelle</param>
        /// <param name="parameter">Zusätzlicher Parameter</param>
        /// <param name="culture">Kulturspezifische Information</param>
        /// <returns>Konvertierter Wert</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
