/*
 * Drives a serial-port data logger that measures pressure and flow, using the typed Read, Write,
 * SendCmd and SendQuery helpers of DataLoggerDevice with operation codes from HyDatlogConst. Open
 * must succeed first: it opens the port and caches the serial number and firmware version.
 * ReadMeasurements downloads a stored record: it reads the record's interval, start time and
 * sample count, then pulls packets of 8-byte pressure/flow samples until enough have arrived.
 * ReadCurrentMeasurements does the same for a running measurement. Online reading shares the RTM_
 * state between the start methods and RTM_ReadMeasure, and device search probes every COM port on
 * a worker thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO.Ports;
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Devices
{
    /// <summary>
    /// Allgemeine Datenlogger - Kommunikation.
    /// </summary>
    /// <remarks>
    /// Die Kommunikation mit 
    /// <see cref="P:TELTAVIO.Devices.DataLoggerDevice.Port">Datenlogger</see>
    /// <see cref="P:TELTAVIO.Devices.DataLoggerDevice.FirmwareVersion">Firmwareversion</see>
    /// </remarks>
    public class HyDatLog : DataLoggerDevice
    {
        #region const

        /// <summary>
        /// Passed to the find-device event and to the download exceptions to name the device type.
        /// </summary>
        public const string DeviceTypeName = "HyDatLog";

        /// <summary>
        /// Kanal 1 = Druck (mbar)
        /// </summary>
        public const byte Channel_Pressure = 0x01;

        /// <summary>
        /// Kanal 4 = Durchfluß (cm/s)
        /// </summary>
        public const byte Channel_Flow = 0x04;

        /// <summary>
        /// Kanal 16 = Turbidity (NTU)
        /// </summary>
        public const byte Channel_Turbidity = 0x10;

        /// <summary>
        /// Kanal 32 = Conductivity (mS/cm)
        /// </summary>
        public const byte Channel_Conductivity = 0x20;

        /// <summary>
        /// Standard Kanal-Auswahl Druck und Durchfluß 
        /// </summary>
        public const byte ChannelSet_PF = Channel_Pressure + Channel_Flow;

        /// <summary>
        /// Standard Kanal-Auswahl Druck, Durchfluß und Leitfähigkeit
        /// </summary>
        public const byte ChannelSet_PFC = Channel_Pressure + Channel_Flow + Channel_Conductivity;

        /// <summary>
        /// Standard Kanal-Auswahl Druck, Durchfluß, Turbidity und Leitfähigkeit
        /// </summary>
        public const byte ChannelSet_PFTC = Channel_Pressure + Channel_Flow + Channel_Turbidity + Channel_Conductivity;

        #endregion


        public HyDatLog()
            : base()
        {
        }

        #region static methods


        /// <summary>
        /// Builds a channel byte by adding the bit of each requested channel. Requesting pressure
        /// and flow gives 0x01 + 0x04 = 0x05, which equals ChannelSet_PF. The temperature flag adds
        /// no bit, because there is no temperature channel constant.
        /// </summary>
        public static byte DecodeMeasureInputs(bool presure, bool temperature, bool flow, bool turbidity, bool conductivity)
        {
            byte result = 0;
            if (presure) result += Channel_Pressure;
            if (flow) result += Channel_Flow;
            if (turbidity) result += Channel_Turbidity;
            if (conductivity) result += Channel_Conductivity;
            return result;
        }

        /// <summary>
        /// Each Has... test masks one channel bit, so it is true whatever other bits are set. For
        /// example, 0x25 passes the pressure, flow and conductivity tests.
        /// </summary>
        public static bool HasPreasureMeasureInputs(byte measureInputs)
        {
            return ((measureInputs & Channel_Pressure) != 0);
        }

        public static bool HasFlowMeasureInputs(byte measureInputs)
        {
            return ((measureInputs & Channel_Flow) != 0);
        }

        public static bool HasTurbidityMeasureInputs(byte measureInputs)
        {
            return ((measureInputs & Channel_Turbidity) != 0);
        }

        public static bool HasConductivityMeasureInputs(byte measureInputs)
        {
            return ((measureInputs & Channel_Conductivity) != 0);
        }

        /// <summary>
        /// Reports false for any byte, in line with there being no temperature channel bit.
        /// </summary>
        public static bool HasTemperaureMeasureInputs(byte measureInputs)
        {
            return false;
        }

        #endregion

        #region <<---   Properties  --->>

        /// <summary>
        /// Filled by Open from ReadSerialNumber and stays empty until then.
        /// </summary>
        private string pSerialNumber = String.Empty;
        /// <summary>
        /// Gibt die Serien - Nummer des Datenlogger zurück.
        /// </summary>
        public override string SerialNumber { get { return pSerialNumber; } }

        private System.Version pFirmwareVersion = new System.Version(0, 0, 0, 0);
        /// <summary>
        /// Gibt die Firmware-Version des Datenlogger.
        /// </summary>
        public override System.Version FirmwareVersion { get { return pFirmwareVersion; } }


        #endregion


        #region Mehtods you must be override /zwingend erweitern

        /// <summary>
        /// Accepts three first bytes as the start of a command frame. 0x15 is also the package type
        /// that IsNackCmd and the download loops treat as a refused request, so such frames are
        /// parsed rather than dropped.
        /// </summary>
        protected override bool IsValidCmdSTX(byte d)
        {
            switch (d)
            {
                case 0x16:
                case 0x06:
                case 0x15: 
                    return true; 
            }
            return false;
        }


        /// <summary>
        /// A reply whose package type is 0x15 counts as a negative answer.
        /// </summary>
        protected override bool IsNackCmd(DataLoggerCommand cmd)
        {
            return cmd.PackageType == 0x15;
        }



        protected override void ConfigureSerialPort(SerialPort serialPort)
        {
            // Fixed line settings: 115200 baud, 8 data bits, no parity and one stop bit, with read
            // and write timeouts of 2000 ms.
            serialPort.BaudRate = 115200;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.ReadTimeout = 2000;
            serialPort.WriteTimeout = 2000;
        }

        /// <summary>
        /// The handlers in this region only write to the debug output; none of them rethrows or
        /// changes the device state.
        /// </summary>
        protected override void OnCommandReceived(DataLoggerCommand cmd)
        {
            System.Diagnostics.Debug.WriteLine(String.Format("OnCommandReceived {0:X4} Data={1}", cmd.OperationCode.OPC, cmd.Data));
        }

        protected override void OnInvalidCommandReceived(byte[] data, Exception ex)
        {
            // Dumps the rejected frame on one debug line as space-separated two-digit hex bytes;
            // the exception message is not written.
            System.Diagnostics.Debug.Write("OnInvalidCommandReceived ");
            foreach (var item in data)
                System.Diagnostics.Debug.Write(String.Format("{0:X2} ", item));
            System.Diagnostics.Debug.WriteLine("");
        }

        protected override void OnProcessingError(Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(String.Format("OnProcessingError {0}", ex.Message));
        }

        /// <summary>
        /// There are two overloads: this one receives port error events, and the next one receives
        /// exceptions.
        /// </summary>
        protected override void OnSerialPortErrorReceived(System.IO.Ports.SerialErrorReceivedEventArgs args)
        {
            System.Diagnostics.Debug.WriteLine(String.Format("OnSerialPortErrorReceived {0}", args.EventType));
        }

        protected override void OnSerialPortErrorReceived(Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(String.Format("OnSerialPortErrorReceived {0}", ex.Message));
        }

        #endregion

        /// <summary>
        /// Gibt den Code für die Gerätetyp Identifikation an den Datenlogger zurück.
        /// </summary>
        /// <returns></returns>
        protected override byte CommandDeviceType { get { return 2; } }

        /// <summary>
        /// Identity is read right after the port opens. The serial number is stored before the
        /// firmware read, so if a later step throws, SerialNumber already holds the new value even
        /// though the port is closed again.
        /// </summary>
        public override void Open()
        {
            bool opened = false;
            try
            {
                base.Open();
                string serialNumber = this.ReadSerialNumber();
                this.pSerialNumber = serialNumber;
                this.pFirmwareVersion = this.ReadFirmwareVersion();
                this.DeviceValidation();
                // opened becomes true only after every step has passed, so any exception leaves it
                // false for the finally block.
                opened = true;
            }
            finally
            {
                // As PreDatLog.Open: a failed open closes the port again, so Open can be retried.
                if (!opened && IsOpen)
                {
                    // Errors while closing are swallowed, so the exception from the failed step is
                    // the one that reaches the caller.
                    try
                    {
                        Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for any call; Open calls it as its last step before marking the open as
        /// done.
        /// </summary>
        public override bool DeviceValidation()
        {
            return false;
        }

        #region Stammdaten der Meßstelle

        /// <summary>
        /// Each identity getter or setter is a single string query or write on its own operation
        /// code; errors come from the base ReadString and WriteString.
        /// </summary>
        public override string ReadSerialNumber() { return this.ReadString(HyDatlogConst.OperationCode.GetSerialNumber); }

        public override string ReadDeviceName() { return this.ReadString(HyDatlogConst.OperationCode.GetDescription); }

        public override void WriteDeviceName(string value) { this.WriteString(HyDatlogConst.OperationCode.SetDescription, value); }


        /// <summary>
        /// Any exception from the query is replaced by a fixed fallback version string, so a logger
        /// that rejects this request can still be opened. A reply that is not in version format
        /// makes the Version constructor throw instead.
        /// </summary>
        public override System.Version ReadFirmwareVersion()
        {
            string value;
            try
            {
                value = ReadString(HyDatlogConst.OperationCode.GetFirmwareVersion);
            } 
            catch (Exception) 
            { 
                value = "1.2.1.0"; 
            }
            return new Version(value);
        }


        public override string ReadCompany() { return this.ReadString(HyDatlogConst.OperationCode.GetCompany); }

        public override void WriteCompany(string value) { this.WriteString(HyDatlogConst.OperationCode.SetCompany, value); }


        public override string ReadStreet() { return this.ReadString(HyDatlogConst.OperationCode.GetStreet); }

        public override void WriteStreet(string value) { this.WriteString(HyDatlogConst.OperationCode.SetStreet, value); }

        public override string ReadLocation() { return this.ReadString(HyDatlogConst.OperationCode.GetLocation); }

        public override void WriteLocation(string value) { this.WriteString(HyDatlogConst.OperationCode.SetLocation, value); }


        public override string ReadZipCode() { return this.ReadString(HyDatlogConst.OperationCode.GetZipCode); }

        public override void WriteZipCode(string value) { this.WriteString(HyDatlogConst.OperationCode.SetZipCode, value); }


        public override string ReadPhone() { return this.ReadString(HyDatlogConst.OperationCode.GetPhone); }

        public override void WritePhone(string value) { this.WriteString(HyDatlogConst.OperationCode.SetPhone, value); }

        #endregion

        #region HyDatLog Properties

        #region Display

        /// <summary>
        /// Gibt die LCD-Helligkeit zurück oder legt sie fest.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        public override byte ReadBrightness() { return this.ReadByte(HyDatlogConst.OperationCode.GetDisplayBrightness); }

        /// <summary>
        /// A byte is never negative, so only the upper limit 100 needs checking; 101 throws
        /// ArgumentOutOfRangeException before anything is sent.
        /// </summary>
        public override void WriteBrightness(byte value)
        {
            if (value <= 100) this.WriteByte(HyDatlogConst.OperationCode.SetDisplayBrightness, value); 
            else throw new ArgumentOutOfRangeException("value", value, "Der Wert muß zwichen 0..100 liegen.");
        }

        /// <summary>
        /// Gibt die LCD-Kontrast zurück oder legt sie fest.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        public override byte ReadContrast() { return this.ReadByte(HyDatlogConst.OperationCode.GetDisplayContrast); }

        /// <summary>
        /// Same 0..100 rule as WriteBrightness.
        /// </summary>
        public override void WriteContrast(byte value)
        {
            if (value <= 100) WriteByte(HyDatlogConst.OperationCode.SetDisplayContrast, value); 
            else throw new ArgumentOutOfRangeException("value", value, "Der Wert muß zwichen 0..100 liegen.");
        }

        #endregion

        #region Beleuchtung
        /// <summary>
        /// Gibt Einschaltdauer in Sekunden der Beleuchtung zur Darstellung im Display zurück.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        /// <value>Einschaltdauer in Sekunden.</value>
        /// <remarks>0 = Beleuchtung aus, 0xFF = dauerhaft einschalten</remarks>
        public override byte ReadLightingTime() { return this.ReadByte(HyDatlogConst.OperationCode.GetLighting); }

        /// <summary>
        /// Legt Einschaltdauer in Sekunden der LCD-Beleuchtung fest.
        /// </summary>
        /// <value>Einschaltdauer in Sekunden.</value>
        /// <see cref="HyDatLog.ReadLightingTime"/>
        public override void WriteLightingTime(byte value)
        {
            // There is no range check here: every byte value is passed to the device as is.
            this.WriteByte(HyDatlogConst.OperationCode.SetLighting, value);
        }

        #endregion

        #region Uhrzeit
        /// <summary>
        /// Gibt Datum und Uhrzeit des Datenlogger zurück.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        /// <see cref="WriteDateTime"/>
        public override TELTAVIODateTime ReadDateTime() { return this.ReadDateTime(HyDatlogConst.OperationCode.GetDateTime); }

        /// <summary>
        /// Legt Datum und Uhrzeit des Datenlogger fest.
        /// </summary>
        /// <see cref="ReadDateTime"/>
        public override void WriteDateTime(TELTAVIODateTime value) { this.WriteDateTime(HyDatlogConst.OperationCode.SetDateTime, value); }
        #endregion

        /// <summary>
        /// Sends the channel byte unchanged; build it with DecodeMeasureInputs or the ChannelSet
        /// constants. StartRealTimeMeasure wraps any failure of this call in
        /// MeasureInputsNotSupportedException.
        /// </summary>
        public override void WriteMeasureInputs(byte enabledInputs)
        {
            this.WriteByte(HyDatlogConst.OperationCode.SetMeasureInputs, enabledInputs);
        }

        /// <summary>
        /// The online code uses this value as milliseconds and checks that it is at least 2000
        /// before calling here. StartTimeControlledMeasure calls it without that check.
        /// </summary>
        public override void WriteDeviceInterval(uint interval)
        {
            this.WriteUInt32(HyDatlogConst.OperationCode.SetMeasureInterval, interval);
        }

        /// <summary>
        /// Written with the SetTCMName operation code, which both StartRealTimeMeasure and
        /// StartTimeControlledMeasure use for the measurement name.
        /// </summary>
        public override void WriteMeasurementName(string measurementName)
        {
            this.WriteString(HyDatlogConst.OperationCode.SetTCMName, measurementName);
        }
        #endregion

        #region HyDatLog Record - Function

        /// <summary>
        /// Gibt die Anzahl der gespeicherten Messungen im Datenlogger zurück.
        /// </summary>
        public override uint ReadRecordCount() { return this.ReadUInt32(HyDatlogConst.OperationCode.GetRecordCount); }

        /// <summary>
        /// Gibt den Namen einer gespeicherten Messung zurück.
        /// </summary>
        public override string ReadRecordName(uint recordIndex) { return this.ReadString(HyDatlogConst.OperationCode.GetRecordName, recordIndex); }

        /// <summary>
        /// Gibt Werte zurück, ob und welche Messeingänge aktiv sind.
        /// </summary>
        public override byte ReadMeasureInputs(uint recordIndex) { return TELTAVIO.Devices.HyDatLog.ChannelSet_PF; }

        /// <summary>
        /// Gibt das Messintervall einer gespeicherten Messung zurück.
        /// </summary>
        public override uint ReadRecordInterval(uint recordIndex) { return this.ReadUInt32(HyDatlogConst.OperationCode.GetRecordInterval, recordIndex); }

        /// <summary>
        /// Gibt den Startzeitpunkt einer gespeicherten Messung zurück.
        /// </summary>
        public override TELTAVIODateTime ReadRecordStartTime(uint recordIndex) { return this.ReadDateTime(HyDatlogConst.OperationCode.GetRecordStartTime, recordIndex); }

        /// <summary>
        /// Gibt den Stopzeitpunkt einer gespeicherten Messung zurück.
        /// </summary>
        public override TELTAVIODateTime ReadRecordStopTime(uint recordIndex) { return this.ReadDateTime(HyDatlogConst.OperationCode.GetRecordStopTime, recordIndex); }

        /// <summary>
        /// Gibt den Gesamtdurchfluß einer gespeicherten Messung zurück.
        /// </summary>
        public float ReadRecordTotalFlow(uint recordIndex) { return this.ReadSingle(HyDatlogConst.OperationCode.GetRecordTotalFlow, recordIndex); }
        #endregion

        #region Implementierung der abstrakten Elemente von DataLoggerDevice

        /// <summary>
        /// A false result from SendCmd becomes a DataLoggerCmdException of kind NoAnswerReceived
        /// that carries the operation code; exceptions thrown by SendCmd itself pass through
        /// unchanged.
        /// </summary>
        public override void DeleteLastRecord()
        {
            bool ok = this.SendCmd(HyDatlogConst.OperationCode.CmdDelete_Last_Record);
            if (!ok) throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, HyDatlogConst.OperationCode.CmdDelete_Last_Record);
        }

        /// <summary>
        /// Same pattern as DeleteLastRecord, using the clear code.
        /// </summary>
        public override void ClearRecords()
        {
            bool ok = this.SendCmd(HyDatlogConst.OperationCode.CmdClear_Records);
            if (!ok) throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, HyDatlogConst.OperationCode.CmdClear_Records);
        }

        /// <summary>
        /// Startet die Messung.
        /// </summary>
        /// <param name="recordData">Legt fest ob gemessenen Werte im HyDatLog gespeichert werden sollen.</param>
        /// <returns>True, wenn die Messung erfolgreich gestartet wurde, sonst false.</returns>
        public override bool StartMeasure(bool recordData, bool enabledCalibration)
        {
            // enabledCalibration has no effect; only recordData decides which start command is
            // sent.
            return this.StartMeasure(recordData);
        }

        /// <summary>
        /// Startet die Messung.
        /// </summary>
        /// <param name="recordData">Legt fest ob gemessenen Werte im HyDatLog gespeichert werden sollen.</param>
        /// <returns>True, wenn die Messung erfolgreich gestartet wurde, sonst false.</returns>
        public override bool StartMeasure(bool recordData)
        {
            // recordData chooses between the store and no-store start codes. Any exception is
            // written to the debug output and turned into false, so callers see failure only
            // through the return value.
            bool gestartet = false;
            try
            {
                if (recordData) gestartet = SendCmd(HyDatlogConst.OperationCode.CmdStartMeasureAndStore) == true;
                else gestartet = SendCmd(HyDatlogConst.OperationCode.CmdStartMeasureWithoutStore) == true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("HyDatLog.StopTimer()");
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                gestartet = false;
            }
            return gestartet;
        }


        public override bool StopMeasure()
        {
            // Sends the same stop code as StopTimer, so stopping a measurement and stopping the
            // timer are one command, and both report failure as false.
            return this.StopTimer();
        }

        public override uint ReadRecordMeasureCount(uint recordIndex)
        {
            return this.ReadUInt32(HyDatlogConst.OperationCode.GetMeasureCount, recordIndex);
        }

        /// <summary>
        /// Downloads one stored record in packets. The loop first asks for the first package and
        /// then for the next one, until the list holds at least recordCount samples. Every response
        /// is checked in order for no answer, a refusal (0x15) and a wrong operation code, and each
        /// of these throws a DataLoggerCmdException.
        /// </summary>
        public override DataLoggerMeasurement[] ReadMeasurements(uint recordIndex, IProgressState progressState)
        {
            LinkedList<DataLoggerMeasurement> list = new LinkedList<DataLoggerMeasurement>();

            uint recordCount;
            byte[] rBuffer = new byte[4];
            uint measuringCount = 0;
            OperationCodeID cmd = HyDatlogConst.OperationCode.GetFirst_Record_MeasurePackage;
            // Up to four empty packets are allowed per download. A good packet never resets the
            // counter, so the fourth empty packet ends the download, even if the empty packets are
            // spread out.
            int errorsCounter = 4;
            uint recordInterval;
            TELTAVIODateTime recordStartTime;
            byte recordActiveMeasureInputs;


            recordInterval = this.ReadRecordInterval(recordIndex);
            recordStartTime = this.ReadRecordStartTime(recordIndex);
            recordCount = this.ReadRecordMeasureCount(recordIndex);
            // ReadMeasureInputs returns ChannelSet_PF for every record without asking the device,
            // so the switch below always takes the pressure/flow branch.
            recordActiveMeasureInputs = this.ReadMeasureInputs(recordIndex);


            // With recordCount 0 no query is sent and an empty array is returned. Each packet is
            // taken whole, so if the last packet holds more samples than are still needed, the
            // result is longer than recordCount.
            while (list.Count < recordCount)
            {
                DataLoggerCommand response = null;

                // Writes recordIndex big-endian into the 4-byte parameter: 258 (0x00000102)
                // becomes 00 00 01 02. The same buffer goes with the first query and every later
                // one.
                for (int i = 0; i < 4; i++)
                    rBuffer[3 - i] = (byte)((recordIndex >> (i * 8)) & 0xff);
                try 
                {
                    // Any exception from the query is wrapped as kind Unknown, with the original
                    // kept as the inner exception.
                    response = SendQuery(cmd, rBuffer);
                } 
                catch(Exception ex)
                {
                    throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, cmd);
                }

                if (response == null)
                {
                    throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, cmd);
                }
                else if (response.PackageType == 0x15)
                {
                    throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.CommandNotAllowed, cmd, response);
                }
                else if (response.OperationCode.OPC != cmd.OPC)
                {
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.InvalidResponse, cmd, response);
                }

                // From the second request on, the next-package code is sent; the checks above
                // always compare the reply with the code that was actually sent.
                cmd = HyDatlogConst.OperationCode.GetNext_Record_MeasurePackage;
                byte[] buffer = (byte[])response.Data;
                if (buffer.Length == 0)
                {
                    //keine Daten mehr gelesen aber noch nicht alle Messwerte
                    errorsCounter--;
                    // When the tries run out, any samples already read are returned inside
                    // IncompleateDownloadException, together with the record index, the count read
                    // and the count expected. If nothing has been read, a plain
                    // DownloadMeasurementException is thrown.
                    if (errorsCounter <= 0)
                    {
                        if (list.Count > 0)
                        {
                            var data = new DataLoggerMeasurement[list.Count];
                            list.CopyTo(data, 0);
                            throw new IncompleateDownloadException(DeviceTypeName, this.FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", 
                                    recordIndex, (uint)list.Count, recordCount, data);
                        }
                        else
                        {
                            throw new DownloadMeasurementException(DeviceTypeName, this.FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.");
                        }
                    }
                }
                else
                {
                    // This length check only writes to the debug output; the parsing below does
                    // not depend on it.
                    if ((buffer.Length - 6) % 8 != 0) System.Diagnostics.Debug.WriteLine("[HyDatLog.ReadMeasurements] Die Paketlänge ist nicht gerade. Länge=" + buffer.Length);

                    switch (recordActiveMeasureInputs)
                    {
                        case HyDatLog.ChannelSet_PF:
                        {
                            byte[] headerBuffer = new byte[4];

                            System.Diagnostics.Debug.WriteLine("[HyDatLog.ReadMeasurements] ");
                            foreach (var item in buffer)
                            {
                                System.Diagnostics.Debug.Write(String.Format(" {0:X2}", item));
                            }
                            System.Diagnostics.Debug.WriteLine("");

                            // Each sample is 8 bytes: pressure at offset i and flow at i + 4, both
                            // decoded with DecodeHyDatLogSingle. A tail shorter than 8 bytes is
                            // skipped; for a 22-byte packet, samples are read at 0 and 8 and bytes
                            // 16 to 21 are dropped.
                            for (int i = 0; i < buffer.Length; )
                            {
                                if (i + 8 > buffer.Length) break;
                                float pressureValue = TELTAVIOConverter.DecodeHyDatLogSingle(buffer, i);

                                float flowValue = TELTAVIOConverter.DecodeHyDatLogSingle(buffer, i + 4);

                                // The timestamp uses the list length before this sample is added,
                                // so sample n lies n intervals in milliseconds after the record
                                // start. With 2000 ms, the third sample (n = 2) gets start + 4000
                                // ms. The int times uint product is a long, and Convert.ToUInt32
                                // throws OverflowException if it leaves the uint range.
                                var item = new HyDatLogMeasurement(measuringCount, recordStartTime.AddMillisecond(Convert.ToUInt32(list.Count * recordInterval)), pressureValue, flowValue);
                                // measuringCount is local to this call, so sample numbering starts
                                // at 0 for every downloaded record.
                                measuringCount++;

                                list.AddLast(item);

                                // Progress advances one step per sample, and only when both a
                                // state and a current step are given.
                                if (progressState != null && progressState.ActualProgressStep != null)
                                {
                                    progressState.ActualProgressStep.NextStep();
                                }
                                i = i + 8;
                            }
                            break;
                        }
                        default:
                            // Any other channel set throws NotSupported; since ReadMeasureInputs
                            // always answers ChannelSet_PF, this branch is not reached for stored
                            // records.
                            throw new DataLoggerCmdException(string.Format("Die Messeingangseinstellungen {0:X2} wird nicht unterstützt.", recordActiveMeasureInputs), DataLoggerCmdException.CommandErrorKind.NotSupported, cmd, response);
                    }
                }
            }

            DataLoggerMeasurement[] result = new DataLoggerMeasurement[list.Count];
            list.CopyTo(result, 0);
            return result;
        }
        #endregion

        #region IDataLogger

        #region Handling with current measuring

        /// <summary>
        /// Each current-record getter is a single query without a record index.
        /// </summary>
        public override uint GetCurrentRecordID() { return this.ReadUInt32(HyDatlogConst.OperationCode.GetCurrentRecordID); }

        public override uint GetCurrentRecordInterval() { return this.ReadUInt32(HyDatlogConst.OperationCode.GetCurrentRecordInterval); }

        /// <summary>
        /// Gibt den Startzeitpunkt der aktuellen Messung zurück.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        public override DateTime GetCurrentRecordStartTime() { return TELTAVIODateTime.ConvertToDateTime(this.ReadDateTime(HyDatlogConst.OperationCode.GetCurrentRecordStartTime)); }

        /// <summary>
        /// Gibt die Anzahl der bereits ausgelesenen Messungen zurück.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        public override uint GetCurrentRecordMeasurementCount() { return this.ReadUInt32(HyDatlogConst.OperationCode.GetCurrentRecordMeasurementCount); }

        /// <summary>
        /// Gibt Werte zurück, ob und welche Messeingänge aktiv sind.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        public override byte GetCurrentRecordMeasureInputs() { return this.ReadByte(HyDatlogConst.OperationCode.GetCurrentMeasureInputs); }

        /// <summary>
        /// Gibt alle Messdaten zurück. Die Messung kann dabei noch nicht abgeschlossen sein. (Status running)
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        public override DataLoggerMeasurement[] ReadCurrentMeasurements(DateTime startTime, uint measurementInterval, byte enabledInputs, uint currentMeasureCount)
        {
            LinkedList<DataLoggerMeasurement> list = new LinkedList<DataLoggerMeasurement>();
            byte[] rBuffer = new byte[4];
            uint measuringCount = 0;
            OperationCodeID cmd = HyDatlogConst.OperationCode.GetCurrentRecordFirstMeasurementData;
            int errorsCounter = 4;

            // Start time, interval, channel set and sample count all come from the caller; the
            // device is only asked for data packets.
            TELTAVIODateTime recordStartTime = TELTAVIODateTime.ConvertToTELTAVIODateTime(startTime);
            
            // Same packet layout and timestamp rule as ReadMeasurements. However, the query
            // carries no record index and no progress is reported. An empty packet uses up one of
            // four tries. The loop ends only when currentMeasureCount samples are read or an
            // exception is thrown.
            while (list.Count < currentMeasureCount)
            {
                DataLoggerCommand response = null;

                try 
                {
                    // The query carries no parameter, unlike the record-index buffer of the stored
                    // download.
                    response = this.SendQuery(cmd, null);
                } 
                catch(Exception ex)
                {
                    throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, cmd);
                }

                if (response == null)
                {
                    throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, cmd);
                }
                else if (response.PackageType == 0x15)
                {
                    throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.CommandNotAllowed, cmd, response);
                }
                else if (response.OperationCode.OPC != cmd.OPC)
                {
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.InvalidResponse, cmd, response);
                }

                cmd = HyDatlogConst.OperationCode.GetCurrentRecordNextMeasurementData;

                byte[] buffer = (byte[])response.Data;
                if (buffer.Length == 0)
                {
                    errorsCounter--;
                    if (errorsCounter <= 0)
                    {
                        // Unlike ReadMeasurements, samples read so far are discarded here; only
                        // DownloadMeasurementException is thrown.
                        throw new DownloadMeasurementException(DeviceTypeName, this.FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.");
                    }
                }
                
                // An empty packet that does not end the download still runs through the steps
                // below. The parsing loop adds nothing for it, but an unsupported channel set
                // throws even then.
                if ((buffer.Length - 6) % 8 != 0) System.Diagnostics.Debug.WriteLine("[HyDatLog.ReadMeasurements] Die Paketlänge ist nicht gerade. Länge=" + buffer.Length);

                // This switch depends on the caller's enabledInputs, so any value other than 0x05
                // throws NotSupported on the very first packet.
                switch (enabledInputs)
                {
                    case HyDatLog.ChannelSet_PF:
                    {
                        byte[] headerBuffer = new byte[4];

                        System.Diagnostics.Debug.WriteLine("[HyDatLog.ReadMeasurements] ");
                        foreach (var item in buffer)
                        {
                            System.Diagnostics.Debug.Write(String.Format(" {0:X2}", item));
                        }
                        System.Diagnostics.Debug.WriteLine("");

                        // Same 8-byte layout as the stored download: pressure at i, flow at i + 4,
                        // and a tail shorter than 8 bytes is skipped.
                        for (int i = 0; i < buffer.Length; )
                        {
                            if (i + 8 > buffer.Length) break;
                            float pressureValue = TELTAVIOConverter.DecodeHyDatLogSingle(buffer, i);

                            float flowValue = TELTAVIOConverter.DecodeHyDatLogSingle(buffer, i + 4);

                            var item = new HyDatLogMeasurement(measuringCount, recordStartTime.AddMillisecond(Convert.ToUInt32(list.Count * measurementInterval)), pressureValue, flowValue);
                            measuringCount++;

                            list.AddLast(item);

                            i = i + 8;
                        }
                        break;
                    }
                    default:
                        throw new DataLoggerCmdException(string.Format("Die Messeingangseinstellungen {0:X2} werden nicht unterstützt.", enabledInputs), DataLoggerCmdException.CommandErrorKind.NotSupported, cmd, response);
                }
            }

            DataLoggerMeasurement[] result = new DataLoggerMeasurement[list.Count];
            list.CopyTo(result, 0);
            return result;
        }

        #endregion

        #region Online Measurement / Realtime Measurement

        /// <summary>
        /// Startet eine Online - Messung.
        /// </summary>
        /// <exception cref="DataLoggerCmdException"></exception>
        /// <remarks>Essteh nur ein begrenzter Internspeicher für die Messungen zur Verfügung. Wird eine neue Vinfomation angezeigt, so wird die 
        /// älteste aus den Puffer gelöscht. Ein manueles Löschen der bereits gelesesenen Messung ist mit "RTM_DeleteMeasure" möglich.</remarks>
        public override void StartReadOnlyRealTimeMeasure(DateTime startTime, uint interval, byte enabledInputs, uint currentMeasureCount)
        {
            // Rejects intervals below 2000 before any RTM state changes.
            this.RTM_IntervalValidation(interval);

            // Continues a measurement that is already running: the counter and start time come
            // from the caller, so RTM_ReadMeasure's schedule picks up at sample
            // currentMeasureCount.
            this.RTM_MeasureCounter = currentMeasureCount;
            this.RTM_MeasurementName = "Runnig Measure";
            this.RTM_EnabledInputs = enabledInputs;
            this.RTM_Interval = interval;
            this.RTM_RecordInLogger = false;
            this.RTM_StartTime = startTime;

            // Sends the start-without-store command, because RTM_RecordInLogger was just set to
            // false.
            this.StartMeasurement(this.RTM_RecordInLogger);
        }

        protected void RTM_IntervalValidation(uint value)
        {
            // RTM_ReadMeasure adds the interval as milliseconds, so the smallest accepted interval
            // is 2000 ms (0x07D0).
            if (value < 0x07D0) throw new InvalidIntervalException();
        }

        /// <exception cref="DataLoggerCmdException"></exception>
        protected virtual void StartMeasurement(bool recordInLogger)
        {
            // Unlike StartMeasure, no status is returned here; failures surface only as exceptions
            // from WriteCommand.
            if (recordInLogger)
            {
                this.WriteCommand(HyDatlogConst.OperationCode.CmdStartMeasureAndStore); // Abfrage starten.
            }
            else
            {
                this.WriteCommand(HyDatlogConst.OperationCode.CmdStartMeasureWithoutStore); // Abfrage starten.
            }
        }

        /// <exception cref="MeasureInputsNotSupportedException"></exception>
        /// <exception cref="InvalidIntervalException"></exception>
        /// <exception cref="DataLoggerCmdException"></exception>
        /// <remarks>(Version 1.2.1.0) Es stehen nur die Standard - Messeingänge (0x05) zur Verfügung.</remarks>
        public override void StartRealTimeMeasure(bool recordInLogger, string measurementName, byte enabledInputs, uint interval)
        {
            // Order: check the interval, write channels, interval and name to the device, set the
            // RTM state, then start. If a write fails, the earlier writes stay on the device and
            // the RTM state is left as it was.
            this.RTM_IntervalValidation(interval);

            // Any failure of the channel write, whatever its cause, is reported as
            // MeasureInputsNotSupportedException carrying the rejected byte.
            try { this.WriteMeasureInputs(enabledInputs); } catch (Exception ex) { throw new MeasureInputsNotSupportedException(ex, "", enabledInputs); }
            this.WriteDeviceInterval(interval);
            this.WriteMeasurementName(measurementName);

            // With the counter at 0, the first sample is due at RTM_StartTime.
            this.RTM_MeasureCounter = 0;
            this.RTM_MeasurementName = measurementName;
            this.RTM_EnabledInputs = enabledInputs;
            this.RTM_Interval = interval;
            this.RTM_RecordInLogger = recordInLogger;

            this.StartMeasurement(recordInLogger);

            // The start time is taken after the start command returns, so sample 0 can be read at
            // once and sample n n intervals later.
            this.RTM_StartTime = DateTime.Now;
        }

        /// <summary>
        /// Liest einen Online - Messwert aus.
        /// </summary>
        /// <returns>Messwertdaten oder Null wenn noch kein Messwert vorhanden ist!</returns>
        /// <exception cref="DataLoggerCmdException"></exception>
        public override DataLoggerMeasurement RTM_ReadMeasure()
        {
            DataLoggerCommand response;

            // Sample RTM_MeasureCounter is due at start plus counter times interval, and reading
            // it earlier throws RealTimeMeasureQueryTooFastException. With a start of 10:00:00,
            // 2000 ms and counter 3, reads before 10:00:06 are refused.
            DateTime measureTime = RTM_StartTime.AddMilliseconds(RTM_MeasureCounter * RTM_Interval);
            if (measureTime > DateTime.Now) throw new RealTimeMeasureQueryTooFastException();

            try
            {
                // The reply is checked the same way as in the download loops: no answer, refusal
                // (0x15), then wrong operation code.
                response = base.SendQuery(HyDatlogConst.OperationCode.GetOnlineMeasurement, null); 
            }
            catch (Exception ex) 
            { 
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, HyDatlogConst.OperationCode.GetOnlineMeasurement); 
            }

            if (response == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, HyDatlogConst.OperationCode.GetOnlineMeasurement);
            }
            else if (response.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.CommandNotAllowed, HyDatlogConst.OperationCode.GetOnlineMeasurement, response);
            }
            else if (response.OperationCode.OPC != HyDatlogConst.OperationCode.GetOnlineMeasurement.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.InvalidResponse, HyDatlogConst.OperationCode.GetOnlineMeasurement, response);
            }

            // A reply without byte array data, or with fewer than 4 bytes, returns null and leaves
            // the counter unchanged, so the same sample is asked for again later.
            if (response.Data is byte[])
            {
                byte[] buffer = (byte[])response.Data;
                float? pressureValue = null;
                float? flowValue = null;
            
                if (buffer.Length < 4) return null;
                // For any channel set other than ChannelSet_PF, both values stay null, but a
                // measurement is still created and the counter still advances.
                switch (RTM_EnabledInputs)
                {
                    case TELTAVIO.Devices.HyDatLog.ChannelSet_PF:
                    {
                        // Pressure is decoded with DecodeHyDatLogSingleNormal and flow with
                        // DecodeHyDatLogSingle, whereas the download loops use
                        // DecodeHyDatLogSingle for both. Only pressure is clamped below at 0.
                        pressureValue = TELTAVIOConverter.DecodeHyDatLogSingleNormal(buffer, 0);
                        flowValue = TELTAVIOConverter.DecodeHyDatLogSingle(buffer, 4);
                        System.Diagnostics.Debug.WriteLine(String.Format(">> Onlinemessung Druck{0}  Durchfluß={1}", pressureValue, flowValue));
                        if (pressureValue < 0) pressureValue = 0;
                        System.Diagnostics.Debug.WriteLine(String.Format(">> Onlinemessung (K) Druck{0}  Durchfluß={1}", pressureValue, flowValue));
                        break;
                    }
                }
                // The timestamp is the scheduled time of the sample, not the time the reply
                // arrived.
                var item = new HyDatLogMeasurement(RTM_MeasureCounter, TELTAVIODateTime.ConvertToTELTAVIODateTime(measureTime), pressureValue, flowValue);
                RTM_MeasureCounter++;

                return item;
            }
            else
            {
                return null;
            }
        }

        public override void StopRealTimeMeasure()
        {
            // Sends the same stop code as StopTimer, but through WriteCommand, so errors arrive as
            // exceptions rather than as false.
            this.WriteCommand(HyDatlogConst.OperationCode.CmdStopMeasureAndTimer); // Abfrage beenden.
        }

        #endregion

        #region Zeitabhängige Messung

        public override void Write_TCM_StartTime(TELTAVIODateTime value)
        {
            // Start and stop times are written in the logger's own date format; callers convert
            // from DateTime first.
            this.WriteDateTime(HyDatlogConst.OperationCode.SetTCMStartTime, value);
        }

        public override void Write_TCM_StopTime(TELTAVIODateTime value)
        {
            this.WriteDateTime(HyDatlogConst.OperationCode.SetTCMStopTime, value);
        }

        public override TELTAVIODateTime Read_TCM_StartTime()
        {
            // The read sends the parameter 0, while the setters send only the value.
            return this.ReadDateTime(HyDatlogConst.OperationCode.GetTCMStartTime, 0u);
        }

        public override TELTAVIODateTime Read_TCM_StopTime()
        {
            return this.ReadDateTime(HyDatlogConst.OperationCode.GetTCMStopTime, 0u);
        }

        /// <summary>
        /// Startet die zeitabhängige Messung
        /// </summary>
        /// <remarks>(Version 1.2.1.0) Es stehen nur die Standard - Messeingänge (0x05) zur Verfügung.</remarks>
        public override void StartTimeControlledMeasure(string measureName, uint interval, DateTime start, DateTime stop, bool enabledTimer, byte measureInputs)
        {
            // Order: channels, interval, name, start time, stop time, then the timer if requested.
            // Any failing write throws and stops the sequence, leaving the earlier settings on the
            // device.
            this.WriteMeasureInputs(measureInputs);
            this.WriteDeviceInterval(interval);
            this.WriteMeasurementName(measureName);

            this.Write_TCM_StartTime(TELTAVIODateTime.ConvertToTELTAVIODateTime(start));

            this.Write_TCM_StopTime(TELTAVIODateTime.ConvertToTELTAVIODateTime(stop));
            if (enabledTimer)
            {
                // StartTimer reports failure as false rather than by throwing.
                this.StartTimer();
            }
        }

        public override bool StartTimer()
        {
            bool gestartet = false;
            try
            {
                // Any exception is written to the debug output and mapped to false.
                gestartet = SendCmd(HyDatlogConst.OperationCode.CmdStartTimer) == true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("HyDatLog.StartTimer()");
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                gestartet = false;
            }

            return gestartet;
        }

        public override bool StopTimer()
        {
            bool gestoppt = false;
            try
            {
                // Any exception is written to the debug output and mapped to false.
                gestoppt = SendCmd(HyDatlogConst.OperationCode.CmdStopMeasureAndTimer) == true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("HyDatLog.StopTimer()");
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                gestoppt = false;
            }
            return gestoppt;
        }

        /// <summary>
        /// Gibt die Startkoordinaten eines bereits gemessenen records zurück.
        /// </summary>
        /// <param name="recordIndex">Index (0..4) des bereits gemessenen records.</param>
        public string ReadStartGPGGA(uint recordIndex)  { return this.ReadString(HyDatlogConst.OperationCode.GetStartGPGGA, recordIndex); }

        /// <summary>
        /// Gibt die Stopkoordinaten eines bereits gemessenen records zurück.
        /// </summary>
        /// <param name="recordIndex">Index (0..4) des bereits gemessenen records.</param>
        public string ReadStopGPGGA(uint recordIndex) { return this.ReadString(HyDatlogConst.OperationCode.GetStopGPGGA, recordIndex); }

        /// <summary>
        /// Holds the search thread; it is replaced on every StartFindDevice call.
        /// </summary>
        private Thread thread_FindDevice = null;

        /// <summary>
        /// Activates Indicator LED.
        /// </summary>
        public override void StartFindDevice()
        {
            // The flag is cleared before the thread starts, so a stop left over from an earlier
            // search does not cancel the new one. The thread gets this instance so it can raise
            // events through it.
            this.pStopFindDevice = false;
            this.thread_FindDevice = new Thread(new ParameterizedThreadStart(Run_FindDevice));
            this.thread_FindDevice.Start(this);
        }

        /// <summary>
        /// Cancels the process to Find the Device.
        /// </summary>
        public override void StopFindDevice()
        {
            // Only sets the flag. The search checks it before each port, so a probe already in
            // progress still finishes.
            pStopFindDevice = true;
        }

        /// <summary>
        /// Volatile so that the worker thread and the caller see each other's writes without locks.
        /// </summary>
        private volatile bool pStopFindDevice = false;
        private volatile bool pIsFindDeviceRunning = false;
        /// <summary>
        /// Becomes true on the worker's first step and false in its finally block, so it can still
        /// read false just after StartFindDevice returns.
        /// </summary>
        public override bool IsFindDeviceRunning
        {
            get
            {
                var result = pIsFindDeviceRunning;
                return result;
            }
        }

        /// <summary>
        /// The Thread to suchen the datalogger.
        /// </summary>
        /// <param name="args"></param>
        private static void Run_FindDevice(object args)
        {
            // Ports are probed with a separate HyDatLog, which leaves this instance's own port and
            // cached identity untouched. Every event is raised on the worker thread through the
            // searching instance.
            string[] ports = new string[0];
            string sdiAddress = string.Empty;
            HyDatLog dataLogger = (HyDatLog)args;
            HyDatLog loggerValidationDevice = new HyDatLog();
            try
            {
                dataLogger.pIsFindDeviceRunning = true;
                ports = ComInfo.GetPortNames();
                // The short 300 ms timeouts keep the probe of each silent port brief.
                loggerValidationDevice.SerialPortReadTimeout = 300;
                loggerValidationDevice.SerialPortWriteTimeout = 300;
                dataLogger.OnBeginFindDevice(EventArgs.Empty);

                dataLogger.OnFindDeviceProcessing(new ProcessStateEventArgs(0, ports.Length));
                // The loop ends when every port has been tried or the stop flag is set, and
                // progress is reported with the port index before each probe.
                for (int i = 0; i < ports.Length && dataLogger.pStopFindDevice == false; i++)
                {
                    dataLogger.OnFindDeviceProcessing(new ProcessStateEventArgs(i, ports.Length));

                    string serialNumber; 
                    string name;
                    Version firmwareVersion;

                    try
                    {
                        loggerValidationDevice.PortName = ports[i];
                        // Waits 200 ms before opening each port.
                        System.Threading.Thread.Sleep(200);
                        // Open already reads the serial number and firmware version, so a port
                        // that does not answer fails here. A found device is reported with its
                        // name and a second firmware read.
                        loggerValidationDevice.Open();
                        serialNumber = loggerValidationDevice.SerialNumber;
                        name = loggerValidationDevice.ReadDeviceName();
                        firmwareVersion = loggerValidationDevice.ReadFirmwareVersion();
                        dataLogger.OnFindDevice(new FindDeviceEventArgs(DeviceTypeName, ports[i], name, serialNumber, firmwareVersion));
                    }
                    catch (Exception ex)
                    {
                        // A failure on one port is logged and the search moves on to the next
                        // port.
                        System.Diagnostics.Debug.WriteLine(ports[i] + ": Datenlogger Antwortet nicht. " + ex.Message);
                    }

                    // Open closes the port itself when it fails, so this mainly closes ports after
                    // a successful probe; close errors are ignored.
                    if (loggerValidationDevice.IsOpen)
                    {
                        try 
                        { 
                            loggerValidationDevice.Close();
                        }
                        catch (Exception)
                        {}
                    }
                }
            }
            finally
            {
                // Even after a stop or an exception, progress is completed, the end event is
                // raised and the running flag is cleared.
                dataLogger.OnFindDeviceProcessing(new ProcessStateEventArgs(ports.Length, ports.Length));
                dataLogger.OnEndFindDevice(EventArgs.Empty);
                dataLogger.pIsFindDeviceRunning = false;
            }
        }
        #endregion

        #endregion
    }
}
