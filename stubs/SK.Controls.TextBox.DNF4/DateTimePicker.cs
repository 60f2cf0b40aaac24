// Stand-in for the outside library SK.Controls.TextBox.DNF4, written from its callers in
// ZenveRex and TELTAVIO.Gui: a text box whose text is a date and time, held as DateTime? Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SK.Controls.TextBox.DNF4
{
    public class DateTimePicker : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, OnValueChanged));

        private bool isParsing;

        /// <summary>The date and time in the text (current culture, e.g. 24.12.2020 14:05:30), or null.</summary>
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimePicker picker = (DateTimePicker)d;
            if (!picker.isParsing)
                picker.Text = picker.Value.HasValue ? picker.Value.Value.ToString("G", CultureInfo.CurrentCulture) : string.Empty;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            DateTime dateTime;
            isParsing = true;
            try
            {
                Value = DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTime) ? dateTime : (DateTime?)null;
            }
            finally
            {
                isParsing = false;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            Text = Value.HasValue ? Value.Value.ToString("G", CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
