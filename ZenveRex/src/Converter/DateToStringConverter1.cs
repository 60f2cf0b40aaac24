/*
 * Shows a DateTime as a short date string in bindings, and turns edited strings back into dates.
 */
namespace ZenveRex.Converter
{
    [System.Windows.Data.ValueConversion(typeof(System.DateTime), typeof(string))]
    public class DateToStringConverter1 : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is System.DateTime)
            {
                return ((System.DateTime)value).ToShortDateString();
            }
            return "";
        }

        /// <summary>
        /// Parses with the current culture and throws on text it can't parse; values that aren't
        /// strings give DateTime.Now.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                return System.DateTime.Parse((string)value);
            }
            return System.DateTime.Now;
        }
    }
}
