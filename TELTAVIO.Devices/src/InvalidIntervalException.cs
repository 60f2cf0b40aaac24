namespace TELTAVIO.Devices
{
    using System;
    using TELTAVIO.Devices;

   /// <summary> Exception, die aussagt, das das Interval zu klein ist. </summary>
    public class InvalidIntervalException : DataLoggerException
    {

        /// <summary> Default Constructor.</summary>
        public InvalidIntervalException()
            : base("Der ausgewählte Meßinterval ist zu klein.")
        {
        }

        /// <summary> Constructor, initialisiert die innere Exception. </summary>
        /// <param name="ex"> Die innere Exception.</param>
        public InvalidIntervalException(Exception ex)
             : base(ex, "Der ausgewählte Meßinterval ist zu klein.")
        {
        }

    }
}
