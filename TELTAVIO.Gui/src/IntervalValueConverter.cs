/*
 * Converts a uint millisecond interval to HH:mm:ss:fff text and back. Convert peels off whole
 * hours, then minutes, then seconds, leaving the rest as milliseconds. ConvertBack splits the text
 * on colons and reads the parts from the right, so shorter input fills only the lower units. Any
 * other input type is returned as it is.
 */
namespace TELTAVIO.Gui {
    using System;
    using System.Globalization;
    using System.Windows.Data;


    /// <summary>
    /// Converter for Interval-Values (der Wert wird von Millisekunden in ein "HH:mm:ss:fff" umgerechnet und umgekehrt)
    /// In den Wert in uint umrechnen, und in den Anzeigewert (string) konvertieren
    /// </summary>
    [ValueConversion(typeof(System.UInt32), typeof(System.String))]
    public class IntervalValueConverter : IValueConverter {

        /// <summary>Millisekunden
        /// </summary>
        public const uint Second = 1000;

        /// <summary>Millisekunden
        /// </summary>
        public const uint Minutes = 60 * 1000;

        /// <summary>Millisekunden
        /// </summary>
        public const uint Hours = 60 * 60 * 1000;

        /// <summary>Millisekunden
        /// </summary>
        public const uint Days = 24 * 60 * 60 * 1000;
        
        #region IValueConverter Members

        /// <see cref="System.Windows.Data.IValueConverter" />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

            // Only uint values are formatted; every other type, int included, is returned as it
            // is.
            if (value is uint) {
                uint valueAsUint = (uint)value;
                uint milliseconds = 0;
                uint seconds = 0;
                uint minutes = 0;
                uint hours = 0;

                // Hours are not folded into days, so 90,000,000 ms shows as 25:00:00:000.
                if (valueAsUint >= Hours) {
                    // Whole hours by flooring the quotient: 3,725,500 ms gives 1 hour and leaves
                    // 125,500 ms, which then gives 2 minutes, 5 seconds and 500 ms.
                    hours = (uint)Math.Floor((double)valueAsUint / (60.0 * 60.0 * 1000.0));
                    valueAsUint = valueAsUint - (hours * Hours);
                }

                if (valueAsUint >= Minutes) {
                    minutes = (uint)Math.Floor((double)valueAsUint / (60.0 * 1000.0));
                    valueAsUint = valueAsUint - (minutes * Minutes);
                }

                if (valueAsUint >= Second) {
                    double tempSeconds = valueAsUint / 1000.0;
                    seconds = (uint)Math.Floor(tempSeconds);
                    valueAsUint = valueAsUint - (seconds * Second);
                }
                milliseconds = valueAsUint;
                // D2 and D3 pad with leading zeros, so the trace above prints 01:02:05:500; more
                // than 99 hours simply adds digits.
                return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D3}", hours, minutes, seconds, milliseconds);
            }
            else {
                return value;
            }
        }

        /// <see cref="System.Windows.Data.IValueConverter" />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {

            if (value is string) {
                string valueAsString = (string)value;
                uint milliseconds = 0;
                uint seconds = 0;
                uint minutes = 0;
                uint hours = 0;
                uint returnValue = 0;
                
                // Empty pieces are dropped, so 1::5 splits into two parts and reads as 1 second
                // and 5 ms.
                string[] values = valueAsString.Trim().Split(new char[1]{':'}
                                                            , StringSplitOptions.RemoveEmptyEntries);

                // Parts are read from the right: a single number is milliseconds, 5:250 is 5
                // seconds and 250 ms, and any part left of the fourth from the right is ignored.
                if (values.Length >= 1) {
                    try {
                        // A part that does not parse as uint is logged to debug output and counts
                        // as 0, while the other parts still apply.
                        milliseconds = System.Convert.ToUInt32(values[values.Length - 1]);
                    }
                    catch(Exception ex) {
                        System.Diagnostics.Debug.WriteLine("Ausnahme im IntervalValueConverter");
                        System.Diagnostics.Debug.WriteLine(ex.ToString());
                    }
                }
                if (values.Length >= 2) {
                    try {
                        seconds = System.Convert.ToUInt32(values[values.Length - 2]);
                    }
                    catch (Exception ex) {
                        System.Diagnostics.Debug.WriteLine("Ausnahme im IntervalValueConverter");
                        System.Diagnostics.Debug.WriteLine(ex.ToString());
                    }
                }
                if (values.Length >= 3) {
                    try {
                        minutes = System.Convert.ToUInt32(values[values.Length - 3]);
                    }
                    catch (Exception ex) {
                        System.Diagnostics.Debug.WriteLine("Ausnahme im IntervalValueConverter");
                        System.Diagnostics.Debug.WriteLine(ex.ToString());
                    }
                }
                if (values.Length >= 4) {
                    try {
                        hours = System.Convert.ToUInt32(values[values.Length - 4]);
                    }
                    catch (Exception ex) {
                        System.Diagnostics.Debug.WriteLine("Ausnahme im IntervalValueConverter");
                        System.Diagnostics.Debug.WriteLine(ex.ToString());
                    }
                }
                // Sums in milliseconds: 01:02:05:500 gives 3,600,000 + 120,000 + 5,000 + 500 =
                // 3,725,500. Parts are not range-checked, so 0:90:0 is 90 minutes; in the default
                // unchecked context a total above the uint range wraps.
                returnValue = (hours * Hours) + (minutes * Minutes) + (seconds * Second) + (milliseconds);
                return returnValue;
            }
            else {
                // Non-string input goes back unchanged.
                return value;
            }
        }
        #endregion
    }
}
