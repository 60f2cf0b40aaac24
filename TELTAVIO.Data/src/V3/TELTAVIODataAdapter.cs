/*
 * Maps between a folder of table files and System.Data tables holding data loggers, measurement
 * series (records), their measurements, GPS fixes, hydrant reports, logger info and online
 * downloads. Open needs Source set to an existing folder. It creates each table object, opens its
 * file, and may start one background thread that rebuilds the measurement indexes, or reorganizes
 * the store and imports a V1 HDL file. That thread reports through BeginDatabaseReorganize and
 * EndDatabaseReorganize. Most public methods then convert between the tables' row objects and
 * DataRows whose columns the static Init*Colums helpers define from the ColumnName constants.
 * Security points zip the table files into a backup folder and restore them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using PELBEZA.ProgressInterface;
using TELTAVIO.Devices;
using TELTAVIO.Data.NMEA;
using TELTAVIO.Data.V3.Core;
using System.IO;
using System.IO.Packaging;
using System.Diagnostics;
using ProcessStateEventArgs = PELBEZA.ProgressInterface.ProcessStateEventArgs;
using ProcessStateEventHandler = PELBEZA.ProgressInterface.ProcessStateEventHandler;

namespace TELTAVIO.Data.V3
{
    /// <summary>
    /// Stellt eine Vermittlung zwischen den Datenmodell und der Datendatei bereit.
    /// </summary>
    public class TELTAVIODataAdapter
    {
        #region Speicherorte
        /// <summary>
        /// These constants name the DataColumns that the static Init*Colums helpers build and that
        /// the DataRow overloads read back, so renaming one changes the schema of every DataTable a
        /// caller fills or passes in. The first ten make up the data logger table as
        /// InitDataLoggerInfoColums defines it, and every DataRow overload for loggers looks its
        /// values up by exactly these names.
        /// </summary>
        public  const string ColumnName_DataLoggerInfo_ID                  = "DataLoggerInfo_ID";
        public  const string ColumnName_DataLoggerInfo_SerialNumber        = "SerialNumber";
        public  const string ColumnName_DataLoggerInfo_Description         = "Description";
        public  const string ColumnName_DataLoggerInfo_Company             = "Company";
        public  const string ColumnName_DataLoggerInfo_Street              = "Street";
        public  const string ColumnName_DataLoggerInfo_ZipCode             = "ZipCode";
        public  const string ColumnName_DataLoggerInfo_Location            = "Location";
        public  const string ColumnName_DataLoggerInfo_Phone               = "Phone";
        public  const string ColumnName_DataLoggerInfo_DeviceType          = "DeviceType";
        public  const string ColumnName_DataLoggerInfo_FirmwareVersion     = "FirmwareVersion";

        /// <summary>
        /// Record (measurement series) columns, defined by InitRecordColums. UpdateRecord(DataRow)
        /// unboxes each one with its exact column type, so the names here, the types set in
        /// InitRecordColums and the casts in the DataRow overloads have to stay in step.
        /// </summary>
        public  const string ColumnName_Record_ID                          = "Record_ID";
        public  const string ColumnName_Record_DataLoggerInfoID            = "DataLoggerInfoID";
        public  const string ColumnName_Record_MesurementName              = "MesurementName";
        public  const string ColumnName_Record_StartTime                   = "StartTime";
        public  const string ColumnName_Record_StopTime                    = "StopTime";
        public  const string ColumnName_Record_Interval                    = "Interval";
        public  const string ColumnName_Record_MeasureCount                = "MeasureCount";
        public  const string ColumnName_Record_MeasureInputs               = "MeasureInputs";
        public  const string ColumnName_Record_TotalFlow                   = "TotalFlow";

        /// <summary>
        /// Measurement columns shared by the PDL schema (InitPreDatLogMeasurementsColums) and the
        /// HyDatLog schema (InitHyDatLogMeasurementsColums). Temperature and Pulse appear only in
        /// the PDL schema, while ID, RecordID, Number, Stamp and Preasure appear in both, so a
        /// change here affects both kinds of measurement table.
        /// </summary>
        public  const string ColumnName_Measure_ID                         = "Measure_ID";
        public  const string ColumnName_Measure_RecordID                   = "RecordID";
        public  const string ColumnName_Measure_Number                     = "Number";
        public  const string ColumnName_Measure_Stamp                      = "Stamp";
        public  const string ColumnName_Measure_Preasure                   = "Preasure";
        public  const string ColumnName_Measure_Temperature                = "Temperature";
        public  const string ColumnName_Measure_Pulse                      = "Pulse";

        /// <summary>
        /// These three columns exist only in the HyDatLog schema.
        /// InsertHyDatLogMeasurement(DataRow) reads Turbidity and Conductivity inside try blocks,
        /// so a row from a table that lacks them still inserts with those channels left null.
        /// </summary>
        public  const string ColumnName_Measure_Flow                       = "Flow";
        public  const string ColumnName_Measure_Turbidity                  = "Turbidity";
        public  const string ColumnName_Measure_Conductivity               = "Conductivity";

        /// <summary>
        /// The GPS RecordID name has the same value as ColumnName_Measure_RecordID.
        /// InsertGPSData(DataRow) reads the column through the literal "RecordID", not through this
        /// constant, so changing the constant alone would leave that read on the old name.
        /// </summary>
        public  const string ColumnName_HyDatLogGPS_ID                                  = "GPS_ID";
        public  const string ColumnName_HyDatLogGPS_RecordID                            = "RecordID";

        /// <summary>
        /// Start fix columns, one for each GPGGAData value that InsertGPSData(DataRow) passes to
        /// the GPGGAData constructor and that FillGPGGAData writes back out of StartPosition.
        /// </summary>
        public  const string ColumnName_HyDatLogGPS_Start_UTCTime                       = "Start_UTCTime";
        public  const string ColumnName_HyDatLogGPS_Start_Latitude                      = "Start_Latitude";
        public  const string ColumnName_HyDatLogGPS_Start_LatitudeOrientation           = "Start_LatitudeOrientation";

        /// <summary>
        /// The CV columns are only written: FillGPGGAData fills them from the LatitudeValue and
        /// LongitudeValue objects of each fix, and InitHyDatLogGPSColums types them double and
        /// char. InsertGPSData(DataRow) never reads them, so values a caller puts there are not
        /// stored.
        /// </summary>
        public  const string ColumnName_HyDatLogGPS_Start_LatitudeCVGrad                = "Start_LatitudeCVGrad";
        public  const string ColumnName_HyDatLogGPS_Start_LatitudeCVMinutes             = "Start_LatitudeCVMinutes";
        public  const string ColumnName_HyDatLogGPS_Start_LatitudeCVOrientation         = "Start_LatitudeCVOrientation";

        public  const string ColumnName_HyDatLogGPS_Start_Longitude                     = "Start_Longitude";
        public  const string ColumnName_HyDatLogGPS_Start_LongitudeOrientation          = "Start_LongitudeOrientation";

        public  const string ColumnName_HyDatLogGPS_Start_LongitudeCVGrad               = "Start_LongitudeCVGrad";
        public  const string ColumnName_HyDatLogGPS_Start_LongitudeCVMinutes            = "Start_LongitudeCVMinutes";
        public  const string ColumnName_HyDatLogGPS_Start_LongitudeCVOrientation        = "Start_LongitudeCVOrientation";


        /// <summary>
        /// Quality through DGPSRef of the start fix. Of all start columns, InsertGPSData(DataRow)
        /// accepts DBNull only in DGPSRef; the others are unboxed straight into the GPGGAData
        /// constructor.
        /// </summary>
        public  const string ColumnName_HyDatLogGPS_Start_Quality                       = "Start_Quality";
        public  const string ColumnName_HyDatLogGPS_Start_NumberOfSatellites            = "Start_NumberOfSatellites";
        public  const string ColumnName_HyDatLogGPS_Start_DilutionOfPrecision           = "Start_DilutionOfPrecision";
        public  const string ColumnName_HyDatLogGPS_Start_MeanSeaLevel                  = "Start_MeanSeaLevel";
        public  const string ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit              = "Start_MeanSeaLevelUnit";
        public  const string ColumnName_HyDatLogGPS_Start_GeoidalSeparation             = "Start_GeoidalSeparation";
        public  const string ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit         = "Start_GeoidalSeparationUnit";
        public  const string ColumnName_HyDatLogGPS_Start_Age                           = "Start_Age";
        public  const string ColumnName_HyDatLogGPS_Start_DGPSRef                       = "Start_DGPSRef";


        /// <summary>
        /// Stop fix columns mirror the start set name for name with a Stop_ prefix, and
        /// FillGPGGAData and InsertGPSData treat both sets in the same way, so a column added to
        /// one set needs its twin in the other.
        /// </summary>
        public  const string ColumnName_HyDatLogGPS_Stop_UTCTime                        = "Stop_UTCTime";
        public  const string ColumnName_HyDatLogGPS_Stop_Latitude                       = "Stop_Latitude";
        public  const string ColumnName_HyDatLogGPS_Stop_LatitudeOrientation            = "Stop_LatitudeOrientation";

        public  const string ColumnName_HyDatLogGPS_Stop_LatitudeCVGrad                 = "Stop_LatitudeCVGrad";
        public  const string ColumnName_HyDatLogGPS_Stop_LatitudeCVMinutes              = "Stop_LatitudeCVMinutes";
        public  const string ColumnName_HyDatLogGPS_Stop_LatitudeCVOrientation          = "Stop_LatitudeCVOrientation";

        public  const string ColumnName_HyDatLogGPS_Stop_Longitude                      = "Stop_Longitude";
        public  const string ColumnName_HyDatLogGPS_Stop_LongitudeOrientation           = "Stop_LongitudeOrientation";

        public  const string ColumnName_HyDatLogGPS_Stop_LongitudeCVGrad                = "Stop_LongitudeCVGrad";
        public  const string ColumnName_HyDatLogGPS_Stop_LongitudeCVMinutes             = "Stop_LongitudeCVMinutes";
        public  const string ColumnName_HyDatLogGPS_Stop_LongitudeCVOrientation         = "Stop_LongitudeCVOrientation";

        public  const string ColumnName_HyDatLogGPS_Stop_Quality                        = "Stop_Quality";
        public  const string ColumnName_HyDatLogGPS_Stop_NumberOfSatellites             = "Stop_NumberOfSatellites";
        public  const string ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision            = "Stop_DilutionOfPrecision";
        public  const string ColumnName_HyDatLogGPS_Stop_MeanSeaLevel                   = "Stop_MeanSeaLevel";
        public  const string ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit               = "Stop_MeanSeaLevelUnit";
        public  const string ColumnName_HyDatLogGPS_Stop_GeoidalSeparation              = "Stop_GeoidalSeparation";
        public  const string ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit          = "Stop_GeoidalSeparationUnit";
        public  const string ColumnName_HyDatLogGPS_Stop_Age                            = "Stop_Age";

        public  const string ColumnName_HyDatLogGPS_Stop_DGPSRef                        = "Stop_DGPSRef";

        /// <summary>
        /// Hydrant report columns carry an HR_ prefix except Street, whose value equals
        /// ColumnName_DataLoggerInfo_Street. The two live in separate tables built by separate Init
        /// helpers, so the shared name does not clash inside one DataTable.
        /// </summary>
        public  const string ColumnName_HydrantReport_ID                                    = "HR_ID";
        public  const string ColumnName_HydrantReport_RecordID                              = "HR_RecordID";
        public  const string ColumnName_HydrantReport_TheDistrict                           = "HR_TheDistrict";
        public  const string ColumnName_HydrantReport_Street                                = "Street";
        public  const string ColumnName_HydrantReport_CustomerHint                          = "HR_CustomerHint";
        public  const string ColumnName_HydrantReport_ValvesNo                              = "HR_ValvesNo";
        public  const string ColumnName_HydrantReport_PlumbingFixtures                      = "HR_PlumbingFixtures";
        public  const string ColumnName_HydrantReport_Manufacturer                          = "HR_Manufacturer";
        public  const string ColumnName_HydrantReport_Material                              = "HR_Material";
        public  const string ColumnName_HydrantReport_PN                                    = "HR_PN";
        public  const string ColumnName_HydrantReport_DN                                    = "HR_DN";
        public  const string ColumnName_HydrantReport_OverallLength                         = "HR_OverallLength";
        public  const string ColumnName_HydrantReport_LineDimension                         = "HR_LineDimension";
        public  const string ColumnName_HydrantReport_SpecialFunction                       = "HR_SpecialFunction";
        public  const string ColumnName_HydrantReport_SpecialFunction_VentNo                = "HR_SpecialFunction_VentNo";
        public  const string ColumnName_HydrantReport_SpecialFunction_FlushNo               = "HR_SpecialFunction_FlushNo";
        public  const string ColumnName_HydrantReport_InstallationDate                      = "HR_InstallationDate";
        public  const string ColumnName_HydrantReport_DateDecommissioning                   = "HR_DateDecommissioning";
        public  const string ColumnName_HydrantReport_NextTest                              = "HR_NextTest";
        public  const string ColumnName_HydrantReport_Underfloor                            = "HR_Underfloor";
        public  const string ColumnName_HydrantReport_AboveFloor                            = "HR_AboveFloor";
        public  const string ColumnName_HydrantReport_Defect                                = "HR_Defect";
        public  const string ColumnName_HydrantReport_TestCycle                             = "HR_TestCycle";
        public  const string ColumnName_HydrantReport_WrittenReportOfDefectsNo              = "HR_WrittenReportOfDefectsNo";
        public  const string ColumnName_HydrantReport_WrittenIncidentReportNo               = "HR_WrittenIncidentReportNo";
        public  const string ColumnName_HydrantReport_OtherSteps                            = "HR_OtherSteps";
        public  const string ColumnName_HydrantReport_CheckAtDate                           = "HR_CheckAtDate";
        public  const string ColumnName_HydrantReport_TesterName                            = "HR_TesterName";
        public  const string ColumnName_HydrantReport_VisaStamp                             = "HR_VisaStamp";
        public  const string ColumnName_HydrantReport_FittingDescription1                   = "HR_FittingDescription1";
        public  const string ColumnName_HydrantReport_FittingDescription2                   = "HR_FittingDescription2";

        /// <summary>
        /// Record info columns, used by InitRecordInfoColums, FillRecordInfo and
        /// InsertRecordInfo(DataRow); the logger version is held as text and turned back into a
        /// Version when read.
        /// </summary>
        public  const string ColumnName_RecordInfo_ID                       = "RecInfo_ID";
        public  const string ColumnName_RecordInfo_RecordID                 = "RecInfo_RecordID";
        public  const string ColumnName_RecordInfo_RecordStopInfo           = "RecInfo_RecordStopInfo";
        public  const string ColumnName_RecordInfo_DownloadDateTime         = "RecInfo_DownloadDateTime";
        public  const string ColumnName_RecordInfo_LoggerVersion            = "RecInfo_LoggerVersion";

        /// <summary>
        /// File name prefixes of the backup archives. GetSecurityPoints and GetRestorePoints search
        /// with the literal patterns "SP-*.zip" and "RP-*.zip", so a new prefix here must also go
        /// into those patterns, or existing points are no longer listed or pruned.
        /// </summary>
        public  const string SecurityPointNamePrefix                        = "SP-";
        public  const string ResoreSecurityPointNamePrefix                  = "RP-";

        #endregion

        #region Fields
        /// <summary>
        /// Backing delegates of the four custom events; the add and remove accessors combine
        /// handlers into them, and the On* methods invoke them.
        /// </summary>
        private ProcessStateEventHandler eh_BeginDatabaseReorganize;
        private EventHandler    eh_EndDatabaseReorganize;
        private ProcessStateEventHandler eh_BeginUpdateDatabase;
        private EventHandler    eh_EndUpdateDatabase;
        private Thread          thread_DataReorganization;
		/// <summary>
		/// Folder path stored by Source. Open combines it with fixed file names for every table,
		/// and the security point helpers place their "Bakeup" folder beneath it.
		/// </summary>
		private string          m_Source;
		private DataLoggerInfoTable m_DataLoggerInfoTable;
		private RecordTable     m_RecordTable;
        private RecordInfoTable m_RecordInfoTable;
		private PreDatLogMesurementTable m_PreDatLogMesurementTable;
        private HyDatLogMesurementTable m_HyDatLogMesurementTable;
        private HyDatLogV2MesurementTable m_HyDatLogV2MesurementTable;
        private GPSTable m_GPSTable;
        private HydrantReportTable m_HydrantReportTable;
        private OnlineRecordTable m_OnlineRecordTable;
		private bool            m_IsOpen;
        /// <summary>
        /// Read position kept by the adapter itself and handed to RecordTable.Select by the paged
        /// FillRecords overload, so its state lasts from one call to the next instead of starting
        /// fresh for each call.
        /// </summary>
        private RowPosition     p_FillRecords = new RowPosition();

        /// <summary>
        /// Holds the one running background thread, whether it builds indexes or reorganizes data.
        /// Both start methods refuse to begin while it is set, OnEndDatabaseReorganize clears it on
        /// the worker thread, and RestoreSecurityPoint joins it to wait for the rebuild after a
        /// restore.
        /// </summary>
        private Thread          thread_CreateIndex = null;
        /// <summary>
        /// Job flags written on the calling thread by Open and the CreateNew*Index methods and read
        /// on the worker thread, hence volatile. The worker copies the two index flags when it
        /// starts and clears them again in its finally block.
        /// </summary>
        private volatile bool   pDoCreatePreDatlogIndex = false;
        private volatile bool   pDoCreateHyDatlogIndex = false;
        private volatile bool   pDoImportHyDatLogV1Data = false;

        /// <summary>
        /// IDs already known to exist in the record table. InsertRecord, a successful UpdateRecord
        /// and RecordExisValidation add to it, which lets the measurement inserts skip a table
        /// lookup; UpdateRecord adds without checking, so the same ID can appear more than once.
        /// </summary>
        private readonly List<UInt64> StoredRecordIDs = new List<UInt64>();

        /// <summary>
        /// Upper bound on archives kept of each kind, SP- and RP-. Zero makes the private
        /// CreateSecurityPoint return without writing any archive. The constructor sets it to 5.
        /// </summary>
        private uint m_SecurityPointCount;
        #endregion

        #region Events
        /// <summary>
		/// Reorganisation des Datenbank beginnt
		/// </summary>
		public event ProcessStateEventHandler BeginDatabaseReorganize
		{
			add{eh_BeginDatabaseReorganize += value;}
			remove{eh_BeginDatabaseReorganize -= value;}
		}
		/// <summary>
		/// Reorganisation des Datenbank ist abgeschlossen.
		/// </summary>
		public event EventHandler EndDatabaseReorganize
		{
			add{eh_EndDatabaseReorganize += value;}
			remove{eh_EndDatabaseReorganize -= value;}
		}
        /// <summary>
        /// Wird im OnBeginDatabaseReorganize eingesetzt um der DataBinding Komponente den Ablauf des Prozesses mitzuteilen.
        /// </summary>
        /// <param name="args">ProzessStateEventArgs</param>
        protected virtual void OnBeginDatabaseReorganize(ProcessStateEventArgs args)
		{
			// Handlers run on whichever thread raises the event. From CreateIndex_Run and
			// DataReorganization_Run that is the background worker, so a UI handler has to marshal
			// to its own thread before touching controls.
			if(eh_BeginDatabaseReorganize != null)
			{
				eh_BeginDatabaseReorganize(this, args);					
			}
		}
        /// <summary>
        /// Wird im OnEndDatabaseReorganize aufgerufen, wenn die Reorganisation der Datenbank abgeschlossen ist.
        /// </summary>
        /// <param name="args">EventArgs</param>
        protected virtual void OnEndDatabaseReorganize(EventArgs args)
		{
            // Both thread fields are cleared before the handlers run, so a handler may start the
            // next job, for example by calling CreateNewPreDatLogIndex, without hitting the
            // "already running" check in StartCreateIndex.
            thread_CreateIndex = null;
            thread_DataReorganization = null;
			if(eh_EndDatabaseReorganize != null)
			{
				eh_EndDatabaseReorganize(this, args);
			}
		}

        /// <summary>
        /// Wird eingesetzt wenn die Datenbank geupdated wird.
        /// </summary>
        public event ProcessStateEventHandler BeginUpdateDatabase
        {
            add { eh_BeginUpdateDatabase += value; }
            remove { eh_BeginUpdateDatabase -= value; }
        }

        /// <summary>
        /// Wird eingesetzt wenn die Datenbank geupdated wurde.
        /// </summary>
        public event EventHandler EndUpdateDatabase
        {
            add { eh_EndUpdateDatabase += value; }
            remove { eh_EndUpdateDatabase -= value; }
        }

        /// <summary>
        /// Wird im OnBeginDatabaseReorganize eingesetzt um der DataBinding Komponente den Ablauf des Prozesses mitzuteilen.
        /// </summary>
        /// <param name="args">ProzessStateEventArgs</param>
        protected virtual void OnBeginUpdateDatabase(ProcessStateEventArgs args)
        {
            // Same raise pattern as the reorganize events: a null delegate means no subscriber,
            // and then nothing is invoked.
            if (eh_BeginUpdateDatabase != null)
            {
                eh_BeginUpdateDatabase(this, args);
            }
        }
        /// <summary>
        /// Wird im OnEndDatabaseReorganize aufgerufen, wenn die Reorganisation der Datenbank abgeschlossen ist.
        /// </summary>
        /// <param name="args">EventArgs</param>
        protected virtual void OnEndUpdateDatabase(EventArgs args)
        {
            if (eh_EndUpdateDatabase != null)
            {
                eh_EndUpdateDatabase(this, args);
            }
        }

        #endregion

        #region Properties
        /// <summary>
		/// Kennzeichen bzw die Datenquelle.
		/// </summary>
		public string Source {
			// The setter only stores the path. The tables pick it up at the next Open, while the
			// security point helpers read it again on every call, so changing it while open splits
			// the two.
			get{return m_Source;}
			set{m_Source = value;}
		}

		/// <summary>
		/// Speicherung and Verwaltung den Datensätzen der Datenlogger
		/// </summary>
		protected DataLoggerInfoTable DataLoggerInfoTable {get{return m_DataLoggerInfoTable;} private set{m_DataLoggerInfoTable = value;}}

		/// <summary>
		/// Speicherung und Verwaltung der Messreihe
		/// </summary>
		protected RecordTable RecordTable {get{return m_RecordTable;} private set{m_RecordTable = value;}}

        /// <summary>
        /// Speicherung und Verwaltung der Informationen vom Logger zu der Messreihe
        /// </summary>
        protected RecordInfoTable RecordInfoTable { get { return m_RecordInfoTable; } private set { m_RecordInfoTable = value; } }

		/// <summary>
		/// Speicherung und Verwaltung der Messwerte
		/// </summary>
		protected PreDatLogMesurementTable PreDatLogMesurementTable {get{return m_PreDatLogMesurementTable;} private set{m_PreDatLogMesurementTable = value;}}

        /// <summary>
        /// Speicherung und Verwaltung der Messwerte
        /// </summary>
        private HyDatLogMesurementTable HyDatLogMesurementTable { get { return m_HyDatLogMesurementTable; } set { m_HyDatLogMesurementTable = value; } }

        /// <summary>
        /// Speicherung und Verwaltung der Messwerte
        /// </summary>
        protected HyDatLogV2MesurementTable HyDatLogV2MesurementTable { get { return m_HyDatLogV2MesurementTable; } private set { m_HyDatLogV2MesurementTable = value; } }

        /// <summary>
        /// Speicherung und Verwaltung der Messwerte
        /// </summary>
        protected GPSTable GPSTable { get { return m_GPSTable; } private set { m_GPSTable = value; } }

        /// <summary>
        /// Speicherung und Verwaltung der Hydrant W392 Prüfberichte
        /// </summary>
        protected HydrantReportTable HydrantReportTable { get { return m_HydrantReportTable; } private set { m_HydrantReportTable = value; } }

        /// <summary>
        /// Speicherung und Verwaltung der Onlinemessungsvorgänge
        /// </summary>
        protected OnlineRecordTable OnlineRecordTable { get { return m_OnlineRecordTable; } private set { m_OnlineRecordTable = value; } }

		/// <summary>
		/// Ist true falls eine Datenverbindung geöffnet ist.
		/// </summary>
		public bool IsOpen {get{return m_IsOpen;} private set{m_IsOpen = value;}}

        /// <summary>
        /// Definiert die Maximale Anzahl von Sicherheitspunkten die vorhalten sind.
        /// </summary>
        public uint SecurityPointCount { get { return m_SecurityPointCount; } set { m_SecurityPointCount = value; } }

        /// <summary>
        /// Die Dateien aller Tabellen des Datenordners, die ein Sicherheitspunkt enthält.
        /// </summary>
        private string[] TableSources { get { return new string[] { DataLoggerInfoTable.Source, RecordTable.Source, RecordInfoTable.Source, PreDatLogMesurementTable.Source, HyDatLogV2MesurementTable.Source, GPSTable.Source, HydrantReportTable.Source }; } }
        #endregion

        #region c'tor d`tor
        /// <summary>
        /// Erstellt und liefert eine Instanz dieser Klasse.
        /// </summary>
		public TELTAVIODataAdapter()
		{
			// The adapter starts closed with an empty Source, which makes Open throw until a
			// folder is set. Five security points of each kind are kept by default.
			RecordTable = null;
			PreDatLogMesurementTable = null;
			IsOpen = false;
			Source =  string.Empty;
            SecurityPointCount = 5;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Öffnet die Verbindung zur Datenquelle.
		/// </summary>
		public void Open()
		{
			// Open fails fast in three cases before touching any file: the adapter is already
			// open, no Source is set, or the folder does not exist. Each case throws
			// InvalidOperationException.
			if(IsOpen)
			{
				throw new InvalidOperationException("Die Verbindung ist bereits geöffnet.");
			}

			if(string.IsNullOrEmpty(Source))
			{
				throw new InvalidOperationException("Quellorder wurde nicht definiert.");
			}

			if(!Directory.Exists(Source))				
			{
				throw new InvalidOperationException(string.Format("Der Quellorder \"{0}\" konnte nicht gefunden werden.", Source));
			}
			else
			{
				try
				{
                    TableVersion tableVersion = new TableVersion(1, 0, 0, 0);

					// Every table follows the same three steps: create the object, set Source to
					// its file inside the folder, then Initialize. The order in which tables are
					// created decides which of them the catch block below finds assigned and
					// disposes if a later step fails.
					DataLoggerInfoTable = new DataLoggerInfoTable();
					DataLoggerInfoTable.Source = Path.Combine(Source, "DataLogger.db");
					DataLoggerInfoTable.Initialize();

                    GPSTable = new GPSTable();
                    GPSTable.Source = Path.Combine(Source, "Records_GPS.db");
                    GPSTable.Initialize();

					RecordTable = new RecordTable();
					RecordTable.Source = Path.Combine(Source, "Records.db");
					RecordTable.Initialize();

                    RecordInfoTable = new RecordInfoTable();
                    RecordInfoTable.Source = Path.Combine(Source, "RecordInfo.db");
                    RecordInfoTable.Initialize();

                    PreDatLogMesurementTable = new PreDatLogMesurementTable();
                    PreDatLogMesurementTable.Source = Path.Combine(Source, "PDLMeasurements.db");
                    PreDatLogMesurementTable.Initialize();
                    // The PDL measurement table gets its own index file (.dbi) with DeviceTyp
                    // "PDL". When Initialize returns false, a rebuild is only flagged here; it
                    // starts after all tables are open, since the rebuild reads the measurement
                    // table.
                    PreDatLogMesurementTable.IndexTable = new MeasurementIndex(this, PreDatLogMesurementTable);
                    PreDatLogMesurementTable.IndexTable.Source = Path.Combine(Source, "PDLMeasurements.dbi");
                    PreDatLogMesurementTable.IndexTable.DeviceTyp = "PDL";
                    if (!PreDatLogMesurementTable.IndexTable.Initialize())
                    {
                        pDoCreatePreDatlogIndex = true;
                    }

                    // If a V1 file HDLMeasurements.db is present, it is opened too and the store
                    // is marked for import into the V2 table. Without the file the V1 table stays
                    // null, and Close, the catch block, DeleteTableFiles and
                    // DataReorganization_Run each check it for null before use.
                    if (File.Exists(Path.Combine(Source, "HDLMeasurements.db")))
                    {
                        HyDatLogMesurementTable = new HyDatLogMesurementTable();
                        HyDatLogMesurementTable.Source = Path.Combine(Source, "HDLMeasurements.db");
                        HyDatLogMesurementTable.Initialize();
                        pDoImportHyDatLogV1Data = true;
                    }
                    else
                    {
                        HyDatLogMesurementTable = null;
                    }
                    // The V2 HyDatLog table is always opened. Insert sends both
                    // HyDatLogMeasurement and HyDatLogV2Measurement data to it, and all HyDatLog
                    // reads go through it.
                    HyDatLogV2MesurementTable = new HyDatLogV2MesurementTable();
                    HyDatLogV2MesurementTable.Source = Path.Combine(Source, "HDLV2Measurements.db");
                    HyDatLogV2MesurementTable.Initialize();

                    // Same index setup as for PDL, with DeviceTyp "HyDatLog" and the file
                    // HDLV2Measurements.dbi; a false result from Initialize flags the HyDatLog
                    // rebuild.
                    HyDatLogV2MesurementTable.IndexTable = new MeasurementIndex(this, HyDatLogV2MesurementTable);
                    HyDatLogV2MesurementTable.IndexTable.Source = Path.Combine(Source, "HDLV2Measurements.dbi");
                    HyDatLogV2MesurementTable.IndexTable.DeviceTyp = "HyDatLog";
                    if (!HyDatLogV2MesurementTable.IndexTable.Initialize())
                    {
                        pDoCreateHyDatlogIndex = true;
                    }

                    HydrantReportTable = new HydrantReportTable();
                    HydrantReportTable.Source = Path.Combine(Source, "HydrantW392.db");
                    HydrantReportTable.Initialize();

                    OnlineRecordTable = new OnlineRecordTable();
                    OnlineRecordTable.Source = Path.Combine(Source, "OnlineRecords.db");
                    OnlineRecordTable.Initialize();

                    // At most one background job starts here. A V1 import runs the full
                    // reorganization, which rebuilds both indexes at its end anyway, so the
                    // separate index job is not needed then. If a job from an earlier Open is
                    // still running, the start method throws and the catch block rolls this Open
                    // back.
                    if (pDoImportHyDatLogV1Data)
                    { // hier kommt eine Datenbank von der 1. Generation, die reorgansiert werden muss.
                        StartDataReorganization();
                    }
                    else
                    {
                        if (pDoCreatePreDatlogIndex || pDoCreateHyDatlogIndex)
                        { // die Datenbank hat ein veralteten Aufbau, der muss in einem eigenständigen Prozess
                          // angepasst werden
                            StartCreateIndex();
                        }
                    }

					// IsOpen turns true only after the background thread has started, so
					// BeginDatabaseReorganize can reach listeners before Open returns, while
					// IsOpen is still false.
					IsOpen = true;
				}
				catch (Exception ex)
				{
					// Rollback: the tables checked below are disposed and set to null so that a
					// later Open starts from scratch. The original error is kept as InnerException
					// of the InvalidOperationException thrown at the end, and IsOpen stays false.
					if(DataLoggerInfoTable != null)
					{
						DataLoggerInfoTable.Dispose();
						DataLoggerInfoTable = null;
					}
					if(RecordTable != null)
					{
						RecordTable.Dispose();
						RecordTable = null;
					}
                    if (RecordInfoTable != null)
                    {
                        RecordInfoTable.Dispose();
                        RecordInfoTable = null;
                    }
                    if (GPSTable != null)
                    {
                        GPSTable.Dispose();
                        GPSTable = null;
                    }
					if(PreDatLogMesurementTable != null)
					{
						PreDatLogMesurementTable.Dispose();
						PreDatLogMesurementTable = null;
					}
                    if (HyDatLogMesurementTable != null)
                    {
                        HyDatLogMesurementTable.Dispose();
                        HyDatLogMesurementTable = null;
                    }
                    if(HyDatLogV2MesurementTable != null)
                    {
                        HyDatLogV2MesurementTable.Dispose();
                        HyDatLogV2MesurementTable = null;
                    }
                    if(HydrantReportTable != null)
                    {
                        HydrantReportTable.Dispose();
                        HydrantReportTable = null;
                    }
                    
                    IsOpen = false;
					throw new InvalidOperationException("Es ist ein Fehler beim öffnen der Verbindung aufgetreten.", ex);
				}
			}
		}

		/// <summary>
		/// Schließt die Verbindung zur Datenquelle.
		/// </summary>
		public void Close()
		{
			// Closing a closed adapter does nothing. The tables checked below are disposed and set
			// to null, and once IsOpen is false every method that calls IsOpenValidation throws
			// until the next Open.
			if(IsOpen)
			{
				if(DataLoggerInfoTable != null)
				{
					DataLoggerInfoTable.Dispose();
					DataLoggerInfoTable = null;
				}
				if(RecordTable != null)
				{
					RecordTable.Dispose();
					RecordTable = null;
				}
                if (RecordInfoTable != null)
                {
                    RecordInfoTable.Dispose();
                    RecordInfoTable = null;
                }
                if (GPSTable != null)
                {
                    GPSTable.Dispose();
                    GPSTable = null;
                }
				if(PreDatLogMesurementTable != null)
				{
					PreDatLogMesurementTable.Dispose();
					PreDatLogMesurementTable = null;
				}
                if (HyDatLogMesurementTable != null)
                {
                    HyDatLogMesurementTable.Dispose();
                    HyDatLogMesurementTable = null;
                }
                if(HydrantReportTable != null)
                {
                    HydrantReportTable.Dispose();
                    HydrantReportTable = null;
                }

                IsOpen = false;
			}
		}
		
		/// <summary>
		/// Ermittelt ob die angegebene Messreihe die Felder 
		/// Druck, Temperatur, Puls enthält.
		/// </summary>
		public void HasMeasurements(ulong recordID, out bool hasPreasure, out bool hasTemperature, out bool hasPulse, 
            out bool hasFlow, out bool hasTurbidity, out bool hasConductivity)
        {
            DataRow record, dataLogger;
            string deviceTyp;
			
			// All six outputs start false, so every early return below (no record, no logger,
			// device type neither PDL nor HyDatLog) reports that the record has no channel of any
			// kind.
			hasPreasure = false;
			hasTemperature = false;
			hasPulse = false;

            hasFlow = false;
            hasTurbidity = false;
            hasConductivity = false;

            record = SelectOneRecord(recordID);
			if(record == null)
			{
				return;
			}

            // The logger is found through the record's DataLoggerInfoID column, unboxed as ulong
            // because InitRecordColums types that column UInt64.
            dataLogger = SelectOneDataLoggerInfo((ulong)record[TELTAVIODataAdapter.ColumnName_Record_DataLoggerInfoID]);
            if (dataLogger == null)
            {
                return;
            }
            deviceTyp = (string)dataLogger[TELTAVIODataAdapter.ColumnName_DataLoggerInfo_DeviceType];

            // The device type chooses the table and is compared without regard to case. "PDL" can
            // report pressure, temperature and pulse, "HyDatLog" pressure, flow, turbidity and
            // conductivity; whatever flags the chosen table does not fill keep the false set
            // above.
            if (string.Compare(deviceTyp, "PDL", true) == 0)
            {
                PreDatLogMesurementTable.HasMeasurements(recordID, 
                    out hasPreasure, out hasTemperature, out hasPulse);
            }
            else if (string.Compare(deviceTyp, "HyDatLog", true) == 0)
            {
                HyDatLogV2MesurementTable.HasMeasurements(recordID, 
                    out hasPreasure, out hasFlow, out hasTurbidity, out hasConductivity);
            }
		}

        /// <summary>
        /// Fügt eine Messreihe in die Datenbank ein.
        /// </summary>
        public ulong Insert(ulong dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, 
			UInt32 interval, Byte measureInputs, float? totalFlow, DataLoggerMeasurement[] measurements)
		{
			// The record row is written first with MeasureCount 0 through the seven-argument
			// InsertRecord, which checks the connection and validates the name before storing, so
			// a failure there leaves neither record nor measurements behind.
			ulong recordID = InsertRecord(dataLoggerInfoID, mesurementName, startTime, stopTime, interval, measureInputs, totalFlow);

			// A null or empty measurement array leaves a stored record with MeasureCount 0 and no
			// measurement rows, and its ID is returned as usual.
			if(measurements == null || measurements.Length == 0)
			{
				return recordID;
			}
			// Only the first element is inspected, and the whole array goes to the table chosen
			// for its type, so a mixed array is not split. Both HyDatLog measurement types share
			// the V2 table; an array whose first element has another type writes no measurements.
			if(measurements[0] is HyDatLogMeasurement)
			{
				HyDatLogV2MesurementTable.Insert(recordID, interval, measurements);
			}
            else if (measurements[0] is HyDatLogV2Measurement)
            {
                HyDatLogV2MesurementTable.Insert(recordID, interval, measurements);
            }
            else if (measurements[0] is PreDatLogMeasurement)
			{
				PreDatLogMesurementTable.Insert(recordID, interval, measurements);
			}
			// The stored count is taken from the measurement table through
			// RestoreRecordMeasureCount rather than from measurements.Length, so it reflects the
			// rows the table actually holds for this record.
			RestoreRecordMeasureCount(recordID);
			return recordID;
		}

        /// <summary>
        /// korrigiert den Messzeitunterschied zwischen dem PC und dem Geberät.
        /// Bei der Korrektur kann der Wert auch im schlimmsten Fall um timeDifference/2 vom wirklichen Zeitwert abweichen.<br/>
        /// Nach der Korrektur müssen die Zeiten ggf. neu berechnet werden.
        /// </summary>
        /// <param name="recordID">the recordID.</param>
        /// <param name="timeDifference">Zeitdifferenz in ms, Der wert wird zu der Messzeit hinzu addiert.</param>
        public void CorrectTimeMeasurements(ulong recordID, double timeDifference)
        {
            DataRow record, dataLogger;
            string deviceTyp;
            DateTime startTime, stopTime;

            // A zero shift returns before any lookup. NaN is tested second because NaN == 0 is
            // false, so without this test a NaN would pass on into the tables and the record
            // times.
            if (timeDifference == 0)
            {
                return;
            }
            if (double.IsNaN(timeDifference))
            {
                throw new ArgumentException("Unzulässiger Wert.", "timeDifference");
            }
            // A missing record, or a missing logger below, ends the call without changing
            // anything.
            record = SelectOneRecord(recordID);
            if (record == null)
            {
                return;
            }

            dataLogger = SelectOneDataLoggerInfo((ulong)record[TELTAVIODataAdapter.ColumnName_Record_DataLoggerInfoID]);
            if (dataLogger == null)
            {
                return;
            }
            deviceTyp = (string)dataLogger[TELTAVIODataAdapter.ColumnName_DataLoggerInfo_DeviceType];

            // Measurement stamps are shifted by the table belonging to the logger's device type;
            // for any other type no measurement changes, but the record times below are still
            // shifted.
            if (string.Compare(deviceTyp, "PDL", true) == 0)
            {
                PreDatLogMesurementTable.CorrectTime(recordID, timeDifference);
            }
            else if (string.Compare(deviceTyp, "HyDatLog", true) == 0)
            {
                HyDatLogV2MesurementTable.CorrectTime(recordID, timeDifference);
            }

            // Start and stop of the record move by the same offset, e.g. 1500 ms turns
            // 10:00:00.000 into 10:00:01.500. The DataRow is then written through
            // UpdateRecord(DataRow), which unboxes every record column and adds the ID to
            // StoredRecordIDs again.
            startTime = (DateTime)record[ColumnName_Record_StartTime];
            stopTime = (DateTime)record[ColumnName_Record_StopTime];
            record[ColumnName_Record_StartTime] = startTime.AddMilliseconds(timeDifference);
            record[ColumnName_Record_StopTime] = stopTime.AddMilliseconds(timeDifference);

            UpdateRecord(record);
        }
		#endregion
		
		#region DataLoggerInfo
        /// <summary>
        /// Fügt einen neuen datenlogger in die Datenbank ein.
        /// </summary>
        public ulong InsertDataLoggerInfo(string serialNumber, string description, 
			string company, string street, string zipCode, string location, string phone,
            string deviceTyp, Version firmwareVersion)
        {
            // Validation runs before the insert, so an overlong field throws
            // ArgumentOutOfRangeException and nothing is stored. The table returns the stored row,
            // and its ID is the new key.
            IsOpenValidation();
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
            DataLoggerInfoRowValidation(row);
			row = DataLoggerInfoTable.Insert(row);
			return row.ID;
        }

        /// <summary>
        /// Fügt einen neuen datenlogger in die Datenbank ein.
        /// </summary>
        /// <param name="row">Ein neuen datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitDataLoggerInfoColums"/>.</param>
        /// <returns>Liefert den Wert des Primärschlüssel zurück.</returns>
        public ulong InsertDataLoggerInfo(DataRow row)
		{
			// Each column is unboxed as string, so a DBNull in any of them throws
			// InvalidCastException. The firmware version text is parsed with new Version(string),
			// which needs at least "major.minor" and throws on other text.
			return InsertDataLoggerInfo((string)row[ColumnName_DataLoggerInfo_SerialNumber], (string)row[ColumnName_DataLoggerInfo_Description], 
				(string)row[ColumnName_DataLoggerInfo_Company], 
				(string)row[ColumnName_DataLoggerInfo_Street],
				(string)row[ColumnName_DataLoggerInfo_ZipCode],
                (string)row[ColumnName_DataLoggerInfo_Location], (string)row[ColumnName_DataLoggerInfo_Phone], 
                (string)row[ColumnName_DataLoggerInfo_DeviceType], new Version((string)row[ColumnName_DataLoggerInfo_FirmwareVersion]));
		}

        /// <summary>
        /// Aktualisiert die Stammdaten eines Datenloggers.
        /// </summary>
        public bool UpdateDataLoggerInfo(ulong dataLoggerInfoID, string serialNumber, string description,
            string company, string street, string zipCode, string location, string phone, 
            string deviceTyp, Version firmwareVersion)
        {
            // A fresh row is built with the given ID and every field, so all columns are
            // overwritten, not only the changed ones. The result is whatever the table's Update
            // reports, which the DataRow overload documents as whether the key was found.
            IsOpenValidation();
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
            DataLoggerInfoRowValidation(row);
            bool ret = DataLoggerInfoTable.Update(row);
            return ret;
        }

        /// <summary>
        /// Aktualisiert die Stammdaten eines Datenloggers.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitDataLoggerInfoColums"/>.</param>
        /// <returns>Liefert true falls der Datensatz mit den entsprechenden Primärschlüssel gefunden wurde, ansonsten false.</returns>
        public bool UpdateDataLoggerInfo(System.Data.DataRow row)
        {
            // The ID must be boxed as ulong; the other columns follow the same rules as in
            // InsertDataLoggerInfo(DataRow), including the parse of the firmware version.
            return UpdateDataLoggerInfo((ulong)row[ColumnName_DataLoggerInfo_ID], (string)row[ColumnName_DataLoggerInfo_SerialNumber], (string)row[ColumnName_DataLoggerInfo_Description], 
				(string)row[ColumnName_DataLoggerInfo_Company], 
				(string)row[ColumnName_DataLoggerInfo_Street],
				(string)row[ColumnName_DataLoggerInfo_ZipCode],
                (string)row[ColumnName_DataLoggerInfo_Location],
                (string)row[ColumnName_DataLoggerInfo_Phone], 
                (string)row[ColumnName_DataLoggerInfo_DeviceType],
				new Version((string)row[ColumnName_DataLoggerInfo_FirmwareVersion]));
        }

        /// <summary>
        /// Entfernt ein datenlogger
        /// </summary>
        /// <param name="dataLoggerInfoID">Primärschlüssel des Datenloggers</param>
        public bool RemoveDataLoggerInfo(ulong dataLoggerInfoID)
        {
            // The logger's records are marked deleted page by page before the logger row itself is
            // removed.
            System.Collections.Generic.IList<IDataRow> list;
            RowPosition position = new RowPosition();
            const UInt32 LOAD_COUNT = 100;

            // The loop stops at the first page shorter than LOAD_COUNT: 250 records give pages of
            // 100, 100 and 50, while exactly 200 records need a third, empty page to end it. The
            // same RowPosition carries the read position from one page to the next.
            do
            {
                list = RecordTable.SelectRaw(dataLoggerInfoID, LOAD_COUNT, position);
                foreach (RecordRow row in list)
                {
                    row.Delete();
					RecordTable.Update(row);
                }
			}while(list.Count == LOAD_COUNT);

            // The result comes from removing the logger row alone; the record deletions above do
            // not affect it.
            return DataLoggerInfoTable.Remove(dataLoggerInfoID);
        }

        /// <summary>
        /// Liefert die Anzahl an unterschiedlichen Datenlogger zurück.
        /// </summary>
        public ulong GetDataLoggerInfoCount()
        {
            return DataLoggerInfoTable.SelectCount();
        }

        /// <summary>
        /// Füllt den angegebenen Datensatz mit den Daten der Datenlogger.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> und muss mit den Spaltennamen die Funktion <see cref="TELTAVIODataAdapter.InitDataLoggerInfoColums"/> initialisiert werden.</remarks>
        public void FillDataLoggerInfo(System.Data.DataTable dt)
        {
			// InitDataLoggerInfoColums first removes every row and column of dt, so whatever the
			// caller had in the table is lost. Trim('\0') strips NUL characters from both ends of
			// the stored strings before they go into columns that have a MaxLength.
			IsOpenValidation();
			InitDataLoggerInfoColums(dt);
			IList<DataLoggerInfoRow> list = DataLoggerInfoTable.Select();
			foreach(DataLoggerInfoRow row in list)
			{
				DataRow newRow = dt.NewRow();
				newRow[ColumnName_DataLoggerInfo_ID] = row.ID;
				newRow[ColumnName_DataLoggerInfo_SerialNumber] = row.SerialNumber.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_Description] = row.Description.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_Company] = row.Company.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_Street] = row.Street.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_ZipCode] = row.ZipCode.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_Location] = row.Location.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_Phone] = row.Phone.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_DeviceType] = row.DeviceTyp.Trim('\0');
				newRow[ColumnName_DataLoggerInfo_FirmwareVersion] = row.FirmwareVersion.ToString();
				dt.Rows.Add(newRow);
			}
        }

        /// <summary>
        /// Füllt den angegebenen Datensatz mit den Daten der Datenlogger.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> und muss mit den Spaltennamen die Funktion <see cref="TELTAVIODataAdapter.InitDataLoggerInfoColums"/> initialisiert werden.</remarks>
        public void FillDataLoggerInfo(System.Data.DataTable dt, DateTime dateFrom, DateTime dateTo)
        {
            // Same mapping as the overload without dates, but a logger is added only if
            // ExistsRecord finds at least one of its records in the range, which costs one record
            // query per logger.
            IsOpenValidation();
            InitDataLoggerInfoColums(dt);
            IList<DataLoggerInfoRow> list = DataLoggerInfoTable.Select();
            foreach (DataLoggerInfoRow row in list)
            {
                if (ExistsRecord(row.ID, dateFrom, dateTo))
                {
                    DataRow newRow = dt.NewRow();
                    newRow[ColumnName_DataLoggerInfo_ID] = row.ID;
                    newRow[ColumnName_DataLoggerInfo_SerialNumber] = row.SerialNumber.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_Description] = row.Description.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_Company] = row.Company.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_Street] = row.Street.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_ZipCode] = row.ZipCode.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_Location] = row.Location.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_Phone] = row.Phone.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_DeviceType] = row.DeviceTyp.Trim('\0');
                    newRow[ColumnName_DataLoggerInfo_FirmwareVersion] = row.FirmwareVersion.ToString();
                    dt.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Selektiert ein Datenloggerdatensatz.
        /// </summary>
        /// <param name="id">Primärschlüssel</param>
        /// <returns>Eine DataRow falls der ID gefunden wurde, sonst null.</returns>.
        public DataRow SelectOneDataLoggerInfo(UInt64 id)
        {
			// The row is built inside a temporary table so that it carries the column names and
			// types of InitDataLoggerInfoColums. The caller receives that row, which belongs to
			// the temporary table, not a row of any table of its own.
			DataRow dr = null;
			DataLoggerInfoRow row = DataLoggerInfoTable.SelectOne(id);
            using (DataTable dt = new DataTable())
            {
                InitDataLoggerInfoColums(dt);
                dr = dt.NewRow();
                dr[ColumnName_DataLoggerInfo_ID] = row.ID;
                dr[ColumnName_DataLoggerInfo_SerialNumber] = row.SerialNumber.Trim('\0');
                dr[ColumnName_DataLoggerInfo_Description] = row.Description.Trim('\0');
                dr[ColumnName_DataLoggerInfo_Company] = row.Company.Trim('\0');
                dr[ColumnName_DataLoggerInfo_Street] = row.Street.Trim('\0');
                dr[ColumnName_DataLoggerInfo_ZipCode] = row.ZipCode.Trim('\0');
                dr[ColumnName_DataLoggerInfo_Location] = row.Location.Trim('\0');
                dr[ColumnName_DataLoggerInfo_Phone] = row.Phone.Trim('\0');
                dr[ColumnName_DataLoggerInfo_DeviceType] = row.DeviceTyp.Trim('\0');
                dr[ColumnName_DataLoggerInfo_FirmwareVersion] = row.FirmwareVersion.ToString();
                dt.Rows.Add(dr);
            }
            return dr;
        }

        /// <summary>
        /// Liefert die Primärschlüssel der Datenlogger mit der angegebenen Seriennummer zurück.
        /// </summary>
        /// <param name="serialNumber">Seriennummer des Loggers.</param>
        public IList<ulong> GetDataLoggerID(string serialNumber)
        {
            // Returns every ID stored with that serial number, since several loggers may share
            // one; an empty list means none.
            return DataLoggerInfoTable.GetDataLoggerID(serialNumber);
        }

        /// <summary>
        /// Prüft die Informationen von der Messreihen ob die Daten von einem Datenlogger kommen weche in der Datenquelle abgespeichert wurden.
        /// </summary>
        /// <param name="serialNumber">Seriennummer des Loggers.</param>
        /// <param name="description">Beschreibung des Loggers.</param>
        /// <param name="company">Firma weche der Logger gehört.</param>
        /// <param name="street">Straße weche der Logger gehört.</param>
        /// <param name="zipCode">Postleitzahl weche der Logger gehört.</param>
        /// <param name="location">Ortschaft weche der Logger gehört.</param>
        /// <param name="phone">Kontaktinformation der Firma weche der Logger gehört</param>
        /// <param name="deviceTyp">Geräteart</param>
        /// <param name="firmwareVersion">FirmwareVersion</param>
        /// <returns>Die id falls der Datenlogger gefunden wurde, sonst null.</returns>
        public UInt64? GetDataLoggerID(string serialNumber, string description,
             string company, string street, string zipCode, string location, string phone,
                 string deviceTyp, Version firmwareVersion)
        {
            return DataLoggerInfoTable.GetDataLoggerID(serialNumber, description, company, street, zipCode, location, phone,
                deviceTyp, firmwareVersion);
        }

        /// <summary>
        /// Prüft ob ein Datenlogger anhand der Seriennummer und der Geräteart bereits vorhanden ist.
        /// </summary>
        /// <param name="serialNumber">Seriennummer des Loggers.</param>
        /// <param name="deviceTyp">Geräteart</param>
        /// <returns>Die id falls der Datenlogger gefunden wurde, sonst null.</returns>
        public UInt64? GetDataLoggerID(string serialNumber, string deviceTyp)
        {
            return DataLoggerInfoTable.GetDataLoggerID(serialNumber,deviceTyp);
        }

        /// <summary>
        /// Prüft ob ein Datenlogger anhand der Seriennummer und der Geräteart des angegebenen Datensatzes bereits vorhanden ist.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitDataLoggerInfoColums"/>.</param>
        /// <returns>Die id falls der Datenlogger gefunden wurde, sonst null.</returns>
        public UInt64? GetDataLoggerID(DataRow row)
        {
            // Only serial number and device type of the row are used for the match; the other
            // columns are ignored, so loggers differing only in, say, description count as the
            // same.
            return GetDataLoggerID((string)row[ColumnName_DataLoggerInfo_SerialNumber],
                (string)row[ColumnName_DataLoggerInfo_DeviceType]);
        }

        /// <summary>
        /// Ermittelt ob in der Datenquelle der Datenlogger anhand der Seriennummer und der Geräteart des angegebenen Datensatzes vorhanden ist.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitDataLoggerInfoColums"/>.</param>
        /// <returns>True falls vorhanden, sonst false.</returns>
        public bool ExistsDataLoggerInfo(DataRow row)
        {
            // True exactly when GetDataLoggerID(DataRow) finds an ID for the serial number and
            // device type.
            return GetDataLoggerID(row) != null;
        }
		#endregion
		
        #region Record
        /// <summary>
        /// Fügt in die Datenbank ein neues Record (Messreihendatensatz) ein.
        /// </summary>
        public ulong InsertRecord(UInt64 dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime,
			UInt32 interval, Byte measureInputs, float? totalFlow, NMEA.GPGGAData startPosition, NMEA.GPGGAData stopPosition)
		{
			// MeasureCount starts at 0; Insert and RestoreRecordMeasureCount set the real count
			// once measurements exist. The new ID goes into StoredRecordIDs so that later
			// measurement inserts for it skip the table lookup.
			IsOpenValidation();
            RecordRow row = new RecordRow();
			row.DataLoggerInfoID = dataLoggerInfoID;
			row.MesurementName = mesurementName;
			row.StartTime = startTime;
			row.StopTime = stopTime;
			row.Interval = interval;
			row.MeasureCount = 0;
			row.MesureInputs = measureInputs;
			row.TotalFlow = totalFlow;
            RecordRowValidation(row);
			// Insert returns the stored row, whose ID is the key assigned by the table; that ID
			// feeds the cache and the GPS row.
			row = RecordTable.Insert(row);
            StoredRecordIDs.Add(row.ID);
            // The GPS row goes straight to GPSTable, without the duplicate check of InsertGPSData,
            // which a record created a moment ago cannot need.
            GPSTable.Insert(row.ID, startPosition, stopPosition);
			return row.ID;
        }

        /// <summary>
        /// Fügt in die Datenbank ein neues Record (Messreihendatensatz) ein.
        /// </summary>
        public ulong InsertRecord(UInt64 dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime,
            UInt32 interval, Byte measureInputs, float? totalFlow)
        {
            // Same steps as the overload above but without a GPS row; Insert uses this one and
            // adds measurements afterwards.
            IsOpenValidation();
            RecordRow row = new RecordRow();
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
        

        /// <summary>
        /// Fügt in die Datenbank ein neues Record (Messreihendatensatz) ein.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitRecordColums"/>.</param>
        /// <returns>Liefert den Wert des Primärschlüssel zurück.</returns>
        public ulong InsertRecord(System.Data.DataRow row)
		{
			// TotalFlow is the one nullable column: DBNull becomes null. DataLoggerInfoID passes
			// through Convert.ToUInt64, so any numeric type works, while Interval and
			// MeasureInputs are unboxed and must be boxed exactly as UInt32 and Byte.
			float? totalFlow = null;
			if(!(row[ColumnName_Record_TotalFlow] is DBNull))
			{
				totalFlow = (float)row[ColumnName_Record_TotalFlow];
			}
			return InsertRecord(Convert.ToUInt64(row[ColumnName_Record_DataLoggerInfoID]), (string)row[ColumnName_Record_MesurementName], (DateTime)row[ColumnName_Record_StartTime],
				(DateTime)row[ColumnName_Record_StopTime], (UInt32)row[ColumnName_Record_Interval], (Byte)row[ColumnName_Record_MeasureInputs], totalFlow);
		}

        /// <summary>
        /// Liefert den Primärschlüssel des Messreihendatensatzes zurück, falls eine Messreihe mit den übergebenen Parameter gefunden wird, sonst null.
        /// </summary>
        public UInt64? GetRecordID(UInt64 dataLoggerInfoId, string measurementName, DateTime startTime, DateTime stopTime)
        {
            return RecordTable.GetRecordID(dataLoggerInfoId, measurementName, startTime, stopTime);
        }

        /// <summary>
        /// Prüft ob zu der übergebenen Werte eine Messreihe in der Datenbank vorhanden ist.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitRecordColums"/>.</param>
        public UInt64? GetRecordID(System.Data.DataRow row, DateTime dateFrom, DateTime dateTo)
        {
            return GetRecordID(Convert.ToUInt64(row[ColumnName_Record_DataLoggerInfoID]), (string)row[ColumnName_Record_MesurementName], (DateTime)row[ColumnName_Record_StartTime],
				(DateTime)row[ColumnName_Record_StopTime]);
        }

        /// <summary>
        /// Liefert die Anzahl der Messreihen des angegebenen Datenloggers im angegebenen Zeitbereich zurück.
        /// </summary>
        /// <param name="dataLoggerInfoID">Primärschlüssel des Datenloggers</param>
        /// <param name="dateFrom">Zeitbereichsangabe</param>
        /// <param name="dateTo">Zeitbereichsangabe</param>
        public UInt64 GetRecordCount(UInt64 dataLoggerInfoID, DateTime dateFrom, DateTime dateTo)
        {
            // The count comes from loading the full list of matching records, so its cost grows
            // with their number; ExistsRecord is the cheaper test when only presence matters.
            return (UInt64)RecordTable.Select(dataLoggerInfoID, dateFrom, dateTo).Count;
        }

        /// <summary>
        /// Liefert den angegebenen Messreihendatensatz.
        /// </summary>
        /// <param name="id">Primärschlüssel des Messreihendatensatzes</param>
        /// <returns>Eine Datarow falls der Datensatz gefunden wurde, sonst null.</returns>
        public DataRow SelectOneRecord(UInt64 id)
        {
            // Returns null when the record table has no row with this ID, before any DataTable is
            // built.
            DataRow row = null;
            RecordRow record;

            record = RecordTable.SelectOneRecord(id);
            if (record == null)
            {
                return null;
            }
            using (DataTable dt = new DataTable())
            {
                InitRecordColums(dt);
                DataRow dataLogger = SelectOneDataLoggerInfo(record.DataLoggerInfoID);
                row = dt.NewRow();
                row[ColumnName_Record_ID] = record.ID;
                row[ColumnName_Record_DataLoggerInfoID] = record.DataLoggerInfoID;
                row[ColumnName_Record_MesurementName] = record.MesurementName.Trim('\0');
                row[ColumnName_Record_StartTime] = record.StartTime;
                row[ColumnName_Record_StopTime] = record.StopTime;
                row[ColumnName_Record_Interval] = record.Interval;
                row[ColumnName_Record_MeasureCount] = record.MeasureCount;
                row[ColumnName_Record_MeasureInputs] = record.MesureInputs;
                // A null TotalFlow becomes DBNull, the only column of the record schema that
                // allows it.
                if (record.TotalFlow != null)
                {
                    row[ColumnName_Record_TotalFlow] = record.TotalFlow.Value;
                }
                else
                {
                    row[ColumnName_Record_TotalFlow] = DBNull.Value;
                }
                // The row is added to the temporary table so its values are stored and readable
                // through the column names; the caller gets that row, as in
                // SelectOneDataLoggerInfo.
                dt.Rows.Add(row);

                return row;
            }
        }

        /// <summary>
        /// Prüft ob der Logger eine Messreihe im angegebenen Zeitbereich vorhanden ist.
        /// </summary>
        /// <param name="dataLoggerInfoID">Primärschlüssel des Datenloggers</param>
        /// <param name="dateFrom">Zeitbereichsangabe</param>
        /// <param name="dateTo">Zeitbereichsangabe</param>
        public bool ExistsRecord(UInt64 dataLoggerInfoID, DateTime dateFrom, DateTime dateTo)
        {
            // Only the first match is fetched, so the test stops early instead of loading every
            // record in the range.
            return RecordTable.SelectFirst(dataLoggerInfoID, dateFrom, dateTo) != null;
        }

        /// <summary>
        /// Füllt den angegebenn Datensatz mit den Messreihedaten des angegebenen Datenloggers.
        /// </summary>
        /// <param name="dt">ByRef zurückgegebener Datensatz.</param>
        /// <param name="dataLoggerInfoID">Primärschlüssel des Datenloggers</param>
        /// <param name="dateFrom">Zeitbereichsangabe</param>
        /// <param name="dateTo">Zeitbereichsangabe</param>
        public void FillRecords(System.Data.DataTable dt, UInt64 dataLoggerInfoID, DateTime dateFrom, DateTime dateTo)
        {
            // This overload always reinitializes the columns, so any earlier content of dt is
            // removed.
            FillRecords(dt, dataLoggerInfoID, true, dateFrom, dateTo);
        }

        /// <summary>
        /// Füllt den angegebenn Datensatz mit den Messreihedaten des angegebenen Datenloggers.
        /// </summary>
        /// <param name="dt">ByRef zurückgegebener Datensatz.</param>
        /// <param name="dataLoggerInfoID">Primärschlüssel des Datenloggers</param>
        /// <param name="initTable">Falls true wird der angegebene Datensatz mit den Messreihenspalten initialisiert.</param>
        /// <param name="dateFrom">Zeitbereichsangabe</param>
        /// <param name="dateTo">Zeitbereichsangabe</param>
        public void FillRecords(System.Data.DataTable dt, UInt64 dataLoggerInfoID, bool initTable, DateTime dateFrom, DateTime dateTo)
        {
            // With initTable false the rows are appended to dt as it is, so a caller can gather
            // records of several loggers into one table: first call with true, later calls with
            // false. dt must already have the record columns then, or setting them throws.
            IsOpenValidation();
            if (initTable)
            {
                InitRecordColums(dt);
            }
            IList<RecordRow> list = RecordTable.Select(dataLoggerInfoID, dateFrom, dateTo);
            foreach (RecordRow record in list)
            {
                DataRow dataLogger = SelectOneDataLoggerInfo(record.DataLoggerInfoID);
                DataRow row = dt.NewRow();
                row[ColumnName_Record_ID] = record.ID;
                row[ColumnName_Record_DataLoggerInfoID] = record.DataLoggerInfoID;
                row[ColumnName_Record_MesurementName] = record.MesurementName.Trim('\0');
                row[ColumnName_Record_StartTime] = record.StartTime;
                row[ColumnName_Record_StopTime] = record.StopTime;
                row[ColumnName_Record_Interval] = record.Interval;
                row[ColumnName_Record_MeasureInputs] = record.MesureInputs;
                row[ColumnName_Record_MeasureCount] = record.MeasureCount;

                if (record.TotalFlow != null)
                {
                    row[ColumnName_Record_TotalFlow] = record.TotalFlow.Value;
                }
                else
                {
                    row[ColumnName_Record_TotalFlow] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Füllt den angegebenn Datensatz mit den Messreihedaten des angegebenen Datenloggers.
        /// </summary>
        /// <param name="dt">ByRef zurückgegebener Datensatz.</param>
        /// <param name="dataLoggerInfoID">Primärschlüssel des Datenloggers</param>
        /// <param name="offset">Einstiegspunkt in der Liste.</param>
        /// <param name="maxCount">Maximale Anzahl von Datensätzen.</param>
        /// <param name="dateFrom">Zeitbereichsangabe</param>
        /// <param name="dateTo">Zeitbereichsangabe</param>
        public void FillRecords(System.Data.DataTable dt, UInt64 dataLoggerInfoID, UInt64 offset, UInt64 maxCount, DateTime dateFrom, DateTime dateTo)
        {
            // The table is always reset first. offset and maxCount are narrowed to uint, and
            // p_FillRecords, kept by the adapter, is passed as the read position of this paged
            // select.
            IsOpenValidation();
            InitRecordColums(dt);
            IList<RecordRow> list = RecordTable.Select(dataLoggerInfoID, (uint)offset, (uint)maxCount, p_FillRecords, dateFrom, dateTo);
            foreach (RecordRow record in list)
            {
                DataRow dataLogger = SelectOneDataLoggerInfo(record.DataLoggerInfoID);
                DataRow row = dt.NewRow();
                row[ColumnName_Record_ID] = record.ID;
                row[ColumnName_Record_DataLoggerInfoID] = record.DataLoggerInfoID;
                row[ColumnName_Record_MesurementName] = record.MesurementName.Trim('\0');
                row[ColumnName_Record_StartTime] = record.StartTime;
                row[ColumnName_Record_StopTime] = record.StopTime;
                row[ColumnName_Record_Interval] = record.Interval;
                row[ColumnName_Record_MeasureCount] = record.MeasureCount;
                row[ColumnName_Record_MeasureInputs] = record.MesureInputs;
                if (record.TotalFlow != null)
                {
                    row[ColumnName_Record_TotalFlow] = record.TotalFlow.Value;
                }
                else
                {
                    row[ColumnName_Record_TotalFlow] = DBNull.Value;
                }
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Aktualisiert den angegebenen Datensatz.
        /// </summary>
        public bool UpdateRecord(ulong recordID, ulong dataLoggerInfoID, string mesurementName, 
            DateTime startTime, DateTime stopTime, UInt32 interval, byte measureInputs, float? totalFlow, ulong measureCount)
        {
            // Every field is taken from the arguments, MeasureCount included, so passing an old
            // count overwrites the stored one. RestoreRecordMeasureCount is the method that
            // recounts from the measurement table.
            RecordRow row = new RecordRow();
			IsOpenValidation();
            row.ID = recordID;
			row.DataLoggerInfoID = dataLoggerInfoID;
			row.MesurementName = mesurementName;
			row.StartTime = startTime;
			row.StopTime = stopTime;
			row.Interval = interval;
			row.MesureInputs = measureInputs;
			row.TotalFlow = totalFlow;
			row.MeasureCount = measureCount;
            RecordRowValidation(row);
            bool ret = RecordTable.Update(row);
			// Only a record the table found and updated enters StoredRecordIDs.
			if(ret)
			{
				StoredRecordIDs.Add(row.ID);
			}
            return ret;
        }

        /// <summary>
        /// Aktualisiert den angegebenen Datensatz.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitRecordColums"/>.</param>
        /// <returns>Liefert true falls der Datensatz mit den entsprechenden Primärschlüssel gefunden wurde, ansonsten false.</returns>
        public bool UpdateRecord(System.Data.DataRow row)
        {
			// DBNull in TotalFlow becomes null. The other values are unboxed as the exact types
			// InitRecordColums gives them (ulong, string, DateTime, UInt32, Byte), so a row whose
			// columns carry other types throws InvalidCastException.
			float? totalFlow;
			if(row[ColumnName_Record_TotalFlow] is DBNull)
			{
				totalFlow = null;
			}
			else
			{
				totalFlow = (float)row[ColumnName_Record_TotalFlow];
			}
            return UpdateRecord((ulong)row[ColumnName_Record_ID], 
                (ulong)row[ColumnName_Record_DataLoggerInfoID], (string)row[ColumnName_Record_MesurementName],
                (DateTime)row[ColumnName_Record_StartTime], (DateTime)row[ColumnName_Record_StopTime],
                (UInt32)row[ColumnName_Record_Interval], (Byte)row[ColumnName_Record_MeasureInputs],
                totalFlow, (ulong)row[ColumnName_Record_MeasureCount]);
        }

        /// <summary>
        /// Entfernt die angegebene Messreihe
        /// </summary>
        /// <param name="recordID">Primärschlüssel der Messreihe</param>
        public bool RemoveRecord(UInt64 recordID)
        {
            // Any exception while removing the record info is swallowed, so a missing info row
            // never blocks removal of the record, and the result reports only the record table.
            try
            {
                RecordInfoTable.Remove(recordID);
            }
            catch (Exception) { }
            return RecordTable.Remove(recordID);
        }

        /// <summary>
        /// Entfernt die angegebene Messraihen.
        /// </summary>
        /// <param name="recordIDs">Eine Liste von Primärschlüsseln der Messreihe</param>
        public void RemoveRecords(UInt64[] recordIDs)
        {
            // The batch form follows the same rule: info failures are ignored and the record rows
            // are removed anyway.
            try
            {
                RecordInfoTable.Remove(recordIDs);
            }
            catch (Exception) { }
            RecordTable.Remove(recordIDs);
        }

        /// <summary>
        /// Ermittelt die Anzahl der Messwerte der Messreihe und aktualisiert anschließend den Datensatz der übergebenen Messreihe.
        /// </summary>
        public void RestoreRecordMeasureCount(UInt64 recordID)
        {
            // A device type of "PDL" in any case is counted in the PDL table; every other type,
            // unknown ones included, is counted in the V2 HyDatLog table. The record object read
            // here is updated in place and written back.
            RecordRow record;
            DataRow info;

            record = RecordTable.SelectOneRecord(recordID);
            info = SelectOneDataLoggerInfo(record.DataLoggerInfoID);

            if (string.Compare((string)info[ColumnName_DataLoggerInfo_DeviceType], "PDL", true) == 0)
            {
                record.MeasureCount = GetPreMeasureCount(recordID);
            }
            else
            {
                record.MeasureCount = GetHyMeasureCount(recordID);
            }
            RecordTable.Update(record);
        }

        /// <summary>
        /// Löscht alle Messwerte außerhalb des angegebenen Zeitbereichs und passt
        /// die Anzahl der gespeicherten Messwerte an.
        /// Beispielcode: <br/><code>DeleteUnselectMeasures(recordID, new DateTime(1753,1,1,0,0,0), begin); <br/>DeleteUnselectMeasures(recordID, end, new DateTime(9999,12,31,12,59,59));</code>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        /// <param name="begin">Messzeit ab dem Messwerte angenommen werden.</param>
        /// <param name="end">Messzeit bis zu den Messwerte angenommen werden.</param>
        /// </summary>
        public void DeleteUnselectMeasures(ulong recordID, DateTime begin, DateTime end)
        {
            // The raw logger row is read here rather than the DataRow form, so its device type is
            // trimmed of NUL characters before the comparison.
            RecordRow record;
            DataLoggerInfoRow info;
            string deviceTyp;
            UInt64 realCount = 0;

            IsOpenValidation();
            record = RecordTable.SelectOneRecord(recordID);
            info = DataLoggerInfoTable.SelectOne(record.DataLoggerInfoID);
            deviceTyp = info.DeviceTyp.Trim('\0');

            // realCount stays 0 for a device type that is neither PDL nor HyDatLog, and the record
            // below is still updated with that 0.
            if (string.Compare(deviceTyp, "PDL", true) == 0)
            {
                realCount = PreDatLogMesurementTable.DeleteUnselect(recordID, begin, end);
            }
            else if (string.Compare(deviceTyp, "HyDatLog", true) == 0)
            {
                realCount = HyDatLogV2MesurementTable.DeleteUnselect(recordID, begin, end);
            }

            // After the delete the record spans exactly begin to end, and MeasureCount is the
            // number DeleteUnselect reports rather than a fresh count.
            record.StartTime = begin;
            record.StopTime = end;
            record.MeasureCount = realCount;
            RecordTable.Update(record);
        }
        #endregion

        #region OnlineRecord
        /// <summary>
        /// Erstellt einen neuen Datensatz für einen Onlinerecord.
        /// </summary>
        public UInt64 InsertRunningOnlineRecord(UInt64 recordID)
        {
            // A new online record starts with Status 1 and no downloaded measurements;
            // UpdateOnlineRecordStatusToComplete later changes Status to 2.
            IsOpenValidation();
            OnlineRecordRow row = new OnlineRecordRow();
            row.RecordID = recordID;
            row.Status = 1;
            row.DownloadedMeasureCount = 0;

            row = OnlineRecordTable.Insert(row);
            return row.ID;
        }

        /// <summary>
        /// Aktulisiert den angegebenen Datensatz mit der angegebenen Anzahl an neuen Messwerten.
        /// </summary>
        /// <param name="onlineRecordID">Primärschlüssel des Onlinemessungdatensatzes.</param>
        /// <param name="addedMeasures">Anzahl an neue Messwerte.</param>
        public bool UpdateOnlineRecord(UInt64 onlineRecordID, UInt64 addedMeasures)
        {
            IsOpenValidation();

            // The stored count grows by addedMeasures in a read-modify-write step, e.g. 120 stored
            // plus 30 new gives 150.
            OnlineRecordRow row = OnlineRecordTable.SelectFromID(onlineRecordID);
            row.DownloadedMeasureCount = row.DownloadedMeasureCount + addedMeasures;
            bool ret = OnlineRecordTable.Update(row);

            return ret;
        }

        /// <summary>
        /// Setzt den Status des Datensatzes auf dem Wert Complete.
        /// </summary>
        /// <param name="onlineRecordID">Primärschlüssel des Onlinemessungdatensatzes.</param>
        public bool UpdateOnlineRecordStatusToComplete(UInt64 onlineRecordID)
        {
            IsOpenValidation();
            OnlineRecordRow row = OnlineRecordTable.SelectFromID(onlineRecordID);
            // Status 2 marks the online record as complete; the downloaded count and record ID are
            // written back unchanged.
            row.Status = 2;
            bool ret = OnlineRecordTable.Update(row);

            return ret;
        }
        #endregion

        #region PreDatLogMesurement
        /// <summary>
        /// Speichert einen Messwert des PreDatLog - Loggers ab.
        /// </summary>
        public UInt64 InsertPreDatLogMeasurement(UInt64 recordID, UInt64 number, DateTime stamp, float? preasure, float? temperature, UInt32? pulse)
        {
            // The record must exist: RecordExisValidation throws InvalidOperationException
            // otherwise, and it uses StoredRecordIDs, so repeated inserts into one record need
            // only one table lookup.
            IsOpenValidation();
            RecordExisValidation(recordID);
            PreDatLogMesurementRow row = new PreDatLogMesurementRow();
			row.RecordID = recordID;
			row.Number = number;
			row.Stamp = stamp;
			row.Preasure = preasure;
			row.Temperature = temperature;
			row.Pulse = pulse;

			row = PreDatLogMesurementTable.Insert(row);

            return row.ID;
        }

        /// <summary>
        /// Speichert einen Messwert des PreDatLog - Loggers ab.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitPreDatLogMeasurementsColums"/>.</param>
        /// <returns>Liefert den Wert des Primärschlüssel zurück.</returns>
        public UInt64 InsertPreDatLogMeasurement(System.Data.DataRow row)
        {
			// Each of the three channels becomes null on DBNull. Pressure and Temperature must be
			// boxed as float and Pulse as UInt32, while RecordID and Number pass through
			// Convert.ToUInt64 and accept any numeric type.
			float? preasure = null;
			float? temperature = null;
            UInt32? pulse = null;
			if(!(row[ColumnName_Measure_Preasure] is DBNull))
			{
				preasure = (float)row[ColumnName_Measure_Preasure];
			}
			if(!(row[ColumnName_Measure_Temperature] is DBNull))
			{
				temperature = (float)row[ColumnName_Measure_Temperature];
			}
            if (!(row[ColumnName_Measure_Pulse] is DBNull))
            {
                pulse = (UInt32)row[ColumnName_Measure_Pulse];
            }
            return InsertPreDatLogMeasurement(Convert.ToUInt64(row[ColumnName_Measure_RecordID]), Convert.ToUInt64(row[ColumnName_Measure_Number]), (DateTime)row[ColumnName_Measure_Stamp],
				preasure, temperature, pulse);
        }

        /// <summary>
        /// Ermittelt wie viele einzelne Messwerte in der Datenbank eines PreDatLog-Logger abgelegt sind.
        /// </summary>
        public UInt64 GetPreMeasureCount(UInt64 recordID)
        {
			return PreDatLogMesurementTable.SelectCount(recordID);
        }

        /// <summary>
        /// Füllt den angegebenen Datensatz mit den PreDatLog Messwerten.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">Die ID des Messportokolldatensatzes</param>
        /// <param name="offset">Einstiegspunkt in der Liste.</param>
        /// <param name="maxCount">Maximale Anzahl von Datensätzen.</param>
        public void FillPreDatLogMeasurements(System.Data.DataTable dt, UInt64 recordID, UInt64 offset, Int32 maxCount)
        {
            // This overload always initializes the columns before filling.
            FillPreDatLogMeasurements(dt, recordID, offset, maxCount, true);
        }

        /// <summary>
        /// Füllt den angegebenen Datensatz mit den PreDatLog Messwerten.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">Die ID des Messportokolldatensatzes</param>
        /// <param name="offset">Einstiegspunkt in der Liste.</param>
        /// <param name="maxCount">Maximale Anzahl von Datensätzen.</param>
        /// <param name="initTable">Falls true wird der angegebene Datensatz mit den PreDatLog Messwertespalten initialisiert.</param>
        public void FillPreDatLogMeasurements(System.Data.DataTable dt, UInt64 recordID, UInt64 offset, Int32 maxCount, bool initTable)
        {
            IsOpenValidation();
            // With initTable false the rows are appended, so successive pages can be gathered into
            // one DataTable; offset and maxCount are passed to the table unchanged.
            if (initTable)
            {
                InitPreDatLogMeasurementsColums(dt);
            }
            IList<PreDatLogMesurementRow> list = PreDatLogMesurementTable.Select(recordID, offset, maxCount);

			foreach(PreDatLogMesurementRow row in list)
			{
				DataRow item = dt.NewRow();
				item[ColumnName_Measure_ID] = row.ID;
				item[ColumnName_Measure_RecordID] = row.RecordID;
				item[ColumnName_Measure_Number] = row.Number;
				item[ColumnName_Measure_Stamp] = row.Stamp;
				// Null channels become DBNull, which the nullable columns of
				// InitPreDatLogMeasurementsColums accept.
				if(row.Preasure != null)
				{
					item[ColumnName_Measure_Preasure] = row.Preasure;
				}
				else
				{
					item[ColumnName_Measure_Preasure] = DBNull.Value;
				}
				if(row.Temperature != null)
				{
					item[ColumnName_Measure_Temperature] = row.Temperature;
				}
				else
				{
					item[ColumnName_Measure_Temperature] = DBNull.Value;
				}
                if (row.Pulse != null)
                {
                    item[ColumnName_Measure_Pulse] = row.Pulse;
                }
                else
                {
                    item[ColumnName_Measure_Pulse] = DBNull.Value;
                }
                dt.Rows.Add(item);
			}
        }

        /// <summary>
        /// Liefert alle PreDatLog Messwerten die in dem angegebenen Zeitraster liegen, zurück.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        /// <param name="startTime">Gibt den Anfang des Zeitbereiches der Messwerte.</param>
        /// <param name="stopTime">Gibt das Ende des Zeitbereiches der Messwerte.</param>
        /// <param name="interval">Gibt den Zeitraster.</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> und muss mit den Spaltennamen die Funktion <see cref="TELTAVIODataAdapter.InitPreDatLogMeasurementsColums"/> initialisiert werden.</remarks>
        public void FillPreDatLogMeasurements(System.Data.DataTable dt, UInt64 recordID, DateTime startTime, DateTime stopTime, UInt32 interval)
        {
            IsOpenValidation();
            InitPreDatLogMeasurementsColums(dt);

            IList<PreDatLogMesurementRow> list;
            DataRow record = SelectOneRecord(recordID);
            // The record's own stored Interval is passed along with the requested raster, so
            // recordID must name an existing record: a null from SelectOneRecord would make the
            // indexer throw before any row is read.
            list = PreDatLogMesurementTable.Select(recordID, startTime, stopTime, (UInt32)record[ColumnName_Record_Interval], interval);

            foreach (PreDatLogMesurementRow row in list)
            {
                DataRow item = dt.NewRow();
                item[ColumnName_Measure_ID] = row.ID;
                item[ColumnName_Measure_RecordID] = row.RecordID;
                item[ColumnName_Measure_Number] = row.Number;
                item[ColumnName_Measure_Stamp] = row.Stamp;
                if (row.Preasure != null)
                {
                    item[ColumnName_Measure_Preasure] = row.Preasure;
                }
                else
                {
                    item[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (row.Temperature != null)
                {
                    item[ColumnName_Measure_Temperature] = row.Temperature;
                }
                else
                {
                    item[ColumnName_Measure_Temperature] = DBNull.Value;
                }
                if (row.Pulse != null)
                {
                    item[ColumnName_Measure_Pulse] = row.Pulse;
                }
                else
                {
                    item[ColumnName_Measure_Pulse] = DBNull.Value;
                }
                dt.Rows.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds an index file as runs: each index row holds a RecordID, the address of a first
        /// measurement and how many measurements follow it back to back. The index is emptied
        /// first, every raw measurement row is scanned in pages of 10000, and runs are written out
        /// as the pending list fills and at the end.
        /// </summary>
        private void CreateNewMeasurementIndex(MeasurementIndex indexTable, IProgressState progressState)
        {
            IList<IDataRow> list;
            RowPosition position;
            List<MeasurementIndexRow> rows = new List<MeasurementIndexRow>(1000);
            Debug.WriteLine(string.Format("[TELTAVIODataAdapter.CreateNewPreDatLogIndex] {0}", DateTime.Now));

            // A single row in the old index shows it has content, so the file is deleted and
            // Initialize creates it empty; an index that is already empty is kept.
            list = indexTable.SelectRaw(1, null);
            if (list.Count > 0)
            {
                Debug.WriteLine(string.Format("[TELTAVIODataAdapter.CreateNewPreDatLogIndex] TotalIndex Datei wird gelöscht:\r\n{0}", indexTable.Source));
                File.Delete(indexTable.Source);
                indexTable.Initialize();
            }

            // The progress maximum is the raw row count of the measurement table, deleted rows
            // included, which matches the per-page AddStep below.
            UInt64 count = indexTable.MasurementTable.SelectRawDataRowCount();
            progressState.SetMaximumStep(progressState.ActualProgressStep.Name, Convert.ToDouble(count));

            position = new RowPosition();
            do
            {
                // position carries on from page to page; the cast reaches the untyped raw select
                // of the measurement table behind the index.
                list = ((IDataTable)indexTable.MasurementTable).SelectRaw(10000, position);
                if (list != null && list.Count > 0)
                {
                    foreach (IDataRow data in list)
                    {
                        IMeasurementDataRow row = (IMeasurementDataRow)data;
                        // FindRecord gives the newest pending run of the record, or null when none
                        // is pending, which also happens once all earlier runs of that record have
                        // been written out.
                        MeasurementIndexRow newRow = FindRecord(rows, row.RecordID);
                        if (newRow == null)
                        { // Neu
                            // A record without a pending run starts one at this row's address with
                            // a count of 1.
                            newRow = new MeasurementIndexRow();
                            newRow.RecordID = row.RecordID;
                            newRow.StartAddress = row.Address.Value;
                            newRow.MeasureCount = 1;
                            rows.Add(newRow);
                        }
                        else
                        {
                            // A row extends the run only if it sits directly after the run's last
                            // row, at start plus count times row length. With RowLength 20, a run
                            // at 1000 holding 3 rows expects 1060: a row at 1060 raises the count
                            // to 4, a row at 2000 starts a new run for the same record.
                            Int64 offset = newRow.StartAddress + (newRow.MeasureCount * row.RowLength);
                            // Deleted rows of a record that already has a run neither extend it
                            // nor start a new one, so the next live row after a gap no longer
                            // matches the expected address and begins a fresh run.
                            if (!row.IsDeleted)
                            {
                                if (offset == row.Address.Value)
                                {
                                    newRow.MeasureCount = newRow.MeasureCount + 1;
                                }
                                else
                                {
                                    newRow = new MeasurementIndexRow();
                                    newRow.RecordID = row.RecordID;
                                    newRow.StartAddress = row.Address.Value;
                                    newRow.MeasureCount = 1;
                                    rows.Add(newRow);
                                }
                            }
                            // At 1000 pending runs the oldest are written out until 10 remain,
                            // i.e. 990 inserts at once. The 10 newest stay so that records still
                            // being scanned can extend them. The check sits only in the branch for
                            // records that already had a pending run.
                            if (rows.Count == 1000)
                            {
                                while (rows.Count > 10)
                                {
                                    Debug.WriteLine(string.Format("Index: RecordID={0} Time={1} MeasureCount={2} Addr={3}", rows[0].RecordID, rows[0].RecordStartTime, rows[0].MeasureCount, rows[0].StartAddress));
                                    indexTable.Insert(rows[0]);
                                    rows.RemoveAt(0);
                                }
                            }
                        }
                    }
                    // Progress advances by the page size, deleted rows included.
                    progressState.ActualProgressStep.AddStep(Convert.ToDouble(list.Count));
                }
            } while (list.Count == 10000);

            // The runs still pending are written in the order they were created, and the list is
            // cleared.
            if (rows.Count > 0)
            {
                foreach (MeasurementIndexRow row in rows)
                {
                    Debug.WriteLine(string.Format("Index: RecordID={0} Time={1} MeasureCount={2} Addr={3}", row.RecordID, row.RecordStartTime, row.MeasureCount, row.StartAddress));
                    indexTable.Insert(row);
                }
                rows.Clear();
            }
        }

        /// <summary>
        /// Searches from the end so the most recent run of a record is found first; older runs of
        /// the same record are never extended.
        /// </summary>
        private static MeasurementIndexRow FindRecord(IList<MeasurementIndexRow> items, UInt64 recordID)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].RecordID == recordID)
                {
                    return items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Löscht den Index der Datensätze des Drucklogger und erstellt einen Neuen.
        /// </summary>
        public void CreateNewPreDatLogIndex()
        {
            // The flag is read by the worker thread. StartCreateIndex throws
            // InvalidOperationException while any background job runs; the flag then stays set
            // until that job's finally block clears it.
            pDoCreatePreDatlogIndex = true;
            StartCreateIndex();
        }

        /// <summary>
        /// Löscht den Index der Datensätze des HyDatLog-Logger und erstellt einen Neuen.
        /// </summary>
        public void CreateNewHyDatLogIndex()
        {
            // Sets the HyDatLog flag, which makes the worker rebuild the index of the V2 table.
            pDoCreateHyDatlogIndex = true;
            StartCreateIndex();
        }

        /// <summary>
        /// Löscht den Index der Datensätze des V2 HyDatLog - Logger und erstellt einen Neuen.
        /// </summary>
        public void CreateNewHyDatLogV2Index()
        {
            // The V2 index shares the HyDatLog flag, so this does the same as
            // CreateNewHyDatLogIndex.
            pDoCreateHyDatlogIndex = true;
            StartCreateIndex();
        }


        /// <summary>
        /// Startet eine Thread zur Generierung der Indexe.
        /// </summary>
        private void StartCreateIndex()
        {
            // One background job at a time: a set thread_CreateIndex means a job is running. The
            // thread body is static, so the adapter is passed as the thread argument.
            if (thread_CreateIndex != null)
            {
                throw new InvalidOperationException("Der Prozess zur Generierung der Index Datei, wird bereits ausgeführt.");
            }
            thread_CreateIndex = new Thread(CreateIndex_Run);
            thread_CreateIndex.Start(this);
        }
        /// <summary>
        /// Worker body for StartCreateIndex. It copies the flags, raises BeginDatabaseReorganize
        /// with a new progress state, rebuilds the flagged indexes, and in finally clears the flags
        /// and raises EndDatabaseReorganize, even after an exception, which only goes to Debug
        /// output.
        /// </summary>
        private static void CreateIndex_Run(object args)
        {
            TELTAVIODataAdapter tthis = null;
            try
            {
                bool doCreatePreDatlogIndex;
                bool doCreateHyDatlogIndex;
                DBReorganizeProgrssState process;

                Debug.WriteLine("Generiere Index für die Datenbank...");
                tthis = (TELTAVIODataAdapter)args;
                // The flags are read once here, so a change made while the job runs does not alter
                // what this run builds.
                doCreatePreDatlogIndex = tthis.pDoCreatePreDatlogIndex;
                doCreateHyDatlogIndex = tthis.pDoCreateHyDatlogIndex;

                process = new DBReorganizeProgrssState();
                tthis.OnBeginDatabaseReorganize(new ProcessStateEventArgs(process));

                if (doCreatePreDatlogIndex)
                {
                    process.SetProgressStep("CreatePreDatLogIndex");
                    tthis.CreateNewMeasurementIndex(tthis.PreDatLogMesurementTable.IndexTable, process);
                }

                if (doCreateHyDatlogIndex)
                {
                    process.SetProgressStep("CreateHyDatLogIndex");
                    tthis.CreateNewMeasurementIndex(tthis.HyDatLogV2MesurementTable.IndexTable, process);
                }

                // The "Finish" step is entered and advanced once so the progress listener sees
                // completion before the End event.
                process.SetProgressStep("Finish");
                process.ActualProgressStep.NextStep();
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // tthis is null only if the cast of args failed; then there is no adapter to clear
                // flags on or raise the End event from.
                if (tthis != null)
                {
                    tthis.pDoCreatePreDatlogIndex = false;
                    tthis.pDoCreateHyDatlogIndex = false;
                    tthis.OnEndDatabaseReorganize(EventArgs.Empty);
                }
                Debug.WriteLine("Generierung von Index-Tabellen für die Datenbank abgeschlossen.");
            }
        }


        /// <summary>
        /// Public entry for the full reorganization. It uses the same thread field and busy check
        /// as StartCreateIndex, so a reorganization and an index build never run at the same time.
        /// </summary>
        public void StartDataReorganization()
        {
            if (thread_CreateIndex != null)
            {
                throw new InvalidOperationException("Der Prozess zur Neu Organisierung der Datenbank wird bereits ausgeführt.");
            }
            thread_CreateIndex = new Thread(DataReorganization_Run);
            thread_CreateIndex.Start(this);
        }
        /// <summary>
        /// Worker body: reorganizes each table under named progress steps, imports V1 HDL data when
        /// flagged, and then rebuilds both indexes whatever the flags say. Errors only go to Debug
        /// output; the finally block still clears the index flags and raises EndDatabaseReorganize.
        /// </summary>
        private static void DataReorganization_Run(object args)
        {
            TELTAVIODataAdapter tthis = null;
            try
            {
                bool doCreatePreDatlogIndex;
                bool doCreateHyDatlogIndex;
                bool doImportHyDatLogV1Data;
                DBReorganizeProgrssState process;
                
                Debug.WriteLine("Neu Organisierung der Datenbank...");
                tthis = (TELTAVIODataAdapter)args;
                doCreatePreDatlogIndex = tthis.pDoCreatePreDatlogIndex;
                doCreateHyDatlogIndex = tthis.pDoCreateHyDatlogIndex;
                doImportHyDatLogV1Data = tthis.pDoImportHyDatLogV1Data;


                process = new DBReorganizeProgrssState();
                // InitDataReorganization prepares the progress state for this job before listeners
                // receive it through BeginDatabaseReorganize.
                process.InitDataReorganization();
                tthis.OnBeginDatabaseReorganize(new ProcessStateEventArgs(process));


                process.SetProgressStep("ReorganizationDataLoggerInfo");
                tthis.DataLoggerInfoTable.DataReorganization(process);

                process.SetProgressStep("ReorganizationRecords");
                // Record info is reorganized under the same "ReorganizationRecords" step as the
                // records.
                tthis.RecordTable.DataReorganization(process);
                tthis.RecordInfoTable.DataReorganization(process);

                process.SetProgressStep("ReorganizationPreDatLog");
                tthis.PreDatLogMesurementTable.DataReorganization(process);

                process.SetProgressStep("ReorganizationHyDatLog");
                tthis.HyDatLogV2MesurementTable.DataReorganization(process);

                // The import runs only when Open both opened the V1 table and flagged the import.
                if (tthis.HyDatLogMesurementTable != null && doImportHyDatLogV1Data)
                {
                    process.SetProgressStep("ImportHyDatLogV1Data");
                    tthis.HyDatLogV2MesurementTable.ImportFrom(process, tthis.HyDatLogMesurementTable);
                    // After the import the V1 file is renamed with a .bak extension,
                    // HDLMeasurements.db becoming HDLMeasurements.bak, so the next Open no longer
                    // finds it and does not repeat the import; the reference is then dropped.
                    File.Move(tthis.HyDatLogMesurementTable.Source, Path.ChangeExtension(tthis.HyDatLogMesurementTable.Source, ".bak"));
                    tthis.HyDatLogMesurementTable = null;
                }

                process.SetProgressStep("ReorganizationGPS");
                tthis.GPSTable.DataReorganization(process);

                // anschlißend die Indizies neu anlegen.
                process.SetProgressStep("CreatePreDatLogIndex");
                tthis.CreateNewMeasurementIndex(tthis.PreDatLogMesurementTable.IndexTable, process);
                process.SetProgressStep("CreateHyDatLogIndex");
                tthis.CreateNewMeasurementIndex(tthis.HyDatLogV2MesurementTable.IndexTable, process);
                
                process.SetProgressStep("Finish");
                process.ActualProgressStep.NextStep();
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                if (tthis != null)
                {
                    tthis.pDoCreatePreDatlogIndex = false;
                    tthis.pDoCreateHyDatlogIndex = false;
                    tthis.OnEndDatabaseReorganize(EventArgs.Empty);
                }
                Debug.WriteLine("GNeu Organisierung der Datenbank abgeschlossen.");
            }
        }
        #endregion

        #region HyDatLogMesurement
        /// <summary>
        /// Speichert einen Messwert des HyDatLog - Loggers.
        /// </summary>
        public UInt64 InsertHyDatLogMeasurement(UInt64 recordID, UInt64 number, DateTime stamp, 
            float? preasure, float? flow, float? turbidity, float? conductivity)
        {
            // Same existence check as the PDL insert; the row goes to the V2 table.
            IsOpenValidation();
            RecordExisValidation(recordID);
            HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
            row.RecordID = recordID;
            row.Number = number;
            row.Stamp = stamp;
            row.Preasure = preasure;
            row.Flow = flow;
            row.Turbidity = turbidity;
            row.Conductivity = conductivity;

            row = HyDatLogV2MesurementTable.Insert(row);
            return row.ID;
        }

        /// <summary>
        /// Speichert einen Messwert des HyDatLog - Loggers.
        /// </summary>
        public UInt64 InsertHyDatLogMeasurement(System.Data.DataRow row)
        {
            // Pressure and flow columns must exist in the row. Turbidity and conductivity are read
            // inside try blocks, so a missing column or a value of another type leaves them null
            // instead of failing the insert.
            float? preasure = null;
            float? flow = null;
            float? turbidity = null;
            float? conductivity = null;

            if (!(row[ColumnName_Measure_Preasure] is DBNull))
            {
                preasure = (float)row[ColumnName_Measure_Preasure];
            }
            if (!(row[ColumnName_Measure_Flow] is DBNull))
            {
                flow = (float)row[ColumnName_Measure_Flow];
            }
            try
            {
                if (!(row[ColumnName_Measure_Turbidity] is DBNull))
                {
                    turbidity = (float)row[ColumnName_Measure_Turbidity];
                }
            }
            catch (Exception) { }
            try
            {
                if (!(row[ColumnName_Measure_Conductivity] is DBNull))
                {
                    conductivity = (float)row[ColumnName_Measure_Conductivity];
                }
            }
            catch (Exception) { }

            return InsertHyDatLogMeasurement(Convert.ToUInt64(row[ColumnName_Measure_RecordID]),
                Convert.ToUInt64(row[ColumnName_Measure_Number]), (DateTime)row[ColumnName_Measure_Stamp],
                preasure, flow, turbidity, conductivity);
        }

        /// <summary>
        /// Ermittelt wie viele einzelne Messwerte in der Datenbank eines HyDatLog-Logger abgelegt sind.
        /// </summary>
        public UInt64 GetHyMeasureCount(UInt64 recordID)
        {
            // Counts in the V2 table, which holds all HyDatLog measurements.
            return HyDatLogV2MesurementTable.SelectCount(recordID);
        }

        /// <summary>
        /// Liefert alle HyDatLog Messwerte der angegebenen Messreihe zurück.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        public void FillHyDatLogMeasurements(System.Data.DataTable dt, UInt64 recordID)
        {
            // This overload always initializes the columns before filling.
            FillHyDatLogMeasurements(dt, recordID, true);
        }

        /// <summary>
        /// Liefert alle HyDatLog Messwerte der angegebenen Messreihe zurück.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">die ID vom Messportokolldatensatz in der Datei Datenlogger.db.</param>
        /// <param name="initTable">Falls true wird der angegebene Datensatz mit den Messreihenspalten initialisiert.</param>
        public void FillHyDatLogMeasurements(System.Data.DataTable dt, UInt64 recordID, bool initTable)
        {
            IsOpenValidation();
            if (initTable)
            {
                InitHyDatLogMeasurementsColums(dt);
            }

            // Offset 0 and int.MaxValue as count request every measurement of the record in one
            // list, so memory use grows with the size of the record.
            IList<HyDatLogV2MesurementRow> list = HyDatLogV2MesurementTable.Select(recordID, 0, int.MaxValue);

            foreach (HyDatLogV2MesurementRow row in list)
            {
                DataRow item = dt.NewRow();
                item[ColumnName_Measure_ID] = row.ID;
                item[ColumnName_Measure_RecordID] = row.RecordID;
                item[ColumnName_Measure_Number] = row.Number;
                item[ColumnName_Measure_Stamp] = row.Stamp;
                // Null channels become DBNull, which the nullable columns of
                // InitHyDatLogMeasurementsColums accept.
                if (row.Preasure != null)
                {
                    item[ColumnName_Measure_Preasure] = row.Preasure;
                }
                else
                {
                    item[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (row.Flow != null)
                {
                    item[ColumnName_Measure_Flow] = row.Flow;
                }
                else
                {
                        item[ColumnName_Measure_Flow] = DBNull.Value;
                }
                if (row.Turbidity != null)
                {
                    item[ColumnName_Measure_Turbidity] = row.Turbidity;
                }
                else
                {
                    item[ColumnName_Measure_Turbidity] = DBNull.Value;
                }
                if (row.Conductivity != null)
                {
                    item[ColumnName_Measure_Conductivity] = row.Conductivity;
                }
                else
                {
                    item[ColumnName_Measure_Conductivity] = DBNull.Value;
                }
                dt.Rows.Add(item);
            }
        }

        /// <summary>
        /// Liefert die HyDatLog Messwerte der angegebenen Messreihe ab dem angegebenen Einstiegspunkt zurück.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">die ID vom Messportokolldatensatz in der Datei Datenlogger.db.</param>
        /// <param name="offset">Einstiegspunkt in der Liste.</param>
        /// <param name="maxCount">Maximale Anzahl von Datensätzen.</param>
        public void FillHyDatLogMeasurements(System.Data.DataTable dt, UInt64 recordID, UInt64 offset, Int32 maxCount)
        {
            IsOpenValidation();
            // The paged form always resets dt and passes offset and maxCount to the table
            // unchanged.
            InitHyDatLogMeasurementsColums(dt);

            IList<HyDatLogV2MesurementRow> list = HyDatLogV2MesurementTable.Select(recordID, offset, maxCount);

            foreach (HyDatLogV2MesurementRow row in list)
            {
                DataRow item = dt.NewRow();
                item[ColumnName_Measure_ID] = row.ID;
                item[ColumnName_Measure_RecordID] = row.RecordID;
                item[ColumnName_Measure_Number] = row.Number;
                item[ColumnName_Measure_Stamp] = row.Stamp;
                if (row.Preasure != null)
                {
                    item[ColumnName_Measure_Preasure] = row.Preasure;
                }
                else
                {
                    item[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (row.Flow != null)
                {
                    item[ColumnName_Measure_Flow] = row.Flow;
                }
                else
                {
                    item[ColumnName_Measure_Flow] = DBNull.Value;
                }
                if (row.Turbidity != null)
                {
                    item[ColumnName_Measure_Turbidity] = row.Turbidity;
                }
                else
                {
                    item[ColumnName_Measure_Turbidity] = DBNull.Value;
                }
                if (row.Conductivity != null)
                {
                    item[ColumnName_Measure_Conductivity] = row.Conductivity;
                }
                else
                {
                    item[ColumnName_Measure_Conductivity] = DBNull.Value;
                }
                dt.Rows.Add(item);
            }
        }

        /// <summary>
        /// Liefert alle HyDatLog Messwerten die in dem angegebenen Zeitraster liegen, zurück.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        /// <param name="startTime">Gibt den Anfang des Zeitbereiches der Messwerte.</param>
        /// <param name="stopTime">Gibt das Ende des Zeitbereiches der Messwerte.</param>
        /// <param name="interval">Gibt den Zeitraster.</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> und muss mit den Spaltennamen die Funktion <see cref="TELTAVIODataAdapter.InitHyDatLogMeasurementsColums"/> initialisiert werden.</remarks> 
        public void FillHyDatLogMeasurements(System.Data.DataTable dt, ulong recordID, DateTime startTime, DateTime stopTime, uint interval)
        {
            IsOpenValidation();
            InitHyDatLogMeasurementsColums(dt);

            IList<HyDatLogV2MesurementRow> list;
            DataRow record = SelectOneRecord(recordID);

            // As in the PDL raster method, the record's stored Interval goes along with the
            // requested one, and recordID must name an existing record.
            list = HyDatLogV2MesurementTable.Select(recordID, startTime, stopTime, (UInt32)record[ColumnName_Record_Interval], interval);

            foreach (HyDatLogV2MesurementRow row in list)
            {
                DataRow item = dt.NewRow();
                item[ColumnName_Measure_ID] = row.ID;
                item[ColumnName_Measure_RecordID] = row.RecordID;
                item[ColumnName_Measure_Number] = row.Number;
                item[ColumnName_Measure_Stamp] = row.Stamp;
                if (row.Preasure != null)
                {
                    item[ColumnName_Measure_Preasure] = row.Preasure;
                }
                else
                {
                    item[ColumnName_Measure_Preasure] = DBNull.Value;
                }
                if (row.Flow != null)
                {
                    item[ColumnName_Measure_Flow] = row.Flow;
                }
                else
                {
                    item[ColumnName_Measure_Flow] = DBNull.Value;
                }
                if (row.Turbidity != null)
                {
                    item[ColumnName_Measure_Turbidity] = row.Turbidity;
                }
                else
                {
                    item[ColumnName_Measure_Turbidity] = DBNull.Value;
                }
                if (row.Conductivity != null)
                {
                    item[ColumnName_Measure_Conductivity] = row.Conductivity;
                }
                else
                {
                    item[ColumnName_Measure_Conductivity] = DBNull.Value;
                }
                dt.Rows.Add(item);
            }
        }
        #endregion

        #region HyDatLogGPS
        /// <summary>
        /// Liefert die GPS Daten des angegebenen Datensatzes zurück.
        /// </summary>
        /// <param name="recordID">Der Primärschlüsselwert des Datensatzes</param>
        /// <param name="startPos">GPS Daten am Anfang
        /// Ist null falls kein Datensatz gefunden wurde.</param>
        /// <param name="stopPos">GPS Daten am Ende
        /// Ist null falls kein Datensatz gefunden wurde.</param>
        public void SelectGPGGAData(UInt64 recordID, out NMEA.GPGGAData startPos, out NMEA.GPGGAData stopPos)
        {
            // Both outputs start null and stay null when the record has no GPS row.
            startPos = null;
            stopPos = null;
            GPSRow row = GPSTable.SelectOne(recordID);
            if (row != null)
            {
                startPos = row.StartPosition;
                stopPos = row.StopPosition;
            }
        }

        /// <summary>
        /// Prüft ob die GPS Daten des angegebenen Datensatzes vorhanden sind.
        /// </summary>
        /// <param name="recordID">Der Primärschlüsselwert des Datensatzes</param>
        public bool ExistsGPGGAData(UInt64 recordID)
        {
            // One lookup by record ID; only whether a row came back matters.
            GPSRow row = GPSTable.SelectOne(recordID);
            return row != null;
        }

        /// <summary>
        /// Speichert die GPS Daten einer Messreihe.
        /// </summary>
        public UInt64 InsertGPSData(UInt64 recordID, TELTAVIO.Data.NMEA.GPGGAData startPosition, TELTAVIO.Data.NMEA.GPGGAData stopPosition)
        {
            // One GPS row per record: a second insert throws InvalidOperationException before
            // anything is written.
            if (ExistsGPGGAData(recordID))
            {
                throw new InvalidOperationException(string.Format("Fehler beim speichern eines GPS Datensatzens.\r\nDie Messreihe ({0}) hat bereits GPS-Daten gespeichert.",
                    recordID));
            }
            return GPSTable.Insert(recordID, startPosition, stopPosition);
        }

        /// <summary>
        /// Speichert GPS Daten in die Datenbank.
        /// </summary>
        public UInt64 InsertGPSData(DataRow row)
        {
            GPGGAData startPos, stopPos;
            UInt16? startDPGSRef, stopDPGSRef;

            // DGPSRef is left null when its own column is DBNull. All other start fields are
            // unboxed directly below, so each must hold a value of exactly the cast type; a DBNull
            // there throws InvalidCastException.
            if (row[ColumnName_HyDatLogGPS_Start_DGPSRef] is DBNull)
            {
                startDPGSRef = null;
            }
            else
            {
                // The value must be boxed exactly as UInt16, the type InitHyDatLogGPSColums gives
                // the column.
                startDPGSRef = (UInt16)row[ColumnName_HyDatLogGPS_Start_DGPSRef];
            }
            startPos = new GPGGAData((float)row[ColumnName_HyDatLogGPS_Start_UTCTime],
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
                    startDPGSRef);
            // The stop fix is read in the same way as the start fix, with its own DGPSRef null
            // check.
            if (row[ColumnName_HyDatLogGPS_Stop_DGPSRef] is DBNull)
            {
                stopDPGSRef = null;
            }
            else
            {
                stopDPGSRef = (UInt16)row[ColumnName_HyDatLogGPS_Stop_DGPSRef];
            }
            stopPos = new GPGGAData((float)row[ColumnName_HyDatLogGPS_Stop_UTCTime],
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
                    stopDPGSRef);
            // RecordID is read by the literal name, which equals ColumnName_HyDatLogGPS_RecordID,
            // and must be boxed as UInt64; the call goes through the one-row-per-record check
            // above.
            return InsertGPSData((UInt64)row["RecordID"], startPos, stopPos); 
        }

        /// <summary>
        /// Liefert alle GPS Daten aurück die in der Datenbank vorhanden sind.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> und muss mit den Spaltennamen die Funktion <see cref="TELTAVIODataAdapter.InitHyDatLogGPSColums"/> initialisiert werden.</remarks>
        public void FillGPGGAData(DataTable dt)
        {
            // dt is reset, then one row is written per GPS row in the table, with start and stop
            // fix side by side in the same DataRow.
            IsOpenValidation();
            InitHyDatLogGPSColums(dt);

            IList<GPSRow> list = GPSTable.Select();
            foreach (GPSRow row in list)
            {
                DataRow item = dt.NewRow();
                item[ColumnName_HyDatLogGPS_ID] = row.ID;
                item[ColumnName_HyDatLogGPS_RecordID] = row.RecordID;

                item[ColumnName_HyDatLogGPS_Start_UTCTime] = row.StartPosition.UTCTimeData;
                item[ColumnName_HyDatLogGPS_Start_Latitude] = row.StartPosition.Latitude;
                item[ColumnName_HyDatLogGPS_Start_LatitudeOrientation] = row.StartPosition.LatitudeOrientation;

                // The CV columns take Grad, Minutes and Orientaion from the fix's LatitudeValue
                // and LongitudeValue objects, typed double and char in the schema.
                item[ColumnName_HyDatLogGPS_Start_LatitudeCVGrad] = row.StartPosition.LatitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Start_LatitudeCVMinutes] = row.StartPosition.LatitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Start_LatitudeCVOrientation] = row.StartPosition.LatitudeValue.Orientaion;
            
                item[ColumnName_HyDatLogGPS_Start_Longitude] = row.StartPosition.Longitude;
                item[ColumnName_HyDatLogGPS_Start_LongitudeOrientation] = row.StartPosition.LongitudeOrientation;

                item[ColumnName_HyDatLogGPS_Start_LongitudeCVGrad] = row.StartPosition.LongitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Start_LongitudeCVMinutes] = row.StartPosition.LongitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Start_LongitudeCVOrientation] = row.StartPosition.LongitudeValue.Orientaion;

                item[ColumnName_HyDatLogGPS_Start_Quality] = row.StartPosition.Quality;
                item[ColumnName_HyDatLogGPS_Start_NumberOfSatellites] = row.StartPosition.NumberOfSatellites;
                item[ColumnName_HyDatLogGPS_Start_DilutionOfPrecision] = row.StartPosition.DilutionOfPrecision;
                item[ColumnName_HyDatLogGPS_Start_MeanSeaLevel] = row.StartPosition.MeanSeaLevel;
                item[ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit] = row.StartPosition.MeanSeaLevelUnit;
                item[ColumnName_HyDatLogGPS_Start_GeoidalSeparation] = row.StartPosition.GeoidalSeparation;
                item[ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit] = row.StartPosition.GeoidalSeparationUnit;
                item[ColumnName_HyDatLogGPS_Start_Age] = row.StartPosition.Age;
                // The cast to object turns a null DGPSRef into a null reference, which ?? replaces
                // with DBNull; a present value is stored boxed.
                item[ColumnName_HyDatLogGPS_Start_DGPSRef] = (object)row.StartPosition.DGPSRef ?? DBNull.Value;

                item[ColumnName_HyDatLogGPS_Stop_UTCTime] = row.StopPosition.UTCTimeData;
                item[ColumnName_HyDatLogGPS_Stop_Latitude] = row.StopPosition.Latitude;
                item[ColumnName_HyDatLogGPS_Stop_LatitudeOrientation] = row.StopPosition.LatitudeOrientation;

                item[ColumnName_HyDatLogGPS_Stop_LatitudeCVGrad] = row.StopPosition.LatitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Stop_LatitudeCVMinutes] = row.StopPosition.LatitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Stop_LatitudeCVOrientation] = row.StopPosition.LatitudeValue.Orientaion;

                item[ColumnName_HyDatLogGPS_Stop_Longitude] = row.StopPosition.Longitude;
                item[ColumnName_HyDatLogGPS_Stop_LongitudeOrientation] = row.StopPosition.LongitudeOrientation;

                item[ColumnName_HyDatLogGPS_Stop_LongitudeCVGrad] = row.StopPosition.LongitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Stop_LongitudeCVMinutes] = row.StopPosition.LongitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Stop_LongitudeCVOrientation] = row.StopPosition.LongitudeValue.Orientaion;

                item[ColumnName_HyDatLogGPS_Stop_Quality] = row.StopPosition.Quality;
                item[ColumnName_HyDatLogGPS_Stop_NumberOfSatellites] = row.StopPosition.NumberOfSatellites;
                item[ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision] = row.StopPosition.DilutionOfPrecision;
                item[ColumnName_HyDatLogGPS_Stop_MeanSeaLevel] = row.StopPosition.MeanSeaLevel;
                item[ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit] = row.StopPosition.MeanSeaLevelUnit;
                item[ColumnName_HyDatLogGPS_Stop_GeoidalSeparation] = row.StopPosition.GeoidalSeparation;
                item[ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit] = row.StopPosition.GeoidalSeparationUnit;
                item[ColumnName_HyDatLogGPS_Stop_Age] = row.StopPosition.Age;
                item[ColumnName_HyDatLogGPS_Stop_DGPSRef] = (object)row.StopPosition.DGPSRef ?? DBNull.Value;

                dt.Rows.Add(item);

            }
        }

        /// <summary>
        /// Liefert alle GPS Daten des angegebenen Datensatzes zurück die in der Datenbank vorhanden sind.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">Primärschlüssel.</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> und muss mit den Spaltennamen die Funktion <see cref="TELTAVIODataAdapter.InitHyDatLogGPSColums"/> initialisiert werden.</remarks>
        public void FillGPGGAData(DataTable dt, ulong recordID)
        {
            IsOpenValidation();
            InitHyDatLogGPSColums(dt);

            // Same mapping, limited to the GPS rows the table returns for one record.
            IList<GPSRow> list = GPSTable.Select(recordID);
            foreach (GPSRow row in list)
            {
                DataRow item = dt.NewRow();
                item[ColumnName_HyDatLogGPS_ID] = row.ID;
                item[ColumnName_HyDatLogGPS_RecordID] = row.RecordID;

                item[ColumnName_HyDatLogGPS_Start_UTCTime] = row.StartPosition.UTCTimeData;
                item[ColumnName_HyDatLogGPS_Start_Latitude] = row.StartPosition.Latitude;
                item[ColumnName_HyDatLogGPS_Start_LatitudeOrientation] = row.StartPosition.LatitudeOrientation;

                item[ColumnName_HyDatLogGPS_Start_LatitudeCVGrad] = row.StartPosition.LatitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Start_LatitudeCVMinutes] = row.StartPosition.LatitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Start_LatitudeCVOrientation] = row.StartPosition.LatitudeValue.Orientaion;

                item[ColumnName_HyDatLogGPS_Start_Longitude] = row.StartPosition.Longitude;
                item[ColumnName_HyDatLogGPS_Start_LongitudeOrientation] = row.StartPosition.LongitudeOrientation;

                item[ColumnName_HyDatLogGPS_Start_LongitudeCVGrad] = row.StartPosition.LongitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Start_LongitudeCVMinutes] = row.StartPosition.LongitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Start_LongitudeCVOrientation] = row.StartPosition.LongitudeValue.Orientaion;

                item[ColumnName_HyDatLogGPS_Start_Quality] = row.StartPosition.Quality;
                item[ColumnName_HyDatLogGPS_Start_NumberOfSatellites] = row.StartPosition.NumberOfSatellites;
                item[ColumnName_HyDatLogGPS_Start_DilutionOfPrecision] = row.StartPosition.DilutionOfPrecision;
                item[ColumnName_HyDatLogGPS_Start_MeanSeaLevel] = row.StartPosition.MeanSeaLevel;
                item[ColumnName_HyDatLogGPS_Start_MeanSeaLevelUnit] = row.StartPosition.MeanSeaLevelUnit;
                item[ColumnName_HyDatLogGPS_Start_GeoidalSeparation] = row.StartPosition.GeoidalSeparation;
                item[ColumnName_HyDatLogGPS_Start_GeoidalSeparationUnit] = row.StartPosition.GeoidalSeparationUnit;
                item[ColumnName_HyDatLogGPS_Start_Age] = row.StartPosition.Age;
                item[ColumnName_HyDatLogGPS_Start_DGPSRef] = (object)row.StartPosition.DGPSRef ?? DBNull.Value;

                item[ColumnName_HyDatLogGPS_Stop_UTCTime] = row.StopPosition.UTCTimeData;
                item[ColumnName_HyDatLogGPS_Stop_Latitude] = row.StopPosition.Latitude;
                item[ColumnName_HyDatLogGPS_Stop_LatitudeOrientation] = row.StopPosition.LatitudeOrientation;

                item[ColumnName_HyDatLogGPS_Stop_LatitudeCVGrad] = row.StopPosition.LatitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Stop_LatitudeCVMinutes] = row.StopPosition.LatitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Stop_LatitudeCVOrientation] = row.StopPosition.LatitudeValue.Orientaion;

                item[ColumnName_HyDatLogGPS_Stop_Longitude] = row.StopPosition.Longitude;
                item[ColumnName_HyDatLogGPS_Stop_LongitudeOrientation] = row.StopPosition.LongitudeOrientation;

                item[ColumnName_HyDatLogGPS_Stop_LongitudeCVGrad] = row.StopPosition.LongitudeValue.Grad;
                item[ColumnName_HyDatLogGPS_Stop_LongitudeCVMinutes] = row.StopPosition.LongitudeValue.Minutes;
                item[ColumnName_HyDatLogGPS_Stop_LongitudeCVOrientation] = row.StopPosition.LongitudeValue.Orientaion;

                item[ColumnName_HyDatLogGPS_Stop_Quality] = row.StopPosition.Quality;
                item[ColumnName_HyDatLogGPS_Stop_NumberOfSatellites] = row.StopPosition.NumberOfSatellites;
                item[ColumnName_HyDatLogGPS_Stop_DilutionOfPrecision] = row.StopPosition.DilutionOfPrecision;
                item[ColumnName_HyDatLogGPS_Stop_MeanSeaLevel] = row.StopPosition.MeanSeaLevel;
                item[ColumnName_HyDatLogGPS_Stop_MeanSeaLevelUnit] = row.StopPosition.MeanSeaLevelUnit;
                item[ColumnName_HyDatLogGPS_Stop_GeoidalSeparation] = row.StopPosition.GeoidalSeparation;
                item[ColumnName_HyDatLogGPS_Stop_GeoidalSeparationUnit] = row.StopPosition.GeoidalSeparationUnit;
                item[ColumnName_HyDatLogGPS_Stop_Age] = row.StopPosition.Age;
                item[ColumnName_HyDatLogGPS_Stop_DGPSRef] = (object)row.StopPosition.DGPSRef ?? DBNull.Value;

                dt.Rows.Add(item);

            }
        }
        #endregion

        #region W392 Hydrant
        /// <summary>
        /// Fügt einen neuen W392 Datensatz in der Datenbank.
        /// </summary>
        /// <param name="RecordID">Primärschlüssel von der zugeordneten Messreihe.</param>
        /// <param name="TheDistrict">Eigentümer des Hydrantens.</param>
        /// <param name="Street">Adresse des Hydrantens.</param>
        /// <param name="CustomerHint">Interner Hinweis des Kunden.</param>
        /// <param name="ValvesNo">Nummer des Absperrschiebers.</param>
        /// <param name="PlumbingFixtures">Höhe der Armaturen über der Entnahmestelle.</param>
        /// <param name="Manufacturer">Hersteller.</param>
        /// <param name="Material">Material.</param>
        /// <param name="PN">Wanddicke in bar.</param>
        /// <param name="DN">Nennweite in mm.</param>
        /// <param name="OverallLength">Einbaulänge in mm.</param>
        /// <param name="LineDimension">Leitungsstrang Dimension in mm.</param>
        /// <param name="SpecialFunction">Überwachung besonderer Funktionen.</param>
        /// <param name="SpecialFunction_VentNo">Nummer der Anlagen Entlüftung.</param>
        /// <param name="SpecialFunction_FlushNo">Nummer der Anlagen Spülung.</param>
        /// <param name="InstallationDate">Datum der Inbetriebnahme.</param>
        /// <param name="DateDecommissioning">Datum der letzten Prüfung.</param>
        /// <param name="NextTest">Datum der nächsten Prüfung.</param>
        /// <param name="Underfloor">Unterflur</param>
        /// <param name="AboveFloor">Überflur.</param>
        /// <param name="Defect">Fehlfunktion.</param>
        /// <param name="TestCycle">Prüfzyklus in Monaten</param>
        /// <param name="WrittenReportOfDefectsNo">Nummer des Schriftlichen Mängelberichts.</param>
        /// <param name="WrittenIncidentReportNo">Nummer des Schriftlichen Störfallberichts.</param>
        /// <param name="OtherSteps">weitere Maßnahmen.</param>
        /// <param name="CheckAtDate">Prüfung am Datum.</param>
        /// <param name="TesterName">Prüfer.</param>
        /// <param name="VisaStamp">Visa/Stempel.</param>
        /// <param name="FittingDescription1">Bezeichnung/Ersatzteile 1.</param>
        /// <param name="FittingDescription2">Bezeichnung/Ersatzteile 2.</param>
        /// <returns>Primärschlüssel der neuen Datensatzes.</returns>
        public ulong InsertHydrantReport(ulong RecordID, string TheDistrict, string Street, string CustomerHint, string ValvesNo,
            short PlumbingFixtures, short Manufacturer, short Material, short PN, short DN, short OverallLength,
            short LineDimension, byte SpecialFunction, string SpecialFunction_VentNo, string SpecialFunction_FlushNo,
            DateTime? InstallationDate, DateTime? DateDecommissioning, string NextTest, ushort Underfloor, ushort AboveFloor,
            short Defect, short TestCycle, string WrittenReportOfDefectsNo, string WrittenIncidentReportNo, ushort OtherSteps,
            DateTime? CheckAtDate, string TesterName, string VisaStamp, string FittingDescription1, string FittingDescription2)
        {
            // The arguments are copied one to one into a new HydrantReportRow and handed to the
            // table; the string lengths are limited only when the row later goes into a DataTable
            // from InitHydrantReportColums.
            HydrantReportRow row = new HydrantReportRow();
            row.RecordID  = RecordID;
            row.TheDistrict = TheDistrict;
            row.Street = Street;
            row.CustomerHint = CustomerHint;
            row.ValvesNo = ValvesNo;
            row.PlumbingFixtures = PlumbingFixtures;
            row.Manufacturer = Manufacturer;
            row.Material = Material;
            row.PN = PN;
            row.DN = DN;
            row.OverallLength = OverallLength;
            row.LineDimension = LineDimension;
            row.SpecialFunction = SpecialFunction;
            row.SpecialFunction_VentNo = SpecialFunction_VentNo;
            row.SpecialFunction_FlushNo = SpecialFunction_FlushNo;
            row.InstallationDate = InstallationDate;
            row.DateDecommissioning = DateDecommissioning;
            row.NextTest = NextTest;
            row.Underfloor = Underfloor;
            row.AboveFloor = AboveFloor;
            row.Defect = Defect;
            row.TestCycle = TestCycle;
            row.WrittenReportOfDefectsNo = WrittenReportOfDefectsNo;
            row.WrittenIncidentReportNo = WrittenIncidentReportNo;
            row.OtherSteps = OtherSteps;
            row.CheckAtDate = CheckAtDate;
            row.TesterName = TesterName;
            row.VisaStamp = VisaStamp;
            row.FittingDescription1 = FittingDescription1;
            row.FittingDescription2 = FittingDescription2;

            HydrantReportTable.Insert(row);

            // The ID is read from the same object that was passed to Insert, unlike the other
            // inserts, which use the returned row, so it depends on Insert setting ID on that
            // object.
            return row.ID;
        }

        /// <summary>
        /// Aktualisiert den atgeben W392 Datensatz.
        /// </summary>
        /// <param name="ID">Primärschlüsselwert</param>
        /// <param name="RecordID">Primärschlüssel von der zugeordneten Messreihe.</param>
        /// <param name="TheDistrict">Eigentümer des Hydrantens.</param>
        /// <param name="Street">Adresse des Hydrantens.</param>
        /// <param name="CustomerHint">Interner Hinweis des Kunden.</param>
        /// <param name="ValvesNo">Nummer des Absperrschiebers.</param>
        /// <param name="PlumbingFixtures">Höhe der Armaturen über der Entnahmestelle.</param>
        /// <param name="Manufacturer">Hersteller.</param>
        /// <param name="Material">Material.</param>
        /// <param name="PN">Wanddicke in bar.</param>
        /// <param name="DN">Nennweite in mm.</param>
        /// <param name="OverallLength">Einbaulänge in mm.</param>
        /// <param name="LineDimension">Leitungsstrang Dimension in mm.</param>
        /// <param name="SpecialFunction">Überwachung besonderer Funktionen.</param>
        /// <param name="SpecialFunction_VentNo">Nummer der Anlagen Entlüftung.</param>
        /// <param name="SpecialFunction_FlushNo">Nummer der Anlagen Spülung.</param>
        /// <param name="InstallationDate">Datum der Inbetriebnahme.</param>
        /// <param name="DateDecommissioning">Datum der letzten Prüfung.</param>
        /// <param name="NextTest">Datum der nächsten Prüfung.</param>
        /// <param name="Underfloor">Unterflur</param>
        /// <param name="AboveFloor">Überflur.</param>
        /// <param name="Defect">Fehlfunktion.</param>
        /// <param name="TestCycle">Prüfzyklus in Monaten</param>
        /// <param name="WrittenReportOfDefectsNo">Nummer des Schriftlichen Mängelberichts.</param>
        /// <param name="WrittenIncidentReportNo">Nummer des Schriftlichen Störfallberichts.</param>
        /// <param name="OtherSteps">weitere Maßnahmen.</param>
        /// <param name="CheckAtDate">Prüfung am Datum.</param>
        /// <param name="TesterName">Prüfer.</param>
        /// <param name="VisaStamp">Visa/Stempel.</param>
        /// <param name="FittingDescription1">Bezeichnung/Ersatzteile 1.</param>
        /// <param name="FittingDescription2">Bezeichnung/Ersatzteile 2.</param>
        public ulong UpdateHydrantReport(UInt64 ID, ulong RecordID, string TheDistrict, string Street, string CustomerHint, string ValvesNo,
            short PlumbingFixtures, short Manufacturer, short Material, short PN, short DN, short OverallLength,
            short LineDimension, byte SpecialFunction, string SpecialFunction_VentNo, string SpecialFunction_FlushNo,
            DateTime? InstallationDate, DateTime? DateDecommissioning, string NextTest, ushort Underfloor, ushort AboveFloor,
            short Defect, short TestCycle, string WrittenReportOfDefectsNo, string WrittenIncidentReportNo, ushort OtherSteps,
            DateTime? CheckAtDate, string TesterName, string VisaStamp, string FittingDescription1, string FittingDescription2)
        {
            // A new row object is filled from the arguments and passed to
            // HydrantReportTable.Update, whose result is not returned.
            HydrantReportRow row = new HydrantReportRow();
            row.RecordID = RecordID;
            row.TheDistrict = TheDistrict;
            row.Street = Street;
            row.CustomerHint = CustomerHint;
            row.ValvesNo = ValvesNo;
            row.PlumbingFixtures = PlumbingFixtures;
            row.Manufacturer = Manufacturer;
            row.Material = Material;
            row.PN = PN;
            row.DN = DN;
            row.OverallLength = OverallLength;
            row.LineDimension = LineDimension;
            row.SpecialFunction = SpecialFunction;
            row.SpecialFunction_VentNo = SpecialFunction_VentNo;
            row.SpecialFunction_FlushNo = SpecialFunction_FlushNo;
            row.DateDecommissioning = DateDecommissioning;
            row.InstallationDate = InstallationDate;
            row.NextTest = NextTest;
            row.Underfloor = Underfloor;
            row.AboveFloor = AboveFloor;
            row.Defect = Defect;
            row.TestCycle = TestCycle;
            row.WrittenReportOfDefectsNo = WrittenReportOfDefectsNo;
            row.WrittenIncidentReportNo = WrittenIncidentReportNo;
            row.OtherSteps = OtherSteps;
            row.CheckAtDate = CheckAtDate;
            row.TesterName = TesterName;
            row.VisaStamp = VisaStamp;
            row.FittingDescription1 = FittingDescription1;
            row.FittingDescription2 = FittingDescription2;

            HydrantReportTable.Update(row);

            return row.ID;
        }

        /// <summary>
        /// Löscht den W392 Datensatz.
        /// </summary>
        public bool DeleteHydrantReport(ulong RecordID)
        {
            // Removal is keyed by the record ID, not by the report's own ID.
            return HydrantReportTable.RemoveWithRecId(RecordID);  
        }

        /// <summary>
        /// Liefert den angegebenen W392 Datensatz zurück.
        /// </summary>
        /// <param name="RecordID">Messreihe die dem W392 Datensatz zugeordnet ist.</param>
        /// <returns>Ein Datarow Object falls ein Datensatz gefunden wurde, ansonsten ein null Wert.</returns>
        public DataRow SelectHydrantReport(ulong RecordID)
        {
            DataRow row = null;
            // Lookup by record ID; the DataRow is built in a temporary table, as in
            // SelectOneDataLoggerInfo.
            HydrantReportRow hydrantRow=  HydrantReportTable.SelectOneWithRecordID(RecordID);

            using (DataTable dt = new DataTable())
            {
                TELTAVIODataAdapter.InitHydrantReportColums(dt);
                row = dt.NewRow();
                row[ColumnName_HydrantReport_ID] = hydrantRow.ID;
                row[ColumnName_HydrantReport_RecordID] = hydrantRow.RecordID;
                // String fields are trimmed of NUL characters before they go into columns with
                // MaxLength limits.
                row[ColumnName_HydrantReport_TheDistrict] = hydrantRow.TheDistrict.Trim('\0');
                row[ColumnName_HydrantReport_Street] = hydrantRow.Street.Trim('\0');
                row[ColumnName_HydrantReport_CustomerHint] = hydrantRow.CustomerHint.Trim('\0');
                row[ColumnName_HydrantReport_ValvesNo] = hydrantRow.ValvesNo.Trim('\0');
                row[ColumnName_HydrantReport_PlumbingFixtures] = hydrantRow.PlumbingFixtures;
                row[ColumnName_HydrantReport_Manufacturer] = hydrantRow.Manufacturer;
                row[ColumnName_HydrantReport_Material] = hydrantRow.Material;
                row[ColumnName_HydrantReport_PN] = hydrantRow.PN;
                row[ColumnName_HydrantReport_DN] = hydrantRow.DN;
                row[ColumnName_HydrantReport_OverallLength] = hydrantRow.OverallLength;
                row[ColumnName_HydrantReport_LineDimension] = hydrantRow.LineDimension;
                row[ColumnName_HydrantReport_SpecialFunction] = hydrantRow.SpecialFunction;
                row[ColumnName_HydrantReport_SpecialFunction_VentNo] = hydrantRow.SpecialFunction_VentNo.Trim('\0');
                row[ColumnName_HydrantReport_SpecialFunction_FlushNo] = hydrantRow.SpecialFunction_FlushNo.Trim('\0');
                // Nullable dates become DBNull, which only the three date columns of the hydrant
                // schema allow.
                if (hydrantRow.InstallationDate != null)
                {
                    row[ColumnName_HydrantReport_InstallationDate] = hydrantRow.InstallationDate;
                }
                else
                {
                    row[ColumnName_HydrantReport_InstallationDate] = DBNull.Value;
                }
                if (hydrantRow.DateDecommissioning != null)
                {
                    row[ColumnName_HydrantReport_DateDecommissioning] = hydrantRow.DateDecommissioning;
                }
                else
                {
                    row[ColumnName_HydrantReport_DateDecommissioning] = DBNull.Value;
                }
                row[ColumnName_HydrantReport_NextTest] = hydrantRow.NextTest.Trim('\0');
                row[ColumnName_HydrantReport_Underfloor] = hydrantRow.Underfloor;
                row[ColumnName_HydrantReport_AboveFloor] = hydrantRow.AboveFloor;
                row[ColumnName_HydrantReport_Defect] = hydrantRow.Defect;
                row[ColumnName_HydrantReport_TestCycle] = hydrantRow.TestCycle;
                row[ColumnName_HydrantReport_WrittenReportOfDefectsNo] = hydrantRow.WrittenReportOfDefectsNo.Trim('\0');
                row[ColumnName_HydrantReport_WrittenIncidentReportNo] = hydrantRow.WrittenIncidentReportNo.Trim('\0');
                row[ColumnName_HydrantReport_OtherSteps] = hydrantRow.OtherSteps;
                if (hydrantRow.CheckAtDate != null)
                {
                    row[ColumnName_HydrantReport_CheckAtDate] = hydrantRow.CheckAtDate;
                }
                else
                {
                    row[ColumnName_HydrantReport_CheckAtDate] = DBNull.Value;
                }
                row[ColumnName_HydrantReport_TesterName] = hydrantRow.TesterName;
                row[ColumnName_HydrantReport_VisaStamp] = hydrantRow.VisaStamp;
                row[ColumnName_HydrantReport_FittingDescription1] = hydrantRow.FittingDescription1;
                row[ColumnName_HydrantReport_FittingDescription2] = hydrantRow.FittingDescription2;
                
                dt.Rows.Add(row);
            }
            return row;
        }

        /// <summary>
        /// Prüft ob der angegebene W392 Datensatz vorhanden ist.
        /// </summary>
        public bool ExistsHydrantReport(ulong RecordID)
        {
            HydrantReportRow hydrantRow = HydrantReportTable.SelectOneWithRecordID(RecordID);

            // True when a report is stored for the record.
            return hydrantRow != null;
        }
        #endregion

        #region Security-Point
        /// <summary>
        /// Returns the first free name of the form SP-&lt;yyyyMMdd&gt;-&lt;n&gt;.zip in the Bakeup
        /// folder under Source, creating that folder when needed. The date part comes from the
        /// local clock.
        /// </summary>
        private string GetNextSecurityPointFilename()
        {
            string dir = Path.Combine(Source, "Bakeup");
            DateTime time = System.DateTime.Now;
            string result;
            int num = 2;

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // The first candidate ends in -1; num starts at 2, so the loop tries -2, -3 and on. If
            // -1 and -2 already exist for today, the result ends in -3.
            result = Path.Combine(dir, SecurityPointNamePrefix + time.ToString("yyyyMMdd")) + "-1.zip";
            while (File.Exists(result))
            {
                result = Path.Combine(dir, SecurityPointNamePrefix + time.ToString("yyyyMMdd")) + "-" + num + ".zip";
                num++;
            }
            return result;
        }

        /// <summary>
        /// Same scheme with the RP- prefix, for the restore points RestoreSecurityPoint writes
        /// before overwriting the data.
        /// </summary>
        private string GetNextRestorePointFilename()
        {
            string dir = Path.Combine(Source, "Bakeup");
            DateTime time = System.DateTime.Now;
            string result;
            int num = 2;

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            result = Path.Combine(dir, ResoreSecurityPointNamePrefix + time.ToString("yyyyMMdd")) + "-1.zip";
            while (File.Exists(result))
            {
                result = Path.Combine(dir, ResoreSecurityPointNamePrefix + time.ToString("yyyyMMdd")) + "-" + num + ".zip";
                num++;
            }
            return result;
        }

        /// <summary>
        /// Erstellt einen Sicherheitspunkt der aktuell verwendeten Datenbankdateien.
        /// </summary>
        public void CreateSecurityPoint()
        {
            // The archive is written first, then the oldest SP- archives are deleted until at most
            // SecurityPointCount remain.
            CreateSecurityPoint(GetNextSecurityPointFilename());
            CheckSecurityPointCount();
        }

        /// <summary>
        /// With SecurityPointCount 0 no archive is written and the method returns without an error,
        /// so no file exists at targetFilename afterwards.
        /// </summary>
        private void CreateSecurityPoint(string targetFilename)
        {
            if (SecurityPointCount == 0)
            {
                return;
            }

            // FileMode.CreateNew throws if the file already exists, which is why both callers pick
            // an unused name first.
            using (Package package = Package.Open(targetFilename, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite))
            {
                // Every table file of the data folder goes into the archive; the index files are
                // rebuilt after a restore. The part URI is "/" plus the file name, and the restore
                // writes each part back under that name.
                foreach (string source in TableSources)
                {
                    Uri relUri = new Uri("/" + Path.GetFileName(source), System.UriKind.Relative);
                    // Each table file becomes one part, typed text/plain and compressed at the
                    // highest level.
                    PackagePart part = package.CreatePart(relUri,
                        "text/plain", CompressionOption.Maximum);

                    using (System.IO.FileStream stream = new System.IO.FileStream(source, FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // The file content is copied in 4096-byte blocks by CopyStream.
                        CopyStream(stream, part.GetStream());
                        stream.Close();
                    }
                }
                package.Flush();
                package.Close();
            }
        }

        /// <summary>
        /// Löscht die Dateien aller Tabellen (TableSources) und die V1-Datei, falls diese geöffnet ist.
        /// </summary>
        private void DeleteTableFiles()
        {
            // The files come from TableSources, so OnlineRecords.db and the two index files are
            // left in place; a file that does not exist is skipped.
            foreach (string source in TableSources)
            {
                if (File.Exists(source))
                {
                    File.Delete(source);
                }
            }
            if (HyDatLogMesurementTable != null && File.Exists(HyDatLogMesurementTable.Source))
            {
                File.Delete(HyDatLogMesurementTable.Source);
            }
        }

        public void RestoreSecurityPoint(string path)
        {
            // A missing archive throws FileNotFoundException before anything changes.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Der Sicherungspunkt konnte nicht gefunden werden.", path);
            }

            // The current data is saved as an RP- archive first, unless SecurityPointCount is 0,
            // so the restore itself can be undone.
            CreateSecurityPoint(GetNextRestorePointFilename());

            // The current files are deleted first because the output streams below use
            // FileMode.CreateNew, which fails when the file already exists. A table that the
            // archive does not hold starts empty.
            DeleteTableFiles();

            // Each part is written to the data folder under its file name, so the part URI
            // "/Records.db" gives Records.db in Source.
            using (Package package = Package.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                foreach (PackagePart part in package.GetParts())
                {
                    using (System.IO.FileStream stream = new System.IO.FileStream(Path.Combine(Source, Path.GetFileName(part.Uri.OriginalString)), FileMode.CreateNew, System.IO.FileAccess.ReadWrite))
                    {
                        CopyStream(part.GetStream(), stream);
                        stream.Flush();
                        stream.Close();
                    }
                }
                package.Close();
            }
            // Old restore points are pruned to SecurityPointCount, then the restored SP- archive
            // is deleted, so each security point can be restored only once.
            CheckRestorePointCount();
            File.Delete(path);

            // The index files no longer match the restored files. Without them, Open rebuilds both
            // indexes, and the restore waits for that rebuild before it returns.
            File.Delete(PreDatLogMesurementTable.IndexTable.Source);
            File.Delete(HyDatLogV2MesurementTable.IndexTable.Source);
            Close();
            Open();
            // The field is copied to a local first because OnEndDatabaseReorganize sets it to null
            // on the worker thread; Join then waits until that job has finished.
            Thread rebuild = thread_CreateIndex;
            if (rebuild != null)
            {
                rebuild.Join();
            }
        }

        /// <summary>
        /// Directory.GetFiles throws DirectoryNotFoundException while the Bakeup folder does not
        /// exist, that is before any point has been written.
        /// </summary>
        public string[] GetSecurityPoints()
        {
            string dir = Path.Combine(Source, "Bakeup");
            return Directory.GetFiles(dir, "SP-*.zip");
        }

        public string[] GetRestorePoints()
        {
            // Same listing for restore points, with the RP- pattern.
            string dir = Path.Combine(Source, "Bakeup");
            return Directory.GetFiles(dir, "RP-*.zip");
        }

        private void CheckSecurityPointCount()
        {
            // The list is read again after each removal, and removal goes on while more files
            // exist than SecurityPointCount: with 7 archives and a count of 5, the two oldest are
            // deleted.
            for (string[] files = GetSecurityPoints(); files != null && files.Length > SecurityPointCount; files = GetSecurityPoints())
            {
                RemoveOldestSecurityPoint();
            }
        }
        private void CheckRestorePointCount()
        {
            // Same pruning for restore points, against the same SecurityPointCount.
            for (string[] files = GetRestorePoints(); files != null && files.Length > SecurityPointCount; files = GetRestorePoints())
            {
                RemoveOldestRestorePoint();
            }
        }
        private void RemoveOldestSecurityPoint()
        {
            // The oldest is chosen by file creation time, not by the number in the name; on a tie
            // the file listed first wins, since the comparison is strict.
            string[] files = GetSecurityPoints();
            if (files != null)
            {
                DateTime[] dates = new DateTime[files.Length];
                for (int i = 0; i < dates.Length; i++)
                {
                    dates[i] = File.GetCreationTime(files[i]);
                }
                int result = -1;
                for (int i = 0; i < dates.Length; i++)
                {
                    if (result == -1 || dates[i] < dates[result])
                    {
                        result = i;
                    }
                }
                if (result != -1)
                {
                    File.Delete(files[result]);
                    Debug.WriteLine(string.Format("Sicherheitspunkt gelöscht: {0}", files[result]));
                }
            }
        }
        private void RemoveOldestRestorePoint()
        {
            // Same choice for restore points.
            string[] files = GetRestorePoints();
            if (files != null)
            {
                DateTime[] dates = new DateTime[files.Length];
                for (int i = 0; i < dates.Length; i++)
                {
                    dates[i] = File.GetCreationTime(files[i]);
                }
                int result = -1;
                for (int i = 0; i < dates.Length; i++)
                {
                    if (result == -1 || dates[i] < dates[result])
                    {
                        result = i;
                    }
                }
                if (result != -1)
                {
                    File.Delete(files[result]);
                    Debug.WriteLine(string.Format("Wiederherstellungspunkt gelöscht: {0}", files[result]));
                }
            }
        }
        private static void CopyStream(Stream source, Stream target)
        {
            // 4096-byte buffer; copying ends when Read returns 0, and neither stream is closed or
            // repositioned here.
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }
        #endregion

        #region Others functions...
        /// <summary>
        /// Setzt die Datenbank in den Ausgangszustand, d.h. löscht sämtlich Datensätze.
        /// </summary>
        public void ResetDatabase()
        {
            // Every table file is deleted here, plus the V1 file if it is open, and each index file
            // is created again empty. Open then initializes the tables again and needs no rebuild.
            DeleteTableFiles();
            // Index files are removed only after the table files, and the Initialize calls below
            // recreate them empty at the same path.
            File.Delete(PreDatLogMesurementTable.IndexTable.Source);
            File.Delete(HyDatLogV2MesurementTable.IndexTable.Source);
            PreDatLogMesurementTable.IndexTable.Initialize();
            HyDatLogV2MesurementTable.IndexTable.Initialize();
            // Close disposes the tables whose files were just deleted and Open creates them again;
            // OnlineRecords.db is not in TableSources, so its data survives a reset.
            Close();
            Open();
            Debug.WriteLine("Die Datenbank wurde zurückgesetzt.");
        }
        #endregion

        #region RecordInfo
        /// <summary>
        /// Prüft ob zu der angegebenen Messreihe Informationen vom Logger vorhanden sind.
        /// </summary>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        public bool ExistsRecordInfo(ulong recordID)
        {
            // True when the table holds an info row for the record.
            RecordInfoRow row = RecordInfoTable.SelectFromRecordID(recordID);
            return row != null;
        }

        /// <summary>
        /// Liefert die Informationen vom Logger zu der angegebenen Messreihe zurück.
        /// </summary>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        /// <returns>True falls ein Datensatz gefunden wurde, sonst false.</returns>
        public bool SelectRecordInfo(ulong recordID, out byte recordStopInfo, out DateTime downloadDateTime, out Version loggerVersion)
        {
            // A missing row gives false with neutral outputs: stop info 0, DateTime.MinValue and a
            // Version of 0.0.
            RecordInfoRow row = RecordInfoTable.SelectFromRecordID(recordID);
            if (row == null)
            {
                recordStopInfo = 0;
                downloadDateTime = DateTime.MinValue;
                loggerVersion = new Version();
                return false;
            }
            else
            {
                recordStopInfo = row.RecordStopInfo;
                downloadDateTime = row.DownloadDateTime;
                loggerVersion = row.LoggerVersion;
                return true;
            }
        }

        /// <summary>
        /// Liefert die Informationen vom Logger zu der angegebenen Messreihe inklusive Primärschlüssel zurück.
        /// </summary>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        /// <returns>True falls ein Datensatz gefunden wurde, sonst false.</returns>
        public bool SelectRecordInfo(ulong recordID, out ulong iD, out byte recordStopInfo, out DateTime downloadDateTime, out Version loggerVersion)
        {
            // Same as the overload above, with the info row's own ID added and set to 0 when
            // nothing is found.
            RecordInfoRow row = RecordInfoTable.SelectFromRecordID(recordID);
            if (row == null)
            {
                iD = 0;
                recordStopInfo = 0;
                downloadDateTime = DateTime.MinValue;
                loggerVersion = new Version();
                return false;
            }
            else
            {
                iD = row.ID;
                recordStopInfo = row.RecordStopInfo;
                downloadDateTime = row.DownloadDateTime;
                loggerVersion = row.LoggerVersion;
                return true;
            }
        }

        /// <summary>
        /// Speichert die Informationen vom Logger zu einer Messreihe.
        /// </summary>
        /// <returns>Liefert den Wert des Primärschlüssel zurück.</returns>
        public ulong InsertRecordInfo(ulong recordID, byte recordStopInfo, DateTime downloadDateTime, Version loggerVersion)
        {
            // The row is inserted as given, and the returned row carries the new ID.
            RecordInfoRow row = new RecordInfoRow();
            row.RecordID = recordID;
            row.RecordStopInfo = recordStopInfo;
            row.DownloadDateTime = downloadDateTime;
            row.LoggerVersion = loggerVersion;
            row = RecordInfoTable.Insert(row);
            return row.ID;
        }

        /// <summary>
        /// Speichert die Informationen vom Logger zu einer Messreihe.
        /// </summary>
        /// <param name="row">Ein Datensatz des Datentyps <see cref="TELTAVIO.Data.V3.TELTAVIODataAdapter.InitRecordInfoColums"/>.</param>
        /// <returns>Liefert den Wert des Primärschlüssel zurück.</returns>
        public ulong InsertRecordInfo(DataRow row)
        {
            // The version text is parsed with new Version(string), which throws on malformed text;
            // the other values must be boxed as ulong, byte and DateTime.
            Version loggerVersion = new Version((string)row[ColumnName_RecordInfo_LoggerVersion]);
            return InsertRecordInfo((ulong)row[ColumnName_RecordInfo_RecordID], (byte)row[ColumnName_RecordInfo_RecordStopInfo],
                (DateTime)row[ColumnName_RecordInfo_DownloadDateTime], loggerVersion);
        }

        /// <summary>
        /// Füllt den angegebenen Datensatz mit allen Informationen vom Logger zu den Messreihen.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="initColumns">Falls true wird der angegebene Datensatz mit den Spalten initialisiert.</param>
        public void FillRecordInfo(DataTable dt, bool initColumns)
        {
            IsOpenValidation();
            if (initColumns)
            {
                InitRecordInfoColums(dt);
            }
            // SelectRaw with int.MaxValue and no position reads every info row into one list; each
            // entry is cast to RecordInfoRow.
            IList<IDataRow> list = RecordInfoTable.SelectRaw(int.MaxValue, null);
            foreach (IDataRow data in list)
            {
                RecordInfoRow info = (RecordInfoRow)data;
                DataRow row = dt.NewRow();
                row[ColumnName_RecordInfo_ID] = info.ID;
                row[ColumnName_RecordInfo_RecordID] = info.RecordID;
                row[ColumnName_RecordInfo_RecordStopInfo] = info.RecordStopInfo;
                row[ColumnName_RecordInfo_DownloadDateTime] = info.DownloadDateTime;
                row[ColumnName_RecordInfo_LoggerVersion] = info.LoggerVersion.ToString();
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Füllt den angegebenen Datensatz mit den Informationen vom Logger zu der angegebenen Messreihe.
        /// </summary>
        /// <param name="dt">ByRef zurückgelieferter Datensatz.</param>
        /// <param name="recordID">Primärschlüssel der Messreihe.</param>
        /// <param name="initColumns">Falls true wird der angegebene Datensatz mit den Spalten initialisiert.</param>
        public void FillRecordInfo(DataTable dt, ulong recordID, bool initColumns)
        {
            IsOpenValidation();
            ulong id;
            byte recordStopInfo;
            DateTime downloadDateTime;
            Version loggerVersion;

            if (initColumns)
            {
                InitRecordInfoColums(dt);
            }
            // No row is added when the record has no info. The RecordID column gets the argument,
            // which matches the stored value the lookup was made with.
            if (SelectRecordInfo(recordID, out id, out recordStopInfo, out downloadDateTime, out loggerVersion))
            {
                DataRow row = dt.NewRow();
                row[ColumnName_RecordInfo_ID] = id;
                row[ColumnName_RecordInfo_RecordID] = recordID;
                row[ColumnName_RecordInfo_RecordStopInfo] = recordStopInfo;
                row[ColumnName_RecordInfo_DownloadDateTime] = downloadDateTime;
                row[ColumnName_RecordInfo_LoggerVersion] = loggerVersion.ToString();
                dt.Rows.Add(row);
            }
        }
        #endregion

		#region Validation
		/// <summary>
		/// Prüft ob eine Verbindung geöffnet ist.
		/// Ist keine Verbindung geöffnet, wird eine InvalidOperationException Fehler ausgelöst.
		/// </summary>
		protected virtual void IsOpenValidation()
		{
			// Guard used by most readers and inserts; it tests only the flag, not whether the
			// table objects are set.
			if(!IsOpen)
			{
				throw new InvalidOperationException("Es ist keine Verbindung geöffnet.");
			}
		}

		/// <summary>
		/// Prüft die Datensatz Validität.
		/// Ist ein Feld zu lang, wird eine ArgumentOutOfRangeException Fehler ausgelöst.
		/// </summary>
		/// <param name="row">Datensatz des Datenloggers.</param>
		protected virtual void DataLoggerInfoRowValidation(DataLoggerInfoRow row)
		{
            // Limits: serial number at most 6 characters; description, company, street and
            // location at most 49; zip code at most 14; phone at most 29. A 50-character
            // description fails because the test is ">=". A null field throws
            // NullReferenceException at Length.
            const int MAX_IDENTIFIER_LENGTH = 50;

			if(row.SerialNumber.Length > 6)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_DataLoggerInfo_SerialNumber, row.SerialNumber, string.Format("Die Seriennummer darf maximal aus {0} Nummern bestehen.", 6));
			}
			if(row.Description.Length >= MAX_IDENTIFIER_LENGTH)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Description, row.Description, string.Format("Die Beschreibung darf maximal aus {0} Zeichen bestehen.", MAX_IDENTIFIER_LENGTH - 1));
			}
            if (row.Company.Length >= MAX_IDENTIFIER_LENGTH)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Company, row.Company, string.Format("Die Company darf maximal aus {0} Zeichen bestehen.", MAX_IDENTIFIER_LENGTH - 1));
			}
            if (row.Street.Length >= MAX_IDENTIFIER_LENGTH)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Street, row.Street, string.Format("Die Street darf maximal aus {0} Zeichen bestehen.", MAX_IDENTIFIER_LENGTH - 1));
			}
            if (row.Location.Length >= MAX_IDENTIFIER_LENGTH)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Location, row.Location, string.Format("Die Street darf maximal aus {0} Zeichen bestehen.", MAX_IDENTIFIER_LENGTH - 1));
			}
            if (row.ZipCode.Length >= 15)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_DataLoggerInfo_ZipCode, row.ZipCode, string.Format("Die ZipCode darf maximal aus {0} Zeichen bestehen.", 14));
			}
			if(row.Phone.Length >= 30)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Phone, row.Phone, string.Format("Die Phone darf maximal aus {0} Zeichen bestehen.", 29));
			}
		}

		/// <summary>
		/// Prüft ob die angegebene Messreihe existiert.
		/// Existiert der Datensatz nicht, wird eine InvalidOperationException Fehler ausgelöst.
		/// </summary>
		/// <param name="recordID">Primärschlüssel der Messreihe.</param>
		protected virtual void RecordExisValidation(ulong recordID)
		{
			// The first check of an ID costs a SelectOneRecord; after that the ID is in
			// StoredRecordIDs and only the list is searched, linearly. The elapsed time is written
			// to Debug output on every call.
			DateTime dt = DateTime.Now;
            if (!StoredRecordIDs.Contains(recordID))
            {
                if (SelectOneRecord(recordID) == null)
                {
                    throw new InvalidOperationException(string.Format("Es existiert keine Meßreihe mit den Primärschlüssel {0}.", recordID));
                }
                StoredRecordIDs.Add(recordID);
            }
			TimeSpan span = DateTime.Now - dt;
			Debug.WriteLine(string.Format("TELTAVIODataAdapter.RecordExisValidation Laufzeit: {0} ms", span.TotalMilliseconds));
		}

		/// <summary>
		/// Prüft die Datensatz Validität.
		/// Ist der Messungname zu lang, wird eine ArgumentOutOfRangeException Fehler ausgelöst.
		/// </summary>
		/// <param name="row">Datensatz der Messreihe.</param>
		protected virtual void RecordRowValidation(RecordRow row)
		{
			// Names of up to 50 characters pass, the same limit as MaxLength 50 of the record name
			// column.
			if(row.MesurementName.Length > 50)
			{
				throw new ArgumentOutOfRangeException(TELTAVIODataAdapter.ColumnName_Record_MesurementName, row.MesurementName.Length, "Maximale Länge für den Messungnamen überschritten.");
			}
		}
		#endregion

		#region Datatable helper functions
		/// <summary>
        /// Initialisiert den angegebenen Datensatz so wie er von der Funktion <see cref="TELTAVIODataAdapter.FillDataLoggerInfo"/> zurückgeliefert wird.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> sein.</remarks>
        public static void InitDataLoggerInfoColums(System.Data.DataTable dt)
        {
            // Rows.Clear, Clear and Columns.Clear leave dt with no rows and no columns, so the
            // helper works on a reused table. The ID column is unique, so two rows with the same
            // ID in one table make Rows.Add throw.
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            DataColumn col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_SerialNumber;
            // DataTable enforces MaxLength: setting a longer string throws ArgumentException. The
            // validation limits are one below most of these (49 for 50), except the serial number,
            // which allows 6 in both.
            col.MaxLength = 6;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Description;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Company;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Street;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_ZipCode;
            col.MaxLength = 15;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Location;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Phone;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_DeviceType;
            // The device type column holds the text compared against "PDL" and "HyDatLog" by the
            // methods that pick a measurement table.
            col.MaxLength = 20;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_DataLoggerInfo_FirmwareVersion;
            col.Unique = false;
            col.AllowDBNull = false;
            col.MaxLength = 50;
            dt.Columns.Add(col);
        }

		/// <summary>
        /// Initialisiert den angegebenen Datensatz so wie er von der Funktion <see cref="TELTAVIODataAdapter.FillRecords"/>
		/// zurückgeliefert wird.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> sein.</remarks>
		public static void InitRecordColums(System.Data.DataTable dt)
		{
			dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            // Record schema: every column is required except TotalFlow, and Record_ID is unique
            // within one table.
            DataColumn col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_DataLoggerInfoID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_MesurementName;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_StartTime;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_StopTime;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt32);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_Interval;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_MeasureCount;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Byte);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_MeasureInputs;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

			col = new DataColumn();
            // TotalFlow is float and nullable; the DataRow overloads turn DBNull into a null
            // float?.
            col.DataType = typeof(float);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Record_TotalFlow;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);
		}

        /// <summary>
        /// Initialisiert den angegebenen Datensatz so wie er von der Funktion <see cref="TELTAVIODataAdapter.FillRecordInfo"/>
        /// zurückgeliefert wird.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> sein.</remarks>
        public static void InitRecordInfoColums(System.Data.DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            // Record info schema; LoggerVersion holds Version text of at most 30 characters,
            // parsed back by InsertRecordInfo(DataRow).
            DataColumn col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = ColumnName_RecordInfo_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = ColumnName_RecordInfo_RecordID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Byte);
            col.ColumnName = ColumnName_RecordInfo_RecordStopInfo;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_RecordInfo_DownloadDateTime;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_RecordInfo_LoggerVersion;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);
        }

		/// <summary>
		/// Initialisiert den angegebenen Datensatz so wie er von der Funktion <see cref="TELTAVIODataAdapter.FillPreDatLogMeasurements"/>
		/// zurückgeliefert wird.
		/// </summary>
		/// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
		/// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> sein.</remarks>
		public static void InitPreDatLogMeasurementsColums(System.Data.DataTable dt)
		{
			dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            // PDL schema: four required key columns, then three nullable channels.
            DataColumn col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_RecordID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Number;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Stamp;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Preasure;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Temperature;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            // Pulse is UInt32, matching the unbox in InsertPreDatLogMeasurement(DataRow).
            col.DataType = typeof(UInt32);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Pulse;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);
		}

        /// <summary>
        /// Initialisiert den angegebenen Datensatz so wie er von der Funktion <see cref="TELTAVIODataAdapter.FillHyDatLogMeasurements"/>
        /// zurückgeliefert wird.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> sein.</remarks>
        public static void InitHyDatLogMeasurementsColums(System.Data.DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            // HyDatLog schema: the same four key columns, then four nullable float channels.
            DataColumn col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_RecordID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Number;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Stamp;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Preasure;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Flow;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            // Turbidity and Conductivity are nullable, so rows read from the V2 table can carry
            // DBNull here.
            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Turbidity;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(float);
            col.ColumnName = TELTAVIODataAdapter.ColumnName_Measure_Conductivity;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);
        }

        /// <summary>
        /// Initialisiert den angegebenen Datensatz so wie er von der Funktion <see cref="TELTAVIODataAdapter.FillGPGGAData"/>
        /// zurückgeliefert wird.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> sein.</remarks>
        public static void InitHyDatLogGPSColums(System.Data.DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            // GPS schema: RecordID is the unique column here while ID is not, so a filled table
            // holds at most one GPS row per record, matching the rule in InsertGPSData.
            DataColumn col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = ColumnName_HyDatLogGPS_ID;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = ColumnName_HyDatLogGPS_RecordID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            // Every fix column allows DBNull in the table, but InsertGPSData(DataRow) accepts
            // DBNull only in the two DGPSRef columns.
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
            col.DataType = typeof(Char);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_LatitudeOrientation;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            // The CV Grad and Minutes columns are double, unlike the float raw latitude and
            // longitude.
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
            col.DataType = typeof(Char);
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
            col.DataType = typeof(Byte);
            col.ColumnName = ColumnName_HyDatLogGPS_Start_Quality;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Byte);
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
            col.DataType = typeof(Char);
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
            col.DataType = typeof(Char);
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
            col.DataType = typeof(UInt16);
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
            col.DataType = typeof(Char);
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
            col.DataType = typeof(Char);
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
            col.DataType = typeof(Byte);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_Quality;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Byte);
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
            col.DataType = typeof(Char);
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
            col.DataType = typeof(Char);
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
            col.DataType = typeof(UInt16);
            col.ColumnName = ColumnName_HyDatLogGPS_Stop_DGPSRef;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);
        }

        /// <summary>
        /// Initialisiert den angegebenen Datensatz so wie er von der Funktion <see cref="TELTAVIODataAdapter.SelectHydrantReport"/>
        /// zurückgeliefert wird.
        /// </summary>
        /// <param name="dt">Ein byRef zurückgelieferter Datensatz</param>
        /// <remarks>Der Datensatz muss vom Typ <see cref="System.Data.DataTable"/> sein.</remarks>
        public static void InitHydrantReportColums(System.Data.DataTable dt)
        {
            dt.Rows.Clear();
            dt.Clear();
            dt.Columns.Clear();

            // Hydrant schema: both the report ID and RecordID are unique, so one table holds at
            // most one report per record.
            DataColumn col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = ColumnName_HydrantReport_ID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt64);
            col.ColumnName = ColumnName_HydrantReport_RecordID;
            col.Unique = true;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_TheDistrict;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_Street;
            col.MaxLength = 50;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_CustomerHint;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_ValvesNo;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_PlumbingFixtures;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_Manufacturer;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_Material;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_PN;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_DN;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_OverallLength;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_LineDimension;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Byte);
            col.ColumnName = ColumnName_HydrantReport_SpecialFunction;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_SpecialFunction_VentNo;
            col.MaxLength = 20;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_SpecialFunction_FlushNo;
            col.MaxLength = 20;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            // The three date columns are the only nullable ones; SelectHydrantReport writes DBNull
            // into them for missing dates.
            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_HydrantReport_InstallationDate;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_HydrantReport_DateDecommissioning;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_NextTest;
            col.MaxLength = 20;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt16);
            col.ColumnName = ColumnName_HydrantReport_Underfloor;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt16);
            col.ColumnName = ColumnName_HydrantReport_AboveFloor;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_Defect;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(Int16);
            col.ColumnName = ColumnName_HydrantReport_TestCycle;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_WrittenReportOfDefectsNo;
            col.MaxLength = 20;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_WrittenIncidentReportNo;
            col.MaxLength = 20;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(UInt16);
            col.ColumnName = ColumnName_HydrantReport_OtherSteps;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(DateTime);
            col.ColumnName = ColumnName_HydrantReport_CheckAtDate;
            col.Unique = false;
            col.AllowDBNull = true;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_TesterName;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_VisaStamp;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_FittingDescription1;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);

            col = new DataColumn();
            col.DataType = typeof(string);
            col.ColumnName = ColumnName_HydrantReport_FittingDescription2;
            col.MaxLength = 30;
            col.Unique = false;
            col.AllowDBNull = false;
            dt.Columns.Add(col);
        }
        #endregion
    }
}
