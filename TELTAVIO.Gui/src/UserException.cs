using System;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Exception for a wrong input or a missing selection of the user; its message is shown to the
    /// user as an input error, not as a system error.
    /// </summary>
    public class UserException : Exception
    {
        public UserException(String message)
            : base(message)
        {
        }

        public UserException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
