using System;
using System.Threading;
using System.Diagnostics;

using TELTAVIO.Devices;
using TELTAVIO.Data.V3;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Lädt laufende Messungen
    /// </summary>
    public class RunningMeasurement : BaseAction
    {
        #region Konstanten...
        /// <summary>
        /// 'DeviceName'
        /// </summary>
        public const string Key_DeviceName = "DeviceName";

        /// <summary>
        /// "Company"
        /// </summary>
        public const string Key_Company = "Company";

        /// <summary>
        /// "Street"
        /// </summary>
        public const string Key_Street = "Street";

        /// <summary>
        /// "Location"
        /// </summary>
        public const string Key_Loacation = "Location";

        /// <summary>
        /// "Executer"
        /// </summary>
        public const string Key_ZipCode = "Executer";

        /// <summary>
        /// "Phone"
        /// </summary>
        public const string Key_Phone = "Phone";

        /// <summary>
        /// "Brightness"
        /// </summary>
        public const string Key_Brightness = "Brightness";

        /// <summary>
        /// "Contrast"
        /// </summary>
        public const string Key_Contrast = "Contrast";

        /// <summary>
        /// "LightingTime"
        /// </summary>
        public const string Key_LightingTime = "LightingTime";

        /// <summary>
        /// "DateTime"
        /// </summary>
        public const string Key_DateTime = "DateTime";
        #endregion

        #region Konstanten (Steuerung)
        /// <summary>
        /// Wartezeit zwischen Interface-Befehlen in ms
        /// </summary>
        public const int CmdWaitTime = 10;
        #endregion

        /// <summary>
        /// Backing delegate for MeasurementReaded; the explicit add/remove accessors only forward
        /// to it, so subscribers are stored here and raised from OnMeasurementReaded.
        /// </summary>
        private event MeasurementEventHandler evh_MeasurementReaded;

        /// <summary>
        /// Die Messung wurde gelesen
        /// </summary>
        public event MeasurementEventHandler MeasurementReaded
        {
            add 
            { 
                this.evh_MeasurementReaded += value; 
            }
            remove 
            { 
                this.evh_MeasurementReaded -= value; 
            }
        }

        /// <summary>
        /// Event-Dispatch-Methode, feuert das MeasurementReader-Event
        /// </summary>
        /// <param name="m">Messdaten.</param>
        protected virtual void OnMeasurementReaded(DataLoggerMeasurement m)
        {
            // With no subscriber the delegate is null and raising it would throw, so a reading is
            // then silently dropped.
            if (this.evh_MeasurementReaded != null)
            {
                // Runs on the worker thread started by CreateThread, so handlers that touch WPF or
                // Windows Forms controls must marshal to the UI thread themselves.
                this.evh_MeasurementReaded(this, new MeasurementEventArgs(m));
            }
        }


        /// <summary>
        /// Referenz auf den MR recon Datenadapter.
        /// </summary>
        private TELTAVIODataAdapter fDataAdapter;
        /// <summary>
        /// Referenz auf den MR recon Datenadapter.
        /// </summary>
        public TELTAVIODataAdapter DataAdapter
        {
            get { return fDataAdapter; }
            set { fDataAdapter = value; }
        }

        /// <summary>
        /// Referenz auf die 'TELTAVIOInfo' des Datenloggers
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
        /// Maximaler Anzahl der Versuche einen Wert zu laden.
        /// </summary>
        private volatile int maximumDownloadTryCount = 3;

        /// <summary>
        /// Anforderung, den Datenlogger nach dem Schließen anzuhalten.
        /// </summary>
        private volatile bool pDoStopMeasurement = false;

        /// <summary>
        /// Anforderung, die Aktion zu schließen.
        /// </summary>
        private volatile bool pDoCloseMeasurement = false;

        #region Konstruktor

        /// <summary>
        /// DataAdapter and DataLoggerInfo start as null and must be set by the caller; Run itself
        /// reads neither of them.
        /// </summary>
        public RunningMeasurement()
            : base() 
        {
            this.DataAdapter = null;
            this.DataLoggerInfo = null;
        }
        #endregion

        #region CloseMeasurement / StopMeasurement
        /// <summary>
        /// Herr auf die Aktion zu schließen (ohne dedn Datenlogger zu beeinflussen).
        /// </summary>
        public void CloseMeasurement()
        {
            // Clearing the stop request here means a later CloseMeasurement overrides an earlier
            // StopMeasurement, and the logger keeps recording.
            this.pDoCloseMeasurement = true;
            this.pDoStopMeasurement = false;
        }

        /// <summary>
        /// Herr auf die Aktion zu schließen (inklusive der Stopanweisung an den Datenlogger).
        /// </summary>
        public void StopMeasurement()
        {
            // Both flags are volatile so the polling loop in Run sees them; the loop exits on the
            // next pass after the current read returns.
            this.pDoCloseMeasurement = true;
            this.pDoStopMeasurement = true;
        }
        #endregion


        /// <summary>
        /// Erstellen des Thread-Objekts zum Aktualisieren
        /// </summary>
        /// <returns>Thread-Objekt zur Aktualisierung</returns>
        override protected Thread CreateThread()
        {
            // Run receives this action object as its argument and casts it back, which is why it
            // can be static.
            return new Thread(Run);
        }

        /// <summary>
        /// Die Aktion durchführen
        /// </summary>
        /// <param name="args">Argumentobjekt, der das 'RunningMeasurement'-Objekt enthält</param>
        private static void Run(Object args)
        {
            // Stays null if the cast fails, and the finally block then dereferences it, so args
            // must be a RunningMeasurement.
            RunningMeasurement Actual = null;

            Debug.WriteLine("[RunningMeasurement.Run] Begin");

            try
            {
                try
                {
                    // Objektreferenz ermitteln
                    Actual = (RunningMeasurement)args;

                    // Flags Rücksetzen
                    Actual.pDoCloseMeasurement = false;
                    Actual.pDoStopMeasurement = false;

                    Actual.IsRunning = true;
                    Actual.IsSuccess = false;

                    // lokale Variablen holen...
                    DataLoggerDevice DataLogger = Actual.DataLogger;

                    // Read but not used by the polling loop; a failed read is retried indefinitely
                    // instead.
                    Int32 MaxRetryCount = Actual.maximumDownloadTryCount;

                    // Bearbeitung beginnen...
                    Actual.OnBeginProcessing(EventArgs.Empty);

                    Boolean StopFlag = false;
                    Boolean CloseFlag = false;

                    // neuestes Datenempfangspaket
                    PreDatLogMeasurement[] ReceivePacket = new PreDatLogMeasurement[5];
                    // Direct cast: a device that is not a PreDatLog throws InvalidCastException,
                    // which the outer catch stores in LastException before any reading starts.
                    PreDatLog PDL = (PreDatLog)Actual.DataLogger;

                    // Each interface command is separated by CmdWaitTime ms so the device is not
                    // sent commands back to back.
                    Thread.Sleep(CmdWaitTime);

                    UInt32 CurrentRecordID = Actual.DataLogger.GetCurrentRecordID();
                    Thread.Sleep(CmdWaitTime);

                    Byte MeasureInputs = Actual.DataLogger.GetCurrentRecordMeasureInputs();


                    Debug.WriteLine(String.Format("GetCurrentRecordID = {0}", CurrentRecordID));
                    Debug.WriteLine(String.Format("measureInputs = {0}", MeasureInputs));

                    // Success means only that the record ID and its inputs were read; later read
                    // failures in the loop do not reset it.
                    Actual.IsSuccess = true;


                    // IndexCount is the position within the current record from which the next
                    // read continues; it only grows, so readings are never delivered twice.
                    UInt32 IndexCount = 0;
                    UInt32 GotMeas = 0;
                    // Non-short-circuit & is harmless here because both operands are plain
                    // booleans.
                    while ((StopFlag == false) & (CloseFlag == false))
                    {
                        try
                        {
                            // Fills at most the 5 slots of ReceivePacket and reports the count in
                            // GotMeas; if it throws, GotMeas is 0 and nothing is delivered.
                            PDL.ReadMeasurementsAtRecording(MeasureInputs, CurrentRecordID, IndexCount, ReceivePacket, out GotMeas);
                        }
                        catch (System.Exception exc)
                        {
                            System.Diagnostics.Debug.WriteLine(String.Format("[RunningMeasurement.Run] {0} - {1}", DateTime.Now, exc.Message));
                            // Backs off half a second after a failed read so a disconnected device
                            // is not polled in a tight loop.
                            Thread.Sleep(500);
                        }

                        // Example: IndexCount 10 and GotMeas 3 deliver packets 0 to 2 and continue
                        // from 13.
                        if (GotMeas > 0)
                        {
                            IndexCount += GotMeas;

                            // alle gelesenen Werte für den Empfangspuffer analysieren
                            for (UInt32 i = 0; i < GotMeas; i++)
                            {

                                // Raised before the debug output, so a throwing handler skips the
                                // rest of this packet and ends the whole action through the outer
                                // catch.
                                Actual.OnMeasurementReaded((DataLoggerMeasurement)ReceivePacket[i]);

                                Debug.Write(String.Format("[RunningMeasurement.Run] {0} / ", ReceivePacket[i].Number));
                                try
                                {
                                    // An invalid device time stamp must not abort the loop, so its
                                    // conversion error is only logged.
                                    Debug.Write(String.Format(" {0} ", TELTAVIODateTime.ConvertToDateTime(ReceivePacket[i].Stamp)));
                                }
                                catch (Exception exc)
                                {
                                    Debug.Write("Datum ungültig" + exc.Message);
                                }
                                if (ReceivePacket[i].Preasure.HasValue) { Debug.Write(String.Format("/ {0} ", ReceivePacket[i].Preasure.Value)); }
                                if (ReceivePacket[i].Temperature.HasValue) { Debug.Write(String.Format("/ {0} ", ReceivePacket[i].Temperature.Value)); }
                                if (ReceivePacket[i].Pulse.HasValue) { Debug.Write(String.Format("/ {0} ", ReceivePacket[i].Pulse.Value)); }
                                Debug.WriteLine("");
                            }

                        }


                        // Flags are sampled once per pass, after the packet has been delivered, so
                        // a close request never cuts a packet short.
                        CloseFlag = Actual.pDoCloseMeasurement;
                        StopFlag = Actual.pDoStopMeasurement;
                    }	// while((StopFlag == false) & (CloseFlag == false))

                    // Only StopMeasurement sends the stop command to the logger; CloseMeasurement
                    // leaves it recording.
                    if (StopFlag == true)
                    {
                        // Datalogger nach Beendigung des Datenempfangs anhalten
                        try
                        {
                            // A failed stop command is only logged, so the action still ends
                            // normally and IsSuccess stays as it was.
                            Actual.DataLogger.StopMeasure();
                        }
                        catch (System.Exception exc)
                        {
                            Debug.WriteLine("[RunningMeasurement.Run_RTM] StopRealTimeMeasure()");
                            Debug.WriteLine(exc.ToString());
                        }
                    }
                }
                catch (System.Exception exc)
                {
                    Actual.LastException = exc;
                    Debug.WriteLine(exc.ToString());
                }
            }
            finally
            {
                // es muss immer wenigstens die Aktion Processing beendet werden.

                Actual.OnEndProcessing(EventArgs.Empty);

                // IsRunning is cleared after OnEndProcessing, so end-of-processing handlers still
                // see the action as running.
                Actual.IsRunning = false;
            }
            Debug.WriteLine("[RunningMeasurement.Run] Ende");
        }
    }
}
