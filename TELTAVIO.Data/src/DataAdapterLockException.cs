using System;

namespace TELTAVIO.Data
{
	/// <summary>
	/// Ausenahmebehandlung für Blockierungen.
	/// </summary>
	public class DataAdapterLockException : Exception
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public DataAdapterLockException(string message) : base(message)
		{
		}

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public DataAdapterLockException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
