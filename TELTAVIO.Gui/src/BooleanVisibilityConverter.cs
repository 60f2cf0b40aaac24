/*
 * Converts a bool to a WPF Visibility so that bindings can show or hide elements: true shows the
 * element, and false, null or any non-bool value collapses it, so it takes no layout space.
 * Converting back yields true only for Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace TELTAVIO.Gui
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BooleanVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Boolean)
            {
                bool param = (bool)value;

                if (param)
                {
                    return Visibility.Visible;
                }
            }
            else if (value is Boolean?)
            {
                Boolean? param = (Boolean?)value;

                if (param.HasValue && param.Value)
                {
                    return Visibility.Visible;
                }
            }

            // Reached for false, null and non-bool input alike, so Hidden is never returned.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                Visibility param = (Visibility)value;

                if (param == Visibility.Visible)
                {
                    return true;
                }
            }

            // Hidden, Collapsed and any non-Visibility value all map back to false.
            return false;
        }

        #endregion
    }
}
