/*
 * Handles the record and data-logger views of the main window: paging through logger records and
 * their measurements, the record grid's context menu, and the modal dialogs it opens for charts,
 * exports, edits, GPS data, hydrant reports, record info, time correction and printing. Most menu
 * handlers follow one path: they resolve the current selection through GetSelectedRecordID,
 * GetSelectedRecordRow or GetSelectedDataLoggerInfoRow, throw a UserException when nothing is
 * selected, run a dialog, and hand its values to DataAdapter. The record and measurement pages
 * share the Selected_*_Page and *_Page_Count fields. The navigation buttons adjust those fields
 * before calling RefreshRecords or RefreshMeasurements. The dialog and menu handlers catch their
 * own exceptions and report them through UserMessages; the paging handlers do not.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

using TELTAVIO.Data;
using TELTAVIO.Devices;
using TELTAVIO.Gui;

using SK.Controls.TextBox;
using SK.UserMessage;

using TELTAVIO.Data.NMEA;
using System.Diagnostics;
namespace ZenveRex
{
    public partial class MainWindow
    {

        /// <summary>
        /// Reads the clock of a connected PreDatLog device and shows it with its offset from the PC
        /// clock. The connection ping is locked before the device read, and the finally block
        /// releases it on every path, including when no PreDatLog is connected and nothing is
        /// shown.
        /// </summary>
        private void Button_ShowDeviceTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Action_ConnectionPing_Lock();
                // Only a PreDatLog device is read here; for any other device, or none, the handler
                // ends without a message after unlocking.
                if (DataLoggerDevice is PreDatLog)
                {
                    TimeSpan diff;
                    DateTime dt;

                    PreDatLog preDat = (PreDatLog)DataLoggerDevice;
                    TELTAVIODateTime sensorDt = preDat.ReadDateTime();
                    dt = TELTAVIODateTime.ConvertToDateTime(sensorDt);
                    // The offset is positive when the device clock is ahead of the PC. A device
                    // time of 10:00:05 against a PC time of 10:00:00 gives +00:00:05, shown also
                    // as 5000 ms. DateTime.Now is taken after the device read, so the read's own
                    // duration makes the value slightly lower.
                    diff = dt - DateTime.Now;

                    // The localized format string receives three arguments in this order: the
                    // device time, the offset as a TimeSpan, and the offset in milliseconds.
                    SK.UserMessage.UserMessages.ShowInfo(string.Format(MainLanguageManager["InfoMsg_ShowActualTime"],
                        dt, diff, diff.TotalMilliseconds));
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                Action_ConnectionPing_Unlock();
            }
        }

        /// <summary>
        /// Enables the record page buttons from Selected_Record_Page and Record_Page_Count. The
        /// back buttons need a page other than 0, and the forward buttons need a later page to
        /// exist. With 3 pages, page 0 enables only Next and Last, and page 2 enables only First
        /// and Prev. With 0 pages, all four buttons are disabled.
        /// </summary>
        private void RefreshRecordNaviEnabled()
        {
            this.Button_First_Record_Page.IsEnabled = (Selected_Record_Page != 0) ? true : false;
            this.Button_Prev_Record_Page.IsEnabled = (Selected_Record_Page != 0) ? true : false;
            // The Record_Page_Count != 0 term keeps forward navigation off when there are no pages
            // at all.
            this.Button_Next_Record_Page.IsEnabled = (Selected_Record_Page < (Record_Page_Count - 1)
                                                        && Record_Page_Count != 0) ? true : false;
            this.Button_Last_Record_Page.IsEnabled = (Selected_Record_Page < (Record_Page_Count - 1)
                                                        && Record_Page_Count != 0) ? true : false;
        }

        /// <summary>
        /// Switching the logger restarts paging at its first page before its records are reloaded,
        /// because the old page number belonged to the previous logger's record list.
        /// </summary>
        private void ComboBox_DataLoggers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Diagnostics.Debug.WriteLine(String.Format("[{0}] Source={1} OriginalSource={2}",
                    "ComboBox_DataLoggers_SelectionChanged", e.Source, e.OriginalSource));

                // Closes the drop-down explicitly once a selection is made.
                this.ComboBox_DataLoggers.IsDropDownOpen = false;
                this.Selected_Record_Page = 0;
                RefreshRecords();
                // SelectionChanged is a bubbling routed event. Marking it handled keeps enclosing
                // selectors, such as a tab control, from reacting to this change as if it were
                // their own.
                e.Handled = true;
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Unlike the other page buttons, this one also refreshes the navigation button states
        /// directly after reloading.
        /// </summary>
        private void Button_First_Record_Page_Click(object sender, RoutedEventArgs e)
        {
            this.Selected_Record_Page = 0;
            RefreshRecords();
            RefreshRecordNaviEnabled();
        }

        private void Button_Prev_Record_Page_Click(object sender, RoutedEventArgs e)
        {
            // Stays on page 0 instead of going below it; RefreshRecords still runs.
            if (Selected_Record_Page != 0)
            {
                Selected_Record_Page--;
            }

            RefreshRecords();
        }

        private void Button_Next_Record_Page_Click(object sender, RoutedEventArgs e)
        {
            // Advances only while a later page exists; with 3 pages the index stops at 2.
            if (Selected_Record_Page < (Record_Page_Count - 1))
            {
                Selected_Record_Page++;
            }

            RefreshRecords();
        }

        private void Button_Last_Record_Page_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to the last zero-based page index, for example 4 when there are 5 pages.
            this.Selected_Record_Page = Record_Page_Count - 1;
            RefreshRecords();
        }

        /// <summary>
        /// A different record has different measurements, so measurement paging restarts at page 0.
        /// The event is marked handled for the same bubbling reason as the logger combo box.
        /// </summary>
        private void DataGrid_Records_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Selected_Measurement_Page = 0;
            RefreshMeasurements();
            e.Handled = true;
        }

        /// <summary>
        /// Sets the record grid's context menu items each time it opens. Selection-dependent items
        /// follow whether any grid row is selected. The hydrant and GPS items appear only for
        /// loggers whose DeviceType matches HyDatLog.DeviceTypeName.
        /// </summary>
        private void DataGrid_Records_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                DataRow loggerInfoRow;
                bool isHydDatLogger = false;
                string devType = string.Empty;
                // With no logger row selected, devType stays empty and the HyDatLog-only items are
                // hidden.
                loggerInfoRow = GetSelectedDataLoggerInfoRow();

                if (loggerInfoRow != null)
                {
                    devType = (string)loggerInfoRow["DeviceType"];
                    // string.Compare with ignoreCase set to true, so the device type matches
                    // regardless of letter case.
                    isHydDatLogger = (string.Compare(devType, HyDatLog.DeviceTypeName, true) == 0);
                }

                this.MenuItem_ShowRecordChart.IsEnabled = (DataGrid_Records.SelectedItems.Count > 0);
                // Adding to a chart also needs at least one open chart in RecordCharts.
                this.MenuItem_AddRecordChart.IsEnabled = (DataGrid_Records.SelectedItems.Count > 0 && RecordCharts.Count > 0);
                this.MenuItem_EditRecord.IsEnabled = (DataGrid_Records.SelectedItems.Count > 0);
                this.MenuItem_DeleteRecord.IsEnabled = (DataGrid_Records.SelectedItems.Count > 0);
                this.MenuTem_Export_RecordToCSV.IsEnabled = (DataGrid_Records.SelectedItems.Count > 0);
                this.MenuItem_Export_RecordToXml.IsEnabled = (DataGrid_Records.SelectedItems.Count > 0);

                // The hydrant form menu is collapsed rather than disabled, so for other logger
                // types it takes no space in the menu.
                if (isHydDatLogger)
                {
                    this.MenuItem_HydrantForm.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.MenuItem_HydrantForm.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (DataGrid_Records.SelectedItems.Count > 0 && isHydDatLogger)
                {
                    // Starts disabled, so it stays disabled when no single record ID can be
                    // resolved. It is enabled only when DataAdapter reports stored GPGGA data for
                    // that record.
                    this.MenuItem_ShowGPSData.IsEnabled = false;
                    this.MenuItem_ShowGPSData.Visibility = System.Windows.Visibility.Visible;
                    this.Separator_GPS.Visibility = System.Windows.Visibility.Visible;
                    ulong? recID;
                    recID = GetSelectedRecordID();

                    if (recID.HasValue)
                    {
                        this.MenuItem_ShowGPSData.IsEnabled = DataAdapter.ExistsGPGGAData(recID.Value);
                    }
                }
                else
                {
                    // The separator is collapsed together with the GPS item, so for other loggers,
                    // or with no selection, neither appears.
                    this.MenuItem_ShowGPSData.Visibility = System.Windows.Visibility.Collapsed;
                    this.Separator_GPS.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Builds line charts for the selected record after asking which measured quantities to
        /// draw. Quantities without stored measurements are passed to the dialog as disabled. The
        /// chosen lines go either into one chart with a combined state, or one quantity per line
        /// position into a chart built up step by step.
        /// </summary>
        private void MenuItem_ShowRecordChart_Click(object sender, RoutedEventArgs e)
        {
            SelectChartLinesWindow selWin = null;

            try
            {
                DataRow recRow = GetSelectedRecordRow();
                ulong? selectedRecID = GetSelectedRecordID();
                DataRow loggerRow = GetSelectedDataLoggerInfoRow();

                // All three lookups must succeed. A missing one is raised as a UserException,
                // which the general catch below shows as a system error.
                if (recRow == null || loggerRow == null || !selectedRecID.HasValue)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelectedToExport"]);
                }

                // Records with more than ChartMeasurementCountThreshold measurements need explicit
                // confirmation. Any answer other than Yes ends the handler before the line dialog
                // opens.
                if (Convert.ToUInt64(recRow["MeasureCount"]) > ChartMeasurementCountThreshold)
                {
                    SK.UserMessage.UserMessageResult answer = 
                        UserMessages.ShowQuestion(Utils.LanguageManager["Question_ManyMeasurementsAtRecord"]);

                    if (answer != UserMessageResult.Yes)
                    {
                        return;
                    }
                }

                bool hasPreasure, hasTemperature, hasPulse, hasFlow, hasTurbidity, hasConductivity;
                // Sets one flag per quantity, telling whether the record holds measurements of it.
                // The dialog uses these flags to enable its choices.
                DataAdapter.HasMeasurements(selectedRecID.Value, out hasPreasure, out hasTemperature, out hasPulse,
                                            out hasFlow, out hasTurbidity, out hasConductivity);

                selWin = new SelectChartLinesWindow();
                selWin.DeviceType = (string)loggerRow["DeviceType"];
                selWin.SetEnabledChartLine(hasPreasure, hasTemperature, hasPulse, hasFlow, hasTurbidity, hasConductivity);

                // ShowDialog returns null or false when the dialog is cancelled; only true
                // continues.
                bool? dialogResult = selWin.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    LineChartPage chart = null;
                    // Collects the six user choices for this record; EnabledCount is the number of
                    // them set to true.
                    RecordLineState recordLineState = new RecordLineState(selectedRecID.Value, 
                                                            selWin.IsPreasureSelected,
                                                            selWin.IsTemperatureSelected,
                                                            selWin.IsPulseSelected,
                                                            selWin.IsFlowSelected,
                                                            selWin.IsTurbiditySelected,
                                                            selWin.IsConductivitySelected);

                    // A single chart with the combined state at line position 0 is used when the
                    // user asked for one chart, or when only one quantity was chosen.
                    if (selWin.IsEnabledAllLineinOneChart || recordLineState.EnabledCount == 1)
                    {
                        chart = CreateRecordChartPage();
                        chart.SetLineEnabledState(0, recordLineState);
                    }
                    else
                    {
                        // Holds the next free line position. The first enabled quantity, in the
                        // fixed order pressure, temperature, pulse, flow, turbidity, conductivity,
                        // creates the chart at position 0. Each later one is set at the next
                        // position on that chart and followed by AddRecord with the
                        // synchronization choice. Example: with pressure and flow chosen, pressure
                        // creates the chart at 0, and flow goes to 1 and triggers AddRecord once.
                        // With nothing chosen, no branch runs and no chart is created.
                        byte addedChartPos = 0;

                        if (recordLineState.IsPreasureEnabled)
                        {
                            RecordLineState autherRecordLineState = null;
                            // A state with only pressure set, so this line position draws pressure
                            // alone.
                            autherRecordLineState = new RecordLineState(selectedRecID.Value, true, false, false, false, false, false);

                            switch (addedChartPos)
                            {
                                case 0:
                                    chart = CreateRecordChartPage();
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    addedChartPos++;
                                    break;
                                default:
                                    // chart is non-null here, because an earlier branch took
                                    // position 0 and created it.
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    chart.AddRecord(recRow, selWin.IsSynchronizedChart);
                                    addedChartPos++;
                                    break;
                            }
                        }

                        // Same placement as for pressure, with a state holding temperature alone.
                        if (recordLineState.IsTemperatureEnabled)
                        {
                            RecordLineState autherRecordLineState = null;
                            autherRecordLineState = new RecordLineState(selectedRecID.Value, false, true, false, false, false, false);

                            switch (addedChartPos)
                            {
                                case 0:
                                    chart = CreateRecordChartPage();
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    addedChartPos++;
                                    break;
                                default:
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    chart.AddRecord(recRow, selWin.IsSynchronizedChart);
                                    addedChartPos++;
                                    break;
                            }
                        }

                        // Same placement, with pulse alone.
                        if (recordLineState.IsPulseEnabled)
                        {
                            RecordLineState autherRecordLineState = null;
                            autherRecordLineState = new RecordLineState(selectedRecID.Value, false, false, true, false, false, false);

                            switch (addedChartPos)
                            {
                                case 0:
                                    chart = CreateRecordChartPage();
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    addedChartPos++;
                                    break;
                                default:
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    chart.AddRecord(recRow, selWin.IsSynchronizedChart);
                                    addedChartPos++;
                                    break;
                            }
                        }

                        // Same placement, with flow alone.
                        if (recordLineState.IsFlowEnabled)
                        {
                            RecordLineState autherRecordLineState = null;
                            autherRecordLineState = new RecordLineState(selectedRecID.Value, false, false, false, true, false, false);

                            switch (addedChartPos)
                            {
                                case 0:
                                    chart = CreateRecordChartPage();
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    addedChartPos++;
                                    break;
                                default:
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    chart.AddRecord(recRow, selWin.IsSynchronizedChart);
                                    addedChartPos++;
                                    break;
                            }
                        }

                        // Same placement, with turbidity alone.
                        if (recordLineState.IsTurbidityEnabled)
                        {
                            RecordLineState autherRecordLineState = null;
                            autherRecordLineState = new RecordLineState(selectedRecID.Value, false, false, false, false, true, false);

                            switch (addedChartPos)
                            {
                                case 0:
                                    chart = CreateRecordChartPage();
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    addedChartPos++;
                                    break;
                                default:
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    chart.AddRecord(recRow, selWin.IsSynchronizedChart);
                                    addedChartPos++;
                                    break;
                            }
                        }

                        // Same placement, with conductivity alone, which is the last in the fixed
                        // order.
                        if (recordLineState.IsConductivityEnabled)
                        {
                            RecordLineState autherRecordLineState = null;
                            autherRecordLineState = new RecordLineState(selectedRecID.Value, false, false, false, false, false, true);

                            switch (addedChartPos)
                            {
                                case 0:
                                    chart = CreateRecordChartPage();
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    addedChartPos++;
                                    break;
                                default:
                                    chart.SetLineEnabledState(addedChartPos, autherRecordLineState);
                                    chart.AddRecord(recRow, selWin.IsSynchronizedChart);
                                    addedChartPos++;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The full exception text goes to the debug output before the user sees the error.
                System.Diagnostics.Debug.WriteLine(exc.ToString());
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Adds the selected record to an existing record chart chosen in a dialog, then brings
        /// that chart's tab to the front. The dialog receives the record row, the device type, the
        /// data flags and every chart currently in RecordCharts.
        /// </summary>
        private void MenuItem_AddRecordChart_Click(object sender, RoutedEventArgs e)
        {
            AddToRecordChartWindow addChartWin = null;

            try
            {
                ulong? selectedRecID = GetSelectedRecordID();
                DataRow recRow = GetSelectedRecordRow();
                DataRow loggerRow = GetSelectedDataLoggerInfoRow();

                if (recRow == null || loggerRow == null || !selectedRecID.HasValue)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelected"]);
                }

                bool hasPreasure, hasTemperature, hasPulse, hasFlow, hasTurbidity, hasConductivity;
                DataAdapter.HasMeasurements(selectedRecID.Value, out hasPreasure, out hasTemperature, out hasPulse,
                                            out hasFlow, out hasTurbidity, out hasConductivity);

                addChartWin = new AddToRecordChartWindow();
                addChartWin.SelectedRecordRow = recRow;
                addChartWin.DeviceType = (string)loggerRow["DeviceType"];
                // Only the pressure, temperature, pulse and flow flags are passed to this dialog.
                addChartWin.SetEnabledChartLine(hasPreasure, hasTemperature, hasPulse, hasFlow);
                foreach (LineChartPage item in this.RecordCharts)
                {
                    addChartWin.RecordChartItems.Add(item);
                }

                bool? dialogResult = addChartWin.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // Walks up the logical Parent chain from the chosen chart until a TabItem is
                    // found. If none is found, the selected tab stays as it is.
                    FrameworkElement parent = addChartWin.SelectedChartItem.Parent as FrameworkElement;

                    while (parent != null && !(parent is TabItem))
                    {
                        parent = parent.Parent as FrameworkElement;
                    }

                    if (parent is TabItem)
                    {
                        TabItem selectedTabItem = (TabItem)parent;
                        this.TabControl_Main.SelectedItem = selectedTabItem;
                    }
                }
            }
            catch (Exception exc)
            {
                // Unlike the other handlers here, this one also writes the failure to the error
                // log under the MainWindow category.
                UserMessages.ErrorLog("MainWindow", exc.ToString(), exc);
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                addChartWin = null;
            }
        }

        /// <summary>
        /// Exports the selected record to a CSV file through a reusable ExportRecordToCSV action.
        /// The user picks the target path. The action then runs with the current logger row, the
        /// path and the record ID, and reports progress through the three handlers attached to it.
        /// </summary>
        private void MenuTem_Export_RecordToCSV_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDlg = null;

                DataRow recRow = GetSelectedRecordRow();
                DataRow loggerRow = GetSelectedDataLoggerInfoRow();
                ulong? selctRecID = GetSelectedRecordID();

                // A missing record ID becomes an input error message through the UserException
                // catch below.
                if (!selctRecID.HasValue)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelectedToExport"]);
                }

                saveFileDlg = new SaveFileDialog();
                saveFileDlg.Filter = Utils.LanguageManager["FileFilter_ExportCSV"];
                saveFileDlg.Title = Utils.LanguageManager["Titel_ExportCSV"];
                // The suggested name joins the logger serial number and the record name with " -
                // ". For example, serial S and name N give "S - N".
                saveFileDlg.FileName = (string)loggerRow["SerialNumber"] + " - " +
                                                        (string)recRow["MesurementName"];
                bool? res = saveFileDlg.ShowDialog();

                if (res.HasValue && res.Value)
                {
                    // Any existing file at the chosen path is removed before the export starts, so
                    // the export begins with no file at that path.
                    if (System.IO.File.Exists(saveFileDlg.FileName))
                    {
                        System.IO.File.Delete(saveFileDlg.FileName);
                    }

                    // The action is created and wired only when it is still null, then reused.
                    // This keeps the event handlers from being attached again on later exports,
                    // which would otherwise run each handler once more per export.
                    if (this.action_ExportRecordToCSV == null)
                    {
                        action_ExportRecordToCSV = new ZenveRex.Actions.ExportRecordToCSV();
                        action_ExportRecordToCSV.DataLogger = DataLoggerDevice;
                        action_ExportRecordToCSV.DataAdapter = DataAdapter;
                        action_ExportRecordToCSV.BeginProcessing += new EventHandler(action_ExportRecordToCSV_BeginProcessing);
                        action_ExportRecordToCSV.EndProcessing += new EventHandler(action_ExportRecordToCSV_EndProcessing);
                        action_ExportRecordToCSV.Processing += new ProcessStateEventHandler(action_ExportRecordToCSV_Processing);
                    }

                    // The per-export inputs are set on every run, because the reused action object
                    // still holds the values from the previous export.
                    action_ExportRecordToCSV.DataLoggerInfoRow = GetSelectedDataLoggerInfoRow();
                    action_ExportRecordToCSV.ExportFileName = saveFileDlg.FileName;
                    action_ExportRecordToCSV.RecordID = selctRecID.Value;
                    action_ExportRecordToCSV.Start();
                }
            }
            catch (UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Exports the selected record to XML in the same way as the CSV export. It uses a lazily
        /// created ExportSelectedToXml action whose start is reported through BeginProcessingEx
        /// with a BeginProcessEventHandler.
        /// </summary>
        private void MenuItem_Export_RecordToXml_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDlg = null;
                DataRow recRow = GetSelectedRecordRow();
                DataRow loggerRow = GetSelectedDataLoggerInfoRow();
                ulong? selctRecID = GetSelectedRecordID();

                if (!selctRecID.HasValue)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelectedToExport"]);
                }

                saveFileDlg = new SaveFileDialog();
                saveFileDlg.Filter = Utils.LanguageManager["FileFilter_ExportXml"];
                saveFileDlg.Title = Utils.LanguageManager["Title_ExportXmlOpenDialog"];
                saveFileDlg.FileName = (string)loggerRow["SerialNumber"] + " - " +
                                                        (string)recRow["MesurementName"];
                bool? res = saveFileDlg.ShowDialog();

                if (res.HasValue && res.Value)
                {
                    if (System.IO.File.Exists(saveFileDlg.FileName))
                    {
                        System.IO.File.Delete(saveFileDlg.FileName);
                    }

                    // Handlers are attached only when the action is first created, so repeated
                    // exports do not stack subscriptions.
                    if (this.action_ExportSelectedToXml == null)
                    {
                        action_ExportSelectedToXml = new ZenveRex.Actions.ExportSelectedToXml();
                        action_ExportSelectedToXml.DataLogger = DataLoggerDevice;
                        action_ExportSelectedToXml.DataAdapter = DataAdapter;
                        action_ExportSelectedToXml.BeginProcessingEx += 
                            new BeginProcessEventHandler(action_ExportSelectedToXml_BeginProcessingEx);
                        action_ExportSelectedToXml.EndProcessing += 
                            new EventHandler(action_ExportSelectedToXml_EndProcessing);
                        action_ExportSelectedToXml.Processing += new ProcessStateEventHandler(action_ExportSelectedToXml_Processing);
                    }

                    // Only the record ID and the path are set per run; DataLogger and DataAdapter
                    // were fixed when the action was created.
                    action_ExportSelectedToXml.SelectedRecordID = selctRecID.Value;
                    action_ExportSelectedToXml.ExportFileName = saveFileDlg.FileName;
                    action_ExportSelectedToXml.Start();
                }
            }
            catch (UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Deletes every record selected in the grid after one confirmation, then reloads the
        /// record list.
        /// </summary>
        private void MenuItem_DeleteRecord_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ulong[] selRecIDs= GetSelectedRecordIDs();

                // This handler has no separate UserException catch, so the exception raised here
                // is shown through ShowSystemError.
                if (selRecIDs == null || selRecIDs.Length == 0)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelected"]);
                }

                SK.UserMessage.UserMessageResult answer = UserMessages.ShowQuestion(MainLanguageManager["Question_DeleteRecord"]); 

                if (answer != UserMessageResult.Yes)
                {
                    return;
                }

                // All selected IDs go to DataAdapter in a single call.
                DataAdapter.RemoveRecords(selRecIDs);
                RefreshRecords();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Renames the selected record. The new name is written into the selected DataRow, and that
        /// row is passed to UpdateRecord. The success flag is only written to debug output, so a
        /// false result shows nothing to the user.
        /// </summary>
        private void MenuItem_EditRecord_Click(object sender, RoutedEventArgs e)
        {
            EditRecordWindow editRecWin = null;

            try
            {
                DataRow recRow = GetSelectedRecordRow();

                if (recRow == null)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelected"]);
                }

                editRecWin = new EditRecordWindow();
                editRecWin.RecordName = (string)recRow["MesurementName"];
                bool? dialogResult = editRecWin.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // The row is changed before the update is attempted, so it holds the new name
                    // even when UpdateRecord reports failure.
                    recRow["MesurementName"] = editRecWin.RecordName;
                    bool succ = DataAdapter.UpdateRecord(recRow);

                    System.Diagnostics.Debug.WriteLine(String.Format("DataAdapter.UpdateRecord success={0}", succ));
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                editRecWin = null;
            }
        }

        private void MenuItem_G469Test_Click(object sender, RoutedEventArgs e)
        {
            StartG469Test();
        }

        /// <summary>
        /// Shows the start and stop GPGGA data stored for the selected record in a modal window.
        /// Both values come from one SelectGPGGAData call through out parameters.
        /// </summary>
        private void MenuItem_ShowGPSData_Click(object sender, RoutedEventArgs e)
        {
            GPSDataViewWindow gpsWin = null;

            try
            {
                ulong? selRecID = GetSelectedRecordID();

                if (!selRecID.HasValue)
                {
                    throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);
                }

                GPGGAData gGGA_Start, gGGA_Stop;
                DataAdapter.SelectGPGGAData(selRecID.Value, out gGGA_Start, out gGGA_Stop);
                gpsWin = new GPSDataViewWindow();
                gpsWin.Start_GPGGA = gGGA_Start;
                gpsWin.Stop_GPGGA = gGGA_Stop;
                gpsWin.ShowDialog();
            }
            catch (UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                gpsWin = null;
            }
        }

        /// <summary>
        /// Creates a hydrant report for the selected record. It refuses when one already exists,
        /// collects the fields in HydrantInputFormV01, stores them with InsertHydrantReport, and
        /// then opens a print preview.
        /// </summary>
        private void MenuItem_CreateNewHydrantForm_Click(object sender, RoutedEventArgs e)
        {
            HydrantInputFormV01 frm = null;
            HydrantInputFormV01PrintPreviewWindow prePrtFrm = null;

            try
            {
                ulong? selRecID = GetSelectedRecordID();

                if (!selRecID.HasValue)
                {
                    throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);
                }

                // Checked before the form opens, so an existing report ends the handler with an
                // input error and no form is shown.
                if (DataAdapter.ExistsHydrantReport(selRecID.Value))
                {
                    throw new UserException(MainLanguageManager["ErrMsg_HydrantReportAllreadyExists"]);
                }

                frm = new HydrantInputFormV01();
                frm.ProgramOptions = this.ProgramOptions;
                bool? dialogResult = frm.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // Passes the record ID and 29 form fields positionally, so their order must
                    // match InsertHydrantReport's parameter list.
                    DataAdapter.InsertHydrantReport(selRecID.Value, frm.TheDistrict, frm.Street,
                        frm.CustomerHint, frm.ValvesNo, frm.PlumbingFixtures, frm.Manufacturer,
                        frm.Material, frm.PN, frm.DN, frm.OverallLength, frm.LineDimension,
                        frm.SpecialFunction, frm.SpecialFunction_VentNo, frm.SpecialFunction_FlushNo, 
                        frm.InstallationDate, frm.DateDecommissioning, frm.NextTest, frm.Underfloor, 
                        frm.AboveFloor, frm.Defect, frm.TestCycle, frm.WrittenReportOfDefectsNo, 
                        frm.WrittenIncidentReportNo, frm.OtherSteps, frm.CheckAtDate, frm.TesterName,
                        frm.VisaStamp, frm.FittingDescription1, frm.FittingDescription2);

                    prePrtFrm = new HydrantInputFormV01PrintPreviewWindow();
                    prePrtFrm.PrintContent.ProgramOptions = this.ProgramOptions;
                    // The preview is filled from the form object still in memory, not reloaded
                    // from DataAdapter as in MenuItem_ShowHydrantForm_Click.
                    prePrtFrm.PrintContent.UseDataFrom(frm);
                    prePrtFrm.ShowDialog();
                }
            }
            catch (UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                frm = null;
            }
        }

        /// <summary>
        /// Opens the print preview of an existing hydrant report, loading its data through
        /// DataAdapter by record ID. A missing record or report is raised as a UserException before
        /// any window is created, and here it is shown through ShowSystemError.
        /// </summary>
        private void MenuItem_ShowHydrantForm_Click(object sender, RoutedEventArgs e)
        {
            HydrantInputFormV01PrintPreviewWindow frm = null;

            try
            {
                ulong? selRecID = GetSelectedRecordID();

                if (!selRecID.HasValue)
                {
                    throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);
                }

                if (!DataAdapter.ExistsHydrantReport(selRecID.Value))
                {
                    throw new UserException(MainLanguageManager["ErrMsg_HydrantReportNotExists"]);
                }

                frm = new HydrantInputFormV01PrintPreviewWindow();
                frm.PrintContent.ProgramOptions = this.ProgramOptions;
                frm.PrintContent.UseDataFrom(DataAdapter, selRecID.Value);
                frm.ShowDialog();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                frm = null;
            }
        }

        /// <summary>
        /// Deletes the selected record's hydrant report after a Yes answer; any other answer leaves
        /// it in place. A missing record or report raises a UserException, which here goes to
        /// ShowSystemError.
        /// </summary>
        private void MenuItem_DeleteHydrantForm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ulong? selRecID = GetSelectedRecordID();

                if (!selRecID.HasValue)
                {
                    throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);
                }

                if (!DataAdapter.ExistsHydrantReport(selRecID.Value))
                {
                    throw new UserException(MainLanguageManager["ErrMsg_HydrantReportNotExists"]);
                }

                SK.UserMessage.UserMessageResult ansver = 
                    UserMessages.ShowQuestion(MainLanguageManager["Question_DeleteHydrantReport"]); 

                if (ansver == UserMessageResult.Yes)
                {
                    DataAdapter.DeleteHydrantReport(selRecID.Value);
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Shows stored details of the selected record. The logger row and record row are always
        /// passed to the window; the download time and logger version are passed only when
        /// SelectRecordInfo returns true.
        /// </summary>
        private void MenuItem_ShowInfo_Click(object sender, RoutedEventArgs e)
        {
            RecordInfoViewWindow infoWin = null;
            byte recordStopInfo = 0;
            DateTime downloadDateTime = default(DateTime);
            Version loggerVersion = default(Version);

            try
            {
                ulong? selRecID = GetSelectedRecordID();

                if (!selRecID.HasValue)
                {
                    throw new UserException(MainLanguageManager["Err_Msg_NoRecordSelected"]);
                }

                infoWin = new RecordInfoViewWindow();
                infoWin.SelectedDataLoggerDevice = GetSelectedDataLoggerInfoRow();
                infoWin.SelectedRecord = GetSelectedRecordRow();

                // The info lookup has its own try block, so a failure there still opens the
                // window. In that case the stop info is set to InvalidInfo and the error goes only
                // to debug output.
                try
                {
                    // When this returns false, the window keeps its own values for download time
                    // and version, and it gets the stop info value that the call assigned.
                    if (DataAdapter.SelectRecordInfo(selRecID.Value, out recordStopInfo, out downloadDateTime, out loggerVersion))
                    {
                        infoWin.DownloadDateTime = downloadDateTime;
                        infoWin.LoggerVersion = loggerVersion;
                    }
                }
                catch(Exception loadDataExc)
                {
                    recordStopInfo = HyDatlogConst.RecordStopInfo.InvalidInfo;
                    System.Diagnostics.Debug.WriteLine(String.Format("{0}", loadDataExc));
                }

                infoWin.RecordStopInfo = recordStopInfo;
                infoWin.ShowDialog();
            }
            catch (UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc.Message, exc);
            }
        }

        /// <summary>
        /// Shifts the time stamps of the selected record's measurements by the difference chosen in
        /// CorrectTimeWindow, then confirms with an info message.
        /// </summary>
        private void MenuItem_TimeCorrection_Click(object sender, RoutedEventArgs e)
        {
            CorrectTimeWindow corrTimeWin = null;

            try
            {
                ulong? selRecID = GetSelectedRecordID();
                // Called before the selection check. The finally block calls UnlookUser on every
                // path, including the no-selection throw, so the two calls stay paired.
                LookUser();

                if (!selRecID.HasValue)
                {
                    throw new UserException(MainLanguageManager["Err_Msg_NoRecordSelected"]);
                }

                corrTimeWin = new CorrectTimeWindow();
                corrTimeWin.DataAdapter = this.DataAdapter;
                // The window gets the DataAdapter and the record ID, still nullable as returned,
                // before it is shown.
                corrTimeWin.SelectedRecord = selRecID;
                bool? dialogResult = corrTimeWin.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // TimeDifference is read after the dialog closes with true, and is applied to
                    // the record's measurements in one call.
                    DataAdapter.CorrectTimeMeasurements(selRecID.Value, corrTimeWin.TimeDifference);
                    System.Diagnostics.Debug.WriteLine(String.Format("TimeDifference = {0}",
                                                                    corrTimeWin.TimeDifference));

                    SK.UserMessage.UserMessages.ShowInfo(MainLanguageManager["InfoMsg_TimeCorrectionSucceeded"]);
                }
            }
            catch (UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc.Message, exc);
            }
            finally
            {
                UnlookUser();
            }
        }

        /// <summary>
        /// Edits the selected logger's info. The same DataRow given to the window is passed to
        /// UpdateDataLoggerInfo afterwards, so whatever the window wrote into it is what gets
        /// saved. The result is only written to debug output.
        /// </summary>
        private void MenuItem_EditLogger_Click(object sender, RoutedEventArgs e)
        {
            bool? dlgRes;
            EditDataLoggerInfoWindow editLoggerWin = null;

            try
            {
                DataRow loggerRow = GetSelectedDataLoggerInfoRow();

                if (loggerRow == null)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoLoggerSelected"]);
                }

                editLoggerWin = new EditDataLoggerInfoWindow();
                editLoggerWin.SelectedRow = loggerRow;
                dlgRes = editLoggerWin.ShowDialog();

                if (dlgRes.HasValue && dlgRes.Value)
                {
                    bool succ = DataAdapter.UpdateDataLoggerInfo(loggerRow);

                    System.Diagnostics.Debug.WriteLine(String.Format("DataAdapter.UpdateDataLoggerInfo success={0}", succ));
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Removes the selected logger's info after a Yes answer, then reloads the logger list.
        /// </summary>
        private void MenuItem_DeleteLogger_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ulong? loggerInfoID = GetSelectedDataLoggerInfoID();
                

                if (!loggerInfoID.HasValue)
                {                    
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoLoggerSelected"]);
                }

                SK.UserMessage.UserMessageResult answer = UserMessages.ShowQuestion(MainLanguageManager["Question_DeleteLogger"]);

                if (answer != UserMessageResult.Yes)
                {
                    return;
                }

                DataAdapter.RemoveDataLoggerInfo(loggerInfoID.Value);
                RefreshDataLoggerInfo();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Opens the print setup for the selected record's measurement table. It passes the record
        /// row, the logger row and the current filter date range.
        /// </summary>
        private void MenuItem_PrintMeasureTable_Click(object sender, RoutedEventArgs e)
        {
            MeasureTablePrintSetupWindow prtSetupWin = null;

            try
            {
                DataRow recordRow = GetSelectedRecordRow();

                if (recordRow == null)
                {                    
                    throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);
                }

                prtSetupWin = new MeasureTablePrintSetupWindow();
                prtSetupWin.DataAdapter = this.DataAdapter;
                prtSetupWin.RecordRow = recordRow;
                prtSetupWin.LoggerRow = GetSelectedDataLoggerInfoRow();
                // SelectedDate.Value throws InvalidOperationException when a date picker has no
                // date. That exception reaches the general catch and is shown as a system error.
                prtSetupWin.DateFrom = this.DatePicker_Filter_From.SelectedDate.Value;
                prtSetupWin.DateTo = this.DatePicker_Filter_To.SelectedDate.Value;
                prtSetupWin.ShowDialog();
            }
            catch (Exception exc)
            {
                System.Diagnostics.Debug.WriteLine(exc.ToString());
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                prtSetupWin = null;
            }
        }

        /// <summary>
        /// Applies the same rules as RefreshRecordNaviEnabled to Selected_Measurement_Page and
        /// Measurement_Page_Count. With 4 pages, page 3 disables Next and Last; with 0 pages, all
        /// four buttons are disabled.
        /// </summary>
        private void RefreshMeasurementNaviEnabled()
        {
            this.Button_First_Measure_Page.IsEnabled = (Selected_Measurement_Page != 0) ? true : false;
            this.Button_Prev_Measure_Page.IsEnabled = (Selected_Measurement_Page != 0) ? true : false;
            this.Button_Next_Measure_Page.IsEnabled = (Selected_Measurement_Page < (Measurement_Page_Count - 1) 
                                                        && Measurement_Page_Count != 0) ? true : false;
            this.Button_Last_Measure_Page.IsEnabled = (Selected_Measurement_Page < (Measurement_Page_Count - 1)
                                                        && Measurement_Page_Count != 0) ? true : false;
        }

        /// <summary>
        /// Returns to the first measurement page and reloads it.
        /// </summary>
        private void Button_First_Measure_Page_Click(object sender, RoutedEventArgs e)
        {
            this.Selected_Measurement_Page = 0;
            RefreshMeasurements();
        }

        private void Button_Prev_Measure_Page_Click(object sender, RoutedEventArgs e)
        {
            // Stays on page 0 instead of going below it; the measurements are reloaded either way.
            if (Selected_Measurement_Page != 0)
            {
                Selected_Measurement_Page--;
            }

            RefreshMeasurements();
        }       
    }
}
