/*
 * Exception for a failed data-logger command that adds the kind of failure, the operation code
 * involved and the commands concerned to the message and optional inner exception handled by
 * DataLoggerException. All three are set once by the constructors and exposed read-only.
 */
using System;

namespace TELTAVIO.Devices
{
	public class DataLoggerCmdException : DataLoggerException
	{
		#region Member
		private CommandErrorKind err;
		private OperationCodeID oper;
		private DataLoggerCommand[] cmds;
		#endregion


		/// <summary>
		/// Commands is a params array, so callers may pass zero, one or several commands; passing
		/// none stores an empty array, while an explicit null stores null.
		/// </summary>
		public DataLoggerCmdException(string message, CommandErrorKind errorKind, OperationCodeID operationCode, params DataLoggerCommand[] commands)
			: base(message)
		{
			this.ErrorKind = errorKind;
			this.OperationCode = operationCode;
			this.Commands = commands;
		}

		public DataLoggerCmdException(Exception innerException, string message, CommandErrorKind errorKind, OperationCodeID operationCode, params DataLoggerCommand[] commands)
			: base(innerException, message)
		{
			this.ErrorKind = errorKind;
			this.OperationCode = operationCode;
			this.Commands = commands;
		}

		public enum CommandErrorKind
		{
			Unknown = 0,
			NoAnswerReceived = 1,
			NackReceived = 2,
			InvalidChecksum = 3,
			InvalidData = 4,
			CommandError = 5,
			CommandNotAllowed = 6,
			InvalidResponse = 7,
			ErrorPackage = 8,
			ChecksumError = 9,
			NotSupported = 10,
		}


		#region public Properties
		public CommandErrorKind ErrorKind
		{
			get { return err; }
			private set { err = value; }
		}

		public OperationCodeID OperationCode
		{
			get { return oper; }
			private set { oper = value; }
		}

		public DataLoggerCommand[] Commands
		{
			get { return cmds; }
			private set { cmds = value; }
		}
		#endregion

	}
}
