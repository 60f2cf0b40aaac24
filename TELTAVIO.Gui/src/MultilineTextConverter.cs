/*
 * Turns a string that contains line breaks into a StackPanel holding one TextBlock per line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace TELTAVIO.Gui
{
    public class MultilineTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string input = (string)value;

                if (input.IndexOfAny(new char[] { '\r', '\n' }) != -1)
                {
                    // Both CR and LF split the text and empty entries are dropped, so "A\r\n\r\nB"
                    // yields two blocks and blank lines vanish.
                    string[] lines = input.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    StackPanel panel = new StackPanel();

                    foreach (string line in lines)
                    {
                        TextBlock block = new TextBlock();

                        block.Text = line;

                        if (parameter is string)
                        {
                            // Only the parameter "Center", in any case, centres each line; any
                            // other parameter leaves the default alignment.
                            if (string.Compare((string)parameter, "Center", true) == 0)
                            {
                                block.HorizontalAlignment = HorizontalAlignment.Center;
                            }
                        }

                        panel.Children.Add(block);
                    }

                    return panel;
                }

                // Strings without line breaks, and values that are not strings, pass through
                // unchanged.
                return input;
            }

            return value;
        }

        /// <summary>
        /// The conversion is one-way; converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
