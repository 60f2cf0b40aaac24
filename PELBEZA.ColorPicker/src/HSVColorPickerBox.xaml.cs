/*
 * Lets the user pick a colour in HSV terms: a slider sets the hue, and a selector on a canvas sets
 * value horizontally and saturation vertically. The slider holds the hue and the selector's centre
 * holds saturation and value. The RGB dependency property is recomputed from these on each change,
 * keeping the previous alpha. Each Set method updates the controls, the hue and preview brushes
 * and the stored colour without raising an event. The property setters, mouse drags and user
 * slider moves also raise the bubbling SelectedColorChanged event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PELBEZA.ColorPicker
{
	/// <summary>
	/// HSVColorPickerBox.xaml - Interaktionslogik
	/// </summary>
	public partial class HSVColorPickerBox : UserControl
    {
		/// <summary>
		/// Both brushes are attached to the XAML shapes once in the constructor; later code only
		/// changes their Color, so the shapes repaint without their Fill being replaced.
		/// </summary>
		private SolidColorBrush brushPreviewColor = new SolidColorBrush(Colors.Red);
		private SolidColorBrush brushHueColor = new SolidColorBrush(Colors.Red);

		/// <summary>
		/// Der Konstructor.
		/// </summary>
		public HSVColorPickerBox()
		{
			InitializeComponent();
			borderPreviewColor.Fill = brushPreviewColor;
			colorMatixBaseColor.Fill = brushHueColor;

			// Runs the full setter, so the slider, selector and brushes start at red and
			// SelectedColorChanged is raised once during construction.
			this.SelectedRGBColor = Colors.Red;
		}

		#region Dependency Properties
		/// <summary>
		/// DependencyProperty für den ausgewählte RGB-Farbe.
		/// </summary>
		private static readonly DependencyProperty SelectedRGBColorProperty =
		   DependencyProperty.Register("SelectedColor", typeof(Color),
		   typeof(HSVColorPickerBox),
		   new FrameworkPropertyMetadata(Color.FromRgb(255, 255, 255),
			   new PropertyChangedCallback(OnSelectedColorChanged))
		  );
		private static void OnSelectedColorChanged(DependencyObject sender,
		   DependencyPropertyChangedEventArgs args)
		{
		}

		/// <summary>
		/// DependencyProperty für Anzeige der Farbe.
		/// </summary>
		private static readonly DependencyProperty ShowPreviewColorProperty =
		   DependencyProperty.Register("ShowPreviewColor", typeof(bool),
		   typeof(HSVColorPickerBox),
		   new FrameworkPropertyMetadata(true,
			   new PropertyChangedCallback(OnShowPreviewColorChanged))
		  );
		private static void OnShowPreviewColorChanged(DependencyObject sender,
		   DependencyPropertyChangedEventArgs args)
		{
		}
		#endregion


		/// <summary>
		/// Die aktuelle ausgewählte Farbe als RGB-Farbe.
		/// </summary>
		public Color SelectedRGBColor
		{
			get { return (Color)GetValue(SelectedRGBColorProperty); }
			set 
			{ 
				SetSelectedRGBColor(value);
				OnSelectedColorChanged();
			}
		}
		/// <summary>
		/// Stores the colour as given, then derives hue, saturation and value from it to move the
		/// slider and the selector.
		/// </summary>
		public void SetSelectedRGBColor(Color value)
		{
			SetValue(SelectedRGBColorProperty, value);

			double Hue;
			double Value, Saturation;
			ColorFormatConverter.RGBToHSV(value, out Hue, out Saturation, out Value);

			if (sliderHue.Value != Hue)
			{
				try
				{
					// The flag makes Slider_ValueChanged return early, so moving the slider here
					// does not recompute the colour and raise a second event; finally clears it
					// even if setting the slider throws.
					hueChangeWithoutEvent = true;
					sliderHue.Value = Hue;
					Color c;
					// The hue brush shows the pure hue at full saturation and value, as the base
					// colour of the matrix.
					ColorFormatConverter.HSVtoRGB(Hue, 1, 1, out c);
					brushHueColor.Color = c;
				}
				finally
				{
					hueChangeWithoutEvent = false;
				}
			}

            // Value maps left to right over the canvas width and saturation bottom to top; e.g. on
            // a 200 by 200 canvas, value 0.5 and saturation 0.25 put the selector centre at (100,
            // 150).
            SelectorPosition = new Point(
				HValueToMouse(Value),
				VValueToMouse(1-Saturation)
				);
			brushPreviewColor.Color = value;
		}

		/// <summary>
		/// Der aktuelle ausgewählte Farbwert.
		/// </summary>
		public double SelectedHue
		{
			get { return sliderHue.Value; }
			set { 
				SetSelectedHue(value);
				OnSelectedColorChanged();
			}
		}
		public void SetSelectedHue(double value)
		{
			// HueValidation throws for a hue outside [0, 360] before any control or brush changes.
			HueValidation(value);

			if (sliderHue.Value != value)
			{
				try
				{
					hueChangeWithoutEvent = true;
					sliderHue.Value = value;
				}
				finally
				{
					hueChangeWithoutEvent = false;
				}
			}

			Color c;
			ColorFormatConverter.HSVtoRGB(value, 1, 1, out c);
			brushHueColor.Color = c;

			ColorFormatConverter.HSVtoRGB(value, SelectedSaturation, SelectedValue, out c);
			// The HSV result carries no alpha, so the alpha of the previously stored colour is
			// kept.
			c = Color.FromArgb(SelectedRGBColor.A, c.R, c.G, c.B);
			// SetValue is used instead of the SelectedRGBColor setter, so the selector is not
			// moved again from an RGB round trip and no event is raised here.
			this.SetValue(SelectedRGBColorProperty, c);

			brushPreviewColor.Color = c;
		}

		/// <summary>
		/// Der aktuelle ausgewählte Sättigungs-Wert.
		/// </summary>
		public double SelectedSaturation
		{
			// Reads saturation from the selector's Y: 1 at the top edge of the canvas and 0 at the
			// bottom.
			get { return MouseToVValue(SelectorPosition.Y); }
			set 
			{ 
				SetSelectedSaturation(value);
                OnSelectedColorChanged();
			}
		}
		public void SetSelectedSaturation(double value)
		{
            // An unchanged saturation leaves everything as it is; otherwise only the selector's Y
            // moves, while X and the slider stay.
            if (SelectedSaturation != value)
            {
			    SelectorPosition = new Point(
				    SelectorPosition.X, 
				    VValueToMouse(1 - value));
		    
			    Color c;
			    ColorFormatConverter.HSVtoRGB(SelectedHue, value, SelectedValue, out c);
			    c = Color.FromArgb(SelectedRGBColor.A, c.R, c.G, c.B);
			    this.SetValue(SelectedRGBColorProperty, c);
			    brushPreviewColor.Color = c;
            }
		}

		/// <summary>
		/// Der aktuelle ausgewählte Hellwert.
		/// </summary>
		public double SelectedValue
		{
			// Reads value from the selector's X: 0 at the left edge of the canvas and 1 at the
			// right.
			get { return MouseToHValue(SelectorPosition.X); }
			set 
			{ 
				SetSelectedValue(value);
                OnSelectedColorChanged();
			}
		}
		public void SetSelectedValue(double value)
		{
            // An unchanged value leaves everything as it is; otherwise only the selector's X
            // moves.
            if (SelectedValue != value)
            {
			    SelectorPosition = new Point(
				    HValueToMouse(value),
				    SelectorPosition.Y
				    );
		    
			    Color c;
			    ColorFormatConverter.HSVtoRGB(SelectedHue, SelectedSaturation, value, out c);
			    c = Color.FromArgb(SelectedRGBColor.A, c.R, c.G, c.B);
			    this.SetValue(SelectedRGBColorProperty, c);
			    brushPreviewColor.Color = c;
            }
		}

		/// <summary>
		/// Anzeige der ausgewählten Farbe?
		/// </summary>
		public bool ShowPreviewColor
		{
			get { return (bool)GetValue(ShowPreviewColorProperty); }
			set { SetValue(ShowPreviewColorProperty, value); }
		}

		/// <summary>
		/// Bubbled Event wenn ausgewählte Farbe verändert wird.
		/// </summary>
		public event RoutedEventHandler SelectedColorChanged
		{
			add { AddHandler(SelectedColorChangedEvent, value); }
			remove { RemoveHandler(SelectedColorChangedEvent, value); }
		}
		/// <summary>
		/// Registered with bubble routing, so handlers on parent elements also receive the event.
		/// </summary>
		private static readonly RoutedEvent SelectedColorChangedEvent =
		   EventManager.RegisterRoutedEvent("SelectedColorChanged",
		   RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HSVColorPickerBox));



        /// <summary>
        /// Position des Color-Selector-Control
        /// </summary>
        protected Point SelectorPosition
        {
            get
            {
                // Canvas.Left and Canvas.Top hold the selector's top-left corner; adding half its
                // size gives the centre, which is the point the HSV mapping uses.
                double x = (double)colorMatixSelector.GetValue(Canvas.LeftProperty) + (colorMatixSelector.Width/2);
                double y = (double)colorMatixSelector.GetValue(Canvas.TopProperty) + (colorMatixSelector.Height/2);
                return new Point(x, y);
            }
            set
            {
                // Reverses the getter, so the centre of the selector lands on the given point.
                colorMatixSelector.SetValue(Canvas.LeftProperty, value.X - (colorMatixSelector.Width / 2));
                colorMatixSelector.SetValue(Canvas.TopProperty, value.Y - (colorMatixSelector.Height / 2));
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich die Farbe geändert hat.
		/// Wenn die Klasse abgeleitet wird, dann sollte man diese Methode überschreiben.  
        /// </summary>
        protected virtual void OnSelectedColorChanged()
        {
			RoutedEventArgs args = new RoutedEventArgs(SelectedColorChangedEvent, this);
			this.RaiseEvent(args);
        }

		/// <summary>
		/// Validierung der Farbton-Eigenschaft. 
		/// Wenn validation fehlgeschlagen ist, dann muss eine Exception geschmissen werden.
		/// Wenn die Klasse abgeleitet wird, dann sollte man diese Methode überschreiben.
		/// </summary>
		/// <param name="value">Der zu prüfende Farbtonwert.</param>
		protected virtual void HueValidation(double value)
		{
			if (value < 0 || value > 360) { throw new ArgumentOutOfRangeException("Hue", value, "Der Farbtonwert muss aus [0, 360] sein."); }
		}


		/// <summary>
		/// isMouseDown is set by a press on the colour matrix and cleared on release;
		/// hueChangeWithoutEvent is set only while code moves the slider itself.
		/// </summary>
		private bool isMouseDown = false;
		private bool hueChangeWithoutEvent = false;

		#region Events
		private void canvasColorMatrix_MouseDown(object sender, MouseButtonEventArgs e)
		{
			isMouseDown = true;
		}
		private void canvasColorMatrix_MouseUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// The release also moves the selector, so a click without a drag still selects a
				// colour; finally clears the flag even if that fails.
				MoveColorBoxSelector(e);
			}
			finally
			{
				isMouseDown = false;
			}
		}

		private void canvasColorMatrix_MouseMove(object sender, MouseEventArgs e)
		{
			// Moves the selector only while a press started on the canvas and the left button is
			// still held.
			if (!isMouseDown || e.LeftButton != MouseButtonState.Pressed) { return; }

			MoveColorBoxSelector(e);
		}
		private void canvasColorMatrix_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		private void canvasColorMatrix_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void MoveColorBoxSelector(MouseEventArgs e)
		{
			double x = 0, y = 0;
			try
			{
				// relative auf die ColorMatrix-Canvas
				x = Mouse.GetPosition(canvasColorMatrix).X;
				y = Mouse.GetPosition(canvasColorMatrix).Y;

				// Clamps to the canvas, e.g. with width 200 an x of -5 becomes 0 and 250 becomes
				// 200, so derived saturation and value stay in [0, 1].
				if (x >= (canvasColorMatrix.Width) ) { x = (canvasColorMatrix.Width); }
				if (x < 0) { x = 0; }
				if (y >= (canvasColorMatrix.Height)) { y = (canvasColorMatrix.Height); }
				if (y < 0) { y = 0; }

				SelectorPosition = new Point(x,y);

				Color c;
				// Hue comes from the slider, and saturation and value from the selector just
				// moved.
				ColorFormatConverter.HSVtoRGB(SelectedHue, SelectedSaturation, SelectedValue, out c);
                c = Color.FromArgb(SelectedRGBColor.A, c.R, c.G, c.B);
				brushPreviewColor.Color = c;
				SetValue(SelectedRGBColorProperty, c);
                OnSelectedColorChanged();
			}
			catch (Exception)
			{
			}
		}

		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Slider changes made by SetSelectedRGBColor or SetSelectedHue are skipped; only other
			// moves apply the hue and raise the event.
			if (hueChangeWithoutEvent) { return; }

			SetSelectedHue(sliderHue.Value);
			OnSelectedColorChanged();
		}
		#endregion

		/// <summary>
		/// Reduces to v times the canvas width, e.g. 0.25 on a width of 200 gives 50; MouseToHValue
		/// divides by the width again.
		/// </summary>
		private double HValueToMouse(double v)
		{
			double xprint = canvasColorMatrix.Width / 100.0;
			return v * xprint * 100;
		}
		private double VValueToMouse(double v)
		{
			double yprint = canvasColorMatrix.Height / 100.0;
			return v * yprint * 100;
		}
		private double MouseToHValue(double mx)
		{
			double xprint = canvasColorMatrix.Width / 100.0;
			return mx  / xprint / 100;
		}
		/// <summary>
		/// Inverts the Y axis: my of 0 gives 1 and my equal to Height gives 0, matching
		/// VValueToMouse(1 - saturation).
		/// </summary>
		private double MouseToVValue(double my)
		{
			double yprint = canvasColorMatrix.Height / 100.0;
			return (1 - ((my / yprint) / 100));
		}


		/// <summary>
		/// Returns early while the named elements do not exist yet; Hidden keeps the frame's layout
		/// space while it is not shown.
		/// </summary>
		private void RefreshShowPreviewColor()
		{
			if (borderPreviewColor == null) { return; }
			if (ShowPreviewColor) { borderPreviewColorFrame.Visibility = Visibility.Visible; } else { borderPreviewColorFrame.Visibility = Visibility.Hidden; }
		}
	}
}
