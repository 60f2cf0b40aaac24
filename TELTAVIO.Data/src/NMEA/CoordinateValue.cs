/*
 * Splits a coordinate string in degrees-and-minutes form into degrees, minutes and the first
 * character of the orientation text. The two digits before the decimal point start the minutes.
 */
using System;

namespace TELTAVIO.Data.NMEA
{
    public class CoordinateValue
    {
        public CoordinateValue(string gpggaParameter, string orientation)
        {
            int i = gpggaParameter.IndexOf(".");
            if (i < 0)
            {
                throw new Exception("Ungültige Koordinate.");
            }
            System.Globalization.CultureInfo en = new System.Globalization.CultureInfo("en-GB", true);
            // Parsing uses the en-GB culture. For example, "4807.038" gives i = 4, so Grad parses
            // "48" to 48 and Minutes parses "07.038" to 7.038.
            Grad = double.Parse(gpggaParameter.Substring(0, i - 2), en);
            Minutes = double.Parse(gpggaParameter.Substring(i - 2), en);
            Orientaion = orientation[0];
        }

        public double Grad { get; private set; }
        public double Minutes { get; private set; }
        public char Orientaion { get; private set; }

        /// <summary>
        /// Liefert einen String wie er auch im Rohzahlenformat in Dateien steht
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0}° {1}' {2}", Grad, Minutes, Orientaion);
        }
    }
}
