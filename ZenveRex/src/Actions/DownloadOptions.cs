/*
 * Reads a fixed series of settings from the data logger on a background thread and collects them
 * in a shared dictionary keyed by the Key_ constants. Run reads the settings in this order: device
 * name, company, street, location, zip code, phone, brightness, contrast and lighting time, and
 * then date and time when the logger is a PreDatLog. It raises a progress event before each of
 * these steps. Each setting gets up to maximumDownloadTryCount attempts, and the first setting
 * that still fails stops the run and leaves its key in ErrorOptionStep. Begin and end events
 * bracket the run, and IsSuccess is set only after the last setting has been stored.
 */
using System;
using System.Threading;
using System.Diagnostics;
using TELTAVIO.Devices;
using TELTAVIO.Data;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Implementierung zum laden aller Einstellungen aus einem PDL 
    /// </summary>
    public class DownloadOptions : BaseAction
    {
        #region Constants

        /// <summary>
        /// Keys under which Run stores each setting in Results; code reading Results must use these
        /// same strings to find the values.
        /// </summary>
        public const string Key_DeviceName = @"DeviceName";
        public const string Key_Company = @"Company";
        public const string Key_Street = @"Street";
        public const string Key_Loacation = @"Location";
        /// <summary>
        /// The zip code value is stored under the string "Executer", so readers must look it up
        /// through this constant and not through a literal matching the constant's name.
        /// </summary>
        public const string Key_ZipCode = @"Executer";
        public const string Key_Phone = @"Phone";
        public const string Key_Brightness = @"Brightness";
        public const string Key_Contrast = @"Contrast";
        public const string Key_LightingTime = "LightingTime";
        public const string Key_DateTime = "DateTime";

        #endregion

        #region Fields

        /// <summary>
        /// Backing store for Results; written by the thread running Run and read through Results by
        /// other code. It is created once in the constructor and only cleared, never replaced, by
        /// Run.
        /// </summary>
        private ThreadDictionary<string, object> pResults;

        /// <summary>
        /// Key of the setting that could not be read, or empty when no step has failed; accessed
        /// only through ErrorOptionStep, which takes syncRoot.
        /// </summary>
        private string pErrorOptionStep = string.Empty;

        /// <summary>
        /// wie vielmal soll der Datenlogger versucht werden auszulesen
        /// </summary>
        private volatile int maximumDownloadTryCount = 3;

        #endregion

        /// <summary>
        /// initialisiert ein neues Object
        /// </summary>
        public DownloadOptions()
        {
            // The dictionary is created once here; Run clears and refills this same instance on
            // every run, so a reference obtained from Results stays the live one across runs.
            Results = new ThreadDictionary<string, object>();
        }

        /// <summary>
        /// alle objekte welche ausgelesen werden sollen
        /// </summary>
        public ThreadDictionary<string, object> Results
        {
            // Returns the live dictionary that Run fills, so reading it while IsRunning is true
            // can show only the settings stored so far.
            get { return pResults; }
            private set { pResults = value; }
        }

        /// <summary>
        /// Objekt an dem der Fehler beim laden festgestellt wurde
        /// </summary>
        public string ErrorOptionStep
        {
            // Both accessors lock syncRoot, so the worker thread's write and a caller's read of
            // the failing key go through the same lock.
            get { lock (syncRoot) return pErrorOptionStep; }
            protected set { lock (syncRoot) pErrorOptionStep = value; }
        }

        /// <summary>
        /// implementierung um die Objekte des PDL zu laden
        /// </summary>
        protected override Thread CreateThread()
        {
            // Run is static and gets its instance only through the thread parameter, so the thread
            // must be started with this DownloadOptions object as its argument, or the cast in Run
            // fails.
            return new Thread(Run);
        }

        /// <summary>
        /// Rückgabe aller abgespeicherten Objekte
        /// </summary>
        /// <param name="args">zu verwendente Parameter</param>
        private static void Run(object args)
        {
            // Declared outside the try so the finally block can tell whether the cast succeeded;
            // if it stays null, no end event is raised and IsRunning is left untouched.
            DownloadOptions doOptions = null;
            System.Diagnostics.Debug.WriteLine("[DownloadOptions.Run] Begin");
            try
            {
                // Total passed with every progress event. Ten events are raised in all, with the
                // step counter passing 0 through 9, and the last of them is raised even when the
                // date and time step is skipped.
                double startWert = 10;
                double englishSchnittstelleTotalStep = 0;
                bool isSuccessIteration = false;     //bool, ob die Iteration geglückt ist. 
                int preparationTime = 10;   // Zeit, bis angefangen wird abzufragen
                int sleepTime = 500;    // Zeit, die zwischen den Versuchen gewartet werden soll. Damit nicht in den Timeout rein gelaufen wird.

                // An argument of another type throws InvalidCastException here, and a null
                // argument throws at the next line; both go to the outer catch with doOptions
                // still null.
                doOptions = (DownloadOptions)args;
                doOptions.IsRunning = true;
                doOptions.IsSuccess = false;

                // Captured once, so every retry loop below reads from and resets this same
                // reference.
                var logger = doOptions.DataLogger;

                // Cleared before any step, so a failure key from an earlier run does not remain
                // after a later run that succeeds.
                doOptions.ErrorOptionStep = string.Empty;

                // Read once from the volatile field, so the number of attempts is fixed for the
                // whole run. With a count of 0 no loop body runs, and the run stops at the first
                // step with ErrorOptionStep set to DeviceName.
                int tryCount = doOptions.maximumDownloadTryCount;

                // Raised after IsRunning and IsSuccess are set, so begin handlers see IsRunning
                // true and IsSuccess false.
                doOptions.OnBeginProcessing(new EventArgs());

                // Emptied at the start so that a run that stops early holds only the settings read
                // before the failing one. For example, a failure at Street leaves only DeviceName
                // and Company in Results.
                doOptions.Results.Clear();

                //warten (Vorbereitung)
                Thread.Sleep(preparationTime);

                // First progress event, with step 0 of 10; the post-increment means the value
                // passed is the number of steps already finished.
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region DeviceName

                //GerätName
                isSuccessIteration = false;
                // The loop ends as soon as one attempt succeeds. Each failed attempt costs at
                // least 500 ms of sleep, so three failures hold this step for at least 1.5 s
                // before it gives up.
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        // If the read throws, Add is skipped for this attempt and the catch below
                        // waits before the next try.
                        object temp = logger.ReadDeviceName();
                        doOptions.Results.Add(Key_DeviceName, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        // Only PreDatLog loggers have ResetDeviceBuffers and then ResetBuffers
                        // called between attempts; other logger types just wait and try again.
                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }
                        // Every failed attempt is logged, not only the last one, so a step that
                        // fails three times produces three log entries.
                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Bezeichnung", e);
                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung DeviceName");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                // All attempts failed, so the key is recorded and the method returns. The finally
                // block still raises the end event and clears IsRunning, while IsSuccess stays
                // false.
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_DeviceName;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                // Every following step repeats the device name pattern: a short pause, a progress
                // event, a retry loop with the same wait and reset handling, and an early return
                // that names the step's key.
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region Company

                // Firma
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        object temp = logger.ReadCompany();
                        doOptions.Results.Add(Key_Company, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }
                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Firma", e);
                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung Company");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_Company;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region Street

                //Strasse
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        object temp = logger.ReadStreet();
                        doOptions.Results.Add(Key_Street, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }
                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Straße", e);
                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung Street");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_Street;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region Location

                //Ort
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        object temp = logger.ReadLocation();
                        // The value is stored under Key_Loacation, whose string is "Location".
                        doOptions.Results.Add(Key_Loacation, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }
                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Ort", e);
                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung Location");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_Loacation;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region Executer


                //PLZ
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        object temp = logger.ReadZipCode();
                        // Because Key_ZipCode's value is "Executer", this entry appears in Results
                        // under that string.
                        doOptions.Results.Add(Key_ZipCode, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }

                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "PLZ", e);

                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung Executer");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_ZipCode;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region Phone

                //Telefon
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        object temp = logger.ReadPhone();
                        doOptions.Results.Add(Key_Phone, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }
                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Telefon", e);

                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung Phone");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_Phone;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region Brightness

                //Helligkeit
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        // The raw reading is divided by ten and stored as a double; a raw 57
                        // becomes 5.7. Readers must unbox a double for this key.
                        double temp = logger.ReadBrightness() / 10d;
                        doOptions.Results.Add(Key_Brightness, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }

                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Helligkeit", e);

                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung Brightness");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_Brightness;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region Contrast

                //Kontrast
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        // Uses the same scaling as brightness: a raw 120 is stored as 12.0, also
                        // as a double.
                        double temp = logger.ReadContrast() / 10d;
                        doOptions.Results.Add(Key_Contrast, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }

                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Kontrast", e);

                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung Contrast");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_Contrast;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region LightingTime

                //Beleuchtungsdauer
                isSuccessIteration = false;
                for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                {
                    try
                    {
                        // Stored as a decimal, so readers of Key_LightingTime must unbox a decimal
                        // rather than a double.
                        decimal temp = (decimal)logger.ReadLightingTime();
                        doOptions.Results.Add(Key_LightingTime, temp);
                        isSuccessIteration = true;
                    }
                    catch (Exception e)
                    {
                        //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                        Thread.Sleep(sleepTime);

                        if (logger is PreDatLog)
                        {
                            PreDatLog sLog = (PreDatLog)logger;
                            sLog.ResetDeviceBuffers();
                            logger.ResetBuffers();
                        }

                        SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Beleuchtungsdauer", e);

                        Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung LightingTime");
                        Debug.WriteLine("Exception: " + e.Message);
                    }
                }
                if (isSuccessIteration == false)
                {
                    doOptions.ErrorOptionStep = Key_LightingTime;
                    return;
                }

                #endregion

                //warten (mit Erhoehung des Fortschritts)
                Thread.Sleep(preparationTime);
                // Last progress event, with step 9; it is raised for every logger type, even when
                // the date and time block below is skipped.
                doOptions.OnProcessing(new ProcessStateEventArgs(englishSchnittstelleTotalStep++, startWert));

                #region DateTime

                //nur beim PreDatLog prüfen
                if (doOptions.DataLogger is PreDatLog)
                {
                    //Datum Uhrzeit
                    isSuccessIteration = false;
                    for (int i = 0; i < tryCount && !isSuccessIteration; i++)
                    {
                        try
                        {
                            object temp = logger.ReadDateTime();
                            doOptions.Results.Add(Key_DateTime, temp);
                            isSuccessIteration = true;
                        }
                        catch (Exception e)
                        {
                            //warten bis nächster versuch (sonst nächster versuch gleich timeout)
                            Thread.Sleep(sleepTime);

                            if (logger is PreDatLog)
                            {
                                PreDatLog sLog = (PreDatLog)logger;
                                sLog.ResetDeviceBuffers();
                                logger.ResetBuffers();
                            }

                            SK.UserMessage.UserMessages.ErrorLog("ZenveRex.Actions.DownloadOptions.Run", "Datum Uhrzeit", e);

                            Debug.WriteLine("[DownloadOptions.Run] Fehler beim laden der Einstellung DateTime");
                            Debug.WriteLine("Exception: " + e.Message);
                        }
                    }
                    if (isSuccessIteration == false)
                    {
                        // Date and time is the only step that can fail for PreDatLog alone; for
                        // other loggers this failure path does not exist.
                        doOptions.ErrorOptionStep = Key_DateTime;
                        return;
                    }
                }

                #endregion

                // Reached only when every step performed has stored its value; any early return or
                // exception leaves IsSuccess false.
                doOptions.IsSuccess = true;
            }
            catch (Exception e)
            {
                // Exceptions outside the retry loops, such as a failed cast of args, only reach
                // debug output. When doOptions exists, IsSuccess stays false and ErrorOptionStep
                // stays empty, which separates this case from a failed read.
                System.Diagnostics.Debug.WriteLine(e.ToString());
            }
            finally
            {
                if (doOptions != null)
                {
                    // The end event is raised before IsRunning is cleared, so its handlers still
                    // see IsRunning as true, while IsSuccess and ErrorOptionStep already hold
                    // their final values.
                    doOptions.OnEndProcessing(new EventArgs());
                    doOptions.IsRunning = false;
                }
            }
            // This line is not reached when a step fails, because that step's return leaves the
            // method right after the finally block. It runs after a full success or after the
            // outer catch.
            System.Diagnostics.Debug.WriteLine("[DownloadOptions.Run] Ende");
        }
    }
}
