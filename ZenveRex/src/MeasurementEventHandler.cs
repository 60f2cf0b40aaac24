using System;

namespace ZenveRex
{
    /// <summary>
    /// Delegate zum Abarbeiten neuer Erkentnisse des OCs
    /// </summary>
    public delegate void MeasurementEventHandler(object sender, MeasurementEventArgs e);
}
