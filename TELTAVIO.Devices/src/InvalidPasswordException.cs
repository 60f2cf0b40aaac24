/*
 * Reports a rejected password using a fixed German message text.
 */
using System;

namespace TELTAVIO.Devices
{
	public class InvalidPasswordException : DataLoggerException
	{
		public InvalidPasswordException()
			:base("Falsches Passwort.")
        {
        }


		/// <summary>
		/// The wrapped cause is passed to the base before the message.
		/// </summary>
		public InvalidPasswordException(Exception ex)
			: base(ex, "Falsches Passwort.")
        {
        }
	}
}
