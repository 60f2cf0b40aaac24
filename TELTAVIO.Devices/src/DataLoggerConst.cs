namespace TELTAVIO.Devices
{
    /// <summary>
    /// 记录仪枚举
    /// <see cref="HyDatlog"/>
    /// </summary>
    public static class DataLoggerConst
    {
        #region Online Record Status

        /// <summary>
        /// Online Record Status
        /// </summary>
        public static class OnlineRecordStatus
        {
            /// <summary>
            /// 0 记录仪没有测量或记录 
            /// </summary>
            public const byte None = 0x00;
            /// <summary>
            /// 1 测量正在进行中 
            ///[备注：测量测量过程中包括驱动器产生脉冲信号。]
            /// </summary>
            public const byte MeasureRunning = 0x01;
            /// <summary>
            /// 2 测量成功完成 
            ///[备注：测量成功完成之后，记录仪会进入 OPERATION_READY 状态。 
            ///记录仪会使用新的测量信号来测量，这个状态信号会自动变为 OPERATION_STATUS_NO_MEAS。 
            ///你可以看到 记录仪正在忙，所以当记录仪完成测量并进入OPERATION_READY。] 
            /// </summary>
            public const byte MeasureComplete = 0x02;
        }

        #endregion
    }
}
