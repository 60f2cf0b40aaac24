using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TELTAVIO.Data.V2.Core
{
    public static class DataConverter
    {
        /// <summary>
        /// Each byte becomes the char with the same code, e.g. 0x41 gives 'A'.
        /// </summary>
        public static String ByteArrayToString(Byte[] data)
        {
            StringBuilder builder = new StringBuilder(data.Length);
            for (int index = 0; index < data.Length; index++)
            {
                builder.Append(Convert.ToChar(data[index]));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Zero-padded; a string longer than length throws IndexOutOfRangeException, and chars
        /// above 255 throw OverflowException.
        /// </summary>
        public static Byte[] FixedStringToByteArray(String str, int length)
        {
            Byte[] data = new Byte[length];
            char[] charArray = null;
            // Vorbereiten der Bytefolge.
            for (int index = 0; index < length; index++)
            {
                data[index] = 0;
            }
            // Art string erstellen.
            charArray = str.ToCharArray();
            // Konvertiern.
            for (int index = 0; index < charArray.Length; index++)
            {
                data[index] = Convert.ToByte(charArray[index]);
            }
            // Ausgabe.
            return data;
        }

        /// <summary>
        /// Takes the first six digits in a row; otherwise the first 1–5 digits left-padded with
        /// '0', e.g. "SN42" gives "000042"; no digit gives "000000".
        /// </summary>
        public static String ParseSerialNumber(String s)
        {
            Match m = null;
            StringBuilder builder = null;
            // Versuch eine Hex-Nummer zu decodieren.
            m = Regex.Match(s, @"[0-9]{6}", RegexOptions.IgnoreCase);
            if (m.Success == true)
            {
                s = m.Value;
            }
            else
            {
                // Versuch so eine Hex-Nummer zu er-reechnen.
                m = Regex.Match(s, @"[0-9]{1,6}", RegexOptions.IgnoreCase);
                if (m.Success == true)
                {
                    builder = new StringBuilder();
                    builder.Append(m.Value);
                    // Auf die richtige länge ergänzen (Alle Hexnummern sind 
                    // sechstellig).
                    while (builder.Length < 6)
                    {
                        builder.Insert(0, '0');
                    }
                    s = builder.ToString();
                }
                else
                {
                    s = "000000";
                }
            }
            return s;
        }

        /// <summary>
        /// Konvertiert ein DTime in ein Byte-Array.
        /// </summary>
        /// <param name="dt">
        /// Zuconvertierer DateTime wert.
        /// </param>
        /// <param name="array">
        /// Ziel-Puffer.
        /// </param>
        /// <param name="offset">
        /// Ziel-Offset.
        /// </param>
        public static void ConvertToByteArray(DateTime dt, Byte[] array, int offset)
        {
            if (array == null) throw new ArgumentNullException("array");
            // Needs offset + 9 bytes; offset 4 requires at least 13.
            if (array.Length < offset + 9) throw new ArgumentOutOfRangeException("array.Length", array.Length, "Das Array ist zu klein.");

            // Milliseconds.
            int ms = dt.Millisecond;
            if (ms < 0) ms = 0;
            if (ms > 999) ms = 999;

            // Convert.
            array[offset + 0] = (byte)((dt.Year >> 8) & 0xFF);
            array[offset + 1] = (byte)(dt.Year & 0xFF);
            array[offset + 2] = (byte)dt.Month;
            array[offset + 3] = (byte)dt.Day;
            array[offset + 4] = (byte)dt.Hour;
            array[offset + 5] = (byte)dt.Minute;
            array[offset + 6] = (byte)dt.Second;

            // Millisekunden als UShort.
            array[offset + 7] = (byte)((ms >> 8) & 0xFF);
            array[offset + 8] = (byte)(ms & 0xFF);
        }

        /// <summary>
        /// Convertiert ein Byte-Array in ein DateTime (mS).
        /// </summary>
        /// <param name="array">
        /// Quell-Byte-Array.
        /// </param>
        /// <param name="offset">
        /// Offset in dem der Wert steht.
        /// </param>
        /// <returns>
        /// Ausgabe.
        /// </returns>
        public static DateTime ConvertToBDateTime(Byte[] array, int offset)
        {
            // Reads the 9-byte layout of ConvertToByteArray; e.g. 0x07 0xE0 is year 2016.
            int year = (array[offset + 0] << 8) | array[offset + 1];
            int ms = (array[offset + 7] << 8) | array[offset + 8];

            // Auf Gültigkeit Prüfen.
            if (ms < 0) ms = 0;
            // Milliseconds above 999 are clamped; other out-of-range fields make the DateTime
            // constructor throw.
            if (ms > 999) ms = 999;

            return new DateTime(
                year,
                (int)array[offset + 2],
                (int)array[offset + 3],
                (int)array[offset + 4],
                (int)array[offset + 5],
                (int)array[offset + 6],
                ms);
        }
    }
}
