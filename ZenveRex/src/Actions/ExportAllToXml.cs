/*
 * Exports data-logger records for a date range to one XML file on a background thread.
 * CreateThread gives the base class a thread whose start argument must be this instance, because
 * the static Run casts it back. Run copies the settings, then reports named progress steps through
 * a progress-state object that it hands out in the begin event. It gathers loggers, their records
 * and measurements by device type into tables of one DataSet, and writes the set with its schema.
 * Any exception is caught and stored in LastException; the finally block marks the finish step
 * and, when the cast succeeded, raises the end event and clears IsRunning.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using System.Data;
using System.IO;
using System.Xml;
using System.Text;

namespace ZenveRex.Actions {
    public class ExportAllToXml : BaseAction {
        public ExportAllToXml() : base() {
        }

        /// <summary>
        /// Run reads the adapter both through its local copy da and through ea.DataAdapter, so
        /// replacing it during an export would split the fill calls between two adapters; unlike
        /// the other settings it is not locked.
        /// </summary>
        private TELTAVIO.Data.V3.TELTAVIODataAdapter pDataAdapter;
        public TELTAVIO.Data.V3.TELTAVIODataAdapter DataAdapter {
            get => pDataAdapter;
            set => pDataAdapter = value;
        }

        /// <summary>
        /// Target path: any existing file there is deleted before the export, and the new file is
        /// opened with CreateNew.
        /// </summary>
        private string pExportFileName = string.Empty;
        /// <summary>
        /// This and the date settings are read and written under the base syncRoot lock, because
        /// the caller sets them while the worker thread reads them.
        /// </summary>
        public string ExportFileName {
            get {
                lock (base.syncRoot) {
                    return pExportFileName;
                }
            }
            set {
                lock (base.syncRoot) {
                    pExportFileName = value;
                }
            }
        }
        /// <summary>
        /// Defaults to MinValue, so an unset lower bound includes every date; it is passed with
        /// DateTo to FillRecords.
        /// </summary>
        private DateTime pDateFrom = DateTime.MinValue;
        public DateTime DateFrom {
            get {
                lock (base.syncRoot) {
                    return pDateFrom;
                }
            }
            set {
                lock (base.syncRoot) {
                    pDateFrom = value;
                }
            }
        }

        /// <summary>
        /// Defaults to MaxValue, which leaves the range open above.
        /// </summary>
        private DateTime pDateTo = DateTime.MaxValue;
        public DateTime DateTo {
            get {
                lock (base.syncRoot) {
                    return pDateTo;
                }
            }
            set {
                lock (base.syncRoot) {
                    pDateTo = value;
                }
            }
        }

        #region implement virtual methodes 
        /// <summary>
        /// Run is static, so the instance reaches it only as the thread start argument.
        /// </summary>
        protected override Thread CreateThread() {
            return new Thread(new ParameterizedThreadStart(ExportAllToXml.Run));
        }


        private static void Run(object args) {
            ExportAllToXml ea = null;
            TELTAVIO.Data.V3.TELTAVIODataAdapter da = null;
            // Steps are later selected by name, so every name used below must match one registered
            // in Init.
            ProgressStates.DefaultProgrssState states = new ProgressStates.DefaultProgrssState();

            System.Diagnostics.Debug.WriteLine("[ExportAllToXml.Run] Begin");
            try {
                ea = (ExportAllToXml)args;

                // Flags are reset before any work so a repeated run does not report the previous
                // result.
                ea.IsRunning = true;
                ea.IsSuccess = false;
                ea.LastException = null;

                // The range is copied once, so changing DateFrom or DateTo mid-export does not
                // affect loggers that are processed later.
                DateTime dateFrom = ea.DateFrom;
                DateTime dateTo = ea.DateTo;
                da = ea.DataAdapter;

                //初始化進度條
                states.Init(new KeyValuePair<string, double>[]{
                    new KeyValuePair<string, double>("ProgressState_ExportLoggers",1)
                    
                    ,new KeyValuePair<string, double>("ProgressState_ExportRecords",2)
                    ,new KeyValuePair<string, double>("ProgressState_ExportHyDatLogGPS",2)
                    ,new KeyValuePair<string, double>("ProgressState_SaveToFile",2)
                    
                    , new KeyValuePair<string, double>("ProgressState_Finish",2)
                }
                );
                //通知UI元件進度條已經準備好
                ea.OnBeginProcessingEx(new TELTAVIO.Devices.BeginProcessEventArgs(states));

                // Deleting first is required because the FileStream below uses FileMode.CreateNew,
                // which throws if the file already exists.
                if (File.Exists(ea.ExportFileName)) {
                    File.Delete(ea.ExportFileName);
                    System.Diagnostics.Debug.WriteLine(string.Format("[ExportAllToXml] datei wurde gelöscht {0}", ea.ExportFileName));
                }

                using (DataSet ds = new DataSet("Data")) {

                    //新增資料表Table
                    DataTable dl = new DataTable("DataLoggers");
                    DataTable dr = new DataTable("Records");
                    DataTable dri = new DataTable("RecordInfo");
                    DataTable dPDL = new DataTable("PreDatLogMeasurements");
                    DataTable dHyDatL = new DataTable("HyDatMeasurements");
                    DataTable dHyDatLogGPS = new DataTable("HyDatLogGPS");
                    //加入資料欄位
                    TELTAVIO.Data.V3.TELTAVIODataAdapter.InitRecordColums(dr);
                    TELTAVIO.Data.V3.TELTAVIODataAdapter.InitRecordInfoColums(dri);
                    TELTAVIO.Data.V3.TELTAVIODataAdapter.InitPreDatLogMeasurementsColums(dPDL);
                    TELTAVIO.Data.V3.TELTAVIODataAdapter.InitHyDatLogMeasurementsColums(dHyDatL);
                    // The DataSet namespace appears in the written XML and its embedded schema.
                    ds.Namespace = "TELTAVIO";

                    da.FillDataLoggerInfo(dl);
                    states.SetProgressStep("ProgressState_ExportLoggers");
                    // The logger step's maximum is the logger count, and NextStep advances once
                    // per logger inside the loop.
                    states.SetMaximumStep("ProgressState_ExportLoggers", Convert.ToSingle(dl.Rows.Count));
                    foreach (DataRow row in dl.Rows) {
                        // The casts require DataLoggerInfo_ID to be stored as ulong and DeviceType
                        // as a non-null string; otherwise the cast throws and the whole export
                        // ends in the catch block.
                        ulong dataloggerId = (ulong)row["DataLoggerInfo_ID"];
                        string type = (string)row["DeviceType"];
                        states.ActualProgressStep.NextStep();
                        // Each logger's records are loaded into a temporary table and copied row
                        // by row into dr with ImportRow, so dr collects the records of all
                        // loggers.
                        using (DataTable recordTable = new DataTable()) {
                            ea.DataAdapter.FillRecords(recordTable, dataloggerId, dateFrom, dateTo);

                            foreach (DataRow record in recordTable.Rows) {
                                ulong recordID = (ulong)record["Record_ID"];

                                dr.ImportRow(record);
                                // DeviceType is compared case-insensitively, so "pdl" also
                                // matches. PDL loggers add rows to the PreDatLog table, HyDatLog
                                // loggers add rows to the HyDatLog table, and any other type
                                // contributes records only.
                                if (String.Compare(type, "PDL", true) == 0) {
                                    ea.DataAdapter.FillPreDatLogMeasurements(dPDL, recordID, 0, Int32.MaxValue, false);
                                } else if (String.Compare(type, "HyDatLog", true) == 0) {
                                    ea.DataAdapter.FillHyDatLogMeasurements(dHyDatL, recordID, false);
                                }
                            }

                        }
                    }//end foreach DataRow
                    states.SetProgressStep("ProgressState_ExportRecords");
                    states.ActualProgressStep.NextStep();
                    // RecordInfo is filled once for the whole export, not per logger.
                    da.FillRecordInfo(dri, false);

                    states.ActualProgressStep.NextStep();
                    ds.Tables.Add(dl);
                    ds.Tables.Add(dr);
                    ds.Tables.Add(dri);
                    ds.Tables.Add(dPDL);
                    ds.Tables.Add(dHyDatL);


                    states.SetProgressStep("ProgressState_ExportHyDatLogGPS");
                    states.ActualProgressStep.NextStep();
                    ea.DataAdapter.FillGPGGAData(dHyDatLogGPS);
                    ds.Tables.Add(dHyDatLogGPS);

                    states.ActualProgressStep.NextStep();
                    states.SetProgressStep("ProgressState_SaveToFile");
                    states.ActualProgressStep.NextStep();
                    // CreateNew relies on the earlier delete. The writer uses UTF-8, indentation
                    // and CRLF line breaks.
                    using (FileStream fs = new FileStream(ea.ExportFileName, FileMode.CreateNew, FileAccess.ReadWrite)) {
                        XmlWriterSettings xmlSettings = new XmlWriterSettings();
                        xmlSettings.Indent = true;
                        xmlSettings.Encoding = Encoding.UTF8;
                        xmlSettings.NewLineChars = "\r\n";
                        using (XmlWriter xmlWriter = XmlWriter.Create(fs, xmlSettings)) {
                            // WriteSchema embeds the table schema inline, so the file can be read
                            // back with its column definitions.
                            ds.WriteXml(xmlWriter, XmlWriteMode.WriteSchema);
                        }
                        fs.Flush();
                        fs.Close();
                    }
                    states.ActualProgressStep.NextStep();
                }//using ds

                // Reached only when every step succeeded; after an exception IsSuccess keeps the
                // false set at the start.
                ea.IsSuccess = true;
            } catch (Exception ex1) {
                System.Diagnostics.Debug.WriteLine(ex1.ToString());
                // ea is null only if the cast of args failed, and then there is no instance to
                // hold the error.
                if (null != ea) {
                    ea.LastException = ex1;
                }
            } finally {
                // The finish step is set on both the success and the failure path, so progress
                // always ends there.
                states.SetProgressStep("ProgressState_Finish");
                states.SetFinishActualProgressStep("ProgressState_Finish");
                if (null != ea) {
                    // The end event is raised before IsRunning is cleared, so handlers still see
                    // the action as running.
                    ea.OnEndProcessing(EventArgs.Empty);
                    ea.IsRunning = false;
                }
            }//end try
            System.Diagnostics.Debug.WriteLine("[ExportAllToXml.Run] Ende");
        }//end Run

        #endregion

    }//end class
}
