using System;

namespace TELTAVIO.Devices
{
	/// <summary>
	/// Globales Zeitmeßmodul, das die Zeit bis zu einem Ausnahmefall ausliesst.
	/// </summary>
	public class StopWatch: Exception
	{
		/// <summary>
		/// The start time is wall-clock time, so changes to the system clock shift the measured
		/// duration.
		/// </summary>
		private DateTime startTime;

		public StopWatch()
		{
			Reset();
		}
		/// <summary>
		/// The given start time is used as it is; Reset is not called.
		/// </summary>
		public StopWatch(DateTime startTime)
		{
			this.startTime = startTime;
		}
	
		/// <summary>
		/// Liefert die seit dem start von gemessene Zeit in ms.
		/// </summary>
		public double RunTimeMillisecond
		{
			get
			{
				// The result can be negative if startTime lies in the future.
				return (DateTime.Now - startTime).TotalMilliseconds;
			}
		}
		/// <summary>
		/// Liefert die seit dem start von gemessene Zeit in ms.
		/// </summary>
		public Int64 RunTimeMillisecondLong
		{
			get
			{
				// Convert.ToInt64 rounds to the nearest whole number rather than truncating;
				// halves go to the even value.
				return Convert.ToInt64(RunTimeMillisecond);
			}
		}

		public void Reset()
		{
			startTime = DateTime.Now;
		}


	}
}
