/*
 * Formats a numeric temperature as text with a fixed number of decimals and a °C suffix.
 */
using System;
using System.Windows.Data;
using System.Globalization;

using System.Windows;
using TELTAVIO.Devices;
using TELTAVIO.Data.V3;

namespace TELTAVIO.Gui
{
	[ValueConversion(typeof(double), typeof(string))]
	public class TemperatureValueConverter : IValueConverter
	{
		/// <summary>
		/// Der Standardwert wird verwendet wenn der Konverter keine Nachkommastellen übergeben bekommt.
		/// </summary>
		public static int DefaultDecimalPlaces = 1;


		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int decimalPlaces = DefaultDecimalPlaces;

			if (null != value && !(value is DBNull))
			{
				// The parameter overrides DefaultDecimalPlaces through Convert.ToInt32, so a
				// string "2" also works.
				if (null != parameter) decimalPlaces = System.Convert.ToInt32(parameter);

				double result = 0.0;

				try
				{
					result = System.Convert.ToDouble(value);
				}
				catch (Exception)
				{
					// A value that cannot be converted to double is shown as an empty string.
					return String.Empty;
				}

				// With one decimal place, 21.46 becomes "21.5 °C"; the decimal separator comes
				// from the current thread culture.
				return String.Format("{0:F" + decimalPlaces + "} °C", result);
			}

			// null and DBNull are returned unchanged.
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
