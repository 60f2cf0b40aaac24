using System;
using System.Windows.Media;

namespace PELBEZA.ColorPicker
{
	/// <summary>
	///  Repräsentiert ein Item im ColorComboBox-Control
	/// </summary>
	public class ColorComboBoxItem
	{
		/// <summary>
		/// Der Konstructor.
		/// </summary>
		public ColorComboBoxItem()
		{
			this.Name = "Weiß";
			this.Color = Colors.White;
		}

		/// <summary>
		/// Der Konstructor.
		/// </summary>
        public ColorComboBoxItem(String name, Color color)
		{
			this.Name = name;
			this.Color = color;
		}

		#region Properties

		private Color pColor = Colors.Black;
		/// <summary>
		/// Brush always returns this one instance. The Color setter only recolours it, so holders
		/// of the brush follow every change.
		/// </summary>
		private SolidColorBrush pBrush = new SolidColorBrush();

		/// <summary>
		/// Der Farbwert.
		/// </summary>
		public Color Color 
		{
			set 
			{
				pColor = value;
				pBrush.Color = value;
			}
			get
			{
				return pColor;
			}
		}

		/// <summary>
		/// Der Name der Farbe.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Ein Brush-Befehl.
		/// </summary>
		public Brush Brush
		{
			get
			{
				return pBrush;
			}
		}
		#endregion
	}
}
