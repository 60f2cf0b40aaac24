/*
 * Renders a NormTests.SingleRange as compact interval text for a WPF binding. A string converter
 * parameter, typically a unit, is appended to every result. Inclusive bounds are written bare and
 * exclusive bounds get "<" or ">". Any non-range value is formatted as is, followed by the
 * parameter, so a null value yields just the parameter. ConvertBack throws, so the binding must
 * stay one-way.
 */
using System;
using System.Windows.Data;

namespace ZenveRex.Converter
{
    [ValueConversion(typeof (NormTests.SingleRange), typeof (String))]
    public class SingleRangePConverter : System.Windows.Data.IValueConverter
    {

        #region IValueConverter Member

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String _param = string.Empty;
            if (parameter is String)
                _param = (String) parameter;


            if (value is NormTests.SingleRange)
            {
                NormTests.SingleRange _range = (NormTests.SingleRange) value;


                // A range starting at an inclusive zero is shown as an upper limit only. Begin 0
                // and End 5, both inclusive, with parameter "bar" gives "<=5bar". With an
                // exclusive end it gives "<5bar".
                if (_range.Begin == 0f && _range.BeginEqual)
                {
                    if (_range.EndEqual)
                        return String.Format("<={0}{1}", _range.End, _param);
                    else
                        return String.Format("<{0}{1}", _range.End, _param);
                }
                else
                if (_range.BeginEqual == false && _range.EndEqual == false)
                    return String.Format(">{0}...<{1}{2}", _range.Begin, _range.End, _param);
                else
                if (_range.BeginEqual == false && _range.EndEqual == true)
                    return String.Format(">{0}...{1}{2}", _range.Begin, _range.End, _param);
                else
                if (_range.BeginEqual && _range.EndEqual == false)
                    return String.Format("{0}...<{1}{2}", _range.Begin, _range.End, _param);
                // Reached only when both bounds are inclusive and Begin is not zero. Begin 2 and
                // End 5 with parameter "bar" gives "2...5bar".
                return String.Format("{0}...{1}{2}", _range.Begin, _range.End, _param);

            }
            // String.Format writes a null argument as empty text, so null with parameter "bar"
            // gives "bar".
            return String.Format("{0}{1}", value, _param);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
