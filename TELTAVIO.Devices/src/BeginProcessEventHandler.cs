using System;

namespace TELTAVIO.Devices
{
    /// <summary>
    /// BeginProcess 事件委托
    /// </summary>
    public delegate void BeginProcessEventHandler(Object sender, BeginProcessEventArgs e);
}
