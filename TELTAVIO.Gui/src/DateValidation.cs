using System;
using System.Globalization;
using System.Windows.Controls;

namespace TELTAVIO.Gui
{
    public class DateValidation : ValidationRule
    {
        /// <summary>
        /// Validierung für Datum
        /// Datum wird durch Datum.Parse gelesen
        /// </summary>
        /// <param name="value">Datumsobjekt</param>
        /// <param name="cultureInfo">Kultur</param>
        /// <returns>Ergebnis der Validierung</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result;
            try
            {
                // A null value throws on ToString and is reported as invalid; Parse reads with the
                // current thread culture, not cultureInfo.
                DateTime d = DateTime.Parse(value.ToString());
                result = new ValidationResult(true, null);
            }
            catch (Exception)
            {
                result = new ValidationResult(false, "Invalid Date");
            }
            return result;
        }
    }
}
