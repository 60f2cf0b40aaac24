/*
 * Runs a real-time measurement on a data logger in a worker thread, optionally storing each
 * reading in the database and raising an event for each reading it gets. Settings are set through
 * properties before the run and are locked while IsRunning is true. CreateThread hands Run to the
 * base action. Run copies the settings into locals, builds the input byte and calls Run_RTM.
 * Run_RTM polls the logger until StopMeasurement sets the shared volatile stop flag, then writes
 * the final stop time and count to the database record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;

using TELTAVIO.Gui;
using TELTAVIO.Devices;
using TELTAVIO.Data.V3;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Behandelt eine ualisierte Messung eines Dataloggers.
    /// </summary>
    public class RealTimeMeasurement : BaseAction
    {
        /// <summary>
        /// Backing delegate for the MeasurementReaded event; the event accessors replace it
        /// atomically and OnMeasurementReaded reads it once per raise.
        /// </summary>
        private MeasurementEventHandler measurementReadedHandler;

        public const string Key_DeviceName = "DeviceName";
        public const string Key_Company = "Company";
        public const string Key_Street = "Street";
        public const string Key_Loacation = "Location";
        public const string Key_ZipCode = "Executer";
        public const string Key_Phone = "Phone";
        public const string Key_Brightness = "Brightness";
        public const string Key_Contrast = "Contrast";
        public const string Key_LightingTime = "LightingTime";

        public const string Key_DateTime = "DateTime";

        /// <summary>
        /// Milliseconds Run_RTM sleeps before sending the start command to the logger.
        /// </summary>
        public const int CmdWaitTime = 10;

        private TELTAVIODataAdapter dataAdapter;
        /// <summary>
        /// Ruft den Datenbankadapter ab oder legt diesn fest, welcher für die Kommunikation mit der Datenbank verwendet wird.
        /// </summary>
        public TELTAVIODataAdapter DataAdapter
        {
            get { return dataAdapter; }
            set { dataAdapter = value; }
        }

        private DataLoggerInfo dataLoggerInfo;
        /// <summary>
        /// Ruft den DataLoggerInfo ab, welcher für das Auslesen des Dataloggers verwendet wird oder legt diesn fest.
        /// </summary>
        public DataLoggerInfo DataLoggerInfo
        {
            get { return dataLoggerInfo; }
            set { dataLoggerInfo = value; }
        }

        /// <summary>
        /// Behandelt die Messung.
        /// </summary>
        public RealTimeMeasurement()
        {
            // Both must be set before a run that stores readings: Run_RTM passes them to
            // DownloadDataLoggerInfo and uses DataAdapter for every insert and update.
            DataAdapter = null;
            DataLoggerInfo = null;
        }

        /// <summary>
        /// Copied into a local by Run at the start of each run.
        /// </summary>
        volatile int maximumDownloadTryCount = 3;

        /// <summary>
        /// Set by StopMeasurement from any thread and read by the worker once per loop pass, so it
        /// is volatile; Run clears it when a run starts.
        /// </summary>
        volatile bool pDoStopMeasurement = false;

        volatile bool pRecordMeasurementsinDb = false;
        /// <summary>
        /// Ruft ab, ob die Messdaten in der Datenbanz gespeichert werden sollen, oder legt dies fest.
        /// </summary>
        public bool RecordMeasurementsinDb
        {
            get { return pRecordMeasurementsinDb; }
            // Every setting setter throws while IsRunning is true, because Run reads each setting
            // only once, at the start, and later changes would not take effect.
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pRecordMeasurementsinDb = value; }
        }

        volatile bool pRecordInLogger = false;
        /// <summary>
        /// Ruft ab, ob die Messdaten in der Datalogger aufgezeichnet werden sollen, oder legt dies fest.
        /// </summary>
        public bool RecordInLogger
        {
            get { return pRecordInLogger; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pRecordInLogger = value; }
        }

        string pMeasurementName = String.Empty;
        /// <summary>
        /// Ruft das zu verwendenden Messungsnamen ab, oder legt diesn fest.
        /// </summary>
        public string MeasurementName
        {
            get { return pMeasurementName; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pMeasurementName = value; }
        }

        volatile bool pIsPresaureEnabled = false;
        /// <summary>
        /// Ruft ab, ob der Druck als Meßwert verwendet werden soll, oder legt dies fest.
        /// </summary>
        public bool IsPresaureEnabled
        {
            get { return pIsPresaureEnabled; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pIsPresaureEnabled = value; }
        }

        volatile bool pIsTemperatureEnabled = false;
        /// <summary>
        /// Ruft ab, ob die Temperatur als Meßwert verwendet werden soll, oder legt dies fest.
        /// </summary>
        public bool IsTemperatureEnabled
        {
            get { return pIsTemperatureEnabled; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pIsTemperatureEnabled = value; }
        }

        volatile bool pIsPulseEnabled = false;
        /// <summary>
        /// Ruft ab, ob der Impuls als Meßwert verwendet werden soll, oder legt dies fest.
        /// </summary>
        public bool IsPulseEnabled
        {
            get { return pIsPulseEnabled; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pIsPulseEnabled = value; }
        }

        volatile bool pIsFlowEnabled = false;
        /// <summary>
        /// Ruft ab, ob der Durchfluß als Meßwert verwendet werden soll, oder legt dies fest.
        /// </summary>
        public bool IsFlowEnabled
        {
            get { return pIsFlowEnabled; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pIsFlowEnabled = value; }
        }

        volatile bool pIsTurbidityEnabled = false;
        /// <summary>
        /// Ruft ab, ob die Trübung als Meßwert verwendet werden soll, oder legt dies fest.
        /// </summary>
        public bool IsTurbidityEnabled
        {
            get { return pIsTurbidityEnabled; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pIsTurbidityEnabled = value; }
        }

        volatile bool pIsConductivityEnabled = false;
        /// <summary>
        /// Ruft ab, ob der Leitfähigkeit als Meßwert verwendet werden soll, oder legt dies fest.
        /// </summary>
        public bool IsConductivityEnabled
        {
            get { return pIsConductivityEnabled; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pIsConductivityEnabled = value; }
        }

        /// <summary>
        /// Milliseconds the worker sleeps before each read of a reading; the default of 1000 gives
        /// about one reading per second.
        /// </summary>
        volatile uint pInterval = 1000;
        /// <summary>
        /// Ruft das Intervall der Messung ab, oder legt diesn fest.
        /// </summary>
        public uint Interval
        {
            get { return pInterval; }
            set { if (IsRunning) throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden."); pInterval = value; }
        }

        /// <summary>
        /// Stoppt den Datenlogger, falls nicht gerade ein anderer Befehl ausgeführt wird.
        /// </summary>
        public void StopMeasurement()
        {
            // Only sets the flag and returns without waiting. The worker sees it after its current
            // sleep and read, so with an interval of 1000 the loop can take about one more second
            // to end.
            pDoStopMeasurement = true;
        }

        #region Event
        private event MeasurementEventHandler evh_MeasurementReaded
        {
            // Lock-free add: the combined delegate is stored only if the field still holds the
            // value that was read; if another thread changed it first, the loop reads it again and
            // retries, so no concurrent add or remove is lost.
            add { for (; ; ) { var d = measurementReadedHandler;
                        var e = (MeasurementEventHandler)Delegate.Combine(d, value);
                        // Remove uses the same compare-and-retry loop as add; if the handler is
                        // not in the list, Delegate.Remove returns the list unchanged.
                        if (d == Interlocked.CompareExchange(ref measurementReadedHandler, e, d)) break; } } remove { for (; ; ) { var d = measurementReadedHandler;
                        var e = (MeasurementEventHandler)Delegate.Remove(d, value);
                        if (d == Interlocked.CompareExchange(ref measurementReadedHandler, e, d)) break; } }
        }
        /// <summary>
        /// Kommt auf, nachdem eine Messung ausgelesen worden ist.
        /// </summary>
        public event MeasurementEventHandler MeasurementReaded
        {
            // The public event forwards to the private accessors so that all changes go through
            // the compare-exchange loop.
            add { evh_MeasurementReaded += value; }
            remove { evh_MeasurementReaded -= value; }
        }

        /// <summary>
        /// Kommt auf, nachdem eine Messung ausgelesen worden ist.
        /// </summary>
        protected virtual void OnMeasurementReaded(DataLoggerMeasurement m)
        {
            // Reads the field once into a local, so a handler removed on another thread between
            // the null check and the call cannot leave a null to invoke. Handlers run on the
            // measurement worker thread, not on the thread that subscribed.
            MeasurementEventHandler mh = measurementReadedHandler;
            if (mh != null)
                mh(this, new MeasurementEventArgs(m));
        }
        #endregion Event

        #region BaseAction
        /// <summary>
        /// Gibt eine neue Instanz der Threadklasse zurück.
        /// </summary>
        /// <returns>Neue Instanz der Threadklasse</returns>
        protected override Thread CreateThread()
        {
            // Run is static and gets the action instance through its object argument.
            return new Thread(Run);
        }

        #region Action_RealTimeMeasure
        /// <summary>
        /// Startet die Messung.
        /// </summary>
        /// <param name="args">Eine Instanz der Klasse <code>RealTimeMeasurement</code></param>
        private static void Run(object args)
        {
            // Declared outside the try so that the catch and finally blocks can reach the
            // instance.
            RealTimeMeasurement t = null;
            Debug.WriteLine("[RealTimeMeasurement.Run] Begin");
            try
            {
                t = (RealTimeMeasurement)args;

                // Messungen in Datenbank Speichern
                bool recordMeasurementsInDb = t.RecordMeasurementsinDb;
                // Messungen in Datenloger Speichern
                bool recordInLogger = t.RecordInLogger;

                // Settings are copied into locals here so that the run uses one consistent set of
                // values even though the properties are read from another thread.
                string measurementName = t.MeasurementName;
                bool isPresaureEnabled = t.IsPresaureEnabled;
                bool isTemperatureEnabled = t.IsTemperatureEnabled;
                bool isPulseEnabled = t.IsPulseEnabled;
                bool isFlowEnabled = t.IsFlowEnabled;
                bool isTurbidityEnabled = t.IsTurbidityEnabled;
                bool isConductivityEnabled = t.IsConductivityEnabled;
                uint interval = t.Interval;

                // Stays 0 if the logger is neither a PreDatLog nor a HyDatLog.
                byte measureInputs = 0;

                // Neustarten der Messung Verhindern
                t.pDoStopMeasurement = false;

                // Aktionsvariablen setzen
                t.IsRunning = true;
                // IsSuccess is reset here and becomes true only when Run_RTM ends its loop
                // normally and, when database storage is on, the final record update succeeds.
                t.IsSuccess = false;

                DataLoggerDevice logger = t.DataLogger;

                int maximumDownloadTryCount = t.maximumDownloadTryCount;

                // Raised after IsRunning is set, so handlers already see the settings locked.
                t.OnBeginProcessing(EventArgs.Empty);

                // Encodieren der Messeingänge
                if (logger is PreDatLog)
                {
                    // Each logger type combines its own set of flags into the input byte; the
                    // turbidity, conductivity and flow flags are not used for a PreDatLog, and the
                    // pulse flag is not used for a HyDatLog.
                    measureInputs = PreDatLog.DecodeMeasureInputs(isPresaureEnabled, isTemperatureEnabled, isPulseEnabled);
                }
                else if (logger is HyDatLog)
                {
                    measureInputs = HyDatLog.DecodeMeasureInputs(isPresaureEnabled, isTemperatureEnabled, isFlowEnabled, isTurbidityEnabled, isConductivityEnabled);
                }

                // Einstellungen ausgeben
                Debug.WriteLine("Echtzeitmessung (Einstellungen)");
                Debug.WriteLine(string.Format("Messung aufzeichnen: {0}", recordMeasurementsInDb));
                Debug.WriteLine(string.Format("Messungsname: {0}", measurementName));
                Debug.WriteLine(string.Format("Meßintervall: {0}", interval));
                Debug.WriteLine(string.Format("Messeingänge: Druck={0} Temp={1} Puls={2} Flow={3} Trübung{4} Leitfähigkeit={5}", isPresaureEnabled, isTemperatureEnabled, isPulseEnabled, isFlowEnabled, isTurbidityEnabled, isConductivityEnabled));
                // Prints the input byte as two hex digits.
                Debug.WriteLine(string.Format("Messeingänge: {0:X2}", measureInputs));
                Debug.WriteLine(string.Format("Messungen im Datenlogger speichern: {0}", recordInLogger));

                // Echtzeitmessung starten
                Run_RTM(t, t.DataLogger, recordMeasurementsInDb, measurementName, interval, measureInputs, recordInLogger);

            }
            catch (Exception e)
            {
                // Any exception that reaches this point ends the run; it is kept in LastException,
                // and IsSuccess stays false.
                t.LastException = e;
                Debug.WriteLine(e.ToString());
            }
            finally
            {
                // EndProcessing is raised before IsRunning is cleared, so its handlers still see
                // the run as active and still cannot change the settings.
                t.OnEndProcessing(EventArgs.Empty);

                // Aktionsvariablen zurücksetzen
                t.IsRunning = false;
            }

            Debug.WriteLine("[RealTimeMeasurement.Run] Ende");
        }

        /// <summary>
        /// Führt eine Echzeitmessung durch.
        /// </summary>
        /// <param name="parent">Eine Instanz von <code>DatalogSettings</code> in welcher die Einstellungen festgelegt sind, für welche diese Action gilt.</param>
        /// <param name="logger">Eine Instanz eines Datenloggers.</param>
        /// <param name="recordMeasurementsInDb">Ein Wert der angibt, ob die Messungen in der Datenbank gespeichert werden sollen.</param>
        /// <param name="measurementName">Der Name der Messung</param>
        /// <param name="interval">Abstand zwischen den Messungen</param>
        /// <param name="measureInputs">Liste der aktiven Messeingänge</param>
        static void Run_RTM(RealTimeMeasurement parent, DataLoggerDevice logger, bool recordMeasurementsInDb, string measurementName, uint interval, byte measureInputs, bool recordInLogger)
        {
            // Set only from the stop flag at the end of each loop pass, so at least one read is
            // always tried before the loop can end.
            bool isStopRequested = false;
            uint recordedMeasurements = 0;

            // Starts as the time the method was entered and is replaced by the stamp of each
            // stored reading, so the saved stop time is the stamp of the last stored reading, or
            // this start time if none was stored.
            DateTime stopTime = DateTime.Now;

            try
            {
                UInt64 rtmID = 0;


                if (recordMeasurementsInDb)
                {
                    // Daten des Dataloggers aktualisieren
                    UInt64 id = 0;
                    // When readings go to the database, the logger's info record is first
                    // refreshed through a nested DownloadDataLoggerInfo action that shares this
                    // action's adapter, logger and info. Its ID is needed as the owner of the new
                    // measurement series.
                    DownloadDataLoggerInfo t = new DownloadDataLoggerInfo();
                    t.DataAdapter = parent.DataAdapter;
                    t.DataLogger = parent.DataLogger;
                    t.DataLoggerInfo = parent.DataLoggerInfo;
                    t.StartWaitFinish();
                    Debug.WriteLine(string.Format("[RealTimeMeasurement.Run_RTM] DataLoggerInfoID bilden. IsSuccess={0} value={1} ", t.IsSuccess, t.Result_DataLoggerInfoID));
                    // A failed lookup or a missing ID ends the run before the logger is started,
                    // with IsSuccess false and a localized UserException in LastException.
                    if (!(t.IsSuccess && t.Result_DataLoggerInfoID.HasValue))
                    {
                        Debug.WriteLine("[RealTimeMeasurement.Run_RTM] Fehler beim ermittel der Logger-ID");
                        parent.IsSuccess = false;
                        parent.LastException = new UserException(MainWindow.MainLanguageManager["Error_Msg_RunRealTimeMeasure"]);
                        return;
                    }
                    id = t.Result_DataLoggerInfoID.Value;
                    t = null;

                    // Meßreihe in Datenbank erzeugen
                    try
                    {
                        // Creates the series record with the current time as start and an end one
                        // day later; the real stop time and the count are written after the loop.
                        // The returned ID links every reading inserted below.
                        rtmID = parent.DataAdapter.InsertRecord(id, measurementName, DateTime.Now, DateTime.Now.AddDays(1), interval, measureInputs, null);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("[RealTimeMeasurement.Run_RTM] Ausnahme beim erstellen der Meßreihe");
                        Debug.WriteLine(e.ToString());
                        parent.IsSuccess = false;
                        parent.LastException = new UserException(MainWindow.MainLanguageManager["Error_Msg_RunRealTimeMeasure"], e);
                        return;
                    }
                }

                // The finally block below is entered from here on as well as from the earlier
                // returns, so StopRealTimeMeasure is called on every exit path, including those
                // that return before this start command.
                Thread.Sleep(CmdWaitTime);
                // The logger argument is the same object as parent.DataLogger, because Run passes
                // t.DataLogger, so the start, read and stop calls all reach one device.
                logger.StartRealTimeMeasure(recordInLogger, measurementName, measureInputs, interval);

                while (!isStopRequested)
                {
                    DataLoggerMeasurement m = null;

                    // The sleep comes before the read, so the first reading is asked for one
                    // interval after the start command.
                    Thread.Sleep((int)interval);

                    try
                    {
                        // A failed read is only logged: m stays null, nothing is stored, counted
                        // or raised for this pass, and the loop goes on.
                        m = parent.DataLogger.RTM_ReadMeasure();
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("[RealTimeMeasurement.Run_RTM] RTM_ReadMeasure()");
                        Debug.WriteLine(e.ToString());
                    }

                    // Readings go to the database first and the event is raised after that, so a
                    // database failure returns before listeners are told of that reading.
                    if (m != null)
                    {
                        if (recordMeasurementsInDb)
                        {
                            // Aufgezeichnete Messungen speichern
                            try
                            {
                                // The reading's own stamp is converted and used both as the row
                                // time and as the running stop time; recordedMeasurements counts
                                // only readings that were inserted.
                                if (m is PreDatLogMeasurement)
                                {
                                    PreDatLogMeasurement pdlm = (PreDatLogMeasurement)m;
                                    stopTime = TELTAVIODateTime.ConvertToDateTime(pdlm.Stamp);
                                    parent.DataAdapter.InsertPreDatLogMeasurement(rtmID, pdlm.Number, stopTime, pdlm.Preasure, pdlm.Temperature, pdlm.Pulse);
                                    recordedMeasurements++;
                                }
                                else if (m is HyDatLogV2Measurement)
                                {
                                    // Tested before HyDatLogMeasurement, so a V2 reading that is
                                    // also a HyDatLogMeasurement is stored with turbidity and
                                    // conductivity rather than nulls.
                                    HyDatLogV2Measurement hdlm = (HyDatLogV2Measurement)m;
                                    stopTime = TELTAVIODateTime.ConvertToDateTime(hdlm.Stamp);
                                    parent.DataAdapter.InsertHyDatLogMeasurement(rtmID, hdlm.Number, stopTime, hdlm.Preasure, hdlm.Flow, hdlm.Turbidity, hdlm.Conductivity);
                                    recordedMeasurements++;
                                }
                                else if (m is HyDatLogMeasurement)
                                {
                                    // Older HyDatLog readings have no turbidity or conductivity,
                                    // so those columns are stored as null.
                                    HyDatLogMeasurement hdlm = (HyDatLogMeasurement)m;
                                    stopTime = TELTAVIODateTime.ConvertToDateTime(hdlm.Stamp);
                                    parent.DataAdapter.InsertHyDatLogMeasurement(rtmID, hdlm.Number, stopTime, hdlm.Preasure, hdlm.Flow, null, null);
                                    recordedMeasurements++;
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.WriteLine("[RealTimeMeasurement.Run_RTM] Ausnahme beim speichert der Messung");
                                Debug.WriteLine(e.ToString());
                                parent.IsSuccess = false;
                                parent.LastException = new UserException(MainWindow.MainLanguageManager["Error_Msg_RunRealTimeMeasure"], e);
                                return;
                            }
                        }

                        // A reading of a type that matches none of the branches above is not
                        // stored or counted, but it is still raised here.
                        parent.OnMeasurementReaded(m);
                    }

                    // The stop flag is read only here, after a full pass, so a stop request never
                    // interrupts a read or a database insert.
                    isStopRequested = parent.pDoStopMeasurement;
                }

                if (recordMeasurementsInDb)
                {
                    // Meßreihe in Datenbank aktualisieren
                    try
                    {
                        // Writes the final state into the series record; for example, three stored
                        // readings give a MeasureCount of 3 and the stamp of the third as
                        // StopTime. A failure here returns with IsSuccess false.
                        DataRow t = parent.DataAdapter.SelectOneRecord(rtmID);
                        t["StopTime"] = stopTime;
                        t["MeasureCount"] = recordedMeasurements;
                        parent.DataAdapter.UpdateRecord(t);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("[RealTimeMeasurement.Run_RTM] Ausnahme beim speichert der Stoppzeit");
                        Debug.WriteLine(e.ToString());
                        parent.IsSuccess = false;
                        parent.LastException = new UserException(MainWindow.MainLanguageManager["Error_Msg_RunRealTimeMeasure"], e);
                        return;
                    }
                }

                // Reached only after a normal stop and, when storage is on, a successful record
                // update.
                parent.IsSuccess = true;
            }
            finally
            {
                if (parent != null)
                {
                    // Echtzeitmessung stoppen
                    try
                    {
                        // Exceptions from the stop command are only logged, so they never replace
                        // the LastException or the IsSuccess value set above.
                        parent.DataLogger.StopRealTimeMeasure();
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("[RealTimeMeasurement.Run_RTM] StopRealTimeMeasure()");
                        Debug.WriteLine(e.ToString());
                    }
                }
            }
            Debug.WriteLine("[RealTimeMeasurement.Run_RTM] Ende");
        }
        #endregion Action_RealTimeMeasure
        #endregion BaseAction
    }
}
