/*
 * Runs the main window's startup and its command handlers for data loggers, stored records, import
 * and export, charts and dialogs. Initialize loads the user program options, copying them over
 * from the previous options path or setting a broken file aside as a backup. It then passes the
 * unit and decimal settings to the shared value converters and puts the controls into their
 * disconnected state. Device commands first check the connection through
 * IsConnectionOpenValidaten, then give the current device, data adapter and device info to action
 * objects that are created on first use and reused. Most handlers show Com.UserException as an
 * input error and any other exception as a system error through UserMessages.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Threading;
using System.Data;
using TELTAVIO.Devices;
using TELTAVIO.Data;
using SK.UserMessage;
using Com = TELTAVIO.Gui;

namespace ZenveRex
{
    public partial class MainWindow : Window
    {
        #region Initialize
        /// <summary>
        /// Sets the window's starting state: device fields cleared, program options loaded and
        /// applied, controls hidden or disabled until a device is connected, and default dates for
        /// the timed measurement. Each setting assigned inside the try (converters, total flow sum,
        /// culture) keeps its earlier value if loading the options throws.
        /// </summary>
        private void Initialize()
        {
            // The debug button and the display options group are hidden from the start.
            Button_Debug_InsertTestData.Visibility = Visibility.Collapsed;
            GroupBox_DisplayOptions.Visibility = Visibility.Collapsed;

            // No device is connected at startup, so the device reference, its image and the user
            // lock flag are reset.
            DataLoggerDevice = null;
            ConnectedDeviceImage = null;
            IsUserLokked = false;

            // Programmeinstellungen laden
            try
            {
                // When no options file exists at the current path but one exists at the previous
                // path, the old file is loaded and saved right away under the new path. Later
                // starts then take the else branch and read the current file directly.
                if (!File.Exists(ProgramInfo.UserProgramOptionPath) && File.Exists(ProgramInfo.PrevUserProgramOptionPath))
                {
                    ProgramOptions.Load(ProgramInfo.PrevUserProgramOptionPath);
                    ProgramOptions.Save(ProgramInfo.UserProgramOptionPath);
                }
                else
                {
                    ProgramOptions.Load(ProgramInfo.UserProgramOptionPath);
                }

                Com.PreasureValueConverter.Unit = ProgramOptions.Settings.PreasureUnit;
                // The converters get one more decimal place than the stored setting: a stored
                // value of 2 gives converters that use 3.
                Com.PreasureValueConverter.DefaultDecimalPlaces = ProgramOptions.Settings.PreasureDecimalPlaces + 1;
                Com.FlowValueConverter.Unit = ProgramOptions.Settings.FlowUnit;
                Com.FlowValueConverter.DefaultDecimalPlaces = ProgramOptions.Settings.FlowDecimalPlaces + 1;
                // The stored running total becomes the TotalFlowSum dependency property, which
                // bindings on this window can show.
                TotalFlowSum = ProgramOptions.Settings.CurrentTotalFlowSum;

                //// Vorhanden Language auf der Usereinstellung umstellen
                if (!string.IsNullOrEmpty(ProgramOptions.Settings.SelectedCulture))
                {
                    // Only a non-empty stored culture replaces the culture already set on
                    // MainLanguageManager. An empty or null entry keeps the current language.
                    MainLanguageManager.SelectedCulture = ProgramOptions.Settings.SelectedCulture;
                    System.Diagnostics.Debug.WriteLine(string.Format("Ausgewählte Sprache {0}", MainLanguageManager.SelectedCulture));
                }
            }
            catch (Exception exc)
            {
                // A failed load sets the options file aside under a free backup name. The first
                // candidate swaps the extension, so "Options.xml" becomes "Options.bak".
                string tFileName = Path.ChangeExtension(ProgramInfo.UserProgramOptionPath, ".bak");
                short tLfdNr = 1;
                // While the candidate exists, a running number is added before ".bak":
                // "Options1.bak", then "Options2.bak", and so on, until a name is free.
                while (File.Exists(tFileName))
                {
                    // Path.GetDirectoryName returns null for a root path. Using an empty string
                    // instead makes Path.Combine return the bare file name.
                    string tDirectory = Path.GetDirectoryName(ProgramInfo.UserProgramOptionPath) ?? string.Empty;
                    tFileName = Path.Combine(tDirectory, Path.GetFileNameWithoutExtension(ProgramInfo.UserProgramOptionPath) + tLfdNr + ".bak");
                    tLfdNr++;
                }
                // File.Move throws if the source file does not exist, so the move is only
                // attempted when the file is present.
                if (File.Exists(ProgramInfo.UserProgramOptionPath))
                    File.Move(ProgramInfo.UserProgramOptionPath, tFileName);

                System.Diagnostics.Debug.WriteLine("[Programmeinstellungsdatei] Datei ungültig zu " + tFileName + " umbenannt.");

                // The error is shown after the file is renamed, so the user is told about a file
                // that has already been moved aside. Startup then goes on with whatever
                // ProgramOptions holds.
                UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_LoadProgramOptions"], exc);
            }

            // The status bar binds to this window, so it can bind to dependency properties such as
            // TotalFlowSum declared below.
            StatusBar_Main.DataContext = this;

            // Disconnect and the device property buttons stay hidden, and the clock buttons
            // disabled, because no device is open yet.
            Button_Disconnect.Visibility = Visibility.Collapsed;
            Button_ReloadDeviceProperties.Visibility = Visibility.Collapsed;
            Button_StoreDeviceProperties.Visibility = Visibility.Collapsed;

            Button_SetManualyDateTime.IsEnabled = false;
            Button_SetPcDateTime.IsEnabled = false;

            // Clearing the record preview tab reference means the first record info download
            // starts with no preview tab to remove.
            TabItem_RecordPreview = null;

            // Programmoberfläche anpassen
            ProgramOptions.Settings.ReadMainWindowState(this);
            Expander_Main.IsExpanded = ProgramOptions.Settings.PropertyPages_IsExpanded;
            Expander_Main.Template = (ControlTemplate)FindResource("StretchyExpanderTemp");

            ComboBox_DataLoggers.Style = (Style)FindResource("ComboBoxDataLoggerStyle");

            // The measurement and record pagers both start on page 1.
            Label_Measurement_SelectedPage.Content = 1;
            Label_Record_SelectedPage.Content = 1;

            ProgressBar_State.Visibility = Visibility.Collapsed;

            // The PreDatLog measurement grid is the one visible at start; the HyDatLog grid stays
            // collapsed.
            DataGrid_PreDatLogMeasurements.Visibility = Visibility.Visible;
            DataGrid_HyDatLogMeasurements.Visibility = Visibility.Collapsed;

            // Tabpage Real Time Measurement
            Grid_RTMC_Options.DataContext = this;
            // The real-time measurement grids bind to this window's RTMC_* properties.
            // Refresh_RTMC_Enabled runs after the DataContext is set.
            Grid_RTMC_Values.DataContext = this;
            Refresh_RTMC_Enabled();

            // Seconds are dropped so the default start lands on a whole minute. At 14:37:42 the
            // start becomes 14:37:00 and the stop 14:42:00. AddMinutes also moves the date forward
            // when the five minutes cross midnight.
            DateTime nowTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            DateTime nowPlus5Minute = nowTime.AddMinutes(5);
            DatePicker_TCM_StartDate.SelectedDate = nowTime;
            TimePicker_TCM_StartTime.SelectedTime = nowTime;
            DatePicker_TCM_StopDate.SelectedDate = nowPlus5Minute;
            TimePicker_TCM_StopTime.SelectedTime = nowPlus5Minute;

            // Visibility and enablement of the timed measurement controls are refreshed only after
            // the start and stop pickers hold values.
            Refresh_TCM_Visible();
            Refresh_TCM_Enabled();

            Button_RealTimeMeasure_RunningMeasureClose.Visibility = Visibility.Collapsed;
            Button_RealTimeMeasure_RunningMeasureStop.Visibility = Visibility.Collapsed;


            // Ab jetzt deaktivierte Geräte auf dem System in der Anzeige verstecken
            TabControl_Operations.Items.Remove(TabItem_G469);
            TabControl_Operations.Items.Remove(TabItem_W400_2);
        }
        #endregion

        #region Event-Handler für Programm Schließen, Einstellungen und Info
        private void Menu_File_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the options dialog on the shared ProgramOptions instance. A true result triggers
        /// nothing here; the converters and charts are refreshed only by
        /// Button_ProgramOptions_Click.
        /// </summary>
        private void Menu_Edit_Options_Click(object sender, RoutedEventArgs e)
        {
            ProgramOptionsDialog dlg = null;

            try
            {
                dlg = new ProgramOptionsDialog();
                dlg.OptionData = ProgramOptions;

                bool? haveChanged = dlg.ShowDialog();

                if (haveChanged.HasValue && (haveChanged.Value))
                { }
            }
            catch (Com.UserException userExc)
            {
                // A Com.UserException is shown as an input error with its own message. Any other
                // exception is shown as a system error.
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                dlg = null;
            }
        }

        private void Menu_Help_Info_Click(object sender, RoutedEventArgs e)
        {
            ApplicationInfoWindow dlg = null;

            try
            {
                dlg = new ApplicationInfoWindow();
                dlg.ShowDialog();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                dlg = null;
            }
        }

        #endregion

        #region Allgemeine Datalogger-Operationen (suchen, anzeigen, öffnen, schliessen)

        /// <summary>
        ///	 Überprüft die Verbindungsoffenheit, wenn nicht mit Exception abbrechen.
        /// </summary>
        protected virtual void IsConnectionOpenValidaten()
        {
            if ((DataLoggerDevice == null) || (!DataLoggerDevice.IsOpen))
            {
                throw new Com.UserException(Com.Utils.LanguageManager["Error_Msg_ConnectionNotOpen"]);
            }
        }

        #region Verfügbare Geräte suchen und öffnen
        /// <summary>
        /// Opens the device search dialog for the "PDL" type. The dialog's store file is
        /// "PDL-Stored.xml" in the user app data folder. Only a true dialog result opens the
        /// selected logger through OpenDataLogger.
        /// </summary>
        private void Button_Find_PreDatLog_Click(object sender, RoutedEventArgs e)
        {
            Com.FindDeviceWindow dlg = null;

            try
            {
                dlg = new Com.FindDeviceWindow();
                dlg.DeviceTypeName = "PDL";
                dlg.StoreFilePath = Path.Combine(ProgramInfo.UserAppDataDir, dlg.DeviceTypeName + "-Stored.xml");

                bool? found = dlg.ShowDialog();

                if (found.HasValue && (found.Value))
                {
                    OpenDataLogger(dlg.SelectedDataLogger);
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                dlg = null;
            }
        }

        private void Button_Find_HyDatLog_Click(object sender, RoutedEventArgs e)
        {
            Com.FindDeviceWindow dlg = null;

            try
            {
                dlg = new Com.FindDeviceWindow();
                // The same search dialog as for PreDatLog, but with the type name "HyDatLog", so
                // its store file is "HyDatLog-Stored.xml".
                dlg.DeviceTypeName = "HyDatLog";
                dlg.StoreFilePath = Path.Combine(ProgramInfo.UserAppDataDir, dlg.DeviceTypeName + "-Stored.xml");

                bool? found = dlg.ShowDialog();
                if (found.HasValue && (found.Value))
                {
                    // hier eine kurze Pause einbauen, da sonst die Verbindung nach einer gewissen Zeit abbricht
                    System.Threading.Thread.Sleep(800);
                    OpenDataLogger(dlg.SelectedDataLogger);
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
            finally
            {
                dlg = null;
            }
        }

        /// <summary>
        /// Closes the current device when there is one. With no device, nothing happens. Any
        /// exception from Close is shown as a system error.
        /// </summary>
        private void Button_Disconnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DataLoggerDevice != null)
                    DataLoggerDevice.Close();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }
        #endregion

        #region Speicherwerte von Geräten holen
        /// <summary>
        /// Rebuilds the record preview tab and selects it, then starts downloading record info.
        /// Selecting the tab raises TabControl_Main_SelectionChanged, which switches the menu to
        /// the data options tab.
        /// </summary>
        private void Button_Download_RecordInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.IsConnectionOpenValidaten();

                // The old preview tab is removed before a new one is created, so only one preview
                // tab is in the main tab control at a time.
                Remove_TabItem_RecordPreview();
                Create_TabItem_RecordPreview();
                int newIndex = TabControl_Main.Items.IndexOf(TabItem_RecordPreview);
                TabControl_Main.SelectedIndex = newIndex;

                // The action is created once and its events are wired on first use, so later
                // clicks reuse it without adding the same handlers again. Device, adapter and
                // device info are assigned on every click so that each run uses the current
                // connection.
                if (action_DownloadRecordInfo == null)
                {
                    action_DownloadRecordInfo = new Actions.DownloadRecordInfo();

                    action_DownloadRecordInfo.BeginProcessing += new EventHandler(action_DownloadRecordInfo_BeginProcessing);
                    action_DownloadRecordInfo.EndProcessing += new EventHandler(action_DownloadRecordInfo_EndProcessing);
                    action_DownloadRecordInfo.Processing += new ProcessStateEventHandler(action_DownloadRecordInfo_Processing);
                }

                action_DownloadRecordInfo.DataLogger = DataLoggerDevice;
                action_DownloadRecordInfo.DataAdapter = DataAdapter;
                action_DownloadRecordInfo.DataLoggerInfo = ConnectedDeviceInfo;

                action_DownloadRecordInfo.Start();
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Downloads every measurement from the open device. This action has only BeginProcessingEx
        /// and EndProcessing handlers wired, and no Processing handler.
        /// </summary>
        private void Button_Download_AllMeasurements_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.IsConnectionOpenValidaten();

                // Created once per window like the other actions; its inputs are set again on
                // every click.
                if (action_DownloadMeasurements == null)
                {
                    action_DownloadMeasurements = new Actions.DownloadMeasurements();

                    action_DownloadMeasurements.EndProcessing += new EventHandler(action_DownloadMeasurements_EndProcessing);
                    action_DownloadMeasurements.BeginProcessingEx += new BeginProcessEventHandler(action_DownloadMeasurements_BeginProcessingEx);
                }

                action_DownloadMeasurements.DataLogger = DataLoggerDevice;
                action_DownloadMeasurements.DataLoggerInfo = ConnectedDeviceInfo;
                action_DownloadMeasurements.DataAdapter = DataAdapter;

                action_DownloadMeasurements.Start();
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Downloads only the records selected in the record preview. The order of checks is: the
        /// preview exists, at least one row is selected, then the connection. A missing preview or
        /// empty selection is reported before the device is checked.
        /// </summary>
        private void Button_Download_SelMeasurements_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (RecordPreviewPage == null)
                    throw new Com.UserException(MainLanguageManager["Error_Msg_NoRecordPreviewLoaded"]);

                DataRow[] selRecordRows = RecordPreviewPage.SelectedRows;
                // A null selection and an empty one both count as nothing selected and raise
                // Com.UserException.
                if ((selRecordRows == null) || (selRecordRows.Length == 0))
                    throw new Com.UserException(MainLanguageManager["Error_Msg_NoRecordSelToDownload"]);

                this.IsConnectionOpenValidaten();

                if (action_DownloadSelectedMeasurements == null)
                {
                    action_DownloadSelectedMeasurements = new Actions.DownloadSelectedMeasurements();

                    action_DownloadSelectedMeasurements.BeginProcessingEx += new BeginProcessEventHandler(action_DownloadSelectedMeasurements_BeginProcessingEx);
                    action_DownloadSelectedMeasurements.EndProcessing += new EventHandler(action_DownloadSelectedMeasurements_EndProcessing);
                }

                action_DownloadSelectedMeasurements.DataLogger = DataLoggerDevice;
                // The selected rows are passed as the array read when the button was clicked.
                // Selecting other rows later does not change this run.
                action_DownloadSelectedMeasurements.SelectedRecords = selRecordRows;
                action_DownloadSelectedMeasurements.DataLoggerInfo = ConnectedDeviceInfo;
                action_DownloadSelectedMeasurements.DataAdapter = DataAdapter;

                action_DownloadSelectedMeasurements.Start();
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }
        #endregion

        #region Letzten Record löschen
        /// <summary>
        /// Deletes the last record on the device after the user confirms with Yes. The connection
        /// ping is locked before the connection check, and the finally block releases it even when
        /// the check or the delete throws.
        /// </summary>
        private void Button_DeleteLastRecord_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Action_ConnectionPing_Lock();
                this.IsConnectionOpenValidaten();

                UserMessageResult result = UserMessages.ShowQuestion(Com.Utils.LanguageManager["Question_DeleteLastRecord"]);
                if (result == UserMessageResult.Yes)
                {
                    // Only PreDatLog and HyDatLog devices are handled. For any other device type,
                    // confirming does nothing.
                    if (DataLoggerDevice is PreDatLog)
                    {
                        PreDatLog tPreDatLog = (PreDatLog)DataLoggerDevice;
                        tPreDatLog.DeleteLastRecord();
                    }
                    else if (DataLoggerDevice is HyDatLog)
                    {
                        HyDatLog tHyDatLog = (HyDatLog)DataLoggerDevice;
                        tHyDatLog.DeleteLastRecord();
                    }
                }
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(Com.Utils.LanguageManager["Error_Msg_DeleteLastRecord"], exc);
            }
            finally
            {
                Action_ConnectionPing_Unlock();
            }
        }
        #endregion

        #region Records löschen
        /// <summary>
        /// Same flow as deleting the last record, but every record on the device is cleared. The
        /// ping lock is held for the question and the device call, and released in finally.
        /// </summary>
        private void Button_DeleteAllRecords_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Action_ConnectionPing_Lock();
                this.IsConnectionOpenValidaten();

                UserMessageResult result = UserMessages.ShowQuestion(Com.Utils.LanguageManager["Question_ClearRecords"]);
                if (result == UserMessageResult.Yes)
                {
                    if (DataLoggerDevice is PreDatLog)
                    {
                        PreDatLog tPreDatLog = (PreDatLog)DataLoggerDevice;
                        tPreDatLog.ClearRecords();
                    }
                    else if (DataLoggerDevice is HyDatLog)
                    {
                        HyDatLog tHyDatLog = (HyDatLog)DataLoggerDevice;
                        tHyDatLog.ClearRecords();
                    }
                }
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                // The error text shown here is the one under the "Error_Msg_DeleteLastRecord" key.
                UserMessages.ShowSystemError(Com.Utils.LanguageManager["Error_Msg_DeleteLastRecord"], exc);
            }
            finally
            {
                Action_ConnectionPing_Unlock();
            }
        }
        #endregion
        #endregion

        #region DataConnector-Operationen (Export, Import)

        #region Abspeichern und Importieren
        /// <summary>
        /// Asks first for the kind of export, then for a target file, then starts the matching
        /// export. A cancel at either dialog ends the handler without exporting.
        /// </summary>
        private void Button_ExportAll_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = null;
            ExportOptionWindow optWin = null;

            try
            {
                // Erst herausfinden welcher Betriebsmodus ausgewählt wurde
                bool? haveSelectExportOption;
                // When no record is selected, the selected-record option is disabled in the option
                // window, so only a full export can be chosen.
                ulong? selRecordID = GetSelectedRecordID();
                optWin = new ExportOptionWindow();
                // Wenn kein Record aktiv ist Export selektiert abschalten
                if (!selRecordID.HasValue) optWin.AllowExportSelected = false;
                haveSelectExportOption = optWin.ShowDialog();
                if (haveSelectExportOption.HasValue && haveSelectExportOption.Value)
                {
                    switch (optWin.ExportKind)
                    {
                        #region Export komplette Datenbank
                        case ExportOptionWindow.DataExportKind.ExportAll:
                            dlg = new Microsoft.Win32.SaveFileDialog();
                            dlg.Filter = Com.Utils.LanguageManager["FileFilter_ExportAllXml"];
                            dlg.Title = Com.Utils.LanguageManager["Titel_ExportAllXml"];
                            // The default file name is "LOG-Control" followed by the current date
                            // as year-month-day, with the month and day padded to two digits: the
                            // 5th of March gives "-03-05".
                            dlg.FileName = String.Format("LOG-Control {0:D4}-{1:D2}-{2:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                            // The same nullable flag is reused for the save dialog's result.
                            haveSelectExportOption = dlg.ShowDialog();
                            if (haveSelectExportOption.HasValue && haveSelectExportOption.Value)
                            {
                                // Like the download actions, the export action is created and
                                // wired once, and its inputs are set again on every export.
                                if (action_ExportAllToXml == null)
                                {
                                    action_ExportAllToXml = new Actions.ExportAllToXml();

                                    action_ExportAllToXml.BeginProcessingEx += new BeginProcessEventHandler(action_ExportAllToXml_BeginProcessingEx);
                                    action_ExportAllToXml.EndProcessing += new EventHandler(action_ExportAllToXml_EndProcessing);
                                    action_ExportAllToXml.Processing += new ProcessStateEventHandler(action_ExportAllToXml_Processing);
                                }

                                action_ExportAllToXml.DataLogger = DataLoggerDevice;
                                action_ExportAllToXml.DataAdapter = DataAdapter;
                                action_ExportAllToXml.ExportFileName = dlg.FileName;
                                // Both filter date pickers must have a date. If SelectedDate is
                                // null, the cast throws InvalidOperationException, which the
                                // general catch shows as a system error.
                                action_ExportAllToXml.DateFrom = (DateTime)DatePicker_Filter_From.SelectedDate;
                                action_ExportAllToXml.DateTo = (DateTime)DatePicker_Filter_To.SelectedDate;

                                action_ExportAllToXml.Start();
                            }
                            break;
                        #endregion

                        #region Export selektierter Datensatz
                        case ExportOptionWindow.DataExportKind.ExportSelected:
                            // A selected-record export is handed to the record export menu
                            // handler, called with null sender and null args.
                            MenuItem_Export_RecordToXml_Click(null, null);
                            break;
                        #endregion
                    }
                }
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Asks for the import data type and options, then for a source file whose filter matches
        /// the type. It then starts the import action with the type, options and file name.
        /// </summary>
        private void Button_Import_Click(object sender, RoutedEventArgs e)
        {
            ImportAllOptionsWindow dlgOptions = null;

            try
            {
                Microsoft.Win32.OpenFileDialog dlg = null;
                dlg = new Microsoft.Win32.OpenFileDialog();
                dlgOptions = new ImportAllOptionsWindow();

                bool? selected = dlgOptions.ShowDialog();
                if (selected.HasValue && (selected.Value))
                {
                    // Each known data type sets its own file filter from MainLanguageManager. A
                    // type with no case here leaves the dialog's default filter.
                    switch (dlgOptions.SelectedImportDataType)
                    {
                        case ImportAllOptionsWindow.ImportDataType.XmlSchema:
                            dlg.Filter = MainLanguageManager["FileFilter_ImportXml"];
                            break;
                        case ImportAllOptionsWindow.ImportDataType.OldHyDatLog:
                            dlg.Filter = MainLanguageManager["FileFilter_ImportOldHyDatLog"];
                            break;
                        case ImportAllOptionsWindow.ImportDataType.OldPreDatLog:
                            dlg.Filter = MainLanguageManager["FileFilter_ImportOldPreDatLog"];
                            break;
                        case ImportAllOptionsWindow.ImportDataType.PRNFile:
                            dlg.Filter = MainLanguageManager["FileFilter_ImportPRNFile"];
                            break;
                    }

                    dlg.Title = MainLanguageManager["Title_ImportOpenDialog"];
                    selected = dlg.ShowDialog();
                    if (selected.HasValue && selected.Value)
                    {
                        // The same action object serves every import type. The type chosen in the
                        // options window goes in through SelectedImportDataType.
                        if (action_ImportAllFromXml == null)
                        {
                            action_ImportAllFromXml = new Actions.ImportAllFromXml();

                            action_ImportAllFromXml.BeginProcessingEx += new BeginProcessEventHandler(action_ImportAllFromXml_BeginProcessingEx);
                            action_ImportAllFromXml.EndProcessing += new EventHandler(action_ImportAllFromXml_EndProcessing);
                            action_ImportAllFromXml.Processing += new ProcessStateEventHandler(action_ImportAllFromXml_Processing);
                        }

                        action_ImportAllFromXml.DataLogger = DataLoggerDevice;
                        action_ImportAllFromXml.SelectedImportDataType = dlgOptions.SelectedImportDataType;
                        action_ImportAllFromXml.SelectedImportOptions = dlgOptions.SelectedImportOptions;
                        action_ImportAllFromXml.DataAdapter = DataAdapter;
                        action_ImportAllFromXml.ImportFileName = dlg.FileName;

                        action_ImportAllFromXml.Start();
                    }
                }
            }
            catch (Exception exc)
            {
                // This handler has no separate Com.UserException catch, so every exception,
                // including user errors, is shown as a system error.
                UserMessages.ShowSystemError(exc);
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Like the other chart commands below, this throws Com.UserException when no chart page is
        /// selected, and the catch shows it as an input error. Otherwise the call is passed to the
        /// selected chart.
        /// </summary>
        private void Button_EditHeaderInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedChart == null)
                    throw new Com.UserException(MainLanguageManager["Error_Msg_NoChartPageSelected"]);

                SelectedChart.EditHeaderInfo();
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Prints the selected chart page, with the same check for a selected chart.
        /// </summary>
        private void Button_PrintChart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedChart == null)
                    throw new Com.UserException(MainLanguageManager["Error_Msg_NoChartPageSelected"]);

                SelectedChart.PrintChart();
            }
            catch (Com.UserException userExc)
            {
                UserMessages.ShowInputError(userExc.Message);
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }
        #endregion
		#endregion

		#region Zeichenoperationen
		/// <summary>
		/// Asks the selected chart to mark an X-axis range.
		/// </summary>
		private void Button_SelectXAxisRange_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedChart == null)
					throw new Com.UserException(MainLanguageManager["Error_Msg_NoChartPageSelected"]);

				SelectedChart.SelectXAxisRange();
			}
			catch (Com.UserException userExc)
			{
				UserMessages.ShowInputError(userExc.Message);
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
		}

		/// <summary>
		/// Asks the selected chart to clear its X-axis range.
		/// </summary>
		private void Button_UnselectXAxisRange_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedChart == null)
					throw new Com.UserException(MainLanguageManager["Error_Msg_NoChartPageSelected"]);

				SelectedChart.UnselectXAxisRange();
			}
			catch (Com.UserException userExc)
			{
				UserMessages.ShowInputError(userExc.Message);
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
		}

		/// <summary>
		/// Inserts a text mark on the selected chart.
		/// </summary>
		private void Button_InsertTextMark_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedChart == null)
					throw new Com.UserException(MainLanguageManager["Error_Msg_NoChartPageSelected"]);

				SelectedChart.InsertTextMark();
			}
			catch (Com.UserException userExc)
			{
				UserMessages.ShowInputError(userExc.Message);
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
		}

		/// <summary>
		/// Inserts a pressure difference mark on the selected chart.
		/// </summary>
		private void Button_SelectPresureDiff_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedChart == null)
					throw new Com.UserException(MainLanguageManager["Error_Msg_NoChartPageSelected"]);

				SelectedChart.InsertPresureDiff();
			}
			catch (Com.UserException userExc)
			{
				UserMessages.ShowInputError(userExc.Message);
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
		}
		#endregion

		#region Event-Handler nicht OPC-Funktionen
		/// <summary>
		/// Shows the hydrant input form first. Only when the form returns true is a print preview
		/// built from its data. Both windows get the same ProgramOptions instance.
		/// </summary>
		private void Button_HydrantForm_Click(object sender, RoutedEventArgs e)
		{
			HydrantInputFormV01 formInput = null;
			HydrantInputFormV01PrintPreviewWindow dlg = null;

			try
			{
				formInput = new HydrantInputFormV01();
				formInput.ProgramOptions = ProgramOptions;

				bool? haveInput = formInput.ShowDialog();
				if (haveInput.HasValue && (haveInput.Value))
				{
					dlg = new HydrantInputFormV01PrintPreviewWindow();
					dlg.PrintContent.ProgramOptions = ProgramOptions;
					// The preview content copies its values from the finished form, so the form
					// has to be closed before this point.
					dlg.PrintContent.UseDataFrom(formInput);

					dlg.ShowDialog();
				}
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
			finally
			{
				formInput = null;
			}
		}

		/// <summary>
		/// Unlike Menu_Edit_Options_Click, this dialog also receives the data adapter, and a true
		/// result applies the new settings.
		/// </summary>
		private void Button_ProgramOptions_Click(object sender, RoutedEventArgs e)
		{
			ProgramOptionsDialog dlg = null;

			try
			{
				dlg = new ProgramOptionsDialog();
				dlg.OptionData = ProgramOptions;
				dlg.DataAdapter = DataAdapter;

				bool? haveChanged = dlg.ShowDialog();
				if (haveChanged.HasValue && (haveChanged.Value))
				{
					// Unit and decimal places are written to the static converters before the
					// charts refresh, so every chart page in RecordCharts and the device info
					// redraw with the new format.
					Com.PreasureValueConverter.DefaultDecimalPlaces = dlg.OptionData.Settings.PreasureDecimalPlaces;
					Com.PreasureValueConverter.Unit = dlg.OptionData.Settings.PreasureUnit;
					Com.FlowValueConverter.DefaultDecimalPlaces = dlg.OptionData.Settings.FlowDecimalPlaces;
					Com.FlowValueConverter.Unit = dlg.OptionData.Settings.FlowUnit;

					foreach (Com.LineChartPage chartPage in RecordCharts)
					{
						chartPage.Refresh();
					}

					RefreshDataLoggerInfo();
				}
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
			finally
			{
				dlg = null;
			}
		}

		private void Button_Info_Click(object sender, RoutedEventArgs e)
		{
			ApplicationInfoWindow dlg = null;

			try
			{
				dlg = new ApplicationInfoWindow();
				dlg.ShowDialog();
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
			finally
			{
				dlg = null;
			}
		}

		private void Button_Info_G469_Click(object sender, RoutedEventArgs e)
		{
			InfoG469Window dlg = null;

			try
			{
				dlg = new InfoG469Window();
				dlg.ShowDialog();
			}
			catch (Exception exc)
			{
				UserMessages.ShowSystemError(exc);
			}
			finally
			{
				dlg = null;
			}
		}

		/// <summary>
		/// Switches the menu tab to the data options when the record preview tab is selected.
		/// SelectionChanged is a routed event that bubbles, so selections in child controls can
		/// also reach this handler; the TabItem check keeps those from switching the menu.
		/// </summary>
		private void TabControl_Main_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
                if (e.AddedItems.Count != 0) System.Diagnostics.Debug.WriteLine(string.Format("[TabControl_Main_SelectionChanged] {0}", ((System.Windows.Controls.TabItem)e.AddedItems[0]).Header));
				if (e.AddedItems.Count != 0)
				{
					if (e.AddedItems[0] is TabItem && ((TabItem)e.AddedItems[0]) == TabItem_RecordPreview)
					{
						TabControl_Menu.SelectedItem = TabItem_Options_Data;
					}
				}
			}
			catch (Exception exc)
			{
				// Errors here are only written to the error log, with no message box, so a failing
				// selection change does not interrupt the user.
				UserMessages.ErrorLog("MainWindow.TabControl_Main_SelectionChanged", "Unerwarteter Fehler", exc);
			}
		}

		/// <summary>
		/// Both device property buttons just hand off to ReloadPropertiesFromDataLogger or
		/// StorePropertiesToDataLogger.
		/// </summary>
		private void Button_ReloadDeviceProperties_Click(object sender, RoutedEventArgs e)
		{
			ReloadPropertiesFromDataLogger();
		}

		private void Button_StoreDeviceProperties_Click(object sender, RoutedEventArgs e)
		{
			StorePropertiesToDataLogger();
		}
		#endregion

        #region Abhängigkeitseigenschaftendefinitionen
        /// <summary>
        /// The running total flow, set from the program options at startup. The getter casts to
        /// float, so the property's stored value must be a float.
        /// </summary>
        public float TotalFlowSum
        {
            get
            {
                return (float)GetValue(TotalFlowSum_Property);
            }
            set
            {
                SetValue(TotalFlowSum_Property, value);
            }
        }

        /// <summary>
        /// Wrapper over a dependency property so that bindings see changes. The getter casts to
        /// uint, so the stored value must be a uint.
        /// </summary>
        public uint TCM_Interval
        {
            get
            {
                return (uint)GetValue(TCM_Interval_Property);
            }
            set
            {
                SetValue(TCM_Interval_Property, value);
            }
        }
        /// <summary>
        /// The real-time measurement interval, with the same uint cast as TCM_Interval.
        /// </summary>
        public uint RealTimeMeasurement_Interval
        {
            get
            {
                return (uint)GetValue(RealTimeMeasurement_Interval_Property);
            }
            set
            {
                SetValue(RealTimeMeasurement_Interval_Property, value);
            }
        }

        /// <summary>
        /// The real-time pressure value. It is nullable, so null is an allowed value for bindings.
        /// </summary>
        public float? RTMC_Value_Preasure
        {
            get
            {
                return (float?)GetValue(RTMC_Value_Preasure_Property);
            }
            set
            {
                SetValue(RTMC_Value_Preasure_Property, value);
            }
        }

        /// <summary>
        /// A string shown with the real-time pressure value; the getter casts the stored value to
        /// string.
        /// </summary>
        public string RTMC_Value_Preasure_Unit_Multi
        {
            get
            {
                return (string)GetValue(RTMC_Value_Preasure_Unit_Multi_Property);
            }
            set
            {
                SetValue(RTMC_Value_Preasure_Unit_Multi_Property, value);
            }
        }

        /// <summary>
        /// The real-time temperature value; nullable like the other RTMC values.
        /// </summary>
        public float? RTMC_Value_Temperature
        {
            get
            {
                return (float?)GetValue(RTMC_Value_Temperature_Property);
            }
            set
            {
                SetValue(RTMC_Value_Temperature_Property, value);
            }
        }

        /// <summary>
        /// The real-time pulse value, held as a nullable uint rather than a float.
        /// </summary>
        public uint? RTMC_Value_Pulse
        {
            get
            {
                return (uint?)GetValue(RTMC_Value_Pulse_Property);
            }
            set
            {
                SetValue(RTMC_Value_Pulse_Property, value);
            }
        }

        /// <summary>
        /// The real-time flow value; nullable float.
        /// </summary>
        public float? RTMC_Value_Flow
        {
            get
            {
                return (float?)GetValue(RTMC_Value_Flow_Property);
            }
            set
            {
                SetValue(RTMC_Value_Flow_Property, value);
            }
        }

        /// <summary>
        /// The real-time turbidity value; nullable float.
        /// </summary>
        public float? RTMC_Value_Turbidity
        {
            get
            {
                return (float?)GetValue(RTMC_Value_Turbidity_Property);
            }
            set
            {
                SetValue(RTMC_Value_Turbidity_Property, value);
            }
        }

        /// <summary>
        /// The real-time conductivity value; nullable float.
        /// </summary>
        public float? RTMC_Value_Conductivity
        {
            get
            {
                return (float?)GetValue(RTMC_Value_Conductivity_Property);
            }
            set
            {
                SetValue(RTMC_Value_Conductivity_Property, value);
            }
        }
        #endregion Abhängigkeitseigenschaftendefinitionen

        #region Sprachquelle / Besonderheiten im Referenzprogramm
        /// <summary>
        /// Points MainLanguageManager at the language data file with "de-DE" as its starting
        /// culture. Initialize switches it to the saved culture when one is stored. The same
        /// manager is given to the Gui library, so Com.Utils.LanguageManager lookups in this file
        /// read from the same texts as MainLanguageManager.
        /// </summary>
        private void InitializeLanguages()
        {
            MainLanguageManager.SourceFile = ProgramInfo.LanguageDataPath;
            MainLanguageManager.SelectedCulture = "de-DE";
            TELTAVIO.Gui.Utils.LanguageManager = MainLanguageManager;
        }

        #endregion


        /// <summary>
        /// A flag held in a dependency property; the getter casts the stored value to bool.
        /// </summary>
        public bool TotalFlowVisibility
        {
            get { return (bool)GetValue(TotalFlowVisibility_Property); }
            set { SetValue(TotalFlowVisibility_Property, value); }
        }

        /// <summary>
        /// The selected record page, held as a uint dependency property.
        /// </summary>
        public uint Selected_Record_Page
        {
            get { return (uint)GetValue(Selected_Record_PageProperty); }
            set { SetValue(Selected_Record_PageProperty, value); }
        }

        /// <summary>
        /// The number of records, held as a ulong dependency property; the getter's cast needs a
        /// ulong stored value.
        /// </summary>
        public ulong Record_Count
        {
            get { return (ulong)GetValue(Record_CountProperty); }
            set { SetValue(Record_CountProperty, value); }
        }
	}
}
