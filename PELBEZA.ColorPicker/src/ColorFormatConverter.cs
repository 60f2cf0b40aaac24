using System;
using System.Windows.Media;


namespace PELBEZA.ColorPicker
{
    /// <summary>
    /// Represents a converter to convert color to another format.
    /// </summary>
    public static class ColorFormatConverter
    {
        /// <summary>
        /// Converts a rgb based color to a color in hsb color space. (see http://en.wikipedia.org/wiki/HSL_color_space)
        /// </summary>
        /// <param name="r">red</param>
        /// <param name="g">green</param>
        /// <param name="b">blue</param>
        /// <param name="h">hue</param>
        /// <param name="s">saturation</param>
        /// <param name="br">luminance</param>
        public static void RGBToHSB(byte r, byte g, byte b, out double h, out double s, out double br)
        {
            /******************************************************
             *	
             *		Color in rgb
             * 
             *		R = [0, 1]
             *		G = [0, 1]
             *		B = [0, 1]
             * 
             *	Color in hsl
             * 
             *		H = [0, 360]
             *		S = [0, 1]
             *		L = [0, 1]
             * 
             **********************************************/
            double minusR = r / 255.0;
            double minusG = g / 255.0;
            double minusB = b / 255.0;

            // Channels are normalized to 0 to 1 first, so rgbMax is also the brightness returned
            // in br.
            double rgbMax = Math.Max(minusR, Math.Max(minusG, minusB));
            double rgbMin = Math.Min(minusR, Math.Min(minusG, minusB));

            if (rgbMax == rgbMin)
            {
                h = 0;      // hue indefine 
            }
            else if (rgbMax == minusR)
            {
                // Adding 360 then taking the remainder folds negative hues into 0 to 360, e.g. -30
                // becomes 330.
                h = (60 * ((minusG - minusB) / (rgbMax - rgbMin)) + 360) % 360;
            }
            else if (rgbMax == minusG)
            {
                h = 60 * ((minusB - minusR) / (rgbMax - rgbMin)) + 120;
            }
            else
            { 
                // rgbMax==b
                h = 60 * ((minusR - minusG) / (rgbMax - rgbMin)) + 240;
            }

            // Black has rgbMax 0; saturation is set to 0 to avoid dividing by zero.
            if (rgbMax == 0)
            {
                s = 0;  // saturation indefined
            }
            else
            {
                s = 1 - rgbMin / rgbMax;
            }

            // luminance transfer
            br = rgbMax;
        }

        /// <summary>
        /// Converts a color in hsb color space to a color in rgb color space. (see http://en.wikipedia.org/wiki/HSL_color_space)
        /// </summary>
        /// <param name="h">hue</param>
        /// <param name="s">saturation</param>
        /// <param name="br">luminance</param>
        /// <param name="r">red</param>
        /// <param name="g">green</param>
        /// <param name="b">blue</param>
        public static void HSBToRGB(double h, double s, double br, out byte r, out byte g, out byte b)
        {
            /**************************************

           Color in rgb space
            
				R = [0, 1]
				G = [0, 1]
				B = [0, 1]
	
		  Color in hsl space

				H = [0, 360]
				S = [0, 1]
				L = [0, 1]

			***************************************/

            int H_i = (int)Math.Floor(h / 60) % 6;
            // H_f is the fraction within the 60 degree sector, e.g. h 150 gives sector 2 and H_f
            // 0.5.
            double H_f = h / 60 - Math.Floor(h / 60);

            double p = (br) * (1 - s);
            double q = (br) * (1 - H_f * s);
            double v = (br) * (1 - (1 - H_f) * s);

            r = 0;
            g = 0;
            b = 0;

            switch (H_i)
            {
                // Casting to byte truncates instead of rounding, e.g. 0.5 times 255 gives 127.
                case 0: r = (byte)(br * 255); g = (byte)(v * 255); b = (byte)(p * 255); break;
                case 1: r = (byte)(q * 255); g = (byte)(br * 255); b = (byte)(p * 255); break;
                case 2: r = (byte)(p * 255); g = (byte)(br * 255); b = (byte)(v * 255); break;
                case 3: r = (byte)(p * 255); g = (byte)(q * 255); b = (byte)(br * 255); break;
                case 4: r = (byte)(v * 255); g = (byte)(p * 255); b = (byte)(br * 255); break;
                case 5: r = (byte)(br * 255); g = (byte)(p * 255); b = (byte)(q * 255); break;
            }
        }

        /// <summary>
        /// Converts a color in rgb color space to a color in hsv color space.
        /// </summary>
        /// <param name="r">red</param>
        /// <param name="g">green</param>
        /// <param name="b">blue</param>
        /// <param name="h">hue</param>
        /// <param name="s">saturation</param>
        /// <param name="v">value</param>
        public static void RGBToHSV(byte r, byte g, byte b, out double h, out double s, out double v)
        {
            System.Drawing.Color c = System.Drawing.Color.FromArgb(r, g, b);
            int maxV = Math.Max(c.R, Math.Max(c.G, c.B));
            int minV = Math.Min(c.R, Math.Min(c.G, c.B));
            // GetHue returns degrees from 0 up to 360 and 0 for grays, matching the range the HSV
            // conversion expects.
            h = c.GetHue();
            // Black gives maxV 0, so saturation is forced to 0 instead of dividing by zero.
            s = maxV == 0 ? 0 : 1 - (double)minV / maxV;
            v = maxV / 255.0;
        }

        /// <summary>
        /// Converts a color in rgb color space to a color in hsv color space.
        /// </summary>
        /// <param name="c">rgb based color</param>
        /// <param name="h">hue</param>
        /// <param name="s">saturation</param>
        /// <param name="v">value</param>
        public static void RGBToHSV(Color c, out double h, out double s,out double v)
        {
            RGBToHSV(c.R, c.G, c.B, out h, out s, out v);
        }

        /// <summary>
        /// Converts a color in hsv color space to a color in rgb color space.
        /// </summary>
        /// <param name="h">hue</param>
        /// <param name="s">saturation</param>
        /// <param name="v">value</param>
        /// <param name="r">red</param>
        /// <param name="g">green</param>
        /// <param name="b">blue</param>
        public static void HSVtoRGB(double h, double s, double v, out byte r, out byte g, out byte b)
        {
            /******
     * 
     *		If s = 0
			
				r = v
				g = v
				b = v
			
			else		
				i = int(hf)
				f = hf - int(hf)
				h = v(1 - s)
				m = v(1 - sf)
				n = v(1 - s(1 - f))
				p = 255 * v
				q = 255 * h
				t = 255 * m
				w = 255 * n
				If i < Or i = 6 then	R = p  G = w  B = h
				If i = 1 then 			R = m  G = p  B = h
				If i = 2 then 			R = h  G = p  B = n
				If i = 3 then 			R = h  G = m  B = p
				If i = 4 then 			R = w  G = h  B = p
				If i = 5 then 			R = p  G = h  B = m
			end if
     * */

            int i = (int)(Convert.ToInt32(Math.Floor(h / 60)) % 6);
            double f = h / 60.0 - Math.Floor(h / 60.0);

            // v is rescaled to 0 to 255 here, so p, q and t below are already byte-scaled and
            // rounded by Convert.ToInt32.
            v = v * 255;

            int vInteger = Convert.ToInt32(v);
            int p = Convert.ToInt32(v * (1 - s));
            int q = Convert.ToInt32(v * (1 - f * s));
            // For h 30, s 1, v 1: f is 0.5, so t is 128 (127.5 rounded to even) and the result is
            // 255, 128, 0.
            int t = Convert.ToInt32(v * (1 - (1 - f) * s));

            r = 0;
            g = 0;
            b = 0;

            if (i == 0)
            {
                r = (byte)vInteger;
                g = (byte)t;
                b = (byte)p;
            }
            else if (i == 1)
            {
                r = (byte)q;
                g = (byte)vInteger;
                b = (byte)p;
            }
            else if (i == 2)
            {
                r = (byte)p;
                g = (byte)vInteger;
                b = (byte)t;
            }
            else if (i == 3)
            {
                r = (byte)p;
                g = (byte)q;
                b = (byte)vInteger;
            }
            else if (i == 4)
            {
                r = (byte)t;
                g = (byte)p;
                b = (byte)vInteger;
            }
            else
            {
                r = (byte)vInteger;
                g = (byte)p;
                b = (byte)q;
            }
        }

        /// <summary>
        /// Converts a color in hsv color space to a color in rgb color space.
        /// </summary>
        /// <param name="h">hue</param>
        /// <param name="s">saturation</param>
        /// <param name="v">value</param>
        /// <param name="c">rgb based color</param>
        public static void HSVtoRGB(double h, double s, double v, out Color c)
        {
            byte r, g, b;
            HSVtoRGB(h, s, v, out r, out g, out b);

            // Alpha is always fully opaque here; callers that need transparency must apply it
            // afterward.
            c = Color.FromRgb( r, g, b );
        }
    }
}
