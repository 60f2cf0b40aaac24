/*
 * Exception type carrying only a message and an optional inner exception, with no members of its
 * own.
 */
using System;

namespace TELTAVIO.Gui
{
    public class SoftwareException : Exception
    {
        public SoftwareException(String message)
            : base(message)
        {
        }

        public SoftwareException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
