/*
 * Exports one stored measurement series, chosen by SelectedRecordID, to an XML file at
 * ExportFileName on a worker thread. Run loads into one DataSet the series row, its data logger
 * row, its record info and the measurement table for the logger's device type. For HyDatLog series
 * it also loads GPS data when it exists. The set is written with an inline schema and replaces any
 * existing file. Progress runs through a DefaultProgrssState passed to begin-processing listeners,
 * and the outcome is reported in IsSuccess and LastException before end processing is raised.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;

using TELTAVIO.Data.V3;
using TELTAVIO.Devices;

using ZenveRex.ProgressStates;

namespace ZenveRex.Actions
{
    public class ExportSelectedToXml : BaseAction
    {
        private TELTAVIODataAdapter dataAdapter;
        /// <summary>
        /// Target path for the export; empty until set.
        /// </summary>
        private string pExportFileName = string.Empty;
        /// <summary>
        /// Holds ulong.MaxValue until a series is chosen.
        /// </summary>
        private ulong pSelectedRecordID = ulong.MaxValue;

        public TELTAVIODataAdapter DataAdapter
        {
            get { return this.dataAdapter; }
            set { this.dataAdapter = value; }
        }

        /// <summary>
        /// Read and written under syncRoot, so a value set from another thread is seen consistently
        /// by Run.
        /// </summary>
        public ulong SelectedRecordID
        {
            get
            {
                bool lockTaken = false;
                object lockObject = default;
                ulong result;
                try
                {
                    System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                    result = this.pSelectedRecordID;
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(lockObject);
                }
                return result;
            }
            set
            {
                bool lockTaken = false;
                object lockObject = default;
                try
                {
                    System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                    this.pSelectedRecordID = value;
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Locked like SelectedRecordID. Run reads it separately for the existence check, the
        /// delete and the file creation.
        /// </summary>
        public string ExportFileName
        {
            get
            {
                bool lockTaken = false;
                object lockObject = default;
                string result;
                try
                {
                    System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                    result = this.pExportFileName;
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(lockObject);
                }
                return result;
            }
            set
            {
                bool lockTaken = false;
                object lockObject = default;
                try
                {
                    System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref lockTaken);
                    this.pExportFileName = value;
                }
                finally
                {
                    if (lockTaken)
                        System.Threading.Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Run casts its argument back to ExportSelectedToXml, so the thread must be started with
        /// this instance.
        /// </summary>
        protected override System.Threading.Thread CreateThread()
        {
            return new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(Run));
        }

        /// <summary>
        /// Every exit, including the two not-found returns, passes through finally, which marks
        /// progress finished and raises OnEndProcessing.
        /// </summary>
        private static void Run(object args)
        {
            ExportSelectedToXml export = null;
            TELTAVIODataAdapter adapter = null;
            DefaultProgrssState progressState = new DefaultProgrssState();
            System.Diagnostics.Debug.WriteLine(@"[ExportSelectedToXml.Run] Begin");
            try
            {
                export = (ExportSelectedToXml)args;
                export.IsRunning = true;
                // Results are reset first, so a repeated run doesn't report the previous outcome.
                export.IsSuccess = false;
                export.LastException = null;
                adapter = export.DataAdapter;
                // The step counts match the NextStep calls below: four while loading from the
                // database and two while saving to file. The ExportRecords step is skipped later
                // by jumping to SaveToFile.
                progressState.Init(new System.Collections.Generic.KeyValuePair<string, double>[] {
	        new System.Collections.Generic.KeyValuePair<string,double>("ProgressState_LoadFromDB", (double)4.0),
	        new System.Collections.Generic.KeyValuePair<string,double>("ProgressState_ExportRecords", (double)2.0),
	        new System.Collections.Generic.KeyValuePair<string,double>("ProgressState_SaveToFile", (double)2.0),
	        new System.Collections.Generic.KeyValuePair<string,double>("ProgressState_Finish", (double)2.0)});
                export.OnBeginProcessingEx(new BeginProcessEventArgs(progressState));
                // The file is opened below with FileMode.CreateNew, which fails if the file
                // exists, so an old export is deleted first.
                if (File.Exists(export.ExportFileName))
                {
                    File.Delete(export.ExportFileName);
                    System.Diagnostics.Debug.WriteLine(string.Format("[ExportSelectedToXml] datei wurde gelöscht {0}", export.ExportFileName));
                }
                // The DataSet name becomes the root element of the written XML.
                using (DataSet set = new DataSet("Data"))
                {
                    DataTable dataTable = new DataTable("DataLoggers");
                    DataTable dataTable2 = new DataTable("Records");
                    DataTable dataTable3 = new DataTable("RecordInfo");
                    DataTable table = null;
                    DataTable table2 = null;
                    // Column layouts come from the adapter, so that ImportRow below finds columns
                    // that match the source rows.
                    TELTAVIODataAdapter.InitDataLoggerInfoColums(dataTable);
                    TELTAVIODataAdapter.InitRecordColums(dataTable2);
                    TELTAVIODataAdapter.InitRecordInfoColums(dataTable3);
                    progressState.ActualProgressStep.NextStep();
                    // A missing series ends the run with a localized not-found message as
                    // LastException.
                    DataRow dataRow = export.DataAdapter.SelectOneRecord(export.SelectedRecordID);
                    if (dataRow == null)
                    {
                        export.IsSuccess = false;
                        export.LastException = new Exception(MainWindow.MainLanguageManager["Error_Msg_RecordNotFoundToExport"]);
                        return;
                    }
                    else
                    {
                        dataTable2.ImportRow(dataRow);
                        progressState.ActualProgressStep.NextStep();
                        // The DataLoggerInfoID cast unboxes, so the column must hold ulong. A
                        // missing logger row gives the same not-found message.
                        DataRow row2 = export.DataAdapter.SelectOneDataLoggerInfo((ulong)dataRow["DataLoggerInfoID"]);
                        if (row2 == null)
                        {
                            export.IsSuccess = false;
                            export.LastException = new Exception(MainWindow.MainLanguageManager["Error_Msg_RecordNotFoundToExport"]);
                            return;
                        }
                        else
                        {
                            dataTable.ImportRow(row2);
                            progressState.ActualProgressStep.NextStep();
                            // Device types are compared case-insensitively, so "pdl" also selects
                            // the PreDatLog measurement table.
                            if (string.Compare((string)row2["DeviceType"], "PDL", true) == 0)
                            {
                                table = new DataTable("PreDatLogMeasurements");
                                export.DataAdapter.FillPreDatLogMeasurements(table, export.SelectedRecordID, 0UL, 0x7FFFFFFF);
                            }
                            else if (string.Compare((string)row2["DeviceType"], "HyDatLog", true) == 0)
                            {
                                table = new DataTable("HyDatMeasurements");
                                export.DataAdapter.FillHyDatLogMeasurements(table, export.SelectedRecordID);
                                // The GPS table is created only when GPS data exists for the
                                // series, so exports without GPS have no HyDatLogGPS table.
                                if (export.DataAdapter.ExistsGPGGAData(export.SelectedRecordID))
                                {
                                    table2 = new DataTable("HyDatLogGPS");
                                    export.DataAdapter.FillGPGGAData(table2, export.SelectedRecordID);
                                }
                            }
                            export.DataAdapter.FillRecordInfo(dataTable3, export.SelectedRecordID, false);
                            progressState.ActualProgressStep.NextStep();
                            // The namespace applies to the elements written to the XML file.
                            set.Namespace = "TELTAVIO";
                            set.Tables.Add(dataTable);
                            set.Tables.Add(dataTable2);
                            set.Tables.Add(dataTable3);
                            set.Tables.Add(table);
                            if (table2 != null)
                            {
                                set.Tables.Add(table2);
                            }
                            // Jumps past the ExportRecords step straight to saving.
                            progressState.SetProgressStep("ProgressState_SaveToFile");
                            progressState.ActualProgressStep.NextStep();
                            // The stream and the writer are released in nested finally blocks, so
                            // a failed write still closes the file; the error then reaches the
                            // outer catch.
                            FileStream stream = new FileStream(export.ExportFileName, FileMode.CreateNew, FileAccess.ReadWrite);
                            try
                            {
                                XmlWriterSettings settings = new XmlWriterSettings();
                                settings.Indent = true;
                                settings.Encoding = System.Text.Encoding.UTF8;
                                settings.NewLineChars = "\r\n";
                                XmlWriter writer = XmlWriter.Create(stream, settings);
                                try
                                {
                                    // WriteSchema embeds the schema, which keeps column types such
                                    // as ulong and DateTime when the file is read back into a
                                    // DataSet.
                                    set.WriteXml(writer, XmlWriteMode.WriteSchema);
                                }
                                finally
                                {
                                    // The writer is disposed before Flush and Close, so its
                                    // buffered XML reaches the stream first.
                                    if (writer != null)
                                        writer.Dispose();
                                }
                                stream.Flush();
                                stream.Close();
                            }
                            finally
                            {
                                if (stream != null)
                                    stream.Dispose();
                            }
                            progressState.ActualProgressStep.NextStep();
                        }
                    }
                }
                // Reached only after the file is written; the early returns skip it.
                export.IsSuccess = true;
            }
            catch (Exception exception)
            {
                // IsSuccess stays false from the reset at the start of the run.
                System.Diagnostics.Debug.WriteLine(exception.ToString());
                if (export != null)
                {
                    export.LastException = exception;
                }
            }
            finally
            {
                // Progress moves to its final step on every exit, including errors.
                progressState.SetProgressStep("ProgressState_Finish");
                progressState.SetFinishActualProgressStep("ProgressState_Finish");
                if (export != null)
                {
                    // OnEndProcessing fires before IsRunning is cleared, so listeners still see
                    // IsRunning as true.
                    export.OnEndProcessing(EventArgs.Empty);
                    export.IsRunning = false;
                }
            }
            System.Diagnostics.Debug.WriteLine(@"[ExportSelectedToXml.Run] Ende");
        }
    }
}
