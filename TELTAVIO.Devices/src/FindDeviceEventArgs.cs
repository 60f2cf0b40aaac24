/*
 * Event data for one found device: its type, the port it was found on, a display name, serial
 * number and firmware version. All five values are fixed at construction through private setters,
 * and none is checked, so any may be null.
 */
using System;

namespace TELTAVIO.Devices
{
	public class FindDeviceEventArgs : EventArgs
	{
		private string deviceName;
		private string port;
		private string deviceDisplayName;
		private string serial;
		private Version version;

		public FindDeviceEventArgs(string deviceType, string portName, string name, string serialNumber, Version firmwareVersion)
		{
			DeviceType = deviceType;
			PortName = portName;
			Name = name;
			SerialNumber = serialNumber;
			FirmwareVersion = firmwareVersion;
		}

		/// <summary>
		/// The device type is stored in the field deviceName, while Name reads deviceDisplayName.
		/// </summary>
		public string DeviceType
		{
			get { return deviceName; }
			private set { deviceName = value; }
		}

		public string PortName
		{
			get { return port; }
			private set { port = value; }
		}

		public string Name
		{
			get { return deviceDisplayName; }
			private set { deviceDisplayName = value; }
		}

		public string SerialNumber 
		{
			get { return serial; }
			private set { serial = value; }
		}

		public Version FirmwareVersion 
		{
			get { return version; }
			private set { version = value;  }
		}
	}
}
