/*
 * Static helpers that turn values into the byte forms used by stored rows, and back again. Text is
 * kept as one byte per character, zero-padded to a fixed width, and read back up to the first zero
 * byte. A timestamp takes nine bytes in a layout that ConvertToByteArray writes and
 * ConvertToBDateTime reads. ParseSerialNumber reduces any input to six digits.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Konvertierungsmethoden Klasse 
    /// </summary>
    public static class DataConverter
    {
        /// <summary>
        /// Konvertiert ein Byte Array in einen String
        /// </summary>
        /// <param name="data">Feste Textlänge</param>
        public static string ByteArrayToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length);	// Unnötige Speicherallokationen vermeiden
            for (int i = 0; i < data.Length; i++)
            {
                // A zero byte ends the text, so padding from FixedStringToByteArray is dropped. A
                // slot without any zero byte is read in full.
                if (data[i] == 0x00)
                    break;
                // Convert.ToChar maps the byte value straight to the character code 0-255.
                sb.Append(Convert.ToChar(data[i]));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Konvertiert einen String in ein Byte Array mit fester Länge
        /// </summary>
        /// <param name="str">String</param>
        /// <param name="length">Feste länge des Byte Array</param>
        public static byte[] FixedStringToByteArray(string str, int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = 0x00;
            }
            // A null str throws NullReferenceException here.
            char[] buffer = str.ToCharArray();
            // Longer strings are cut at length. For example, "AB" with length 4 gives 41 42 00 00,
            // which ByteArrayToString reads back as "AB".
            for (int i = 0; i < buffer.Length && i < length; i++)
            {
                // Convert.ToByte throws OverflowException for characters above 255.
                data[i] = Convert.ToByte(buffer[i]);
            }
            return data;
        }
        /// <summary>
        /// Formatiert die Seriennumer
        /// </summary>
        public static string ParseSerialNumber(string s)
        {
            Match matchSerialNumber = null;
            // The first run of six digits wins, so "1234567" gives "123456".
            matchSerialNumber = Regex.Match(s, "[0-9]{6}", RegexOptions.IgnoreCase);
            if (matchSerialNumber.Success)
            {
                s = matchSerialNumber.Value;
            }
            else
            {
                // This branch is reached only when no six-digit run exists, so the match has one
                // to five digits and is left-padded with zeros. "SN-42" gives "000042", and input
                // without any digit becomes "000000".
                matchSerialNumber = Regex.Match(s, "[0-9]{1,6}", RegexOptions.IgnoreCase);
                if (matchSerialNumber.Success)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(matchSerialNumber.Value);
                    while (sb.Length < 6)
                    {
                        sb.Insert(0, '0');
                    }
                    s = sb.ToString();
                }
                else
                {
                    s = "000000";
                }
            }

            return s;
        }
        /// <summary>
        /// Konvertiert ein datetime in das spezielle Bytefromat
        /// </summary>
        /// <param name="dt">Zeit</param>
        /// <param name="array">Byte Array</param>
        /// <param name="offset">Offset</param>
        public static void ConvertToByteArray(DateTime dt, byte[] array, int offset)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            // Nine bytes are written starting at offset, so the array must hold at least offset +
            // 9 bytes.
            if (array.Length < (offset + 9))
                throw new ArgumentOutOfRangeException("array.Length", array.Length, "Das Array ist zu klein.");

            int ms = dt.Millisecond;
            if (ms < 0) ms = 0;
            if (ms > 999) ms = 999;

            // Year and milliseconds take two bytes each, high byte first. For example, 500 ms is
            // stored as 0x01, 0xF4.
            array[offset] = (byte)(dt.Year >> 8);
            array[offset + 1] = (byte)(dt.Year & 0xFF);
            array[offset + 2] = (byte)dt.Month;
            array[offset + 3] = (byte)dt.Day;
            array[offset + 4] = (byte)dt.Hour;
            array[offset + 5] = (byte)dt.Minute;
            array[offset + 6] = (byte)dt.Second;
            array[offset + 7] = (byte)(ms >> 8);
            array[offset + 8] = (byte)(ms & 0xFF);
        }
        /// <summary>
        /// Konvertiert das spezielle Bytefromat in ein dateime
        /// </summary>
        /// <param name="array">Array</param>
        /// <param name="offset">Offset</param>
        public static DateTime ConvertToBDateTime(byte[] array, int offset)
        {
            // Jahr = 16 Bit
            int year = array[offset] << 8 | array[offset + 1];

            // MS = 16 Bit
            int ms = array[offset + 7] << 8 | array[offset + 8];
            // Two bytes can hold values up to 65535, so the value is clamped to the 999 that
            // DateTime accepts. For example, FF FF becomes 999.
            if (ms < 0) ms = 0;
            if (ms > 999) ms = 999;

            // The caller must supply at least offset + 9 bytes. Fields outside DateTime's range,
            // such as month 0, make the constructor throw ArgumentOutOfRangeException.
            return new DateTime(year, array[offset + 2], array[offset + 3],
                array[offset + 4], array[offset + 5], array[offset + 6], ms);
        }
    }
}
