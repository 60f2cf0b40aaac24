/*
 * One-way converter that finds eight digits, read as year, month and day, optionally followed by a
 * hyphen and a number. It rewrites them as a date in the localized "Format_Date" format, with "-"
 * and the number appended. Values that are not strings, do not match, or hold no valid date are
 * returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Text.RegularExpressions;

using System.Diagnostics;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(string), typeof(string))]
    public class SecurityPointConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is string)
            {
                string date_int = (string)value;

                // The pattern is not anchored, so any text before the digits or after the number
                // is dropped from the result.
                string pattern = @"(?<y>[0-9]{4})(?<m_pt>[0-9]{2})(?<d>[0-9]{2})(\-)?(?<n>[0-9]+)?";


                Match match = Regex.Match(date_int, pattern);
                if (match.Success)
                {
                    // The date format comes from the language resources, so the output differs by
                    // UI language.
                    string format = Utils.LanguageManager["Format_Date"], temp;

                    // A month of 13 or a day of 32 matches the pattern, but is no date: the value
                    // is then returned unchanged.
                    DateTime dt;
                    try
                    {
                        dt = new DateTime(System.Convert.ToInt32(match.Groups["y"].Value),
                                          System.Convert.ToInt32(match.Groups["m_pt"].Value),
                                          System.Convert.ToInt32(match.Groups["d"].Value));
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return value;
                    }

                    // Formatting uses the current culture as well as the localized format string.
                    temp = dt.ToString(format);

                    try
                    {
                        // Group "n" is empty when no number follows the date, so the suffix is
                        // added only when a number is present.
                        if (!string.IsNullOrEmpty(match.Groups["n"].Value))
                        {
                            temp += "-" + match.Groups["n"].Value;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());
                    }


                    return temp;
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion        
    }
}
