/*
 * Returns the names of the serial ports currently present on this machine.
 */
using System.IO.Ports;

namespace TELTAVIO.Devices
{
	public static class ComInfo
	{
		public static string[] GetPortNames()
		{
			return SerialPort.GetPortNames();
		}
	}
}
