using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Shows an element only for false, the reverse of the usual bool-to-visibility mapping.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InvertedBooleanVisibilityConverter : IValueConverter
    {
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
            // Only a real false gives Visible; true, null and non-bool values all collapse the
            // element.
            if (value is bool && !((bool)value))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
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
            // Visible maps back to false; Hidden, Collapsed and any non-Visibility value map to
            // true.
            if (value is Visibility && (((Visibility)value) == Visibility.Visible))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
