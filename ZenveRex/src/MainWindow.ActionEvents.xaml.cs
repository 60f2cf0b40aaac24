/*
 * Applies the lifecycle events of the window's background actions to the user interface:
 * measurement download, CSV export, XML export and import, real-time, running and time-controlled
 * measurements. Each handler first checks whether it runs on the UI thread; if not, it re-invokes
 * itself through the Dispatcher with the same sender and arguments. Begin handlers start the
 * progress display, call LookUser to disable the controls, and for device-bound actions pause the
 * connection ping. Processing handlers pass progress values on, and End handlers reverse the Begin
 * steps, report IsSuccess or LastException, and call UnlookUser. The handlers share
 * pProgressStateViewerThread, action_ConnectionPing, RealTimeRecordChart and the user-lock flag.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TELTAVIO.Gui;
using TELTAVIO.Devices;
using ZenveRex.Actions;
using TELTAVIO.Data;
using SK.UserMessage;
using System.Data;
using Microsoft.Win32;
using SK.Controls.TextBox.DNF4;
using System.Text;
using System.Printing;


namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        #region Action download selected record Eventhandlers

        /// <summary>
        /// Occurs when the Download-selected-record Action has finished.
        /// </summary>
        private void action_DownloadSelectedMeasurements_EndProcessing(object sender, EventArgs args)
        {
            // Finishes a download. It unlocks the ping, ends the progress display and stops any
            // progress viewer thread. On success it opens a chart tab for each stored record and,
            // for a HyDatLog, adds the records' total flow to the saved running sum. On failure it
            // shows an error. In both cases it refreshes the logger info and releases the user
            // lock.
            try
            {
                // Actions raise their events on their own threads, and WPF controls may only be
                // touched from the thread that owns the Dispatcher, so the work happens here only
                // when CheckAccess is true.
                if (this.Dispatcher.CheckAccess())
                {
                    // Lets the connection ping run again, since the download no longer occupies
                    // the device link.
                    Action_ConnectionPing_Unlock();
                    EndProgressState(string.Empty);
                    // Reports the elapsed download time as a TimeSpan. Debug.WriteLine is
                    // conditional on DEBUG, so release builds emit nothing.
                    System.Diagnostics.Debug.WriteLine(string.Format("Download Zeit: {0}", DateTime.Now - Debug_DownloadStartTime));


                    // Stops a still-running viewer thread before the reference is cleared, so no
                    // thread keeps posting progress after the display has ended.
                    if (pProgressStateViewerThread != null)
                    {
                        if (pProgressStateViewerThread.IsRunning)
                        {
                            pProgressStateViewerThread.Stop();
                        }
                        pProgressStateViewerThread = null;
                    }

                    // IsSuccess and the result properties used below are read only after
                    // EndProcessing fires, when the action has finished writing them.
                    if (action_DownloadSelectedMeasurements.IsSuccess)
                    {
                        // Holds this download's total flow, summed over the stored records before
                        // it is added to the persistent sum.
                        float _total_flow = 0;
                        // Switches to the data view before the chart tabs are created, so the user
                        // sees the new pages.
                        TabControl_Main.SelectedItem = TabItem_DataView;
                        // A null or empty StoredRecordIDs means nothing was written to the
                        // database; that case falls through to the plain "finished" info message.
                        if (action_DownloadSelectedMeasurements.StoredRecordIDs != null && action_DownloadSelectedMeasurements.StoredRecordIDs.Length > 0)
                        {
                            // Partial downloads do not abort the run. The records that were stored
                            // are still charted, and one error listing every short record is shown
                            // first.
                            if (action_DownloadSelectedMeasurements.IncompleteDownloads.Count > 0)
                            {
                                StringBuilder incompleteDownloadsMsg = new StringBuilder();
                                incompleteDownloadsMsg.Append(MainLanguageManager["Error_Msg_IncompleteDownloadDetail"]);
                                // Each line gives the record index, the count of values actually
                                // read and the target count, inserted into the localized
                                // IncompleteDownloadLine format.
                                foreach (IncompleateDownloadException _idExecption in action_DownloadSelectedMeasurements.IncompleteDownloads)
                                {
                                    incompleteDownloadsMsg.AppendFormat(MainLanguageManager["IncompleteDownloadLine"], _idExecption.RecordIndex, _idExecption.ActualCount, _idExecption.TargetCount);
                                }
                                UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_IncompleteDownload"], incompleteDownloadsMsg.ToString());
                            }
                            // Each ID is looked up again in the database, so the chart is built
                            // from the stored row rather than from the raw device data.
                            foreach (uint recordId in action_DownloadSelectedMeasurements.StoredRecordIDs)
                            {
                                // A null row skips both the chart page and the flow sum for that
                                // ID, without raising an error.
                                DataRow data = DataAdapter.SelectOneRecord(recordId);

                                if (data != null)
                                {
                                    string tabHeader = string.Format(MainLanguageManager["TabItemHeader_Chart"], data["MesurementName"]);
                                    CreateRecordChartPage(data, tabHeader);
                                }
                                // summerize 20130515
                                if (data != null && DataLoggerDevice is HyDatLog)
                                {
                                    // A DBNull TotalFlow adds nothing. A non-null value is unboxed
                                    // with a cast to float, so the column must hold a boxed
                                    // Single; any other type throws InvalidCastException, which
                                    // the outer catch reports.
                                    if (!(data["TotalFlow"] is DBNull))
                                    {
                                        // Example: rows with TotalFlow 12.5, DBNull and 3.0 give a
                                        // _total_flow of 15.5.
                                        _total_flow = _total_flow + (float)data["TotalFlow"];
                                    }
                                       
                                }

                            }
                            // The download's sum is added to TotalFlowSum, copied into the
                            // settings and saved to the user options file, so it carries across
                            // sessions. Example: a sum of 100 plus a download of 15.5 stores
                            // 115.5.
                            if (DataLoggerDevice is HyDatLog)
                            {
                                TotalFlowSum = TotalFlowSum + _total_flow;
                                programOptions.Settings.CurrentTotalFlowSum = TotalFlowSum;
                                this.ProgramOptions.Save(ProgramInfo.UserProgramOptionPath);
                            }
                        }
                        else
                        {
                            // Reached only when the download succeeded but stored no record, so
                            // the user gets a message instead of a tab change with no new charts.
                            UserMessages.ShowInfo(MainLanguageManager["Info_Downlod_Finish"]);
                        }
                    }
                    else
                    {
                        // The exception is passed on when the action recorded one, so its details
                        // can be shown; otherwise only the localized text appears.
                        if (action_DownloadSelectedMeasurements.LastException != null)
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_DownloadMeasurements"], action_DownloadSelectedMeasurements.LastException);
                        }
                        else
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_DownloadMeasurements"]);
                        }
                    }
                    // Runs after both success and failure, so the logger info is re-read and the
                    // controls disabled at the start are released either way.
                    RefreshDataLoggerInfo();
                    UnlookUser();
                }
                else
                {
                    // Dispatcher.Invoke is synchronous: the calling action thread blocks until
                    // this same handler has run on the UI thread. That second call takes the
                    // CheckAccess branch and uses its own try/catch.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_DownloadSelectedMeasurements_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the UI work is shown as a system error instead of escaping
                // into the action or the Dispatcher.
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        #region Action export to CSV Eventhandlers

        /// <summary>
        /// Occurs within the Export-to-CSV Action when an progress event was risen under executing.
        /// </summary>
        private void action_ExportRecordToCSV_Processing(object sender, ProcessStateEventArgs args)
        {
            // Forwards each CSV export progress value to the status display. Because of the
            // synchronous Invoke below, the export thread waits until every update has been
            // applied.
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ProcessStateEventHandler(action_ExportRecordToCSV_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Export-to-CSV Action will start executing.
        /// </summary>
        private void action_ExportRecordToCSV_BeginProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // Unlike the measurement actions, the CSV export neither pauses the connection
                    // ping nor starts a progress viewer thread. Progress arrives only through the
                    // Processing events.
                    BeginProgressState(string.Empty);
                    LookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_ExportRecordToCSV_BeginProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Export-to-CSV Action has finished.
        /// </summary>
        private void action_ExportRecordToCSV_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    EndProgressState(string.Empty);
                    // A failed CSV export shows only the localized error, without exception
                    // details; a successful one shows no message.
                    if (!action_ExportRecordToCSV.IsSuccess)
                    {
                        UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_ExportRecordCSV"]);
                    }
                    UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_ExportRecordToCSV_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        #region Action export all to xml Eventhandlers

        /// <summary>
        /// Occurs within the Export-all-to-xml Action when an progress event was risen under executing.
        /// </summary>
        private void action_ExportAllToXml_Processing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ProcessStateEventHandler(action_ExportAllToXml_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Export-all-to-xml Action will start executing.
        /// </summary>
        private void action_ExportAllToXml_BeginProcessingEx(object sender, BeginProcessEventArgs args)
        {
            // The XML actions pass a progress-state object in BeginProcessEventArgs. A
            // ProgressStateViewerThread is started on it so the display can follow progress
            // without per-step Processing events.
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    BeginProgressState(string.Empty);
                    LookUser();

                    //Start ProgressState-Thread
                    if (pProgressStateViewerThread != null)
                    {
                        if (pProgressStateViewerThread.IsRunning)
                        {
                            pProgressStateViewerThread.Stop();
                        }
                        pProgressStateViewerThread = null;
                    }
                    // Any previous viewer was stopped and cleared above, so only one viewer runs
                    // at a time and a second start cannot leave an orphaned thread.
                    pProgressStateViewerThread = new ProgressStateViewerThread(this);
                    pProgressStateViewerThread.Start(args.ProgressState);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new BeginProcessEventHandler(action_ExportAllToXml_BeginProcessingEx), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Export-all-to-xml Action has finished.
        /// </summary>
        private void action_ExportAllToXml_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    EndProgressState(string.Empty);

                    // The viewer thread is stopped before the outcome is reported, so it no longer
                    // updates the display while a message box is open.
                    if (pProgressStateViewerThread != null)
                    {
                        if (pProgressStateViewerThread.IsRunning)
                        {
                            pProgressStateViewerThread.Stop();
                        }
                        pProgressStateViewerThread = null;
                    }

                    // Export-all reports only failures. A success ends silently, unlike
                    // export-selected, which confirms success.
                    if (!action_ExportAllToXml.IsSuccess)
                    {
                        if (action_ExportAllToXml.LastException == null)
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_ExportAllXml"]);
                        }
                        else
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_ExportAllXml"], action_ExportAllToXml.LastException);
                        }

                    }
                    UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_ExportAllToXml_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        #region Action export selected to xml Eventhandlers

        /// <summary>
        /// Occurs within the Export-selected-to-xml Action when an progress event was risen under executing.
        /// </summary>
        private void action_ExportSelectedToXml_Processing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ProcessStateEventHandler(action_ExportSelectedToXml_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Export-selected-to-xml Action will start executing.
        /// </summary>
        private void action_ExportSelectedToXml_BeginProcessingEx(object sender, BeginProcessEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    BeginProgressState(string.Empty);
                    LookUser();


                    //Start ProgressState-Thread
                    if (pProgressStateViewerThread != null)
                    {
                        if (pProgressStateViewerThread.IsRunning)
                        {
                            pProgressStateViewerThread.Stop();
                        }
                        pProgressStateViewerThread = null;
                    }
                    pProgressStateViewerThread = new ProgressStateViewerThread(this);
                    pProgressStateViewerThread.Start(args.ProgressState);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new BeginProcessEventHandler(action_ExportSelectedToXml_BeginProcessingEx), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Export-selected-to-xml Action has finished.
        /// </summary>
        private void action_ExportSelectedToXml_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    EndProgressState(string.Empty);

                    if (pProgressStateViewerThread != null)
                    {
                        if (pProgressStateViewerThread.IsRunning)
                        {
                            pProgressStateViewerThread.Stop();
                        }
                        pProgressStateViewerThread = null;
                    }

                    // The outcome handling matches export-all, except that success is confirmed to
                    // the user below.
                    if (!action_ExportSelectedToXml.IsSuccess)
                    {
                        if (action_ExportSelectedToXml.LastException == null)
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_ExportSelectedXml"]);
                        }
                        else
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_ExportSelectedXml"], action_ExportSelectedToXml.LastException);
                        }

                    }
                    else
                    {
                        // Shown only when IsSuccess is true. A failure reaches one of the two
                        // error branches above instead.
                        UserMessages.ShowInfo(MainLanguageManager["Info_ExportSelectedXml_Finish"]);
                    }
                    UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_ExportSelectedToXml_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        #region Action import all from xml Eventhandlers

        /// <summary>
        /// Occurs within the Import-all-from-xml Action when an progress event was risen under executing.
        /// </summary>
        private void action_ImportAllFromXml_Processing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ProcessStateEventHandler(action_ImportAllFromXml_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Import-all-from-xml Action will start executing.
        /// </summary>
        private void action_ImportAllFromXml_BeginProcessingEx(object sender, BeginProcessEventArgs args)
        {
            // Sets up the import the same way as the XML exports. Only this Begin handler also
            // cleans up the viewer thread in its catch block.
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    BeginProgressState(string.Empty);
                    LookUser();

                    //Start ProgressState-Thread
                    if (pProgressStateViewerThread != null)
                    {
                        if (pProgressStateViewerThread.IsRunning)
                        {
                            pProgressStateViewerThread.Stop();
                        }
                        pProgressStateViewerThread = null;
                    }
                    pProgressStateViewerThread = new ProgressStateViewerThread(this);
                    pProgressStateViewerThread.Start(args.ProgressState);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new BeginProcessEventHandler(action_ImportAllFromXml_BeginProcessingEx), sender, args);
                }
            }
            catch (Exception ex)
            {
                // If the Begin steps fail after the viewer thread was created, it is stopped and
                // cleared so it does not keep running with no End handler to stop it. Errors from
                // stopping are ignored, so the original exception is still shown.
                if (pProgressStateViewerThread != null)
                {
                    try { pProgressStateViewerThread.Stop(); pProgressStateViewerThread = null; }
                    catch { }
                }
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the Import-all-from-xml Action has finished.
        /// </summary>
        private void action_ImportAllFromXml_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    EndProgressState(string.Empty);

                    if (pProgressStateViewerThread != null)
                    {
                        if (pProgressStateViewerThread.IsRunning)
                        {
                            pProgressStateViewerThread.Stop();
                        }
                        pProgressStateViewerThread = null;
                    }

                    // After a failed import the logger info is not refreshed; only a successful
                    // import updates it.
                    if (!action_ImportAllFromXml.IsSuccess)
                    {
                        if (action_ImportAllFromXml.LastException == null)
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_ImportAllXml"]);
                        }
                        else
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_ImportAllXml"], action_ImportAllFromXml.LastException);
                        }

                    }
                    else
                    {
                        // The info is refreshed before the message box appears, so the window
                        // already shows the imported state while the user reads it.
                        RefreshDataLoggerInfo();
                        UserMessages.ShowInfo(MainLanguageManager["Info_Import_Finish"]);
                    }
                    UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_ImportAllFromXml_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        #region Action realTimeMeasurement Eventhandlers

        /// <summary>
        /// Occurs when the RealTimeMeasurement-action has reade a measurement.
        /// </summary>
        private void action_RealTimeMeasurement_MeasurementReaded(object sender, MeasurementEventArgs args)
        {
            // Copies the fields of each live measurement into the RTMC value properties and adds
            // the measurement to the real-time chart, if one exists.
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    System.Diagnostics.Debug.WriteLine("action_RealTimeMeasurement_MeasurementReaded");

                    // Only the first matching branch runs, and each type sets only its own fields.
                    // Fields it lacks keep their last value; for example, a PreDatLog reading
                    // leaves RTMC_Value_Flow unchanged.
                    if (args.Measure is PreDatLogMeasurement)
                    {
                        PreDatLogMeasurement _measure = (PreDatLogMeasurement)args.Measure;
                        RTMC_Value_Preasure = _measure.Preasure;
                        RTMC_Value_Temperature = _measure.Temperature;
                        RTMC_Value_Pulse = _measure.Pulse;
                    }
                    else if (args.Measure is HyDatLogV2Measurement)
                    {
                        // HyDatLogV2Measurement is tested before HyDatLogMeasurement, so a
                        // measurement matching both takes this branch and also updates turbidity
                        // and conductivity.
                        HyDatLogV2Measurement _measure = (HyDatLogV2Measurement)args.Measure;
                        RTMC_Value_Preasure = _measure.Preasure;
                        RTMC_Value_Flow = _measure.Flow;
                        RTMC_Value_Turbidity = _measure.Turbidity;
                        RTMC_Value_Conductivity = _measure.Conductivity;
                    }
                    else if (args.Measure is HyDatLogMeasurement)
                    {
                        HyDatLogMeasurement _measure = (HyDatLogMeasurement)args.Measure;
                        RTMC_Value_Preasure = _measure.Preasure;
                        RTMC_Value_Flow = _measure.Flow;
                    }

                    // The chart gets every measurement, whatever its type. If no chart has been
                    // created the value fields are still updated.
                    if (RealTimeRecordChart != null)
                    {
                        RealTimeRecordChart.Add_RTM(args.Measure);
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MeasurementEventHandler(action_RealTimeMeasurement_MeasurementReaded), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the RealTimeMeasurement-Action begins execution.
        /// </summary>
        private void action_RealTimeMeasurement_BeginProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // The ping is paused first, so it does not compete with the measurement for
                    // the device link while measurement values are read.
                    Action_ConnectionPing_Lock();
                    BeginProgressState(string.Empty);

                    //Smartmeasurement
                    Button_RealTimeMeasure_Start.IsEnabled = false;
                    // During a smart measurement only Stop stays enabled, so the user cannot start
                    // a second one or switch to running mode.
                    Button_RealTimeMeasure_Stop.IsEnabled = true;

                    //Runningmeasurement
                    Button_RealTimeMeasure_RunningMeasure.IsEnabled = false;

                    //Smartmeasurement
                    CheckBox_RTCM_RecordInDb.IsEnabled = false;
                    TextBox_RTMC_Measurename.IsEnabled = false;
                    TextBox_RTMC_Interval.IsEnabled = false;

                    CheckBox_RTMC_Preasure.IsEnabled = false;
                    CheckBox_RTMC_Temperature.IsEnabled = false;
                    CheckBox_RTMC_Pulse.IsEnabled = false;
                    CheckBox_RTMC_Flow.IsEnabled = false;

                    CheckBox_RTMC_RecordInLogger.IsEnabled = false;

                    // The channel selection is frozen so it cannot change during the measurement;
                    // the End handler re-enables it.
                    ComboBox_RTMC_MeasureChannels.IsEnabled = false;

                    LookUser();

                    // The chart is created last, after the controls are locked; measurement events
                    // then add to it through RealTimeRecordChart.
                    CreateRealTimeRecordChart();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_RealTimeMeasurement_BeginProcessing), sender, args);
                }

            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the RealTimeMeasurement-action has finished.
        /// </summary>
        private void action_RealTimeMeasurement_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // Re-enables the ping that was locked when the measurement began.
                    Action_ConnectionPing_Unlock();
                    EndProgressState(string.Empty);

                    //Smartmeasurement
                    Button_RealTimeMeasure_Start.IsEnabled = true;
                    Button_RealTimeMeasure_Stop.IsEnabled = false;

                    //Runningmeasurement
                    Button_RealTimeMeasure_RunningMeasure.IsEnabled = true;

                    // Directly, this handler re-enables only the Start, Stop, RunningMeasure and
                    // channel controls. The checkboxes and text boxes disabled in the Begin
                    // handler are not set here.
                    ComboBox_RTMC_MeasureChannels.IsEnabled = true;

                    // The error message depends on the exception type. Two known types are shown
                    // as input errors, and anything else, or no exception, as a system error.
                    if (!action_RealTimeMeasurement.IsSuccess)
                    {
                        if (action_RealTimeMeasurement.LastException == null)
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_RealTimeMeasure"]);
                        }
                        else
                        {
                            // Both type checks describe user settings the device rejected:
                            // unsupported inputs or an invalid interval. So they use
                            // ShowInputError instead of ShowSystemError.
                            if (action_RealTimeMeasurement.LastException is MeasureInputsNotSupportedException)
                            {
                                UserMessages.ShowInputError(MainLanguageManager["Error_Msg_RTM_InputsNotSupported"], action_RealTimeMeasurement.LastException);
                            }
                            else if (action_RealTimeMeasurement.LastException is InvalidIntervalException)
                            {
                                UserMessages.ShowInputError(MainLanguageManager["Error_Msg_RTM_InvalidInterval"], action_RealTimeMeasurement.LastException);
                            }
                            else
                            {
                                UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_RealTimeMeasure"], action_RealTimeMeasurement.LastException);
                            }

                        }

                    }
                    else
                    {

                    }
                    // These steps run after both success and failure. The record is ended, then
                    // the logger info is refreshed, then the measurement controls are
                    // re-evaluated, and the user lock is released last.
                    EndRealTimeRecord();
                    RefreshDataLoggerInfo();
                    Refresh_RTMC_Enabled();
                    UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_RealTimeMeasurement_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        #region Action runningMeasurement Eventhandlers

        /// <summary>
        /// Occurs when the RunningMeasurement-action has reade a measurement.
        /// </summary>
        private void action_RunningMeasurement_MeasurementReaded(object sender, MeasurementEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // Feeds running-measurement readings to the value fields and the chart, like
                    // the real-time reader but with fewer measurement types.
                    System.Diagnostics.Debug.WriteLine("action_RunningMeasurement_MeasurementReaded");

                    // Only PreDatLogMeasurement and HyDatLogMeasurement update the value fields
                    // here. A measurement of any other type leaves them unchanged but still
                    // reaches the chart.
                    if (args.Measure is PreDatLogMeasurement)
                    {
                        PreDatLogMeasurement _measure = (PreDatLogMeasurement)args.Measure;
                        RTMC_Value_Preasure = _measure.Preasure;
                        RTMC_Value_Temperature = _measure.Temperature;
                        RTMC_Value_Pulse = _measure.Pulse;
                    }
                    else if (args.Measure is HyDatLogMeasurement)
                    {
                        HyDatLogMeasurement _measure = (HyDatLogMeasurement)args.Measure;
                        RTMC_Value_Preasure = _measure.Preasure;
                        RTMC_Value_Flow = _measure.Flow;
                    }

                    if (RealTimeRecordChart != null)
                    {
                        RealTimeRecordChart.Add_RTM(args.Measure);

                    }
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new MeasurementEventHandler(action_RunningMeasurement_MeasurementReaded), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the RunningMeasurement-Action begins execution.
        /// </summary>
        private void action_RunningMeasurement_BeginProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // Locks the ping for as long as the running measurement holds the device. The
                    // unlock happens in action_RunningMeasurement_EndProcessing.
                    Action_ConnectionPing_Lock();
                    BeginProgressState(string.Empty);

                    //Smartmeasurement
                    Button_RealTimeMeasure_Start.Visibility = System.Windows.Visibility.Hidden;
                    Button_RealTimeMeasure_Stop.Visibility = System.Windows.Visibility.Hidden;

                    //Runningmeasurement
                    Button_RealTimeMeasure_RunningMeasure.Visibility = System.Windows.Visibility.Visible;
                    Button_RealTimeMeasure_RunningMeasureClose.Visibility = System.Windows.Visibility.Visible;
                    Button_RealTimeMeasure_RunningMeasureStop.Visibility = System.Windows.Visibility.Visible;

                    // RunningMeasure stays visible but disabled, so it cannot be triggered again.
                    // Close and Stop are the only active running-mode buttons.
                    Button_RealTimeMeasure_RunningMeasure.IsEnabled = false;
                    Button_RealTimeMeasure_RunningMeasureClose.IsEnabled = true;
                    Button_RealTimeMeasure_RunningMeasureStop.IsEnabled = true;

                    CheckBox_RTCM_RecordInDb.IsEnabled = false;
                    TextBox_RTMC_Measurename.IsEnabled = false;
                    TextBox_RTMC_Interval.IsEnabled = false;

                    CheckBox_RTMC_Preasure.IsEnabled = false;
                    CheckBox_RTMC_Temperature.IsEnabled = false;
                    CheckBox_RTMC_Pulse.IsEnabled = false;
                    CheckBox_RTMC_Flow.IsEnabled = false;

                    CheckBox_RTMC_RecordInLogger.IsEnabled = false;

                    LookUser();
                    CreateRealTimeRecordChart();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_RunningMeasurement_BeginProcessing), sender, args);
                }

            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the RunningMeasurement-action has finished.
        /// </summary>
        private void action_RunningMeasurement_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Unlock();
                    EndProgressState(string.Empty);

                    //RunningMeasurement
                    Button_RealTimeMeasure_Start.Visibility = System.Windows.Visibility.Visible;
                    Button_RealTimeMeasure_Stop.Visibility = System.Windows.Visibility.Visible;

                    // Restores the idle layout: the smart Start and Stop buttons and
                    // RunningMeasure become visible again, and the running-only Close and Stop
                    // buttons are hidden and disabled.
                    Button_RealTimeMeasure_RunningMeasure.Visibility = System.Windows.Visibility.Visible;
                    Button_RealTimeMeasure_RunningMeasureClose.Visibility = System.Windows.Visibility.Hidden;
                    Button_RealTimeMeasure_RunningMeasureStop.Visibility = System.Windows.Visibility.Hidden;

                    Button_RealTimeMeasure_RunningMeasure.IsEnabled = true;
                    Button_RealTimeMeasure_RunningMeasureClose.IsEnabled = false;
                    Button_RealTimeMeasure_RunningMeasureStop.IsEnabled = false;

                    // Failures of this action always use ShowSystemError, with the exception
                    // details when LastException is set. Unlike the real-time handler, no input
                    // errors are distinguished.
                    if (!action_RunningMeasurement.IsSuccess)
                    {
                        if (action_RunningMeasurement.LastException == null)
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_RunningMeasure"]);
                        }
                        else
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_RunningMeasure"], action_RunningMeasurement.LastException);
                        }

                    }
                    else
                    {

                    }
                    // Unlike the real-time End handler, this one does not refresh the logger info,
                    // but it does re-evaluate the measurement controls.
                    EndRealTimeRecord();
                    Refresh_RTMC_Enabled();
                    UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_RunningMeasurement_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        /// <summary>
        /// Occurs within the TimeControledMeasure Action when an progress event was risen under executing.
        /// </summary>
        private void action_TimeControledMeasure_Processing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ProcessStateEventHandler(action_TimeControledMeasure_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }


        /// <summary>
        /// Occurs when the TimeControledMeasure Action will start executing.
        /// </summary>
        private void action_TimeControledMeasure_BeginProcessing(object sender, EventArgs args)
        {
            try
            {
                // A time-controlled measurement pauses the ping and locks the user, but creates no
                // chart and changes no measurement buttons.
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Lock();
                    BeginProgressState(string.Empty);
                    LookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_TimeControledMeasure_BeginProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Occurs when the TimeControledMeasure Action has finished.
        /// </summary>
        private void action_TimeControledMeasure_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Unlock();
                    EndProgressState(string.Empty);



                    // Only failures are reported. Success ends silently, and the logger info is
                    // not refreshed here.
                    if (!action_TimeControledMeasure.IsSuccess)
                    {
                        if (action_TimeControledMeasure.LastException == null)
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_TimeControledMeasure"]);
                        }
                        else
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_TimeControledMeasure"], action_TimeControledMeasure.LastException);
                        }

                    }
                    else
                    {

                    }
                    UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(action_TimeControledMeasure_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Starts the Action-ConnectionPing, if user is connected to a PreDatLog.
        /// </summary>
        private void Action_ConnectionPing_Start()
        {
            // An existing ping is stopped first, so calling this again replaces it rather than
            // running two pings against the device.
            Action_ConnectionPing_Stop();
            if (DataLoggerDevice != null)
            {
                // A ping is set up only for a PreDatLog. Other devices, or no device, leave
                // action_ConnectionPing null, and Lock and Unlock then do nothing.
                if (DataLoggerDevice is PreDatLog)
                {
                    // Errors while reading the firmware are swallowed, so connecting continues
                    // without a ping. A null version throws NullReferenceException on the Major
                    // access and is caught here as well.
                    try
                    {
                        Version version = DataLoggerDevice.ReadFirmwareVersion();
                        // Only the major version is compared: firmware 1.9 gets no ping, while 2.0
                        // or 3.1 starts one.
                        if (version.Major >= 2)
                        {

                            action_ConnectionPing = new ConnectionPing();
                            action_ConnectionPing.DataLogger = this.DataLoggerDevice;
                            action_ConnectionPing.Start();

                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Stops the Action-ConnectionPing, if it is running.
        /// </summary>
        private void Action_ConnectionPing_Stop()
        {
            // Does nothing when no ping exists, so it can be called at any time, including from
            // Action_ConnectionPing_Start.
            if (action_ConnectionPing != null)
            {
                //Lock it before stop
                action_ConnectionPing.IsEnabled = false;
                action_ConnectionPing.Stop();
                // Clearing the reference makes later Lock, Unlock and Stop calls do nothing until
                // Start creates a new ping.
                action_ConnectionPing = null;
            }
        }

        /// <summary>
        /// Lockes or disables the ConnectionPing-Action.
        /// </summary>
        private void Action_ConnectionPing_Lock()
        {
            // The ping is only disabled here, not stopped, so Unlock can resume it. The state is a
            // single flag, not a count: two Locks followed by one Unlock leave it enabled.
            if (action_ConnectionPing != null)
            {
                action_ConnectionPing.IsEnabled = false;
            }
        }

        /// <summary>
        /// Unlocks ore enables the ConnectionPing-Action.
        /// </summary>
        private void Action_ConnectionPing_Unlock()
        {
            // Called by the End handlers of device actions. It does nothing when no ping exists,
            // for example when the logger is not a PreDatLog with firmware 2 or later.
            if (action_ConnectionPing != null)
            {
                action_ConnectionPing.IsEnabled = true;
            }
        }

        /// <summary>
        /// Backing field for IsUserLokked. It is false until LookUser runs and is set only through
        /// the private setter.
        /// </summary>
        private bool pIsUserLokked = false;
        /// <summary>
        /// Read-only for derived classes; only this class can change it, and LookUser sets it to
        /// true.
        /// </summary>
        protected bool IsUserLokked
        {
            get { return pIsUserLokked; }
            private set { pIsUserLokked = value; }
        }
        /// <summary>
        /// Disables the search, chart, device and data buttons while an action runs, then marks the
        /// user as locked. It touches controls, so callers invoke it from the UI thread branch of
        /// their handlers.
        /// </summary>
        private void LookUser()
        {
            // added 20130418 -add search-buttions
            Button_Find_PreDatLog.IsEnabled = false;
            Button_Find_HyDatLog.IsEnabled = false;
            Button_EditHeaderInfo.IsEnabled = false;
            Button_PrintChart.IsEnabled = false;
            Button_SelectXAxisRange.IsEnabled = false;
            Button_UnselectXAxisRange.IsEnabled = false;
            Button_InsertTextMark.IsEnabled = false;
            // added 20130615
            Button_SelectPresureDiff.IsEnabled = false;

            Button_ProgramOptions.IsEnabled = false;
            Button_Info.IsEnabled = false;
            Button_Disconnect.IsEnabled = false;
            Button_Download_RecordInfo.IsEnabled = false;
            Button_Download_AllMeasurements.IsEnabled = false;
            Button_Download_SelMeasurements.IsEnabled = false;
            Button_DeleteLastRecord.IsEnabled = false;
            Button_DeleteAllRecords.IsEnabled = false;
            Button_ExportAll.IsEnabled = false;
            Button_Import.IsEnabled = false;
            Button_ReloadDeviceProperties.IsEnabled = false;
            Button_StoreDeviceProperties.IsEnabled = false;
            Button_Info_G469.IsEnabled = false;
            // The flag is set only after all buttons have been disabled, so a true value means the
            // whole lock has been applied.
            IsUserLokked = true;
        }
    }
}
