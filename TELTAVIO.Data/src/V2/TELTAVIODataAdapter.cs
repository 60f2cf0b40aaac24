using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Threading;
using System.IO.Compression;
using System.IO.Packaging;
using System.IO;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using PELBEZA.ProgressInterface;
using TELTAVIO.Data.NMEA;
using TELTAVIO.Data.V2.Core;

namespace TELTAVIO.Data.V2
{
    public class TELTAVIODataAdapter
    {
        /// <summary>
        /// Column name of the record id {DataLoggerInfo}.ID in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_ID = "DataLoggerInfo_ID";
        /// <summary>
        /// Column name of the record seriel number {DataLoggerInfo}.SerialNumber in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_SerialNumber = "SerialNumber";
        /// <summary>
        /// Column name of the record description {DataLoggerInfo}.Description in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Description = "Description";
        /// <summary>
        /// Column name of the record company {DataLoggerInfo}.Company in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Company = "Company";
        /// <summary>
        /// Column name of the record street {DataLoggerInfo}.Street in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Street = "Street";
        /// <summary>
        /// Column name of the record zip code {DataLoggerInfo}.ZipCode in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_ZipCode = "ZipCode";
        /// <summary>
        /// Column name of the record location {DataLoggerInfo}.Location in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Location = "Location";
        /// <summary>
        /// Column name of the record phone {DataLoggerInfo}.Phone in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Phone = "Phone";
        /// <summary>
        /// Column name of the record device type {DataLoggerInfo}.DeviceType in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_DeviceType = "DeviceType";
        /// <summary>
        /// Column name of the record firmware version {DataLoggerInfo}.FirmwareVersion in the data loggers table.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_FirmwareVersion = "FirmwareVersion";
        //--- end of ColumnName_DataLoggerInfo_XXXX-region ---

        /// <summary>
        /// Column name of the record id {Record}.ID in the records table.
        /// </summary>
        public const string ColumnName_Record_ID = "Record_ID";
        /// <summary>
        /// Column name of the record id {Record}.RecordIDFromDevice in the records table.
        /// </summary>
        public const string ColumnName_Record_RecIDFromDevice = "RecordID_From_Device";
        /// <summary>
        /// Column name of the record id {Record}.DataLoggerInfoID in the records table.
        /// </summary>
        public const string ColumnName_Record_DataLoggerInfoID = "DataLoggerInfoID";
        /// <summary>
        /// Column name of the record id {Record}.MesurementName in the records table.
        /// </summary>
        public const string ColumnName_Record_MesurementName = "MesurementName";
        /// <summary>
        /// Column name of the record id {Record}.StartTime in the records table.
        /// </summary>
        public const string ColumnName_Record_StartTime = "StartTime";
        /// <summary>
        /// Column name of the record id {Record}.StopTime in the records table.
        /// </summary>
        public const string ColumnName_Record_StopTime = "StopTime";
        /// <summary>
        /// Column name of the record id {Record}.Interval in the records table.
        /// </summary>
        public const string ColumnName_Record_Interval = "Interval";
        /// <summary>
        /// Column name of the record id {Record}.MeasureCount in the records table.
        /// </summary>
        public const string ColumnName_Record_MeasureCount = "MeasureCount";
        /// <summary>
        /// Column name of the record id {Record}.MeasureInputs in the records table.
        /// </summary>
        public const string ColumnName_Record_MeasureInputs = "MeasureInputs";
        /// <summary>
        /// Column name of the record id {Record}.TotalFlow in the records table.
        /// </summary>
        public const string ColumnName_Record_TotalFlow = "TotalFlow";
        //--- end of ColumnName_Record_XXXX-region ---
        /// <summary>
        /// Column name of the measure id {*Measure}.ID in the measure table.
        /// </summary>
        public const string ColumnName_Measure_ID = "Measure_ID";
        /// <summary>
        /// Column name of the measure id record {*Measure}.RecordID in the measure table.
        /// </summary>
        public const string ColumnName_Measure_RecordID = "RecordID";
        /// <summary>
        /// Column name of the measure number {*Measure}.Number in the measure table.
        /// </summary>
        public const string ColumnName_Measure_Number = "Number";
        /// <summary>
        /// Column name of the measure stamp {*Measure}.Stamp in the measure table.
        /// </summary>
        public const string ColumnName_Measure_Stamp = "Stamp";
        /// <summary>
        /// Column name of the measure preasure {*Measure}.Preasure in the measure table.
        /// </summary>
        public const string ColumnName_Measure_Preasure = "Preasure";
        /// <summary>
        /// Column name of the measure temperature {*Measure}.Temperature in the measure table.
        /// </summary>
        public const string ColumnName_Measure_Temperature = "Temperature";
        /// <summary>
        /// Column name of the measure pulse {*Measure}.Pulse in the measure table.
        /// </summary>
        public const string ColumnName_Measure_Pulse = "Pulse";
        /// <summary>
        /// Column name of the measure flow {*Measure}.Flow in the measure table.
        /// </summary>
        public const string ColumnName_Measure_Flow = "Flow";
        //--- end of ColumnName_Measure_XXXX-region ---


        /// <summary>
        /// Column name of the gps id {GPS}.ID in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_ID = "GPS_ID";
        /// <summary>
        /// Column name of the record id {GPS}.RecordID in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_RecordID = "RecordID";
        /// <summary>
        /// Column name of the start utc time {GPS}.StartPosition.UTCTimeData in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_UTCTime = "Start_UTCTime";
        /// <summary>
        /// Column name of the start latitude {GPS}.StartPosition.Latitude in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_Latitude = "Start_Latitude";
        /// <summary>
        /// Column name of the start latitude orientation {GPS}.StartPosition.LatitudeOrientation in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LatitudeOrientation = "Start_LatitudeOrientation";
        /// <summary>
        /// Column name of the start latitude C.V. grad {GPS}.StartPosition.LatitudeValue.Grad in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LatitudeCVGrad = "Start_LatitudeCVGrad";
        /// <summary>
        /// Column name of the start latitude C.V. minutes {GPS}.StartPosition.LatitudeValue.Minutes in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LatitudeCVMinutes = "Start_LatitudeCVMinutes";
        /// <summary>
        /// Column name of the start latitude C.V. orientation {GPS}.StartPosition.LatitudeValue.Orientaion in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LatitudeCVOrientation = "Start_LatitudeCVOrientation";
        /// <summary>
        /// Column name of the start longitude {GPS}.StartPosition.Longitude in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_Longitude = "Start_Longitude";
        /// <summary>
        /// Column name of the start longitude orientation {GPS}.StartPosition.LongitudeOrientation in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LongitudeOrientation = "Start_LongitudeOrientation";
        /// <summary>
        /// Column name of the start longitude C.V. grad {GPS}.StartPosition.LongitudeValue.Grad in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LongitudeCVGrad = "Start_LongitudeCVGrad";
        /// <summary>
        /// Column name of the start longitude C.V. minutes {GPS}.StartPosition.LongitudeValue.Minutes in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LongitudeCVMinutes = "Start_LongitudeCVMinutes";
        /// <summary>
        /// Column name of the start longitude C.V. orientation {GPS}.StartPosition.LongitudeValue.Orientaion in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_LongitudeCVOrientation = "Start_LongitudeCVOrientation";
        /// <summary>
        /// Column name of the start qulity {GPS}.StartPosition.Quality in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_Quality = "Start_Quality";
        /// <summary>
        /// Column name of the start number of satellites {GPS}.StartPosition.NumberOfSatellites in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_NumberOfSatellites = "Start_NumberOfSatellites";
        /// <summary>
        /// Column name of the start dilution of precision {GPS}.StartPosition.DilutionOfPrecision in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_DilutionOfPrecision = "Start_DilutionOfPrecision";
        /// <summary>
        /// Column name of the start mean sea level {GPS}.StartPosition.MeanSeaLevel in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_MeanSeaLevel = "Start_MeanSeaLevel";
        /// <summary>
        /// Column name of the start mean sea level unit {GPS}.StartPosition.MeanSeaLevelUnit in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit = "Start_MeanSeaLevelUnit";
        /// <summary>
        /// Column name of the start geoidal separation {GPS}.StartPosition.GeoidalSeparation in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_GeoidalSeparation = "Start_GeoidalSeparation";
        /// <summary>
        /// Column name of the start geoidal separation unit {GPS}.StartPosition.GeoidalSeparationUnit in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit = "Start_GeoidalSeparationUnit";
        /// <summary>
        /// Column name of the start age {GPS}.StartPosition.Age in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_Age = "Start_Age";
        /// <summary>
        /// Column name of the start dgps reference station identification {GPS}.StartPosition.DGPSRef in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Start_DGPSRef = "Start_DGPSRef";

        /// <summary>
        /// Column name of the stop utc time {GPS}.StopPosition.UTCTimeData in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_UTCTime = "Stop_UTCTime";
        /// <summary>
        /// Column name of the stop latitude {GPS}.StopPosition.Latitude in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_Latitude = "Stop_Latitude";
        /// <summary>
        /// Column name of the stop latitude orientation {GPS}.StopPosition.LatitudeOrientation in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LatitudeOrientation = "Stop_LatitudeOrientation";
        /// <summary>
        /// Column name of the stop latitude C.V. grad {GPS}.StopPosition.LatitudeValue.Grad in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LatitudeCVGrad = "Stop_LatitudeCVGrad";
        /// <summary>
        /// Column name of the stop latitude C.V. minutes {GPS}.StopPosition.LatitudeValue.Minutes in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LatitudeCVMinutes = "Stop_LatitudeCVMinutes";
        /// <summary>
        /// Column name of the stop latitude C.V. orientation {GPS}.StopPosition.LatitudeValue.Orientaion in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LatitudeCVOrientation = "Stop_LatitudeCVOrientation";
        /// <summary>
        /// Column name of the stop longitude {GPS}.StopPosition.Longitude in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_Longitude = "Stop_Longitude";
        /// <summary>
        /// Column name of the stop longitude orientation {GPS}.StopPosition.LongitudeOrientation in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LongitudeOrientation = "Stop_LongitudeOrientation";
        /// <summary>
        /// Column name of the stop longitude C.V. grad {GPS}.StopPosition.LongitudeValue.Grad in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LongitudeCVGrad = "Stop_LongitudeCVGrad";
        /// <summary>
        /// Column name of the stop longitude C.V. minutes {GPS}.StopPosition.LongitudeValue.Minutes in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LongitudeCVMinutes = "Stop_LongitudeCVMinutes";
        /// <summary>
        /// Column name of the stop longitude C.V. orientation {GPS}.StopPosition.LongitudeValue.Orientaion in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_LongitudeCVOrientation = "Stop_LongitudeCVOrientation";
        /// <summary>
        /// Column name of the stop qulity {GPS}.StopPosition.Quality in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_Quality = "Stop_Quality";
        /// <summary>
        /// Column name of the stop number of satellites {GPS}.StopPosition.NumberOfSatellites in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_NumberOfSatellites = "Stop_NumberOfSatellites";
        /// <summary>
        /// Column name of the stop dilution of precision {GPS}.StopPosition.DilutionOfPrecision in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision = "Stop_DilutionOfPrecision";
        /// <summary>
        /// Column name of the stop mean sea level {GPS}.StopPosition.MeanSeaLevel in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_MeanSeaLevel = "Stop_MeanSeaLevel";
        /// <summary>
        /// Column name of the stop mean sea level unit {GPS}.StopPosition.MeanSeaLevelUnit in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit = "Stop_MeanSeaLevelUnit";
        /// <summary>
        /// Column name of the stop geoidal separation {GPS}.StopPosition.GeoidalSeparation in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_GeoidalSeparation = "Stop_GeoidalSeparation";
        /// <summary>
        /// Column name of the stop geoidal separation unit {GPS}.StopPosition.GeoidalSeparationUnit in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit = "Stop_GeoidalSeparationUnit";
        /// <summary>
        /// Column name of the stop age {GPS}.StopPosition.Age in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_Age = "Stop_Age";
        /// <summary>
        /// Column name of the stop dgps reference station identification {GPS}.StopPosition.DGPSRef in the gps tagle.
        /// </summary>
        public const string ColumnName_HyDatLogGPS_Stop_DGPSRef = "Stop_DGPSRef";
        //--- end of ColumnName_HyDatLogGPS_XXXX-region ---

        /// <summary>
        /// The prefix of the filename of a security point file.
        /// </summary>
        public const string SecurityPointNamePrefix = "SP-";
        /// <summary>
        /// The prefix of the filename of a restore security point file.
        /// </summary>
        public const string ResoreSecurityPointNamePrefix = "RP-";

        /// <summary>
        /// This caches record ids that are known to exist. It grows for the whole life of the
        /// adapter and is never trimmed.
        /// </summary>
        private readonly List<uint> StoredRecordIDs = new List<uint>();

        /// <summary>
        /// This holds the conversion thread while it runs. The thread sets it back to null when it
        /// finishes.
        /// </summary>
        private Thread thread_ConvertV1ToV2 = null;

        /// <summary>
        /// Contructor of the class TELTAVIODataAdapter.
        /// </summary>
        public TELTAVIODataAdapter()
        {
            this.IsStateConverting = false;
            this.RecordTable = null;
            this.PreDatLogMesurementTable = null;
            this.IsOpen = false;
            this.Source = string.Empty;
            // By default five security points and five restore points are kept.
            this.SecurityPointCount = 5;
        }

        private event ProcessStateEventHandler eh_BeginConversions = null;
        private event EventHandler eh_EndConversions = null;

        /// <summary>
        /// Bevor the conversion beginns. 
        /// </summary>
        public event ProcessStateEventHandler BeginConversions
        {
            add { eh_BeginConversions += value; }
            remove { eh_BeginConversions -= value; }
        }
        /// <summary>
        /// If the conversion from the old database structure to the new is complete.
        /// </summary>
        public event EventHandler EndConversions
        {
            add { eh_EndConversions += value; }
            remove { eh_EndConversions -= value; }
        }

        /// <summary>
        /// Fires the event: BeginConversions
        /// </summary>
        /// <param name="args">The initialize arguments of the progress state interface.</param>
        protected virtual void OnBeginConversions(ProcessStateEventArgs args)
        {
            if (eh_BeginConversions != null)
                eh_BeginConversions(this, args);
        }
        /// <summary>
        /// Fires the event: EndConversions
        /// </summary>
        protected virtual void OnEndConversions(EventArgs args)
        {
            if (eh_EndConversions != null)
                eh_EndConversions(this, args);
        }

        /// <summary>
        /// Gets or sets the serial number of the device from which the data are to be put off.
        /// This value is used to clarify the data of the device in the database.
        /// Valid serial numbers, for example, are: "00000" to "999999"
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets a reference to the internal data logger info table.
        /// </summary>
        protected DataLoggerInfoTable DataLoggerInfoTable { get; private set; }
        /// <summary>
        /// Gets a reference to the internal record table.
        /// </summary>
        protected RecordTable RecordTable { get; private set; }
        /// <summary>
        /// Gets a reference to the internal pre datlog mesurement table.
        /// </summary>
        protected PreDatLogMesurementTable PreDatLogMesurementTable { get; private set; }
        /// <summary>
        /// Gets a reference to the internal hy datlog mesurement table.
        /// </summary>
        protected HyDatLogMesurementTable HyDatLogMesurementTable { get; private set; }
        /// <summary>
        /// Gets a reference to the internal gps table.
        /// </summary>
        protected GPSTable GPSTable { get; private set; }

        /// <summary>
        /// Gets if the connection is open.
        /// </summary>
        public bool IsOpen { get; private set; }
        /// <summary>
        /// Opens the internal tables.
        /// </summary>
        public void Open()
        {
            TableVersion typeVersion = new TableVersion(1, 0, 0, 0);

            // Open may be called only once per Close. RestoreSecurityPoint and ResetDatabase
            // depend on that, which is why they call Close first.
            if(IsOpen)
                throw new InvalidOperationException("Die Verbindung ist bereits geöffnet.");

            // Source must be an existing directory. The five table files are placed inside it
            // under fixed names.
            if(string.IsNullOrEmpty(Source))
                throw new InvalidOperationException("Quellorder wurde nicht definiert.");
            if (!Directory.Exists(Source))
                throw new InvalidOperationException(string.Format("Der Quellorder \"{0}\" konnte nicht gefunden werden.", Source));
            // This guards against starting a second conversion while the first thread still owns
            // the tables; it comes before the tables are replaced.
            if (IsStateConverting || thread_ConvertV1ToV2 != null)
                throw new InvalidOperationException("Die Konvertierung wird bereits ausgeführt.");
            
            try
            {
                // The tables are created in a fixed order: loggers, GPS, records, then the two
                // measurement tables. The version check below needs the PDL measurement table to
                // be initialized already.
                this.DataLoggerInfoTable = new DataLoggerInfoTable();
                this.DataLoggerInfoTable.Source = Path.Combine(Source, "DataLogger.db");
                this.DataLoggerInfoTable.Initialize();

                this.GPSTable = new GPSTable();
                this.GPSTable.Source = Path.Combine(Source, "Records_GPS.db");
                this.GPSTable.Initialize();

                this.RecordTable = new RecordTable();
                this.RecordTable.Source = Path.Combine(Source, "Records.db");
                this.RecordTable.Initialize();

                this.PreDatLogMesurementTable = new PreDatLogMesurementTable();
                this.PreDatLogMesurementTable.Source = Path.Combine(Source, "PDLMeasurements.db");
                this.PreDatLogMesurementTable.Initialize();

                this.HyDatLogMesurementTable = new HyDatLogMesurementTable();
                this.HyDatLogMesurementTable.Source = Path.Combine(Source, "HDLMeasurements.db");
                this.HyDatLogMesurementTable.Initialize();

                if (this.PreDatLogMesurementTable.Version.Compare(typeVersion) == 0)
                {
                    thread_ConvertV1ToV2 = new Thread(ConvertV1ToV2_Run);
                    thread_ConvertV1ToV2.Start(this);
                }
                else
                {
                    // IsOpen is set only when no conversion is started. Every method that checks
                    // IsOpenValidation throws until then.
                    IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                if (this.DataLoggerInfoTable != null)
                {
                    this.DataLoggerInfoTable.Dispose();
                    this.DataLoggerInfoTable = null;
                }
                if (this.RecordTable != null)
                {
                    this.RecordTable.Dispose();
                    this.RecordTable = null;
                }
                if (this.GPSTable != null)
                {
                    this.GPSTable.Dispose();
                    this.GPSTable = null;
                }
                if (this.PreDatLogMesurementTable != null)
                {
                    this.PreDatLogMesurementTable.Dispose();
                    this.PreDatLogMesurementTable = null;
                }
                if (this.HyDatLogMesurementTable != null)
                {
                    this.HyDatLogMesurementTable.Dispose();
                    this.HyDatLogMesurementTable = null;
                }

                IsOpen = false;
                throw new InvalidOperationException("Es ist ein Fehler beim öffnen der Verbindung aufgetreten.", ex);
            }
        }
        /// <summary>
        /// Closes the internal tables.
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                if (this.DataLoggerInfoTable != null)
                {
                    this.DataLoggerInfoTable.Dispose();
                    this.DataLoggerInfoTable = null;
                }
                if (this.RecordTable != null)
                {
                    this.RecordTable.Dispose();
                    this.RecordTable = null;
                }
                if (this.GPSTable != null)
                {
                    this.GPSTable.Dispose();
                    this.GPSTable = null;
                }
                if (this.PreDatLogMesurementTable != null)
                {
                    this.PreDatLogMesurementTable.Dispose();
                    this.PreDatLogMesurementTable = null;
                }
                if (this.HyDatLogMesurementTable != null)
                {
                    this.HyDatLogMesurementTable.Dispose();
                    this.HyDatLogMesurementTable = null;
                }

                IsOpen = false;
            }
        }

        /// <summary>
        /// Checks if the PreDatLog- OR HyDatLog-Records in the database a record with the given primary key has measurements.
        /// </summary>
        /// <param name="recordID">The primary key of the record.</param>
        /// <param name="hasPreasure">Returns TRUE, if a preasure measure in the record exists, otherwise FALSE.</param>
        /// <param name="hasTemperature">Returns TRUE, if a temperature measure in the record exists, otherwise FALSE.</param>
        /// <param name="hasPulse">Returns TRUE, if a pulse measure in the record exists, otherwise FALSE.</param>
        /// <param name="hasFlow">Returns TRUE, if a flow measure in the record exists, otherwise FALSE.</param>
        public void HasMeasurements(uint recordID, out bool hasPreasure, out bool hasTemperature, out bool hasPulse, out bool hasFlow)
        {
            DataRow row;
            DataRow logger;
            string deviceType;

            hasPreasure = false;
            hasTemperature = false;
            hasPulse = false;
            hasFlow = false;

            row = this.SelectOneRecord(recordID);
            if(row == null)
                return;

            logger = this.SelectOneDataLoggerInfo((uint)row[ColumnName_Record_DataLoggerInfoID]);
            if (logger == null)
                return;

            deviceType = (string)logger[ColumnName_DataLoggerInfo_DeviceType];
            // The device type is matched case-insensitively against "PDL" and "HyDatLog". Any
            // other type leaves all four flags false.
            if (string.Compare(deviceType, "PDL", true) == 0)
            {
                // PDL measurements carry pulse and no flow, and HyDatLog carries flow and no
                // pulse, so each table fills a different last flag.
                this.PreDatLogMesurementTable.HasMeasurements(recordID, out hasPreasure, out hasTemperature, out hasPulse);
            }
            else if (string.Compare(deviceType, "HyDatLog", true) == 0)
            {
                this.HyDatLogMesurementTable.HasMeasurements(recordID, out hasPreasure, out hasTemperature, out hasFlow);
            }
        }

        public uint Insert(uint recordIDFromDevice, uint dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, uint interval, byte measureInputs, float? totalFlow, TELTAVIO.Devices.DataLoggerMeasurement[] measurements)
        {
            uint recordID;

            recordID = this.InsertRecord(recordIDFromDevice, dataLoggerInfoID, mesurementName, startTime, stopTime, interval, measureInputs, totalFlow);

            // A record without measurements is stored with a MeasureCount of 0 and nothing more.
            if (measurements == null || measurements.Length == 0)
                return recordID;

            // The measurement table is chosen by the type of the first element. The whole array is
            // assumed to hold measurements of that one kind.
            if (measurements[0] is TELTAVIO.Devices.HyDatLogMeasurement)
            {
                this.HyDatLogMesurementTable.Insert(recordID, interval, measurements);
            }
            else if (measurements[0] is TELTAVIO.Devices.PreDatLogMeasurement)
            {
                this.PreDatLogMesurementTable.Insert(recordID, interval, measurements);
            }

            // MeasureCount is counted again from the table after the bulk insert, instead of being
            // taken from the array length.
            this.RestoreRecordMeasureCount(recordID);

            return recordID;
        }

        /// <summary>
        /// Inserts a new data logger into the database.
        /// </summary>
        /// <param name="serialNumber">The serial number of the data logger. Valid serial numbers contains of the numbers 0 to 9 and has a maximal count of 6 (e.g. "12345" or "123").</param>
        /// <param name="description">The description of the serial number.</param>
        /// <param name="company">The company the device belongs to.</param>
        /// <param name="street">The street of the company.</param>
        /// <param name="zipCode">The zip-code of the location of the company.</param>
        /// <param name="location">The location of the company.</param>
        /// <param name="phone">The phone number of the company.</param>
        /// <param name="deviceTyp">The typ of the device (PreDatLog or HyDatLog).</param>
        /// <param name="firmwareVersion">The version of the device firmware.</param>
        /// <returns>Returns the primary key of the new DataLogger entry.</returns>
        public uint InsertDataLoggerInfo(string serialNumber, string description, string company, string street, string zipCode, string location, string phone, string deviceTyp, Version firmwareVersion)
        {
            this.IsOpenValidation();

            DataLoggerInfoRow row = new DataLoggerInfoRow();
            row.SerialNumber = serialNumber;
            row.Description = description;
            row.Company = company;
            row.Street = street;
            row.Location = location;
            row.ZipCode = zipCode;
            row.Phone = phone;
            row.DeviceTyp = deviceTyp;
            row.FirmwareVersion = firmwareVersion;
            this.DataLoggerInfoRowValidation(row);

            row = this.DataLoggerInfoTable.Insert(row);

            return row.ID;
        }
        /// <summary>
        /// Inserts a new data logger into the database.
        /// </summary>
        /// <param name="row">The row of the data logger.</param>
        /// <returns>Returns the primary key of the new DataLogger entry.</returns>
        public uint InsertDataLoggerInfo(DataRow row)
        {
            return InsertDataLoggerInfo((string)row[ColumnName_DataLoggerInfo_SerialNumber],
                   (string)row[ColumnName_DataLoggerInfo_Description],
                   (string)row[ColumnName_DataLoggerInfo_Company],
                   (string)row[ColumnName_DataLoggerInfo_Street],
                   (string)row[ColumnName_DataLoggerInfo_ZipCode],
                   (string)row[ColumnName_DataLoggerInfo_Location],
                   (string)row[ColumnName_DataLoggerInfo_Phone],
                   (string)row[ColumnName_DataLoggerInfo_DeviceType],
                   new Version((string)row[ColumnName_DataLoggerInfo_FirmwareVersion]));
        }
        /// <summary>
        /// Updates the data logger info.
        /// </summary>
        /// <param name="dataLoggerInfoID"></param>
        /// <param name="serialNumber">The serial number of the data logger. Valid serial numbers contains of the numbers 0 to 9 and has a maximal count of 6 (e.g. "12345" or "123").</param>
        /// <param name="description">The description of the serial number.</param>
        /// <param name="company">The company the device belongs to.</param>
        /// <param name="street">The street of the company.</param>
        /// <param name="zipCode">The zip-code of the location of the company.</param>
        /// <param name="location">The location of the company.</param>
        /// <param name="phone">The phone number of the company.</param>
        /// <param name="deviceTyp">The typ of the device (PreDatLog or HyDatLog).</param>
        /// <param name="firmwareVersion">The version of the device firmware.</param>
        /// <returns>Returns FALSE if the primary key could not be found, otherwise TRUE.</returns>
        public bool UpdateDataLoggerInfo(uint dataLoggerInfoID, string serialNumber, string description, string company, string street, string zipCode, string location, string phone, string deviceTyp, Version firmwareVersion)
        {
            this.IsOpenValidation();

            DataLoggerInfoRow row = new DataLoggerInfoRow();
            row.ID = dataLoggerInfoID;
            row.SerialNumber = serialNumber;
            row.Description = description;
            row.Company = company;
            row.Street = street;
            row.Location = location;
            row.ZipCode = zipCode;
            row.Phone = phone;
            row.DeviceTyp = deviceTyp;
            row.FirmwareVersion = firmwareVersion;
            this.DataLoggerInfoRowValidation(row);

            bool result = DataLoggerInfoTable.Update(row);
            return result;
        }
        /// <summary>
        /// Updates the data logger info.
        /// </summary>
        /// <param name="row">The row of the data logger.</param>
        /// <returns>Returns FALSE if the primary key could not be found, otherwise TRUE.</returns>
        public bool UpdateDataLoggerInfo(DataRow row)
        {
            return UpdateDataLoggerInfo((uint)row[ColumnName_DataLoggerInfo_ID],
                                        (string)row[ColumnName_DataLoggerInfo_SerialNumber],
                   (string)row[ColumnName_DataLoggerInfo_Description],
                   (string)row[ColumnName_DataLoggerInfo_Company],
                   (string)row[ColumnName_DataLoggerInfo_Street],
                   (string)row[ColumnName_DataLoggerInfo_ZipCode],
                   (string)row[ColumnName_DataLoggerInfo_Location],
                   (string)row[ColumnName_DataLoggerInfo_Phone],
                   (string)row[ColumnName_DataLoggerInfo_DeviceType],
                   new Version((string)row[ColumnName_DataLoggerInfo_FirmwareVersion]));
        }
        /// <summary>
        /// Removes the data logger and all related data (records, measurements) from the database.
        /// </summary>
        /// <param name="dataLoggerInfoID">The primart key of the data logger.</param>
        /// <returns>Returns FALSE if the primary key could not be found, otherwise TRUE.</returns>
        public bool RemoveDataLoggerInfo(uint dataLoggerInfoID)
        {
            bool result;

            // Every record of the logger is removed before the logger itself, so no record is left
            // pointing at a missing logger.
            using (DataTable dt = new DataTable())
            {
                FillRecords(dt, dataLoggerInfoID);

                foreach (DataRow row in dt.Rows)
                {
                    uint recordID = (uint)row[ColumnName_Record_ID];
                    RemoveRecord(recordID);
                }
            }

            result = this.DataLoggerInfoTable.Remove(dataLoggerInfoID);
            return result;
        }
        /// <summary>
        /// Gets the count of the data logger table records.
        /// </summary>
        /// <returns>Returns the count of records.</returns>
        public uint GetDataLoggerInfoCount()
        {
            uint count = this.DataLoggerInfoTable.SelectCount();
            return count;
        }
        /// <summary>
        /// Fills the the DataTable with all data logger data info records.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        public void FillDataLoggerInfo(DataTable dt)
        {
            IsOpenValidation();

            InitDataLoggerInfoColums(dt);
            IList<DataLoggerInfoRow> infoRows = this.DataLoggerInfoTable.Select();
            foreach (DataLoggerInfoRow infoRow in infoRows)
            {
                DataRow row = dt.NewRow();
                row[ColumnName_DataLoggerInfo_ID] = infoRow.ID;
                // Stored text fields may be padded with NUL characters. These are trimmed off
                // before the values reach the DataTable.
                row[ColumnName_DataLoggerInfo_SerialNumber] = infoRow.SerialNumber.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Description] = infoRow.Description.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Company] = infoRow.Company.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Street] = infoRow.Street.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_ZipCode] = infoRow.ZipCode.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Location] = infoRow.Location.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Phone] = infoRow.Phone.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_DeviceType] = infoRow.DeviceTyp.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_FirmwareVersion] = infoRow.FirmwareVersion.ToString();

                dt.Rows.Add(row);
            }
        }
        /// <summary>
        /// Gets one data logger.
        /// </summary>
        /// <param name="id">The primary key of the data logger.</param>
        /// <returns>Returns a DataRow.</returns>
        public DataRow SelectOneDataLoggerInfo(uint id)
        {
            DataRow row = null;

            DataLoggerInfoRow infoRow = this.DataLoggerInfoTable.SelectOne(id);
            using (DataTable dt = new DataTable())
            {
                InitDataLoggerInfoColums(dt);
                row = dt.NewRow();

                row[ColumnName_DataLoggerInfo_ID] = infoRow.ID;
                row[ColumnName_DataLoggerInfo_SerialNumber] = infoRow.SerialNumber.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Description] = infoRow.Description.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Company] = infoRow.Company.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Street] = infoRow.Street.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_ZipCode] = infoRow.ZipCode.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Location] = infoRow.Location.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_Phone] = infoRow.Phone.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_DeviceType] = infoRow.DeviceTyp.Trim(new char[] { '\0' });
                row[ColumnName_DataLoggerInfo_FirmwareVersion] = infoRow.FirmwareVersion.ToString();

                dt.Rows.Add(row);
            }

            return row;
        }

        /// <summary>
        /// Gets the foreign key of the data logger if a data logger with the given serial number exists.
        /// </summary>
        /// <param name="serialNumber">The serial number of the data logger.</param>
        /// <returns>Returns the primary keys, if an data logger with the given serial number exists, otherwise an empty array.</returns>
        public uint[] GetDataLoggerID(string serialNumber)
        {
            return this.DataLoggerInfoTable.GetDataLoggerID(serialNumber);
        }
        /// <summary>
        /// Gets the foreign key of the data logger, if a data logger with all of the given informations exists.
        /// </summary>
        /// <param name="serialNumber">The serial number of the data logger. Valid serial numbers contains of the numbers 0 to 9 and has a maximal count of 6 (e.g. "12345" or "123").</param>
        /// <param name="description">The description of the serial number.</param>
        /// <param name="company">The company the device belongs to.</param>
        /// <param name="street">The street of the company.</param>
        /// <param name="zipCode">The zip-code of the location of the company.</param>
        /// <param name="location">The location of the company.</param>
        /// <param name="phone">The phone number of the company.</param>
        /// <param name="deviceTyp">The typ of the device (PreDatLog or HyDatLog).</param>
        /// <param name="firmwareVersion">The version of the device firmware.</param>
        /// <returns>Returns the primary key, if an data logger with the given informations exists, otherwise NULL.</returns>
        public uint? GetDataLoggerID(string serialNumber, string description, string company, string street, string zipCode, string location, string phone, string deviceTyp, Version firmwareVersion)
        {
            return this.DataLoggerInfoTable.GetDataLoggerID(serialNumber, description, company, street, zipCode, location, phone, deviceTyp, firmwareVersion);
        }

        /// <summary>
        /// Gets the primary key of the data logger with the given serial number and device type.
        /// </summary>
        /// <param name="serialNumber">The serial number of the data logger.</param>
        /// <param name="deviceTyp">The device type of the data logger.</param>
        /// <returns>Returns the primary key, if an data logger with the given informations exists, otherwise NULL.</returns>
        public uint? GetDataLoggerID(string serialNumber, string deviceTyp)
        {
            return this.DataLoggerInfoTable.GetDataLoggerID(serialNumber, deviceTyp);
        }

        public uint? GetDataLoggerID(DataRow row)
        {
            return GetDataLoggerID((string)row[ColumnName_DataLoggerInfo_SerialNumber], (string)row[ColumnName_DataLoggerInfo_DeviceType]);
        }

        public bool ExistsDataLoggerInfo(DataRow row)
        {
            return GetDataLoggerID(row) != null;
        }

        /// <summary>
        /// Inserts a new record into the record table.
        /// </summary>
        /// <param name="recordIDFromDevice">The record id of the record from the data logger.</param>
        /// <param name="dataLoggerInfoID">The primary key of the data logger info entry which belongs to the record.</param>
        /// <param name="mesurementName">The mesurement name of the record. The mesurement name can not be the template.</param> 
        /// <param name="startTime">The time the mesurement begins.</param>
        /// <param name="stopTime">The time the mesurement ends.</param>
        /// <param name="interval">The interval of the mesurement in seconds.</param>
        /// <param name="measureInputs">An value which contains the flags of the measuring inputs which was active while the mesurement. A measure input can be:
        ///     TemperatureMesureInput, 
        ///     FlowMesureInput, 
        ///     PreasureMesureInput, 
        ///     AllMesureInputs
        /// </param>
        /// <param name="totalFlow">Contains the summe of the flow values of the mesurement.</param>
        /// <returns>Returns the primary key of the new DataLogger entry.</returns>
        public uint InsertRecord(uint recordIDFromDevice, uint dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, uint interval, byte measureInputs, float? totalFlow, NMEA.GPGGAData startPosition, NMEA.GPGGAData stopPosition)
        {
            RecordRow row;

            IsOpenValidation();

            row = new RecordRow();
            row.RecordIDFromDevice = recordIDFromDevice;
            row.DataLoggerInfoID = dataLoggerInfoID;
            row.MesurementName = mesurementName;
            row.StartTime = startTime;
            row.StopTime = stopTime;
            row.Interval = interval;
            row.MeasureCount = 0;
            row.MesureInputs = measureInputs;
            row.TotalFlow = totalFlow;
            RecordRowValidation(row);

            row = RecordTable.Insert(row);
            // The new id is cached, so measurement inserts that follow do not have to look up the
            // record again.
            StoredRecordIDs.Add(row.ID);

            // This overload also writes the GPS row for the new record in the same call.
            GPSTable.Insert(row.ID, startPosition, stopPosition);

            return row.ID;
        }

        public uint InsertRecord(uint recordIDFromDevice, uint dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, uint interval, byte measureInputs, float? totalFlow)
        {
            RecordRow row;

            IsOpenValidation();

            row = new RecordRow();
            row.RecordIDFromDevice = recordIDFromDevice;
            row.DataLoggerInfoID = dataLoggerInfoID;
            row.MesurementName = mesurementName;
            row.StartTime = startTime;
            row.StopTime = stopTime;
            row.Interval = interval;
            row.MeasureCount = 0;
            row.MesureInputs = measureInputs;
            row.TotalFlow = totalFlow;
            RecordRowValidation(row);

            row = RecordTable.Insert(row);
            StoredRecordIDs.Add(row.ID);

            return row.ID;
        }

        public uint InsertRecord(DataRow row)
        {
            float? totaFlow;

            totaFlow = null;
            if (!(row[ColumnName_Record_TotalFlow] is DBNull))
            {
                totaFlow = (float)row[ColumnName_Record_TotalFlow];
            }

            return InsertRecord((uint)row[ColumnName_Record_RecIDFromDevice],
                                (uint)row[ColumnName_Record_DataLoggerInfoID],
                                (string)row[ColumnName_Record_MesurementName],
                                (DateTime)row[ColumnName_Record_StartTime],
                                (DateTime)row[ColumnName_Record_StopTime],
                                (uint)row[ColumnName_Record_Interval],
                                (byte)row[ColumnName_Record_MeasureInputs],
                                totaFlow);
        }

        /// <summary>
        /// Gets the primary key of the first record that matches all the parameters.
        /// </summary>
        /// <param name="dataLoggerInfoId">The primary key of the data logger info entry which belongs to the record.</param>
        /// <param name="measurementName">The measurement name to search.</param>
        /// <param name="startTime">The start-time value to search.</param>
        /// <param name="stopTime">The stop-time value to search.</param>
        /// <returns>Returns null if no record was not found, otherwess the primary key.</returns>
        public uint? GetRecordID(uint dataLoggerInfoId, string measurementName, DateTime startTime, DateTime stopTime)
        {
            return RecordTable.GetRecordID(dataLoggerInfoId, measurementName, startTime, stopTime);
        }

        public uint? GetRecordID(DataRow row)
        {
            return GetRecordID((uint)row[ColumnName_Record_DataLoggerInfoID],
                               (string)row[ColumnName_Record_MesurementName],
                               (DateTime)row[ColumnName_Record_StartTime],
                               (DateTime)row[ColumnName_Record_StopTime]);
        }

        /// <summary>
        /// Gets the count of the logger table records.
        /// </summary>
        /// <returns>Returns the count of records.</returns>
        public uint GetRecordCount(uint dataLoggerInfoID)
        {
            return RecordTable.SelectCount(dataLoggerInfoID);
        }
        /// <summary>
        /// Gets one record.
        /// </summary>
        /// <param name="id">The primary key of the record.</param>
        /// <returns>Returns a DataRow.</returns>
        public DataRow SelectOneRecord(uint id)
        {
            DataRow row = null;

            RecordRow recRow = this.RecordTable.SelectOneRecord(id);
            if (recRow == null)
            {
                return null;
            }
            using (DataTable dt = new DataTable())
            {
                InitRecordColums(dt);
                DataRow dataLogerInfo = SelectOneDataLoggerInfo(recRow.DataLoggerInfoID);

                row = dt.NewRow();

                row[ColumnName_Record_ID] = recRow.ID;
                row[ColumnName_Record_RecIDFromDevice] = recRow.RecordIDFromDevice;
                row[ColumnName_Record_DataLoggerInfoID] = recRow.DataLoggerInfoID;
                row[ColumnName_Record_MesurementName] = recRow.MesurementName.Trim(new char[] { '\0' });
                row[ColumnName_Record_StartTime] = recRow.StartTime;
                row[ColumnName_Record_StopTime] = recRow.StopTime;
                row[ColumnName_Record_Interval] = recRow.Interval;
                row[ColumnName_Record_MeasureCount] = recRow.MeasureCount;
                row[ColumnName_Record_MeasureInputs] = recRow.MesureInputs;
                if (recRow.TotalFlow.HasValue)
                {
                    row[ColumnName_Record_TotalFlow] = recRow.TotalFlow.Value;
                }
                else
                {
                    row[ColumnName_Record_TotalFlow] = DBNull.Value;
                }

                dt.Rows.Add(row);
            }

            return row;
        }
        /// <summary>
        /// Fills the the DataTable.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="dataLoggerInfoID">The foreign key of the data logger instance.</param>
        public void FillRecords(DataTable dt, uint dataLoggerInfoID)
        {
            FillRecords(dt, dataLoggerInfoID, true);
        }
        /// <summary>
        /// Fills the the DataTable.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="dataLoggerInfoID">The foreign key of the data logger instance.</param>
        /// <param name="initTable">If TRUE, the given DataTable will be reinitialized.</param>
        public void FillRecords(DataTable dt, uint dataLoggerInfoID, bool initTable)
        {
            IsOpenValidation();

            if (initTable)
            {
                InitRecordColums(dt);
            }
            IList<RecordRow> recRows = this.RecordTable.Select(dataLoggerInfoID);
            foreach (RecordRow recRow in recRows)
            {
                DataRow dataLogerInfo = SelectOneDataLoggerInfo(recRow.DataLoggerInfoID);
                DataRow row = dt.NewRow();

                row[ColumnName_Record_ID] = recRow.ID;
                row[ColumnName_Record_RecIDFromDevice] = recRow.RecordIDFromDevice;
                row[ColumnName_Record_DataLoggerInfoID] = recRow.DataLoggerInfoID;
                row[ColumnName_Record_MesurementName] = recRow.MesurementName.Trim(new char[] { '\0' });
                row[ColumnName_Record_StartTime] = recRow.StartTime;
                row[ColumnName_Record_StopTime] = recRow.StopTime;
                row[ColumnName_Record_Interval] = recRow.Interval;
                row[ColumnName_Record_MeasureInputs] = recRow.MesureInputs;
                row[ColumnName_Record_MeasureCount] = recRow.MeasureCount;
                if (recRow.TotalFlow.HasValue)
                {
                    row[ColumnName_Record_TotalFlow] = recRow.TotalFlow.Value;
                }
                else
                {
                    row[ColumnName_Record_TotalFlow] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }
        /// <summary>
        /// Fills a number or records in the the DataTable, which match the given values.
        /// </summary>
        /// <param name="offset">The startindex of the records which are to fill the DataTable.</param>
        /// <param name="maxCount">The count of the records which are to fill the DataTable.</param>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="dataLoggerInfoID">The foreign key of the data logger instance.</param>
        public void FillRecords(DataTable dt, uint dataLoggerInfoID, uint offset, uint maxCount)
        {
            IsOpenValidation();

            InitRecordColums(dt);
            IList<RecordRow> recRows = this.RecordTable.Select(dataLoggerInfoID, offset, maxCount);
            foreach (RecordRow recRow in recRows)
            {
                DataRow dataLogerInfo = SelectOneDataLoggerInfo(recRow.DataLoggerInfoID);
                DataRow row = dt.NewRow();

                row[ColumnName_Record_ID] = recRow.ID;
                row[ColumnName_Record_RecIDFromDevice] = recRow.RecordIDFromDevice;
                row[ColumnName_Record_DataLoggerInfoID] = recRow.DataLoggerInfoID;
                row[ColumnName_Record_MesurementName] = recRow.MesurementName.Trim(new char[] { '\0' });
                row[ColumnName_Record_StartTime] = recRow.StartTime;
                row[ColumnName_Record_StopTime] = recRow.StopTime;
                row[ColumnName_Record_Interval] = recRow.Interval;
                row[ColumnName_Record_MeasureCount] = recRow.MeasureCount;
                row[ColumnName_Record_MeasureInputs] = recRow.MesureInputs;
                if (recRow.TotalFlow.HasValue)
                {
                    row[ColumnName_Record_TotalFlow] = recRow.TotalFlow.Value;
                }
                else
                {
                    row[ColumnName_Record_TotalFlow] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Updates the records.
        /// </summary>
        /// <param name="recordID">The primary key of the record.</param>
        /// <param name="recordIDFromDevice">The record id of the record from the data logger.</param>
        /// <param name="dataLoggerInfoID">The primary key of the data logger info entry which belongs to the record.</param>
        /// <param name="mesurementName">The mesurement name of the record.</param> 
        /// <param name="startTime">The time the mesurement begins.</param>
        /// <param name="stopTime">The time the mesurement ends.</param>
        /// <param name="interval">The interval of the mesurement in seconds.</param>
        /// <param name="measureInputs">An value which contains the flags of the measuring inputs which was active while the mesurement. A measure input can be:
        ///     TemperatureMesureInput, 
        ///     FlowMesureInput, 
        ///     PreasureMesureInput, 
        ///     AllMesureInputs
        /// </param>
        /// <param name="totalFlow">Contains the summe of the flow values of the mesurement.</param>
        /// <param name="measureCount">The count of the stored measurements in the records table. </param>
        /// <returns>Returns FALSE if the primary key could not be found, otherwise TRUE.</returns>
        public bool UpdateRecord(uint recordID, uint recordIDFromDevice, uint dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, uint interval, byte measureInputs, float? totalFlow, uint measureCount)
        {
            RecordRow row = new RecordRow();

            this.IsOpenValidation();

            row.ID = recordID;
            row.RecordIDFromDevice = recordIDFromDevice;
            row.DataLoggerInfoID = dataLoggerInfoID;
            row.MesurementName = mesurementName;
            row.StartTime = startTime;
            row.StopTime = stopTime;
            row.Interval = interval;
            row.MesureInputs = measureInputs;
            row.TotalFlow = totalFlow;
            row.MeasureCount = measureCount;
            this.RecordRowValidation(row);

            bool result = this.RecordTable.Update(row);

            if (result)
            {
                // Only a successful update marks the id as existing in the cache.
                this.StoredRecordIDs.Add(row.ID);
            }

            return result;
        }
        /// <summary>
        /// Updates the records.
        /// </summary>
        /// <param name="row">The row of the record.</param>
        /// <returns>Returns FALSE if the primary key could not be found, otherwise TRUE.</returns>
        public bool UpdateRecord(DataRow row)
        {
            float? totaFlow;

            if (row[ColumnName_Record_TotalFlow] is DBNull)
            {
                totaFlow = null;
            }
            else
            {
                totaFlow = (float)row[ColumnName_Record_TotalFlow];
            }

            return UpdateRecord((uint)row[ColumnName_Record_ID],
                                (uint)row[ColumnName_Record_RecIDFromDevice],
                                (uint)row[ColumnName_Record_DataLoggerInfoID],
                                (string)row[ColumnName_Record_MesurementName],
                                (DateTime)row[ColumnName_Record_StartTime],
                                (DateTime)row[ColumnName_Record_StopTime],
                                (uint)row[ColumnName_Record_Interval],
                                (byte)row[ColumnName_Record_MeasureInputs],
                                totaFlow,
                                (uint)row[ColumnName_Record_MeasureCount]);
        }
        /// <summary>
        /// Remove the record with the given record id from the database.
        /// </summary>
        /// <param name="recordID">The primary key of the record.</param>
        /// <returns>Returns FALSE if the primary key could not be found, otherwise TRUE.</returns>
        public bool RemoveRecord(uint recordID)
        {
            // Only the record row is removed here. Any measurements and GPS data of the record are
            // left to the table's own Remove.
            return this.RecordTable.Remove(recordID);
        }
        /// <summary>
        /// Remove all records with the given record ids from the database.
        /// </summary>
        /// <param name="recordIDs">An array with the primary keys of the records which are to remove.</param>
        public void RemoveRecords(uint[] recordIDs)
        {
            this.RecordTable.Remove(recordIDs);
        }
        /// <summary>
        /// Restores the mesurement count (MeasureCount) of the record with the given primary key.
        /// </summary>
        /// <param name="recordID">The primary key of the record.</param>
        public void RestoreRecordMeasureCount(uint recordID)
        {
            RecordRow row = RecordTable.SelectOneRecord(recordID);
            DataRow dataLogerInfo = SelectOneDataLoggerInfo(row.DataLoggerInfoID);

            // Any device type other than "PDL" is counted in the HyDatLog table.
            if (string.Compare((string)dataLogerInfo[ColumnName_DataLoggerInfo_DeviceType], "PDL", true) == 0)
            {
                row.MeasureCount = this.GetPreMeasureCount(recordID);
            }
            else
            {
                row.MeasureCount = this.GetHyMeasureCount(recordID);
            }

            this.RecordTable.Update(row);
        }

        public void DeleteUnselectMeasures(uint recordID, DateTime begin, DateTime end)
        {
            IsOpenValidation();

            RecordRow record = RecordTable.SelectOneRecord(recordID);
            DataLoggerInfoRow dataLoggerInfo = DataLoggerInfoTable.SelectOne(record.DataLoggerInfoID);
            // NUL padding is trimmed here before the type is compared.
            string deviceType = dataLoggerInfo.DeviceTyp.Trim(new char[] { '\0' });

            uint measureCount = 0;

            if (string.Compare(deviceType, "PDL", true) == 0)
            {
                measureCount = PreDatLogMesurementTable.DeleteUnselect(recordID, begin, end);
            }
            else if (string.Compare(deviceType, "HyDatLog", true) == 0)
            {
                measureCount = HyDatLogMesurementTable.DeleteUnselect(recordID, begin, end);
            }

            // The record's time range is narrowed to the kept span, and MeasureCount becomes the
            // count returned by the delete. An unknown device type deletes nothing and sets the
            // count to 0.
            record.StartTime = begin;
            record.StopTime = end;
            record.MeasureCount = measureCount;
            RecordTable.Update(record);
        }

        /// <summary>
        /// Inserts a new PreDatLog-Measurement into the database.
        /// </summary>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="number">Then numeric indentification number of the measurement.</param>
        /// <param name="stamp">The time of the measurement.</param>
        /// <param name="preasure">The preasure value.</param>
        /// <param name="temperature">The temperature value.</param>
        /// <param name="pulse">The pulse value.</param>
        /// <returns>Returns the primary key of the new PreDatLogMeasurement entry.</returns>
        public uint InsertPreDatLogMeasurement(uint recordID, uint number, DateTime stamp, float? preasure, float? temperature, uint? pulse)
        {
            this.IsOpenValidation();
            this.RecordExisValidation(recordID);

            PreDatLogMesurementRow row = new PreDatLogMesurementRow();
            row.RecordID = recordID;
            row.Number = number;
            row.Stamp = stamp;
            row.Preasure = preasure;
            row.Temperature = temperature;
            row.Pulse = pulse;
            row = this.PreDatLogMesurementTable.Insert(row);

            return row.ID;
        }
        /// <summary>
        /// Inserts a new PreDatLog-Measurement into the database.
        /// </summary>
        /// <param name="row">The row of the measurement.</param>
        /// <returns>Returns the primary key of the new PreDatLogMeasurement entry.</returns>
        public uint InsertPreDatLogMeasurement(DataRow row)
        {
            float? preasure = null;
            float? temperature = null;
            uint? pulse = null;

            if (!(row[ColumnName_Measure_Preasure] is DBNull))
            {
                preasure = (float)row[ColumnName_Measure_Preasure];
            }

            if (!(row[ColumnName_Measure_Temperature] is DBNull))
            {
                temperature = (float)row[ColumnName_Measure_Temperature];
            }

            if (!(row[ColumnName_Measure_Pulse] is DBNull))
            {
                pulse = (uint)row[ColumnName_Measure_Pulse];
            }

            return this.InsertPreDatLogMeasurement((uint)row[ColumnName_Measure_RecordID],
                                                                (uint)row[ColumnName_Measure_Number],
                                                                (DateTime)row[ColumnName_Measure_Stamp],
                                                                preasure,
                                                                temperature,
                                                                pulse);
        }
        /// <summary>
        /// Gets the count of PreDatLog Mesurements.
        /// </summary>
        /// <returns>Returns the count of PreDatLog mesurements.</returns>
        public uint GetPreMeasureCount(uint recordID)
        {
            return this.PreDatLogMesurementTable.SelectCount(recordID);
        }
        /// <summary>
        /// Fills the the DataTable with all PreDatLogMesurement records in the database.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        public void FillPreDatLogMeasurements(DataTable dt, uint recordID)
        {
            FillPreDatLogMeasurements(dt, recordID, true);
        }

        /// <summary>
        /// Fills the the DataTable with all PreDatLogMesurement records in the database.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="initTable">If TRUE, the given DataTable will be reinitialized.</param>
        public void FillPreDatLogMeasurements(DataTable dt, uint recordID, bool initTable)
        {
            IsOpenValidation();

            if (initTable)
            {
                InitPreDatLogMeasurementsColums(dt);
            }
            IList<PreDatLogMesurementRow> meaRows = this.PreDatLogMesurementTable.Select(recordID);
            foreach (PreDatLogMesurementRow meaRow in meaRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_Measure_ID] = meaRow.ID;
                row[ColumnName_Measure_RecordID] = meaRow.RecordID;
                row[ColumnName_Measure_Number] = meaRow.Number;
                row[ColumnName_Measure_Stamp] = meaRow.Stamp;
                if (meaRow.Preasure.HasValue)
                {
                    row[ColumnName_Measure_Preasure] = meaRow.Preasure;
                }
                else
                {
                    row[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (meaRow.Temperature.HasValue)
                {
                    row[ColumnName_Measure_Temperature] = meaRow.Temperature;
                }
                else
                {
                    row[ColumnName_Measure_Temperature] = DBNull.Value;
                }
                if (meaRow.Pulse.HasValue)
                {
                    row[ColumnName_Measure_Pulse] = meaRow.Pulse;
                }
                else
                {
                    row[ColumnName_Measure_Pulse] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }
        /// <summary>
        /// Fills a number or records in the the DataTable, which match with all other parameters.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="offset">The startindex of the records which are to fill the DataTable.</param>
        /// <param name="maxCount">The count of the records which are to fill the DataTable.</param>
        public void FillPreDatLogMeasurements(DataTable dt, uint recordID, uint offset, uint maxCount)
        {
            IsOpenValidation();

            InitPreDatLogMeasurementsColums(dt);
            IList<PreDatLogMesurementRow> meaRows = this.PreDatLogMesurementTable.Select(recordID, offset, maxCount);
            foreach (PreDatLogMesurementRow meaRow in meaRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_Measure_ID] = meaRow.ID;
                row[ColumnName_Measure_RecordID] = meaRow.RecordID;
                row[ColumnName_Measure_Number] = meaRow.Number;
                row[ColumnName_Measure_Stamp] = meaRow.Stamp;
                if (meaRow.Preasure.HasValue)
                {
                    row[ColumnName_Measure_Preasure] = meaRow.Preasure;
                }
                else
                {
                    row[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (meaRow.Temperature.HasValue)
                {
                    row[ColumnName_Measure_Temperature] = meaRow.Temperature;
                }
                else
                {
                    row[ColumnName_Measure_Temperature] = DBNull.Value;
                }
                if (meaRow.Pulse.HasValue)
                {
                    row[ColumnName_Measure_Pulse] = meaRow.Pulse;
                }
                else
                {
                    row[ColumnName_Measure_Pulse] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }
        /// <summary>
        /// Fills the the DataTable with all PreDatLogMesurement records in the database, which match with all other parameters.
        /// The records can be selected by time or mesurement number using the intervall paramenter. For example: The mesurement has the intervall 10 and the input intervall ist 3600 (1h), it will be selected ervery when
        /// mesurement number can be devided by 360.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="startTime">The time the mesurement begins to select.</param>
        /// <param name="stopTime">The time the mesurement ends to select.</param>
        /// <param name="interval">The interval in seconds to select.</param>
        public void FillPreDatLogMeasurements(DataTable dt, uint recordID, DateTime startTime, DateTime stopTime, uint interval)
        {
            IsOpenValidation();

            InitPreDatLogMeasurementsColums(dt);
            IList<PreDatLogMesurementRow> meaRows;
            {
                DataRow rec = SelectOneRecord(recordID);
                // The record's own interval is passed along with the requested one, so the table
                // can thin the rows out. For example, a record interval of 10 and a requested
                // interval of 3600 keep every 360th measurement.
                meaRows = this.PreDatLogMesurementTable.Select(recordID, startTime, stopTime, (uint)rec[ColumnName_Record_Interval], interval);
            }

            foreach (PreDatLogMesurementRow meaRow in meaRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_Measure_ID] = meaRow.ID;
                row[ColumnName_Measure_RecordID] = meaRow.RecordID;
                row[ColumnName_Measure_Number] = meaRow.Number;
                row[ColumnName_Measure_Stamp] = meaRow.Stamp;
                if (meaRow.Preasure.HasValue)
                {
                    row[ColumnName_Measure_Preasure] = meaRow.Preasure;
                }
                else
                {
                    row[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (meaRow.Temperature.HasValue)
                {
                    row[ColumnName_Measure_Temperature] = meaRow.Temperature;
                }
                else
                {
                    row[ColumnName_Measure_Temperature] = DBNull.Value;
                }
                if (meaRow.Pulse.HasValue)
                {
                    row[ColumnName_Measure_Pulse] = meaRow.Pulse;
                }
                else
                {
                    row[ColumnName_Measure_Pulse] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Inserts a new HyDatLog-Measurement into the database.
        /// </summary>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="number">Then numeric indentification number of the measurement.</param>
        /// <param name="stamp">The time of the measurement.</param>
        /// <param name="preasure">The preasure value.</param>
        /// <param name="flow">The flow value.</param>
        /// <returns>Returns the primary key of the new HyDatLogMeasurement entry.</returns>
        public uint InsertHyDatLogMeasurement(uint recordID, uint number, DateTime stamp, float? preasure, float? flow)
        {
            this.IsOpenValidation();
            this.RecordExisValidation(recordID);

            HyDatLogMesurementRow row = new HyDatLogMesurementRow();
            row.RecordID = recordID;
            row.Number = number;
            row.Stamp = stamp;
            row.Preasure = preasure;
            row.Flow = flow;
            row = this.HyDatLogMesurementTable.Insert(row);

            return row.ID;
        }
        /// <summary>
        /// Inserts a new HyDatLog-Measurement into the database.
        /// </summary>
        /// <param name="row">The row of the measurement.</param>
        /// <returns>Returns the primary key of the new HyDatLogMeasurement entry.</returns>
        public uint InsertHyDatLogMeasurement(DataRow row)
        {
            float? preasure = null;
            float? flow = null;

            if (!(row[ColumnName_Measure_Preasure] is DBNull))
            {
                preasure = (float)row[ColumnName_Measure_Preasure];
            }

            if (!(row[ColumnName_Measure_Flow] is DBNull))
            {
                flow = (float)row[ColumnName_Measure_Flow];
            }

            return this.InsertHyDatLogMeasurement((uint)row[ColumnName_Measure_RecordID],
                                                                (uint)row[ColumnName_Measure_Number],
                                                                (DateTime)row[ColumnName_Measure_Stamp],
                                                                preasure,
                                                                flow);
        }
        /// <summary>
        /// Gets the count of HyDatLog Mesurements.
        /// </summary>
        /// <returns>Returns the count of HyDatLog mesurements.</returns>
        public uint GetHyMeasureCount(uint recordID)
        {
            return this.HyDatLogMesurementTable.SelectCount(recordID);
        }
        /// <summary>
        /// Fills the the DataTable with all HyDatLogMesurement records in the database.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        public void FillHyDatLogMeasurements(DataTable dt, uint recordID)
        {
            FillHyDatLogMeasurements(dt, recordID, true);
        }
        /// <summary>
        /// Fills the the DataTable with all HyDatLogMesurement records in the database.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="initTable">If TRUE, the given DataTable will be reinitialized.</param>
        public void FillHyDatLogMeasurements(DataTable dt, uint recordID, bool initTable)
        {
            IsOpenValidation();

            if (initTable)
            {
                InitHyDatLogMeasurementsColums(dt);
            }
            IList<HyDatLogMesurementRow> meaRows = this.HyDatLogMesurementTable.Select(recordID);
            foreach (HyDatLogMesurementRow meaRow in meaRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_Measure_ID] = meaRow.ID;
                row[ColumnName_Measure_RecordID] = meaRow.RecordID;
                row[ColumnName_Measure_Number] = meaRow.Number;
                row[ColumnName_Measure_Stamp] = meaRow.Stamp;
                if (meaRow.Preasure.HasValue)
                {
                    row[ColumnName_Measure_Preasure] = meaRow.Preasure;
                }
                else
                {
                    row[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (meaRow.Flow.HasValue)
                {
                    row[ColumnName_Measure_Flow] = meaRow.Flow;
                }
                else
                {
                    row[ColumnName_Measure_Flow] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }
        /// <summary>
        /// Fills a number or records in the the DataTable, which match with all other parameters.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="offset">The startindex of the records which are to fill the DataTable.</param>
        /// <param name="maxCount">The count of the records which are to fill the DataTable.</param>
        public void FillHyDatLogMeasurements(DataTable dt, uint recordID, uint offset, uint maxCount)
        {
            IsOpenValidation();

            InitHyDatLogMeasurementsColums(dt);
            IList<HyDatLogMesurementRow> meaRows = this.HyDatLogMesurementTable.Select(recordID, offset, maxCount);
            foreach (HyDatLogMesurementRow meaRow in meaRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_Measure_ID] = meaRow.ID;
                row[ColumnName_Measure_RecordID] = meaRow.RecordID;
                row[ColumnName_Measure_Number] = meaRow.Number;
                row[ColumnName_Measure_Stamp] = meaRow.Stamp;
                if (meaRow.Preasure.HasValue)
                {
                    row[ColumnName_Measure_Preasure] = meaRow.Preasure;
                }
                else
                {
                    row[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (meaRow.Flow.HasValue)
                {
                    row[ColumnName_Measure_Flow] = meaRow.Flow;
                }
                else
                {
                    row[ColumnName_Measure_Flow] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }
        /// <summary>
        /// Fills the the DataTable with all HyDatLogMesurement records in the database, which match with all other parameters.
        /// The records can be selected by time or mesurement number using the intervall paramenter. For example: The mesurement has the intervall 10 and the input intervall ist 3600 (1h), it will be selected ervery when
        /// mesurement number can be devided by 360.
        /// </summary>
        /// <param name="dt">The DataTable to fill.</param>
        /// <param name="recordID">The foreign key of the record.</param>
        /// <param name="startTime">The time the mesurement begins to select.</param>
        /// <param name="stopTime">The time the mesurement ends to select.</param>
        /// <param name="interval">The interval in seconds to select.</param>
        public void FillHyDatLogMeasurements(DataTable dt, uint recordID, DateTime startTime, DateTime stopTime, uint interval)
        {
            IsOpenValidation();

            InitHyDatLogMeasurementsColums(dt);
            IList<HyDatLogMesurementRow> meaRows;
            {
                DataRow rec = SelectOneRecord(recordID);
                // Thinning works as for PreDatLog: the record interval is passed together with the
                // requested interval.
                meaRows = this.HyDatLogMesurementTable.Select(recordID, startTime, stopTime, (uint)rec[ColumnName_Record_Interval], interval);
            }
            
            foreach (HyDatLogMesurementRow meaRow in meaRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_Measure_ID] = meaRow.ID;
                row[ColumnName_Measure_RecordID] = meaRow.RecordID;
                row[ColumnName_Measure_Number] = meaRow.Number;
                row[ColumnName_Measure_Stamp] = meaRow.Stamp;
                if (meaRow.Preasure.HasValue)
                {
                    row[ColumnName_Measure_Preasure] = meaRow.Preasure;
                }
                else
                {
                    row[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (meaRow.Flow.HasValue)
                {
                    row[ColumnName_Measure_Flow] = meaRow.Flow;
                }
                else
                {
                    row[ColumnName_Measure_Flow] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }

        public void SelectGPGGAData(uint recordID, out GPGGAData startPos, out GPGGAData stopPos)
        {
            startPos = null;
            stopPos = null;
            GPSRow row = GPSTable.SelectOne(recordID);
            if (row != null)
            {
                startPos = row.StartPosition;
                stopPos = row.StopPosition;
            }
        }
        public bool ExistsGPGGAData(uint recordID)
        {
            GPSRow row = GPSTable.SelectOne(recordID);
            return row != null;
        }
        public uint InsertGPSData(uint recordID, GPGGAData startPosition, GPGGAData stopPosition)
        {
            // A record may hold at most one GPS row. A second insert throws instead of adding a
            // duplicate.
            if (ExistsGPGGAData(recordID))
                throw new InvalidOperationException(string.Format("Fehler beim speichern eines GPS Datensatzens.\r\nDie Messreihe ({0}) hat bereits GPS-Daten gespeichert.", recordID));

            return GPSTable.Insert(recordID, startPosition, stopPosition);
        }
        public uint InsertGPSData(DataRow row)
        {
            GPGGAData startPosition, stopPosition;
            ushort? startDGPSRef, stopDGPSRef;

            // A DGPS reference is optional. DBNull becomes null, and every other column is cast
            // directly, so it must already hold the exact column type.
            if (row[ColumnName_HyDatLogGPS_Start_DGPSRef] is DBNull)
                startDGPSRef = null;
            else
                startDGPSRef = (ushort)row[ColumnName_HyDatLogGPS_Start_DGPSRef];

            startPosition = new GPGGAData(
                (float)row[ColumnName_HyDatLogGPS_Start_UTCTime],
                (float)row[ColumnName_HyDatLogGPS_Start_Latitude],
                (char)row[ColumnName_HyDatLogGPS_Start_LatitudeOrientation],
                (float)row[ColumnName_HyDatLogGPS_Start_Longitude],
                (char)row[ColumnName_HyDatLogGPS_Start_LongitudeOrientation],
                (byte)row[ColumnName_HyDatLogGPS_Start_Quality],
                (byte)row[ColumnName_HyDatLogGPS_Start_NumberOfSatellites],
                (float)row[ColumnName_HyDatLogGPS_Start_DilutionOfPrecision],
                (float)row[ColumnName_HyDatLogGPS_Start_MeanSeaLevel],
                (char)row[ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit],
                (float)row[ColumnName_HyDatLogGPS_Start_GeoidalSeparation],
                (char)row[ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit],
                (float)row[ColumnName_HyDatLogGPS_Start_Age],
                startDGPSRef);
            
            if(row[ColumnName_HyDatLogGPS_Stop_DGPSRef] is DBNull)
                stopDGPSRef = null;
            else
                stopDGPSRef = (ushort)row[ColumnName_HyDatLogGPS_Stop_DGPSRef];

            stopPosition = new GPGGAData(
                (float)row[ColumnName_HyDatLogGPS_Stop_UTCTime],
                (float)row[ColumnName_HyDatLogGPS_Stop_Latitude],
                (char)row[ColumnName_HyDatLogGPS_Stop_LatitudeOrientation],
                (float)row[ColumnName_HyDatLogGPS_Stop_Longitude],
                (char)row[ColumnName_HyDatLogGPS_Stop_LongitudeOrientation],
                (byte)row[ColumnName_HyDatLogGPS_Stop_Quality], 
                (byte)row[ColumnName_HyDatLogGPS_Stop_NumberOfSatellites], 
                (float)row[ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision],
                (float)row[ColumnName_HyDatLogGPS_Stop_MeanSeaLevel], 
                (char)row[ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit],
                (float)row[ColumnName_HyDatLogGPS_Stop_GeoidalSeparation],
                (char)row[ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit],
                (float)row[ColumnName_HyDatLogGPS_Stop_Age],
                stopDGPSRef);

            // The record id is read with the measure column name. It is the same string as the GPS
            // record id column, "RecordID".
            return InsertGPSData((uint)row[ColumnName_Measure_RecordID], startPosition, stopPosition);
        }
        public void FillGPGGAData(DataTable dt)
        {
            IsOpenValidation();

            InitHyDatLogGPSColums(dt);
            IList<GPSRow> gpsRows = GPSTable.Select();

            foreach (GPSRow gpsRow in gpsRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_HyDatLogGPS_ID] = gpsRow.ID;
                row[ColumnName_HyDatLogGPS_RecordID] = gpsRow.RecordID;
                row[ColumnName_HyDatLogGPS_Start_UTCTime] = gpsRow.StartPosition.UTCTimeData;
                row[ColumnName_HyDatLogGPS_Start_Latitude] = gpsRow.StartPosition.Latitude;
                row[ColumnName_HyDatLogGPS_Start_LatitudeOrientation] = gpsRow.StartPosition.LatitudeOrientation;
                row[ColumnName_HyDatLogGPS_Start_LatitudeCVGrad] = gpsRow.StartPosition.LatitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Start_LatitudeCVMinutes] = gpsRow.StartPosition.LatitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Start_LatitudeCVOrientation] = gpsRow.StartPosition.LatitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Start_Longitude] = gpsRow.StartPosition.Longitude;
                row[ColumnName_HyDatLogGPS_Start_LongitudeOrientation] = gpsRow.StartPosition.LongitudeOrientation;
                row[ColumnName_HyDatLogGPS_Start_LongitudeCVGrad] = gpsRow.StartPosition.LongitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Start_LongitudeCVMinutes] = gpsRow.StartPosition.LongitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Start_LongitudeCVOrientation] = gpsRow.StartPosition.LongitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Start_Quality] = gpsRow.StartPosition.Quality;
                row[ColumnName_HyDatLogGPS_Start_NumberOfSatellites] = gpsRow.StartPosition.NumberOfSatellites;
                row[ColumnName_HyDatLogGPS_Start_DilutionOfPrecision] = gpsRow.StartPosition.DilutionOfPrecision;
                row[ColumnName_HyDatLogGPS_Start_MeanSeaLevel] = gpsRow.StartPosition.MeanSeaLevel;
                row[ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit] = gpsRow.StartPosition.MeanSeaLevelUnit;
                row[ColumnName_HyDatLogGPS_Start_GeoidalSeparation] = gpsRow.StartPosition.GeoidalSeparation;
                row[ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit] = gpsRow.StartPosition.GeoidalSeparationUnit;
                row[ColumnName_HyDatLogGPS_Start_Age] = gpsRow.StartPosition.Age;
                row[ColumnName_HyDatLogGPS_Start_DGPSRef] = (object)gpsRow.StartPosition.DGPSRef ?? DBNull.Value;

                row[ColumnName_HyDatLogGPS_Stop_UTCTime] = gpsRow.StopPosition.UTCTimeData;
                row[ColumnName_HyDatLogGPS_Stop_Latitude] = gpsRow.StopPosition.Latitude;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeOrientation] = gpsRow.StopPosition.LatitudeOrientation;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeCVGrad] = gpsRow.StopPosition.LatitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeCVMinutes] = gpsRow.StopPosition.LatitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeCVOrientation] = gpsRow.StopPosition.LatitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Stop_Longitude] = gpsRow.StopPosition.Longitude;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeOrientation] = gpsRow.StopPosition.LongitudeOrientation;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeCVGrad] = gpsRow.StopPosition.LongitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeCVMinutes] = gpsRow.StopPosition.LongitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeCVOrientation] = gpsRow.StopPosition.LongitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Stop_Quality] = gpsRow.StopPosition.Quality;
                row[ColumnName_HyDatLogGPS_Stop_NumberOfSatellites] = gpsRow.StopPosition.NumberOfSatellites;
                row[ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision] = gpsRow.StopPosition.DilutionOfPrecision;
                row[ColumnName_HyDatLogGPS_Stop_MeanSeaLevel] = gpsRow.StopPosition.MeanSeaLevel;
                row[ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit] = gpsRow.StopPosition.MeanSeaLevelUnit;
                row[ColumnName_HyDatLogGPS_Stop_GeoidalSeparation] = gpsRow.StopPosition.GeoidalSeparation;
                row[ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit] = gpsRow.StopPosition.GeoidalSeparationUnit;
                row[ColumnName_HyDatLogGPS_Stop_Age] = gpsRow.StopPosition.Age;
                row[ColumnName_HyDatLogGPS_Stop_DGPSRef] = (object)gpsRow.StopPosition.DGPSRef ?? DBNull.Value;

                dt.Rows.Add(row);
            }
        }
        public void FillGPGGAData(DataTable dt, uint recordID)
        {
            IsOpenValidation();

            InitHyDatLogGPSColums(dt);
            IList<GPSRow> gpsRows = GPSTable.Select(recordID);

            foreach (GPSRow gpsRow in gpsRows)
            {
                DataRow row = dt.NewRow();

                row[ColumnName_HyDatLogGPS_ID] = gpsRow.ID;
                row[ColumnName_HyDatLogGPS_RecordID] = gpsRow.RecordID;
                row[ColumnName_HyDatLogGPS_Start_UTCTime] = gpsRow.StartPosition.UTCTimeData;
                row[ColumnName_HyDatLogGPS_Start_Latitude] = gpsRow.StartPosition.Latitude;
                row[ColumnName_HyDatLogGPS_Start_LatitudeOrientation] = gpsRow.StartPosition.LatitudeOrientation;
                row[ColumnName_HyDatLogGPS_Start_LatitudeCVGrad] = gpsRow.StartPosition.LatitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Start_LatitudeCVMinutes] = gpsRow.StartPosition.LatitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Start_LatitudeCVOrientation] = gpsRow.StartPosition.LatitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Start_Longitude] = gpsRow.StartPosition.Longitude;
                row[ColumnName_HyDatLogGPS_Start_LongitudeOrientation] = gpsRow.StartPosition.LongitudeOrientation;
                row[ColumnName_HyDatLogGPS_Start_LongitudeCVGrad] = gpsRow.StartPosition.LongitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Start_LongitudeCVMinutes] = gpsRow.StartPosition.LongitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Start_LongitudeCVOrientation] = gpsRow.StartPosition.LongitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Start_Quality] = gpsRow.StartPosition.Quality;
                row[ColumnName_HyDatLogGPS_Start_NumberOfSatellites] = gpsRow.StartPosition.NumberOfSatellites;
                row[ColumnName_HyDatLogGPS_Start_DilutionOfPrecision] = gpsRow.StartPosition.DilutionOfPrecision;
                row[ColumnName_HyDatLogGPS_Start_MeanSeaLevel] = gpsRow.StartPosition.MeanSeaLevel;
                row[ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit] = gpsRow.StartPosition.MeanSeaLevelUnit;
                row[ColumnName_HyDatLogGPS_Start_GeoidalSeparation] = gpsRow.StartPosition.GeoidalSeparation;
                row[ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit] = gpsRow.StartPosition.GeoidalSeparationUnit;
                row[ColumnName_HyDatLogGPS_Start_Age] = gpsRow.StartPosition.Age;
                row[ColumnName_HyDatLogGPS_Start_DGPSRef] = (object)gpsRow.StartPosition.DGPSRef ?? DBNull.Value;

                row[ColumnName_HyDatLogGPS_Stop_UTCTime] = gpsRow.StopPosition.UTCTimeData;
                row[ColumnName_HyDatLogGPS_Stop_Latitude] = gpsRow.StopPosition.Latitude;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeOrientation] = gpsRow.StopPosition.LatitudeOrientation;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeCVGrad] = gpsRow.StopPosition.LatitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeCVMinutes] = gpsRow.StopPosition.LatitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Stop_LatitudeCVOrientation] = gpsRow.StopPosition.LatitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Stop_Longitude] = gpsRow.StopPosition.Longitude;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeOrientation] = gpsRow.StopPosition.LongitudeOrientation;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeCVGrad] = gpsRow.StopPosition.LongitudeValue.Grad;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeCVMinutes] = gpsRow.StopPosition.LongitudeValue.Minutes;
                row[ColumnName_HyDatLogGPS_Stop_LongitudeCVOrientation] = gpsRow.StopPosition.LongitudeValue.Orientaion;
                row[ColumnName_HyDatLogGPS_Stop_Quality] = gpsRow.StopPosition.Quality;
                row[ColumnName_HyDatLogGPS_Stop_NumberOfSatellites] = gpsRow.StopPosition.NumberOfSatellites;
                row[ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision] = gpsRow.StopPosition.DilutionOfPrecision;
                row[ColumnName_HyDatLogGPS_Stop_MeanSeaLevel] = gpsRow.StopPosition.MeanSeaLevel;
                row[ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit] = gpsRow.StopPosition.MeanSeaLevelUnit;
                row[ColumnName_HyDatLogGPS_Stop_GeoidalSeparation] = gpsRow.StopPosition.GeoidalSeparation;
                row[ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit] = gpsRow.StopPosition.GeoidalSeparationUnit;
                row[ColumnName_HyDatLogGPS_Stop_Age] = gpsRow.StopPosition.Age;
                row[ColumnName_HyDatLogGPS_Stop_DGPSRef] = (object)gpsRow.StopPosition.DGPSRef ?? DBNull.Value;

                dt.Rows.Add(row);
            }
        }


        /// <summary>
        /// Gets the count security points.
        /// </summary>
        public uint SecurityPointCount { get; set; }
        private string GetNextSecurityPointFilename()
        {
            string path;
            DateTime today;
            string filename;
            int count;

            path = Path.Combine(Source, "Bakeup");
            today = DateTime.Now;
            count = 2;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Names follow the pattern SP-yyyyMMdd-n.zip, with n starting at 1 and counting up
            // until a free name is found. For example, a third backup on the same day becomes
            // SP-20240101-3.zip if -1 and -2 exist.
            filename = Path.Combine(path, SecurityPointNamePrefix + today.ToString("yyyyMMdd")) + "-1.zip";
            while(File.Exists(filename))
            {
                filename = Path.Combine(path, SecurityPointNamePrefix + today.ToString("yyyyMMdd")) + "-" + count + ".zip";
                count += 1;
            }

            return filename;
        }
        private string GetNextRestorePointFilename()
        {
            string path;
            DateTime today;
            string filename;
            int count;

            path = Path.Combine(Source, "Bakeup");
            today = DateTime.Now;
            count = 2;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Restore points use the same scheme with the RP- prefix, so the two kinds can be
            // listed apart by search pattern.
            filename = Path.Combine(path, ResoreSecurityPointNamePrefix + today.ToString("yyyyMMdd")) + "-1.zip";
            while (File.Exists(filename))
            {
                filename = Path.Combine(path, ResoreSecurityPointNamePrefix + today.ToString("yyyyMMdd")) + "-" + count + ".zip";
                count += 1;
            }

            return filename;
        }
        /// <summary>
        /// Creates a security point of the database.
        /// </summary>
        public void CreateSecurityPoint()
        {
            CreateSecurityPoint(GetNextSecurityPointFilename());
            // After a new backup is written, the oldest ones are deleted until at most
            // SecurityPointCount remain.
            CheckSecurityPointCount();
        }
        private void CreateSecurityPoint(string targetFilename)
        {
            Uri uri;
            PackagePart pckPart;
            FileStream fs;

            // A SecurityPointCount of zero turns off writing backups. This also skips the restore
            // point that RestoreSecurityPoint takes before it overwrites the files.
            if (SecurityPointCount == 0)
                return;

            // CreateNew makes Package.Open throw if the target already exists. The filename
            // helpers always return a name that is not yet taken.
            using (Package package = Package.Open(targetFilename, FileMode.CreateNew, FileAccess.ReadWrite))
            {
                // Zip the database: DataLoggerInfo
                uri = new Uri("/" + Path.GetFileName(DataLoggerInfoTable.Source), UriKind.Relative);
                // Each table file is stored under its own file name at the package root. The
                // restore reads the parts back under the same names, so the file names must not
                // change between backup and restore.
                pckPart = package.CreatePart(uri, "text/plain", CompressionOption.Maximum);
                using (fs = new FileStream(DataLoggerInfoTable.Source, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(fs, pckPart.GetStream());
                    fs.Close();
                }

                // Zip the database: Record
                uri = new Uri("/" + Path.GetFileName(RecordTable.Source), UriKind.Relative);
                pckPart = package.CreatePart(uri, "text/plain", CompressionOption.Maximum);
                using (fs = new FileStream(RecordTable.Source, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(fs, pckPart.GetStream());
                    fs.Close();
                }

                // Zip the database: PreDatLogMesurement
                uri = new Uri("/" + Path.GetFileName(PreDatLogMesurementTable.Source), UriKind.Relative);
                pckPart = package.CreatePart(uri, "text/plain", CompressionOption.Maximum);
                using (fs = new FileStream(PreDatLogMesurementTable.Source, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(fs, pckPart.GetStream());
                    fs.Close();
                }

                // Zip the database: HyDatLogMesurement
                uri = new Uri("/" + Path.GetFileName(HyDatLogMesurementTable.Source), UriKind.Relative);
                pckPart = package.CreatePart(uri, "text/plain", CompressionOption.Maximum);
                using (fs = new FileStream(HyDatLogMesurementTable.Source, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(fs, pckPart.GetStream());
                    fs.Close();
                }

                // Zip the database: GPS
                uri = new Uri("/" + Path.GetFileName(GPSTable.Source), UriKind.Relative);
                pckPart = package.CreatePart(uri, "text/plain", CompressionOption.Maximum);
                using (fs = new FileStream(GPSTable.Source, FileMode.Open, FileAccess.Read))
                {
                    CopyStream(fs, pckPart.GetStream());
                    fs.Close();
                }

                package.Flush();
                package.Close();
            }
        }
        /// <summary>
        /// Restores the database from a security point.
        /// </summary>
        /// <param name="path">The path to the security point.</param>
        public void RestoreSecurityPoint(string path)
        {
            Uri uri;
            PackagePart pckPart;
            FileStream fs;

            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Der Sicherungspunkt konnte nicht gefunden werden.", path);
            }

            // The current files are saved as a restore point before anything is deleted, so a
            // failed restore can be undone from that point.
            CreateSecurityPoint(GetNextRestorePointFilename());

            // The existing files are deleted first because the extraction below uses
            // FileMode.CreateNew, which fails on a file that already exists.
            if (File.Exists(DataLoggerInfoTable.Source))
            {
                File.Delete(DataLoggerInfoTable.Source);
            }
            if (File.Exists(RecordTable.Source))
            {
                File.Delete(RecordTable.Source);
            }
            if (File.Exists(PreDatLogMesurementTable.Source))
            {
                File.Delete(PreDatLogMesurementTable.Source);
            }
            if (File.Exists(HyDatLogMesurementTable.Source))
            {
                File.Delete(HyDatLogMesurementTable.Source);
            }
            if (File.Exists(GPSTable.Source))
            {
                File.Delete(GPSTable.Source);
            }

            // If the package lacks one of the four parts, GetPart throws after the earlier files
            // have already been replaced. Data from the newer restore point is still in the
            // restore folder.
            using (Package package = Package.Open(path, FileMode.Open, FileAccess.Read))
            {

                // Unzip the database: DataLoggerInfo
                uri = new Uri("/" + Path.GetFileName(DataLoggerInfoTable.Source), UriKind.Relative);
                pckPart = package.GetPart(uri);
                using (fs = new FileStream(DataLoggerInfoTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                {
                    CopyStream(pckPart.GetStream(), fs);
                    fs.Flush();
                    fs.Close();
                }

                // Unzip the database: Record
                uri = new Uri("/" + Path.GetFileName(RecordTable.Source), UriKind.Relative);
                pckPart = package.GetPart(uri);
                using (fs = new FileStream(RecordTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                {
                    CopyStream(pckPart.GetStream(), fs);
                    fs.Flush();
                    fs.Close();
                }

                // Unzip the database: PreDatLogMesurement
                uri = new Uri("/" + Path.GetFileName(PreDatLogMesurementTable.Source), UriKind.Relative);
                pckPart = package.GetPart(uri);
                using (fs = new FileStream(PreDatLogMesurementTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                {
                    CopyStream(pckPart.GetStream(), fs);
                    fs.Flush();
                    fs.Close();
                }

                // Unzip the database: HyDatLogMesurement
                uri = new Uri("/" + Path.GetFileName(HyDatLogMesurementTable.Source), UriKind.Relative);
                pckPart = package.GetPart(uri);
                using (fs = new FileStream(HyDatLogMesurementTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                {
                    CopyStream(pckPart.GetStream(), fs);
                    fs.Flush();
                    fs.Close();
                }

                // Unzip the database: GPS
                uri = new Uri("/" + Path.GetFileName(GPSTable.Source), UriKind.Relative);
                if (package.PartExists(uri))
                {
                    pckPart = package.GetPart(uri);
                    using (fs = new FileStream(GPSTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                    {
                        CopyStream(pckPart.GetStream(), fs);
                        fs.Flush();
                        fs.Close();
                    }
                }

                package.Close();
            }

            // Restore points are trimmed to the same limit as security points.
            CheckRestorePointCount();
            // The security point that was used is deleted after it has been restored.
            File.Delete(path);
            // The tables are closed and opened again so they read the files just extracted. Open
            // may also start an upgrade if the restored data is in the old format.
            Close();
            Open();
        }
        /// <summary>
        /// Gets all avalible security points.
        /// </summary>
        /// <returns>Returns all avalible security points. If no restore point exists, the result is an empty array.</returns>
        public string[] GetSecurityPoints()
        {
            string path;
            string searchPattern;
            string[] files;

            path = Path.Combine(Source, "Bakeup");
            searchPattern = SecurityPointNamePrefix + "*" + ".zip";
            // Directory.GetFiles throws if the backup folder does not exist yet. The folder is
            // created only when the first point is written.
            files = Directory.GetFiles(path, searchPattern);

            return files;
        }
        public string[] GetRestorePoints()
        {
            string path;
            string searchPattern;
            string[] files;

            path = Path.Combine(Source, "Bakeup");
            searchPattern = ResoreSecurityPointNamePrefix + "*" + ".zip";
            files = Directory.GetFiles(path, searchPattern);

            return files;
        }

        private void CheckSecurityPointCount()
        {
            string[] criments = GetSecurityPoints();
            if (criments != null)
            {
                // Each pass deletes one file and lists the folder again. If a file cannot be
                // deleted, Delete throws, so the loop cannot spin without progress.
                while (criments != null && criments.Length > SecurityPointCount)
                {
                    RemoveOldestSecurityPoint();
                    criments = GetSecurityPoints();
                }
            }
        }
        private void CheckRestorePointCount()
        {
            string[] criments = GetRestorePoints();
            if (criments != null)
            {
                while (criments != null && criments.Length > SecurityPointCount)
                {
                    RemoveOldestRestorePoint();
                    criments = GetRestorePoints();
                }
            }
        }
        private void RemoveOldestSecurityPoint()
        {
            string[] criments = GetSecurityPoints();
            DateTime[] dates;
            int criment;

            if (criments != null)
            {
                dates = new DateTime[criments.Length];
                for (int x = 0; x < dates.Length; x++)
                {
                    // Age is judged by the file system's creation time, not by the date in the
                    // file name.
                    dates[x] = File.GetCreationTime(criments[x]);
                }

                criment = -1;
                for (int x = 0; x < dates.Length; x++)
                {
                    // The earliest creation time wins. On a tie the first file listed is kept as
                    // the oldest.
                    if (criment == -1 || dates[x] < dates[criment])
                        criment = x;
                }

                if (criment != -1)
                {
                    File.Delete(criments[criment]);
                    Debug.WriteLine(string.Format("Sicherheitspunkt gelöscht: {0}", criments[criment]));
                }
            }
        }
        private void RemoveOldestRestorePoint()
        {
            string[] criments = GetRestorePoints();
            DateTime[] dates;
            int criment;

            if (criments != null)
            {
                dates = new DateTime[criments.Length];
                for (int x = 0; x < dates.Length; x++)
                {
                    dates[x] = File.GetCreationTime(criments[x]);
                }

                criment = -1;
                for (int x = 0; x < dates.Length; x++)
                {
                    // The earliest creation time is chosen, and the first file listed wins a tie.
                    if (criment == -1 || dates[x] < dates[criment])
                        criment = x;
                }

                if (criment != -1)
                {
                    File.Delete(criments[criment]);
                    Debug.WriteLine(string.Format("Wiederherstellungspunkt gelöscht: {0}", criments[criment]));
                }
            }
        }

        private static void CopyStream(Stream source, Stream target)
        {
            // The copy uses a 4096-byte buffer until Read returns 0. The target stream is neither
            // flushed nor closed here.
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }

        /// <summary>
        /// Resets the database: deletes the table files and opens the connection again.
        /// </summary>
        public void ResetDatabase()
        {
            // Files are deleted while the tables are still open. The Close and Open that follow
            // recreate empty tables at the same paths.
            if (File.Exists(DataLoggerInfoTable.Source))
            {
                File.Delete(DataLoggerInfoTable.Source);
            }
            if (File.Exists(RecordTable.Source))
            {
                File.Delete(RecordTable.Source);
            }
            if (File.Exists(PreDatLogMesurementTable.Source))
            {
                File.Delete(PreDatLogMesurementTable.Source);
            }
            if (File.Exists(HyDatLogMesurementTable.Source))
            {
                File.Delete(HyDatLogMesurementTable.Source);
            }
            if (File.Exists(GPSTable.Source))
            {
                File.Delete(GPSTable.Source);
            }

            this.Close();
            this.Open();

            Debug.WriteLine("Die Datenbank wurde zurückgesetzt.");
        }

        protected virtual void IsOpenValidation()
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Es ist keine Verbindung geöffnet.");
            }
        }
        protected virtual void DataLoggerInfoRowValidation(DataLoggerInfoRow row)
        {

            // The serial number may have at most 6 characters, which matches the MaxLength of the
            // DataTable column.
            if (row.SerialNumber.Length > 6)
            {
                throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_SerialNumber, row.SerialNumber, string.Format("Die Seriennummer darf maximal aus {0} Nummern bestehen.", 6));
            }

            // Text fields are limited to one character less than the DataTable column: 49 of 50,
            // 14 of 15 and 29 of 30.
            if (row.Description.Length >= 50)
            {
                throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Description, row.Description, string.Format("Die Beschreibung darf maximal aus {0} Zeichen bestehen.", 49));
            }
            if (row.Company.Length >= 50)
            {
                throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Company, row.Company, string.Format("Die Company darf maximal aus {0} Zeichen bestehen.", 49));
            }
            if (row.Street.Length >= 50)
            {
                throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Street, row.Street, string.Format("Die Street darf maximal aus {0} Zeichen bestehen.", 49));
            }
            if (row.Location.Length >= 50)
            {
                throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Location, row.Location, string.Format("Die Street darf maximal aus {0} Zeichen bestehen.", 49));
            }
            if (row.ZipCode.Length >= 15)
            {
                throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_ZipCode, row.ZipCode, string.Format("Die ZipCode darf maximal aus {0} Zeichen bestehen.", 14));
            }
            if (row.Phone.Length >= 30)
            {
                throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Phone, row.Phone, string.Format("Die Phone darf maximal aus {0} Zeichen bestehen.", 29));
            }
        }
        protected virtual void RecordExisValidation(uint recordID)
        {
            // StoredRecordIDs caches ids that are known to exist, so repeated measurement inserts
            // for one record skip the lookup. Ids are added on every insert and update, and they
            // are never removed.
            if (!StoredRecordIDs.Contains(recordID))
            {
                if (SelectOneRecord(recordID) == null)
                {
                    throw new InvalidOperationException(string.Format("Es existiert keine Meßreihe mit den Primärschlüssel {0}.", recordID));
                }
                StoredRecordIDs.Add(recordID);
            }
        }

        protected virtual void RecordRowValidation(RecordRow row)
        {
            // The measurement name may have up to 50 characters, the column's MaxLength. Unlike
            // the logger fields, 50 itself is allowed.
            if (row.MesurementName.Length > 50)
            {
                throw new ArgumentOutOfRangeException(ColumnName_Record_MesurementName, row.MesurementName.Length, "Maximale Länge für den Messungnamen überschritten.");
            }
        }

        public bool IsStateConverting { get; private set; }
        private void ConvertV1ToV2(ConvertProgrssState progrssState)
        {
            string bakeupPath;
            string resultLogFilename;
            Dictionary<uint, uint> idMapDataLogger = new Dictionary<uint, uint>();
            Dictionary<uint, uint> idMapRecords = new Dictionary<uint, uint>();
            Dictionary<uint, string> deviceTypeInfo = new Dictionary<uint, string>();
            TELTAVIO.Data.V1.Core.RecordTable recordTableOld = new TELTAVIO.Data.V1.Core.RecordTable();


            // Create the bakeup folder.
            bakeupPath = Path.Combine(Source, "Bakeup");
            if (!Directory.Exists(bakeupPath))
            {
                Directory.CreateDirectory(bakeupPath);
            }


            // Create the log dirctory.
            bakeupPath = Path.Combine(Source, string.Format("Konvertierung-{0:D4}-{1:D2}-{2:D3}-1", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
            // The loop keeps raising the suffix until no folder with that name exists, so the
            // CreateDirectory below always makes a new folder.
            for (int dirNumber = 2; Directory.Exists(bakeupPath); ++dirNumber)
            {
                bakeupPath = Path.Combine(Source, string.Format("Konvertierung-{0:D4}-{1:D2}-{2:D3}-{3}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, dirNumber));
            }
            if (!Directory.Exists(bakeupPath))
            {
                Directory.CreateDirectory(bakeupPath);
            }

            // Create and open the log.
            resultLogFilename = Path.Combine(bakeupPath, "Protokoll.txt");
            // The log is opened in append mode with UTF-8 encoding. Every stage flushes after
            // writing, so the protocol survives an exception thrown later.
            using(StreamWriter log = new StreamWriter(resultLogFilename, true, Encoding.UTF8))
            {
                string dataLoggerInfoOldSource;
                string recordOldSource;
                string preLogOldSource;
                string hyLogOldSource;

                log.WriteLine("LOG-Control Protokoll");
                log.WriteLine(DateTime.Now.ToString());
                log.WriteLine("Konvertierung der Datenbank von Version 1.0 zu 1.2.");
                log.WriteLine("Ordner für die Sicherheihtskopie: " + bakeupPath);
                log.Flush();

                // move old tabels to the bakeup folder ...
                dataLoggerInfoOldSource = Path.Combine(bakeupPath, Path.GetFileName(this.DataLoggerInfoTable.Source));
                // The old files are moved, not copied, into the dated folder. After this point the
                // V1 data exists only there, and the rest of the conversion reads it from those
                // paths.
                File.Move(this.DataLoggerInfoTable.Source, dataLoggerInfoOldSource);
                log.WriteLine("Datei " + this.DataLoggerInfoTable.Source + " nach " + dataLoggerInfoOldSource + " verschoben.");

                recordOldSource = Path.Combine(bakeupPath, Path.GetFileName(this.RecordTable.Source));
                File.Move(this.RecordTable.Source, recordOldSource);
                log.WriteLine("Datei " + this.RecordTable.Source + " nach " + recordOldSource + " verschoben.");

                preLogOldSource = Path.Combine(bakeupPath, Path.GetFileName(this.PreDatLogMesurementTable.Source));
                File.Move(this.PreDatLogMesurementTable.Source, preLogOldSource);
                log.WriteLine("Datei " + this.PreDatLogMesurementTable.Source + " nach " + preLogOldSource + " verschoben.");

                hyLogOldSource = Path.Combine(bakeupPath, Path.GetFileName(this.HyDatLogMesurementTable.Source));
                File.Move(this.HyDatLogMesurementTable.Source, hyLogOldSource);
                log.WriteLine("Datei " + this.HyDatLogMesurementTable.Source + " nach " + hyLogOldSource + " verschoben.");
                // Step one of the progress is complete: all four old files have been moved aside.
                progrssState.ActualProgressStep.NextStep();


                // Create the new tabels...
                try
                {
                    log.WriteLine("Erzeuge die neue Tabelle für DataLoggerInfo...");
                    // Each table is deinitialized and initialized again, so a fresh file in the
                    // new format is created at the original path, which is now empty.
                    this.DataLoggerInfoTable.Deinitialize();
                    this.DataLoggerInfoTable.Initialize();
                    log.WriteLine("Die Tabelle für DataLoggerInfo wurde erfolgreich angelegt.");

                    log.WriteLine("Erzeuge die neue Tabelle für Record...");
                    this.RecordTable.Deinitialize();
                    this.RecordTable.Initialize();
                    log.WriteLine("Die Tabelle für Record wurde erfolgreich angelegt.");

                    log.WriteLine("Erzeuge die neue Tabelle für PreDatLogMesurement...");
                    this.PreDatLogMesurementTable.Deinitialize();
                    this.PreDatLogMesurementTable.Initialize();
                    log.WriteLine("Die Tabelle für PreDatLogMesurement wurde erfolgreich angelegt.");

                    log.WriteLine("Erzeuge die neue Tabelle für HyDatLogMesurement...");
                    this.HyDatLogMesurementTable.Deinitialize();
                    this.HyDatLogMesurementTable.Initialize();
                    log.WriteLine("Die Tabelle für HyDatLogMesurement wurde erfolgreich angelegt.");

                    log.Flush();
                }
                catch (Exception ex)
                {
                    log.WriteLine("Es ist ein Fehler beim erzeugen der neuen Datenbank aufgetreten.");
                    log.WriteLine(ex.ToString());
                    log.Flush();
                    // Each stage returns on failure and does not go on. Tables converted by
                    // earlier stages stay as they are, and the moved V1 files remain in the log
                    // folder.
                    return;
                }
                progrssState.ActualProgressStep.NextStep();

                // convert the log-data tables...
                // convert the data logger info table...
                try
                {
                    TELTAVIO.Data.V1.Core.DataLoggerInfoTable infoTableOld = new TELTAVIO.Data.V1.Core.DataLoggerInfoTable();
                    TELTAVIO.Data.V1.Core.DataLoggerInfoRow oldInfoRow = null;
                    DataLoggerInfoRow newInfoRow = null;
                    uint[] dataLoggerIDs;

                    log.WriteLine("Konvertiere Tabelle DataLoggerInfo...");
                    infoTableOld.Source = dataLoggerInfoOldSource;
                    infoTableOld.Initialize();

                    dataLoggerIDs = infoTableOld.SelectIDs();
                    progrssState.SetMaximumStep("ConvertDataLoggerInfo", dataLoggerIDs.Length);

                    foreach (uint rowId in dataLoggerIDs)
                    {
                        oldInfoRow = infoTableOld.SelectOne(rowId);
                        newInfoRow = new DataLoggerInfoRow();
                        newInfoRow.Description = oldInfoRow.Description;
                        newInfoRow.DeviceTyp = oldInfoRow.DeviceTyp;
                        newInfoRow.Company = oldInfoRow.Company;
                        newInfoRow.FirmwareVersion = oldInfoRow.FirmwareVersion;
                        newInfoRow.Location = oldInfoRow.Location;
                        newInfoRow.Phone = oldInfoRow.Phone;
                        newInfoRow.SerialNumber = oldInfoRow.SerialNumber;
                        newInfoRow.Street = oldInfoRow.Street;
                        newInfoRow.ZipCode = oldInfoRow.ZipCode;
                        newInfoRow = DataLoggerInfoTable.Insert(newInfoRow);
                        // The device type is remembered by new logger id, so the record stage can
                        // choose the right old measurement file without reading the logger table
                        // again.
                        deviceTypeInfo.Add(newInfoRow.ID, newInfoRow.DeviceTyp);
                        // Old ids are mapped to the new ids assigned on insert. A duplicate old id
                        // would make Add throw and end the logger stage.
                        idMapDataLogger.Add(oldInfoRow.ID, newInfoRow.ID);
                        progrssState.ActualProgressStep.NextStep();
                    }
                    log.WriteLine("Tabelle DataLoggerInfo erfolgreich konvertiert.");
                    log.Flush();
                }
                catch (Exception ex)
                {
                    log.WriteLine("Es ist ein Fehler beim konvertieren der Tabelle DataLoggerInfo aufgetreten.");
                    log.Flush();
                    log.WriteLine(ex.ToString());
                    // The logger stage failed, so the record and measurement stages are not
                    // attempted and the new tables stay partly filled.
                    return;
                }

                // convert the record table...
                try
                {
                    TELTAVIO.Data.V1.Core.PreDatLogMesurementTable preLogMesurementOld = new TELTAVIO.Data.V1.Core.PreDatLogMesurementTable();
                    TELTAVIO.Data.V1.Core.HyDatLogMesurementTable hyLogMesurementOld = new TELTAVIO.Data.V1.Core.HyDatLogMesurementTable();
                    TELTAVIO.Data.V1.Core.RecordRow oldRecordRow = null;
                    RecordRow newRecordRow = null;
                    uint[] ids;

                    log.WriteLine("Konvertiere Tabelle Record...");
                    
                    recordTableOld.Source = recordOldSource;
                    recordTableOld.Initialize();

                    preLogMesurementOld.Source = preLogOldSource;
                    preLogMesurementOld.Initialize();

                    hyLogMesurementOld.Source = hyLogOldSource;
                    hyLogMesurementOld.Initialize();


                    ids = recordTableOld.SelectIDs();
                    progrssState.SetMaximumStep("ConvertRecord", ids.Length);
                    // Memory is reserved for every old record plus 100 before inserting, so the
                    // table does not have to grow once per row.
                    RecordTable.EnlargeMemory((uint)(ids.Length + 100));

                    foreach (uint key in ids)
                    {
                        oldRecordRow = recordTableOld.SelectOneRecord(key);
                        // Records whose data logger was not converted have no mapped id. They are
                        // written to the log instead of being inserted, and their measurements are
                        // dropped later.
                        if (idMapDataLogger.ContainsKey(oldRecordRow.DataLoggerInfoID))
                        {
                            newRecordRow = new RecordRow();
                            newRecordRow.DataLoggerInfoID = idMapDataLogger[oldRecordRow.DataLoggerInfoID];
                            newRecordRow.Interval = oldRecordRow.Interval;
                            // The measure count is taken from the old PDL or HyDatLog measurement
                            // file depending on the logger's device type. Any type other than
                            // "PDL", compared case-insensitively, counts as HyDatLog.
                            if (string.Compare(deviceTypeInfo[newRecordRow.DataLoggerInfoID], "PDL", true) == 0)
                            {
                                newRecordRow.MeasureCount = preLogMesurementOld.SelectCount(oldRecordRow.ID);
                            }
                            else
                            {
                                newRecordRow.MeasureCount = hyLogMesurementOld.SelectCount(oldRecordRow.ID);
                            }
                            newRecordRow.MesureInputs = oldRecordRow.MesureInputs;
                            newRecordRow.MesurementName = oldRecordRow.MesurementName;
                            newRecordRow.RecordIDFromDevice = oldRecordRow.RecordIDFromDevice;
                            newRecordRow.StartTime = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(oldRecordRow.StartTime);
                            newRecordRow.StopTime = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(oldRecordRow.StopTime);
                            newRecordRow.TotalFlow = oldRecordRow.TotalFlow;
                            newRecordRow = RecordTable.Insert(newRecordRow);
                            // The old-to-new record id map is the only link the measurement stages
                            // use to attach measurements to their new record.
                            idMapRecords.Add(oldRecordRow.ID, newRecordRow.ID);
                        }
                        else
                        {
                            log.WriteLine("Record-Datensatz konnte nicht importiert werden.");
                            log.WriteLine(string.Format("Record ID={0}, Intervall={1}, Anzahl={2}, Name={3}, Start{4}, Stop={5}",
                                                            oldRecordRow.ID,
                                                            oldRecordRow.Interval,
                                                            oldRecordRow.MesureCount,
                                                            oldRecordRow.MesurementName,
                                                            oldRecordRow.StartTime,
                                                            oldRecordRow.StopTime));
                            log.Flush();
                        }
                        progrssState.ActualProgressStep.NextStep();
                    }
                    // The logger id map is not needed after the records are converted, so it is
                    // cleared to release memory before the large measurement passes.
                    idMapDataLogger.Clear();
                    idMapDataLogger = null;

                    log.WriteLine("Tabelle Record erfolgreich konvertiert.");
                }
                catch (Exception ex)
                {
                    log.WriteLine("Es ist ein Fehler beim konvertieren der Tabelle Record aufgetreten.");
                    log.WriteLine(ex.ToString());
                    log.Flush();
                    return;
                }

                // convert the predatlog measurement table...
                try
                {
                    int bufferSize;
                    int position;
                    uint readed;

                    TELTAVIO.Data.V1.Core.PreDatLogMesurementTable preLogMesurementOld = new TELTAVIO.Data.V1.Core.PreDatLogMesurementTable();
                    TELTAVIO.Data.V1.Core.PreDatLogMesurementRow oldPreLogMesurement = null;

                    TELTAVIO.Data.V1.Core.PreDatLogMesurementRow[] oldBuffer;
                    TELTAVIO.Data.V2.Core.PreDatLogMesurementRow[] newBuffer;

                    uint lastRecId;
                    uint lastInterval;
                    DateTime lastStartTime;

                    bufferSize = 50000;
                    position = 0;

                    oldBuffer = new TELTAVIO.Data.V1.Core.PreDatLogMesurementRow[bufferSize];
                    newBuffer = new TELTAVIO.Data.V2.Core.PreDatLogMesurementRow[bufferSize];

                    lastRecId = uint.MaxValue;
                    lastInterval = uint.MaxValue;
                    lastStartTime = default(DateTime);

                    log.WriteLine("Konvertiere Tabelle PreDatLog-Messungen...");
                    preLogMesurementOld.Source = preLogOldSource;
                    preLogMesurementOld.Initialize();
                    // The native count is read up front so the progress maximum and the table's
                    // memory reserve can be set before any row is copied. The extra 1000 slots are
                    // headroom on top of that count.
                    int count = (int)preLogMesurementOld.SelectNativeCount();
                    progrssState.SetMaximumStep("ConvertPreDatLog", count);
                    PreDatLogMesurementTable.EnlargeMemory((uint)(count + 1000));

                    while (position < count)
                    {
                        int p = 0;
                        readed = preLogMesurementOld.SelectNative(bufferSize, position, oldBuffer);
                        // A read of zero rows before count is reached would loop forever, so it
                        // ends the loop. It is logged, and the method still goes on to report
                        // success for this table.
                        if (readed == 0)
                        {
                            log.WriteLine(string.Format("Es ist ein Fehler beim laden der PreDatLog-Messungen aufgetreten. Ab Messung {0} von {1} konnte nichts mehr geladen werden.", position, count));
                            break;
                        }
                        else
                        {
                            position += (int)readed;
                        }

                        for (int x = 0; x < readed; ++x)
                        {
                            oldPreLogMesurement = oldBuffer[x];
                            // Measurements whose record was skipped during the record conversion
                            // have no entry in idMapRecords. They are dropped, but they still
                            // advance the progress bar.
                            if (idMapRecords.ContainsKey(oldPreLogMesurement.RecordID))
                            {
                                // Old measurement rows usually arrive grouped by record, so the
                                // old record is looked up only when the record id changes.
                                // lastRecId starts at uint.MaxValue so that the first row always
                                // triggers a lookup.
                                if (lastRecId != oldPreLogMesurement.RecordID)
                                {
                                    TELTAVIO.Data.V1.Core.RecordRow oldRecord = recordTableOld.SelectOneRecord(oldPreLogMesurement.RecordID);
                                    lastStartTime = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(oldRecord.StartTime);
                                    lastInterval = oldRecord.Interval;
                                    lastRecId = oldPreLogMesurement.RecordID;
                                }

                                newBuffer[p] = new TELTAVIO.Data.V2.Core.PreDatLogMesurementRow();
                                newBuffer[p].RecordID = idMapRecords[oldPreLogMesurement.RecordID];
                                newBuffer[p].Number = oldPreLogMesurement.Number;
                                newBuffer[p].Preasure = oldPreLogMesurement.Preasure;
                                newBuffer[p].Pulse = oldPreLogMesurement.Pulse;
                                newBuffer[p].Temperature = oldPreLogMesurement.Temperature;
                                // The stamp is derived, not copied: the record's start time plus
                                // Number * Interval seconds. For example, Number 3 and
                                // Interval 10 give the start time plus 30 s. The product is
                                // computed in double.
                                newBuffer[p].Stamp = lastStartTime.AddSeconds((double)newBuffer[p].Number * lastInterval);


                                ++p;
                            }
                            progrssState.ActualProgressStep.NextStep();
                        }
                        // Only the first p slots of newBuffer hold rows from this batch. Later
                        // slots may still hold rows from an earlier batch, so the count p is
                        // passed with the buffer.
                        if(p > 0)
                        {
                            PreDatLogMesurementTable.Insert(newBuffer, p);
                        }
                    }

                    log.WriteLine("Tabelle PreDatLog-Messungen erfolgreich konvertiert.");
                }
                catch (Exception ex)
                {
                    log.WriteLine("Es ist ein Fehler beim konvertieren der Tabelle PreDatLog-Messungen aufgetreten.");
                    log.WriteLine(ex.ToString());
                    return;
                }

                // convert the hydatlog measurement table...
                try
                {
                    int bufferSize;
                    int position;
                    uint readed;

                    TELTAVIO.Data.V1.Core.HyDatLogMesurementTable hyLogMesurementOld = new TELTAVIO.Data.V1.Core.HyDatLogMesurementTable();
                    TELTAVIO.Data.V1.Core.HyDatLogMesurementRow oldHyLogMesurement = null;

                    TELTAVIO.Data.V1.Core.HyDatLogMesurementRow[] oldBuffer;
                    TELTAVIO.Data.V2.Core.HyDatLogMesurementRow[] newBuffer;

                    uint lastRecId;
                    uint lastInterval;
                    DateTime lastStartTime;

                    bufferSize = 50000;
                    position = 0;

                    oldBuffer = new TELTAVIO.Data.V1.Core.HyDatLogMesurementRow[bufferSize];
                    newBuffer = new TELTAVIO.Data.V2.Core.HyDatLogMesurementRow[bufferSize];

                    lastRecId = uint.MaxValue;
                    lastInterval = uint.MaxValue;
                    lastStartTime = default(DateTime);

                    log.WriteLine("Konvertiere Tabelle HyDatLog-Messungen...");
                    hyLogMesurementOld.Source = hyLogOldSource;
                    hyLogMesurementOld.Initialize();
                    int count = (int)hyLogMesurementOld.SelectNativeCount();
                    progrssState.SetMaximumStep("ConvertHyDatLog", count);
                    HyDatLogMesurementTable.EnlargeMemory((uint)(count + 1000));

                    while (position < count)
                    {
                        int p = 0;
                        readed = hyLogMesurementOld.SelectNative(bufferSize, position, oldBuffer);
                        // A read of zero rows would never advance position, so the loop stops here
                        // and the gap is logged.
                        if (readed == 0)
                        {
                            log.WriteLine(string.Format("Es ist ein Fehler beim laden der HyDatLog-Messungen aufgetreten. Ab Messung {0} von {1} konnte nichts mehr geladen werden.", position, count));
                            break;
                        }
                        else
                        {
                            position += (int)readed;
                        }

                        for (int x = 0; x < readed; ++x)
                        {
                            oldHyLogMesurement = oldBuffer[x];
                            // Measurements whose record has no new id are dropped, but they still
                            // count as a progress step.
                            if (idMapRecords.ContainsKey(oldHyLogMesurement.RecordID))
                            {
                                // The old record is looked up only when the record id changes.
                                // lastRecId starts at uint.MaxValue so that the first row always
                                // triggers a lookup.
                                if (lastRecId != oldHyLogMesurement.RecordID)
                                {
                                    TELTAVIO.Data.V1.Core.RecordRow oldRecord = recordTableOld.SelectOneRecord(oldHyLogMesurement.RecordID);
                                    lastStartTime = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(oldRecord.StartTime);
                                    lastInterval = oldRecord.Interval;
                                    lastRecId = oldHyLogMesurement.RecordID;
                                }

                                newBuffer[p] = new TELTAVIO.Data.V2.Core.HyDatLogMesurementRow();
                                newBuffer[p].RecordID = idMapRecords[oldHyLogMesurement.RecordID];
                                newBuffer[p].Number = oldHyLogMesurement.Number;
                                newBuffer[p].Preasure = oldHyLogMesurement.Preasure;
                                newBuffer[p].Flow = oldHyLogMesurement.Flow;
                                // The stamp is derived the same way as for PreDatLog rows: the
                                // record's start time plus Number * Interval seconds, with
                                // the product computed in double.
                                newBuffer[p].Stamp = lastStartTime.AddSeconds((double)newBuffer[p].Number * lastInterval);


                                ++p;
                            }
                            progrssState.ActualProgressStep.NextStep();
                        }
                        // Only the first p slots are new for this batch, so the count is passed
                        // along with the buffer.
                        if (p > 0)
                        {
                            HyDatLogMesurementTable.Insert(newBuffer, p);
                        }
                    }

                    log.WriteLine("Tabelle HyDatLog-Messungen erfolgreich konvertiert.");
                }
                catch (Exception ex)
                {
                    log.WriteLine("Es ist ein Fehler beim konvertieren der Tabelle HyDatLog-Messungen aufgetreten.");
                    log.WriteLine(ex.ToString());
                    return;
                }

                log.Flush();
                log.Close();
            }
            // This final step runs even after a stage returned early, because the return leaves
            // only the using block and this line follows it.
            progrssState.ActualProgressStep.NextStep();
        }
        /// <summary>
        /// Runs on the conversion thread. The adapter is passed in as the thread argument, because
        /// a static method has no instance of its own.
        /// </summary>
        private static void ConvertV1ToV2_Run(Object args)
        {
            TELTAVIODataAdapter adapter = null;
            try
            {
                Debug.WriteLine("Datenbank Konvertierung V1 zu V2...");
                adapter = (TELTAVIODataAdapter)args;
                try
                {
                    ConvertProgrssState progrssState = new ConvertProgrssState();
                    // The flag is set before the begin event is raised, so handlers already see a
                    // running conversion. A second Open during the conversion is refused while the
                    // flag is set.
                    adapter.IsStateConverting = true;
                    adapter.OnBeginConversions(new ProcessStateEventArgs(progrssState));

                    adapter.ConvertV1ToV2(progrssState);
                }
                finally
                {
                    // Whatever the outcome, every table is released and IsOpen stays false. The
                    // caller has to call Open again after EndConversions to work with the
                    // converted files.
                    adapter.IsStateConverting = false;

                    if (adapter.DataLoggerInfoTable != null)
                    {
                        adapter.DataLoggerInfoTable.Dispose();
                        adapter.DataLoggerInfoTable = null;
                    }
                    if (adapter.RecordTable != null)
                    {
                        adapter.RecordTable.Dispose();
                        adapter.RecordTable = null;
                    }
                    if (adapter.PreDatLogMesurementTable != null)
                    {
                        adapter.PreDatLogMesurementTable.Dispose();
                        adapter.PreDatLogMesurementTable = null;
                    }
                    if (adapter.HyDatLogMesurementTable != null)
                    {
                        adapter.HyDatLogMesurementTable.Dispose();
                        adapter.HyDatLogMesurementTable = null;
                    }
                    if (adapter.GPSTable != null)
                    {
                        adapter.GPSTable.Dispose();
                        adapter.GPSTable = null;
                    }
                    adapter.IsOpen = false;
                    adapter.thread_ConvertV1ToV2 = null;
                }
                // EndConversions is raised on the conversion thread, not on the thread that called
                // Open. Handlers that touch a UI must marshal the call themselves.
                adapter.OnEndConversions(EventArgs.Empty);
                Debug.WriteLine("Konvertierung erfolgreich abgeschlossen.");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }

        }

        /// <summary>
        /// Inits the specified DataTable columns to fill the columns with the data of DataLoggerInfo records.
        /// </summary>
        /// <param name="dt"></param>
        public static void InitDataLoggerInfoColums(DataTable dt)
        {
            // Rows and columns are cleared first, so a reused DataTable takes the new schema and
            // never mixes rows from an earlier fill.
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            DataColumn col;

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_DataLoggerInfo_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);


            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_SerialNumber;
            col.MaxLength = 6;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_Description;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_Company;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_Street;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_ZipCode;
            col.MaxLength = 15;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_Location;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_Phone;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_DeviceType;
            col.MaxLength = 20;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_DataLoggerInfo_FirmwareVersion;
            col.Unique = false;
            col.AllowDBNull = false;
            col.MaxLength = 50;
            dt.Columns.Add(col);
        }
        /// <summary>
        /// Inits the specified DataTable columns to fill the columns with the data of Record records.
        /// </summary>
        /// <param name="dt"></param>
        public static void InitRecordColums(DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            DataColumn col;

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Record_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Record_RecIDFromDevice;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Record_DataLoggerInfoID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_Record_MesurementName;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_Record_StartTime;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_Record_StopTime;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Record_Interval;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Record_MeasureCount;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(byte);
            col.ColumnName = ColumnName_Record_MeasureInputs;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_Record_TotalFlow;
            col.Unique = false;
            // TotalFlow is the only record column that may be DBNull. Readers turn DBNull into a
            // null value and back.
            col.AllowDBNull = true;
            dt.Columns.Add(col);
        }
        /// <summary>
        /// Inits the specified DataTable columns to fill the columns with the data of PreLog Measurement records.
        /// </summary>
        /// <param name="dt"></param>
        public static void InitPreDatLogMeasurementsColums(DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            DataColumn col;

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Measure_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Measure_RecordID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Measure_Number;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_Measure_Stamp;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_Measure_Preasure;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_Measure_Temperature;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Measure_Pulse;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);
        }
        /// <summary>
        /// Inits the specified DataTable columns to fill the columns with the data of HyLog Measurement records.
        /// </summary>
        /// <param name="dt"></param>
        public static void InitHyDatLogMeasurementsColums(DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            DataColumn col;

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Measure_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Measure_RecordID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_Measure_Number;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_Measure_Stamp;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_Measure_Preasure;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_Measure_Flow;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);
        }

        public static void InitHyDatLogGPSColums(DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            DataColumn col;

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_HyDatLogGPS_ID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(uint);
            col.ColumnName = ColumnName_HyDatLogGPS_RecordID;
            // The record id is marked unique, not the GPS id, which matches the rule of one GPS
            // row per record.
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_UTCTime;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_Latitude;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LatitudeOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LatitudeCVGrad;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LatitudeCVMinutes;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LatitudeCVOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_Longitude;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LongitudeOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LongitudeCVGrad;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LongitudeCVMinutes;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LongitudeCVOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(byte);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_Quality;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(byte);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_NumberOfSatellites;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_DilutionOfPrecision;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_MeanSeaLevel;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_GeoidalSeparation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);


            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_Age;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(ushort);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_DGPSRef;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);


            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_UTCTime;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_Latitude;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LatitudeOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LatitudeCVGrad;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LatitudeCVMinutes;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LatitudeCVOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_Longitude;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LongitudeOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LongitudeCVGrad;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(double);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LongitudeCVMinutes;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_LongitudeCVOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(byte);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_Quality;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(byte);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_NumberOfSatellites;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_MeanSeaLevel;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_GeoidalSeparation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(char);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);


            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_Age;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(ushort);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_DGPSRef;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

        }
    }
}
