/*
 * Renders a nullable DateTime as text for a WPF binding with the parameterless DateTime.ToString,
 * so the current culture's default pattern applies. A boxed DateTime? arrives either as a boxed
 * DateTime, which matches the type test, or as null, which gives an empty string. ConvertBack
 * throws, so the binding must stay one-way.
 */
using System;
using System.Windows.Data;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof(DateTime?), typeof(string))]
    public class NDateTimeConverter : IValueConverter
    {
        #region IValueConverter Member
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String _tmp = string.Empty;
            if (value is System.DateTime?)
            {
                System.DateTime? _d = (System.DateTime?)value;
                if (_d.HasValue) _tmp = _d.Value.ToString();
            }
            return _tmp;
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
