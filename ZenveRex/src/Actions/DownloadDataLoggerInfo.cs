/*
 * Finds or creates the database entry for a connected data logger and exposes its ID through
 * Result_DataLoggerInfoID. Run executes on the thread built by CreateThread and receives the
 * action object as its argument. It marks the action running, raises the begin, progress and end
 * events, and reads the firmware version and the address settings from the device, retrying each
 * device read up to maximumDownloadTryCount times. Serial number, name and device type come from
 * DataLoggerInfo, which must be set before starting. The adapter then looks the logger up by
 * serial number and device type and inserts a new entry only when none is found.
 */
using System;
using System.Diagnostics;
using System.Threading;

using TELTAVIO.Devices;
using TELTAVIO.Data.V3;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Lädt die Datenloggerinfomationen
    /// </summary>
    public class DownloadDataLoggerInfo : BaseAction
    {

        /// <summary>
        /// Die Eigenschaft bezieht sich auf den MR Recon Eintrag des jeweiligen Datenloggers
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
        /// Referenz auf die Datenbank des SelroRixCenters
        /// </summary>
        TELTAVIODataAdapter fDataAdapter;

        /// <summary>
        /// Referenz auf die Datenbank des SelroRixCenters
        /// </summary>
        public TELTAVIODataAdapter DataAdapter
        {
            get { return fDataAdapter; }
            set { fDataAdapter = value; }
        }


        /// <summary>
        /// Maximaler Anzahl der Versuche einen Wert zu laden.
        /// </summary>
        private volatile int maximumDownloadTryCount = 3;

        /// <summary>
        /// ID des Datenloggereintrags in der Datenbank
        /// </summary>
        private Nullable<UInt64> pResult_DataLoggerInfoID = null;

        /// <summary>
        /// ID des Datenloggereintrags in der Datenbank
        /// </summary>
        public Nullable<UInt64> Result_DataLoggerInfoID
        {
            get
            {
                // Set only by a run that gets through the lookup or insert step. It is not cleared
                // when a run starts, so after a failed run it still holds any earlier value.
                return pResult_DataLoggerInfoID;
            }
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public DownloadDataLoggerInfo(): base()
        {
            
            // Both references must be assigned before starting. A null DataLoggerInfo makes Run
            // throw at once, and a null DataAdapter fails at the lookup step; in both cases the
            // outer catch ends the run with IsSuccess false.
            this.DataLoggerInfo = null;
            this.DataAdapter = null;
        }

        /// <summary>
        /// Erstellen des Thread-Objekts für die Aktion.
        /// </summary>
        override protected Thread CreateThread()
        {
            // Run is static, so the thread gets the action object as its argument and casts it
            // back at the start of Run.
            return new Thread(Run);
        }

        /// <summary>
        /// Methode zum starten der Aktion.
        /// </summary>
        static private void Run(Object args)
        {
            Debug.WriteLine("[DownloadDataLoggerInfo.Run] Begin");
            
            DownloadDataLoggerInfo actual = null;
            try
            {
                DataLoggerDevice DataLogger;

                // Progress is reported against a fixed maximum of 10. The progress++ calls report
                // 0, 1, 2, 3, 4 and 5, and no further value is posted before the end event.
                double MaximumValue = 10;
                Double progress = 0;

                Boolean finish;

                String serialnumber = String.Empty;
                String name = String.Empty;
                String company = String.Empty;
                String street = String.Empty;
                String zipcode = String.Empty;
                String location = String.Empty;
                String phone = String.Empty;
                String deviceType = String.Empty;
                
                // Placeholder only; it is overwritten from the device before any use.
                Version firmwareVersion = new Version(1, 0, 0, 0);

                // Objektreferenz ermitteln
                actual = (DownloadDataLoggerInfo)args;

                // RunCounter counts every start, including runs that fail later.
                actual.IsRunning = true;
                actual.RunCounter = actual.RunCounter + 1;

                // Stays false unless the final database step completes, so every early return and
                // every exception leaves the action marked as failed.
                actual.IsSuccess = false;

                // Kommunikationsdaten holen
                DataLogger = actual.DataLogger;

                // Bearbeitung beginnen...
                actual.LastException = null;
                Int32 tryCount;
                Int32 MaxRetryCount = actual.maximumDownloadTryCount;

                // Raised before any device access, so listeners see the begin event even when the
                // next line throws.
                actual.OnBeginProcessing(EventArgs.Empty);

                // Read directly from the device and used only for a new database entry.
                firmwareVersion = actual.DataLogger.FirmwareVersion;
                // A missing DataLoggerInfo aborts the run here, before any further device reads.
                if (actual.DataLoggerInfo != null)
                {
                    deviceType = actual.DataLoggerInfo.DeviceType;
                }
                else
                {
                    throw new Exception("Die Eigenschaft DataLoggerInfo wurde nicht definiert.");
                }
                actual.OnProcessing(new ProcessStateEventArgs(progress++, MaximumValue));

                #region Laden der Einstellungen des Geräts
                // The serial number and device type together form the lookup key at the end of
                // Run. Both must describe the same logger, or a second entry is created for it.
                if (actual.DataLoggerInfo != null)
                {
                    serialnumber = actual.DataLoggerInfo.SerialNumber;
                }
                else
                {
                    serialnumber = actual.DataLogger.SerialNumber;
                }
                actual.OnProcessing(new ProcessStateEventArgs(progress++, MaximumValue));

                if (actual.DataLoggerInfo != null)
                {
                    name = actual.DataLoggerInfo.Name;
                }
                else
                {
                    finish = false;
                    // Ends on the first successful read or after MaxRetryCount attempts. With the
                    // default of 3, a device that fails three times leaves finish false. The
                    // non-short-circuit & still evaluates both operands.
                    for (tryCount = 0; tryCount < MaxRetryCount & !finish; tryCount++)
                    {
                        try
                        {
                            name = DataLogger.ReadDeviceName();
                            finish = true;
                        }
                        catch (Exception exc)
                        {
                            Debug.WriteLine("[DownloadDataLoggerInfo.Run] Fehler beim laden der Einstellung Bezeichnung.");
                            Debug.WriteLine("Exception: " + exc.Message);
                            actual.LastException = exc;
                        }
                    }
                    // Gives up without an exception. IsSuccess stays false, LastException holds
                    // the last read error, and the finally block still raises OnEndProcessing.
                    if (finish == false) { return; }
                }
                actual.OnProcessing(new ProcessStateEventArgs(progress++, MaximumValue));

                finish = false;
                // This retry loop is the only one that pauses 50 ms after a failed read; the
                // others retry immediately.
                for (tryCount = 0; tryCount < MaxRetryCount & !finish; tryCount++)
                {
                    try
                    {
                        company = DataLogger.ReadCompany();
                        finish = true;
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteLine("[DownloadDataLoggerInfo.Run] Fehler beim laden der Einstellung Firma.");
                        Debug.WriteLine("Exception: " + exc.Message);
                        actual.LastException = exc;
                        Thread.Sleep(50);
                    }
                }
                // Any setting that cannot be read after all attempts ends the run the same way as
                // the name read above.
                if (finish == false) { return; }
                actual.OnProcessing(new ProcessStateEventArgs(progress++, MaximumValue));

                finish = false;
                for (tryCount = 0; tryCount < MaxRetryCount & !finish; tryCount++)
                {
                    try
                    {
                        street = DataLogger.ReadStreet();
                        finish = true;
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteLine("[DownloadDataLoggerInfo.Run] Fehler beim laden der Einstellung Straße.");
                        Debug.WriteLine("Exception: " + exc.Message);
                        actual.LastException = exc;
                    }
                }
                if (finish == false) { return; }
                actual.OnProcessing(new ProcessStateEventArgs(progress++, MaximumValue));

                finish = false;
                for (tryCount = 0; tryCount < MaxRetryCount & !finish; tryCount++)
                {
                    try
                    {
                        location = DataLogger.ReadLocation();
                        finish = true;
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteLine("[DownloadDataLoggerInfo.Run] Fehler beim laden der Einstellung Ort.");
                        Debug.WriteLine("Exception: " + exc.Message);
                        actual.LastException = exc;
                    }
                }
                if (finish == false) { return; }
                actual.OnProcessing(new ProcessStateEventArgs(progress++, MaximumValue));

                finish = false;
                for (tryCount = 0; tryCount < MaxRetryCount & !finish; tryCount++)
                {
                    try
                    {
                        zipcode = DataLogger.ReadZipCode();
                        finish = true;
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteLine("[DownloadDataLoggerInfo.Run] Fehler beim laden der Einstellung PLZ.");
                        Debug.WriteLine("Exception: " + exc.Message);
                        actual.LastException = exc;
                    }
                }
                if (finish == false) { return; }
                actual.OnProcessing(new ProcessStateEventArgs(progress++, MaximumValue));

                finish = false;
                for (tryCount = 0; tryCount < MaxRetryCount & !finish; tryCount++)
                {
                    try
                    {
                        phone = DataLogger.ReadPhone();
                        finish = true;
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteLine("[DownloadDataLoggerInfo.Run] Fehler beim laden der Einstellung Telefon.");
                        Debug.WriteLine("Exception: " + exc.Message);
                        actual.LastException = exc;
                    }
                }
                if (finish == false) { return; }
                #endregion

                // Lookup by serial number and device type only. Name, address and firmware fields
                // are used just for a new entry, so changed settings on a known logger are not
                // written here.
                var dataLoggerInfoID = actual.DataAdapter.GetDataLoggerID(serialnumber, deviceType);

                if (dataLoggerInfoID.HasValue)
                {
                    actual.pResult_DataLoggerInfoID = dataLoggerInfoID;
                }
                else
                {
                    // The value returned by the insert becomes the result ID directly.
                    UInt64 newDevice = actual.DataAdapter.InsertDataLoggerInfo(serialnumber, name, company, street, zipcode, location, phone, deviceType, firmwareVersion);
                    actual.pResult_DataLoggerInfoID = newDevice;
                }

                actual.IsSuccess = true;
            }
            catch (Exception exc)
            {
                // Errors from the device, a missing DataLoggerInfo or the adapter all end here.
                // LastException is replaced by this exception.
                actual.IsSuccess = false;
                actual.LastException = exc;
                Debug.WriteLine(exc.ToString());
            }
            finally
            {
                // Guards against a failed cast of args, in which case no end event can be raised.
                // Otherwise the end event is always raised before IsRunning is cleared.
                if (actual != null)
                {
                    actual.OnEndProcessing(EventArgs.Empty);
                    actual.IsRunning = false;
                }
            }
            Debug.WriteLine("[DownloadDataLoggerInfo.Run] Ende");
        }
    }
}
