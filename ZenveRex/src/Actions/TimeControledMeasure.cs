/*
 * Sets up a time-controlled measurement on a data logger on a worker thread, using settings held
 * in the properties of this class. Run first turns the input flags into a sensor bit pattern; how
 * it does so depends on whether the device is a PreDatLog or a HyDatLog. It then makes up to four
 * attempts to start the measurement. On a PreDatLog with firmware major version 2 or higher, each
 * attempt reads the start and stop times back from the device to check them. After a failed
 * attempt, Run stops the device timer and waits before trying again. The result is reported
 * through IsSuccess and LastException rather than thrown, and the run is bracketed by
 * OnBeginProcessing and OnEndProcessing while IsRunning is true.
 */
using System;
using System.Diagnostics;
using TELTAVIO.Devices;
using System.Threading;
using TELTAVIO.Data;

namespace ZenveRex.Actions
{
    public class TimeControledMeasure : BaseAction
    {
        /// <summary>
        /// The lock object is static, so one lock is shared by every instance, and property access
        /// on separate measurements blocks each other.
        /// </summary>
        private static readonly object sync_root = new object();

        private string pMeasureName = string.Empty;
        private UInt32 pInterval = 0;
        /// <summary>
        /// Start and stop times default to the moment of construction, so they should be set before
        /// the thread starts.
        /// </summary>
        private DateTime pStartTime = DateTime.Now;
        private DateTime pStopTime = DateTime.Now;
        private Boolean pEnabledTimer = false;
        /// <summary>
        /// These flags are marked volatile and are also read and written under sync_root by their
        /// properties. The turbidity and conductivity flags are read without the lock.
        /// </summary>
        private volatile bool pEnabledPreasureInput = false;
        private volatile bool pEnabledTemperatureInput = false;
        private volatile bool pEnabledPulseInput = false;
        private volatile bool pEnabledFlowInput = false;
        private volatile bool pIsTurbidityEnabled = false;
        private volatile bool pIsConductivityEnabled = false;

        public TimeControledMeasure()
        {
        }

        /// <summary>
        /// Bezeichnung der Messung.
        /// </summary>
        public string MeasureName
        {
            get { lock (sync_root) return pMeasureName; }
            set { lock (sync_root) pMeasureName = value; }
        }

        /// <summary>
        /// Messinterval in Sekunden
        /// </summary>
        public UInt32 Interval
        {
            get { lock (sync_root) return pInterval; }
            set { lock (sync_root) pInterval = value; }
        }

        /// <summary>
        /// Startzeit der Zeitgesteuerten Messung
        /// </summary>
        public DateTime StartTime
        {
            get { lock (sync_root) return pStartTime; }
            set { lock (sync_root) pStartTime = value; }
        }

        /// <summary>
        /// Endezeit der Zeitgesteuerten Messung
        /// </summary>
        public DateTime StopTime
        {
            get { lock (sync_root) return pStopTime; }
            set { lock (sync_root) pStopTime = value; }
        }

        /// <summary>
        /// Zeitgesteuerte Datenaufzeichnung ist Aktiv.
        /// </summary>
        public bool EnabledTimer
        {
            get { lock (sync_root) return pEnabledTimer; }
            set { lock (sync_root) pEnabledTimer = value; }
        }

        /// <summary>
        /// Aufzeichnung des Drucks.
        /// </summary>
        public bool EnabledPreasureInput
        {
            get { lock (sync_root) return pEnabledPreasureInput; }
            set { lock (sync_root) pEnabledPreasureInput = value; }
        }

        /// <summary>
        /// Aufzeichnung der Temperatur
        /// </summary>
        public bool EnabledTemperatureInput
        {
            get { lock (sync_root) return pEnabledTemperatureInput; }
            set { lock (sync_root) pEnabledTemperatureInput = value; }
        }

        /// <summary>
        /// Aufzeichnung der Impulse
        /// </summary>
        public bool EnabledPulseInput
        {
            get { lock (sync_root) return pEnabledPulseInput; }
            set { lock (sync_root) pEnabledPulseInput = value; }
        }

        /// <summary>
        /// Aufzeichnung des Durchflusses
        /// </summary>
        public bool EnabledFlowInput
        {
            get { lock (sync_root) return pEnabledFlowInput; }
            set { lock (sync_root) pEnabledFlowInput = value; }
        }

        /// <summary>
        /// Aufzeichnung der Trübung
        /// </summary>
        public bool IsTurbidityEnabled
        {
            get { return pIsTurbidityEnabled; }
            set
            {
                // Unlike the locked setters above, these two reject changes while IsRunning is
                // true. A change made from an OnEndProcessing handler is rejected too, because
                // IsRunning is only cleared after that event.
                if (IsRunning)
                {
                    throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden.");
                }
                pIsTurbidityEnabled = value;
            }
        }

        /// <summary>
        /// Aufzeichnung der Leitfähigkeit
        /// </summary>
        public bool IsConductivityEnabled
        {
            get { return pIsConductivityEnabled; }
            set
            {
                if (IsRunning)
                {
                    throw new InvalidOperationException("Wärend der Messung können die Einstellungen nicht geändert werden.");
                }
                pIsConductivityEnabled = value;
            }

        }

        /// <summary>
        /// Weitere Parameter der Messung 
        /// </summary>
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
        #region BaseAction Member


        /// <summary>
        /// The thread runs the static Run method, which expects its start argument to be this
        /// TimeControledMeasure instance.
        /// </summary>
        protected override Thread CreateThread()
        {
            return new Thread(Run);
        }

        /// <summary>
        /// If the argument is not a TimeControledMeasure, the cast throws and the outer catch logs
        /// it while obj is still null. In that case no events are raised, and LastException and
        /// IsSuccess are left untouched.
        /// </summary>
        private static void Run(object args)
        {
            TimeControledMeasure obj = null;
            int max_communication_trys = 4;
            Debug.WriteLine("[TimeControledMeasure.Run] Begin");
            try
            {
                try
                {
                    // This stays 0 when the device is neither a PreDatLog nor a HyDatLog, and 0 is
                    // then sent as the sensor pattern.
                    byte sensor_select = 0;     // Bitmuster der zu Schreibenden sensoren wird basierend auf den Messeinstellungen aktuallisiert.
                    bool success = false;       // Erfolg der Kommunikation
                    Exception exception_hold = null;

                    obj = (TimeControledMeasure)args;

                    // IsRunning is set before anything else, so the turbidity and conductivity
                    // setters are locked out for the whole run. IsSuccess is reset so a stale true
                    // from an earlier run is not seen.
                    obj.IsRunning = true;
                    obj.IsSuccess = false;
                    DataLoggerDevice device = obj.DataLogger;
                    obj.OnBeginProcessing(EventArgs.Empty);

                    // bestimme welche Sensoren eingesetzt sollen basierend auf den Einstellungen. 

                    if (device is PreDatLog)
                    {
                        sensor_select = PreDatLog.DecodeMeasureInputs(
                            obj.EnabledPreasureInput,
                            obj.EnabledTemperatureInput,
                            obj.EnabledPulseInput);
                    }
                    else if (device is HyDatLog)
                    {
                        sensor_select = HyDatLog.DecodeMeasureInputs(
                            obj.EnabledPreasureInput,
                            obj.EnabledTemperatureInput,
                            obj.EnabledFlowInput,
                            obj.IsTurbidityEnabled,
                            obj.IsConductivityEnabled);
                    }

                    success = false;
                    // Versuche die Kommunikation. 

                    for (int trys = max_communication_trys; (!success) && trys-- > 0; )
                    {
                        try
                        {
                            // Führe den eigentlichen Start der Messung aus. 
                            device.StartTimeControlledMeasure(
                                obj.MeasureName,
                                obj.Interval,
                                obj.StartTime,
                                obj.StopTime,
                                obj.EnabledTimer,
                                sensor_select);


                            // Sicherstellen, dass der Empfänger auch die passenden Zeiten hat. 
                            if (device is PreDatLog && device.FirmwareVersion.Major >= 2)
                            {
                                Debug.WriteLine("[TimerControlledMeasure] Verifizierung von Start- und Stopzeit");

                                DateTime set_start_time = TELTAVIODateTime.ConvertToDateTime(device.Read_TCM_StartTime());
                                DateTime set_stop_time = TELTAVIODateTime.ConvertToDateTime(device.Read_TCM_StopTime());

                                Debug.WriteLine(string.Format("[TimerControlledMeasure] Startzeit Ist={0}  Soll={1}", set_start_time, obj.StartTime));
                                Debug.WriteLine(string.Format("[TimerControlledMeasure] Stoppzeit Ist={0}  Soll={1}", set_stop_time, obj.StopTime));


                                // The times are compared field by field down to the second, so
                                // fractions of a second and DateTime.Kind are ignored. For
                                // example, a requested 10:00:00.750 matches a read-back 10:00:00,
                                // whereas DateTime equality would compare ticks and fail.
                                if (// Versuche Zeitunterschiede in Fehlern zu entdecken. 
                                    (set_start_time.Year == obj.StartTime.Year) &&
                                    (set_start_time.Month == obj.StartTime.Month) &&
                                    (set_start_time.Day == obj.StartTime.Day) &&
                                    (set_start_time.Hour == obj.StartTime.Hour) &&
                                    (set_start_time.Minute == obj.StartTime.Minute) &&
                                    (set_start_time.Second == obj.StartTime.Second) &&
                                    (set_stop_time.Year == obj.StopTime.Year) &&
                                    (set_stop_time.Month == obj.StopTime.Month) &&
                                    (set_stop_time.Day == obj.StopTime.Day) &&
                                    (set_stop_time.Hour == obj.StopTime.Hour) &&
                                    (set_stop_time.Minute == obj.StopTime.Minute) &&
                                    (set_stop_time.Second == obj.StopTime.Second)
                                    )
                                {
                                    success = true;
                                }
                            }
                            else
                            {
                                // ohne Verifizierung wird der Versuch als unverifizierter Erfolg gewertet, aber beendet. 
                                Debug.WriteLine("[TimerControlledMeasure] keine Verifizierung");
                                // Without a read-back, any attempt where
                                // StartTimeControlledMeasure does not throw counts as success, and
                                // the loop ends.
                                success = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            success = false;
                            // Only the latest exception is kept. A later attempt that fails on the
                            // time check does not clear it, so the final error can wrap an
                            // exception from an earlier attempt.
                            exception_hold = ex;
                        }

                        if (!success)
                        {
                            Debug.WriteLine("[TimerControlledMeasure] Timer konnte nicht gesetzt werden.");
                            // Timer Beenden.
                            try
                            {
                                // StopTimer reports failure through its bool result. After a
                                // false, it is tried once more after 200 ms, and the second result
                                // is ignored. Exceptions from either call are only logged.
                                if (!device.StopTimer()) // try stopping measure and second attemp.
                                {
                                    Thread.Sleep(200);
                                    device.StopTimer();
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine(string.Format("[TimerControlledMeasure] Fehler beim stoppen des Timers {0}", ex.Message));
                            }

                            // zusätzliches Wartezeit einfügen vor einem neuen Versuch. 
                            Thread.Sleep(200);
                        }
                    }


                    if (!success)
                    {
                        if (exception_hold == null)
                        {
                            // A null exception_hold means no attempt threw. Every attempt got
                            // through StartTimeControlledMeasure but failed the time check.
                            throw new Exception("Kommunikationsfehler. Der Timer konnte nicht korrekt konfiguriert werden.");
                        }
                        else
                        {
                            throw new Exception("Kommunikationsfehler. Der Timer konnte nicht korrekt konfiguriert werden.", exception_hold);
                        }
                    }
                    // This is reached only when an attempt succeeded, whether it was checked by
                    // read-back or counted as an unverified success.
                    obj.IsSuccess = true;
                }
                catch (Exception exception)
                {
                    // Errors are not rethrown to the thread. Callers learn of them from
                    // LastException and IsSuccess.
                    Debug.WriteLine(exception.ToString());
                    if (obj != null)
                    {
                        obj.LastException = exception;
                        obj.IsSuccess = false;

                    }
                }
            }
            finally
            {
                if (obj != null)
                {
                    // OnEndProcessing fires while IsRunning is still true, and fires even after a
                    // failure, as long as the argument cast succeeded.
                    obj.OnEndProcessing(EventArgs.Empty);
                    obj.IsRunning = false;
                }
            }
            Debug.WriteLine("[TimeControledMeasure.Run] Ende");
        }

        #endregion
    }

}
