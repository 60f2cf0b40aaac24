/*
 * Writes a fixed sequence of settings from a keyed dictionary to a data logger on a worker thread,
 * reporting progress as it goes and recording which setting failed. The caller fills OptionValues,
 * and the thread built by CreateThread runs Run with this instance as its argument. Run writes
 * device name, company, street, location, the Key_ZipCode entry, phone, brightness, contrast and
 * lighting time in that order, then date and time when that key is present. Each setting gets up
 * to maximumDownloadTryCount tries. The first setting that fails all its tries is stored in
 * ErrorOptionStep and ends the run with IsSuccess false, and nothing here undoes the writes that
 * already succeeded.
 */
using System;
using System.Diagnostics;
using TELTAVIO.Data;
using TELTAVIO.Devices;

namespace ZenveRex.Actions
{
    public class UploadOptions : BaseAction
    {
        /// <summary>
        /// Keys into OptionValues. Run reads each value with the type its write call needs, and
        /// ErrorOptionStep reports the constant of the step that failed. Key_ZipCode holds the text
        /// "Executer", so the caller must store the zip code under that text.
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
        /// <summary>
        /// The caller fills this before the run and the worker thread reads it; Run never writes to
        /// it.
        /// </summary>
        private ThreadDictionary<string, object> pOptionValues;

        public UploadOptions()
            : base()
        {
            // Created once and empty. The setter is private, so callers fill this instance instead
            // of replacing it.
            OptionValues = new ThreadDictionary<string, object>();
        }

        public ThreadDictionary<string, object> OptionValues
        {
            get { return pOptionValues; }
            private set { pOptionValues = value; }
        }

        /// <summary>
        /// Beschreibt den Schritt, bei dem die letzte Einstellung nicht zum
        /// Datenlogger übertragen werden konnte.
        /// </summary>
        public string ErrorOptionStep
        {
            get
            {
                // Reads take the base class's syncRoot lock; Run's writes go through the setter,
                // which does not take it.
                lock (syncRoot)
                {
                    return pErrorOptionStep;
                }
            }
            protected set
            {
                pErrorOptionStep = value;
            }
        }
        /// <summary>
        /// Empty means no step failed in the latest run. Run clears it at the start and sets it to
        /// a Key_* constant just before returning from a failed step.
        /// </summary>
        private string pErrorOptionStep = string.Empty;
        /// <summary>
        /// Tries per setting. Run copies it once at the start, so a change made during a run only
        /// takes effect on the next run.
        /// </summary>
        private volatile int maximumDownloadTryCount = 3;

        protected override System.Threading.Thread CreateThread()
        {
            // Run is static and matches ParameterizedThreadStart, so the instance reaches it only
            // through the object passed to Thread.Start.
            return new System.Threading.Thread(Run);
        }

        /// <summary>
        /// Thread-Prozedur
        /// </summary>
        /// <remarks>
        /// Der Übergabeparameter muss die Instanz der Klasse/Unterklasse sein.
        /// </remarks>
        /// <param name="args"></param>
        private static void Run(object args)
        {
            // Declared outside the try so that catch and finally can check whether the cast
            // worked. A null argument or one of another type leaves it null, and then neither
            // LastException nor the end event is touched.
            UploadOptions durationAction = null;

            Debug.WriteLine("[UploadOptions.Run] Begin");
            try
            {
                // Progress counts from 0 against a fixed maximum of 10. Ten OnProcessing calls
                // report 0 through 9: one before each of the nine fixed settings and one before
                // the optional date step.
                double minimumTrackBarMaximum = 10;
                double actualStep = 0;

                // Pause in milliseconds before each progress report.
                double sleepStep = 10;
                durationAction = (UploadOptions)args;
                // The state is reset at the start so that a rerun does not carry over the previous
                // failure; IsSuccess becomes true only at the very end.
                durationAction.IsRunning = true;
                durationAction.IsSuccess = false;
                durationAction.ErrorOptionStep = string.Empty;

                DataLoggerDevice logger = durationAction.DataLogger;
                // Local copy used by every retry loop below.
                int maximumDownloadTryCount = durationAction.maximumDownloadTryCount;

                // Raised before any write. An exception from a handler lands in the outer catch,
                // not in a retry loop.
                durationAction.OnBeginProcessing(EventArgs.Empty);
                System.Threading.Thread.Sleep((int)sleepStep);
                // The postfix increment reports 0, then moves actualStep to 1 for the next report.
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                bool isSuccess = false;
                int tryCount = 0;
                // Every setting uses this retry pattern. With 3 tries, tryCount takes the values
                // 0, 1 and 2; a success leaves the loop through !isSuccess, and the third failure
                // triggers the abort check below.
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // The value is read inside the try, so a value that is not a string fails
                        // the cast and counts as a failed try, just like a device error.
                        string deviceName = (string)durationAction.OptionValues[Key_DeviceName];
                        logger.WriteDeviceName(deviceName);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        // Waits 500 ms after every failed try, including the last one, before
                        // retrying or giving up.
                        System.Threading.Thread.Sleep(500);
                        #region Version 1.2.0
                        // For a PreDatLog both buffer reset calls run before the next try; other
                        // logger types are retried without a reset.
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        // Every failed try is logged, not only the last, so a setting that fails
                        // completely leaves three entries. The German label names the setting.
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Bezeichnung",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung DeviceName");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    // tryCount is only increased after this check, so the abort comes on the
                    // failure at tryCount 2 (3 - 1). The return still runs the finally, which
                    // raises OnEndProcessing and clears IsRunning.
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        // Records which setting stopped the run. The return skips every later
                        // setting, including the date and time.
                        durationAction.ErrorOptionStep = Key_DeviceName;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // Attempted only after the device name was written; a device name that
                        // fails all its tries means the company is never sent.
                        string company = (string)durationAction.OptionValues[Key_Company];
                        logger.WriteCompany(company);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);
                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Firma",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung Company");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.ErrorOptionStep = Key_Company;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // Same pattern as above; the value must be a string or null to pass the
                        // cast.
                        string street = (string)durationAction.OptionValues[Key_Street];
                        logger.WriteStreet(street);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);
                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Straße",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung Street");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.ErrorOptionStep = Key_Street;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // Read under Key_Loacation, whose key text is "Location".
                        string location = (string)durationAction.OptionValues[Key_Loacation];
                        logger.WriteLocation(location);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);
                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Ort",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung Location");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.ErrorOptionStep = Key_Loacation;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // Read under Key_ZipCode, whose key text is "Executer", so OptionValues
                        // must hold the zip code under that text.
                        string zipCode = (string)durationAction.OptionValues[Key_ZipCode];
                        logger.WriteZipCode(zipCode);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);
                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "PLZ",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung Executer");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.ErrorOptionStep = Key_ZipCode;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // Last of the six text settings; the next two settings need numbers
                        // instead of strings.
                        string phone = (string)durationAction.OptionValues[Key_Phone];
                        logger.WritePhone(phone);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);
                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Telefon",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung Phone");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.ErrorOptionStep = Key_Phone;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // The value must be a boxed double, because an int or a string fails the
                        // cast and uses up the tries. It is scaled by ten and rounded by
                        // Convert.ToByte, so 2.5 becomes 25. A result outside 0 to 255 throws
                        // OverflowException; for example, 25.6 gives 256.
                        byte brightness = Convert.ToByte((double)durationAction.OptionValues[Key_Brightness] * 10.0);
                        logger.WriteBrightness(brightness);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);
                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Helligkeit",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung Brightness");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.ErrorOptionStep = Key_Brightness;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // Uses the same boxed double cast and tenfold scaling as brightness, so
                        // 1.2 becomes 12, and a value above about 25.5 overflows the byte.
                        byte contrast = Convert.ToByte((double)durationAction.OptionValues[Key_Contrast] * 10.0);
                        logger.WriteContrast(contrast);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);

                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Kontrast",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung Contrast");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.pErrorOptionStep = Key_Contrast;
                        return;
                    }
                    tryCount++;
                }
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));
                isSuccess = false;
                tryCount = 0;
                while (tryCount < maximumDownloadTryCount && !isSuccess)
                {
                    try
                    {
                        // Lighting time comes as a number (the form hands a double?) and is written
                        // unscaled; values outside 0 to 255 throw and use up the retries.
                        byte lightingTime = Convert.ToByte(durationAction.OptionValues[Key_LightingTime]);
                        logger.WriteLightingTime(lightingTime);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(500);

                        #region Version 1.2.0
                        if (logger is PreDatLog)
                        {
                            PreDatLog preDat = (PreDatLog)logger;
                            preDat.ResetDeviceBuffers();
                            preDat.ResetBuffers();
                        }
                        #endregion
                        SK.UserMessage.UserMessages.ErrorLog(
                            string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                            "Beleuchtungsdauer",
                            ex);
                        System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung LightingTime");
                        System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                    }
                    if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                    {
                        durationAction.ErrorOptionStep = Key_LightingTime;
                        return;
                    }
                    tryCount++;
                }
                // Final progress report (9 of 10), made whether or not the date step follows.
                System.Threading.Thread.Sleep((int)sleepStep);
                durationAction.OnProcessing(new ProcessStateEventArgs(actualStep++, minimumTrackBarMaximum));

                #region Nach der if-Anweisung wird das Datum/Uhrzeit am Datenlogger aktualisiert!
                // Only the date and time are optional: the other keys are read without a
                // ContainsKey check. Without this key, the run succeeds right after the lighting
                // time.
                if (durationAction.OptionValues.ContainsKey(Key_DateTime))
                {
                    isSuccess = false;
                    tryCount = 0;
                    while (tryCount < maximumDownloadTryCount && !isSuccess)
                    {
                        try
                        {
                            // The value must be a TELTAVIODateTime; any other type fails the cast
                            // and uses up the tries like a device error.
                            TELTAVIODateTime osd = (TELTAVIODateTime)durationAction.OptionValues[Key_DateTime];
                            logger.WriteDateTime(osd);
                            isSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            System.Threading.Thread.Sleep(500);

                            #region Version 1.2.0
                            if (logger is PreDatLog)
                            {
                                PreDatLog preDat = (PreDatLog)logger;
                                preDat.ResetDeviceBuffers();
                                preDat.ResetBuffers();
                            }
                            #endregion
                            SK.UserMessage.UserMessages.ErrorLog(
                                string.Format("{0}.{1}", "ZenveRex.Actions.UploadOptions", "Run"),
                                "Datum Uhrzeit",
                                ex);
                            System.Diagnostics.Debug.WriteLine("[UploadOptions.Run] Fehler beim speichern der Einstellung DateTime");
                            System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
                        }
                        if (!isSuccess && tryCount >= maximumDownloadTryCount - 1)
                        {
                            durationAction.ErrorOptionStep = Key_DateTime;
                            return;
                        }
                        tryCount++;
                    }
                }
                #endregion

                // Reached only when every attempted setting succeeded, because each failed step
                // returns earlier.
                durationAction.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // Catches failures outside the retry loops, such as a bad argument, a throwing
                // event handler or a failing error log call. These go to LastException, while a
                // failed step leaves LastException alone and sets ErrorOptionStep instead.
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                if (durationAction != null) durationAction.LastException = ex;
            }
            finally
            {
                // The finally runs after a full run, after a failed step's return, and after an
                // exception. Handlers of OnEndProcessing still see IsRunning as true, because it
                // is cleared afterwards.
                if (durationAction != null)
                {
                    durationAction.OnEndProcessing(EventArgs.Empty);
                    durationAction.IsRunning = false;
                }
            }
            // Not reached when a failed step returns from inside the try; it runs only after a
            // full run or after the outer catch.
            Debug.WriteLine("[UploadOptions.Run] Ende");
        }
    }
}
