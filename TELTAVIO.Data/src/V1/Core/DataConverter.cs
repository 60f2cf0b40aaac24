/*
 * Converts between strings and fixed-length byte fields one byte per character, and normalises
 * serial numbers to six digits.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace TELTAVIO.Data.V1.Core
{
	public static class DataConverter
	{
		/// <summary>
		/// Each byte becomes the char with the same code (0 to 255), so trailing NUL padding stays
		/// in the result.
		/// </summary>
		public static string ByteArrayToString(byte[] data)
		{
			StringBuilder Buffer = new StringBuilder(data.Length);

			for (int i = 0; i < data.Length; ++i)
			{
				Buffer.Append(Convert.ToChar(data[i]));
			}

			return Buffer.ToString();
		}
		/// <summary>
		/// Result is always exactly length bytes: zero-padded when str is shorter, truncated when
		/// longer; Convert.ToByte throws for a char above 255.
		/// </summary>
		public static byte[] FixedStringToByteArray(string str, int length)
		{
			byte[] Result = new byte[length];

			for (int i = 0; i < length; ++i)
				Result[i] = 0x00;

			char[] parts = str.ToCharArray();

			for (int i = 0; i < parts.Length && i < length; ++i)
				Result[i] = Convert.ToByte(parts[i]);

			return Result;
		}

		/// <summary>
		/// Takes the first run of six digits (for example, "1234567" gives "123456"). Otherwise it
		/// left-pads the first shorter digit run ("SN-42" gives "000042"). With no digits at all it
		/// returns "000000".
		/// </summary>
		public static string ParseSerialNumber(string s)
		{
			Match m = Regex.Match(s, @"[0-9]{6}", RegexOptions.IgnoreCase);

			if (m.Success)
			{
				s = m.Value;
			}
			else
			{
				m = Regex.Match(s, @"[0-9]{1,6}", RegexOptions.IgnoreCase);

				if (m.Success)
				{
					StringBuilder mm = new StringBuilder();
					mm.Append(m.Value);

					while (mm.Length < 6) mm.Insert(0, '0');

					s = mm.ToString();
				}
				else
				{
					s = "000000";
				}
			}

			return s;
		}
	}
}
