/*
 * Six-byte timestamp of day, month, two-digit year, hours, minutes and seconds, held in that order
 * in both the fields and the byte form. Date arithmetic converts to DateTime with year 2000 plus
 * Year, works there and converts back, so the fields must form a valid date and any fraction of a
 * second is dropped.
 */
using System;

namespace TELTAVIO.Devices
{
	public struct TELTAVIODateTime
	{
		public byte Day;
		public byte Month;
		public byte Year;
		public byte Hours;
		public byte Minutes;
		public byte Seconds;

		public TELTAVIODateTime(byte day, byte month, byte year, byte hours, byte minutes, byte seconds)
		{
			this.Day = day;
			this.Month = month;
			this.Year = year;
			this.Hours = hours;
			this.Minutes = minutes;
			this.Seconds = seconds;
		}

		/// <summary>
		/// Returns a new value and leaves this one unchanged; whole-second truncation means
		/// 10:00:00 plus 1500 ms gives 10:00:01, and adding 500 ms repeatedly never advances the
		/// time.
		/// </summary>
		public TELTAVIODateTime AddMillisecond(uint millisec)
		{
			return AddMillisecond(this, millisec);
		}

		public byte[] ToArray()
		{
			byte[] result = new byte[6];

			CopyToArray(result, 0);

			return result;
		}

		public void CopyToArray(byte[] d, int offset)
		{
			d[offset] = Day;
			d[offset + 1] = Month;
			d[offset + 2] = Year;
			d[offset + 3] = Hours;
			d[offset + 4] = Minutes;
			d[offset + 5] = Seconds;
		}

		/// <summary>
		/// Changes this struct in place, so calling it on a copy such as a property result leaves
		/// the original untouched; only the remaining length is checked, and a negative offset
		/// still throws on indexing.
		/// </summary>
		public void Assign(byte[] data, int offset)
		{
			if (data.Length - offset < 6)
				throw new ArgumentOutOfRangeException("data", data, "Das übergebene Array muß mindestens 6 Bytes beinhalten.");

			Day = data[offset];
			Month = data[offset + 1];
			Year = data[offset + 2];
			Hours = data[offset + 3];
			Minutes = data[offset + 4];
			Seconds = data[offset + 5];
		}

		public override string ToString()
		{
			return string.Format("{0:D2}.{1:D2}.{2:D2} {3:D2}:{4:D2}:{5:D2}",
				Day, Month, Year,
				Hours, Minutes, Seconds);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is TELTAVIODateTime)
			{
				TELTAVIODateTime a = (TELTAVIODateTime)obj;
				return Day == a.Day && Month == a.Month && Year == a.Year && Hours == a.Hours && Minutes == a.Minutes && Seconds == a.Seconds;
			}
			return false;
		}


		/// <summary>
		/// Erzeugt eine neue <see cref="TELTAVIODateTime"/> die bereits erweitert ist.
		/// </summary>
		/// <param name="sourceDateTime"></param>
		/// <param name="millisec"></param>
		/// <returns></returns>
		public static TELTAVIODateTime AddMillisecond(TELTAVIODateTime sourceDateTime, uint millisec)
		{
			DateTime result = ConvertToDateTime(sourceDateTime);

			result = result.AddMilliseconds(millisec);


			return ConvertToTELTAVIODateTime(result);
		}

		/// <summary>
		/// Differenz in Millisekunden berechnen.
		/// </summary>
		/// <param name="t1"></param>
		/// <param name="t2"></param>
		/// <returns></returns>
		public static long DiffMillisonds(TELTAVIODateTime t1, TELTAVIODateTime t2)
		{
			// Computes t1 minus t2, positive when t1 is later; 10:00:05 minus 10:00:00 gives 5000.
			return Convert.ToInt64((ConvertToDateTime(t1) - ConvertToDateTime(t2)).TotalMilliseconds);
		}


		public static DateTime ConvertToDateTime(TELTAVIODateTime source)
		{
			// The DateTime constructor throws ArgumentOutOfRangeException for fields that form no
			// real date, such as Month 0 or Day 31 in April.
			DateTime result = new DateTime(source.Year + 2000, source.Month, source.Day, source.Hours, source.Minutes, source.Seconds);

			return result;
		}

		public static TELTAVIODateTime ConvertToTELTAVIODateTime(DateTime source)
		{
			// Year 2024 is stored as 24, and milliseconds are lost.
			TELTAVIODateTime result = new TELTAVIODateTime(
				(byte)source.Day, (byte)source.Month, (byte)(source.Year - 2000),
				(byte)source.Hour, (byte)source.Minute, (byte)source.Second);

			return result;
		}
	}
}
