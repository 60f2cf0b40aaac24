/*
 * Event data carrying one DataLoggerMeasurement, fixed at construction; the private setter lets
 * handlers read it but not replace it.
 */
using System;
using TELTAVIO.Devices;

namespace ZenveRex
{
    public class MeasurementEventArgs: EventArgs
    {
        private DataLoggerMeasurement m_measure = null;

        public MeasurementEventArgs(DataLoggerMeasurement measure)
        {
            // No null check, so a null measurement is passed through to handlers.
            this.Measure = measure;
        }

        public DataLoggerMeasurement Measure
        {
            get { return m_measure; }
            private set { m_measure = value; }
        }
    }
}
