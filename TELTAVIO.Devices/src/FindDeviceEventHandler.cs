using System;

namespace TELTAVIO.Devices
{
    /// <summary>
    /// FindDevice 事件
    /// </summary>
    public delegate void FindDeviceEventHandler(Object sender, FindDeviceEventArgs e);
}
