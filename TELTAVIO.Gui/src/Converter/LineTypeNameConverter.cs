/*
 * Turns a LineChartType value into its localized header text by looking up a fixed key in
 * Utils.LanguageManager. Any other value passes through unchanged, and so does every value while
 * no language manager is set; converting back is not supported.
 */
namespace TELTAVIO.Gui.Converter {
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using TELTAVIO.Gui.Chart;

    [ValueConversion(typeof(int), typeof(string))]
    public class LineTypeNameConverter : IValueConverter {

        #region IValueConverter-Member

        /// <see cref="System.Windows.Data.IValueConverter"/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            
            // Both checks must pass; otherwise control falls to the final return and the value
            // goes back unchanged.
            if (Utils.LanguageManager!= null && value is LineChartType) {

                switch ((LineChartType)value) {
                    case LineChartType.Preasure:
                        return Utils.LanguageManager["Header_Preasure"];

                    case LineChartType.Temperature:
                        return Utils.LanguageManager["Header_Temperature"];

                    case LineChartType.Pulse:
                        return Utils.LanguageManager["Header_Pulse"];

                    case LineChartType.Flow:
                        return Utils.LanguageManager["Header_Flow"];

                    case LineChartType.Turbidity:
                        return Utils.LanguageManager["Header_Turbidity"];

                    case LineChartType.Conductivity:
                        return Utils.LanguageManager["Header_Conductivity"];

                }
            }
            // Reached when the language manager is missing, the value is not a LineChartType, or
            // no case above matches the member.
            return value;
        }

        /// <see cref="System.Windows.Data.IValueConverter"/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Headers are display-only, so a binding that tries to write back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion
    }
}
