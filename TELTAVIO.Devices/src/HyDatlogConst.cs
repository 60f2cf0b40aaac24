/*
 * Collects the constants used with the HyDatlog device: minimum firmware versions named per
 * feature, descriptors pairing an operation kind with two code bytes and a data type, package type
 * markers, measure-channel bit flags and record stop reasons. GetOperationCodeIDs gathers every
 * OperationCode descriptor into one array, and GetOPCID scans that array to turn a pair of code
 * bytes back into its descriptor. The array and the declared fields must stay in step, because
 * GetOPCID can never find a descriptor that is absent from the array, even though the field
 * exists.
 */
using System;

namespace TELTAVIO.Devices
{
    /// <summary>
    /// A static-only container: nested classes group the constants by topic, and its two methods
    /// build the descriptor list and search it. Nothing here holds per-device state, so every
    /// caller sees the same values.
    /// </summary>
    public static class HyDatlogConst
    {
        #region  Support Version
        public static class SupportVersion
        {
            /// <summary>
            /// GPS Min Version
            /// </summary>
            public static Version GPS = new Version(1, 3, 7, 0);

            /// <summary>
            ///Support Turbidity And Conductivity
            /// </summary>
            public static Version TurbidityAndConductivity = new Version(2, 0, 0, 0);

            /// <summary>
            /// Support Record Stop Info
            /// </summary>
            public static Version SupportRecordStopInfo = new Version(2, 0, 1, 0);

            /// <summary>
            /// Support Measure Channels
            /// </summary>
            public static Version SupportMeasureChannels = new Version(2, 0, 1, 0);

            /// <summary>
            /// Support Download EEPROM Memory
            /// </summary>
            public static Version SupportDownloadEEPROMMemory = new Version(2, 0,3, 0);
        }
        #endregion

        #region Operation Code
        /// <summary>
        /// Each descriptor holds a kind (Read, Write or Command) and two code bytes. The first is a
        /// group byte: 0x14 for most entries, 0x11 for the serial number, 0x17 for measurement
        /// packages and memory download, and 0x28 for GPS. A function byte follows. In every
        /// Get/Set pair the Set function byte is one less than the Get one, e.g. GetDateTime 0x0E
        /// and SetDateTime 0x0D. Reads and writes also carry a data type and two numbers, the first
        /// never above the second, e.g. 6 and 6 with TELTAVIODateTime, 1 and 4 with uint. Commands
        /// carry only the kind and the codes.
        /// </summary>
        public static class OperationCode
        {
             #region Basic Parameter
      
            /// <summary>
            /// Read DateTime
            /// </summary>
            public readonly static OperationCodeID GetDateTime = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14/*20*/, 0x0E/*14*/, typeof(TELTAVIODateTime), 6,6);
            /// <summary>
            /// Write DateTime
            /// </summary>
            public readonly static OperationCodeID SetDateTime = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x0D, typeof(TELTAVIODateTime),6, 6);
            /// <summary>
            /// Read Description
            /// </summary>
            public readonly static OperationCodeID GetDescription = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x10, typeof(string), 0,255);
            /// <summary>
            /// Write Description
            /// </summary>
            public readonly static OperationCodeID SetDescription = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x0F, typeof(string), 0, 255);
            /// <summary>
            /// Read Company
            /// </summary>
            public readonly static OperationCodeID GetCompany = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x12, typeof(string), 0,255);
            /// <summary>
            /// Write Company
            /// </summary>
            public readonly static OperationCodeID SetCompany = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x11, typeof(string), 0, 255);
            /// <summary>
            /// Read Street
            /// </summary>
            public readonly static OperationCodeID GetStreet = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x14, typeof(string), 0, 255);
            /// <summary>
            /// Write Street
            /// </summary>
            public readonly static OperationCodeID SetStreet = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x13, typeof(string), 0, 255);
            /// <summary>
            /// Read ZipCode
            /// </summary>
            public readonly static OperationCodeID GetZipCode = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x16, typeof(string), 0, 255);
            /// <summary>
            /// Write ZipCode
            /// </summary>
            public readonly static OperationCodeID SetZipCode = new OperationCodeID(OperationCodeID.OperationKind.Write,0x14, 0x15, typeof(string), 0, 255);
            /// <summary>
            /// Read Location
            /// </summary>
            public readonly static OperationCodeID GetLocation = new OperationCodeID(OperationCodeID.OperationKind.Read,0x14, 0x18, typeof(string), 0, 255);
            /// <summary>
            /// Write Location
            /// </summary>
            public readonly static OperationCodeID SetLocation = new OperationCodeID(OperationCodeID.OperationKind.Write,0x14, 0x17, typeof(string), 0,255);
            /// <summary>
            /// Read Phone
            /// </summary>
            public readonly static OperationCodeID GetPhone = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x1A, typeof(string), 0,255);
            /// <summary>
            /// Write Phone
            /// </summary>
            public readonly static OperationCodeID SetPhone = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x19, typeof(string), 0,255);
            /// <summary>
            /// Read MeasureInputs
            /// </summary>
            public readonly static OperationCodeID GetMeasureInputs = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x20, typeof(byte), 1, 1);
            /// <summary>
            /// Write MeasureInputs
            /// </summary>
            public readonly static OperationCodeID SetMeasureInputs = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x1f, typeof(byte),1, 1);
            /// <summary>
            /// Read Lighting
            /// </summary>
            public readonly static OperationCodeID GetLighting = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x23, typeof(byte), 1, 1);
            /// <summary>
            /// Write Lighting
            /// </summary>
            public readonly static OperationCodeID SetLighting = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x22, typeof(byte), 1, 1);
            /// <summary>
            /// Read  DisplayBrightness
            /// </summary>
            public readonly static OperationCodeID GetDisplayBrightness = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x50, typeof(byte), 1, 1);
            /// <summary>
            /// Write Display Brightness
            /// </summary>
            public readonly static OperationCodeID SetDisplayBrightness = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x4F, typeof(byte), 1, 1);
            /// <summary>
            /// Read Display Contrast
            /// </summary>
            public readonly static OperationCodeID GetDisplayContrast = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x52, typeof(byte), 1, 1);
            /// <summary>
            /// Write Display Contrast
            /// </summary>
            public readonly static OperationCodeID SetDisplayContrast = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x51, typeof(byte), 1, 1);
            /// <summary>
            /// Read SerialNumber
            /// </summary>
            public readonly static OperationCodeID GetSerialNumber = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x11, 0x50,typeof(string), 1,7);

            /// <summary>
            /// Write SerialNumber
            /// </summary>
            public readonly static OperationCodeID SetSerialNumber = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x11, 0x4f, typeof(string), 1,7);
            /// <summary>
            /// Read MeasureInterval
            /// </summary>
            public readonly static OperationCodeID GetMeasureInterval = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x1D, typeof(uint), 1, 4);
            /// <summary>
            /// Write MeasureInterval
            /// </summary>
            public readonly static OperationCodeID SetMeasureInterval = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x1C, typeof(uint),1, 4);
            /// <summary>
            /// Read TCMName
            /// </summary>
            public readonly static OperationCodeID GetTCMName = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x25, typeof(string),0, 255);
            /// <summary>
            /// Write TCMName
            /// </summary>
            public readonly static OperationCodeID SetTCMName = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x24, typeof(string), 0, 255);
            /// <summary>
            /// Read TCMStartTime
            /// </summary>
            public readonly static OperationCodeID GetTCMStartTime = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x3A, typeof(TELTAVIODateTime), 6, 6);
            /// <summary>
            /// Write TCMStartTime
            /// </summary>
            public readonly static OperationCodeID SetTCMStartTime = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x39, typeof(TELTAVIODateTime), 6, 6);
            /// <summary>
            /// Read TCMStopTime
            /// </summary>
            public readonly static OperationCodeID GetTCMStopTime = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x3C, typeof(TELTAVIODateTime), 6, 6);
            /// <summary>
            /// Write TCMStopTime
            /// </summary>
            public readonly static OperationCodeID SetTCMStopTime = new OperationCodeID(OperationCodeID.OperationKind.Write, 0x14, 0x3B, typeof(TELTAVIODateTime), 6, 6);
            /// <summary>
            /// Read Firmware Version
            /// </summary>
            public readonly static OperationCodeID GetFirmwareVersion = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x41, typeof(string), 0, 255);
            #endregion

            #region Records
            /// <summary>
            /// Get Record Count
            /// </summary>
            public readonly static OperationCodeID GetRecordCount = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x1B, typeof(uint),1, 4);
            /// <summary>
            /// Get Record Name
            /// </summary>
            public readonly static OperationCodeID GetRecordName = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x26, typeof(string), 1, 255);
            /// <summary>
            /// Get Measure Count 
            /// </summary>
            public readonly static OperationCodeID GetMeasureCount = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x28, typeof(uint), 1, 4);
            /// <summary>
            /// Get Record Interval
            /// Value Is Ms
            /// </summary>
            public readonly static OperationCodeID GetRecordInterval = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x1E, typeof(uint), 1, 4) ;
            /// <summary>
            /// Get Record StartTime
            /// </summary>
            public readonly static OperationCodeID GetRecordStartTime = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x27, typeof(TELTAVIODateTime), 6, 6);
            /// <summary>
            /// Get Record StopTime
            /// </summary>
            public readonly static OperationCodeID GetRecordStopTime = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x2A, typeof(TELTAVIODateTime), 6, 6);
            /// <summary>
            /// Get Actual Measure Inputs
            /// </summary>
            public readonly static OperationCodeID GetActualMeasureInputs = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x20, typeof(byte), 1, 1);
            /// <summary>
            /// Get Record Measure Inputs
            /// </summary>
            public readonly static OperationCodeID GetRecordMeasureInputs = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x21, typeof(byte), 1, 1);
            /// <summary>
            /// Get Record TotalFlow
            /// </summary>
            public readonly static OperationCodeID GetRecordTotalFlow = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x76, typeof(float), 1, 4);

            /// <summary>
            /// This read is typed byte[] instead of a single scalar, like the 0x17 package reads,
            /// the current-record data reads and the GPS reads. Its function byte 0x3E is used by
            /// no other descriptor under group 0x14, so GetOPCID resolves 0x14/0x3E to this entry
            /// alone.
            /// </summary>
            public readonly static OperationCodeID GetOnlineMeasurement = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x3E, typeof(byte[]), 0, 255);
            #region 升级数据格式，加入水质的测量数据(2012.8.7; WBV2.0.0.0)

            /// <summary>
            ///   Get Measurement Data - Backward Compatibility
            /// </summary>
            public readonly static OperationCodeID GetFirst_Record_MeasurePackage = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x17, 0, typeof(byte[]),0, 255);

            /// <summary>
            ///   Get Measurement Data - Backward Compatibility
            /// </summary>
            public readonly static OperationCodeID GetNext_Record_MeasurePackage = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x17, 1, typeof(byte[]), 0, 255);

            /// <summary>
            ///   Get Measurement Data V2
            /// </summary>
            public readonly static OperationCodeID GetFirst_Record_V2_MeasurePackage = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x17, 2, typeof(byte[]), 0, 255);

            /// <summary>
            ///   Get Measurement Data V2
            /// </summary>
            public readonly static OperationCodeID GetNext_Record_V2_MeasurePackage = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x17, 3, typeof(byte[]), 0, 255);
            #endregion

            #region 下载EEPROM内存
            /// <summary>
            /// 下载的数据在没有数据传输时，必须最小间隔20ms
            /// </summary>
            public static readonly OperationCodeID DownloadMemoryBlock = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x17, 0x36/*54*/,typeof(byte[])/*Always be bytes when use this operation*/,0,255);
            #endregion

            #region Command
            /// <summary>
            /// Command StartMeasureWithoutStore
            /// </summary>
            public readonly static OperationCodeID CmdStartMeasureWithoutStore = new OperationCodeID(OperationCodeID.OperationKind.Command, 0x14, 0x42);
            /// <summary>
            /// Command StartMeasureAndStore
            /// </summary>
            public readonly static OperationCodeID CmdStartMeasureAndStore = new OperationCodeID(OperationCodeID.OperationKind.Command, 0x14, 0x4D);
            /// <summary>
            /// Command StopMeasureAndTimer
            /// </summary>
            public readonly static OperationCodeID CmdStopMeasureAndTimer = new OperationCodeID(OperationCodeID.OperationKind.Command, 0x14, 0x43);
            /// <summary>
            /// Command Delete last Record
            /// </summary>
            public readonly static OperationCodeID CmdDelete_Last_Record = new OperationCodeID(OperationCodeID.OperationKind.Command, 0x14, 0x4C);
            /// <summary>
            /// Command Clear All Records
            /// </summary>
            public readonly static OperationCodeID CmdClear_Records = new OperationCodeID(OperationCodeID.OperationKind.Command, 0x14, 0x4B);
            /// <summary>
            /// Command StartTimer
            /// </summary>
            public readonly static OperationCodeID CmdStartTimer = new OperationCodeID(OperationCodeID.OperationKind.Command, 0x14, 0x4E);
            #endregion

            #region Current Record
            /// <summary>
            /// GetCurrentRecordID
            /// </summary>
            public readonly static OperationCodeID GetCurrentRecordID = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x75,typeof(uint),1,4);
            /// <summary>
            /// GetCurrentRecordInterval
            /// </summary>
            public readonly static OperationCodeID GetCurrentRecordInterval = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x65,typeof(uint),1,4);
            /// <summary>
            /// GetCurrentRecordStartTime
            /// </summary>
            public readonly static OperationCodeID GetCurrentRecordStartTime = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x68, typeof(TELTAVIODateTime),6,6);
            /// <summary>
            /// GetCurrentRecordMeasurementCount
            /// </summary>
            public readonly static OperationCodeID GetCurrentRecordMeasurementCount = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x69, typeof(uint),1,4);
            /// <summary>
            /// GetCurrentRecordFirstMeasurementData
            /// </summary>
            public readonly static OperationCodeID GetCurrentRecordFirstMeasurementData = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x72,typeof(byte[]),0,255);
            /// <summary>
            /// GetCurrentRecordNextMeasurementData
            /// </summary>
            public readonly static OperationCodeID GetCurrentRecordNextMeasurementData = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x73,typeof(byte[]),0,255);
            /// <summary>
            /// GetCurrentMeasureInputs
            /// </summary>
            public readonly static OperationCodeID GetCurrentMeasureInputs = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x66,typeof(byte),1,1);

            #endregion


            #region 1.3.7.0 备注：停止记录原因

            /// <summary>
            /// Get Record Stop Information
            /// </summary>
            public readonly static OperationCodeID GetRecordStopInfo = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x14, 0x90, typeof(byte), 1, 1);

            #endregion


            #region GPS
            /// <summary>
            ///   读取 GPS 主机的卫星信号字符(GPGGA)
            /// </summary>
            public readonly static OperationCodeID GetStartGPGGA = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x28, 0x01, typeof(byte[]), 0, 255);

            /// <summary>
            ///   停止读取 GPS 主机的卫星信号字符(GPGGA)
            /// </summary>
            public readonly static OperationCodeID GetStopGPGGA = new OperationCodeID(OperationCodeID.OperationKind.Read, 0x28, 0x02, typeof(byte[]), 0, 255);
            #endregion


            #endregion
        }
        #endregion

        #region Packages
        /// <summary>
        /// Byte values marking a package's role: a query, or an answer that is either acknowledged
        /// or not. The three values are distinct, so this single byte is enough to tell a request
        /// from either kind of reply.
        /// </summary>
        public static class PackageType
        {
            public const byte Query = 0x16;
            public const byte AnswerAck = 0x06;
            public const byte AnswerNack = 0x15;
        }
        #endregion

        #region Measuring
        /// <summary>
        /// Channel flags, each a separate bit (0x01, 0x04, 0x10, 0x20), so a set is their bitwise
        /// OR and membership is tested with AND: SetFP = 0x05, SetFPTC = 0x35, SetFPC = 0x25,
        /// SetFPT = 0x15. For 0x25, 0x25 &amp; Turbidity = 0 while 0x25 &amp; Conductivity = 0x20,
        /// so conductivity is in the set and turbidity is not. Bits 0x02, 0x08, 0x40 and 0x80 are
        /// assigned to no kind here.
        /// </summary>
        public static class MeasureKind
        {
            /// <summary>
            /// Flow is in all four combined sets below, so any of them ANDed with 0x01 is nonzero.
            /// </summary>
            public const byte Flow = 0x01;
            /// <summary>
            /// Pressure likewise appears in all four combined sets.
            /// </summary>
            public const byte Pressure = 0x04;
            /// <summary>
            /// The turbidity bit is present only in SetFPTC and SetFPT.
            /// </summary>
            public const byte Turbidity = 0x10;
            /// <summary>
            /// The conductivity bit is present only in SetFPTC and SetFPC.
            /// </summary>
            public const byte Conductivity = 0x20;
            /// <summary>
            /// 流量 + 压力
            /// </summary>
            public const byte SetFP = Flow |  Pressure;

            /// <summary>
            /// 流量 +　压力　＋　浊度　＋　电导率
            /// </summary>
            public const byte SetFPTC =  Flow | Pressure | Turbidity | Conductivity;
            /// <summary>
            /// 流量　+　压力　+　电导率
            /// </summary>
            public const byte SetFPC =Flow | Pressure | Conductivity;
            /// <summary>
            /// 流量 +　压力　+　浊度
            /// </summary>
            public const byte SetFPT = Flow | Pressure | Turbidity;
        }
        /// <summary>
        /// Stop reasons are numbered 0 to 4 in sequence, with InvalidInfo set apart at 0xFF,
        /// outside that run. A byte that is neither in 0 to 4 nor 0xFF matches none of these
        /// constants.
        /// </summary>
        public static class RecordStopInfo
        {
            /// <summary>
            /// Zero is None, so a zero byte reads as no stop reason rather than as Running.
            /// </summary>
            public const byte None = 0; 
            public const byte Running = 1;//正在记录中
            public const byte StopByOffKey = 2;//按OFF键中止记录
            public const byte StopByMemoryFull = 3;//存储满结束
            public const byte StopByBatteryEmpty = 4;//电池没电结束：3.03
            /// <summary>
            /// 0xFF sits at the top of the byte range, well clear of the 0 to 4 codes, so it cannot
            /// be taken for a real stop reason.
            /// </summary>
            public const byte InvalidInfo = 0xFF;
        }
        #endregion

        /// <summary>
        /// 返回HyDatlogConst.OperationCode所有静态字段的值
        /// </summary>
        public static OperationCodeID[] GetOperationCodeIDs()
        {
            // A new array is built on each call, so a caller can change its copy without affecting
            // later calls. The order follows declaration order, except that GetRecordMeasureInputs
            // comes before GetActualMeasureInputs. Order matters to GetOPCID, which returns the
            // first match. Every OperationCode field is listed exactly once, so a new field must
            // be added here too, or GetOPCID will return null for its codes.
            return new OperationCodeID[]
                {
                    HyDatlogConst.OperationCode.GetDateTime,
                    HyDatlogConst.OperationCode.SetDateTime,
                    HyDatlogConst.OperationCode.GetDescription,
                    HyDatlogConst.OperationCode.SetDescription,
                    HyDatlogConst.OperationCode.GetCompany,
                    HyDatlogConst.OperationCode.SetCompany,
                    HyDatlogConst.OperationCode.GetStreet,
                    HyDatlogConst.OperationCode.SetStreet,
                    HyDatlogConst.OperationCode.GetZipCode,
                    HyDatlogConst.OperationCode.SetZipCode,
                    HyDatlogConst.OperationCode.GetLocation,
                    HyDatlogConst.OperationCode.SetLocation,
                    HyDatlogConst.OperationCode.GetPhone,
                    HyDatlogConst.OperationCode.SetPhone,
                    HyDatlogConst.OperationCode.GetMeasureInputs,
                    HyDatlogConst.OperationCode.SetMeasureInputs,
                    HyDatlogConst.OperationCode.GetLighting,
                    HyDatlogConst.OperationCode.SetLighting,
                    HyDatlogConst.OperationCode.GetDisplayBrightness,
                    HyDatlogConst.OperationCode.SetDisplayBrightness,
                    HyDatlogConst.OperationCode.GetDisplayContrast,
                    HyDatlogConst.OperationCode.SetDisplayContrast,
                    HyDatlogConst.OperationCode.GetSerialNumber,
                    HyDatlogConst.OperationCode.SetSerialNumber,
                    HyDatlogConst.OperationCode.GetMeasureInterval,
                    HyDatlogConst.OperationCode.SetMeasureInterval,
                    HyDatlogConst.OperationCode.GetTCMName,
                    HyDatlogConst.OperationCode.SetTCMName,
                    HyDatlogConst.OperationCode.GetTCMStartTime,
                    HyDatlogConst.OperationCode.SetTCMStartTime,
                    HyDatlogConst.OperationCode.GetTCMStopTime,
                    HyDatlogConst.OperationCode.SetTCMStopTime,
                    HyDatlogConst.OperationCode.GetFirmwareVersion,
                    HyDatlogConst.OperationCode.GetRecordCount,
                    HyDatlogConst.OperationCode.GetRecordName,
                    HyDatlogConst.OperationCode.GetMeasureCount,
                    HyDatlogConst.OperationCode.GetRecordInterval,
                    HyDatlogConst.OperationCode.GetRecordStartTime,
                    HyDatlogConst.OperationCode.GetRecordStopTime,
                    HyDatlogConst.OperationCode.GetRecordMeasureInputs,
                    HyDatlogConst.OperationCode.GetActualMeasureInputs,
                    HyDatlogConst.OperationCode.GetRecordTotalFlow,
                    HyDatlogConst.OperationCode.GetOnlineMeasurement,

                    HyDatlogConst.OperationCode.GetFirst_Record_MeasurePackage,
                    HyDatlogConst.OperationCode.GetNext_Record_MeasurePackage,

                    HyDatlogConst.OperationCode.GetFirst_Record_V2_MeasurePackage,
                    HyDatlogConst.OperationCode.GetNext_Record_V2_MeasurePackage,
                    HyDatlogConst.OperationCode.DownloadMemoryBlock,

                    HyDatlogConst.OperationCode.CmdStartMeasureWithoutStore,
                    HyDatlogConst.OperationCode.CmdStartMeasureAndStore,
                    HyDatlogConst.OperationCode.CmdStopMeasureAndTimer,
                    HyDatlogConst.OperationCode.CmdDelete_Last_Record,
                    HyDatlogConst.OperationCode.CmdClear_Records,
                    HyDatlogConst.OperationCode.CmdStartTimer,

                    HyDatlogConst.OperationCode.GetCurrentRecordID,
                    HyDatlogConst.OperationCode.GetCurrentRecordInterval,
                    HyDatlogConst.OperationCode.GetCurrentRecordStartTime,
                    HyDatlogConst.OperationCode.GetCurrentRecordMeasurementCount,
                    HyDatlogConst.OperationCode.GetCurrentRecordFirstMeasurementData,
                    HyDatlogConst.OperationCode.GetCurrentRecordNextMeasurementData,
                    HyDatlogConst.OperationCode.GetCurrentMeasureInputs,
                    HyDatlogConst.OperationCode.GetRecordStopInfo,//1.3.7.0
                    HyDatlogConst.OperationCode.GetStartGPGGA,//1.3.7.0
                    HyDatlogConst.OperationCode.GetStopGPGGA,//1.3.7.0
                };
        }

        /// <summary>
        /// 根据指定的运算码获取运算码ID
        /// </summary>
        public static OperationCodeID GetOPCID(byte opc1, byte opc2)
        {
            // Rebuilds the full descriptor array on every lookup, so each call costs one
            // allocation plus a linear scan over all descriptors.
            OperationCodeID[] codeIDs = GetOperationCodeIDs();

            // Walks the descriptors in array order and returns at the first one whose codes match,
            // so later entries with the same codes are never reached.
            foreach (var item in codeIDs)
            {
                // Matches on both code bytes and ignores the kind. Both bytes are needed: 0x50 is
                // GetDisplayBrightness under 0x14 but GetSerialNumber under 0x11. Where two
                // descriptors share both bytes, as GetMeasureInputs and GetActualMeasureInputs do
                // with 0x14/0x20, the one earlier in the array wins, here GetMeasureInputs.
                if (item.OPC1 == opc1 && item.OPC2 == opc2) return item;
            }
            
            // Null means no descriptor in the array matched, e.g. 0x14/0x00 or any code under an
            // unlisted group byte, so callers must check the result before using it.
            return null;
        }
    }
}
