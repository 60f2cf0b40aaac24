/*
 * Converts between an enum or bool property and a boolean checked state. Convert compares the
 * bound value's text with the converter parameter, ignoring case; ConvertBack turns a checked
 * state into the value named by the parameter.
 */
namespace TELTAVIO.Gui {
    using System;
    using System.Globalization;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(Enum))]
    public class EnumBooleanConverter : IValueConverter {

        #region IValueConverter-Members

        /// <see cref="System.Windows.Data.IValueConverter" />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            
            // A missing value or parameter reads as unchecked.
            if ((value == null) || (parameter == null)) {
                return false;
            }
            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            // Compares text only, so a value whose text is Flow and the parameter flow give true.
            return checkValue.Equals(targetValue, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <see cref="System.Windows.Data.IValueConverter" />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {

            if ((value == null) || (parameter == null)) {
                // Null as the result of ConvertBack is handed back to the binding as the source
                // value.
                return null;
            }
            bool useValue = (bool)value;
            string targetValue = parameter.ToString();

            // Only a checked option gives a value. An unchecked one returns Binding.DoNothing, so
            // the source is not moved away from the option just selected.
            if (useValue) {
                if (targetType == typeof(bool)) {
                    // For a bool target the parameter is read as true or false: checked with the
                    // parameter False yields false.
                    return (useValue == System.Convert.ToBoolean(targetValue));
                }
                // Enum.Parse is case-sensitive here and throws if the parameter names no member of
                // targetType.
                object returnValue = Enum.Parse(targetType, targetValue);
                return returnValue;
            }
            else {
                return Binding.DoNothing;
            }
        }

        #endregion

    }
}
