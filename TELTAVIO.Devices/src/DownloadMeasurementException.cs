using System;
using System.Linq;
using System.Text;

namespace TELTAVIO.Devices
{
	/// <summary>
	/// Ausnahme beim Herunterladen von Messungen
	/// </summary>
	public class DownloadMeasurementException : DataLoggerException
	{
		/// <summary>
		/// Initialisiert eine Instanz von <see cref="T:DownloadMeasurementException" />..
		/// </summary>
		/// <param name="loggerType">Typ des DataLoggers</param>
		/// <param name="loggerVersion">Firmware-Version des DataLoggers.</param>
		/// <param name="stepDecription">Beschreibung des Schritts im Verfahren zum Herunterladen.</param>
		public DownloadMeasurementException( string loggerType, Version loggerVersion, string stepDecription )
			: base( CreateMessageText( loggerType, loggerVersion, stepDecription, null ) )
		{
			// Properties are set after the base constructor has already built the message, so
			// changing them later would not alter the message text.
			this.LoggerType = loggerType;
			this.LoggerVersion = loggerVersion;
			this.StepDecription = stepDecription;
		}

		/// <summary>
		/// Initialisiert eine Instanz von <see cref="T:DownloadMeasurementException" />.
		/// </summary>
		/// <param name="innerException">Die Exception die in diese Exception eingebunden werden soll.</param>
		/// <param name="loggerType">Typ des DataLoggers.</param>
		/// <param name="loggerVersion">Firmware-Version des DataLoggers.</param>
		/// <param name="stepDecription">Beschreibung des Schritts im Verfahren zum Herunterladen.</param>
		public DownloadMeasurementException( Exception innerException, string loggerType, Version loggerVersion, string stepDecription )
			: base( innerException, CreateMessageText( loggerType, loggerVersion, stepDecription, innerException ) )
		{
			// Same assignments as the other constructor; keep the two in step when adding fields.
			this.LoggerType = loggerType;
			this.LoggerVersion = loggerVersion;
			this.StepDecription = stepDecription;
		}

		/// <summary>
		/// Ruft den Typ des DataLoggers ab oder legt diesen fest.
		/// </summary>		
		public string LoggerType { get; private set; }

		/// <summary>
		/// Ruft die Firmware-Version des DataLoggers ab oder legt diese fest.
		/// </summary>
		public Version LoggerVersion { get; private set; }

		/// <summary>
		/// Ruft die Beschreibung des Schritts im Verfahren zum Herunterladen ab.
		/// </summary>
		public string StepDecription { get; private set; }

		/// <summary>
		/// Erzeugt den Fehlertext von diesem Exception.
		/// </summary>
		/// <param name="loggerType">Typ des DataLoggers</param>
		/// <param name="loggerVersion">Firmware-Version des DataLoggers.</param>
		/// <param name="stepDecription">Beschreibung des Schritts im Verfahren zum Herunterladen.</param>
		/// <param name="innerException">Inner Exception.</param>
		/// <returns></returns>
		public static string CreateMessageText( string loggerType, Version loggerVersion, string stepDecription, Exception innerException )
		{
			// Both constructors call this before the instance exists, so it must stay static and
			// use only its parameters.
			var b = new StringBuilder();
			b.Append( "Es ist ein Fehler beim herunterladen der Messungen aufgetreten.\r\n" );
			// A null loggerVersion or step formats as an empty field rather than throwing.
			b.AppendFormat( "LoggerType={0}, loggerVersion={1}, Schritt={2}\r\n", loggerType, loggerVersion, stepDecription );
			if( innerException != null )
			{
				// Only the inner message is appended, not its stack trace or its own inner
				// exceptions; the full chain stays reachable through InnerException.
				b.AppendFormat( "Exception={0}\r\n", innerException.Message );
			}
			return b.ToString();
		}
	}
}
