/*
 * Command exception for a checksum mismatch that always reports error kind InvalidChecksum and
 * also keeps the received and expected checksums. The first two constructors wrap a single command
 * into Commands; the third makes an existing instance the inner exception and reuses its message,
 * operation code, commands and checksums.
 */
using System;

namespace TELTAVIO.Devices
{
	public class InvalidCheckSumException : DataLoggerCmdException
	{
		#region Member
		private ushort local;
		private ushort target;
		#endregion

		/// <summary>
		/// In the message the target value fills the expected slot and the actual value the
		/// received slot, each as four uppercase hex digits, e.g. actual 0x1A2B with target 0xFFFF
		/// reads expected FFFF, received 1A2B.
		/// </summary>
		public InvalidCheckSumException(ushort actualCRC, ushort targetCRC, OperationCodeID operationCode, DataLoggerCommand cmd)
			: base(string.Format("Ungültige Prüfsumme empfangen.\r\nErwarteter Wert {1:X4}, empfangener Wert {0:X4}.", actualCRC, targetCRC), CommandErrorKind.InvalidChecksum, operationCode, new DataLoggerCommand[] { cmd })
		{
			this.ActualCRC = actualCRC;
			this.TargetCRC = targetCRC;
		}

		public InvalidCheckSumException(Exception ex, ushort actualCRC, ushort targetCRC, OperationCodeID operationCode, DataLoggerCommand cmd)
			: base(ex, string.Format("Ungültige Prüfsumme empfangen.\r\nErwarteter Wert {1:X4}, empfangener Wert {0:X4}.", actualCRC, targetCRC), CommandErrorKind.InvalidChecksum, operationCode, new DataLoggerCommand[] { cmd })
		{
			this.ActualCRC = actualCRC;
			this.TargetCRC = targetCRC;
		}

		public InvalidCheckSumException(InvalidCheckSumException ex)
			: base(ex, ex.Message, ex.ErrorKind, ex.OperationCode, ex.Commands)
		{
			this.ActualCRC = ex.ActualCRC;
			this.TargetCRC = ex.TargetCRC;
		}

		#region public Properties
		public ushort ActualCRC
		{
			get { return local; }
			private set { local = value; }
		}

		public ushort TargetCRC
		{
			get { return target; }
			private set { target = value; }
		}
		#endregion
	}
}
