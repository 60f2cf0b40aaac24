/*
 * Downloads every measurement series listed for a connected data logger into the database, on a
 * worker thread. Run first gets the logger's database ID through DownloadDataLoggerInfo, then gets
 * the series rows through DownloadRecordInfo; both are set up from this object's DataLogger,
 * DataAdapter and DataLoggerInfo. For each row it reads the measurements from the device and
 * stores them with DataAdapter.Insert. For HyDatLog loggers it also adds GPS and stop information,
 * depending on the firmware version. The inserted IDs appear in StoredRecordIDs only once every
 * row is handled, and series that were read only in part are kept and listed in
 * IncompleteDownloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TELTAVIO.Data.NMEA;
using TELTAVIO.Data.V3;
using TELTAVIO.Devices;
using SK.UserMessage;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Reports progress through a DownloadMeasurementsProgrssState handed to begin-processing
    /// listeners. Once end processing is raised, the outcome is in IsSuccess, LastException,
    /// StoredRecordIDs and IncompleteDownloads.
    /// </summary>
    public class DownloadMeasurements : BaseAction
    {
        /// <summary>
        /// Handed to both sub-actions in Run, so it has to be set before the action starts.
        /// </summary>
        private DataLoggerInfo dataLoggerInfo;
        /// <summary>
        /// Serves the logger ID lookup, the series lookup and every insert; Run calls it without a
        /// null check, so it must be set before start.
        /// </summary>
        private TELTAVIODataAdapter dataAdapter;
        private bool deleteRecordsAfterDownload;
        /// <summary>
        /// Emptied when a run starts and filled only after all series are processed.
        /// </summary>
        private ulong[] pStoredRecordIDs = new ulong[0];
        /// <summary>
        /// Series that only partly downloaded are collected here while their partial data is still
        /// stored. The list is cleared when a run starts.
        /// </summary>
        private LinkedList<IncompleateDownloadException> incompleteDownloads = new LinkedList<IncompleateDownloadException>();

        /// <summary>
        /// All settings start empty, so DataLoggerInfo and DataAdapter have to be assigned before
        /// the thread runs.
        /// </summary>
        public DownloadMeasurements()
        {
            this.DeleteRecordsAfterDownload = false;
            this.DataLoggerInfo = null;
            this.DataAdapter = null;
        }

        public DataLoggerInfo DataLoggerInfo
        {
            get { return this.dataLoggerInfo; }
            set { this.dataLoggerInfo = value; }
        }

        public TELTAVIODataAdapter DataAdapter
        {
            get { return this.dataAdapter; }
            set { this.dataAdapter = value; }
        }

        public bool DeleteRecordsAfterDownload
        {
            get { return this.deleteRecordsAfterDownload; }
            set { this.deleteRecordsAfterDownload = value; }
        }

        /// <summary>
        /// Guarded by syncRoot because the worker thread writes it at the start and end of Run
        /// while other threads may read it. The getter returns the stored array itself, not a copy.
        /// </summary>
        public ulong[] StoredRecordIDs
        {
            get
            {
                bool lockTaken = false;
                object lockObject = default;
                ulong[] result;
                try
                {
                    System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                    result = this.pStoredRecordIDs;
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(lockObject);
                }
                return result;
            }
            private set
            {
                bool lockTaken = false;
                object lockObject = default;
                try
                {
                    System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                    this.pStoredRecordIDs = value;
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Returns the live list, without taking syncRoot. Run clears it at start and appends to it
        /// while it works.
        /// </summary>
        public LinkedList<IncompleateDownloadException> IncompleteDownloads
        {
            get
            {
                return incompleteDownloads;
            }
        }

        /// <summary>
        /// The thread entry receives an object that Run casts back to DownloadMeasurements, so the
        /// thread must be started with this instance.
        /// </summary>
        protected override System.Threading.Thread CreateThread()
        {
            return new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(Run));
        }

        /// <summary>
        /// Status flags are reset before the begin event. The finally block always clears IsRunning
        /// and raises OnEndProcessing, including after the early returns, which leave IsSuccess
        /// false without setting LastException.
        /// </summary>
        private static void Run(object args)
        {
            DownloadMeasurements download = null;
            System.Diagnostics.Debug.WriteLine(@"[DownloadMeasurements.Run] Begin");
            try
            {
                download = (DownloadMeasurements)args;
                DataTable dataTable = null;
                ulong num = 0;
                ulong dataLoggerInfoId = ulong.MaxValue;
                // Collects the database IDs returned by Insert, in the order of the series rows.
                List<ulong> list = new List<ulong>();
                ZenveRex.ProgressStates.DownloadMeasurementsProgrssState state = new ZenveRex.ProgressStates.DownloadMeasurementsProgrssState();
                download.IsRunning = true;
                download.IsSuccess = false;
                download.StoredRecordIDs = new ulong[0];
                download.incompleteDownloads.Clear();
                // Listeners receive the same state object that NextStep, SetMaximumStep and
                // SetProgressStep advance below.
                download.OnBeginProcessingEx(new BeginProcessEventArgs(state));
                System.Diagnostics.Debug.WriteLine(@"[DownloadMeasurements.Run] Lade DataLoggerInfoID");
                DownloadDataLoggerInfo info = new DownloadDataLoggerInfo();
                info.DataAdapter = download.DataAdapter;
                info.DataLogger = download.DataLogger;
                info.DataLoggerInfo = download.DataLoggerInfo;
                state.ActualProgressStep.NextStep();
                // Only IsSuccess and Result_DataLoggerInfoID are read after this call. Without an
                // ID no series can be linked to the logger, so the run stops.
                info.StartWaitFinish();
                System.Diagnostics.Debug.WriteLine(string.Format("[DownloadMeasurements.Run] DataLoggerInfoID bilden. IsSuccess={0} value={1} ", info.IsSuccess, info.Result_DataLoggerInfoID));
                // Non-short-circuit OR; both sides are safe to evaluate.
                if (!info.IsSuccess | !info.Result_DataLoggerInfoID.HasValue)
                {
                    return;
                }
                dataLoggerInfoId = info.Result_DataLoggerInfoID.Value;
                info = null;
                System.Diagnostics.Debug.WriteLine(@"[DownloadMeasurements.Run] Lade Meßreihen");
                DownloadRecordInfo action = new DownloadRecordInfo();
                action.DataLogger = download.DataLogger;
                action.DataAdapter = download.DataAdapter;
                action.DataLoggerInfo = download.DataLoggerInfo;
                action.DataLoggerInfoID = new ulong?(dataLoggerInfoId);
                state.ActualProgressStep.NextStep();
                action.StartWaitFinish();
                System.Diagnostics.Debug.WriteLine(@"[DownloadMeasurements.Run] Meßreihen heruntergeladen. IsSuccess=" + action.IsSuccess);
                // Continues when the lookup succeeded, or when it failed but still returned rows.
                // For example, IsSuccess false with three rows still downloads those three.
                if (!action.IsSuccess && (action.RecordsTable == null || action.RecordsTable.Rows.Count == 0))
                {
                    return;
                }
                dataTable = action.RecordsTable;
                action = null;
                System.Diagnostics.Debug.WriteLine(@"[DownloadMeasurements.Run] Lade Messungen");
                ulong num3 = 0UL;
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // The cast unboxes, so MeasureCount must hold ulong values. The sum sets the
                    // progress range: series of 100 and 250 measurements give a maximum of 350.
                    num3 += (ulong)dataRow["MeasureCount"];
                }
                state.SetMaximumStep("DownloadMeasurements", (float)num3);
                // PreDatLog loggers at or above DirectMemorySupportVersion report under the
                // DownloadMeasurementData step. Every other logger reports under
                // DownloadMeasurements, the step whose maximum was just set.
                if ((download.DataLogger is PreDatLog)&&(VersionEx.Compare (download.DataLogger.FirmwareVersion,PreDatlogConst.SupportVersion.DirectMemorySupportVersion)>=0) )
                    state.SetProgressStep ("DownloadMeasurementData");
                else
                    state.SetProgressStep("DownloadMeasurements");
                foreach (DataRow rowElement in dataTable.Rows)
                {
                    DataLoggerMeasurement[] loggerMeasurement = null;
                    try
                    {
                        // Record_ID is converted rather than unboxed, so any numeric column type
                        // within UInt32 range works. Any other exception leaves the loop and fails
                        // the whole run; series already inserted stay in the database, but
                        // StoredRecordIDs stays empty.
                        loggerMeasurement = download.DataLogger.ReadMeasurements(Convert.ToUInt32(rowElement["Record_ID"]), state);
                    }
                    catch (IncompleateDownloadException ex)
                    {
                        // The partial measurements are still stored below, and the exception is
                        // kept so callers can tell the run was partial.
                        download.incompleteDownloads.AddLast(ex);
                        loggerMeasurement = ex.IncompleteMeasurements;
                    }
                    // Adds a 20 ms pause per series, so 50 series add one second to the run.
                    System.Threading.Thread.Sleep(20);
                    // A null result stores nothing and adds no ID for this row.
                    if (loggerMeasurement != null)
                    {
                        float? totalFlow;
                        // A DBNull TotalFlow becomes a null float. Any other value must be a boxed
                        // float for the unboxing cast below.
                        if (rowElement["TotalFlow"] is DBNull)
                        {
                            totalFlow = null;
                        }
                        else
                        {
                            totalFlow = new float?((float)rowElement["TotalFlow"]);
                        }
                        // Interval and MeasureInputs are unboxed as well, so those columns must
                        // hold uint and byte. The returned ID keys the GPS and record info rows
                        // stored below.
                        ulong insertedRecordId = download.DataAdapter.Insert(dataLoggerInfoId, (string)rowElement["MesurementName"], (DateTime)rowElement["StartTime"], (DateTime)rowElement["StopTime"], (uint)rowElement["Interval"], (byte)rowElement["MeasureInputs"], totalFlow, loggerMeasurement);
                        if (download.DataLogger is HyDatLog){
                            // GPS is read only for firmware at or above the GPS version. Read
                            // errors are logged and leave the strings empty instead of failing the
                            // series.
                            if (VersionEx.Compare (download.DataLogger.FirmwareVersion,HyDatlogConst.SupportVersion.GPS)>=0){
                                string gpStart = string.Empty;
                                string gpsStop = string.Empty;
                                System.Diagnostics.Debug.WriteLine("[DownloadMeasurements] GPS wird unterstützt.");
                                try{
                                gpStart = ((HyDatLog)download.DataLogger).ReadStartGPGGA (Convert.ToUInt32( rowElement["Record_ID"]));
                                gpsStop = ((HyDatLog)download.DataLogger).ReadStopGPGGA (Convert.ToUInt32( rowElement["Record_ID"]));
                                }catch(Exception ex){
                                    System.Diagnostics.Debug.WriteLine( string.Format("[DownloadMeasurements] Fehler beim laden der GPS Daten.\r\n{0}",ex.ToString ()));
                                    UserMessages.ErrorLog("DownloadMeasurements", "Fehler beim laden der GPS-Daten.", ex);
                                }
                                // Stored when at least one of the two strings has text, and an
                                // empty one is still wrapped in GPGGAData. Storage errors are only
                                // logged.
                                if (!string.IsNullOrEmpty (gpStart) || !string.IsNullOrEmpty (gpsStop)){
                                    
                                    try{
                                    download.DataAdapter.InsertGPSData (insertedRecordId, new GPGGAData (gpStart), new GPGGAData (gpsStop));
                                }catch(Exception ex){
                                    System.Diagnostics.Debug.WriteLine ( string.Format("[DownloadMeasurements] Fehler beim speichern der GPS-Daten in die Datenbank.\r\n{0}",ex.ToString ()));
                                    UserMessages.ErrorLog  ("DownloadMeasurements", "Fehler beim speichern der GPS-Daten in die Datenbank.", ex);
                                }
                                }
                            }
                            
                            // Firmware at or above SupportRecordStopInfo reads the stop byte from
                            // the device. The logger must then be a HyDatLogV2, otherwise the cast
                            // throws into the catch below.
                            if (VersionEx.Compare (download.DataLogger.FirmwareVersion,HyDatlogConst.SupportVersion.SupportRecordStopInfo)>=0){
                                System.Diagnostics.Debug.WriteLine( "[DownloadSelectedMeasurements] Messreihen Informationen werden unterstützt.");
                                try{
                                    Version version = download.DataLogger.FirmwareVersion;
                                    uint recordID = Convert.ToUInt32(  rowElement["Record_ID"]);
                                    byte recInfo = ((HyDatLogV2)download.DataLogger).ReadRecordStopInfo(recordID);
                                    download.DataAdapter.InsertRecordInfo ( insertedRecordId,recInfo, DateTime.Now,version);
                                    System.Diagnostics.Debug.WriteLine ( string.Format("[DownloadSelectedMeasurements] RecordStopInfo={0} für Messreihe = {1}",recInfo,insertedRecordId));
                                }catch(Exception ex){
                                    System.Diagnostics.Debug.WriteLine ( string.Format("[DownloadSelectedMeasurements] Fehler beim speichern der Messreihen Information.\r\n{0}", ex.ToString ()));
                                    UserMessages.ErrorLog  ("DownloadSelectedMeasurements", "Fehler beim speichern der Messreihen Information.", ex);
                                }
                            }else{
                                // Older firmware still gets a record info row, holding stop info
                                // 0, the current time and the firmware version.
                                try{
                                    Version version = download.DataLogger.FirmwareVersion;
                                    uint recordID = Convert.ToUInt32(  rowElement["Record_ID"]);
                                    byte recInfo = 0;
                                    download.DataAdapter.InsertRecordInfo ( insertedRecordId,recInfo, DateTime.Now,version);
                                }catch(Exception ex){
                                    System.Diagnostics.Debug.WriteLine ( string.Format("[DownloadSelectedMeasurements] Fehler beim speichern der Messreihen Information.\r\n{0}", ex.ToString ()));
                                    UserMessages.ErrorLog  ("DownloadSelectedMeasurements", "Fehler beim speichern der Messreihen Information.", ex);
                                }
                            }	
                        }
                        // The ID is kept even when GPS or record info failed, because those errors
                        // are only logged.
                        list.Add (insertedRecordId);
                    }
                    num += 1;
                }
                // Reached only after every row is processed, so a failed run never publishes IDs.
                download.StoredRecordIDs = list.ToArray();
                download.IsSuccess = true;
            }
            catch (Exception delat)
            {
                // Unexpected errors end here, with IsSuccess false and the exception in
                // LastException.
                download.IsSuccess = false;
                System.Diagnostics.Debug.WriteLine(delat.ToString());
                download.LastException = delat;
            }
            finally
            {
                System.Diagnostics.Debug.WriteLine(@"[DownloadMeasurements.Run] OnEndProcessing");
                if (download != null)
                {
                    // IsRunning is cleared before OnEndProcessing fires, so end listeners already
                    // see the action as stopped.
                    download.IsRunning = false;
                    download.OnEndProcessing(EventArgs.Empty);
                }
            }
            System.Diagnostics.Debug.WriteLine(@"[DownloadMeasurements.Run] Ende");
        }
    }
}
