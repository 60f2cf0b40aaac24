// Stand-in for the outside library SK.Controls.TextBox.DNF4, written from its callers in
// ZenveRex and TELTAVIO.Gui: a text box whose text is a number, held as double? Value.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SK.Controls.TextBox.DNF4
{
    public class NumericTextBox : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty Value_Property =
            DependencyProperty.Register("Value", typeof(double?), typeof(NumericTextBox),
                new FrameworkPropertyMetadata(null, OnValueChanged));

        private bool isParsing;

        /// <summary>Raised whenever Value changes, by typing or by code/binding.</summary>
        public event RoutedEventHandler ValueChanged;

        /// <summary>The number in the text (current culture), or null when the text holds none.</summary>
        public double? Value
        {
            get { return (double?)GetValue(Value_Property); }
            set { SetValue(Value_Property, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericTextBox box = (NumericTextBox)d;
            if (!box.isParsing)
                box.Text = box.Value.HasValue ? box.Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
            if (box.ValueChanged != null)
                box.ValueChanged(box, new RoutedEventArgs());
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double number;
            isParsing = true;
            try
            {
                Value = double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? number : (double?)null;
            }
            finally
            {
                isParsing = false;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Shows the value as it was taken from the text (empty when the text held no number).
            Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
