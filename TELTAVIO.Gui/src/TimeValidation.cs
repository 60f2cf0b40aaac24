/*
 * Accepts a value only if its text parses as a DateTime.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace TELTAVIO.Gui
{
    public class TimeValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // Parses with the current culture, not cultureInfo. A null value throws here and
                // is rejected too.
                DateTime date = DateTime.Parse(value.ToString());
                return new ValidationResult(true, null);
            }
            catch (Exception)
            {
                return new ValidationResult(false, "Invalid Time");
            }
        }
    }
}
