/*
 * Static helpers that pack and unpack numbers in the byte layouts of device data: unsigned 16- and
 * 32-bit integers, a signed 16-bit integer and floats in big-endian, little-endian or host order,
 * a float with swapped 16-bit halves, a six-byte timestamp, and two scalings of raw 16-bit sensor
 * readings. The methods share no state. Those built on BitConverter follow the host's endianness,
 * while the shift-based ones fix the order themselves.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TELTAVIO.Devices
{
	public static class TELTAVIOConverter
	{
		/// <summary>
		/// Reversing the BitConverter bytes makes the text big-endian on a little-endian host, e.g.
		/// 1.0f gives 00 00 80 3F, reversed 3F 80 00 00, text "3F800000".
		/// </summary>
		public static string FloatToHex(float valueToConvert)
		{
			byte[] val = BitConverter.GetBytes(valueToConvert);

			Array.Reverse(val);

			return BitConverter.ToString(val).Replace("-", "");
		}

		
		/// <summary>
		/// Writes big-endian regardless of host: the loop puts the lowest byte at offset+3, so
		/// 0x12345678 becomes 12 34 56 78. Four bytes from target_Offset must exist or indexing
		/// throws.
		/// </summary>
		public static void EncodeUInt32(uint sourceValue, byte[] target, int target_Offset)
		{
			for (int i = 0; i < 4; i++)
			{
				target[target_Offset + (4 - 1) - i] = (byte)((sourceValue >> (i * 8)) & 0xFF);
			}
		}

		/// <summary>
		/// <see cref="BitConverter.GetBytes(uint)"/>
		/// </summary>
		/// <param name="sourceValue"></param>
		/// <param name="target"></param>
		/// <param name="target_Offset"></param>
		public static void EncodeUInt32BW(uint sourceValue, byte[] target, int target_Offset)
		{
			// Copies the four bytes in BitConverter's host order, which on a little-endian host
			// turns 0x12345678 into 78 56 34 12.
			byte[] temp = BitConverter.GetBytes(sourceValue);

			for (int i = 0; i < 4; i++)
			{
				target[target_Offset + i] = temp[i];
			}
		}

		public static byte[] EncodeUInt32(uint sourceValue)
		{
			byte[] target = new byte[4];

			EncodeUInt32(sourceValue, target, 0);

			return target;
		}

		/// <summary>
		/// Reads four big-endian bytes, the inverse of EncodeUInt32: 12 34 56 78 gives 0x12345678.
		/// </summary>
		public static uint DecodeUInt32(byte[] source, int source_Offset)
		{
			uint result = 0;

			for (int i = 0, bc = 4; i < bc; i++)
			{
				result |= (UInt32)source[source_Offset + (bc - 1) - i] << (i * 8);
			}

			return result;
		}

		/// <summary>
		/// <see cref="BitConverter.ToUInt32(byte[], int)"/> ByteOrder ist dabei Little-Endian.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="source_Offset"></param>
		/// <returns></returns>
		public static uint DecodeUInt32BW(byte[] source, int source_Offset)
		{
			// Reads four little-endian bytes independent of the host, so 78 56 34 12 gives
			// 0x12345678.
			uint result = 0;

			for (int i = 0, bc = 4; i < bc; i++)
			{
				result |= (UInt32)source[source_Offset + i] << (i * 8);
			}

			return result;
		}

		public static void EncodeUInt16(uint sourceValue, byte[] target, int target_Offset)
		{
			// Only the first two of the four BitConverter bytes are copied; on a little-endian
			// host that is the low 16 bits, low byte first, and the upper 16 bits are dropped,
			// e.g. 0x12345678 writes 78 56.
			byte[] temp = BitConverter.GetBytes(sourceValue);

			for (int i = 0; i < 2; i++)
			{
				target[target_Offset + i] = temp[i];
			}
		}

		public static void EncodeUInt16BW(uint sourceValue, byte[] target, int target_Offset)
		{
			// Takes the same two low bytes in reverse, giving high byte first on a little-endian
			// host, e.g. 0x1234 writes 12 34.
			byte[] temp = BitConverter.GetBytes(sourceValue);

			for (int i = 0; i < 2; i++)
			{
				target[target_Offset + i] = temp[1 - i];
			}
		}

		/// <summary>
		/// Ermittelt einen UInt16-Wert aus einem Byte-Paar.
		/// Das erste Byte im Paar enthält HighByte und das zweite LowByte.
		/// </summary>
		/// <param name="source">Quelle der zu dekodierenden Bytes.</param>
		/// <param name="source_Offset">Offset in der <paramref name="source"/> an der das Byte-Paar anfängt.</param>
		/// <returns></returns>
		public static UInt16 DecodeUInt16BW(byte[] source, int source_Offset)
		{
			UInt16 result = 0;

			for (int i = 0, bc = 2; i < bc; i++)
			{
				// Debug.WriteLine is conditional, so this output exists only in builds with the
				// DEBUG symbol.
				System.Diagnostics.Debug.WriteLine(string.Format("[DecodeUInt16BW] Byte {1}:{0:X2}", source[source_Offset + (bc - 1) - i], i));

				// i = 0 reads the second byte into the low byte and i = 1 reads the first into the
				// high byte, so 12 34 gives 0x1234.
				result |= (UInt16)(source[source_Offset + (bc - 1) - i] << (i * 8));
			}

			return result;
		}

		public static ushort DecodeUInt16BW(IList<byte> source, int source_Offset)
		{
			ushort result = 0;

			for (int i = 0, bc = 2; i < bc; i++)
			{
				result |= (ushort)(source[source_Offset + (bc - 1) - i] << (i * 8));
			}

			return result;
		}

		public static ushort DecodeUInt16(byte[] source, int source_Offset)
		{
			ushort result = 0;

			for (int i = 0, bc = 2; i < bc; i++)
			{
				// Little-endian: the first byte is the low byte, so 34 12 gives 0x1234.
				result |= (UInt16)(source[source_Offset + i] << (i * 8));
			}

			return result;
		}

		public static Int16 DecodeInt16(byte[] source, int source_Offset)
		{
			Int16 result = 0;

			for (int i = 0, bc = 2; i < bc; i++)
			{
				// Casting the shifted high byte to Int16 keeps the sign in the default unchecked
				// context, so FE FF gives 0xFFFE, which is -2.
				result |= (Int16)(source[source_Offset + i] << (i * 8));
			}

			return result;
		}


		/// <summary>
		/// Schreibt den Single in die folgenden 4 Bytes des angegebenen Byte-Ziels
		/// in der Byte-Order von <see cref="BitConverter"/>.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="source"></param>
		/// <param name="offset"></param>
		public static void EncodeSingle(float value, byte[] source, int offset)
		{
			byte[] val = BitConverter.GetBytes(value);

			for (int i = 0; i < 4; i++)
			{
				source[offset + i] = val[i];
			}
		}

		/// <summary>
		/// Ermittelt den Single aus den folgenden 4 Bytes der angegebenen Byte-Quelle.
		/// in LittleEdian-Order.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static float DecodeSingle(byte[] source, int offset)
		{
			byte[] temp = new byte[4];
			temp[0] = source[offset];
			temp[1] = source[offset + 1];
			temp[2] = source[offset + 2];
			temp[3] = source[offset + 3];

			return BitConverter.ToSingle(temp, 0);
		}
		/// <summary>
		/// Ermittelt den Single aus den folgenden 4 Bytes der angegebenen Byte-Quelle.
		/// in Big Endien - Order.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static float DecodeSingleBW(byte[] source, int offset)
		{
			// Reverses the four bytes before BitConverter, so the source is read big-endian on a
			// little-endian host; 3F 80 00 00 gives 1.0f. DecodeRWSingle and
			// DecodeHyDatLogSingleNormal do the same.
			byte[] temp = new byte[4];
			temp[0] = source[offset + 3];
			temp[1] = source[offset + 2];
			temp[2] = source[offset + 1];
			temp[3] = source[offset];

			return BitConverter.ToSingle(temp, 0);
		}

		public static void EncodeSingleRW(float value, byte[] source, int offset)
		{
			byte[] val = BitConverter.GetBytes(value);

			for (int i = 0; i < 4; i++)
			{
				// Writes the BitConverter bytes reversed, big-endian on a little-endian host,
				// matching what DecodeRWSingle reads.
				source[offset + i] = val[(3 - i)];
			}
		}

		public static float DecodeRWSingle(byte[] source, int offset)
		{
			byte[] bytes = new byte[4];
			bytes[0] = source[(offset + 3)];
			bytes[1] = source[(offset + 2)];
			bytes[2] = source[(offset + 1)];
			bytes[3] = source[offset];
			return BitConverter.ToSingle(bytes, 0);
		}

		public static float DecodeHyDatLogSingle(byte[] source, int offset)
		{
			// Swaps the bytes within each 16-bit half and keeps the halves in place, so on a
			// little-endian host the source holds the low word first, each word high byte first:
			// 00 00 3F 80 gives 1.0f.
			byte[] bytes = new byte[4];
			bytes[0] = source[(offset + 1)];
			bytes[1] = source[(offset)];
			bytes[2] = source[(offset + 3)];
			bytes[3] = source[offset + 2];
			return BitConverter.ToSingle(bytes, 0);
		}

		public static float DecodeHyDatLogSingleNormal(byte[] source, int offset)
		{
			byte[] bytes = new byte[4];
			bytes[0] = source[(offset + 3)];
			bytes[1] = source[(offset + 2)];
			bytes[2] = source[(offset + 1)];
			bytes[3] = source[offset];
			return BitConverter.ToSingle(bytes, 0);
		}

		public static TELTAVIODateTime DecodeTELTAVIODateTime(byte[] source, int offset)
		{
			TELTAVIODateTime result = new TELTAVIODateTime();

			result.Assign(source, offset);

			return result;
		}

		public static float EncodeRawTemperature(byte[] source, int offset,
			byte sensorType, float valueBegin, float valueEnd,
			short adcBegin, short adcEnd)
		{
			float result = float.NaN;

			// The raw reading is a big-endian 16-bit value from two bytes, always 0 to 65535 since
			// each byte is promoted to int before shifting.
			float valueSensor = (((source[offset] << 8) | source[(offset + 1)]));

			// Sensor types 1 and 2 map adcBegin..adcEnd linearly onto valueBegin..valueEnd; any
			// other type leaves NaN. Example: raw 2048, ADC 0..4096, values -20..80 gives 2048 *
			// 100 / 4096 - 20 = 30. Equal adcBegin and adcEnd divide by zero in float, giving
			// infinity or NaN rather than an exception.
			switch (sensorType)
			{
				case 1:
					result = (((valueSensor - (adcBegin)) * (valueEnd - (valueBegin)))
								/ ((float)adcEnd - (float)adcBegin)) + (valueBegin);
					break;

				case 2:
					result = (((valueSensor - (adcBegin)) * (valueEnd - (valueBegin)))
								/ ((float)adcEnd - (float)adcBegin)) + (valueBegin);
					break;
			}

			return result;
		}

		public static float EncodeRawPressure(byte[] source, int offset,
			byte sensorType,
			float pressureValueOffset,
			float valueBegin, float valueEnd,
			short adcBegin, short adcEnd, 
			bool enabledPCV, PreasureCalibrationItem[] pcv_Items, float absolutSensorOffset)
		{
			float result = float.NaN;

			float valueSensor = (((source[offset] << 8) | source[(offset + 1)]));

			// Types 1 and 4 map adcBegin..adcEnd linearly; types 2 and 3 map raw 16384..49152 onto
			// valueBegin..valueEnd, e.g. raw 32768 with 0..10 gives 5. Types 3 and 5 also add
			// absolutSensorOffset, type 5 then divides by 1000, and any other type stays NaN.
			switch (sensorType)
			{
				case 1:
					result = ((valueSensor - (adcBegin)) * (valueEnd - (valueBegin))) / ((float)adcEnd - (float)adcBegin) + (valueBegin);

					result += pressureValueOffset;
					break;

				case 2:
					result = (((valueSensor - 16384) * (valueEnd - (valueBegin))) / 32768) + (valueBegin);

					result += pressureValueOffset;
					break;

				case 3:
					result = (((valueSensor - 16384) * (valueEnd - (valueBegin))) / 32768) + (valueBegin);
					result = (result) + pressureValueOffset + (absolutSensorOffset);
					break;

				case 4:
					result = (((valueSensor - adcBegin) * (valueEnd - (valueBegin))) / ((float)adcEnd - adcBegin)) + (valueBegin);
					result += pressureValueOffset;
					break;

				case 5:
					result = (((valueSensor - adcBegin) * (valueEnd - (valueBegin))) / ((float)adcEnd - adcBegin)) + (valueBegin);
					result = (result) + pressureValueOffset + (absolutSensorOffset);
					result /= 1000.0f;
					break;
			}

			// Korrekturkennlinie
			if (enabledPCV && (pcv_Items != null))
			{
				// Only the first item whose inclusive range holds the result applies, so array
				// order decides between overlapping ranges; ranges are compared with the value
				// after offsets and after type 5's division. NaN matches no range. Example: 5 in
				// range 4..6 with factor 1.02 gives 5.1.
				for (int x = 0; x < pcv_Items.Length; x++)
				{

					if (result >= pcv_Items[x].PreasureRangeBegin && result <= pcv_Items[x].PreasureRangeEnd)
					{
						result *= pcv_Items[x].CorrectionValue;
						break;
					}
				}
			}

			return result;
		}

	}
}
