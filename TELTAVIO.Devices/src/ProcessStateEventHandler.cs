using System;

namespace TELTAVIO.Devices
{
    /// <summary>
    /// 处理状态的事件委托
    /// </summary>
    public delegate void ProcessStateEventHandler(Object sender, ProcessStateEventArgs e);
}
