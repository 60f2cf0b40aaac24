using System;

namespace TELTAVIO.Data.NMEA
{
    /// <summary>
    /// Dieser Ausnahmetyp wird verwendet um einen allgemeinen NMEA Fehler zu signalisieren
    /// </summary>
    public class NMEAException : Exception
    {
        /// <summary>
        /// Erstellt ein neues Objekt dieses Types.
        /// </summary>
        /// <param name="message">Gibt eine Ausnahmemeldung an</param>
        public NMEAException(string message) : base(message) { }

        /// <summary>
        /// Erstellt ein neues Objekt dieses Types.
        /// </summary>
        /// <param name="message">Gibt eine Ausnahmemeldung an</param>
        /// <param name="innerException">Gibt eine innere Ausnahmeklasse an</param>
        public NMEAException(string message, Exception innerException) : base(message, innerException) { }
    }
}
