using System;

namespace TELTAVIO.Devices
{
	/// <summary>
	/// Serializable so the details can be persisted; the version is kept as a string for this
	/// reason rather than as a Version.
	/// </summary>
	[Serializable]
	public class DataLoggerInfo
	{
		#region fields / properties

		/// <summary>
		/// Kommptyp des DataLoggers.
		/// </summary>
		private string deviceType;

		/// <summary>
		/// COM-Port an dem der DataLogger angeschlossen ist.
		/// </summary>
		private string portName;

		/// <summary>
		/// Name des DataLoggers.
		/// </summary>
		private string name;

		/// <summary>
		/// eindeutige Seriennnummer des DataLoggers.
		/// </summary>
		private string serialNumber;

		/// <summary>
		/// Versionsnummer der Firmware.
		/// </summary>
		private string firmwareVersion;

		#endregion

		/// <summary>
		/// Initialisiert eine Instanz von der <see cref="DataLoggerInfo" />-Klasse.
		/// </summary>
		public DataLoggerInfo()
		{
            // The parameterless constructor gives empty strings instead of nulls, so consumers can
            // read fields without null checks.
            DeviceType = string.Empty;
            PortName = string.Empty;
            Name = string.Empty;
            SerialNumber = string.Empty;
            // Default version text must stay parseable by Version if callers convert it back.
            FirmwareVersion = "1.0.0.0";
		} 

		/// <summary>
		/// Initialisiert eine Instanz von der <see cref="DataLoggerInfo" />-Klasse.
		/// </summary>
		/// <param name="deviceType">Typ des DataLoggers.</param>
		/// <param name="portName">COM-Port an dem der DataLogger angeschlossen ist.</param>
		/// <param name="name">Name des DataLoggers.</param>
		/// <param name="serialNumber">Seriennnummer des DataLoggers.</param>
		/// <param name="firmwareVersion">Versionsnummer der Firmware.</param>
		public DataLoggerInfo( string deviceType, string portName, string name, string serialNumber, Version firmwareVersion )
		{
			DeviceType = deviceType;
			PortName = portName;
			Name = name;
			SerialNumber = serialNumber;
			// Throws NullReferenceException if firmwareVersion is null; ToString gives only the
			// components that were set, e.g. "2.1".
			FirmwareVersion = firmwareVersion.ToString();
		}

		/// <summary>
		/// Initialisiert eine Instanz von der <see cref="DataLoggerInfo" />-Klasse.
		/// </summary>
		/// <param name="fda">Informationen über den DataLogger.</param>
		public DataLoggerInfo( FindDeviceEventArgs fda )
		{
			// The fda argument is not checked; a null one, or a null FirmwareVersion on it, throws
			// here.
			DeviceType = fda.DeviceType;
			PortName = fda.PortName;
			Name = fda.Name;
			SerialNumber = fda.SerialNumber;
			FirmwareVersion = fda.FirmwareVersion.ToString();
		}

		/// <summary>
		/// Setters are public, unlike the exception types, because serialization and callers may
		/// change the values after construction.
		/// </summary>
		public string DeviceType
		{
			get{ return deviceType;}
			set{ deviceType = value;}
		}

		public string PortName
		{
			get{ return portName;}
			set{ portName = value;}
		}

		public string Name
		{
			get{ return name;}
			set{ name = value;}
		}

		public string SerialNumber
		{
			get{ return serialNumber;}
			set{ serialNumber = value;}
		}

		public string FirmwareVersion
		{
			get{ return firmwareVersion;}
			set{ firmwareVersion = value;}
		}
	}
}
