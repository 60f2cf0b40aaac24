/*
 * Keeps a device connection alive by reading its firmware version in the background at intervals
 * of just over 700 ms. CreateThread gives a thread running the static Run. Run casts its start
 * argument to ConnectionPing, sets IsRunning, loops until DoStop turns true, and clears IsRunning
 * in its finally block. The volatile isEnabled flag, set through IsEnabled from any thread, pauses
 * pinging without ending the loop. When DataLogger is not a PreDatLog, Run returns at once.
 */
using System;
using System.Threading;
using System.Diagnostics;

using SK.UserMessage;

using TELTAVIO.Devices;
using TELTAVIO.Data;

namespace ZenveRex.Actions
{
    public class ConnectionPing : BaseAction
    {

        #region public keys

        /// <summary>
        /// String keys published for callers; no code in this class reads them.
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
        #endregion

        #region private field
        /// <summary>
        /// Volatile so the loop thread sees a change made from another thread instead of a cached
        /// value.
        /// </summary>
        private volatile bool isEnabled = true;
        #endregion

        #region constructor
        public ConnectionPing()
        {
        }
        #endregion

        #region public properties
        public bool IsEnabled
        {
            get
            {
                bool result = isEnabled;
                return result;
            }
            set
            {
                isEnabled = value;
            }
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Run casts its start argument to ConnectionPing, so the thread must be started with this
        /// instance; any other object makes the cast throw, which is caught and logged.
        /// </summary>
        protected override Thread CreateThread()
        {
            return new Thread(Run);
        }

        private static void Run(object args)
        {
            ConnectionPing currentSession = null;
            // Starting at now delays the first ping until the interval has passed once.
            DateTime dtLastSend = DateTime.Now;
            

            TimeSpan tsToNextCheck;
            // Minimum gap in ms since the last successful read; with 50 ms idle sleeps, a ping
            // fires at the first check after 700 ms, e.g. somewhere between 701 and 750 ms.
            double dTotalMilliSeconds = 700;


            PreDatLog deviceInstantLog = null;

            // for the case it stops
            bool bContinue = true;

            // simple simulation of thread safe property access
            bool bIsEnabled = true;

            Debug.WriteLine("[ConnectionPing.Run] Begin");
            try
            {
                currentSession = (ConnectionPing)args;
                // Marks the ping as running, so a second Start on it is refused.
                currentSession.IsRunning = true;

                // spare a cast in the loop and shorten the code
                if(currentSession.DataLogger is PreDatLog) 
                    deviceInstantLog = (PreDatLog) currentSession.DataLogger;

                // normally spoken we don't need that if-clause
                // but doing so anyhow makes shure everthing is ok
                if (deviceInstantLog != null)
                {

                    while (bContinue)
                    {

                        // Read once per pass so the check below uses a single value.
                        bIsEnabled = currentSession.isEnabled;

                        tsToNextCheck = DateTime.Now - dtLastSend;

                        if (bIsEnabled && 
                            tsToNextCheck.TotalMilliseconds > dTotalMilliSeconds)
                        {

                            // A failed read leaves dtLastSend unchanged, so the next attempt
                            // follows after only 100 ms instead of another 700 ms; the Ping line
                            // is written either way.
                            try
                            {
                                deviceInstantLog.ReadFirmwareVersion() ;
                                dtLastSend = DateTime.Now;
                            }
                            catch (Exception) {
                                Thread.Sleep(100);
                            }
                            Debug.WriteLine(string.Format("[{0}] Ping", DateTime.Now));

                        }
                        else
                            Thread.Sleep(50);
                        
                        // DoStop is checked after each pass, so stopping waits for at most one
                        // sleep or one read.
                        bContinue = !currentSession.DoStop;

                    }; // End of while
                } // End deviceInstantLog != null
            }
            catch (Exception ex)
            {
                // Any other exception ends the loop; after logging, finally still clears
                // IsRunning.
                UserMessages.ErrorLog("ConnectionPing.Run", ex.Message, ex);
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                // Stays null when the cast of args failed, so there is no flag to reset.
                if (currentSession != null)
                {
                    currentSession.IsRunning = false;
                }
            }

            Debug.WriteLine("[ConnectionPing.Run] Ende");
        }
        #endregion
    }

    
}
