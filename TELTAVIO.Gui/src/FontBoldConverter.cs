using System;
using System.Windows.Data;
using System.Windows;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(bool), typeof(FontWeight))]
    public class FontBoldConverter : IValueConverter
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
            // Turns a FontWeight into a bool: only Bold and ExtraBold give true, so SemiBold or
            // Black read as not bold. Other values pass through unchanged.
            if (value is System.Windows.FontWeight)
            {
                FontWeight fw = (FontWeight)value;
                return fw.Equals(FontWeights.Bold) || fw.Equals(FontWeights.ExtraBold);
            }
            else
                return value;
        }

        /// <summary>
        /// Funktion zur Konvertierung aus dem Ziel in die Quelle
        /// </summary>
        /// <param name="value">Wert des Ziels</param>
        /// <param name="targetType">Datentyp der Quelle</param>
        /// <param name="parameter">Zusätzlicher Parameter</param>
        /// <param name="culture">Kulturspezifische Information</param>
        /// <returns>Konvertierter Wert</returns>
        public object ConvertBack(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            // True becomes Bold and false Normal, so an ExtraBold weight comes back as Bold after
            // a round trip; non-bool values pass through.
            if (value is bool)
            {
                bool b = (bool)value;
                if (b)
                {
                    return FontWeights.Bold;
                }
                else
                {
                    return FontWeights.Normal;
                }
            }
            return value;
        }
        #endregion
    }
}
