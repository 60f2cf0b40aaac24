/*
 * Reads the header data of every recording stored on a connected data logger into a DataTable on a
 * worker thread. The static Run method is the thread body and receives the action instance as its
 * argument. If no logger info key was set, Run first gets one by running a DownloadDataLoggerInfo
 * task synchronously through LoadDataLoggerInfoID. It then reads each record's name, interval,
 * start and stop time, measure count, inputs and, for HyDatLog devices, total flow, trying each
 * record up to three times. Begin, progress and end events are raised on the instance, and the
 * table, success flag and last exception are left in its properties for the caller.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Data;

using TELTAVIO.Data;
using TELTAVIO.Data.V3;
using TELTAVIO.Devices;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Download allen Daten für die Datalogger Tabelle von einem angeschlossenen Gerät.
    /// </summary>
    public class DownloadRecordInfo : BaseAction
    {
        /// <summary>
        /// Result of the last run: reset to null when a run starts and set again only when the run
        /// ends, either fully or with the rows read before a failure.
        /// </summary>
        private DataTable pRecordsTable;
        /// <summary>
        /// Only passed on to the DownloadDataLoggerInfo task when the logger info key has to be
        /// looked up or created.
        /// </summary>
        private TELTAVIODataAdapter pDataAdapter;

        /// <summary>
        /// Der Primärschlüssel eines verwandten Datensatzes.
        /// </summary>
        private ulong? pDatatLoggerInfoID = null;

        #region Properties

        /// <summary>
        /// Ruft die Datentabelle des Datenloggers ab bzw. legt diese fest.
        /// </summary>
        /// <value></value>
        public DataTable RecordsTable
        {
            get
            {
                return pRecordsTable;
            }

            set
            {
                pRecordsTable = value;
            }
        }

        /// <summary>
        /// Ruft die Datenbankverbindung ab bzw. legt diese fest.
        /// </summary>
        /// <value></value>
        public TELTAVIODataAdapter DataAdapter
        {
            get
            {
                return pDataAdapter;
            }

            set
            {
                pDataAdapter = value;
            }
        }

        /// <summary>
        /// Only passed on to the DownloadDataLoggerInfo task; the record download itself does not
        /// read it.
        /// </summary>
        private DataLoggerInfo pDataLoggerInfo = null;
        public DataLoggerInfo DataLoggerInfo
        {
            get
            {
                return pDataLoggerInfo;
            }
            set
            {
                pDataLoggerInfo = value;
            }
        }
        /// <summary>
        /// Der Primärschlüssel eines verwandten Datensatzes.
        /// </summary>
        public ulong? DataLoggerInfoID
        {
            get
            {
                ulong? value = null;

                // The key is read on the worker thread while a caller may set it; reads and writes
                // of a nullable ulong are not guaranteed atomic, so both sides lock on the shared
                // syncRoot.
                lock (this.syncRoot)
                {
                    value = this.pDatatLoggerInfoID;
                }

                return value;
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.pDatatLoggerInfoID = value;
                }
            }
        }

        #endregion // Enf Properties

        #region Constructor

        /// <summary>
        /// Erstellt eine neue Instanz von DownloadRecordInfo.
        /// </summary>
        public DownloadRecordInfo()
        {
            // Before starting, the caller must set the base class's DataLogger and either
            // DataLoggerInfoID or the adapter and info that the key lookup needs.
            this.RecordsTable = null;
            this.DataLoggerInfo = null;
            this.DataAdapter = null;
        }

        #endregion // Enf Constructor

        #region Thread

        /// <summary>
        /// Erstellt den Thread, der die Aufzeichnungsdaten lädt.
        /// </summary>
        protected override Thread CreateThread()
        {
            // Run is static and casts its argument to DownloadRecordInfo, so this thread must be
            // started with the action instance as its parameter.
            return new Thread(
                new ParameterizedThreadStart(DownloadRecordInfo.Run));
        }

        /// <summary>
        /// Lädt die Daten aller Aufzeichnungen vom Datenlogger in eine Tabelle.
        /// </summary>
        private static void Run(object args)
        {
            DownloadRecordInfo _this = null;

            DataTable dtRecords = null;

            Debug.WriteLine("[DownloadRecordInfo.Run] Begin");

            try
            {
                // Result state is cleared first so that nothing from an earlier run on this
                // instance survives into this one.
                _this = (DownloadRecordInfo)args;
                _this.IsRunning = true;
                _this.RunCounter += 1;
                _this.IsSuccess = false;
                _this.RecordsTable = null;

                // The device and the key are read once here, so changing the properties while the
                // thread runs has no effect on this run.
                DataLoggerDevice device = _this.DataLogger;
                ulong? dataLoggerInfoID = _this.DataLoggerInfoID;

                _this.OnBeginProcessing(EventArgs.Empty);

                // Prüfen, ob der Universale Primärschlüssel vorhanden ist. Wenn
                // er null ist, dann wird eine Datensatz mit den Daten des Datenloggers
                // erstellt.
                if (dataLoggerInfoID == null )
                {
                    // The key found here stays local to this run and is not written back to
                    // DataLoggerInfoID, so the next run looks it up again.
                    dataLoggerInfoID = LoadDataLoggerInfoID(_this);
                }

                if (dataLoggerInfoID == null)
                {
                    // Caught by the outer handler below, which stores it in LastException; no
                    // table is published because no rows exist yet.
                    throw new InvalidOperationException(
                        "Der Primärschlüssel für die Datenlogger Tabelle wurde nicht definiert.");
                }

                // Die letzte gelsene Exception wird zwischengespeichert, falls
                // nach N-maligen lesen des Datensatzes, etwas immer noch nicht funktioniert,
                // dann wird diese Exception geworfen.
                Exception lastException = null;

                // Anzahl der Leseversuche je Datensatz.
                int retries = 3;

                // Messwert Tabelle erstellen
                dtRecords = new DataTable();
                // Uses the same column setup as RecordPreviewPage.Initialize, so this table
                // matches the preview grid's schema.
                TELTAVIODataAdapter.InitRecordColums(dtRecords);

                // The count is read once; records are addressed by index 0 to count-1, and a count
                // of zero yields an empty table with IsSuccess true.
                uint recordCount = device.ReadRecordCount();

                // Daten übertragen
                for (uint record = 0; record < recordCount
                    && _this.DoStop == false; record++)
                {
                    bool doSuccess = false;

                    /// <summary>
                    /// Each attempt rereads every field of the record. The loop ends on the first
                    /// success, after three attempts, or when DoStop is set.
                    /// </summary>
                    for (int errorCounter = 0; errorCounter < retries
                        && doSuccess == false && _this.DoStop == false; errorCounter++)
                    {
                        Debug.WriteLine("[DownloadRecordInfo.Run] Lade Record " + record);

                        try
                        {
                            float? hydatlogTotalFlow = null;


                            // Short pauses separate the device reads: 10 ms before the first read
                            // of an attempt and 5 ms between the following ones.
                            Thread.Sleep(10);

                            string recordName = device.ReadRecordName(record);

                            Thread.Sleep(5);

                            uint interval = device.ReadRecordInterval(record);

                            Thread.Sleep(5);

                            DateTime startTime;
                            try
                            {
                                // A bad start time is not retried. The error is logged and a fixed
                                // fallback value is used, so one broken timestamp does not fail
                                // the whole record.
                                startTime =
                                    TELTAVIODateTime.ConvertToDateTime(device.ReadRecordStartTime(record));
                            }
                            catch (Exception ex)
                            {
                                SK.UserMessage.UserMessages.ErrorLog(
                                    "DownloadRecordInfo",
                                    "Ungültige Startzeit",
                                    ex);
                                // The fallback start lies one hour before the fallback stop time
                                // set below, so the record still has a positive duration.
                                startTime = new DateTime(2010, 1, 1, 12, 0, 0);

                            }

                            Thread.Sleep(5);

                            DateTime stopTime;
                            try
                            {
                                stopTime =
                                    TELTAVIODateTime.ConvertToDateTime(device.ReadRecordStopTime(record));
                            }
                            catch (Exception ex)
                            {
                                SK.UserMessage.UserMessages.ErrorLog(
                                    "DownloadRecordInfo",
                                    "Ungültige Stoppzeit",
                                    ex);
                                stopTime = new DateTime(2010, 1, 1, 13, 0, 0);
                            }
                            Thread.Sleep(5);

                            ulong measureCount = device.ReadRecordMeasureCount(record);

                            Thread.Sleep(5);

                            byte measureInputs = device.ReadMeasureInputs(record);

                            // Only HyDatLog devices are asked for total flow; for any other device
                            // hydatlogTotalFlow stays null and TotalFlow is stored as DBNull.
                            if (device is HyDatLog)
                            {
                                Thread.Sleep(5);

                                hydatlogTotalFlow =
                                    ((HyDatLog)device).ReadRecordTotalFlow(record);
                            }

                            lock (dtRecords.Rows.SyncRoot)
                            {
                                DataRow row = dtRecords.NewRow();

                                // The record index becomes Record_ID; AddToRecordChartWindow later
                                // reads it back with Convert.ToUInt64.
                                row["Record_ID"] = record;

                                row["DataLoggerInfoID"] = dataLoggerInfoID.Value;
                                row["MesurementName"] = recordName;
                                row["Interval"] = interval;
                                row["StartTime"] = startTime;
                                row["StopTime"] = stopTime;
                                row["MeasureCount"] = measureCount;
                                row["MeasureInputs"] = measureInputs;

                                if (hydatlogTotalFlow.HasValue)
                                {
                                    row["TotalFlow"] = hydatlogTotalFlow.Value;
                                }
                                else
                                {
                                    row["TotalFlow"] = DBNull.Value;
                                }

                                dtRecords.Rows.Add(row);
                            }

                            // Set only after the row was added. A failure in any earlier read
                            // leaves the table unchanged and starts the next attempt.
                            doSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            // Only the most recent failure is kept; it becomes the inner exception
                            // if all attempts fail.
                            lastException = ex;
                        }
                    }

                    // Wenn der Datensatz nach N-malw nicht geladen werden kann,
                    // so ist hier Ende im Gelände.
                    if (doSuccess == false)
                    {
                        // Also thrown when DoStop ends the retries before any attempt succeeded.
                        // In that case a stop during a failing record is reported as an error.
                        throw new DataLoggerException(
                            lastException,
                            "Es ist ein Fehler beim laden der Daten ausgetreten.");
                    }

                    // Zeigt den Fortschritt an.
                    _this.OnProcessing(
                        new ProcessStateEventArgs(record, recordCount));
                }

                // Also reached when DoStop ends the outer loop between records; the run then
                // counts as successful with only the records read so far.
                _this.IsSuccess = true;

                _this.RecordsTable = dtRecords;
            }
            catch (Exception ex)
            {
                _this.IsSuccess = false;

                // Es wurden bereits Datensätze verarbeitet, daher
                // müssen diese Beachtung finden.
                if (dtRecords != null && dtRecords.Rows.Count > 0)
                {
                    // Rows read before the failure are still published, although IsSuccess stays
                    // false.
                    _this.RecordsTable = dtRecords;
                }

                _this.LastException = ex;

                Debug.WriteLine("[DownloadRecordInfo.Run] Exception");
                Debug.WriteLine(string.Format("{0}", ex.ToString()));
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                if (_this != null)
                {
                    // Runs on both success and failure once the cast has succeeded, so listeners
                    // always see the end event before IsRunning turns false.
                    _this.OnEndProcessing(EventArgs.Empty);
                    _this.IsRunning = false;
                }
            }

            Debug.WriteLine("[DownloadRecordInfo.Run] Ende");
        }

        /// <summary>
        /// Bildet mit dem konkreten Datenlogger einen Datensatz in der Datalogger Tabelle, falls
        /// dort noch nicht vorhanden. Falls gefunden, wird die ID zurückgeliefert.
        /// </summary>
        /// <returns>Den Primärschlüssel des Datenloggers, in der Datalogger Tabelle.</returns>
        private static ulong? LoadDataLoggerInfoID(DownloadRecordInfo parent)
        {
            // Returns null when the nested task fails or yields no key; Run then throws
            // InvalidOperationException.
            ulong? value = null;
            DownloadDataLoggerInfo task = new DownloadDataLoggerInfo();
            task.DataAdapter = parent.DataAdapter;
            task.DataLogger = parent.DataLogger;
            task.DataLoggerInfo = parent.DataLoggerInfo;
            // Blocks this worker thread until the nested task has finished. Its result is
            // therefore available right after this call.
            task.StartWaitFinish();

            Debug.WriteLine(string.Format(
                "[DownloadMeasurements.Run] DataLoggerInfoID bilden. IsSuccess={0} value={1} ",
                task.IsSuccess, task.Result_DataLoggerInfoID));

            if (task.IsSuccess == false || task.Result_DataLoggerInfoID == null)
            {
                // Es wurde keine DataLoggerInfoID erstellt oder gefunden.
                return value;
            }

            value = task.Result_DataLoggerInfoID.Value;

            task = null;

            return value;
        }

        #endregion
    }
}
