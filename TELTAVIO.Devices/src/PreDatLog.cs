/*
 * Implements a serial-port data logger on top of DataLoggerDevice. Each setting, record query and
 * control action becomes one operation-code request through the base helpers (ReadString,
 * WriteByte, SendQuery, SendCmd and similar), and query replies are checked for absence, NACK type
 * 0x15 and a mismatched operation code. Open connects and caches the serial number and firmware
 * version, and that cached version chooses the path of most later calls: per-package downloads
 * decoded with a spline matrix cached per serial number, timestamped packages, or a direct-memory
 * download that copies raw record bytes into a temporary file and converts them with the hardware
 * configuration. Real-time reading keeps its start time, interval and counter in the base RTM_
 * fields, so each RTM_ReadMeasure call can derive its timestamp and refuse early queries. A
 * background thread probes every serial port with a second instance to find attached loggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Diagnostics;
using PELBEZA.ProgressInterface;
using System.Threading;
using System.Text.RegularExpressions;
using System.IO;

namespace TELTAVIO.Devices
{
    /// <summary>
    /// Static members are shared by every instance: the measure-input helpers, the spline cache
    /// keyed by serial number, and the find-device worker. Per-instance state is the serial number
    /// and firmware version cached by Open, plus the find-device flags.
    /// </summary>
    public class PreDatLog : DataLoggerDevice
    {
		#region Const, Parameter, Felder
		/// <summary>
		/// Device type name sent with find results and with every DownloadMeasurementException, so
		/// callers can tell which driver raised an error.
		/// </summary>
		public const string DeviceTypeName = "PDL";
		/// <summary>
		/// Base address of the on-device record table. ReadRecordStatusFlag adds recordIndex *
		/// RawRecordSize to it to reach one entry.
		/// </summary>
		private const uint MemoryAdreess_RecordTable = 16384;
		/// <summary>
		/// Bytes per record-table entry. For example, record 3 starts at 16384 + 3 * 100 = 16684.
		/// </summary>
		private const uint RawRecordSize = 100;
		private const uint RECORD_FORMAT_BEGIN_TAG = 0x43455254;
		private const uint RECORD_FORMAT_END_TAG = 0x4552;
		/// <summary>
		/// Offset of the status byte inside a record-table entry. This is why ReadRecordStatusFlag
		/// reads 21 bytes: it needs bytes 0..20.
		/// </summary>
		private const uint RawRecordIndex_StatusFlag = 20;

        /// <summary>
        /// Calibration coefficients for firmware-1 pressure conversion. ReadSplinDataMatrix fills
        /// the matrix and EncodePreasureV1 reads it. IsLoaded only turns true after all 136 values
        /// have arrived, and a loaded matrix is kept in the static cache for reuse.
        /// </summary>
        protected class SplineDataMatrix
        {
            public bool IsLoaded;
            /// <summary>
            /// 6x6 grid indexed [row, column]. EncodePreasureV1 searches the rows of one column for
            /// the segment that contains the second raw value.
            /// </summary>
            public float[,] Measures;
            /// <summary>
            /// A has a single column of 5 rows shared by all columns. B, C and D hold the linear,
            /// square and cubic coefficients for 5 row segments in each of the 6 columns.
            /// </summary>
            public float[,] A, B, C, D;
            /// <summary>
            /// Six reference values, one per column. EncodePreasureV1 compares the scaled first raw
            /// value with them to pick a column and to interpolate between neighbouring columns.
            /// </summary>
            public float[,] TemperatureRef;

            /// <summary>
            /// All arrays are allocated at full size and filled with zeros, and IsLoaded starts
            /// false. Nothing here talks to the device; ReadSplinDataMatrix does the filling.
            /// </summary>
            public SplineDataMatrix()
            {
                IsLoaded = false;
                Measures = new float[6, 6];

                A = new float[5, 1];
                B = new float[5, 6];
                C = new float[5, 6];
                D = new float[5, 6];
                TemperatureRef = new float[6, 1];
            }
        }

        /// <summary>
        /// Process-wide cache of spline matrices keyed by serial number, shared by every instance.
        /// Each logger's matrix is therefore downloaded once per process. Both firmware-1 paths,
        /// ReadMeasurementsV1 and ReadCurrentMeasurementsV1, check it before calling
        /// ReadSplinDataMatrix.
        /// </summary>
        private static readonly Dictionary<string, SplineDataMatrix> pSplineDataMatrixItems = new Dictionary<string, SplineDataMatrix>();



        /// <summary>
        /// Set by Open from ReadSerialNumber. It stays empty until the first successful Open, and
        /// an empty value disables the spline-cache lookup.
        /// </summary>
        private string pSerialNumber = string.Empty;
        private Version pFirmwareVersion = new Version(0, 0, 0, 0);

        

        /// <summary>
        /// Attempt limit shared by ReadRecordName and by the per-package retry loop of
        /// ReadMeasurementsV1. Both stop after this many tries.
        /// </summary>
        private int maximumTryRead = 5;

        /// <summary>
        /// Volatile because the find-device worker thread polls it while StopFindDevice sets it
        /// from the caller's thread.
        /// </summary>
        private volatile bool pStopFindDevice = false;
        /// <summary>
        /// Written by the worker thread at the start and end of Run_FindDevice and read by
        /// IsFindDeviceRunning from any thread.
        /// </summary>
        private volatile bool pIsFindDeviceRunning = false;
        private Thread thread_FindDevice = null;

        /// <summary>
        /// Four-character password that ReadMeasurementsV2DM passes to UnlockMemory before reading
        /// raw record memory. UnlockMemory rejects any other length with ArgumentException.
        /// </summary>
        public static string DeveloperPassword = "X3G7";
		#endregion

        #region Measure Inputs
        /// <summary>
        /// Packs three input flags into the device's measure-input code 0..6. Temperature alone and
        /// no input at all both yield 0, so this code cannot tell those two apart. Example:
        /// pressure plus pulse gives 5, and pressure plus temperature gives 3.
        /// </summary>
        public static byte DecodeMeasureInputs(bool presure, bool temperature, bool pulse)
        {
            byte result = 0;

            // The checks run from the widest combination down, so each later branch only sees
            // combinations the earlier ones did not catch.
            if (presure && temperature && pulse)
                result = 6;
            else if (presure && pulse)
                result = 5;
            else if (pulse && temperature)
                result = 4;
            else if (presure && temperature)
                result = 3;
            else if (pulse)
                result = 2;
            else if (presure)
                result = 1;

            return result;
        }

        /// <summary>
        /// Inverse of DecodeMeasureInputs for the pressure flag: true for codes 1, 3, 5 and 6, and
        /// false for every other byte.
        /// </summary>
        public static bool HasPreasureMeasureInputs(byte measureInputs)
        {
            return ((measureInputs == 6) || (measureInputs == 5) || (measureInputs == 3) || (measureInputs == 1));
        }

        /// <summary>
        /// Code 0 counts as temperature here, matching DecodeMeasureInputs, which maps
        /// temperature-only to 0. Codes 1, 2 and 5 and any value above 6 report no temperature.
        /// </summary>
        public static bool HasTemperaureMeasureInputs(byte measureInputs)
        {
            return ((measureInputs == 6) || (measureInputs == 4) || (measureInputs == 3) || (measureInputs == 0));
        }

        /// <summary>
        /// True for the codes that include the pulse counter: 2, 4, 5 and 6.
        /// </summary>
        public static bool HasPulseMeasureInputs(byte measureInputs)
        {
            return ((measureInputs == 6) || (measureInputs == 5) || (measureInputs == 4) || (measureInputs == 2));
        }
        #endregion

		#region Properties / IRealTimeMeasure

        /// <summary>
        /// Returns the value cached by Open without any device traffic, so it is only meaningful
        /// after a successful Open.
        /// </summary>
        public override string SerialNumber
        {
            get { return pSerialNumber; }
        }

        /// <summary>
        /// Cached version read by Open. Every firmware gate in this class, such as the
        /// major-version checks and VersionEx comparisons, reads this property.
        /// </summary>
        public override Version FirmwareVersion
        {
            get { return pFirmwareVersion; }
        }
		#endregion

		#region Functions / Commands
		/// <summary>
		/// Accepts 0x16, 0x06, 0x15 and 0x60 as the first byte of an incoming package. 0x06 and
		/// 0x15 are the package types this class elsewhere treats as acknowledge and NACK.
		/// </summary>
		protected override bool IsValidCmdSTX(byte d)
		{
			return ((d == 0x16) || (d == 0x06) || (d == 0x15) || (d == 0x60));
		}

		/// <summary>
		/// Flags replies whose package type is 0x15. The query methods below repeat this same test
		/// inline on the reply they receive.
		/// </summary>
		protected override bool IsNackCmd(DataLoggerCommand cmd)
		{
			return (cmd.PackageType == 0x15);
		}
		#endregion

		#region Overrides (Serial)
		/// <summary>
		/// Fixed line settings: 115200 baud, 8 data bits, no parity and one stop bit, with 3 s read
		/// and write timeouts.
		/// </summary>
		protected override void ConfigureSerialPort(SerialPort serialPort)
		{
			serialPort.BaudRate = 115200;
			serialPort.DataBits = 8;
			serialPort.Parity = Parity.None;
			serialPort.StopBits = StopBits.One;
			serialPort.ReadTimeout = 3000;
			serialPort.WriteTimeout = 3000;
		}
		
		/// <summary>
		/// Diagnostics hook that logs the operation code and payload of each decoded package. No
		/// state is changed.
		/// </summary>
		protected override void OnCommandReceived(DataLoggerCommand cmd)
		{
			Debug.WriteLine(string.Format("OnCommandReceived {0:X4} Data={1}", cmd.OperationCode.OPC, cmd.Data));
		}
		
		/// <summary>
		/// Dumps the raw bytes of a package that could not be decoded, as space-separated hex, for
		/// debugging only.
		/// </summary>
		protected override void OnInvalidCommandReceived(byte[] data, Exception ex)
		{
			Debug.Write("OnInvalidCommandReceived ");
			
			foreach(byte d in data)
				Debug.Write(string.Format("{0:X2} ", d));

            Debug.WriteLine("");
		}
		
		protected override void OnProcessingError(Exception ex)
		{
			// Only logs the error message. Processing errors are not rethrown from this hook.
			Debug.WriteLine(string.Format("OnProcessingError {0}", ex.Message));
		}

		protected override void OnSerialPortErrorReceived(SerialErrorReceivedEventArgs args)
		{
			// Serial-port error events are only written to the debug output. Callers see failures
			// through the command methods instead.
			Debug.WriteLine(string.Format("OnSerialPortErrorReceived {0}", args.EventType));
		}

		protected override void OnSerialPortErrorReceived(Exception ex)
		{
			Debug.WriteLine(string.Format("OnSerialPortErrorReceived {0}", ex.Message));
		}
		#endregion


		protected override byte CommandDeviceType
		{
			get { return 1; }
		}

        /// <summary>
        /// Öffnet den Datenlogger
        /// </summary>
        public override void Open()
        {
            string deviceSerialNumber;
            bool deviceOpenSuccessfull = false;

            // Open succeeds only if the connection, the optional buffer reset, the serial-number
            // read and the version read all succeed. Otherwise the port is closed again before the
            // exception leaves.
            try
            {
                // Base Open connects the port. Every following step needs that open connection.
                base.Open();
				// This runs before ReadFirmwareVersion, so it checks the version cached by an
				// earlier Open, or the initial 0.0.0.0. On a first Open that is below 2.0.36 and
				// the buffer reset is skipped.
				ResetDeviceBuffers();
                // The serial number and version are stored in fields before validation, so
                // SerialNumber and FirmwareVersion already hold the new values when
                // DeviceValidation and later calls read them.
                deviceSerialNumber = ReadSerialNumber();
                pSerialNumber = deviceSerialNumber;
                pFirmwareVersion = ReadFirmwareVersion();

                DeviceValidation();

                // Set only after every step has succeeded. The finally block uses it to tell
                // failure from success.
                deviceOpenSuccessfull = true;
                Debug.WriteLine(string.Format("PreDatLog Open Port={0} SN={1} V={2}", PortName, pSerialNumber, pFirmwareVersion));
		    }
		    finally
		    {
			    // On any failure the half-opened port is closed. An error from Close is swallowed
			    // so that the original exception is the one that propagates.
			    if ((deviceOpenSuccessfull == false) && (IsOpen))
				    {
					    try
						    {
							    Close();
						    }
				        catch(Exception )
						    {}
				    }
		    }
        }

        /// <summary>
        /// Überprüft die Gültigkeit der Gerätedaten
        /// (Geräte Typ, Firmware-Version, und Seriennummer)
        /// </summary>
        /// <returns>true wen die Gerätedaten gültig sind, sonst false</returns>
        public override bool DeviceValidation()
        {
            return false;
        }
        

        #region Device Functions

        /// <summary>
        /// Liest die Seriennummer aus dem Datenlogger.
        /// </summary>
        /// <returns>Seriennummer</returns>
        public override string ReadSerialNumber()
        {
            // Reduces the reply to exactly six digits. The first run of six digits wins; otherwise
            // the first run of one to six digits is left-padded with zeros; otherwise the result
            // is 000000.
            string serialNumber = this.ReadString(PreDatlogConst.OperationCode.GetSerialNumber);
            Match m = Regex.Match(serialNumber, @"[0-9]{6}", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                serialNumber = m.Value;
            }
            else
            {
                // Example: a reply 'SN 1234' has no six-digit run, matches '1234' here and becomes
                // '001234'. 'A12345678' never reaches this branch, because the first pattern
                // already yields '123456'.
                m = Regex.Match(serialNumber, @"[0-9]{1,6}", RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    StringBuilder value = new StringBuilder();
                    value.Append(m.Value);

                    // Pads on the left until the text has six characters, so a match of length 1
                    // gets five leading zeros.
                    while (value.Length < 6)
                    {
                        value.Insert(0, '0');
                    }

                    serialNumber = value.ToString();
                }
                else
                {
                    // Fallback when the reply has no digit at all. Every branch therefore returns
                    // exactly six characters.
                    serialNumber = "000000";
                }
            }

            return serialNumber;
        }


        /// <summary>
        /// Liest die Beschreibung aus dem Datenlogger.
        /// </summary>
        /// <returns>Beschreibung</returns>
        public override string ReadDeviceName()
        {
            // Returned exactly as the device sends it, without the cleanup that ReadSerialNumber
            // applies.
            return this.ReadString(PreDatlogConst.OperationCode.GetDescription);
        }

        /// <summary>
        /// Schreibt die Beschreibung in den Datenlogger.
        /// </summary>
        /// <param name="value">Beschreibung</param>
        public override void WriteDeviceName(string value)
        {
            // The description is sent as given; no length or content check happens here.
            this.WriteString(PreDatlogConst.OperationCode.SetDescription, value);
        }

        /// <summary>
        /// Liest die Firmware-Version aus dem Datenlogger.
        /// </summary>
        /// <returns>Firmware-Version</returns>
        public override Version ReadFirmwareVersion() 
        {
            string version;

            // Zur Kompatibilität mit alten Versionen der PreDatLog, wird hier die Exception abgefangen
            try 
            {
                // Any failure, not only an unsupported command, falls back to 1.0.0.0. That
                // fallback routes the device to the firmware-1 paths.
                version = this.ReadString(PreDatlogConst.OperationCode.GetFirmwareVersion);
            }
            catch (Exception )
            {
                version = "1.0.0.0";
            }

            // Version's constructor throws on a reply that is not a dotted version string, and
            // that exception is not caught here.
            return new Version(version);
        }
        #endregion


        #region Datenlogger Konfiguration
        /// <summary>
        /// Liest die Firma aus dem Datenlogger.
        /// </summary>
        /// <returns>Firma</returns>
        public override string ReadCompany()
        {
            // Each address field maps to one Get/Set operation-code pair and passes the text
            // through ReadString or WriteString unchanged.
            return this.ReadString(PreDatlogConst.OperationCode.GetCompany);
        }

        /// <summary>
        /// Schreibt die Firma in den Datenlogger.
        /// </summary>
        /// <param name="value">Firma</param>
        public override void WriteCompany(string value)
        {
            // Written as given. Like the other address setters, there is no validation on this
            // side.
            this.WriteString(PreDatlogConst.OperationCode.SetCompany, value);
        }

        /// <summary>
        /// Liest die Strasse aus dem Datenlogger.
        /// </summary>
        /// <returns>Strasse</returns>
        public override string ReadStreet()
        {
            return this.ReadString(PreDatlogConst.OperationCode.GetStreet);
        }

        /// <summary>
        /// Schreibt die Strasse in den Datenlogger.
        /// </summary>
        /// <param name="value">Strasse</param>
        public override void WriteStreet(string value)
        {
            this.WriteString(PreDatlogConst.OperationCode.SetStreet, value);
        }

        /// <summary>
        /// Liest den Ort aus dem Datenlogger.
        /// </summary>
        /// <returns>Ort</returns>
        public override string ReadLocation()
        {
            return this.ReadString(PreDatlogConst.OperationCode.GetLocation);
        }

        /// <summary>
        /// Schreibt den Ort aus in den Datenlogger.
        /// </summary>
        /// <param name="value">Ort</param>
        public override void WriteLocation(string value)
        {
            this.WriteString(PreDatlogConst.OperationCode.SetLocation, value);
        }

        /// <summary>
        /// Liest die Postleitzahl aus dem Datenlogger.
        /// </summary>
        /// <returns>Postleitzahl</returns>
        public override string ReadZipCode()
        {
            return this.ReadString(PreDatlogConst.OperationCode.GetZipCode);
        }

        /// <summary>
        /// Schreibt die Postleitzahl in den Datenlogger.
        /// </summary>
        /// <param name="value">Postleitzahl</param>
        public override void WriteZipCode(string value)
        {
            this.WriteString(PreDatlogConst.OperationCode.SetZipCode, value);
        }

        /// <summary>
        /// Liest die Telefonnummer aus dem Datenlogger.
        /// </summary>
        /// <returns>Telefonnummer</returns>
        public override string ReadPhone()
        {
            return this.ReadString(PreDatlogConst.OperationCode.GetPhone);
        }

        /// <summary>
        /// Schreibt die Telefonnummer in den Datenlogger.
        /// </summary>
        /// <param name="value">Telefonnummer</param>
        public override void WritePhone(string value)
        {
            this.WriteString(PreDatlogConst.OperationCode.SetPhone, value);
        }

        /// <summary>
        /// Liest die Helligkeit aus dem Datenlogger.
        /// </summary>
        /// <returns>Helligkeit</returns>
        public override byte ReadBrightness()
        {
            // ReadByte yields null when no answer came. That case is turned into a
            // NoAnswerReceived error rather than a default value.
            byte? brightness = ReadByte(PreDatlogConst.OperationCode.GetDisplayBrightness);
            if (brightness.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetDisplayBrightness);

            return brightness.Value;
        }

        /// <summary>
        /// Schreibt die Helligkeit in den Datenlogger.
        /// </summary>
        /// <param name="value">Helligkeit</param>
        public override void WriteBrightness(byte value)
        {
            // Only 0..100 is accepted. For example, 101 throws ArgumentOutOfRangeException before
            // anything is sent.
            if (value > 100)
                throw new ArgumentOutOfRangeException("value", value, string.Format("Der Wert muß zwichen 0..100 liegen."));

            this.WriteByte(PreDatlogConst.OperationCode.SetDisplayBrightness, value);
        }

        /// <summary>
        /// Liest den Kontrast aus dem Datenlogger.
        /// </summary>
        /// <returns>Kontrast</returns>
        public override byte ReadContrast()
        {
            // Same missing-answer rule as ReadBrightness, with the contrast operation code in the
            // error.
            byte? contrast = ReadByte(PreDatlogConst.OperationCode.GetDisplayContrast);
            if (contrast.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetDisplayContrast);

            return contrast.Value;
        }

        /// <summary>
        /// Schreibt den Kontrast in den Datenlogger.
        /// </summary>
        /// <param name="value">Kontrast</param>
        public override void WriteContrast(byte value)
        {
            // Same 0..100 range as brightness, checked before sending.
            if (value > 100)
                throw new ArgumentOutOfRangeException("value", value, string.Format("Der Wert muß zwichen 0..100 liegen."));

            this.WriteByte(PreDatlogConst.OperationCode.SetDisplayContrast, value);
        }

        /// <summary>
        /// Liest die Beleuchtungszeit aus dem Datenlogger.
        /// </summary>
        /// <returns>Beleuchtungszeit</returns>
        public override byte ReadLightingTime()
        {
            // Unlike brightness and contrast, this has no missing-answer check here.
            return this.ReadByte(PreDatlogConst.OperationCode.GetLighting);
        }

        /// <summary>
        /// Schreibt die Beleuchtungszeit in den Datenlogger.
        /// </summary>
        /// <param name="value">Beleuchtungszeit</param>
        public override void WriteLightingTime(byte value)
        {
            // No range check here, unlike WriteBrightness and WriteContrast; the device receives
            // any byte.
            this.WriteByte(PreDatlogConst.OperationCode.SetLighting, value);
        }

        /// <summary>
        /// Liest die Datenlogger-Uhrzeit, (UTC-Zeit).
        /// </summary>
        /// <returns>Uhrzeit (UTC-Zeit)</returns>
        public override TELTAVIODateTime ReadDateTime()
        {
            // Passes the get-clock operation code to the base ReadDateTime overload that takes an
            // operation code. The value is in UTC, as documented above.
            return ReadDateTime(PreDatlogConst.OperationCode.GetDateTime);
        }

        /// <summary>
        /// Schreibt die Datenlogger-Uhrzeit, (UTC-Zeit).
        /// </summary>
        /// <param name="value">Uhrzeit (UTC-Zeit)</param> 
        public override void WriteDateTime(TELTAVIODateTime value)
        {
            // Writes the clock through the base helper with the set-clock operation code.
            WriteDateTime(PreDatlogConst.OperationCode.SetDateTime, value);
        }

        /// <summary>
        /// Schreibt die aktzeptierten Messeingänge
        /// </summary>
        /// <param name="enabledInputs">aktzeptierten Messeingänge</param>
        public override void WriteMeasureInputs(byte enabledInputs) 
        {
            // Takes the packed code from DecodeMeasureInputs. StartRealTimeMeasure and
            // StartReadOnlyRealTimeMeasure turn a failure here into
            // MeasureInputsNotSupportedException.
            this.WriteByte(PreDatlogConst.OperationCode.SetMeasureInputs, enabledInputs);
        }
        
        /// <summary>
        /// Schreibt die Mess-Intervallzeit in den Datenlogger.
        /// </summary>
        /// <param name="interval">Mess-Intervallzeit</param>
        public override void WriteDeviceInterval(uint interval) 
        {
            // The interval is sent as a 32-bit value. RTM_IntervalValidation treats it as
            // milliseconds and requires at least 2000 before a real-time start.
            this.WriteUInt32(PreDatlogConst.OperationCode.SetMeasureInterval, interval);
        }


        /// <summary>
        /// Schreibt den Messung-Namen.
        /// </summary>
        /// <param name="measurementName">Messung-Name</param>
        public override void WriteMeasurementName(string measurementName) 
        {
            // The name goes out through the time-controlled-measure name operation code, which
            // both real-time and time-controlled starts use.
            this.WriteString(PreDatlogConst.OperationCode.SetTCMName, measurementName);
        }      

        #region Device Configuration 1.1
        /// <summary>
        /// Liest die Zeit der automatischen Standby-Umschaltung.
        /// </summary>
        /// <returns>Zeit der automatischen Standby-Umschaltung</returns>
        public byte ReadStandbyTime()
        {
            // The standby byte is passed through unchanged in both directions, with no range
            // check.
            return this.ReadByte(PreDatlogConst.OperationCode.GetStandbyTime);
        }

        /// <summary>
        /// Schreibt die Zeit der automatischen Standby-Umschaltung.
        /// </summary>
        /// <param name="value">Zeit der automatischen Standby-Umschaltung</param>
        public void WriteStandbyTime(byte value)
        {
            this.WriteByte(PreDatlogConst.OperationCode.SetStandbyTime, value);
        }
        #endregion
        #endregion


        #region Messungs Funktionen
        /// <summary>
        /// Liest die Anzahl der Messreihen aus dem Datenlogger.
        /// </summary>
        /// <returns>Anzahl der Messreihen</returns>
        public override uint ReadRecordCount()
        {
            // A missing answer becomes NoAnswerReceived, so a returned count always comes from the
            // device.
            uint? result = ReadUInt32(PreDatlogConst.OperationCode.GetRecordCount);
            if (result.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetRecordCount);

            Debug.WriteLine(string.Format("RecordCount = {0}", result.Value));

            return result.Value;
        }

        /// <summary>
        /// Liest den Namen der Messreihen aus dem Datenlogger.
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <returns>Name</returns>
        public override string ReadRecordName(uint recordIndex) 
        {
            string result = string.Empty; ;
            bool readSuccessfull = false;


            // Tries up to maximumTryRead (5) times and pauses 50 ms after each failure. The loop
            // ends at the first success.
            for (int i = 0; (i < maximumTryRead) && (readSuccessfull == false); i++)
            {
                try
                {
                    result = ReadString(PreDatlogConst.OperationCode.GetRecordName, recordIndex);
                    readSuccessfull = true;
                }
                catch (Exception ex)
                {
                    Thread.Sleep(50);
                    Debug.WriteLine(string.Format("PreDatLog ReadRecordName({0}) Versuch {1}", recordIndex, i));
                    Debug.WriteLine(ex.ToString());

                    // On the last attempt the exception is rethrown with its original stack
                    // instead of returning an empty name.
                    if (i == maximumTryRead - 1)
                        throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Liest die Aktivierten Messkanäle aus dem Datenlogger.
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <returns>Aktivierten Messkanäle</returns>
        public override byte ReadMeasureInputs(uint recordIndex) 
        {
            // The device answers the input code for a stored record as a 32-bit value.
            uint? result = ReadUInt32(PreDatlogConst.OperationCode.GetRecordMeasureInputs, recordIndex);
            if (result.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetRecordMeasureInputs);

            // Convert.ToByte throws OverflowException if the 32-bit value exceeds 255.
            return Convert.ToByte(result.Value);
        }

        /// <summary>
        /// Liest die Mesikanal Intervallzeit aus dem Datenlogger.
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <returns>Mess Intervallzeit in ms</returns>
        public override uint ReadRecordInterval(uint recordIndex) 
        {
            // The interval of a stored record, in milliseconds. ReadMeasurementsV1 uses it to
            // compute timestamps.
            uint? result = ReadUInt32(PreDatlogConst.OperationCode.GetRecordInterval, recordIndex);
            if (result.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetRecordInterval);

            return result.Value;
        }

        /// <summary>
        /// Liest die Startzeit der Messungsreihe aus dem Datenlogger.
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <returns>Startzeit (UTC-Zeit)</returns>
        public override TELTAVIODateTime ReadRecordStartTime(uint recordIndex) 
        {
            // Same pattern as the other record getters: the nullable reply is checked, and null is
            // mapped to NoAnswerReceived.
            TELTAVIODateTime? result = ReadDateTime(PreDatlogConst.OperationCode.GetRecordStartTime, recordIndex);
            if (result.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetRecordStartTime);

            return result.Value;
        }

        /// <summary>
        /// Liest die Stopzeit der Messungsreihe aus dem Datenlogger.
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <returns>Stopzeit (UTC-Zeit)</returns>
        public override TELTAVIODateTime ReadRecordStopTime(uint recordIndex) 
        {
            // The stop time follows the same rule as the start time: no answer throws.
            TELTAVIODateTime? result = ReadDateTime(PreDatlogConst.OperationCode.GetRecordStopTime, recordIndex);
            if (result.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetRecordStopTime);

            return result.Value;
        }


        /// <summary>
        /// Löscht die aktuelle letzte Messreihe im Datenlogger.
        /// </summary>
        public override void DeleteLastRecord() 
        {
            // (result == true) == false holds for both null (no answer) and false (rejected), so
            // either one throws.
            bool?  result = SendCmd(PreDatlogConst.OperationCode.CmdDelete_Last_Record);
            if ((result == true) == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.CmdDelete_Last_Record);
        }

        /// <summary>
        /// Löscht alle aktuelle Messreihen im Datenlogger.
        /// </summary>
        public override void ClearRecords()
        {
            // Same success rule as DeleteLastRecord: only an explicit true passes.
            bool? result = SendCmd(PreDatlogConst.OperationCode.CmdClear_Records);
            if ((result == true) == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.CmdClear_Records);
        }

        /// <summary>
        /// Reads length bytes of raw logger memory starting at address and returns the reply
        /// payload after checking presence, NACK, operation code and checksum. ReadRecordStatusFlag
        /// and the block loop of ReadMeasurementsV2DM build on it.
        /// </summary>
        public byte[] ReadMeasureMemory(UInt32 address, UInt16 length)
        {
            DataLoggerCommand Cmd = null;

            // Request layout: address in bytes 0..3, length in bytes 4..5, both written by
            // TELTAVIOConverter.
            byte[] requestData = new byte[6];

            TELTAVIOConverter.EncodeUInt32(address, requestData, 0);
            TELTAVIOConverter.EncodeUInt16(length, requestData, 4);

            try
            {
                #pragma warning disable 612, 618
                base.SendCommandTimeout = 10000;
                #pragma warning restore 612, 618

                Cmd = SendQuery(PreDatlogConst.OperationCode.GetMeasureMemoryData, requestData);
            }
            catch (Exception ex)
            {
                // Transport errors are wrapped with the memory operation code, so callers always
                // see DataLoggerCmdException.
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nDer Speicherbereich konnte nicht geladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMeasureMemoryData);
            }

            // A null reply is reported as NoAnswerReceived and is checked before any field of the
            // reply is touched.
            if (Cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nDer Speicherbereich konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetMeasureMemoryData);
            }

            if (Cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetMeasureMemoryData, Cmd);
            }

            // A reply to a different request is rejected, so a stale answer cannot be taken for
            // this block.
            if (Cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetMeasureMemoryData.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMeasureMemoryData, Cmd);
            }

            // Checksum überprüfen
            ushort computedChecksum = DataLoggerCommand.CalcullateChecksum(Cmd);
            // A reply without a received CRC is rejected the same way as one whose CRC differs
            // from the value recomputed over the package.
            if ((Cmd.RededCRC.HasValue == false) || (computedChecksum != Cmd.RededCRC.Value))
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.Die Prüfsummer ist fehlerhaft.",
                    DataLoggerCmdException.CommandErrorKind.ChecksumError, PreDatlogConst.OperationCode.GetMeasureMemoryData, Cmd);
            }

            // The cast assumes the payload is a byte array; any other payload type makes it throw
            // InvalidCastException.
            return (byte[])Cmd.Data;
        }

        /// <summary>
        /// Sends a four-character password to enable raw memory access. It is only for firmware
        /// major 2 or higher, and only an ACK (0x06) reply counts as success.
        /// </summary>
        public void UnlockMemory(string password)
        {
            DataLoggerCommand cmd;
            byte[] data = new byte[5];

            if (this.FirmwareVersion.Major < 2)
                throw new NotSupportedException("Der Befehl wird erst ab der Firmware V2.x.x.x unterstützt.");

            // Null, empty or any length other than four characters is refused before sending.
            if (string.IsNullOrEmpty(password) || (password.Length != 4))
                throw new ArgumentException("Unzulässiges Passwort. Das Passwort muß aus vier Zeichen bestehen.", "password");

            // Each character becomes one byte via Convert.ToByte, which throws OverflowException
            // for characters above 255. Byte 4 is set to 0.
            for (int i = 0; i < 4; i++)
            {
                data[i] = Convert.ToByte(password[i]);
            }
            data[4] = 0;

            // No exception wrapper here, so a transport error from SendQuery reaches the caller as
            // thrown.
            cmd = SendQuery(PreDatlogConst.OperationCode.SetMemoryUnlock, data);

            if (cmd == null)
                throw new DataLoggerException("Es ist ein Fehler beim senden der Konfigurationen aufgetreten.");

            if (cmd.PackageType != 0x06)
            {
                // A non-ACK reply is split by operation code: the invalid-password NACK code gets
                // its own message, and anything else is reported as an invalid configuration.
                if (cmd.OperationCode.OPC == PreDatlogConst.NackOperationCode.InvalidPassword.OPC)
                {
                    throw new DataLoggerException("Ungültiges Passwort.");
                }
                else
                {
                    throw new DataLoggerException("Unzulässige Konfiguration.");
                }
            }
        }

        /// <summary>
        /// Counterpart of UnlockMemory, sent with no payload. ReadMeasurementsV2DM calls it in its
        /// outer finally block.
        /// </summary>
        public void LockMemory()
        {
            DataLoggerCommand cmd;

            if (this.FirmwareVersion.Major < 2)
                throw new NotSupportedException("Der Befehl wird erst ab der Firmware V2.x.x.x unterstützt.");

            cmd = SendQuery(PreDatlogConst.OperationCode.SetMemoryLock, null);

            if (cmd == null)
                throw new DataLoggerException("Es ist ein Fehler beim senden der Konfigurationen aufgetreten.");

            // Only ACK 0x06 is accepted; any other reply throws DataLoggerException.
            if (cmd.PackageType != 0x06)
            {
                 throw new DataLoggerException("Unzulässige Konfiguration.");
            }
        }

        /// <summary>
        /// Ermittelt den Datenspeicher für eine bestimmte Messung
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <param name="address">Adresse der Messung</param>
        /// <param name="length">Anzahl der gespeicherten Bytes</param>
        /// <param name="inputs">aktivierte Meßeingänge</param>
        public void ReadMemoryRecordPosition(uint recordIndex, out UInt32 address, out UInt32 length, out byte inputs)
        {
            DataLoggerCommand cmd = null;

            // The record index goes out as a 4-byte request encoded by
            // TELTAVIOConverter.EncodeUInt32.
            byte[] requestData = new byte[4];
            TELTAVIOConverter.EncodeUInt32(recordIndex, requestData, 0);

            try
            {
                // Transport errors are wrapped with the record-position operation code before the
                // reply checks run.
                cmd = SendQuery(PreDatlogConst.OperationCode.GetMemoryRecordPosition, requestData);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMemoryRecordPosition);
            }

            if (cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetMemoryRecordPosition);
            }

            if (cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetMemoryRecordPosition, cmd);
            }

            if (cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetMemoryRecordPosition.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMemoryRecordPosition, cmd);
            }

            // Reply layout: start address in bytes 0..3, stored byte length in 4..7, measure-input
            // code in byte 8. A reply shorter than 9 bytes makes the indexing throw.
            byte[] data = (byte[])cmd.Data;
            address = TELTAVIOConverter.DecodeUInt32BW(data, 0);
            length = TELTAVIOConverter.DecodeUInt32BW(data, 4);
            inputs = data[8];
        }

        /// <summary>
        /// Queries three memory addresses in one reply, from bytes 0..3, 4..7 and 8..11 decoded
        /// with DecodeUInt32BW. It uses the same presence, NACK and operation-code checks as the
        /// other memory queries.
        /// </summary>
        public void ReadMemoryInfo(out UInt32 addressFirst, out UInt32 addressMeasurements, out UInt32 addressLast)
        {
            DataLoggerCommand cmd = null;

            try
            {
                cmd = SendQuery(PreDatlogConst.OperationCode.GetMemoryInfo, null);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Adresse konnte nicht abgefragt werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMemoryInfo);
            }

            if (cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Adresse konnte nicht abgefragt werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetMemoryInfo);
            }

            if (cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetMemoryInfo, cmd);
            }

            if (cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetMemoryInfo.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMemoryInfo, cmd);
            }

            byte[] data = (byte[])cmd.Data;
            addressFirst = TELTAVIOConverter.DecodeUInt32BW(data, 0);
            addressMeasurements = TELTAVIOConverter.DecodeUInt32BW(data, 4);
            addressLast = TELTAVIOConverter.DecodeUInt32BW(data, 8);
        }

        /// <summary>
        /// Same query pattern, returning two addresses decoded from bytes 0..3 and 4..7.
        /// </summary>
        public void ReadMemoryRecordTableAddress(out uint addressFirst, out uint addressLast)
        {
            DataLoggerCommand cmd = null;

            try
            {
                cmd = SendQuery(PreDatlogConst.OperationCode.GetMemoryRecordTableAddress, null);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Adresse konnte nicht abgefragt werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMemoryRecordTableAddress);
            }

            if (cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Adresse konnte nicht abgefragt werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetMemoryRecordTableAddress);
            }

            if (cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetMemoryRecordTableAddress, cmd);
            }

            if (cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetMemoryRecordTableAddress.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetMemoryRecordTableAddress, cmd);
            }

            byte[] data = (byte[])cmd.Data;
            addressFirst = TELTAVIOConverter.DecodeUInt32BW(data, 0);
            addressLast = TELTAVIOConverter.DecodeUInt32BW(data, 4);
        }


        public void ResetDeviceBuffers()
        {
            DataLoggerCommand cmd;
            Version supportVersion = new Version(2, 0, 36, 0);

            if (VersionEx.Compare(FirmwareVersion, supportVersion) < 0)
                return;

            // No payload. The reply only has to be an ACK.
            cmd = SendQuery(PreDatlogConst.OperationCode.CmdResetBuffers, null);

            if (cmd == null)
                throw new DataLoggerException("Es ist ein Fehler beim zurücksetzen der PreDatLog Puffer aufgetreten. Keine Antwort empfangen.");

            // Anything other than ACK 0x06 is treated as a rejection of the reset.
            if (cmd.PackageType != 0x06)
                throw new DataLoggerException("Es ist ein Fehler beim zurücksetzen der PreDatLog Puffer aufgetreten. Der DatenLoger akzeptiert den Befehl nicht.");
        }

        public uint ReadMaximumMemoryBlockSize()
        {
            uint? blockSize;
            Version supportVersion = new Version(2, 0, 36, 0);

            if (VersionEx.Compare(FirmwareVersion, supportVersion) < 0)
                return 512;

                
            // A missing answer throws rather than falling back to 512, because a wrong block size
            // would break every later memory read.
            blockSize = ReadUInt32(PreDatlogConst.OperationCode.GetMemoryMaximumBlockSize);
            if (blockSize.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetMemoryMaximumBlockSize);

            Debug.WriteLine(string.Format("Maximale Blockgröße = {0} Bytes", blockSize.Value));

            return blockSize.Value;
        }

        /// <summary>
        /// Reads the first 21 bytes of a record-table entry, checks its four-byte tag and returns
        /// byte 20. Example: record 2 is read at 16384 + 2 * 100 = 16584.
        /// </summary>
        public byte ReadRecordStatusFlag(uint recordIndex)
        {
            UInt32 recordAddress;
            const ushort length = 21;

            // uint arithmetic; for very large indices the product wraps past uint.MaxValue in the
            // default unchecked context.
            recordAddress = MemoryAdreess_RecordTable + (recordIndex * RawRecordSize);
            byte[] record = ReadMeasureMemory(recordAddress, length);

            // A short reply would leave byte 20 missing, so it is rejected before any indexing.
            if (record == null || (record.Length < length))
                throw new Exception("Das Status-Flag konnte nicht geladen werden.\r\nEs wurde keine Antwort empfangen");

            Debug.WriteLine(string.Format("D(0)={0:X2}  D(1)={1:X2}   D(2)={2:X2}  D(3)={3:X2}", (byte)84, (byte)82, (byte)69, (byte)67));
            // The first four bytes must equal the fixed tag bytes; otherwise the entry is treated
            // as invalid.
            if(record[0] != 0x54 || record[1] != 0x52 || record[2] != 0x45 || record[3] != 0x43)
                throw new Exception("Das Status-Flag konnte nicht geladen werden.\r\nUngültiges Format.");

            return record[RawRecordIndex_StatusFlag];
        }

        /// <summary>
        /// Startet Messung
        /// </summary>
        /// <param name="recordData">true oder false zur Messwerte direkt in den Datenlogger schreiben</param>
        /// <param name="enabledCalibration">true oder false zur aktivierung der Kalibrierung</param>
        /// <returns>true wenn der Befehl ausgeführt wurde, sonst false</returns>
        public override bool StartMeasure(bool recordData, bool enabledCalibration)
        {
            // Returns false instead of throwing: any communication error is logged and swallowed.
            bool result = false;

            try
            {
                if (recordData)
                {
                    // Storing mode sends the start-and-store command without a parameter, and
                    // enabledCalibration is not used in this branch.
                    bool? r = SendCmd(PreDatlogConst.OperationCode.CmdStartMeasureAndStore);
                    result = ((r.HasValue) && (r.Value)); 
                }
                else
                {
                    // Without storing, calibration goes out as a parameter byte: 1 when enabled, 0
                    // otherwise.
                    byte d = 0;
                    if (enabledCalibration)
                        d = 1;

                    // Only an explicit true from SendCmd makes the result true; null counts as
                    // failure.
                    bool? r = SendCmd(PreDatlogConst.OperationCode.CmdStartMeasureWithoutStore, d);
                    result = ((r.HasValue) && (r.Value)); 
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine("PreDatLog.StopTimer()");
                Debug.WriteLine(ex.ToString());

                result =  false;
            }

            return result;
        }

        /// <summary>
        /// Startet Messung ohne Kalibrierung
        /// </summary>
        /// <param name="recordData">true oder false zur Messwerte direkt in den Datenlogger schreiben</param>
        /// <returns>true wenn der Befehl ausgeführt wurde, sonst false</returns>
        public override bool StartMeasure(bool recordData)
        {
            // Same as the two-argument overload, except the without-store command is sent without
            // a calibration byte.
            bool result = false;

            try
            {
                if (recordData)
                {
                    bool? r = SendCmd(PreDatlogConst.OperationCode.CmdStartMeasureAndStore);
                    result = ((r.HasValue) && (r.Value)); 
                }
                else
                {
                    bool? r = SendCmd(PreDatlogConst.OperationCode.CmdStartMeasureWithoutStore);
                    result = ((r.HasValue) && (r.Value)); 
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine("PreDatLog.StopTimer()");
                Debug.WriteLine(ex.ToString());

                result =  false;
            }

            return result;
        }

        /// <summary>
        /// Stoppt Messung im Echtzeitmodus, und eine evtl. geladene Zeitkontrollierte Messung
        /// </summary>
        /// <returns>true wenn der Befehl ausgeführt wurde, sonst false</returns>
        public override bool StopMeasure()
        {
            // Delegates to StopTimer, so stopping a real-time measurement and a timed measurement
            // use one command.
            return StopTimer();
        }


        public override uint ReadRecordMeasureCount(uint recordIndex)
        {
            // Number of measurements stored in the record. The firmware-1 and firmware-2 package
            // loops use it as their stop condition.
            uint? result = ReadUInt32(PreDatlogConst.OperationCode.GetMeasureCount, recordIndex);
            if (result.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung (ReadRecordMeasureCount).", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetMeasureCount);

            return result.Value;
        }


        /// <summary>
        /// Liest die Messungen einer Messreihe aus dem Datenlogger.
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <param name="progressState">IProgressState Interface für ProgressBar-Anzeige</param>
        /// <returns>Messungen</returns>
        public override DataLoggerMeasurement[] ReadMeasurements(uint recordIndex, IProgressState progressState) 
        {
            // Firmware major below 2 takes the spline path. Major 2 and above takes the
            // direct-memory path from DirectMemorySupportVersion on, and the timestamped-package
            // path below it.
            if (this.FirmwareVersion.Major < 2)
                return ReadMeasurementsV1(recordIndex, progressState);
            else if (this.FirmwareVersion.Major >= 2)
            {
                if(VersionEx.Compare(FirmwareVersion, PreDatlogConst.SupportVersion.DirectMemorySupportVersion) >= 0)
                    return ReadMeasurementsV2DM(recordIndex, progressState);
                else
                    return ReadMeasurementsV2(recordIndex, progressState);
            }
            return new DataLoggerMeasurement[0];
        }

        /// <summary>
        /// Downloads a firmware-1 record package by package. It reads interval, start time and
        /// input code, obtains the spline matrix, then sends the first-package operation code once
        /// and the next-package code afterward until the stored count is reached. Timestamps are
        /// computed, not read: start + measurements so far * interval ms.
        /// </summary>
        protected virtual DataLoggerMeasurement[] ReadMeasurementsV1(uint recordIndex, IProgressState progressState)
        {
            SplineDataMatrix matrix = null;
            LinkedList<DataLoggerMeasurement> measurements = new LinkedList<DataLoggerMeasurement>();

            uint linkedMeasureCount;

			byte[] requestData = new byte[4];
			OperationCodeID cmdOpcId = PreDatlogConst.OperationCode.GetFirst_Record_MeasurePackage;

			#region Lesen der Messweise und des Zeitstempel
			uint interval;
			TELTAVIODateTime startTime;
			byte measureInputs;

            uint measurementIndex = 0;

            List<uint> rawPreasure = new List<uint>();

			// Laden des Messintervall & der Startzeit
            try
            {
                // Each preparation read is wrapped in DownloadMeasurementException naming the
                // step, so callers can tell which query failed.
                interval = ReadRecordInterval(recordIndex);
            }
            catch(Exception ex)
            {
                throw new DownloadMeasurementException(ex, DeviceTypeName, FirmwareVersion, "ReadRecordInterval(index)");
            }

            try
            {
                startTime = ReadRecordStartTime(recordIndex);
            }
            catch (Exception ex)
            {
                throw new DownloadMeasurementException(ex, DeviceTypeName, FirmwareVersion, "ReadRecordStartTime(index)");
            }

            try
            {
                measureInputs = ReadMeasureInputs(recordIndex);
            }
            catch (Exception ex)
            {
                throw new DownloadMeasurementException(ex, DeviceTypeName, FirmwareVersion, "ReadMeasureInputs(index)");
            }
			#endregion


            // Prüfen ob die Splinedaten bereits geladen wurden
            bool matrixFound = ((string.IsNullOrEmpty(SerialNumber) == false) && (pSplineDataMatrixItems.ContainsKey(SerialNumber)));
            // Matrix reuse needs a non-empty serial number. When a cached matrix exists, no spline
            // commands are sent at all.
            if (matrixFound == false)
            {
                try
                {
                    // A fresh matrix is always unloaded, so the IsLoaded test always passes and
                    // the download runs. The matrix is cached only after ReadSplinDataMatrix has
                    // succeeded.
                    matrix = new SplineDataMatrix();
                    if (matrix.IsLoaded == false)
                    {
                        ReadSplinDataMatrix(matrix);
                    }
                    pSplineDataMatrixItems.Add(SerialNumber, matrix);
                }
                catch (Exception ex)
                {
                    // A spline download failure aborts the whole record download before any
                    // package is requested.
                    throw new DownloadMeasurementException(ex, DeviceTypeName, FirmwareVersion, "ReadSplinDataMatrix(SplineDataMatrix)");
                }
            }
            else
            {
                // The cached matrix is shared by every instance that talks to a logger with this
                // serial number.
                matrix = pSplineDataMatrixItems[SerialNumber];
            }


            #region Messungen herunterladen
            try
            {
                // The stored measurement count is the loop bound. A record with count 0 sends no
                // package request at all.
                linkedMeasureCount = ReadRecordMeasureCount(recordIndex);
            }
            catch(Exception ex)
            {
                throw new DownloadMeasurementException(ex, DeviceTypeName, FirmwareVersion, "ReadRecordMeasureCount(index)");
            }

            // The record index is encoded once, and the same 4-byte request goes with every
            // package query.
            TELTAVIOConverter.EncodeUInt32(recordIndex, requestData, 0);
            // The bound is checked once per package, so every row of the last package is kept even
            // if the result then holds more entries than the stored count.
            while (measurements.Count < linkedMeasureCount)
            {
                DataLoggerCommand desiredData = null;
                int tryCounter = 0;

                // Retries only when SendQuery returns null, waiting 1 s each time, at most
                // maximumTryRead times. An exception from SendQuery ends the download immediately.
                while ((tryCounter < maximumTryRead) && (desiredData == null))
                {
                    try
                    {
                        desiredData = SendQuery(cmdOpcId, requestData);
                    }
                    catch (Exception ex)
                    {
                        throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId);
                    }

                    if (desiredData == null)
                    {
                        Thread.Sleep(1000);
                        Debug.WriteLine(string.Format( "Download der Messung {0} fehlgeschlagen Versuch={1}.", measurements.Count, tryCounter));
                    }
                    tryCounter++;

                }

                // After all attempts returned null, the download fails with NoAnswerReceived and
                // the measurements collected so far are discarded.
                if (desiredData == null)
                {
                    throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, cmdOpcId);
                }

                if (desiredData.PackageType == 0x15)
                {
                    throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, cmdOpcId, desiredData);
                }

                if (desiredData.OperationCode.OPC != cmdOpcId.OPC)
                {
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId, desiredData);
                }
                // Switched only after a valid reply, so every package after the first is requested
                // with the next-package code.
                cmdOpcId = PreDatlogConst.OperationCode.GetNext_Record_MeasurePackage;


                // The payload is cast to a byte array. Its length decides how many whole rows this
                // package holds.
                byte[] packageData = (byte[])desiredData.Data;


                // The input code fixes the row size: 0 gives 2 bytes, 1 and 2 give 4, 3 and 4 give
                // 6, 5 gives 8 and 6 gives 10. Rows are parsed until less than one row remains,
                // and leftover bytes are dropped.
                switch (measureInputs)
                {
                    case 0x00:
                        {
                            const int packageLength = 2;

                            // A package shorter than one row is an error, even when earlier
                            // packages succeeded.
                            if (packageData.Length < packageLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + packageLength <= packageData.Length)
                            {
                                // Temperature is a big-endian 16-bit count in tenths. For example,
                                // bytes 0x01 0x2C give 300 / 10 = 30.0. The value is unsigned, so
                                // it never comes out negative.
                                float temperature = ((packageData[offset] << 8) + packageData[offset + 1]) / 10.0f;

                                // Timestamp = start + Count * interval ms; for example, interval
                                // 2000 with 3 earlier measurements gives start + 6000. The product
                                // is a long, and Convert.ToUInt32 throws OverflowException once it
                                // passes uint.MaxValue.
                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, startTime.AddMillisecond(Convert.ToUInt32(measurements.Count * interval)), null, temperature);
                                measurementIndex++;
                                measurements.AddLast(m);

                                // Progress advances once per measurement, and only when a progress
                                // step is present.
                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();

                                offset += packageLength;
                            }

                            break;
                        }
                    case 0x01:
                        {
                            const int packageLength = 4;

                            if (packageData.Length < packageLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + packageLength <= packageData.Length)
                            {
                                // Pressure rows hold two big-endian 16-bit raw values.
                                // EncodePreasureV1 turns them into one value through the spline
                                // matrix.
                                float preasure = EncodePreasureV1(packageData, offset, matrix);
                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, startTime.AddMillisecond(Convert.ToUInt32(measurements.Count * interval)), preasure, null);
                                measurementIndex++;
                                measurements.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();

                                offset += packageLength;
                            }

                            break;
                        }
                    case 0x02:
                        {
                            const int packageLength = 4;

                            if (packageData.Length < packageLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + packageLength <= packageData.Length)
                            {
                                // The pulse counter is a big-endian 32-bit value assembled by hand
                                // from four bytes.
                                UInt32 pulse = (UInt32)packageData[offset] << 24 | (UInt32)packageData[offset + 1] << 16 | (UInt32)packageData[offset + 2] << 8 | packageData[offset + 3];

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, startTime.AddMillisecond(Convert.ToUInt32(measurements.Count * interval)), null, null, pulse);
                                measurementIndex++;
                                measurements.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();

                                offset += packageLength;
                            }

                            break;
                        }
                    case 0x03:
                        {
                            const int packageLength = 6;

                            if (packageData.Length < packageLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + packageLength <= packageData.Length)
                            {
                                float preasure = EncodePreasureV1(packageData, offset, matrix);
                                // In code 3 rows the temperature follows the 4 pressure bytes, at
                                // offset 4..5.
                                float temperature = ((packageData[offset + 4] << 8) + packageData[offset + 5]) / 10.0f;

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, startTime.AddMillisecond(Convert.ToUInt32(measurements.Count * interval)), preasure, temperature, null);
                                measurementIndex++;
                                measurements.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();

                                offset += packageLength;
                            }

                            break;
                        }
                    case 0x04:
                        {
                            const int packageLength = 6;

                            if (packageData.Length < packageLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + packageLength <= packageData.Length)
                            {
                                int index = 0;
                                // Code 4 rows: temperature in bytes 0..1, pulse in bytes 2..5.
                                float temperature = ((packageData[offset + index] << 8) + packageData[offset + index + 1]) / 10.0f;
                                index += 2;
                                UInt32 pulse = (UInt32)packageData[offset + index] << 24 | (UInt32)packageData[offset + index + 1] << 16 | (UInt32)packageData[offset + index + 2] << 8 | packageData[offset + index + 3];


                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, startTime.AddMillisecond(Convert.ToUInt32(measurements.Count * interval)), null, temperature, pulse);
                                measurementIndex++;
                                measurements.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();

                                offset += packageLength;
                            }

                            break;
                        }

                    case 0x05:
                        {
                            const int packageLength = 8;

                            if (packageData.Length < packageLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + packageLength <= packageData.Length)
                            {
                                int index = 0;
                                float preasure = EncodePreasureV1(packageData, offset, matrix);
                                index += 4; // pressure
                                // Code 5 rows: the pulse follows the four pressure bytes, in bytes
                                // 4..7.
                                UInt32 pulse = (UInt32)packageData[offset + index] << 24 | (UInt32)packageData[offset + index + 1] << 16 | (UInt32)packageData[offset + index + 2] << 8 | packageData[offset + index + 3];

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, startTime.AddMillisecond(Convert.ToUInt32(measurements.Count * interval)), preasure, null, pulse);
                                measurementIndex++;
                                measurements.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();

                                offset += packageLength;
                            }

                            break;
                        }
                    case 0x06:
                        {
                            const int packageLength = 10;

                            if (packageData.Length < packageLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + packageLength <= packageData.Length)
                            {
                                int index = 0;
                                // Code 6 rows: pressure in bytes 0..3, temperature in 4..5, pulse
                                // in 6..9.
                                float preasure = EncodePreasureV1(packageData, offset, matrix);
                                index += 4;

                                float temperature = ((packageData[index + offset] << 8) + packageData[index + offset + 1]) / 10.0f;
                                index += 2;

                                UInt32 pulse = (UInt32)packageData[index + offset] << 24 | (UInt32)packageData[index + offset + 1] << 16 | (UInt32)packageData[index + offset + 2] << 8 | packageData[index + offset + 3];

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, startTime.AddMillisecond(Convert.ToUInt32(measurements.Count * interval)), preasure, temperature, pulse);
                                measurementIndex++;
                                measurements.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();

                                offset += packageLength;
                            }

                            break;
                        }

                    default:
                        {
                            // Codes above 6 are rejected as not supported, but only after the
                            // first package has been fetched.
                            throw new DataLoggerCmdException(
                                string.Format("Die Messeingangseinstellungen {0:X2} werden nicht unterstützt.", measureInputs),
                                DataLoggerCmdException.CommandErrorKind.NotSupported,
                                cmdOpcId, desiredData
                                );
                        }
                }

                // Fixed 100 ms pause between package requests.
                Thread.Sleep(100);
            }
            #endregion

            // The linked list is copied into an array in download order.
            DataLoggerMeasurement[] result = new DataLoggerMeasurement[measurements.Count];
            measurements.CopyTo(result, 0);

            return result;
        }

        /// <summary>
        /// Downloads a record from firmware 2 below DirectMemorySupportVersion. It uses the same
        /// first/next package protocol as ReadMeasurementsV1 but without retries or spline data,
        /// and each row starts with a 6-byte device timestamp instead of a computed one.
        /// </summary>
        protected virtual DataLoggerMeasurement[] ReadMeasurementsV2(uint recordIndex, IProgressState progressState)
        {
            LinkedList<DataLoggerMeasurement> measurementList = new LinkedList<DataLoggerMeasurement>();
            uint linkedMeasureCount;

            byte[] requestData = new byte[4];
            OperationCodeID cmdOpcId = PreDatlogConst.OperationCode.GetFirst_Record_MeasurePackage;

            uint interval;
            TELTAVIODateTime startTime;
            byte measureInputs;

            uint measurementIndex = 0;

            List<uint> rawPreasure = new List<uint>();

            // Laden des Messintervall & der Startzeit
            interval = ReadRecordInterval(recordIndex);
            startTime = ReadRecordStartTime(recordIndex);

            measureInputs = ReadMeasureInputs(recordIndex);
            // Unlike ReadMeasurementsV1, errors in these preparation reads propagate unwrapped.
            // The interval and start time read above are not used by the row decoding below.
            linkedMeasureCount = ReadRecordMeasureCount(recordIndex);

            TELTAVIOConverter.EncodeUInt32(recordIndex, requestData, 0);
            while (measurementList.Count < linkedMeasureCount)
            {
                DataLoggerCommand responseCmd = null;
              
                try
                {
                    // No retry here: a thrown exception or a null reply aborts the download.
                    responseCmd = SendQuery(cmdOpcId, requestData);
                }
                catch (Exception ex)
                {
                    throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId);
                }

                if (responseCmd == null)
                {
                    throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, cmdOpcId);
                }

                if (responseCmd.PackageType == 0x15)
                {
                    throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, cmdOpcId, responseCmd);
                }

                if (responseCmd.OperationCode.OPC != cmdOpcId.OPC)
                {
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId, responseCmd);
                }

                // After the first accepted package every request uses the next-package code with
                // the same record index.
                cmdOpcId = PreDatlogConst.OperationCode.GetNext_Record_MeasurePackage;

                byte[] data = (byte[])responseCmd.Data;

                // Every package is dumped as hex to the debug output before parsing.
                Debug.WriteLine("[PreDatLog.ReadMeasurements] ");
                foreach (byte b in data)
                {
                    Debug.Write(string.Format(" {0:X2}", b));
                }
                Debug.WriteLine("");
                Debug.WriteLine("measureCount = " + linkedMeasureCount);

                // Row size is 6 timestamp bytes plus the channel bytes: temperature 2, pressure 4,
                // pulse 4. For example, code 6 gives 6 + 4 + 2 + 4 = 16.
                int rowLength = 0;
                switch (measureInputs)
                {
                    case 0:
                        rowLength = 8;
                        break;
                    case 1:
                        rowLength = 10;
                        break;
                    case 2:
                        rowLength = 10;
                        break;
                    case 3:
                        rowLength = 12;
                        break;
                    case 4:
                        rowLength = 12;
                        break;
                    case 5:
                        rowLength = 14;
                        break;
                    case 6:
                        rowLength = 16;
                        break;
                }

                // A code outside 0..6 leaves rowLength at 0 and throws before any row is parsed.
                if (rowLength == 0)
                {
                    throw new System.Exception("Die Messeingangseistellung konnte nicht ausgewertet werden.");
                }

                switch (measureInputs)
                {
                    case 0x00:
                        {
                            int index = 0;
                            // For code 0 a short package always throws, even after earlier
                            // packages have succeeded.
                            if (data.Length < rowLength)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, responseCmd
                                    );
                            }

                            // Whole rows only; a trailing fragment shorter than 8 bytes is
                            // ignored.
                            while (index + rowLength <= data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                // Temperature is decoded with DecodeUInt16BW in tenths. If that
                                // lies outside -200..500, the same two bytes are decoded with
                                // DecodeUInt16, and that result is used when it falls strictly
                                // inside the range. For example, 1126.5 from the first decode is
                                // replaced if the second gives 30.0.
                                float temprature = TELTAVIOConverter.DecodeUInt16BW(data, index);
                                temprature /= 10.0f;
                                if ((temprature > 500)
                                    || (temprature < -200))
                                {
                                    float backup = TELTAVIOConverter.DecodeUInt16(data, index);
                                    backup /= 10.0f;

                                    if ((backup < 500)
                                        && (backup > -200))
                                    {
                                        temprature = backup;
                                    }
                                }
                                index += 2;



                                // The timestamp comes from the row itself, so gaps in the device's
                                // recording show up as gaps in time.
                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, null, temprature);
                                measurementIndex++;
                                measurementList.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();
                            }

                            break;
                        }

                    case 0x01:
                        {
                            int index = 0;
                            if (data.Length < rowLength)
                            {
                                // A short package with nothing downloaded yet is a protocol error.
                                // With earlier measurements present, IncompleateDownloadException
                                // carries those measurements plus the received and expected
                                // counts.
                                if (measurementList.Count == 0)
                                {
                                    throw new DataLoggerCmdException(
                                        "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                        DataLoggerCmdException.CommandErrorKind.Unknown,
                                        cmdOpcId, responseCmd
                                        );
                                }
                                else
                                {
                                    DataLoggerMeasurement[] res = new DataLoggerMeasurement[measurementList.Count];
                                    measurementList.CopyTo(res, 0);
                                    throw new IncompleateDownloadException(DeviceTypeName, FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (uint)measurementList.Count, linkedMeasureCount, res);
                                }
                            }

                            while (index + rowLength <= data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                System.Diagnostics.Debug.Write(string.Format("{0:X2} {1:X2} {2:X2} {3:X2} ", data[index + 0], data[index + 1], data[index + 2], data[index + 3]));
                                System.Diagnostics.Debug.WriteLine("");
                                // Firmware 2 sends pressure as a finished single-precision value,
                                // so no spline conversion is needed.
                                float preasure = TELTAVIOConverter.DecodeSingle(data, index);
                                index += 4;

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, preasure, null);
                                measurementIndex++;
                                measurementList.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();
                            }

                            break;
                        }

                    case 0x02:
                        {
                            int index = 0;
                            if (data.Length < rowLength)
                            {
                                if (measurementList.Count == 0)
                                {
                                    throw new DataLoggerCmdException(
                                        "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                        DataLoggerCmdException.CommandErrorKind.Unknown,
                                        cmdOpcId, responseCmd
                                        );
                                }
                                else
                                {
                                    DataLoggerMeasurement[] res = new DataLoggerMeasurement[measurementList.Count];
                                    measurementList.CopyTo(res, 0);
                                    throw new IncompleateDownloadException(DeviceTypeName, FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (uint)measurementList.Count, linkedMeasureCount, res);
                                }
                            }

                            while (index + rowLength <= data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                // Code 2 rows: timestamp, then the 4-byte pulse counter.
                                UInt32 pulse = TELTAVIOConverter.DecodeUInt32(data, index);
                                index += 4;
                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, null, null, pulse);
                                measurementIndex++;
                                measurementList.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();
                            }

                            break;
                        }
                    case 0x03:
                        {
                            int index = 0;
                            if (data.Length < rowLength)
                            {
                                if (measurementList.Count == 0)
                                {
                                    throw new DataLoggerCmdException(
                                        "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                        DataLoggerCmdException.CommandErrorKind.Unknown,
                                        cmdOpcId, responseCmd
                                        );
                                }
                                else
                                {
                                    DataLoggerMeasurement[] res = new DataLoggerMeasurement[measurementList.Count];
                                    measurementList.CopyTo(res, 0);
                                    throw new IncompleateDownloadException(DeviceTypeName, FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (uint)measurementList.Count, linkedMeasureCount, res);
                                }
                            }

                            while (index + rowLength <= data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                // Code 3 rows: timestamp, 4-byte pressure, then 2-byte temperature
                                // with the range fallback.
                                float preasure = TELTAVIOConverter.DecodeSingle(data, index);
                                index += 4;

                                float temprature = TELTAVIOConverter.DecodeUInt16BW(data, index);
                                temprature /= 10.0f;
                                if ((temprature > 500)
                                    || (temprature < -200))
                                {
                                    float backup = TELTAVIOConverter.DecodeUInt16(data, index);
                                    backup /= 10.0f;

                                    if ((backup < 500)
                                        && (backup > -200))
                                    {
                                        temprature = backup;
                                    }
                                }

                                index += 2;


                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, preasure, temprature);
                                measurementIndex++;
                                measurementList.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();
                            }

                            break;
                        }
                    case 0x04:
                        {
                            int index = 0;
                            if (data.Length < rowLength)
                            {
                                if (measurementList.Count == 0)
                                {
                                    throw new DataLoggerCmdException(
                                        "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                        DataLoggerCmdException.CommandErrorKind.Unknown,
                                        cmdOpcId, responseCmd
                                        );
                                }
                                else
                                {
                                    DataLoggerMeasurement[] res = new DataLoggerMeasurement[measurementList.Count];
                                    measurementList.CopyTo(res, 0);
                                    throw new IncompleateDownloadException(DeviceTypeName, FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (uint)measurementList.Count, linkedMeasureCount, res);
                                }
                            }

                            while (index + rowLength <= data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                // Code 4 rows: temperature with the same range fallback, then the
                                // pulse counter.
                                float temprature = TELTAVIOConverter.DecodeUInt16BW(data, index);
                                temprature /= 10.0f;
                                if ((temprature > 500)
                                    || (temprature < -200))
                                {
                                    float backup = TELTAVIOConverter.DecodeUInt16(data, index);
                                    backup /= 10.0f;

                                    if ((backup < 500)
                                        && (backup > -200))
                                    {
                                        temprature = backup;
                                    }
                                }
                                index += 2;

                                UInt32 pulse = TELTAVIOConverter.DecodeUInt32(data, index);
                                index += 4;

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, null, temprature, pulse);
                                measurementIndex++;
                                measurementList.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();
                            }

                            break;
                        }
                    case 0x05:
                        {
                            int index = 0;
                            if (data.Length < rowLength)
                            {
                                if (measurementList.Count == 0)
                                {
                                    throw new DataLoggerCmdException(
                                        "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                        DataLoggerCmdException.CommandErrorKind.Unknown,
                                        cmdOpcId, responseCmd
                                        );
                                }
                                else
                                {
                                    DataLoggerMeasurement[] res = new DataLoggerMeasurement[measurementList.Count];
                                    measurementList.CopyTo(res, 0);
                                    throw new IncompleateDownloadException(DeviceTypeName, FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (uint)measurementList.Count, linkedMeasureCount, res);
                                }
                            }

                            while (index + rowLength <= data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                // Code 5 rows: pressure, then the pulse counter, with no
                                // temperature bytes.
                                float preasure = TELTAVIOConverter.DecodeSingle(data, index);
                                index += 4;

                                UInt32 pulse = TELTAVIOConverter.DecodeUInt32(data, index);
                                index += 4;

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, preasure, null, pulse);
                                measurementIndex++;
                                measurementList.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();
                            }

                            break;
                        }
                    case 0x06:
                        {
                            int index = 0;
                            if (data.Length < rowLength)
                            {
                                if (measurementList.Count == 0)
                                {
                                    throw new DataLoggerCmdException(
                                        "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                        DataLoggerCmdException.CommandErrorKind.Unknown,
                                        cmdOpcId, responseCmd
                                        );
                                }
                                else
                                {
                                    DataLoggerMeasurement[] res = new DataLoggerMeasurement[measurementList.Count];
                                    measurementList.CopyTo(res, 0);
                                    throw new IncompleateDownloadException(DeviceTypeName, FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (uint)measurementList.Count, linkedMeasureCount, res);
                                }
                            }

                            while (index + rowLength <= data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                // Code 6 rows combine all three channels in the order pressure,
                                // temperature, pulse.
                                float preasure = TELTAVIOConverter.DecodeSingle(data, index);
                                index += 4;

                                float temprature = TELTAVIOConverter.DecodeUInt16BW(data, index);
                                temprature /= 10.0f;
                                if ((temprature > 500)
                                    || (temprature < -200))
                                {
                                    float backup = TELTAVIOConverter.DecodeUInt16(data, index);
                                    backup /= 10.0f;

                                    if ((backup < 500)
                                        && (backup > -200))
                                    {
                                        temprature = backup;
                                    }
                                }
                                index += 2;

                                UInt32 pulse = TELTAVIOConverter.DecodeUInt32(data, index);
                                index += 4;

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, preasure, temprature, pulse);
                                measurementIndex++;
                                measurementList.AddLast(m);

                                if ((progressState != null) && (progressState.ActualProgressStep != null))
                                    progressState.ActualProgressStep.NextStep();
                            }

                            break;
                        }
                    default:
                        {
                            throw new DataLoggerCmdException(
                                string.Format("Die Messeingangseinstellungen {0:X2} wird nicht unterstützt.", measureInputs),
                                DataLoggerCmdException.CommandErrorKind.NotSupported,
                                cmdOpcId, responseCmd
                                );
                        }
                }
            }




            Debug.WriteLine("Heruntergeladene Druckwerte:");
            for (int i = 0; i < rawPreasure.Count; i++)
            {
                byte[] dd = new byte[4];
                dd[0] = (byte)((rawPreasure[i] & 0xFF) >> 24);
                dd[1] = (byte)((rawPreasure[i] & 0xFF) >> 16);
                dd[2] = (byte)((rawPreasure[i] & 0xFF) >> 8);
                dd[3] = (byte)(rawPreasure[i] & 0xFF);

                var data = dd;
                float f = TELTAVIOConverter.DecodeSingle(data, 0);
                float fs = TELTAVIOConverter.DecodeRWSingle(data, 0);

                Debug.Write(string.Format("{0}:  ${1:X8} #{1}  Single: {2}  SingleRW: {3}", i, rawPreasure[i], f, fs));
                Debug.WriteLine("");
            }

            DataLoggerMeasurement[] result = new DataLoggerMeasurement[measurementList.Count];
            measurementList.CopyTo(result, 0);

            return result;
        }

		/// <summary>
		/// Direct-memory download. It gathers record metadata and the hardware calibration, unlocks
		/// memory, copies the record's raw bytes block by block into a temporary file, then decodes
		/// the file with ReadMeasurementsFromFileV2DM. Memory is relocked in the outer finally and
		/// the temporary file deleted in the inner one, whether the download succeeds or fails.
		/// </summary>
		protected virtual DataLoggerMeasurement[] ReadMeasurementsV2DM(uint recordIndex, IProgressState progressState)
		{
            DataLoggerMeasurement[] measureResult = null;
			uint linkedMeasureCount;

			byte[] requestData = new byte[4];

			uint interval;
			TELTAVIODateTime startTime;

            int rowLength, usedMeasureInputsSize;

			//aufzeichnugsblock info
			UInt32 measureStorageStart;
			UInt32 measureStorageSize;
			byte measureInputs;
			
			//config data
			HardwareConfigData hcd = new HardwareConfigData();
            // Stays empty until GetTempFileName runs, so the cleanup only touches a file that was
            // actually created.
            string tempDLLFileName = string.Empty;
            float tempProzent;

            // Stays 0 when the firmware predates the absolute-offset command or when the read
            // fails.
            float absoluteSensorOffset = 0f;

            try
            {
                #region Lesen aller notwendigen Info's für die Messdaten-Extrahierung
                interval = ReadRecordInterval(recordIndex);
                startTime = ReadRecordStartTime(recordIndex);

                TELTAVIOConverter.EncodeUInt32(recordIndex, requestData, 0);
                // The offset is read before unlocking. ReadRecordAbsoluteSensorOffset does not
                // throw; it falls back to 0.
                absoluteSensorOffset = ReadRecordAbsoluteSensorOffset(recordIndex);

                // The unlock must come before ReadMemoryRecordPosition and the memory reads. If it
                // throws, the outer finally still calls LockMemory.
                UnlockMemory(DeveloperPassword);
                // Returns the start address, the stored byte count and the input code. Here the
                // code comes from the memory query, not from ReadMeasureInputs.
                ReadMemoryRecordPosition(recordIndex, out measureStorageStart, out measureStorageSize, out measureInputs);
                Debug.WriteLine(string.Format("[PreDatLog.ReadMeasurementsV2DM] recordIndex={0} address={1:X8} mem_length={2}", recordIndex, measureStorageStart, measureStorageSize));
                Thread.Sleep(5);

                // Sensor types, value and ADC ranges and the pressure offset are collected into
                // hcd. The file decoder can then convert raw counts without further device
                // traffic.
                ReadDeviceConfig(out hcd.preassureSensorType, out hcd.temperatureSensorType, out hcd.preasureOffset, out hcd.preasureValueBegin, out hcd.preasureValueEnd, out hcd.preasureADCBegin, out hcd.preasureADCEnd, out hcd.temperatureValueBegin, out hcd.temperatureValueEnd, out hcd.temperatureADCBegin, out hcd.temperatureADCEnd, out hcd.pcvEnabled, out hcd.pcvCount);
                // Correction items are read only when enabled; otherwise an empty array keeps
                // pcv_Items non-null for EncodeRawPressure.
                if (hcd.pcvEnabled)
                {
                    hcd.pcv_Items = ReadPCVItems(0, hcd.pcvCount);
                }
                else
                {
                    hcd.pcv_Items = new PreasureCalibrationItem[] { };
                }

                // Raw stored row sizes, without timestamps: temperature or pressure alone is 2
                // bytes, temperature plus pressure is 4, codes 2, 4 and 5 are 6, and code 6 is 8.
                rowLength = 0;
                switch (measureInputs)
                {
                    case 0x00:
                        rowLength = 2;
                        break;
                    case 0x01:
                        rowLength = 2;
                        break;
                    case 0x02:
                        rowLength = 6;
                        break;
                    case 0x03:
                        rowLength = 4;
                        break;
                    case 0x04:
                        rowLength = 6;
                        break;
                    case 0x05:
                        rowLength = 6;
                        break;
                    case 0x06:
                        rowLength = 8;
                        break;
                }

                // Any code outside 0..6 stops the download before a byte is read.
                if (rowLength == 0)
                {
                    throw new Exception("Die Messeingangseistellung konnte nicht ausgewertet werden.");
                }

                // Row count = byte length / row size, and the byte length must be an exact
                // multiple. Example: 1000 bytes with 6-byte rows gives 166 rows = 996 bytes, which
                // does not match and throws; 996 bytes would pass.
                linkedMeasureCount = (UInt32)(measureStorageSize / rowLength);
                usedMeasureInputsSize = (int)(linkedMeasureCount * rowLength);

                //Messwerte sind nicht teilbar durch Measureeinstellungen: -> Fehler
                if (usedMeasureInputsSize != measureStorageSize)
                {
                    throw new DataLoggerCmdException(
                        "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nDie Einstellung für die aktivierten Messeingänge ist Fehlerhaft.",
                        DataLoggerCmdException.CommandErrorKind.Unknown,
                        PreDatlogConst.OperationCode.GetMemoryRecordPosition
                        );
                }
                #endregion

                #region download measurs
                try
                {
                    // The initial 512 is replaced at once by ReadMaximumMemoryBlockSize, which
                    // itself returns 512 for firmware below 2.0.36.0.
                    UInt32 linesPerDownloadstep = 512;
                    UInt32 bytesLeft = measureStorageSize;
                    UInt32 downloadStepCount;
                    linesPerDownloadstep = ReadMaximumMemoryBlockSize();
                    Debug.WriteLine(string.Format("[PreDatLog.ReadMeasurementsV2DM] MaximumMemoryBlockSize={0}", linesPerDownloadstep));

                    // GetTempFileName creates an empty file, and the cleanup below deletes it on
                    // every exit path.
                    tempDLLFileName = System.IO.Path.GetTempFileName();
                    // The block count rounds up: 1000 bytes in 512-byte blocks is one full block
                    // plus a 488-byte remainder, so 2 steps. A block size of 0 would throw
                    // DivideByZeroException here.
                    downloadStepCount = (bytesLeft / linesPerDownloadstep);
                    if ((bytesLeft % linesPerDownloadstep) != 0)
                        downloadStepCount++;

                    tempProzent = downloadStepCount;
                    // progressState is used here without a null check, so this path needs a
                    // non-null progress object.
                    progressState.SetMaximumStep("DownloadMeasurementData", tempProzent);
                    progressState.SetProgressStep("DownloadMeasurementData");


                    Debug.WriteLine("PreDatLog Messungen Download");
                    Debug.WriteLine(string.Format("Gesamtgröße des Speichers {0}", bytesLeft));
                    Debug.WriteLine(string.Format("Anzahl der Blöcke von {0} bis {1}", progressState.ActualProgressStep.ActualStep, progressState.ActualProgressStep.MaximumStep));
                    // OpenOrCreate on the fresh empty temp file writes from its start.
                    using (System.IO.FileStream fs = new System.IO.FileStream(tempDLLFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                    {
                        // The pause before each read grows with the block count: 10 ms below 100
                        // blocks, 20 ms from 100, 30 ms from 250 and 40 ms from 500. Every 50th
                        // read attempt waits 400 ms instead.
                        int pauseLength = 10;
                        int longPauseLength = 400;
                        int pauseActualCounter = 0;
                        const int tryPauses = 50;
                        if (downloadStepCount >= 500)
                        {
                            pauseLength = 40;
                        }
                        else if (downloadStepCount >= 250)
                        {
                            pauseLength = 30;
                        }
                        else if (downloadStepCount >= 100)
                        {
                            pauseLength = 20;
                        }

                        while (bytesLeft > 0)
                        {
                            ushort bytesToLoad;
                            // The last block shrinks to the remaining bytes, for example 488 of
                            // 1000. The cast to ushort keeps only the low 16 bits of a block size
                            // above 65535.
                            if (bytesLeft < linesPerDownloadstep)
                            {
                                bytesToLoad = (ushort)bytesLeft;
                            }
                            else
                            {
                                bytesToLoad = (ushort)linesPerDownloadstep;
                            }

                            byte[] tmpData = null;
                            bool bReadOk = false;
                            // Each block gets five attempts. The address and remaining count
                            // advance only after a successful read, so a retry re-reads the same
                            // block.
                            int tryCounter = 5;
                            while (!bReadOk && (tryCounter > 0))
                            {
                                try
                                {
                                    pauseActualCounter++;
                                    if (pauseActualCounter >= tryPauses)
                                    {
                                        Thread.Sleep(longPauseLength);
                                        pauseActualCounter = 0;
                                    }
                                    else
                                    {
                                        Thread.Sleep(pauseLength);
                                    }

                                    // Address, remaining count and success flag are updated only
                                    // after ReadMeasureMemory returned, so a throwing read leaves
                                    // all three unchanged.
                                    tmpData = ReadMeasureMemory(measureStorageStart, bytesToLoad);
                                    measureStorageStart += bytesToLoad;
                                    bytesLeft -= bytesToLoad;
                                    bReadOk = true;

                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Debug.WriteLine(string.Format("PreDatLog ReadMemory Error Versuch {0}", 5 - tryCounter));
                                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                                    tryCounter--;
                                    // After the fifth failure, the original error is rethrown if
                                    // nothing has been written yet. Otherwise the bytes saved so
                                    // far are decoded and returned inside
                                    // IncompleateDownloadException.
                                    if (tryCounter <= 0)
                                    {
                                        // The file length is taken before closing, because the
                                        // partial decode reopens the file by path.
                                        long pos = fs.Length;
                                        fs.Flush();
                                        fs.Close();

                                        if (pos == 0)
                                            throw;

                                        measureResult = ReadMeasurementsFromFileV2DM(tempDLLFileName, rowLength, startTime, interval, measureInputs, hcd, absoluteSensorOffset, progressState);

                                        throw new IncompleateDownloadException(DeviceTypeName, FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (uint) measureResult.Length, linkedMeasureCount, measureResult);
                                    }

                                    // Pause einlegen falls lesen nicht möglich war.
                                    Thread.Sleep(600);

                                    // After a failed read the local buffers are reset and, on
                                    // firmware that supports it, the device buffers too. A failure
                                    // of the device reset is only logged.
                                    ResetBuffers();
                                    try
                                    {
                                        ResetDeviceBuffers();
                                    }
                                    catch (Exception ex1)
                                    {
                                        System.Diagnostics.Debug.WriteLine(string.Format("Fehler beim löschen der PreDatLogBuffers.\r\n {0}", ex1));
                                    }
                                }
                            }

                            // Each block is appended and flushed, so the partial-download path
                            // sees everything received so far.
                            if (tmpData != null)
                            {
                                fs.Write(tmpData, 0, tmpData.Length);
                                fs.Flush();
                            }

                            Thread.Sleep(5);

                            // One progress step per block, matching the maximum set from
                            // downloadStepCount.
                            progressState.ActualProgressStep.NextStep();
                        }
                        fs.Flush();
                        fs.Close();

                        // The download step is marked finished before the decode step replaces it.
                        if ((progressState != null) && (progressState.ActualProgressStep != null))
                        {
                            progressState.SetFinishActualProgressStep("DownloadMeasurementData");
                            progressState.SetProgressStep("DownloadMeasurementData");
                            Thread.Sleep(100);
                        }
                    }

                    // The file is complete here and is decoded into the final measurement array.
                    measureResult = ReadMeasurementsFromFileV2DM(tempDLLFileName, rowLength, startTime, interval, measureInputs, hcd, absoluteSensorOffset, progressState);
                }
                finally
                {
                    // The temporary file is deleted on success and on failure alike.
                    if (!string.IsNullOrEmpty(tempDLLFileName) && System.IO.File.Exists(tempDLLFileName))
                    {
                        System.IO.File.Delete(tempDLLFileName);
                    }
                }
                #endregion
            }
            finally
            {
                try
                {
                    // Short pause before relocking. A locking error is only logged, so it cannot
                    // hide the result or the original exception.
                    Thread.Sleep(50);
                    LockMemory();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("[PreDatLock ReadMeasurementV2DM] Fehler beim Aufruf von LockMemory\r\n{0}", ex));
                }
            }
            
			return measureResult;
		}

        /// <summary>
        /// Decodes raw stored rows from the temporary file. The row count is file length /
        /// rowLength, so a partial trailing row is dropped, and each row is read into an 8-byte
        /// buffer. Timestamps are start + index * interval ms. Raw temperature and pressure counts
        /// go through EncodeRawTemperature and EncodeRawPressure with the hardware configuration;
        /// pulse values are copied.
        /// </summary>
        private DataLoggerMeasurement[] ReadMeasurementsFromFileV2DM(string path, int rowLength, TELTAVIODateTime startTime, uint measurementInterval, byte measureInputs, HardwareConfigData hcd, float absoluteSensorOffset, IProgressState progressState)
        {
            DataLoggerMeasurement[] measurements = null;
            uint index = 0;

            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // Example: a 998-byte file with 6-byte rows yields 166 rows; the last 2 bytes
                    // are ignored.
                    int linkedMeasureCount = (int)(fs.Length / rowLength);
                    byte[] buffer;

                    // The progress maximum switches from blocks to rows, and the step is reset so
                    // it counts from zero again.
                    progressState.SetMaximumStep("DownloadMeasurements", linkedMeasureCount);

                    progressState.ResetActualProgressStep("DownloadMeasurements");
                    progressState.SetProgressStep("DownloadMeasurements");

                    Debug.WriteLine(string.Format("[ReadMeasurementsFromFileV2DM] measureCount={0}", linkedMeasureCount));
                    measurements = new DataLoggerMeasurement[linkedMeasureCount];
                    // 8 bytes covers the longest row, code 6, and the buffer is reused for every
                    // row.
                    buffer = new byte[8];
                    index = 0;
                    int counter = 0;

                    while (counter < linkedMeasureCount)
                    {
                        fs.Read(buffer, 0, rowLength);
                        // index * measurementInterval is a uint product and wraps past
                        // uint.MaxValue in the default unchecked context. Example: interval 2000
                        // and index 5 give start + 10000 ms.
                        TELTAVIODateTime dt = startTime.AddMillisecond(index * measurementInterval);

                        switch (measureInputs)
                        {
                            case 0x00:
                                {
                                    // Code 0: raw temperature in bytes 0..1, converted with the
                                    // temperature sensor type and value/ADC ranges.
                                    float temprature = TELTAVIOConverter.EncodeRawTemperature(buffer, 0,
                                        hcd.temperatureSensorType,
                                        hcd.temperatureValueBegin, hcd.temperatureValueEnd,
                                        hcd.temperatureADCBegin, hcd.temperatureADCEnd
                                    );
                                    measurements[counter] = new PreDatLogMeasurement(index, dt, null, temprature);
                                    break;
                                }
                            case 0x01:
                                {
                                    // Code 1: raw pressure at offset 0, converted with the
                                    // pressure ranges, the offset, the correction items and the
                                    // record's absolute offset.
                                    float pressure = TELTAVIOConverter.EncodeRawPressure(buffer, 0,
                                        hcd.preassureSensorType, hcd.preasureOffset,
                                        hcd.preasureValueBegin, hcd.preasureValueEnd,
                                        hcd.preasureADCBegin, hcd.preasureADCEnd,
                                        hcd.pcvEnabled, hcd.pcv_Items, absoluteSensorOffset
                                    );
                                    measurements[counter] = new PreDatLogMeasurement(index, dt, pressure, null);
                                    break;
                                }
                            case 0x02:
                                {
                                    UInt32 pulse = TELTAVIOConverter.DecodeUInt32(buffer, 0);
                                    // Code 2: pulse counter in bytes 0..3, stored without
                                    // conversion.
                                    measurements[counter] = new PreDatLogMeasurement(index, dt, null, null, pulse);
                                    break;
                                }
                            case 0x03:
                                {
                                    // Code 3: temperature first at offset 0, pressure at offset 2.
                                    float temprature = TELTAVIOConverter.EncodeRawTemperature(buffer, 0,
                                        hcd.temperatureSensorType,
                                        hcd.temperatureValueBegin, hcd.temperatureValueEnd,
                                        hcd.temperatureADCBegin, hcd.temperatureADCEnd
                                    );

                                    float pressure = TELTAVIOConverter.EncodeRawPressure(buffer, 2,
                                        hcd.preassureSensorType, hcd.preasureOffset,
                                        hcd.preasureValueBegin, hcd.preasureValueEnd,
                                        hcd.preasureADCBegin, hcd.preasureADCEnd,
                                        hcd.pcvEnabled, hcd.pcv_Items,
                                        absoluteSensorOffset
                                    );

                                    measurements[counter] = new PreDatLogMeasurement(index, dt, pressure, temprature, null);
                                    break;
                                }
                            case 0x04:
                                {
                                    float temprature = TELTAVIOConverter.EncodeRawTemperature(buffer, 0,
                                        hcd.temperatureSensorType,
                                        hcd.temperatureValueBegin, hcd.temperatureValueEnd,
                                        hcd.temperatureADCBegin, hcd.temperatureADCEnd
                                    );

                                    // Code 4: the pulse follows the 2 temperature bytes.
                                    UInt32 pulse = TELTAVIOConverter.DecodeUInt32(buffer, 2);

                                    measurements[counter] = new PreDatLogMeasurement(index, dt, null, temprature, pulse);
                                    break;
                                }
                            case 0x05:
                                {
                                    float pressure = TELTAVIOConverter.EncodeRawPressure(buffer, 0,
                                        hcd.preassureSensorType, hcd.preasureOffset,
                                        hcd.preasureValueBegin, hcd.preasureValueEnd,
                                        hcd.preasureADCBegin, hcd.preasureADCEnd,
                                        hcd.pcvEnabled, hcd.pcv_Items,
                                        absoluteSensorOffset
                                    );

                                    // Code 5: the pulse follows the 2 pressure bytes.
                                    UInt32 pulse = TELTAVIOConverter.DecodeUInt32(buffer, 2);

                                    measurements[counter] = new PreDatLogMeasurement(index, dt, pressure, null, pulse);
                                    break;
                                }
                            case 0x06:
                                {
                                    float temprature = TELTAVIOConverter.EncodeRawTemperature(buffer, 0,
                                        hcd.temperatureSensorType,
                                        hcd.temperatureValueBegin, hcd.temperatureValueEnd,
                                        hcd.temperatureADCBegin, hcd.temperatureADCEnd
                                    );

                                    float pressure = TELTAVIOConverter.EncodeRawPressure(buffer, 2,
                                        hcd.preassureSensorType, hcd.preasureOffset,
                                        hcd.preasureValueBegin, hcd.preasureValueEnd,
                                        hcd.preasureADCBegin, hcd.preasureADCEnd,
                                        hcd.pcvEnabled, hcd.pcv_Items,
                                        absoluteSensorOffset
                                    );

                                    // Code 6 order: temperature at 0, pressure at 2, pulse at 4.
                                    UInt32 pulse = TELTAVIOConverter.DecodeUInt32(buffer, 4);

                                    measurements[counter] = new PreDatLogMeasurement(index, dt, pressure, temprature, pulse);
                                    break;
                                }
                            default:
                                {
                                    // An unknown code still yields a placeholder with all values
                                    // null, so the array has no gaps.
                                    measurements[counter] = new PreDatLogMeasurement(index, dt, null, null, null);
                                    break;
                                }
                        }
                        // index and counter move together, so measurement numbers run 0..count-1
                        // in file order.
                        index++;


                        if ((progressState != null) && (progressState.ActualProgressStep != null))
                        {
                            progressState.ActualProgressStep.NextStep();
                        }
                                
                        counter++;
                    }
                }


                if ((progressState != null) && (progressState.ActualProgressStep != null))
                {
                    progressState.SetFinishActualProgressStep("DownloadMeasurements");
                    progressState.SetProgressStep("DownloadMeasurements");
                    Thread.Sleep(100);
                }
            }
            catch(Exception) 
            {
                throw;
            }

            return measurements;
        }


		/// <summary>
		/// Reorders ReadHardwareConfig's outputs into the order the direct-memory download expects,
		/// and drops the pulse sensor type and the enabled mask.
		/// </summary>
		protected virtual void ReadDeviceConfig(out byte preassureSensorType, out byte temperatureSensorType, out float preasureOffset, out float preasureValueBegin, out float preasureValueEnd, out short preasureADCBegin, out short preasureADCEnd, out float temperatureValueBegin, out float temperatureValueEnd, out short temperatureADCBegin, out short temperatureADCEnd, out bool pcvEnabled, out byte pcvCount) 
		{
            byte pulseSensorType, sensorEnabled;
            ReadHardwareConfig(out preassureSensorType, out temperatureSensorType, out pulseSensorType, out sensorEnabled, out pcvEnabled, out pcvCount, out preasureValueBegin, out preasureValueEnd, out preasureADCBegin, out preasureADCEnd, out preasureOffset, out temperatureValueBegin, out temperatureValueEnd, out temperatureADCBegin, out temperatureADCEnd);
        }

        /// <summary>
        /// Starts a spline transfer, then pulls one value per GetSplineDataItem query in a fixed
        /// order the device must follow: A rows 1..4, Measures column by column, B, C and D column
        /// by column, then TemperatureRef. That is 4 + 36 + 30 + 30 + 30 + 6 = 136 values. Any
        /// short reply aborts and leaves IsLoaded false.
        /// </summary>
        protected virtual void ReadSplinDataMatrix(SplineDataMatrix matrix) 
        {
            // Null or false from the init command is treated as a refusal, and no item is
            // requested.
            bool? hasData = SendCmd(PreDatlogConst.OperationCode.CmdInitLoadSplineData);
            if ((hasData.HasValue == false) || (hasData.Value == false))
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.CmdInitLoadSplineData);

            // Row 0 of A is not requested and keeps its initial 0.
            for (int i = 1; i < 5; i++)
            {
                byte[] d = ReadBytes(PreDatlogConst.OperationCode.GetSplineDataItem);
                if ((d == null) || (d.Length < 4))
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nSplineData A[" + i + "] konnte nicht geladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetSplineDataItem);

                // Each item is decoded with DecodeRWSingle from its first four bytes; any extra
                // bytes are ignored.
                matrix.A[i, 0] = TELTAVIOConverter.DecodeRWSingle(d, 0);
            }

            // The outer loop is the column, so Measures is filled column-major: [0,0], [1,0] …
            // [5,0], then [0,1].
            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 6; i++)
                {
                    byte[] d = ReadBytes(PreDatlogConst.OperationCode.GetSplineDataItem);
                    if ((d == null) || (d.Length < 4))
                        throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nSplineData Measure[" + i + "," + m + "] konnte nicht geladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetSplineDataItem);

                    matrix.Measures[i, m] = TELTAVIOConverter.DecodeRWSingle(d, 0);
                }
            }

            // B, C and D each take 5 rows for every one of the 6 columns, again column by column.
            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 5; i++)
                {
                    byte[] d = ReadBytes(PreDatlogConst.OperationCode.GetSplineDataItem);
                    if ((d == null) || (d.Length < 4))
                        throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nSplineData B[" + i + "," + m + "] konnte nicht geladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetSplineDataItem);

                    matrix.B[i, m] = TELTAVIOConverter.DecodeRWSingle(d, 0);
                }
            }

            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 5; i++)
                {
                    byte[] d = ReadBytes(PreDatlogConst.OperationCode.GetSplineDataItem);
                    if ((d == null) || (d.Length < 4))
                        throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nSplineData C[" + i + "," + m + "] konnte nicht geladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetSplineDataItem);

                    matrix.C[i, m] = TELTAVIOConverter.DecodeRWSingle(d, 0);
                }
            }

            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 5; i++)
                {
                    byte[] d = ReadBytes(PreDatlogConst.OperationCode.GetSplineDataItem);
                    if ((d == null) || (d.Length < 4))
                        throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nSplineData D[" + i + "," + m + "] konnte nicht geladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetSplineDataItem);

                    matrix.D[i, m] = TELTAVIOConverter.DecodeRWSingle(d, 0);
                }
            }

            for (int i = 0; i < 6; i++)
            {
                byte[] d = ReadBytes(PreDatlogConst.OperationCode.GetSplineDataItem);
                if ((d == null) || (d.Length < 4))
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nSplineData TemperatureRef[" + i + "," + 0 + "] konnte nicht geladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetSplineDataItem);

                matrix.TemperatureRef[i, 0] = TELTAVIOConverter.DecodeRWSingle(d, 0);
            }

            // Set only after the last value, so a partly read matrix is never marked loaded.
            matrix.IsLoaded = true;
        }


        /// <summary>
        /// Liest den Absolutdruckoffset einer Speichernden Messung aus.
        /// </summary>
        /// <param name="recordIndex">Index der gewünschten Messreihe</param>
        /// <returns>Absolutdruckoffset [bar]</returns>
        public float ReadRecordAbsoluteSensorOffset(uint recordIndex)
        {
            // Falls back to 0 on firmware below AbsolutOffset and on any read error, which is only
            // logged.
            float offset = 0f;

            if (VersionEx.Compare(FirmwareVersion, PreDatlogConst.SupportVersion.AbsolutOffset) >= 0)
            {
                try
                {
                    offset = this.ReadSingle(PreDatlogConst.OperationCode.GetRecordAbsoluteSensorOffset, recordIndex);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(string.Format("Fehler beim laden des AbsoluteSensorOffset.\r\n{0}", ex));
                }
            }

            return offset;
        }

        /// <summary>
        /// Liest den aktuellen Absolutdruckoffset aus, er wird für die Anzeige und Messung benutzt.
        /// </summary>
        /// <returns>Absolutdruckoffset [bar]</returns>
        public float ReadActualAbsoluteSensorOffset()
        {
            // Same version gate as the record offset, but a read error is rethrown as
            // DataLoggerCmdException instead of being hidden.
            float offset = 0f;

            if (VersionEx.Compare(FirmwareVersion, PreDatlogConst.SupportVersion.AbsolutOffset) >= 0)
            {
                try
                {
                    offset = this.ReadSingle(PreDatlogConst.OperationCode.GetActualAbsoluteSensorOffset);
                }
                catch (Exception ex)
                {
                    throw new DataLoggerCmdException(ex, "Fehler beim laden der Einstellung (ReadActualAbsoluteSensorOffset).", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetActualAbsoluteSensorOffset);
                }
            }

            return offset;
        }

        /// <summary>
        /// Converts one firmware-1 raw row via the spline matrix. The first 16-bit value / 100
        /// picks a column by comparison with TemperatureRef, and the second raw value picks a row
        /// segment in that column's Measures. A cubic A + B·d + C·d² + D·d³ is evaluated, and
        /// inside the reference range it is interpolated against the neighbouring column; the
        /// result is divided by 1000.
        /// </summary>
        private float EncodePreasureV1(byte[] d, int offset, SplineDataMatrix matrix)
        {
            ushort rawPreassure = TELTAVIOConverter.DecodeUInt16BW(d, offset);
            // The first raw value is scaled to hundredths; for example, 2150 becomes 21.5 before
            // the column search.
            float preassureFilled = rawPreassure / 100.0f;
            ushort rawTemperature = TELTAVIOConverter.DecodeUInt16BW(d, offset + 2);


            int tIndex = 0;
            int mIndex = 0;

            // Column choice: at or above TemperatureRef[5] it is 5; otherwise it is the first
            // column whose reference is not below the value. Example: references 0, 10, 20, 30,
            // 40, 50 and the value 21.5 stop at column 3.
            if (preassureFilled >= matrix.TemperatureRef[5, 0])
                tIndex = 5;
            else
                while ((tIndex < 5) && (matrix.TemperatureRef[tIndex, 0] < preassureFilled))
                    tIndex++;

            // Segment choice steps forward while the next row's entry is still below the second
            // raw value. For example, column entries 100, 200, 300 and value 250 give segment 1.
            while ((mIndex < 4) && (matrix.Measures[mIndex + 1, tIndex] < rawTemperature))
                mIndex++;

            float ltMeasureVal = matrix.Measures[mIndex, tIndex];
            // d is the distance of the second raw value from the segment's starting entry and is
            // the argument of the cubic.
            float di = rawTemperature - ltMeasureVal;

            float PaTemp = matrix.A[mIndex, 0] + (matrix.B[mIndex, tIndex] * di) + (matrix.C[mIndex, tIndex] * Pow(di, 2)) + (matrix.D[mIndex, tIndex] * Pow(di, 3));

            // LT- Kompensation
            if ((preassureFilled <= matrix.TemperatureRef[5, 0]) && (preassureFilled >= matrix.TemperatureRef[0, 0]))
            {
                // Inside the reference range the cubic is also evaluated on column tIndex - 1, and
                // the result lies on the straight line through both columns' values at their
                // references. Example: references 20 and 30 with results 5000 and 6000, and value
                // 21.5, give a slope of 100 and 3000 + 100 * 21.5 = 5150.
                int tpos = tIndex - 1;

                float mVal1;
                float mWert;
                float kVal1, kVal2, kDiff;

                mVal1 = matrix.Measures[mIndex, tpos];
                mWert = rawTemperature - mVal1;

                kVal2 = matrix.A[mIndex, 0] + (matrix.B[mIndex, tpos] * mWert) + (matrix.C[mIndex, tpos] * Pow(mWert, 2)) + (matrix.D[mIndex, tpos] * Pow(mWert, 3));

                kDiff = (kVal2 - PaTemp) / (matrix.TemperatureRef[tpos, 0] - matrix.TemperatureRef[tIndex, 0]);
                kVal1 = (kVal2 - kDiff * matrix.TemperatureRef[tpos, 0]);

                PaTemp = kDiff * preassureFilled + kVal1;

            }

            // Division by 1000 scales the result; the 5150 of the example returns 5.15.
            return PaTemp / 1000.0f;
        }

        /// <summary>
        /// Same algorithm for IList&lt;byte&gt; input, for callers that do not hold a byte array.
        /// </summary>
        private float EncodePreasureV1(IList<byte> d, int offset, SplineDataMatrix matrix)
        {
            ushort rawPreassure = TELTAVIOConverter.DecodeUInt16BW(d, offset);
            float preassureFilled = rawPreassure / 100.0f;
            ushort rawTemperature = TELTAVIOConverter.DecodeUInt16BW(d, offset + 2);

            int tIndex = 0;
            int mIndex = 0;

            if (preassureFilled >= matrix.TemperatureRef[5, 0])
                tIndex = 5;
            else
                while ((tIndex < 5) && (matrix.TemperatureRef[tIndex, 0] < preassureFilled))
                    tIndex++;

            while ((mIndex < 4) && (matrix.Measures[mIndex + 1, tIndex] < rawTemperature))
                mIndex++;

            float ltMeasureVal = matrix.Measures[mIndex, tIndex];
            float di = rawTemperature - ltMeasureVal;

            float PaTemp = matrix.A[mIndex, 0] + (matrix.B[mIndex, tIndex] * di) + (matrix.C[mIndex, tIndex] * Pow(di, 2)) + (matrix.D[mIndex, tIndex] * Pow(di, 3));

            // LT- Kompensation
            if ((preassureFilled <= matrix.TemperatureRef[5, 0]) && (preassureFilled >= matrix.TemperatureRef[0, 0]))
            {
                int tpos = tIndex - 1;

                float mVal1;
                float mWert;
                float kVal1, kVal2, kDiff;

                mVal1 = matrix.Measures[mIndex, tpos];
                mWert = rawTemperature - mVal1;

                kVal2 = matrix.A[mIndex, 0] + (matrix.B[mIndex, tpos] * mWert) + (matrix.C[mIndex, tpos] * Pow(mWert, 2)) + (matrix.D[mIndex, tpos] * Pow(mWert, 3));

                kDiff = (kVal2 - PaTemp) / (matrix.TemperatureRef[tpos, 0] - matrix.TemperatureRef[tIndex, 0]);
                kVal1 = (kVal2 - kDiff * matrix.TemperatureRef[tpos, 0]);

                PaTemp = kDiff * preassureFilled + kVal1;

            }

            return PaTemp / 1000.0f;
        }

        /// <summary>
        /// Reads a single with BitConverter, which uses the byte order of the running machine.
        /// </summary>
        private float EncodePreasureV2(byte[] d, int offset)
        {
            return BitConverter.ToSingle(d, offset);
        }

        /// <summary>
        /// Integer power by repeated multiplication. Exponent 0 returns 1, and negative exponents
        /// also return 1 because the loop does not run.
        /// </summary>
        private static float Pow(float basis, int exponent)
        {
            if (exponent == 0)
                return 1;

            float result = 1;
            for (int i = 1; i <= exponent; i++)
                result *= basis;

            return result;
        }
        #endregion

		#region Real time measure
        protected void RTM_IntervalValidation(uint value)
        {
            // Real-time intervals below 2000 ms are refused with InvalidIntervalException before
            // any command is sent.
            if (value < 2000)
                throw new InvalidIntervalException();
        }

        /// <summary>
        /// Uses WriteCommand rather than SendCmd, and no result is checked here.
        /// </summary>
        protected virtual void StartMeasurement(bool recordInLogger)
        {
            if (recordInLogger)
                WriteCommand(PreDatlogConst.OperationCode.CmdStartMeasureAndStore);
            else
                WriteCommand(PreDatlogConst.OperationCode.CmdStartMeasureWithoutStore);
        }


        /// <summary>
        /// Configures inputs, interval and name, records the real-time state in the base RTM_
        /// fields, then starts measuring. RTM_ReadMeasure relies on that state.
        /// </summary>
        public override void StartRealTimeMeasure(bool recordInLogger, string measurementName, byte enabledInputs, uint interval)
        {
            this.RTM_IntervalValidation(interval);

            try
            {
                WriteMeasureInputs(enabledInputs);
            }
            catch (Exception ex)
            {
                // Any failure while writing the input code is reported as
                // MeasureInputsNotSupportedException carrying the requested code.
                throw new MeasureInputsNotSupportedException(ex, "", enabledInputs);
            }

            // Interval and name are written only after the inputs were accepted, and their errors
            // propagate unwrapped.
            WriteDeviceInterval(interval);
            WriteMeasurementName(measurementName);

            // A counter of 0 means the first RTM_ReadMeasure is due right at RTM_StartTime.
            RTM_MeasureCounter = 0;
            RTM_MeasurementName = measurementName;
            RTM_EnabledInputs = enabledInputs;
            RTM_Interval = interval;
            RTM_RecordInLogger = recordInLogger;

            StartMeasurement(recordInLogger);
            // The start time is taken after the start command returned, so expected sample times
            // count from that moment.
            RTM_StartTime = DateTime.Now;
        }


        public override DataLoggerMeasurement RTM_ReadMeasure()
        {
            DataLoggerCommand cmd = null;
            // Expected time of the next sample = start + counter * interval. For example, interval
            // 2000 and counter 3 give start + 6000 ms. Asking before that time throws
            // RealTimeMeasureQueryTooFastException.
            DateTime expectedTime = RTM_StartTime.AddMilliseconds(RTM_MeasureCounter * RTM_Interval);

            // es wurden zu schnell Messwerte angefordert
            if (expectedTime > DateTime.Now)
            {
                throw new RealTimeMeasureQueryTooFastException();
            }
            
            try
            {
                // No payload; the device answers with the latest values or with no byte payload.
                cmd = SendQuery(PreDatlogConst.OperationCode.GetOnlineMeasurement, null);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetOnlineMeasurement);
            }

            if (cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetOnlineMeasurement);
            }

            if (cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetOnlineMeasurement, cmd);
            }

            if (cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetOnlineMeasurement.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetOnlineMeasurement,  cmd);
            }

            if (cmd.Data is byte[]) // Message empfangen, ansonsten kein Messung verfügbar.
            {
                byte[] data = (byte[])cmd.Data;
                
                float? preassure = null;
                float? temperature = null;
                UInt32? pulse = null;

                // Expected payload size from the enabled inputs: pressure 4, temperature 2, pulse
                // 4. For example, code 6 needs 10 bytes; a shorter reply yields null without
                // advancing the counter.
                int bytesEncoded = 0;
                bool inputOm = HasPreasureMeasureInputs(RTM_EnabledInputs);
                bool inputBt = HasTemperaureMeasureInputs(RTM_EnabledInputs);
                bool inputOn = HasPulseMeasureInputs(RTM_EnabledInputs);
                int offset = 0;

                if (inputOm)
                    bytesEncoded += 4;
                if (inputBt)
                    bytesEncoded += 2;
                if (inputOn)
                    bytesEncoded += 4;

                if (data.Length < bytesEncoded)
                    return null;

                if (inputOm)
                {
                    // Firmware 1 sends pressure decoded with DecodeRWSingle and scaled by 1/1000;
                    // firmware 2 sends a ready value read with DecodeSingle.
                    if (FirmwareVersion.Major < 2)
                    {
                        preassure = TELTAVIOConverter.DecodeRWSingle(data, offset) / 1000.0f;
                    }
                    else if (FirmwareVersion.Major >= 2)
                    {
                        preassure = TELTAVIOConverter.DecodeSingle(data, offset);
                    }
                    offset += 4;
                }

                if (inputBt)
                {
                    // Firmware 1 sends temperature as a 4-byte single; firmware 2 sends a signed
                    // 16-bit count in tenths, so -25 gives -2.5.
                    if (FirmwareVersion.Major < 2)
                    {
                        temperature = TELTAVIOConverter.DecodeRWSingle(data, offset);
                        offset += 4;
                    }
                    else if (FirmwareVersion.Major >= 2)
                    {
                        short t = TELTAVIOConverter.DecodeInt16(data, offset);
                        float t2 = t;
                        t2 /= 10.0f;
                        temperature = t2;
                        offset += 2;
                    }
                }

                if (inputOn)
                {
                    // The pulse counter is always the last field, after whatever pressure and
                    // temperature bytes were consumed.
                    pulse = TELTAVIOConverter.DecodeUInt32(data, offset);
                    offset += 4;
                }

                // The timestamp is the expected time, not a device time. The counter advances only
                // when a measurement is returned.
                PreDatLogMeasurement m = new PreDatLogMeasurement(RTM_MeasureCounter, TELTAVIODateTime.ConvertToTELTAVIODateTime(expectedTime), preassure, temperature, pulse);
                RTM_MeasureCounter++;
                return m;
            }

            return null;
        }

        /// <summary>
        /// Uses WriteCommand, so no success flag reaches the caller.
        /// </summary>
        public override void StopRealTimeMeasure()
        {
            WriteCommand(PreDatlogConst.OperationCode.CmdStopMeasureAndTimer);
        }


        /// <summary>
        /// Fetches the measurements starting at measurementIndex of a record in one request and
        /// writes them into the caller's array. measureCount returns how many rows were written,
        /// and measurement numbers continue from measurementIndex.
        /// </summary>
        public void ReadMeasurementsAtRecording(byte measureChannels, uint recordIndex, uint measurementIndex, PreDatLogMeasurement[] measures, out uint measureCount)
        {
            byte[] requestData = new byte[8];
            OperationCodeID cmdOpcId = PreDatlogConst.OperationCode.Download_MeasurementsAtRecording;

            DataLoggerCommand rspData = null;
            int rowLength = 0;
            bool hasPreasure = false;
            bool hasTemperature = false;
            bool hasPulse = false;

            int dataOffset = 0;
            System.Nullable<float> preasure, temperature;
            System.Nullable<UInt32> pulse;
            uint counter = measurementIndex;

            // Set to 0 first, so the caller sees 0 if a check below throws before any row is
            // written.
            measureCount = 0;

            if (measures == null)
                throw new ArgumentNullException("measures");

            // The caller's array must hold at least 5 entries.
            if (measures.Length < 5)
                throw new ArgumentOutOfRangeException("measures", measures, "Das Array für die Messungen muss min. 5 Elemente speichern können.");

            // Both indices go out big-endian: record index in bytes 0..3, measurement index in
            // bytes 4..7. For example, record 0x00000102 becomes 00 00 01 02.
            for(int i = 0; i < 4; i++)
            {
                requestData[3 - i] = (byte)((recordIndex >> (i * 8)) & 0xFF);
                requestData[7 - i] = (byte)((measurementIndex >> (i * 8)) & 0xFF);
            }

            try
            {
                rspData = SendQuery(cmdOpcId, requestData);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId);
            }

            if (rspData == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, cmdOpcId);
            }

            if (rspData.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, cmdOpcId, rspData);
            }

            if (rspData.OperationCode.OPC != cmdOpcId.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId, rspData);
            }

            byte[] data = (byte[])rspData.Data;

            // Rows are a 6-byte timestamp plus 4 bytes per enabled channel, giving 10, 14 or 18
            // bytes. Temperature here is a 4-byte single, unlike the 2-byte tenths of the download
            // paths.
            switch (measureChannels)
            {
                case 0x00: // Temperatur
                    rowLength = 10;
                    hasTemperature = true;
                    break;
                case 0x01: // Druck
                    rowLength = 10;
                    hasPreasure = true;
                    break;
                case 0x02: // Impulse
                    rowLength = 10;
                    hasPulse = true;
                    break;
                case 0x03: // Druck & Temperatur
                    rowLength = 14;
                    hasTemperature = true;
                    hasPreasure = true;
                    break;
                case 0x04: // Temperatur & Impulse
                    rowLength = 14;
                    hasTemperature = true;
                    hasPulse = true;
                    break;
                case 0x05: // Druck & Impulse
                    rowLength = 14;
                    hasPreasure = true;
                    hasPulse = true;
                    break;
                case 0x06: // Druck, Temperatur & Impulse
                    rowLength = 18;
                    hasTemperature = true;
                    hasPreasure = true;
                    hasPulse = true;
                    break;
            }

            // A code outside 0..6 throws after the reply has been received, before any row is
            // decoded.
            if (rowLength == 0)
            {
                throw new System.Exception("Die Messeingangseistellung konnte nicht ausgewertet werden.");
            }

            // Whole rows are parsed in the order timestamp, pressure, temperature, pulse. Leftover
            // bytes shorter than a row are ignored.
            while ((dataOffset + rowLength) <= data.Length)
            {
                preasure = null;
                temperature = null;
                pulse = null;

                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, dataOffset);
                dataOffset += 6;

                if (hasPreasure)
                {
                    preasure = TELTAVIOConverter.DecodeSingle(data, dataOffset);
                    dataOffset += 4;
                }

                if (hasTemperature)
                {
                    temperature = TELTAVIOConverter.DecodeSingle(data, dataOffset);
                    dataOffset += 4;
                }

                if (hasPulse)
                {
                    pulse = TELTAVIOConverter.DecodeUInt32(data, dataOffset);
                    dataOffset += 4;
                }

                // Each row fills the next slot of the caller's array, starting at slot 0.
                measures[measureCount] = new PreDatLogMeasurement(counter, ts, preasure, temperature, pulse);
                measureCount++;
                counter++;
            }
        }

        #endregion

        #region RealTimeMeasure Multimeter

        /// <summary>
        /// Ermittelt die laufende Mess-Id der angeschlossenen Messkarte
        /// </summary>
        /// <returns>laufende Mess-Id</returns>
        public override uint GetCurrentRecordID() 
        {
            return ReadUInt32(PreDatlogConst.OperationCode.GetCurrentRecordID);
        }

        /// <summary>
        /// Ermittelt das eingestellte Messintervall der angeschlossenen Messkarte
        /// </summary>
        /// <returns>Messintervall in [ms]</returns>
        public override uint GetCurrentRecordInterval() 
        {
            return ReadUInt32(PreDatlogConst.OperationCode.GetCurrentRecordInterval);
        }
        
        /// <summary>
        /// Ermittelt die Startzeit der laufenden Messung
        /// </summary>
        /// <returns>Startzeit</returns>
        public override DateTime GetCurrentRecordStartTime() 
        {
            // Converts the device clock value to DateTime through
            // TELTAVIODateTime.ConvertToDateTime.
            return TELTAVIODateTime.ConvertToDateTime(ReadDateTime(PreDatlogConst.OperationCode.GetCurrentRecordStartTime));
        }

        /// <summary>
        /// Ermittelt die Anzahl der aktuell ausgeführten Messungen der angeschlossenen Messkarte
        /// </summary>
        /// <returns>Anzahl der Messungen</returns>
        public override uint GetCurrentRecordMeasurementCount() 
        {
            return ReadUInt32(PreDatlogConst.OperationCode.GetCurrentRecordMeasurementCount);
        }

        /// <summary>
        /// Ermittelt die aktzeptierten Messeingänge der angeschlossenen Messkarte
        /// </summary>
        /// <returns>aktzeptierten Messeingänge</returns>
        public override byte GetCurrentRecordMeasureInputs()
        {
            return ReadByte(PreDatlogConst.OperationCode.GetCurrentMeasureInputs);
        }

        /// <summary>
        /// Liest Messdaten einer Laufenden Messung aus
        /// </summary>
        /// <param name="startTime">Zeitpunkt der ersten Messung der aktuellen Messreihe</param>
        /// <param name="measurementInterval">Messintervallzeit in ms</param>
        /// <param name="enabledInputs">Messkanäle mit aktivierter Aufzeichnung. 0 = Druck, 1 = Temperatur, 2 = Pulszähler, 3 = alle aktuellivierten</param>
        /// <param name="currentMeasureCount">Aktuelle Anzahl der Messungen</param>
        /// <returns>Messungen</returns>
        public override DataLoggerMeasurement[] ReadCurrentMeasurements(DateTime startTime, uint measurementInterval, byte enabledInputs, uint currentMeasureCount) 
        {
            // Firmware major below 2 reads through the spline path; major 2 and above reads
            // through the timestamped path.
            if (this.FirmwareVersion.Major < 2)
                return ReadCurrentMeasurementsV1(startTime, measurementInterval, enabledInputs, currentMeasureCount);
            else if (this.FirmwareVersion.Major >= 2)
                return ReadCurrentMeasurementsV2(startTime, measurementInterval, enabledInputs, currentMeasureCount);
            return new DataLoggerMeasurement[0];
        }

        /// <summary>
        /// Reads the running record from firmware 1. It fetches or reuses the cached spline matrix,
        /// dumps it to the debug output, then requests packages (first code once, next code
        /// afterward) until currentMeasureCount is reached. Only input codes 1, 5 and 6 are
        /// accepted, and timestamps are start + count * interval.
        /// </summary>
        protected virtual DataLoggerMeasurement[] ReadCurrentMeasurementsV1(DateTime startTime, uint measurementInterval, byte enabledInputs, uint currentMeasureCount) 
        {
            SplineDataMatrix matrix = null;
            LinkedList<DataLoggerMeasurement> measurements = new LinkedList<DataLoggerMeasurement>();
            // The request is four zero bytes, sent unchanged with every package query.
            byte[] requestData = new byte[4];
            OperationCodeID cmdOpcId = PreDatlogConst.OperationCode.GetCurrentRecordFirstMeasurementData;

            // The start time is converted once and used as the base of every computed timestamp.
            TELTAVIODateTime rtm_StartTimeTELTAVIO = TELTAVIODateTime.ConvertToTELTAVIODateTime(startTime);

            uint measurementIndex = 0;

            List<uint> rawPreasure = new List<uint>();


            // Prüfen ob die Splinedaten bereits geladen wurden
            bool matrixFound = ((string.IsNullOrEmpty(SerialNumber) == false) && (pSplineDataMatrixItems.ContainsKey(SerialNumber)));
            // Unlike ReadMeasurementsV1, a spline download failure here propagates unwrapped.
            if (matrixFound == false)
            {
                matrix = new SplineDataMatrix();
                if (matrix.IsLoaded == false)
                {
                    ReadSplinDataMatrix(matrix);
                }
                pSplineDataMatrixItems.Add(SerialNumber, matrix);
            }
            else
            {
                matrix = pSplineDataMatrixItems[SerialNumber];
            }


            // Matrix dump in the same order ReadSplinDataMatrix loads it, numbered consecutively;
            // it is for debugging only.
            int ii = 0;
            Debug.WriteLine("Spline Daten");
            for (int i = 0; i < 5; i++)
            {
                Debug.WriteLine(string.Format("{0:D3}: {1} : A[{2}, {3}]", ii++, matrix.A[i, 0], i, 0));
            }
            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 6; i++)
                {
                    Debug.WriteLine(string.Format("{0:D3}: {1} : Messung[{2}, {3}]", ii++, matrix.Measures[i, m], i, m));
                }
            }
            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 5; i++)
                {
                    Debug.WriteLine(string.Format("{0:D3}: {1} : B[{2}, {3}]", ii++, matrix.B[i, m], i, m));
                }
            }
            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 5; i++)
                {
                    Debug.WriteLine(string.Format("{0:D3}: {1} : C[{2}, {3}]", ii++, matrix.C[i, m], i, m));
                }
            }
            for (int m = 0; m < 6; m++)
            {
                for (int i = 0; i < 5; i++)
                {
                    Debug.WriteLine(string.Format("{0:D3}: {1} : D[{2}, {3}]", ii++, matrix.D[i, m], i, m));
                }
            }
            for (int i = 0; i < 6; i++)
            {
                Debug.WriteLine(string.Format("{0:D3}: {1} : Temp[{2}, {3}]", ii++, matrix.TemperatureRef[i, 0], i, 0));
            }



            // No retry here: an exception or a null reply ends the read with
            // DataLoggerCmdException.
            while (measurements.Count < currentMeasureCount)
            {
                DataLoggerCommand desiredData = null;

                try
                {
                    desiredData = SendQuery(cmdOpcId, requestData);
                }
                catch (Exception ex)
                {
                    throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId);
                }

                if (desiredData == null)
                {
                    throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, cmdOpcId);
                }

                if (desiredData.PackageType == 0x15)
                {
                    throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, cmdOpcId, desiredData);
                }

                if (desiredData.OperationCode.OPC != cmdOpcId.OPC)
                {
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId, desiredData);
                }

                cmdOpcId = PreDatlogConst.OperationCode.GetCurrentRecordNextMeasurementData;

                byte[] packageData = (byte[])desiredData.Data;

                Debug.WriteLine("[PreDatLog.ReadMeasurements] ");
                foreach (byte b in packageData)
                {
                    Debug.Write(string.Format(" {0:X2}", b));
                }
                Debug.WriteLine("");
                Debug.WriteLine("measureCount = " + currentMeasureCount);


                switch (enabledInputs)
                {
                    case 0x01: // Druck
                        {
                            byte[] tmpPDat = new byte[4];
                            if (packageData.Length < 4)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + 4 <= packageData.Length)
                            {
                                // The raw 32-bit value is kept only for the debug listing after
                                // the loop.
                                rawPreasure.Add(TELTAVIOConverter.DecodeUInt32(packageData, offset));
                                // Code 1 rows are 4 bytes converted through the spline matrix, and
                                // timestamps follow the row position.
                                float preasure = EncodePreasureV1(packageData, offset, matrix);
                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, rtm_StartTimeTELTAVIO.AddMillisecond(Convert.ToUInt32(measurements.Count * measurementInterval)), preasure, null);
                                measurementIndex++;
                                measurements.AddLast(m);

                                offset += 4;

                            }

                            break;
                        }
                    case 0x05: // Druck & MARC
                        {
                            byte[] tmpPDat = new byte[4];
                            if (packageData.Length < 8)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            // Every whole row is parsed, including the last row of a package
                            // that exactly fills it.
                            while (offset + 8 <= packageData.Length)
                            {
                                rawPreasure.Add(TELTAVIOConverter.DecodeUInt32(packageData, offset));

                                // Code 5 rows hold two values decoded with DecodeHyDatLogSingle at
                                // offsets 0 and 4. The second is stored in the temperature slot.
                                float preasure = TELTAVIOConverter.DecodeHyDatLogSingle(packageData, offset);
                                float fsv = TELTAVIOConverter.DecodeHyDatLogSingle(packageData, offset + 4);

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, rtm_StartTimeTELTAVIO.AddMillisecond(Convert.ToUInt32(measurements.Count * measurementInterval)), preasure, fsv);
                                measurementIndex++;
                                measurements.AddLast(m);

                                offset += 8;
                            }

                            break;
                        }

                    case 0x06: // Druck MARC & MARCs
                        {
                            byte[] tmpPDat = new byte[4];
                            if (packageData.Length < 12)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            int offset = 0;
                            while (offset + 12 <= packageData.Length)
                            {
                                rawPreasure.Add(TELTAVIOConverter.DecodeUInt32(packageData, offset));
                                float preasure = TELTAVIOConverter.DecodeHyDatLogSingle(packageData, offset);
                                float fsv = TELTAVIOConverter.DecodeHyDatLogSingle(packageData, offset + 4);
                                // Code 6 adds a 32-bit value at offset 8, stored as the pulse.
                                UInt32 marc = TELTAVIOConverter.DecodeUInt32(packageData, offset + 8);

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, rtm_StartTimeTELTAVIO.AddMillisecond(Convert.ToUInt32(measurements.Count * measurementInterval)), preasure, fsv, marc);
                                measurementIndex++;
                                measurements.AddLast(m);

                                offset += 12;
                            }

                            break;
                        }

                    default:
                        {
                            // Any other input code is rejected, but only after the first package
                            // has arrived.
                            throw new DataLoggerCmdException(
                                string.Format("Die Messeingangseinstellungen {0:X2} werden nicht unterstützt.", enabledInputs),
                                DataLoggerCmdException.CommandErrorKind.NotSupported,
                                cmdOpcId, desiredData
                                );
                        }
                }
            }


            Debug.WriteLine("Heruntergeladene Druckwerte:");
            for (int i = 0; i < rawPreasure.Count; i++)
            {
                byte[] dd = new byte[4];
                dd[0] = (byte)((rawPreasure[i] & 0xFF) >> 24);
                dd[1] = (byte)((rawPreasure[i] & 0xFF) >> 16);
                dd[2] = (byte)((rawPreasure[i] & 0xFF) >> 8);
                dd[3] = (byte)(rawPreasure[i] & 0xFF);
                var data = dd;
                float f = TELTAVIOConverter.DecodeSingle(data, 0);
                float fs = TELTAVIOConverter.DecodeRWSingle(data, 0);

                Debug.Write(string.Format("{0}:  ${1:X8} #{1}  Single: {2}  SingleRW: {3}", i, rawPreasure[i], f, fs));
                Debug.WriteLine("");
            }

            // Measurements are returned in package order, including every row of the last package.
            DataLoggerMeasurement[] result = new DataLoggerMeasurement[measurements.Count];
            measurements.CopyTo(result, 0);

            return result;
        }

        /// <summary>
        /// Firmware-2 counterpart in which each row carries its own 6-byte timestamp. Code 1 rows
        /// are 10 bytes (timestamp, pressure) and code 6 rows 16 bytes (timestamp, pressure,
        /// temperature in tenths, pulse); other codes throw.
        /// </summary>
        protected virtual DataLoggerMeasurement[] ReadCurrentMeasurementsV2(DateTime startTime, uint measurementInterval, byte enabledInputs, uint currentMeasureCount) 
        {
            LinkedList<DataLoggerMeasurement> measurements = new LinkedList<DataLoggerMeasurement>();
            byte[] requestData = new byte[4];
            OperationCodeID cmdOpcId = PreDatlogConst.OperationCode.GetCurrentRecordFirstMeasurementData;

            TELTAVIODateTime rtm_StartTimeTELTAVIO = TELTAVIODateTime.ConvertToTELTAVIODateTime(startTime);

            uint measurementIndex = 0;

            List<uint> rawPreasure = new List<uint>();


            while (measurements.Count < currentMeasureCount)
            {
                DataLoggerCommand desiredData = null;
                try
                {
                    // 5 ms pause before every package query.
                    System.Threading.Thread.Sleep(5);
                    desiredData = SendQuery(cmdOpcId, requestData);
                }
                catch (Exception ex)
                {
                    throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId);
                }

                if (desiredData == null)
                {
                    throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, cmdOpcId);
                }

                if (desiredData.PackageType == 0x15)
                {
                    throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, cmdOpcId, desiredData);
                }

                if (desiredData.OperationCode.OPC != cmdOpcId.OPC)
                {
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, cmdOpcId, desiredData);
                }

                cmdOpcId = PreDatlogConst.OperationCode.GetNext_Record_MeasurePackage;

                byte[] data = (byte[])desiredData.Data;

                Debug.WriteLine("[PreDatLog.ReadMeasurements] ");
                foreach (byte b in data)
                {
                    Debug.Write(string.Format(" {0:X2}", b));
                }
                Debug.WriteLine("");
                Debug.WriteLine("measureCount = " + currentMeasureCount);


                switch (enabledInputs)
                {
                    case 0x01: // Druck
                        {
                            int index = 0;
                            if (data.Length < 10)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            // Rows are read until the index reaches the payload end, so the
                            // payload is taken to be a whole number of rows.
                            while (index < data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                float p = TELTAVIOConverter.DecodeSingle(data, index);
                                index += 4;

                                PreDatLogMeasurement m = new PreDatLogMeasurement(measurementIndex, ts, p, null);
                                measurementIndex++;
                                measurements.AddLast(m);

                            }

                            break;
                        }

                    case 0x06: // Druck MARC MARCs
                        {
                            int index = 0;
                            if (data.Length < 16)
                            {
                                throw new DataLoggerCmdException(
                                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nIn der Antwort befinden sich zu wenig Daten.",
                                    DataLoggerCmdException.CommandErrorKind.Unknown,
                                    cmdOpcId, desiredData
                                    );
                            }

                            while (index < data.Length)
                            {
                                TELTAVIODateTime ts = TELTAVIOConverter.DecodeTELTAVIODateTime(data, index);
                                index += 6;

                                float p = TELTAVIOConverter.DecodeSingle(data, index);
                                index += 4;

                                // Temperature here is DecodeUInt16BW in tenths, without the range
                                // fallback of ReadMeasurementsV2.
                                float t = TELTAVIOConverter.DecodeUInt16BW(data, index);
                                t /= 10.0f;
                                index += 2;

                                UInt32 m = TELTAVIOConverter.DecodeUInt32(data, index);
                                index += 4;

                                PreDatLogMeasurement pdlm = new PreDatLogMeasurement(measurementIndex, ts, p, t, m);
                                measurementIndex++;
                                measurements.AddLast(pdlm);

                            }

                            break;
                        }

                    default:
                        {
                            throw new DataLoggerCmdException(
                                string.Format("Die Messeingangseinstellungen {0:X2} werden nicht unterstützt.", enabledInputs),
                                DataLoggerCmdException.CommandErrorKind.NotSupported,
                                cmdOpcId, desiredData
                                );
                        }
                }
            }


            Debug.WriteLine("Heruntergeladene Druckwerte:");
            for (int i = 0; i < rawPreasure.Count; i++)
            {
                byte[] dd = new byte[4];
                dd[0] = (byte)((rawPreasure[i] & 0xFF) >> 24);
                dd[1] = (byte)((rawPreasure[i] & 0xFF) >> 16);
                dd[2] = (byte)((rawPreasure[i] & 0xFF) >> 8);
                dd[3] = (byte)(rawPreasure[i] & 0xFF);
                var data = dd;
                float f = TELTAVIOConverter.DecodeSingle(data, 0);
                float fs = TELTAVIOConverter.DecodeRWSingle(data, 0);

                Debug.Write(string.Format("{0}:  ${1:X8} #{1}  Single: {2}  SingleRW: {3}", i, rawPreasure[i], f, fs));
                Debug.WriteLine("");
            }

            DataLoggerMeasurement[] result = new DataLoggerMeasurement[measurements.Count];
            measurements.CopyTo(result, 0);

            return result;
        }

        /// <summary>
        /// Realtime- Messung der angeschlossenen Messkarte im lesenden Modus starten
        /// Diese Funktion eignet sich um das Multimeter auszulesen.
        /// In diesen Modus startet KEINE MESSUNG!!
        /// </summary>
        /// <param name="startTime">Zeitpunkt der ersten Messung der aktuellen Messreihe</param>
        /// <param name="measurementInterval">Messintervallzeit in ms</param>
        /// <param name="enabledInputs">Messkanäle mit aktivierter Aufzeichnung. 0 = Druck, 1 = Temperatur, 2 = Pulszähler, 3 = alle aktuellivierten</param>
        /// <param name="currentMeasureCount">Aktuelle Anzahl der Messungen, so ist gewährleistet das nur neue Messungen heruntergeladen werden.</param>
        public override void StartReadOnlyRealTimeMeasure(DateTime startTime, uint measurementInterval, byte enabledInputs, uint currentMeasureCount) 
        {
            // Attaches real-time reading to a measurement already running. The counter starts at
            // currentMeasureCount and RTM_StartTime at the given start, so RTM_ReadMeasure expects
            // the next sample at start + count * interval. It still writes the input code and
            // calls StartMeasurement(false), which sends the start-without-store command.
            this.RTM_IntervalValidation(measurementInterval);
            try
            {
                WriteMeasureInputs(enabledInputs);
            }
            catch (Exception ex)
            {
                throw new MeasureInputsNotSupportedException(ex, "", enabledInputs);
            }

            // Starting the counter at the current count keeps the expected times aligned with
            // samples already taken. For example, 10 samples at 2000 ms put the next one at start
            // + 20000.
            RTM_MeasureCounter = currentMeasureCount;
            RTM_MeasurementName = "Running measure";
            RTM_EnabledInputs = enabledInputs;
            RTM_Interval = measurementInterval;
            RTM_RecordInLogger = false;
            RTM_StartTime = startTime;

            StartMeasurement(RTM_RecordInLogger);
        }
        #endregion

        #region TimeControlledMeasure
        /// <summary>
        /// The time-controlled start time is written with the TCM start operation code.
        /// </summary>
        public override void Write_TCM_StartTime(TELTAVIODateTime value)
        {
            WriteDateTime(PreDatlogConst.OperationCode.SetTCMStartTime, value);
        }

        public override void Write_TCM_StopTime(TELTAVIODateTime value)
        {
            WriteDateTime(PreDatlogConst.OperationCode.SetTCMStopTime, value);
        }

        public override TELTAVIODateTime Read_TCM_StartTime()
        {
            // The getter passes 0 as its index parameter.
            return ReadDateTime(PreDatlogConst.OperationCode.GetTCMStartTime, 0);
        }

        public override TELTAVIODateTime Read_TCM_StopTime()
        {
            return ReadDateTime(PreDatlogConst.OperationCode.GetTCMStopTime, 0);
        }

        /// <summary>
        /// Zeitkontrollierte Messung vorbereiten
        /// </summary>
        /// <param name="measureName">Name der Messung</param>
        /// <param name="interval">Messintervallzeit [ms]</param>
        /// <param name="start">Startzeitpunkt (UTC-Zeit)</param>
        /// <param name="stop">Stopzeitpunkt (UTC-Zeit)</param>
        /// <param name="enabledTimer">true, startet die Messung mit der vorgebenen Startzeit, false nur vorbereiten.</param>
        /// <param name="measureInputs">Messeingänge 0 = Druck, 1 = Temperatur, 2 = Pulszähler und 3 = alle aktivierten Messeingänge</param>
        public override void StartTimeControlledMeasure(string measureName, uint interval, System.DateTime start, System.DateTime stop, bool enabledTimer, byte measureInputs)
        {
            // Configuration is written in a fixed order, each step followed by a 1 ms pause:
            // inputs, interval, name, start, stop. The timer starts only when enabledTimer is
            // true.
            this.WriteMeasureInputs(measureInputs);
            Thread.Sleep(1);

            WriteDeviceInterval(interval);
            Thread.Sleep(1);

            WriteMeasurementName(measureName);
            Thread.Sleep(1);

            Write_TCM_StartTime(TELTAVIODateTime.ConvertToTELTAVIODateTime(start));
            Thread.Sleep(1);

            Write_TCM_StopTime(TELTAVIODateTime.ConvertToTELTAVIODateTime(stop));
            Thread.Sleep(1);

            if (enabledTimer)
            {
                this.StartTimer();
            }
        }


        /// <summary>
        /// Startet die Vorbereitete zeitkontrollierte Messung.
        /// Nur für zeitkontrollierte Messung.
        /// </summary>
        /// <returns>true wenn der Befehl ausgeführt wurde, sonst false</returns>
        public override bool StartTimer()
        {
            // Returns true only for an explicit positive answer; null, false and any exception all
            // give false.
            bool result = false;

            try
            {
                bool? r = SendCmd(PreDatlogConst.OperationCode.CmdStartTimer);
                result = ((r.HasValue) && (r.Value)); 
            }
            catch (Exception ex)
            {
                Debug.WriteLine("PreDatLog.StartTimer()");
                Debug.WriteLine(ex.ToString());

                result =  false;
            }

            return result;
        }

        /// <summary>
        /// Stoppt Messung im Echtzeitmodus, und eine evtl. geladene Zeitkontrollierte Messung
        /// </summary>
        /// <returns>true wenn der Befehl ausgeführt wurde, sonst false</returns>
        public override bool StopTimer()
        {
            // Same result rule as StartTimer: errors are logged and become false.
            bool result = false;

            try
            {
                bool? r = SendCmd(PreDatlogConst.OperationCode.CmdStopMeasureAndTimer);
                result = ((r.HasValue) && (r.Value)); 
            }
            catch (Exception ex)
            {
                Debug.WriteLine("PreDatLog.StopTimer()");
                Debug.WriteLine(ex.ToString());

                result =  false;
            }

            return result;
        }
        #endregion



        #region IDataLoggerDevice

        #region Find Device
        /// <summary>
        /// Clears the stop flag and starts a new worker thread with this instance as its argument.
        /// pIsFindDeviceRunning is set by the worker, so it can still read false right after this
        /// returns.
        /// </summary>
        public override void StartFindDevice()
        {
            pStopFindDevice = false;

            thread_FindDevice = new Thread(Run_FindDevice);
            thread_FindDevice.Start(this);
        }

        public override void StopFindDevice()
        {
            // Only requests the stop. The worker checks it before probing the next port, so the
            // port in progress is finished first.
            pStopFindDevice = true;
        }

        public override bool IsFindDeviceRunning 
        {
            get
            {
                bool result = pIsFindDeviceRunning;
                return result;
            }
        }

        /// <summary>
        /// Probes each serial port with a separate PreDatLog instance, in reverse order of
        /// ComInfo.GetPortNames. It raises OnFindDevice on the owner for every port where Open and
        /// ReadDeviceName succeed. The owner instance never opens a port here; it only receives
        /// events and flag updates.
        /// </summary>
        private static void Run_FindDevice(object args)
        {
            string[] portNames= new string[] { };
            string sDescription= string.Empty;
            PreDatLog owner = (PreDatLog)args;
            PreDatLog PreDatLog = new PreDatLog();

            try
            {
                owner.pIsFindDeviceRunning= true;
				portNames = ComInfo.GetPortNames();
                // Reversing the list makes the scan start from the last name that
                // ComInfo.GetPortNames returned.
                Array.Reverse(portNames);

                // 600 ms timeouts on the probe instance keep an unresponsive port from stalling
                // the scan for long.
                PreDatLog.SerialPortReadTimeout = 600;
                PreDatLog.SerialPortWriteTimeout = 600;

                owner.OnBeginFindDevice(EventArgs.Empty);
                // Progress is reported as (index, port count), starting at 0 and ending at the
                // count in the finally block.
                owner.OnFindDeviceProcessing(new ProcessStateEventArgs(0, portNames.Length));
				
                for (int i = 0; (i < portNames.Length) && (!owner.pStopFindDevice); i++)
                {
                    owner.OnFindDeviceProcessing(new ProcessStateEventArgs(i, portNames.Length));

                    try {
                            PreDatLog.PortName = portNames[i];
                            // 200 ms pause before opening each port.
                            Thread.Sleep(200);
                            // Open reads the serial number and firmware version, so the values
                            // reported below come from this probe.
                            PreDatLog.Open();
                        string sSerialNumber = PreDatLog.SerialNumber;
                        sDescription = PreDatLog.ReadDeviceName();
                        Version firmwareVersion = PreDatLog.FirmwareVersion;
						owner.OnFindDevice(new FindDeviceEventArgs(DeviceTypeName, portNames[i], sDescription, sSerialNumber, firmwareVersion));
                    }
                    catch (Exception ex)
                    {
						// A port that fails is only logged, and the scan moves on to the next one.
						Debug.WriteLine(portNames[i] + ": Datenlogger Antwortet nicht. " + ex.Message);
                    }

                    // The probe is closed after every port, success or not, and close errors are
                    // ignored.
                    if (PreDatLog.IsOpen)
                    {
                        try
                        {
                            PreDatLog.Close();
                        }
                        catch(Exception)
                        { } //ignore Exception
                    }
                }
            }				
            finally
            {
                // End events and the running flag are updated even when the scan throws or was
                // stopped.
                owner.OnFindDeviceProcessing(new ProcessStateEventArgs(portNames.Length, portNames.Length));
                owner.OnEndFindDevice(EventArgs.Empty);
                owner.pIsFindDeviceRunning= false;
            }
        }
        #endregion
        #endregion


        #region More not released commands

        /// <summary>
        /// Sendet eine Button-Simulationsanweisung and den Datenlogger
        /// (Nur für Datenlogger PreDatLog mit Firmware-Version 2 oder neuer)
        /// </summary>
        /// <param name="button">Button</param>
        public void CMD_ButtonSimulation(LoggerButton button)
        {
            // 0xFF remains for an enum value that is not listed below, and is then sent as is.
            byte v = 0xFF;
            byte answer;

            if (this.FirmwareVersion.Major < 2)
                throw new NotSupportedException("Der Button-Simulationsbefehl wird erst ab der Firmware V2.x.x.x unterstützt.");

            switch (button)
            {
                case LoggerButton.On_NormalPressed:
                    v = 0;
                    break;
                case LoggerButton.BT_NormalPressed:
                    v = 1;
                    break;
                case LoggerButton.Off_NormalPressed:
                    v = 2;
                    break;
                case LoggerButton.On_LongPressed:
                    v = 3;
                    break;
                case LoggerButton.BT_LongPressed:
                    v = 4;
                    break;
                case LoggerButton.Off_LongPressed:
                    v = 5;
                    break;
            }

            // The logger must echo the sent byte. A non-byte result counts as no answer, and a
            // different byte as an invalid answer.
            object result = WriteByte(PreDatlogConst.OperationCode.CmdButtonSimulation, v);
            if ((result is byte) == false)
                throw new DataLoggerException("Es wurde keine Antwort empfangen.");

            answer = (byte)result;
            if (answer != v)
                throw new DataLoggerException(string.Format("Ungültige Antwort vom Datenlogger empfangen.\r\nDert Wert {0:X2} wurde als Antwort erwartet, es wurde jedoch {1:X2} empfangen.", v, answer));
        }

        /// <summary>
        /// Sendet den Befehl "Restore Factory Defaults" and den Datenlogger
        /// (Nur für Datenlogger PreDatLog mit Firmware-Version 2 oder neuer)
        /// </summary>
        public void CMD_RestoreFactorySettings()
        {
            if (this.FirmwareVersion.Major < 2)
                throw new NotSupportedException("Der Befehl wird erst ab der Firmware V2.x.x.x unterstützt.");

            // Restores factory settings, then closes the connection and ignores errors from Close,
            // so the caller must Open again afterward.
            bool? result = SendCmd(PreDatlogConst.OperationCode.CmdRestoreFactorySettings);
            if ((result.HasValue == false) || (result.Value == false))
                throw new DataLoggerException("Es ist ein Fehler beim wiederherstellen der Werkseinstellungen aufgetreten.");

            try
            {
                this.Close();
            }
            catch (Exception )
            { }
        }

        /// <summary>
        /// Schreibt die PreDatLog Zeit-Schwellwert Werte.
        /// </summary>
        /// <param name="minimum">Unterer schwellwert</param>
        /// <param name="maximum">Oberer Schwellwert</param>
        public void WriteZeroThreashold(float minimum, float maximum)
        {
            byte[] data = new byte[8];
            DataLoggerCommand cmd;

            if (this.FirmwareVersion.Major < 2)
                throw new NotSupportedException("Der Befehl wird erst ab der Firmware V2.x.x.x unterstützt.");

            // Besides the major-2 check, each variant recognised by IsPreDatLog or IsPreDatLogEx
            // has its own minimum version for this command.
            if (PreDatlogConst.PreDatLogVersion.IsPreDatLog(this.FirmwareVersion) && (this.FirmwareVersion < PreDatlogConst.PreDatLogVersion.SupportZeroThreashold))
                throw new NotSupportedException(string.Format("Der Befehl wird bei PreDatLog erst ab der Firmware V{0} unterstützt.", PreDatlogConst.PreDatLogVersion.SupportZeroThreashold));

            if (PreDatlogConst.PreDatLogExVersion.IsPreDatLogEx(this.FirmwareVersion) && (this.FirmwareVersion < PreDatlogConst.PreDatLogExVersion.SupportZeroThreashold))
                throw new NotSupportedException(string.Format("Der Befehl wird bei PreDatLogEx erst ab der Firmware V{0} unterstützt.", PreDatlogConst.PreDatLogVersion.SupportZeroThreashold));

            // Payload: the minimum as a single in bytes 0..3, the maximum in bytes 4..7.
            TELTAVIOConverter.EncodeSingle(minimum, data, 0);
            TELTAVIOConverter.EncodeSingle(maximum, data, 4);

            cmd = SendQuery(PreDatlogConst.OperationCode.SetZeroThreshold, data);

            if (cmd == null)
                throw new DataLoggerException("Es ist ein Fehler beim senden der Konfigurationen aufgetreten.");

            if (cmd.PackageType != 0x06)
            {
                // Same reply handling as UnlockMemory: the invalid-password NACK code is reported
                // separately from other rejections.
                if (cmd.OperationCode.OPC == PreDatlogConst.NackOperationCode.InvalidPassword.OPC)
                {
                    throw new DataLoggerException("Ungültiges Passwort.");
                }
                else
                {
                    throw new DataLoggerException("Unzulässige Konfiguration.");
                }
            }
        }

        /// <summary>
        /// Liest die PreDatLog Zeit-Schwellwert Werte.
        /// </summary>
        /// <param name="minimum">Unterer schwellwert</param>
        /// <param name="maximum">Oberer Schwellwert</param>
        public void ReadZeroThreashold(out float minimum, out float maximum)
        {
            // Both outputs start at 0 and stay there if a check below throws.
            minimum = 0;
            maximum = 0;

            byte[] data;
            DataLoggerCommand cmd = null;

            try
            {
                cmd = SendQuery(PreDatlogConst.OperationCode.GetZeroThreshold, null);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetZeroThreshold);
            }

            if (cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetZeroThreshold);
            }

            if (cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetZeroThreshold, cmd);
            }

            if (cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetZeroThreshold.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetZeroThreshold, cmd);
            }

            // A payload that is not a byte array, or is shorter than 8 bytes, is rejected before
            // decoding.
            if (cmd.Data is byte[] == false)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetZeroThreshold, cmd);
            }
            data = (byte[])cmd.Data;

            if (data.Length < 8)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nDie Antwort muß 8-Bytes lang sein.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetZeroThreshold, cmd);
            }

            minimum = TELTAVIOConverter.DecodeSingle(data, 0);
            maximum = TELTAVIOConverter.DecodeSingle(data, 4);
        }

        /// <summary>
        /// Schreibt die PreDatLog Konfigurationswerte.
        /// </summary>
        /// <param name="password">Passwort</param>
        /// <param name="serialNumber">Seriennummer 0-999999</param>
        /// <param name="preasureSensorType">Drucksensorsignaltyp</param>
        /// <param name="temperatureSensorType">Temeratursensorsignaltyp</param>
        /// <param name="pulseSensorType">Impulsedauer</param>
        /// <param name="sensorEnabled">Messeingänge öffnen oder schließen</param>        
        /// <param name="pcvEnabled">PC-Indikator aktivieren = true</param>
        /// <param name="pcvCount">Anzahl der PC-Indikator Stützstellen</param>
        /// <param name="preasureValueBegin">Drucksensor unterste Grenze (entspricht 0% Analogwert)</param>
        /// <param name="preasureValueEnd">Drucksensor unterste Grenze (entspricht 0% Analogwert)</param>
        /// <param name="preasureADCBegin">Drucksensor unterste Grenze (entspricht 0% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        /// <param name="preasureADCEnd">Drucksensor obere Grenze (entspricht 100% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        /// <param name="pressureOffset">Absolutdruckoffset [bar] (nur für Absolutdrücke)</param>
        /// <param name="temperatureValueBegin">Temperatursensor unterste Grenze (entspricht 0% Analogwert) [V oder mA]</param>
        /// <param name="temperatureValueEnd">Temperatursensor oberste Grenze (entspricht 100% Analogwert) [V oder mA]</param>
        /// <param name="temperatureADCBegin">Temperatursensor unterste Grenze (entspricht 0% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        /// <param name="temperatureADCEnd">Temperatursensor oberste Grenze (entspricht 100% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        /// <example>
        /// Druck [omBegin = -1, omEnd = 1, omADCBegin = 333, omADCEnd = 1667]
        /// Temperatur [btBegin = -100, btEnd = 100, btADCBegin = 1333, btADCEnd = 334]        
        /// </example>
        public void WriteHardwareConfig(string password, uint serialNumber, byte preasureSensorType, byte temperatureSensorType, byte pulseSensorType, byte sensorEnabled,
            bool pcvEnabled, byte pcvCount, float preasureValueBegin, float preasureValueEnd, Int16 preasureADCBegin, Int16 preasureADCEnd,
            float pressureOffset, float temperatureValueBegin, float temperatureValueEnd, Int16 temperatureADCBegin, Int16 temperatureADCEnd)
        {
            // 43-byte payload: password 0..3, zero byte 4, serial 5..8, pressure type 9,
            // temperature type 10, pulse type 11, enabled mask 12, correction flag 13, correction
            // count 14. Pressure range 15..22, pressure ADC range 23..26, temperature range
            // 27..34, temperature ADC range 35..38 and the absolute offset 39..42 follow.
            byte[] data = new byte[43];

            // The timeout is raised to 30 s before any of the checks below runs.
            SendCommandTimeout = 30000;

            // Abbruch bei Firmware Versionen die dieser Befehl nicht unterstützen.
            if (this.FirmwareVersion.Major < 2)
                throw new NotSupportedException("Der Befehl wird erst ab der Firmware V2.x.x.x unterstützt.");

            if (string.IsNullOrEmpty(password) || (password.Length != 4))
                throw new ArgumentException("Unzulässiges Passwort. Das Passwort muß aus vier Zeichen bestehen.", "password");
            
            // The serial number must fit six decimal digits, 0..999999.
            if (serialNumber > 999999)
                throw new ArgumentException("UnzulässigesSeriennummer. Zulässige Werte müssen zwischen 0-999999 liegen.", "serialNumber");

            if (preasureADCBegin > 32767)
                throw new ArgumentException("Unzulässiger Wertebereich für den Druck Analogwert. Zulässig ist 0..." + UInt16.MaxValue, "preasureADCBegin");

            if (preasureADCEnd > 32767)
                throw new ArgumentException("Unzulässiger Wertebereich für den Druck Analogwert. Zulässig ist 0..." + UInt16.MaxValue, "preasureADCEnd");

            if (temperatureADCBegin > 32767)
                throw new ArgumentException("Unzulässiger Wertebereich für den Druck Analogwert. Zulässig ist 0..." + UInt16.MaxValue, "temperatureADCBegin");

            if (temperatureADCEnd > 32767)
                throw new ArgumentException("Unzulässiger Wertebereich für den Druck Analogwert. Zulässig ist 0..." + UInt16.MaxValue, "temperatureADCEnd");

            // At most 20 correction items can be announced.
            if (pcvCount > 20)
                throw new ArgumentException("Unzulässiger Anzahl für die Druck- Korrekturwerte. Zulässig ist 0...20.", "pcvCount");


            // Password
            for (int i = 0; i < 4; i++)
            {
                data[i] = Convert.ToByte(password[i]);
            }
            data[4] = 0;

            // The serial number is written with EncodeUInt32BW, while the other multi-byte fields
            // use EncodeSingle or EncodeUInt16.
            TELTAVIOConverter.EncodeUInt32BW(serialNumber, data, 5);

            data[9] = preasureSensorType;
            data[10] = temperatureSensorType;
            data[11] = pulseSensorType;
            data[12] = sensorEnabled;

            // The flag is normalised to exactly 0x01 or 0x00 on the wire.
            if (pcvEnabled)
            {
                data[13] = 0x01; // aktiviert
            }
            else
            {
                data[13] = 0x00; // dektiviert
            }

            data[14] = pcvCount;

            TELTAVIOConverter.EncodeSingle(preasureValueBegin, data, 15);
            TELTAVIOConverter.EncodeSingle(preasureValueEnd, data, 19);
            // ADC limits are sent as their 16-bit pattern through a ushort cast, so a negative
            // value keeps its two's-complement bits.
            TELTAVIOConverter.EncodeUInt16((ushort)preasureADCBegin, data, 23);
            TELTAVIOConverter.EncodeUInt16((ushort)preasureADCEnd, data, 25);

            TELTAVIOConverter.EncodeSingle(temperatureValueBegin, data, 27);
            TELTAVIOConverter.EncodeSingle(temperatureValueEnd, data, 31);
            TELTAVIOConverter.EncodeUInt16((ushort)temperatureADCBegin, data, 35);
            TELTAVIOConverter.EncodeUInt16((ushort)temperatureADCEnd, data, 37);

            TELTAVIOConverter.EncodeSingle(pressureOffset, data, 39);

            DataLoggerCommand cmd = SendQuery(PreDatlogConst.OperationCode.SetHardwareConfig, data);

            if (cmd == null)
                throw new DataLoggerException("Es ist ein Fehler beim senden der Konfigurationen aufgetreten.");

            // Only ACK 0x06 counts as accepted. The invalid-password NACK code is told apart from
            // other rejections.
            if (cmd.PackageType != 0x06)
            {
                if (cmd.OperationCode.OPC == PreDatlogConst.NackOperationCode.InvalidPassword.OPC)
                {
                    throw new DataLoggerException("Ungültiges Passwort.");
                }
                else
                {
                    throw new DataLoggerException("Unzulässige Konfiguration.");
                }
            }

            // A successful write closes the connection, and the caller must Open again to
            // continue.
            Close();
        }

        /// <summary>
        /// Liest die PreDatLog Konfigurationswerte.
        /// </summary>
        /// <param name="preasureSensorType">Drucksensorsignaltyp</param>
        /// <param name="temperatureSensorType">Temeratursensorsignaltyp</param>
        /// <param name="pulseSensorType">Impulsedauer</param>
        /// <param name="sensorEnabled">Messeingänge öffnen oder schließen</param>
        /// <param name="pcvEnabled">PC-Indikator aktiviert</param>
        /// <param name="pcvCount">PC-Indikator Stützstellenanzahl</param>
        /// <param name="preasureValueBegin">Drucksensor unterste Grenze (entspricht 0% Analogwert)</param>
        /// <param name="preasureValueEnd">Drucksensor unterste Grenze (entspricht 0% Analogwert)</param>
        /// <param name="preasureADCBegin">Drucksensor unterste Grenze (entspricht 0% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        /// <param name="preasureADCEnd">Drucksensor obere Grenze (entspricht 100% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        /// <param name="pressureOffset">Absolutdruckoffset [bar] (nur für Absolutdrücke)</param>
        /// <param name="temperatureValueBegin">Temperatursensor unterste Grenze (entspricht 0% Analogwert) [V oder mA]</param>
        /// <param name="temperatureValueEnd">Temperatursensor oberste Grenze (entspricht 100% Analogwert) [V oder mA]</param>
        /// <param name="temperatureADCBegin">Temperatursensor unterste Grenze (entspricht 0% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        /// <param name="temperatureADCEnd">Temperatursensor oberste Grenze (entspricht 100% Messbereich - zugeordneter Analogwert) [mV oder µA]</param>
        public void ReadHardwareConfig(out byte preasureSensorType, out byte temperatureSensorType, out byte pulseSensorType, out byte sensorEnabled,
             out bool pcvEnabled, out byte pcvCount, out float preasureValueBegin, out float preasureValueEnd, out Int16 preasureADCBegin, out Int16 preasureADCEnd,
             out float pressureOffset, out float temperatureValueBegin, out float temperatureValueEnd, out Int16 temperatureADCBegin, out Int16 temperatureADCEnd)
        {
            preasureSensorType = 0;
            temperatureSensorType = 0;
            pulseSensorType = 0;
            sensorEnabled = 0;
            pcvEnabled = false;
            pcvCount = 0;
            preasureValueBegin = 0;
            preasureValueEnd = 0;
            preasureADCBegin = 0;
            preasureADCEnd = 0;
            temperatureValueBegin = 0;
            temperatureValueEnd = 0;
            temperatureADCBegin = 0;
            temperatureADCEnd = 0;
            pressureOffset = 0;

            byte[] data;
            DataLoggerCommand cmd = null;

            try
            {
                cmd = SendQuery(PreDatlogConst.OperationCode.GetHardwareConfig, null);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetHardwareConfig);
            }

            if (cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetHardwareConfig);
            }

            if (cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetHardwareConfig, cmd);
            }

            if (cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetHardwareConfig.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetHardwareConfig, cmd);
            }

            if (cmd.Data is byte[] == false)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetHardwareConfig, cmd);
            }
            data = (byte[])cmd.Data;

            if (data.Length < 30)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nDie Antwort muß 30-Bytes lang sein.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetHardwareConfig, cmd);
            }

            // Reply layout: types and mask in bytes 0..3, correction flag in 4 (any nonzero is
            // true), count in 5, pressure range 6..13, pressure ADC 14..17, temperature range
            // 18..25, temperature ADC 26..29, offset from 30. Unlike the write payload it carries
            // no password or serial number.
            preasureSensorType = data[0];
            temperatureSensorType = data[1];
            pulseSensorType = data[2];
            sensorEnabled = data[3];
            pcvEnabled = (data[4] != 0x00);
            pcvCount = data[5];
            preasureValueBegin = TELTAVIOConverter.DecodeSingle(data, 6);
            preasureValueEnd = TELTAVIOConverter.DecodeSingle(data, 10);
            // ADC values are read unsigned and cast back to Int16, mirroring the ushort cast in
            // WriteHardwareConfig.
            preasureADCBegin = (Int16)TELTAVIOConverter.DecodeUInt16(data, 14);
            preasureADCEnd = (Int16)TELTAVIOConverter.DecodeUInt16(data, 16);
            temperatureValueBegin = TELTAVIOConverter.DecodeSingle(data, 18);
            temperatureValueEnd = TELTAVIOConverter.DecodeSingle(data, 22);
            temperatureADCBegin = (Int16)TELTAVIOConverter.DecodeUInt16(data, 26);
            temperatureADCEnd = (Int16)TELTAVIOConverter.DecodeUInt16(data, 28);
            pressureOffset = TELTAVIOConverter.DecodeSingle(data, 30);
        }

        /// <summary>
        /// Schreibt die PreDatLog Druck- Korrekturwerten.
        /// Diese Daten sind Freigegeben wenn im HardwareConfig PcvEnabled true ist.
        /// </summary>
        /// <param name="password">Passwort</param>
        /// <param name="index">Index im PCVArray, (normalerweise ist der Index = 0)</param>
        /// <param name="items">Array mit den Druckkalibrierdaten</param>
        /// <example>		
        /// PreasureCalibrationItem pd = new PreasureCalibrationItem();
        /// pd.PreasureRangeBegin = -1.0f;
        /// pd.PreasureRangeEnd = 1.0f;
        /// pd.CorrectionValue = 1.0f;
        /// </example>
        public void WritePCVItems(string password, byte index, PreasureCalibrationItem[] items)
        {
            // Payload: password 0..3, zero byte 4, start index 5, then 12 bytes per item (range
            // begin, range end, correction, as singles). For example, 3 items need 6 + 36 = 42
            // bytes.
            SendCommandTimeout = 30000;
            byte[] data;
            byte sizeData;

            // Abbruch bei Firmware Versionen die dieser Befehl nicht unterstützen.
            if (this.FirmwareVersion.Major < 2)
                throw new NotSupportedException("Der Befehl wird erst ab der Firmware V2.x.x.x unterstützt.");

            if (string.IsNullOrEmpty(password) || (password.Length != 4))
                throw new ArgumentException("Unzulässiges Passwort. Das Passwort muß aus vier Zeichen bestehen.", "password");

            // A null or empty item array is refused before anything is sent.
            if ((items == null) || (items.Length == 0))
                throw new ArgumentNullException("items", "Es müssen Druckkalibrierdaten übergeben werden.");

            // The size is held in a byte: 20 items need 246 bytes, while 21 would need 258, which
            // exceeds a byte.
            sizeData = (byte)(6 + (items.Length * 12));
            data = new byte[sizeData];

            // Password
            for (int i = 0; i < 4; i++)
            {
                data[i] = Convert.ToByte(password[i]);
            }
            data[4] = 0;

            data[5] = index;

            for (int i = 0; i < items.Length; i++)
            {
                TELTAVIOConverter.EncodeSingle(items[i].PreasureRangeBegin, data, 6 + (i * 12));
                TELTAVIOConverter.EncodeSingle(items[i].PreasureRangeEnd, data, 10 + (i * 12));
                TELTAVIOConverter.EncodeSingle(items[i].CorrectionValue, data, 14 + (i * 12));
            }

            DataLoggerCommand cmd = SendQuery(PreDatlogConst.OperationCode.SetPCVItems, data);

            if (cmd == null)
                throw new DataLoggerException("Es ist ein Fehler beim senden der Kalibrierungsdaten aufgetreten.");

            // Rejections are split like the configuration writes: invalid password, or invalid
            // calibration data.
            if (cmd.PackageType != 0x06)
            {
                if (cmd.OperationCode.OPC == PreDatlogConst.NackOperationCode.InvalidPassword.OPC)
                {
                    throw new DataLoggerException("Ungültiges Passwort.");
                }
                else
                {
                    throw new DataLoggerException("Unzulässige Kalibrierungsdaten.");
                }
            }
        }


        /// <summary>
        /// Liest die PreDatLog Druck- Korrekturwerten.
        /// Diese Daten sind Freigegeben wenn im HardwareConfig PcvEnabled true ist.
        /// </summary>
        /// <param name="index">Index im PCVArray, (normalerweise ist der Index = 0)</param>
        /// <param name="count">Anzahl der PC-Indikator Stützstellen</param>
        /// <example>		
        /// PreasureCalibrationItem[] pd = ReadPCVItems();
        /// </example>
        public PreasureCalibrationItem[] ReadPCVItems(byte index, byte count)
        {
            // Requests count items starting at index. The reply must hold at least count * 12
            // bytes, and each item is three singles at offsets 0, 4 and 8 of its slot. With count
            // 0 the query is still sent and an empty array comes back.
            PreasureCalibrationItem[] result = new PreasureCalibrationItem[count];

            byte[] data = new byte[2];
            data[0] = index;
            data[1] = count;

            DataLoggerCommand cmd = null;
            try
            {
                cmd = SendQuery(PreDatlogConst.OperationCode.GetPCVItems, data);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(ex, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetHardwareConfig);
            }

            if (cmd == null)
            {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetPCVItems);
            }

            if (cmd.PackageType == 0x15)
            {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.NackReceived, PreDatlogConst.OperationCode.GetPCVItems, cmd);
            }

            if (cmd.OperationCode.OPC != PreDatlogConst.OperationCode.GetPCVItems.OPC)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetPCVItems, cmd);
            }

            if (cmd.Data is byte[] == false)
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetPCVItems, cmd);
            }
            byte[] pdata = (byte[])cmd.Data;

            if (pdata.Length < (count * 12))
            {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.\r\nDie Antwort hat zuwenig Daten.", DataLoggerCmdException.CommandErrorKind.Unknown, PreDatlogConst.OperationCode.GetPCVItems, cmd);
            }

            // Items are rebuilt in reply order, so result[0] corresponds to the requested start
            // index.
            for (int i = 0; i < count; i++)
            {
                float a = TELTAVIOConverter.DecodeSingle(pdata, (i * 12));
                float b = TELTAVIOConverter.DecodeSingle(pdata, (i * 12) + 4);
                float c = TELTAVIOConverter.DecodeSingle(pdata, (i * 12) + 8);

                result[i] = new PreasureCalibrationItem(a, b, c);
            }

            return result;
        }

        /// <summary>
        /// Liest die I2C-Adresse für den Drucksensor
        /// Der Befehl wird erst ab der Firmware Version MinimumVersion_I2CAddress unterstützt!
        /// </summary>
        public byte ReadI2CAddressPS() 
        {
            byte? value = ReadByte(PreDatlogConst.OperationCode.GetI2CAddressPS);

            if (VersionEx.Compare(FirmwareVersion, PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress) < 0)
                throw new NotSupportedException(string.Format("Die I2C-Adressen werden erst ab der Firmware Version {0} unterstützt.", PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress));

            if (value.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetI2CAddressPS);

            return value.Value;
        }

        /// <summary>
        /// Schreibt die I2C-Adresse für den Drucksensor
        /// Der Befehl wird erst ab der Firmware Version MinimumVersion_I2CAddress unterstützt!
        /// </summary>
        /// <param name="value">I2C-Adresse</param>
        public void WriteI2CAddressPS(byte value) 
        {
            // Writing refuses firmware below MinimumVersion_I2CAddress before sending anything.
            if (VersionEx.Compare(FirmwareVersion, PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress) < 0)
                throw new NotSupportedException(string.Format("Die I2C-Adressen werden erst ab der Firmware Version {0} unterstützt.", PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress));

            this.WriteByte(PreDatlogConst.OperationCode.SetI2CAddressPS, value);
        }

        /// <summary>
        /// Liest die I2C-Adresse für den ADC
        /// Der Befehl wird erst ab der Firmware Version MinimumVersion_I2CAddress unterstützt!
        /// </summary>
        public byte ReadI2CAddressADC()
        {
            byte? value = ReadByte(PreDatlogConst.OperationCode.GetI2CAddressADC);

            if (VersionEx.Compare(FirmwareVersion, PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress) < 0)
                throw new NotSupportedException(string.Format("Die I2C-Adressen werden erst ab der Firmware Version {0} unterstützt.", PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress));

            if (value.HasValue == false)
                throw new DataLoggerCmdException("Fehler beim laden der Einstellung.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, PreDatlogConst.OperationCode.GetI2CAddressADC);

            return value.Value;
        }

        /// <summary>
        /// Schreibt die I2C-Adresse für den ADC
        /// Der Befehl wird erst ab der Firmware Version MinimumVersion_I2CAddress unterstützt!
        /// </summary>
        /// <param name="value">I2C-Adresse</param>
        public void WriteI2CAddressADC(byte value)
        {
            // Same firmware gate as the pressure-sensor address, checked before sending.
            if (VersionEx.Compare(FirmwareVersion, PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress) < 0)
                throw new NotSupportedException(string.Format("Die I2C-Adressen werden erst ab der Firmware Version {0} unterstützt.", PreDatlogConst.SupportVersion.MinimumVersion_I2CAddress));

            this.WriteByte(PreDatlogConst.OperationCode.SetI2CAddressADC, value);
        }
        #endregion
        

        /// <summary>
        /// Plain holder for the calibration read by ReadDeviceConfig and ReadPCVItems, passed whole
        /// to ReadMeasurementsFromFileV2DM. Its fields are public so they can be filled as out
        /// arguments.
        /// </summary>
        private class HardwareConfigData
        {
            public byte preassureSensorType;
            public byte temperatureSensorType;
            public float preasureOffset;
            public float preasureValueBegin;
            public float preasureValueEnd;
            public Int16 preasureADCBegin;
            public Int16 preasureADCEnd;
            public float temperatureValueBegin;
            public float temperatureValueEnd;
            public Int16 temperatureADCBegin;
            public Int16 temperatureADCEnd;

            public bool pcvEnabled;
            public byte pcvCount;
            /// <summary>
            /// Set to the items from ReadPCVItems, or to an empty array when corrections are
            /// disabled, so the pressure decoder always gets a non-null array.
            /// </summary>
            public PreasureCalibrationItem[] pcv_Items;
            
        }
    }
}
