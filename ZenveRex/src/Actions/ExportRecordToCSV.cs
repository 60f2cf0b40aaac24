/*
 * Exports the measurements of one record to a delimited text file on a worker thread that the base
 * class starts. Callers set DataAdapter, DataLoggerInfoRow, RecordID, ExportFileName and
 * optionally CSV_Separator, then call Start or StartWaitFinish. The static Run method reads those
 * values through the syncRoot-locked properties. It asks the adapter which measurement kinds the
 * record holds and picks a loader by the row's DeviceType. It then writes a header line of
 * localized titles, followed by one line per data row. The outcome is reported only through
 * IsSuccess and LastException, and RunCounter and IsRunning are updated at the end so that
 * StartWaitFinish can detect completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Data;

using TELTAVIO.Data;
using TELTAVIO.Data.V3;
using System.IO;

namespace ZenveRex.Actions
{
    /// <summary>
    /// Exportiert den mit <see cref="ExportRecordToCSV.RecordID"/> definierten Datensatz in eine CSV-Datei.
    /// </summary>
    /// <remarks>
    /// Version: 0.9.0
    /// Datum: 06.01.2016
    /// </remarks>
    public class ExportRecordToCSV : BaseAction
    {
        #region Privates Members

        /// <summary>
        /// Run reads this once and calls HasMeasurements and a Fill method on it; if it is left
        /// null, the first call throws inside the try block, which ends the run with LastException
        /// set and IsSuccess false.
        /// </summary>
        private TELTAVIODataAdapter pDataAdapter = null;
        /// <summary>
        /// Must contain a "DeviceType" column holding a string; its value selects the PDL or the
        /// other column layout.
        /// </summary>
        private DataRow pDataLoggerInfoRow = null;
        /// <summary>
        /// Passed unchanged to HasMeasurements and to whichever Fill method runs.
        /// </summary>
        private ulong pRecordID = ulong.MaxValue;
        /// <summary>
        /// The default empty string makes the StreamWriter constructor throw ArgumentException,
        /// which Run records as LastException.
        /// </summary>
        private string pExportFileName = string.Empty;
        private string[] pColumnNames = new string[] {};

        /// <summary>
        /// Written between header titles and between values; it is a string, so a separator of more
        /// than one character is written as given.
        /// </summary>
        private string pCSV_Separator = ";";

        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public ExportRecordToCSV()
            : base()
        {
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Liefert oder setzt das zu verwendende Datenadapter-Objekt.
        /// </summary>
        public TELTAVIODataAdapter DataAdapter
        {
            get { return this.pDataAdapter; }
            set { this.pDataAdapter = value; }
        }

        /// <summary>
        /// Guarded by the same syncRoot as the base class state, because the worker thread reads it
        /// while the caller's thread may set it.
        /// </summary>
        public DataRow DataLoggerInfoRow
        {
            get
            {
                DataRow r;
                lock (this.syncRoot)
                {
                    r = this.pDataLoggerInfoRow;
                }
                return r;
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.pDataLoggerInfoRow = value;
                }
            }
        }

        /// <summary>
        /// Enthält die RecordID welche geladen werden soll.
        /// </summary>
        public ulong RecordID
        {
            get
            {
                ulong r;
                lock (this.syncRoot)
                {
                    r = this.pRecordID;
                }
                return r;
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.pRecordID = value;
                }
            }
        }


        /// <summary>
        /// Liefert oder setzt den Dateinamen in welchen der Record exportiert wird.
        /// </summary>
        public string ExportFileName
        {
            get
            {
                string r;
                lock (this.syncRoot)
                {
                    r = this.pExportFileName;
                }
                return r;
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.pExportFileName = value;
                }
            }
        }

         /// <summary>
        /// Liefert oder setzt den zu verwendenden CSV-Separator.
        /// </summary>        
        public string CSV_Separator
        {
            get
            {
                string r;
                lock (this.syncRoot)
                {
                    r = this.pCSV_Separator;
                }
                return r;
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.pCSV_Separator = value;
                }
            }
        }

        #endregion

        #region Worker

        /// <summary>
        /// Start and StartWaitFinish call this for every run, so each run gets a new thread; they
        /// pass the action itself as the thread argument, which Run casts back.
        /// </summary>
        protected override Thread CreateThread()
        {
            return new Thread(new System.Threading.ParameterizedThreadStart(Run));
        }

        /// <summary>
        /// Führt den Export aus.
        /// </summary>
        /// <remarks>
        /// Lädt die Messwerte des Records und schreibt sie in die Exportdatei.
        /// 
        /// Die Prozedur verwendet folgende Objekte:
        ///   DataAdapter
        ///   DataLoggerInfoRow
        ///   RecordID
        ///   ExportFileName
        /// </remarks>
        private static void Run(Object args)
        {
            // Stays null until the cast succeeds; catch and finally test it, so an argument of the
            // wrong type updates no state and raises no end event.
            ExportRecordToCSV currentThread = null;
            TELTAVIODataAdapter currentDataAdapter = null;

            System.Diagnostics.Debug.WriteLine("[ExportRecordToCSV.Run] Begin");

            try
            {
                // The argument is the instance passed by worker.Start(this) in the base class.
                currentThread = (ExportRecordToCSV)args;
                // IsRunning becomes true only here on the worker thread and not in Start, which is
                // why StartWaitFinish also waits for RunCounter to change.
                currentThread.IsRunning = true;
                // Clears the result of any previous run, so a reused instance does not report an
                // old success or error while it is running.
                currentThread.IsSuccess = false;
                currentThread.LastException = null;

                // Cached lokale Kopien der zu verwendenden Objekte.
                currentDataAdapter = currentThread.DataAdapter;

                bool hasPressure, hasTemperature, hasPulse, hasFlow, hasTurbidity, hasConductivity; 
                // The same six flags decide both the header titles and the values in each row,
                // which keeps the columns aligned. Pressure is used for both device kinds,
                // temperature and pulse only for PDL, and flow, turbidity and conductivity only
                // for the other kind.
                currentDataAdapter.HasMeasurements(currentThread.RecordID, out hasPressure, out hasTemperature, out hasPulse, out hasFlow, out hasTurbidity, out hasConductivity);

                // Gibt ein Beginn der Abarebitung bekannt.
                currentThread.OnBeginProcessing(EventArgs.Empty);
                
                #region Datenbearbeitung

                using (DataTable data = new DataTable())
                {
                    // Lade die benötigten Daten.
                    bool isPDL;
                    // A DBNull or non-string value makes this cast throw; the exception is
                    // recorded as LastException.
                    string deviceType = (string)currentThread.DataLoggerInfoRow["DeviceType"];
                    // The comparison ignores case, so "pdl" selects the PDL path, while a value
                    // such as "PDL2" takes the other path.
                    isPDL = string.Compare(deviceType, "PDL", true) == 0;
                    
                    if(isPDL)
                    {
                        // Both loaders fill the same table, which must later provide a DateTime
                        // "Stamp" column and every measurement column that the row loop reads.
                        currentDataAdapter.FillPreDatLogMeasurements(data, currentThread.RecordID, 0, int.MaxValue);
                    }
                    else
                    {
                        currentDataAdapter.FillHyDatLogMeasurements(data, currentThread.RecordID);
                    }
                    

                    // Creates or overwrites the file. If writing fails partway, the using block
                    // still disposes the writer before the catch block runs.
                    using (StreamWriter sw = new StreamWriter(currentThread.ExportFileName))
                    {
                        // Read once, so a change to CSV_Separator during the run cannot mix two
                        // separators in one file.
                        string separator = currentThread.CSV_Separator;

                        #region Header-Zeile schreiben

                        string[] cols;
                        if (isPDL)
                        {
                            List<string> l = new List<string>();
                            // The header always starts with Date and Time; for example, a PDL
                            // record with pressure and pulse but no temperature produces
                            // Date;Time;Pressure;Pulse.
                            l.Add(MainWindow.MainLanguageManager["Column_Record_Date"]);
                            l.Add(MainWindow.MainLanguageManager["Column_Record_Time"]);
                            if (hasPressure) l.Add(MainWindow.MainLanguageManager["Column_Record_Preasure"]);
                            if (hasTemperature) l.Add(MainWindow.MainLanguageManager["Column_Record_Temperature"]);
                            if (hasPulse) l.Add(MainWindow.MainLanguageManager["Column_Record_Pulse"]);

                            cols = l.ToArray();
                        }
                        else
                        {
                            List<string> l = new List<string>();
                            l.Add(MainWindow.MainLanguageManager["Column_Record_Date"]);
                            l.Add(MainWindow.MainLanguageManager["Column_Record_Time"]);                            
                            if (hasPressure) l.Add(MainWindow.MainLanguageManager["Column_Record_Preasure"]);
                            if (hasFlow) l.Add(MainWindow.MainLanguageManager["Column_Record_Flow"]);
                            if (hasTurbidity) l.Add(MainWindow.MainLanguageManager["Column_Record_Turbidity"]);
                            if (hasConductivity) l.Add(MainWindow.MainLanguageManager["Column_Record_Conductivity"]);

                            cols = l.ToArray();
                        }

                        if (cols != null)
                        {
                            // A separator goes before every title except the first, so three
                            // titles A, B and C become "A;B;C" with no separator at either end.
                            for (int colIndex = 0; colIndex < cols.Length; colIndex++)
                            {
                                if (colIndex != 0)
                                    sw.Write(separator);
                                sw.Write(cols[colIndex]);
                            }
                            sw.WriteLine();
                        }

                        #endregion

                        // If the table has no rows, the file contains only the header line.
                        foreach (DataRow row in data.Rows)
                        {   
                            // The short date pattern comes from the current culture of the worker
                            // thread.
                            sw.Write(((System.DateTime)row["Stamp"]).ToShortDateString());
                            sw.Write(separator);                            
                            // Milliseconds follow a colon. In a custom format ":" is the culture's
                            // time separator, so 14:05:09.123 becomes "14:05:09:123" under a
                            // colon-separated culture.
                            sw.Write(((System.DateTime)row["Stamp"]).ToString("HH:mm:ss:fff"));
                            if(isPDL)
                            {
                                // Each value is preceded by the separator and appears in the same
                                // order as its header title, so the columns stay aligned.
                                if (hasPressure)
                                {
                                    sw.Write(separator);
                                    // Write(object) uses the value's ToString, so a DBNull value
                                    // becomes an empty field and numbers follow the current
                                    // culture's format.
                                    sw.Write(row["Preasure"]);
                                }
                                if (hasTemperature)
                                {
                                    sw.Write(separator);
                                    sw.Write(row["Temperature"]);
                                }
                                if (hasPulse)
                                {
                                    sw.Write(separator);
                                    sw.Write(row["Pulse"]);
                                }
                            }
                            else
                            {
                                // Uses the same order as the non-PDL header branch: pressure,
                                // flow, turbidity, conductivity.
                                if (hasPressure)
                                {
                                    sw.Write(separator);
                                    sw.Write(row["Preasure"]);
                                }
                                if (hasFlow)
                                {
                                    sw.Write(separator);
                                    sw.Write(row["Flow"]);
                                }
                                if (hasTurbidity)
                                {
                                    sw.Write(separator);
                                    sw.Write(row["Turbidity"]);
                                }
                                if (hasConductivity)
                                {
                                    sw.Write(separator);
                                    sw.Write(row["Conductivity"]);
                                }
                            }                            

                            sw.WriteLine();
                        }

                        // The file is closed before IsSuccess is set, so success is reported only
                        // after all data has been written.
                        sw.Flush();
                        sw.Close();
                    }




                    // Arbeitsschritt beenden.
                    currentThread.IsSuccess = true;
                }

                #endregion
            }
            catch (System.Exception ex)
            {
                // Exceptions are not rethrown; callers learn of a failure only through IsSuccess
                // and LastException after EndProcessing or after StartWaitFinish returns.
                System.Diagnostics.Debug.WriteLine(ex.ToString());

                // Meldet eine Exception in den Thread weiter.
                if (currentThread != null)
                {
                    currentThread.LastException = ex;
                }
            }
            finally
            {
                if (currentThread != null)
                {
                    // Gibt ein Ende der Abarebitung bekannt.
                    currentThread.OnEndProcessing(EventArgs.Empty);
                    // EndProcessing handlers run on the worker thread while IsRunning is still
                    // true. The counter then increments before IsRunning is cleared, and
                    // StartWaitFinish needs both changes before it returns.
                    currentThread.RunCounter++;
                    currentThread.IsRunning = false;
                }
            }

            System.Diagnostics.Debug.WriteLine("[ExportRecordToCSV.Run] Ende");
        }       

        #endregion
    }
}
