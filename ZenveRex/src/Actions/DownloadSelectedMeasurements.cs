/*
 * Downloads the measurement series chosen in SelectedRecords from a data logger and stores each
 * one through the data adapter. Run first runs a nested DownloadDataLoggerInfo with the same
 * adapter, logger and DataLoggerInfo to obtain the logger's database ID, and ends without success
 * if that fails. It then reads each selected row's measurements, keeping partial data from
 * IncompleateDownloadException, and inserts them with the row's metadata. For HyDatLog devices it
 * also adds GPS and record-stop data, depending on the firmware. The inserted IDs are published
 * through StoredRecordIDs only after all rows are done, and both arrays are swapped under
 * syncRoot.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Data;

using TELTAVIO.Devices;
using TELTAVIO.Data.V3;
using TELTAVIO.Data.NMEA;
using ZenveRex.ProgressStates;
using System.Linq;
using SK.UserMessage;

namespace ZenveRex.Actions
{
    /// <summary>
    ///  Klasse für Aktion des downloads der Daten.
    /// </summary>
    public class DownloadSelectedMeasurements : BaseAction
    {
        /// <summary>
        /// Referenz auf die interne Datenlogger-Identifikation
        /// </summary>
        private DataLoggerInfo fDataLoggerInfo;

        /// <summary>
        /// Die Eigenschaft bezieht sich auf den MR Recon Eintrag des jeweiligen Datenloggers
        /// </summary>
        public DataLoggerInfo DataLoggerInfo
        {
            get { return fDataLoggerInfo; }
            set { fDataLoggerInfo = value; }
        }


        /// <summary>
        /// Referenz auf den TELTAVIO Datenadapter
        /// </summary>
        private TELTAVIODataAdapter fDataAdapter;

        /// <summary>
        /// Referenz auf den TELTAVIO Datenadapter
        /// </summary>
        public TELTAVIODataAdapter DataAdapter
        {
            get { return fDataAdapter; }
            set { fDataAdapter = value; }
        }


        /// <summary>
        /// Gibt an ob die Datensätze nach einem erfogreiche Download auf dem Datenlogger gelöscht werden sollen.
        /// </summary>
        private Boolean fDeleteRecordsAfterDownload;
        
        /// <summary>
        /// Gibt an ob die Datensätze nach einem erfogreiche Download auf dem Datenlogger gelöscht werden sollen.
        /// </summary>
        public Boolean DeleteRecordsAfterDownload
        {
            get { return fDeleteRecordsAfterDownload; }
            set { fDeleteRecordsAfterDownload = value; }
        }


        /// <summary>
        /// pSelectesRecords speichert die gewählten Messdatensätze die geladen werden sollen.
        /// </summary>
        private DataRow[] pSelectedRecords = new DataRow[0];

        /// <summary>
        /// Liefert die gewählten Messdatensätze die geladen werden sollen.
        /// </summary>
        public DataRow[] SelectedRecords
        {
            // The lock guards only the swap of the reference. Callers get the same array object,
            // not a copy, so editing its elements affects the stored selection.
            get
            {
                DataRow[] obj;
                lock (syncRoot)
                {
                    obj = pSelectedRecords;
                }
                return obj;
            }
            set
            {
                lock (syncRoot)
                {
                    pSelectedRecords = value;
                }
            }
        }

        /// <summary>
        /// Gibt die neu angelegten Measurement-Id's an
        /// </summary>
        private ulong[] pStoredRecordIDs = new ulong[0];

        /// <summary>
        /// Gibt die neu angelegten Measurement-Id's an
        /// </summary>
        public ulong[] StoredRecordIDs
        {
            get
            {
                ulong[] obj;
                lock (syncRoot)
                {
                    obj = pStoredRecordIDs;
                }
                return obj;
            }
            // Emptied when a run starts, set at the end of a fully successful run.
            private set
            {
                lock (syncRoot)
                {
                    pStoredRecordIDs = value;
                }
            }
        }

        /// <summary>
        /// Unvollständig geladene Messungen
        /// </summary>
        private LinkedList<IncompleateDownloadException> incompleteDownloads = new LinkedList<IncompleateDownloadException>();

        /// <summary>
        /// Unvollständig geladene Messungen
        /// </summary>
        public LinkedList<IncompleateDownloadException> IncompleteDownloads { get { return this.incompleteDownloads; } }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public DownloadSelectedMeasurements()
            : base()
        {
            // Defaults before a caller configures the action. DataAdapter and DataLoggerInfo must
            // be assigned before starting, because Run passes them to the nested action and uses
            // the adapter for every insert.
            this.DeleteRecordsAfterDownload = false;
            this.DataLoggerInfo = null;
            this.DataAdapter = null;
        }

        /// <summary>
        /// Erstellen des Thread-Objekts zum Aktualisieren
        /// </summary>
        /// <returns>Thread-Objekt zur Aktualisierung</returns>
        override protected Thread CreateThread()
        {
            // Run receives this action object as its argument and casts it back.
            return new Thread(Run);
        }

        /// <summary>
        /// Download der Daten
        /// </summary>
        /// <param name="args">butzhalter für das übergebene Aktions-Objekt</param>
        private static void Run(Object args)
        {
            Debug.WriteLine("[DownloadSelectedMeasurements.Run] Begin");

            DownloadSelectedMeasurements actual = null;

            try
            {
                UInt64 insertedMeasuermentCounter = 0;
                // Placeholder only; Run returns before using it unless the nested action supplies
                // a real ID.
                UInt64 DataLoggerInfoID = UInt32.MaxValue;


                // Used as the maximum of every OnProcessing call. The row loop reports fractions
                // from 0 up to just below 1 of it, and the final report sends 3 of 3.
                Double DataLoggerInfoProgressTime = 3.0;
                Double MeasureInfoProgressTime = 0.0;
                // Collects the ID of every row whose insert succeeded, in row order, for
                // StoredRecordIDs at the end.
                List<UInt64> successfulInsertedMeasurments = new List<UInt64>();

                // The same state object goes to the begin event and to every ReadMeasurements
                // call, so listeners holding it from the begin event can follow the step changes.
                DownloadMeasurementsProgrssState dataProgressState = new DownloadMeasurementsProgrssState();

                // Objektreferenz ermitteln
                actual = (DownloadSelectedMeasurements)args;

                actual.IsRunning = true;
                actual.IsSuccess = false;
                actual.StoredRecordIDs = new ulong[0];

                // die Liste der unvollständig geladenen Messwerte leeren
                actual.incompleteDownloads.Clear();

                actual.LastException = null;

                // Bearbeitung beginnen...
                actual.OnBeginProcessingEx(new BeginProcessEventArgs(dataProgressState)); 

                // A single snapshot of the selection. Assigning SelectedRecords during the run
                // does not change which rows are processed.
                DataRow[] selectedMeasureRecords = actual.SelectedRecords;

                #region DataLoggerInfoID
                // DataLoggerInfoID holen
                Debug.WriteLine("[DownloadSelectedMeasurements.Run] Lade DataLoggerInfoID");
                // Shares adapter, logger and DataLoggerInfo with this action. Its failure
                // conditions, such as a null DataLoggerInfo, therefore stop the whole download at
                // the check below.
                var downloadDataLoggerInfo = new DownloadDataLoggerInfo();

                downloadDataLoggerInfo.DataAdapter = actual.DataAdapter;
                downloadDataLoggerInfo.DataLogger = actual.DataLogger;
                downloadDataLoggerInfo.DataLoggerInfo = actual.DataLoggerInfo;

                // Advances the progress state once, for the logger-ID phase, before the nested
                // action runs.
                dataProgressState.ActualProgressStep.NextStep();

                // The nested action's IsSuccess and Result_DataLoggerInfoID are read right after
                // this call returns.
                downloadDataLoggerInfo.StartWaitFinish();
                Debug.WriteLine(String.Format("[DownloadSelectedMeasurements.Run] DataLoggerInfoID bilden. IsSuccess={0} value={1} ", downloadDataLoggerInfo.IsSuccess, downloadDataLoggerInfo.Result_DataLoggerInfoID));

                
                if (!(downloadDataLoggerInfo.IsSuccess && downloadDataLoggerInfo.Result_DataLoggerInfoID.HasValue))
                {
                    // Leaves with IsSuccess false and no exception; the finally block still
                    // raises OnEndProcessing.
                    return;
                }

                // From here on every insert is tied to this logger ID.
                DataLoggerInfoID = downloadDataLoggerInfo.Result_DataLoggerInfoID.Value;

                downloadDataLoggerInfo = null;
                #endregion

                UInt64 progressCounter = 0;

                #region Messungen-Download-Vorbereitung
                Debug.WriteLine("[DownloadSelectedMeasurements.Run] Lade Messungen");

                // DownloadProgress hochrechnen
                UInt64 measureCount = 0;

                foreach (var record in selectedMeasureRecords)
                {
                    // Unboxing needs the column to hold a boxed UInt64 exactly; any other type
                    // throws and ends the run in the outer catch. Example: rows with counts 100
                    // and 250 give a maximum of 350 for the DownloadMeasurements step.
                    measureCount += (UInt64)record["MeasureCount"];
                }

                dataProgressState.SetMaximumStep("DownloadMeasurements", measureCount);

                // A PreDatLog whose firmware is at least DirectMemorySupportVersion switches the
                // progress state to the DownloadMeasurementData step. Every other device stays on
                // DownloadMeasurements, whose maximum was just set.
                if ( (actual.DataLogger is PreDatLog) &&
                        TELTAVIO.Devices.VersionEx.Compare(actual.DataLogger.FirmwareVersion, PreDatlogConst.SupportVersion.DirectMemorySupportVersion) >= 0)
                {
                    dataProgressState.SetProgressStep("DownloadMeasurementData"); 
                }
                else
                {
                    dataProgressState.SetProgressStep("DownloadMeasurements");    
                }

                #endregion

                // einzelne Messungen laden
                foreach (var record in selectedMeasureRecords)
                {
                    DataLoggerMeasurement[] measurements = null;

                        try
                        {
                            // Convert.ToUInt32 accepts any numeric column type, unlike the direct
                            // casts used for the other columns.
                            measurements = actual.DataLogger.ReadMeasurements(Convert.ToUInt32(record["Record_ID"]),dataProgressState);
                        }
                        catch (IncompleateDownloadException ex)
                        {
                            // DownloadError sammeln & Teile der Messwerte verwenden
                            actual.incompleteDownloads.AddLast(ex);
                            // The exception is kept in IncompleteDownloads so callers can see
                            // which series are partial, and whatever data it carries is stored
                            // like a full download. If it carries none, the null check below skips
                            // the insert.
                            measurements = ex.IncompleteMeasurements;
                        }

                        // A 20 ms pause after each read, before the next device access.
                        System.Threading.Thread.Sleep(20);

                        if (measurements != null)
                        {
                            Nullable<float> totalFlow;
                            // A database null in TotalFlow becomes a null flow value, not zero.
                            if (record["TotalFlow"] is DBNull)
                            {
                                totalFlow = null;
                            }
                            else
                            {
                                // Unboxing requires the column to hold a float; a double value
                                // would throw here.
                                totalFlow = (float)record["TotalFlow"];
                            }


                            // The returned ID is what the GPS and record-info inserts below attach
                            // to, and it is the value collected for StoredRecordIDs.
                            UInt64 actualMeasurmentID =
                                actual.DataAdapter.Insert(
                                        DataLoggerInfoID,
                                        (String)record["MesurementName"],
                                        (DateTime)record["StartTime"],
                                        (DateTime)record["StopTime"],
                                        (UInt32)record["Interval"],
                                        (Byte)record["MeasureInputs"],
                                        totalFlow,
                                        measurements
                                );
                            
                             if(actual.DataLogger is HyDatLog)
                             {
                                 

                                 #region Read GPS-Data from HyDatlog

                                 // The negated check means the firmware version is equal to or
                                 // newer than the GPS support version.
                                 if (!(TELTAVIO.Devices.VersionEx.Compare(actual.DataLogger.FirmwareVersion, HyDatlogConst.SupportVersion.GPS) < 0))
                                 {

                                     String gpsStart = String.Empty;
                                     String gpsStop = String.Empty;
                                     Debug.WriteLine("[DownloadSelectedMeasurements] GPS wird unterstützt.");
                                     // A read failure is logged and the download continues. If the
                                     // start read throws, both strings stay empty; if only the
                                     // stop read throws, the start value is kept.
                                     try
                                     {
                                         gpsStart = ((HyDatLog)actual.DataLogger).ReadStartGPGGA(Convert.ToUInt32(record["Record_ID"]));
                                         gpsStop = ((HyDatLog)actual.DataLogger).ReadStopGPGGA(Convert.ToUInt32(record["Record_ID"]));
                                     }
                                     catch (Exception exc)
                                     {
                                         Debug.WriteLine(String.Format("[DownloadSelectedMeasurements] Fehler beim laden der GPS Daten.\r\n{0}", exc.ToString()));
                                         SK.UserMessage.UserMessages.ErrorLog("DownloadSelectedMeasurements", "Fehler beim laden der GPS-Daten.", exc);
                                     }

                                     // Stored when at least one position was read, so a GPGGAData
                                     // may be built from an empty string for the other one.
                                     if (!String.IsNullOrEmpty(gpsStart) || !String.IsNullOrEmpty(gpsStop))
                                     {
                                         try
                                         {
                                             actual.DataAdapter.InsertGPSData(actualMeasurmentID, new GPGGAData(gpsStart), new GPGGAData(gpsStop));
                                         }
                                         catch (Exception exc)
                                         {
                                             Debug.WriteLine(String.Format("[DownloadSelectedMeasurements] Fehler beim speichern der GPS-Daten in die Datenbank.\r\n{0}", exc.ToString()));
                                             SK.UserMessage.UserMessages.ErrorLog("DownloadSelectedMeasurements", "Fehler beim speichern der GPS-Daten in die Datenbank.", exc);
                                         }
                                     }
                                 }
                                #endregion

                                #region Record Stop Info (Hydatlog)
                                 // Firmware at or above SupportRecordStopInfo. The logger is then
                                 // cast to HyDatLogV2; if it is another HyDatLog type, the cast
                                 // throws and is logged like any other failure here.
                                 if (!(TELTAVIO.Devices.VersionEx.Compare(actual.DataLogger.FirmwareVersion, HyDatlogConst.SupportVersion.SupportRecordStopInfo) < 0))
                                 {
                                     Debug.WriteLine("[DownloadSelectedMeasurements] Messreihen Informationen werden unterstützt.");

                                     try
                                     {
                                         var f = actual.DataLogger.FirmwareVersion;
                                         var i = Convert.ToUInt32(record["Record_ID"]);
                                         var aT = ((HyDatLogV2)actual.DataLogger).ReadRecordStopInfo(i);
                                         actual.DataAdapter.InsertRecordInfo(actualMeasurmentID, aT, DateTime.Now, f);
                                         Debug.WriteLine(String.Format("[DownloadSelectedMeasurements] RecordStopInfo={0} für Messreihe = {1}", aT, actualMeasurmentID));
                                     }
                                     catch (Exception exc)
                                     {
                                         Debug.WriteLine(String.Format("[DownloadSelectedMeasurements] Fehler beim speichern der Messreihen Information.\r\n{0}", exc.ToString()));
                                         SK.UserMessage.UserMessages.ErrorLog("DownloadSelectedMeasurements", "Fehler beim speichern der Messreihen Information.", exc);
                                     }
                                 }
                                 else
                                 {
                                     // Older firmware still gets a record-info row, with a stop
                                     // value of 0, the current time and the firmware version.
                                     try
                                     {
                                         var f = actual.DataLogger.FirmwareVersion;
                                         var i = Convert.ToUInt32(record["Record_ID"]);
                                         var aT = (byte)0;
                                         actual.DataAdapter.InsertRecordInfo(actualMeasurmentID, aT, DateTime.Now, f);
                                     }
                                     catch (Exception exc)
                                     {
                                         Debug.WriteLine(String.Format("[DownloadSelectedMeasurements] Fehler beim speichern der Messreihen Information.\r\n{0}", exc.ToString()));
                                         SK.UserMessage.UserMessages.ErrorLog("DownloadSelectedMeasurements", "Fehler beim speichern der Messreihen Information.", exc);
                                     }
                                 }
                                 #endregion
                             }

                             // eingelesene Messung protokollieren
                             successfulInsertedMeasurments.Add(actualMeasurmentID);
                        }

                        // The value is progressCounter divided by the number of selected rows,
                        // against a maximum of 3. Example: with 4 rows the reports are 0, 0.25,
                        // 0.5 and 0.75 of 3. A row whose read yielded no data is still counted.
                        actual.OnProcessing(new ProcessStateEventArgs((MeasureInfoProgressTime + Convert.ToDouble(progressCounter) / Convert.ToDouble(selectedMeasureRecords.Length)), DataLoggerInfoProgressTime));
                        ++progressCounter;
                }

                // gespeicherte Measurement-ID-Auflistung bereitstellen
                actual.OnProcessing(new ProcessStateEventArgs(DataLoggerInfoProgressTime, DataLoggerInfoProgressTime));
                // Replaces the empty array set at the start. If an exception occurs mid-loop,
                // measurements already inserted stay in the database while StoredRecordIDs stays
                // empty.
                actual.StoredRecordIDs = successfulInsertedMeasurments.ToArray();
                // Aktion erfolgreich beendet
                actual.IsSuccess = true;
                
            }
            catch (Exception exc)
            {
                // Covers invalid column values, adapter errors and reads that throw anything other
                // than IncompleateDownloadException.
                actual.IsSuccess = false;
                Debug.WriteLine(exc.ToString());
                actual.LastException = exc;
            }
            finally
            {
                // IsRunning is cleared first, then 1500 ms pass before the end event is raised, so
                // polling callers see the action stopped before listeners are notified.
                Debug.WriteLine("[DownloadSelectedMeasurements.Run] OnEndProcessing");
                if (actual != null)
                {
                    actual.IsRunning = false;
                    System.Threading.Thread.Sleep(1500);
                    actual.OnEndProcessing(EventArgs.Empty);
                }
            }

            Debug.WriteLine("[DownloadSelectedMeasurements.Run] Ende");
        }
    }
}
