using System;

namespace TELTAVIO.Devices
{
	/// <summary>
	/// Carries the records read before a download stopped, so a caller can keep partial data
	/// instead of discarding it.
	/// </summary>
	public class IncompleateDownloadException : DownloadMeasurementException
	{
		private DataLoggerMeasurement[] incompleteMeasurements;

		/// <summary>
		/// Index des Datensatzes, der gelesen wurde, als der Fehler auftrat.
		/// </summary>
		private uint actualRecordIndex;

		private uint actualCount;

		private uint targetCount;

		/// <summary>
		/// Initialisiert eine Instanz von <see cref="T:IncompleateDownloadException" />.
		/// </summary>
		/// <param name="loggerType">Typ des DataLoggers</param>
		/// <param name="loggerVersion">Firmware-Version des DataLoggers.</param>
		/// <param name="stepDecription">Beschreibung des Schritts im Verfahren zum Herunterladen.</param>
		/// <param name="recordIndex">Index des Datensatzes ?.</param>
		/// <param name="actualCount">Anzahl der aktuell gelesenen Datensätze.</param>
		/// <param name="targetCount">Anzahl der insgesamt zu lesenen Datensätze.</param>
		/// <param name="incompleteMeasurements">Nicht vollständige Messungen.</param>
		public IncompleateDownloadException( string loggerType, Version loggerVersion, string stepDecription, uint recordIndex, uint actualCount, uint targetCount, DataLoggerMeasurement[] incompleteMeasurements )
			: base( loggerType, loggerVersion, stepDecription )
		{
			// The array is stored by reference, not copied; it may be null if the caller passes
			// none.
			IncompleteMeasurements = incompleteMeasurements;
			// No relation between recordIndex, actualCount and targetCount is checked; for example
			// 37 of 120 read is accepted as given, and so would be a count above the target.
			RecordIndex = recordIndex;
			ActualCount = actualCount;
			TargetCount = targetCount;
		}

		/// <summary>
		/// Initialisiert eine Instanz von <see cref="T:IncompleateDownloadException" />.
		/// </summary>
		/// <param name="innerException">Die Exception die in diese Exception eingebunden werden soll.</param>
		/// <param name="loggerType">Typ des DataLoggers.</param>
		/// <param name="loggerVersion">Firmware-Version des DataLoggers.</param>
		/// <param name="stepDecription">Beschreibung des Schritts im Verfahren zum Herunterladen.</param>
		/// <param name="recordIndex">Index des Datensatzes ?.</param>
		/// <param name="actualCount">Anzahl der aktuell gelesenen Datensätze.</param>
		/// <param name="targetCount">Anzahl der insgesamt zu lesenen Datensätze.</param>
		/// <param name="incompleteMeasurements">Nicht vollständige Messungen.</param>
		public IncompleateDownloadException( Exception innerException, string loggerType, Version loggerVersion, string stepDecription, uint recordIndex, uint actualCount, uint targetCount, DataLoggerMeasurement[] incompleteMeasurements )
			: base( innerException, loggerType, loggerVersion, stepDecription )
		{
			IncompleteMeasurements = incompleteMeasurements;
			RecordIndex = recordIndex;
			ActualCount = actualCount;
			TargetCount = targetCount;
		}

		/// <summary>
		/// Ruft die Nicht vollständige Messungen ab.
		/// </summary>
		public DataLoggerMeasurement[] IncompleteMeasurements
		{
			get { return incompleteMeasurements; }
			private set { incompleteMeasurements = value; }
		}

		/// <summary>
		/// Exposes the actualRecordIndex field under a different name; both refer to the record
		/// being read when the error occurred.
		/// </summary>
		public uint RecordIndex
		{
			get
			{
				return actualRecordIndex;
			}
			private set
			{
				actualRecordIndex = value;
			}
		}

		/// <summary>
		/// Ruft die Anzahl der aktuell gelesenen Datensätze abz.
		/// </summary>
		public uint ActualCount
		{
			get{ return actualCount;}
			private set{ actualCount = value;}
		}

		/// <summary>
		/// Ruft die Anzahl der insgesamt zu lesenen Datensätze ab.
		/// </summary>
		public uint TargetCount
		{
			get{ return targetCount; }
			private set{ targetCount = value;}
		}
	}
}
