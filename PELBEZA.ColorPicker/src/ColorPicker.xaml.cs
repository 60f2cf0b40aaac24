/*
 * Keeps an HSV picker (hsvColorPicker), seven scroll bars (red, green, blue, hue, saturation,
 * value, transparency), a preview rectangle and two hex text boxes showing the same color. When
 * the picker's color changes, HSVColorPickerBox_SelectedColorChanged copies it into every scroll
 * bar while flagChangeByColorBox is set, so the scroll bar handlers skip their work and write
 * nothing back. When a scroll bar is moved on its own, its handler pushes the changed component
 * into the picker, then refreshes the preview brush and the hex texts. The text boxes parse typed
 * notation and assign it to the picker, and SelectedColorChanged is raised from the picker
 * handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace PELBEZA.ColorPicker
{
    /// <summary>
    /// Interaktionslogik für ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        /// <summary>
        /// The constructor makes this the rectangle's Fill, so handlers change its Color in place
        /// and the preview follows without reassigning Fill.
        /// </summary>
        private SolidColorBrush brushSelectedColor = new SolidColorBrush(Colors.Red);
        /// <summary>
        /// True only while the picker handler copies values into the scroll bars; each scroll bar
        /// handler checks it so those programmatic changes are not sent back into the picker.
        /// </summary>
        private bool flagChangeByColorBox = false;

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        private static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPicker));

        // Provide CLR accessors for the event
        /// <summary>
        /// Color changed event
        /// </summary>
        public event RoutedEventHandler SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }


        // This method raises the SelectedColorChanged event
        protected virtual void OnSelectedColorChanged()
        {
            // The args carry no color; listeners read SelectedRGBColor from the sender.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ColorPicker.SelectedColorChangedEvent, this);
            RaiseEvent(newEventArgs);
        }

        
        /// <summary>
        /// Constructor ColorPicker
        /// </summary>
        public ColorPicker()
        {
            InitializeComponent();

            this.rectangleSelectedColor.Fill = brushSelectedColor;
            // Starts the picker on red, matching the preview brush's starting color.
            this.hsvColorPicker.SelectedRGBColor = Colors.Red;
        }

        /// <summary>
        /// Gets or sets the selected color
        /// </summary>
        public Color SelectedRGBColor
        {
            get { return hsvColorPicker.SelectedRGBColor; }
            set { hsvColorPicker.SelectedRGBColor = value; }
        }

        /// <summary>
        /// Refreshes the color notations
        /// </summary>
        private void RefreshColorNotations()
        {
            // Example: A=128, R=255, G=0, B=0 gives "#FF0000" in the HTML box and "#80FF0000" in
            // the WPF box; only the WPF form includes alpha.
            this.textBoxHtmlColor.Text = string.Format("#{0:X2}{1:X2}{2:X2}", hsvColorPicker.SelectedRGBColor.R, hsvColorPicker.SelectedRGBColor.G, hsvColorPicker.SelectedRGBColor.B);
            this.textBoxWPFColor.Text = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", hsvColorPicker.SelectedRGBColor.A, hsvColorPicker.SelectedRGBColor.R, hsvColorPicker.SelectedRGBColor.G, hsvColorPicker.SelectedRGBColor.B);
        }

        private void HSVColorPickerBox_SelectedColorChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                Color color = this.hsvColorPicker.SelectedRGBColor;

                // Set before any scroll bar is written, since each assignment can fire that bar's
                // ValueChanged handler.
                flagChangeByColorBox = true;

                scrollBarRed.Value = color.R;
                scrollBarGreen.Value = color.G;
                scrollBarBlue.Value = color.B;
                scrollBarHue.Value = this.hsvColorPicker.SelectedHue;
                // The picker holds saturation and value as 0..1 while the scroll bars show 0..100;
                // transparency maps alpha 0..255 onto 0..100, so A=128 shows about 50.2.
                scrollBarSaturation.Value = this.hsvColorPicker.SelectedSaturation * 100;
                scrollBarValue.Value = this.hsvColorPicker.SelectedValue * 100;
                scrollBarTransparency.Value = color.A / 255.0 * 100;

                this.brushSelectedColor.Color = color;

                RefreshColorNotations();
            }
            finally
            {
                // Cleared in finally so a throwing setter cannot leave the flag set, which would
                // make every later scroll bar move be ignored.
                flagChangeByColorBox = false;
            }

            // Raised after the flag is cleared, so listeners see the control in its normal state.
            OnSelectedColorChanged();
        }

        private void scrollBarRed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!flagChangeByColorBox)
            {
                Color oldColor = this.hsvColorPicker.SelectedRGBColor;

                // Convert.ToByte rounds the scroll bar's double to the nearest integer and throws
                // outside 0..255.
                Color newColor = Color.FromArgb(oldColor.A, Convert.ToByte(this.scrollBarRed.Value), oldColor.G, oldColor.B);

                // The picker is only updated when the channel really changed; the preview and
                // notations are refreshed either way.
                if (!oldColor.Equals(newColor))
                {
                    this.hsvColorPicker.SetSelectedRGBColor(newColor);
                }

                this.brushSelectedColor.Color = newColor;

                RefreshColorNotations();
            }
            
        }

        private void scrollBarGreen_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!flagChangeByColorBox)
            {
                Color oldColor = this.hsvColorPicker.SelectedRGBColor;

                Color newColor = Color.FromArgb(oldColor.A, oldColor.R, Convert.ToByte(this.scrollBarGreen.Value), oldColor.B);

                if (!oldColor.Equals(newColor))
                {
                    this.hsvColorPicker.SetSelectedRGBColor(newColor);
                }

                this.brushSelectedColor.Color = newColor;

                RefreshColorNotations();
            }
            
        }

        private void scrollBarBlue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!flagChangeByColorBox)
            {
                Color oldColor = this.hsvColorPicker.SelectedRGBColor;

                Color newColor = Color.FromArgb(oldColor.A, oldColor.R, oldColor.G, Convert.ToByte(this.scrollBarBlue.Value));

                if (!oldColor.Equals(newColor))
                {
                    this.hsvColorPicker.SetSelectedRGBColor(newColor);
                }

                this.brushSelectedColor.Color = newColor;

                RefreshColorNotations();
            }
            
        }

        private void scrollBarTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!flagChangeByColorBox) 
            {
                // Maps the 0..100 scroll value to 0..255 alpha: 50 gives 127.5, which
                // Convert.ToByte rounds to 128; 100 gives 255.
                byte alpha = Convert.ToByte(this.scrollBarTransparency.Value * 2.55);

                Color oldColor = this.hsvColorPicker.SelectedRGBColor;

                Color newColor = Color.FromArgb(alpha, oldColor.R, oldColor.G, oldColor.B);

                if (!oldColor.Equals(newColor))
                {
                    this.hsvColorPicker.SetSelectedRGBColor(newColor);
                }

                this.brushSelectedColor.Color = newColor;

                RefreshColorNotations();
            }
            
        }

        private void scrollBarHue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!flagChangeByColorBox) 
            {
                double valueOld = this.hsvColorPicker.SelectedHue;
                double valueNew = this.scrollBarHue.Value;

                if (!valueOld.Equals(valueNew))
                {
                    // The picker works out the RGB color from the new hue, so the brush below
                    // reads SelectedRGBColor back after this call instead of building a color
                    // here.
                    this.hsvColorPicker.SetSelectedHue(valueNew);
                }

                this.brushSelectedColor.Color = this.hsvColorPicker.SelectedRGBColor;

                RefreshColorNotations();
            }
        }

        private void scrollBarSaturation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!flagChangeByColorBox) 
            {
                double valueOld = this.hsvColorPicker.SelectedSaturation;
                // The scroll bar shows percent; 75 becomes 0.75 for the picker.
                double valueNew = this.scrollBarSaturation.Value / 100;

                if (!valueOld.Equals(valueNew))
                {
                    this.hsvColorPicker.SetSelectedSaturation(valueNew);
                }

                this.brushSelectedColor.Color = this.hsvColorPicker.SelectedRGBColor;

                RefreshColorNotations();
            }
            
        }

        private void scrollBarValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!flagChangeByColorBox) 
            {
                double valueOld = this.hsvColorPicker.SelectedValue;
                // Same percent-to-fraction scaling as saturation, e.g. 40 becomes 0.4.
                double valueNew = this.scrollBarValue.Value / 100;

                if (!valueOld.Equals(valueNew))
                {
                    this.hsvColorPicker.SetSelectedValue(valueNew);
                }

                this.brushSelectedColor.Color = this.hsvColorPicker.SelectedRGBColor;

                RefreshColorNotations();
            }
            
        }

        /// <summary>
        /// Shared by both text boxes; sender tells which one. Acts only on Return, parsing the text
        /// with ColorConverter, which accepts forms such as "#RRGGBB", "#AARRGGBB" or a named
        /// color; unparsable text throws and the message box is shown.
        /// </summary>
        private void textBoxWPFColor_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox currentTextBox = sender as TextBox;

            if (e.Key == Key.Return)
            {
                try
                {
                    ColorConverter colorConverter = new ColorConverter();
                    Color newColor = (Color)colorConverter.ConvertFrom(currentTextBox.Text);
                    if (currentTextBox == this.textBoxHtmlColor)
                    {
                        // The HTML notation carries no alpha, so a "#RRGGBB" entry parses as
                        // opaque; copying the current alpha keeps the transparency setting
                        // unchanged.
                        newColor.A = this.hsvColorPicker.SelectedRGBColor.A;
                    }

                    if (!newColor.Equals(this.hsvColorPicker.SelectedRGBColor))
                    {
                        // Assigned through the property rather than SetSelectedRGBColor, and only
                        // when different, so an unchanged entry triggers no update.
                        this.hsvColorPicker.SelectedRGBColor = newColor;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Ungultige Notation der Farbe.");
                }
            }
        }

        /// <summary>
        /// Same parse as the Return handler, run each time a box loses focus, so leaving a box with
        /// invalid text also shows the message; after Return the equality check makes this a no-op
        /// for the color already applied.
        /// </summary>
        private void textBoxWPFColor_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox currentTextBox = sender as TextBox;

            
                try
                {
                    ColorConverter colorConverter = new ColorConverter();
                    Color newColor = (Color)colorConverter.ConvertFrom(currentTextBox.Text);
                    if (currentTextBox == this.textBoxHtmlColor)
                    {
                        newColor.A = this.hsvColorPicker.SelectedRGBColor.A;
                    }

                    if (!newColor.Equals(this.hsvColorPicker.SelectedRGBColor))
                    {
                        this.hsvColorPicker.SelectedRGBColor = newColor;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Ungultige Notation der Farbe.");
                }
            
        }

    }
}
