/*
 * Drives the measurement part of the main window: it unlocks the user controls, reports progress,
 * and configures and starts the real-time, running and time-controlled measurements. Real-time
 * measurement works in two steps. Refresh_RTMC_Enabled chooses the inputs and value labels from
 * ConnectedDeviceInfo.DeviceType: checkboxes for "PDL", a channel bitmask combo box for
 * "HyDatLog". The start handler then copies those choices into a measurement action. Each action
 * object is created on the first click and kept in a field, so later stop and close clicks reach
 * the same instance. The time-controlled measurement joins separate date and time pickers into
 * start and stop times before handing them to its action. A debugging helper fills the data
 * adapter with one synthetic record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using System.Diagnostics;

using TLM;
using TELTAVIO.Gui;
using TELTAVIO.Devices;
using SK.UserMessage;

namespace ZenveRex
{
	/// <summary>
	/// Interaktionslogik für MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
        #region execution
        /// <summary>
        /// Returns the window to the unlocked state. It enables the file, chart, device, download
        /// and real-time inputs and shows the real-time start and stop buttons. It collapses the
        /// running-measure close and stop buttons. It does not check whether a device is connected.
        /// </summary>
        private void UnlookUser()
        {
            Button_Find_PreDatLog.IsEnabled = true;
            Button_Find_HyDatLog.IsEnabled = true;
            Button_EditHeaderInfo.IsEnabled = true;

            Button_PrintChart.IsEnabled = true;
            Button_SelectXAxisRange.IsEnabled = true;
            Button_UnselectXAxisRange.IsEnabled = true;
            Button_InsertTextMark.IsEnabled = true;
            Button_SelectPresureDiff.IsEnabled = true;
            Button_ProgramOptions.IsEnabled = true;

            Button_Info.IsEnabled = true;
            Button_Disconnect.IsEnabled = true;

            Button_Download_RecordInfo.IsEnabled = true;
            Button_Download_AllMeasurements.IsEnabled = true;
            Button_Download_SelMeasurements.IsEnabled = true;
            Button_DeleteLastRecord.IsEnabled = true;
            Button_DeleteAllRecords.IsEnabled = true;
            Button_ExportAll.IsEnabled = true;
            Button_Import.IsEnabled = true;

            Button_ReloadDeviceProperties.IsEnabled = true;
            Button_StoreDeviceProperties.IsEnabled = true;

            Button_RealTimeMeasure_Start.Visibility = Visibility.Visible;
            Button_RealTimeMeasure_Stop.Visibility = Visibility.Visible;
            // The running-measure close and stop buttons are collapsed here, so only the real-time
            // start and stop buttons are visible after an unlock.
            Button_RealTimeMeasure_RunningMeasureClose.Visibility = Visibility.Collapsed;
            Button_RealTimeMeasure_RunningMeasureStop.Visibility = Visibility.Collapsed;
            CheckBox_RTCM_RecordInDb.IsEnabled = true;
            TextBox_RTMC_Measurename.IsEnabled = true;
            TextBox_RTMC_Interval.IsEnabled = true;
            CheckBox_RTMC_Preasure.IsEnabled = true;
            CheckBox_RTMC_Temperature.IsEnabled = true;
            CheckBox_RTMC_Pulse.IsEnabled = true;
            CheckBox_RTMC_Flow.IsEnabled = true;
            CheckBox_RTMC_RecordInLogger.IsEnabled = true;

            Button_Info_G469.IsEnabled = true;
            // The flag is cleared only after every control has been re-enabled.
            IsUserLokked = false; //Freigeben
        }

        /// <summary>
        /// Resets the bar to 0 and makes it visible. It writes to the controls directly, so it must
        /// run on the UI thread, unlike SetProgressState.
        /// </summary>
        private void BeginProgressState(string description)
        {
            Label_ProgressBar_State.Content = description;
            ProgressBar_State.Value = 0;
            ProgressBar_State.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Sets the bar to 100 before collapsing it, so the next BeginProgressState starts from a
        /// known state.
        /// </summary>
        private void EndProgressState(string description)
        {
            Label_ProgressBar_State.Content = description;
            ProgressBar_State.Value = 100;
            ProgressBar_State.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it marshals itself through the
        /// dispatcher, and the re-entered call then takes the direct branch.
        /// </summary>
        private void SetProgressState(string description, double valuePercent)
        {
            try
            {
                // CheckAccess is true only on the thread that owns this window's dispatcher, where
                // WPF controls may be touched.
                if (this.Dispatcher.CheckAccess())
                {
                    // A NaN percentage is ignored entirely, so the label also keeps its previous
                    // text for that report.
                    if (!double.IsNaN(valuePercent))
                    {
                        Label_ProgressBar_State.Content = description;
                        ProgressBar_State.Value = valuePercent;
                    }
                }
                else
                {
                    // Dispatcher.Invoke is synchronous: the calling worker thread blocks until the
                    // UI thread has applied the update. The delegate must match the (string,
                    // double) signature of this method.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ChangeProgressStateEventHandler(SetProgressState), description, valuePercent);
                }
            }
            catch (Exception ex)
            {
                // Errors, including failures during the dispatcher call, are shown to the user
                // instead of reaching the calling thread.
                UserMessages.ShowSystemError(ex);
            }
        }

        #region Echtzeit Messen
        /// <summary>
        /// Reads the channel bitmask from the Tag of the selected combo box item. The unboxing cast
        /// only succeeds when Tag holds a boxed byte. A missing selection or another Tag type
        /// throws, and the exception is swallowed, so the result is 0 and no channel counts as
        /// enabled.
        /// </summary>
        protected byte RTMC_SelectedMeasureChannels
        {
            get
            {
                byte mc = 0;
                try
                {
                    // For example, a Tag of (byte)5 sets bits 1 and 4, which the properties below
                    // read as pressure and flow.
                    mc = (byte)((ComboBoxItem)ComboBox_RTMC_MeasureChannels.SelectedItem).Tag;
                }
                catch (Exception)
                {
                }
                return mc;
            }
        }

        /// <summary>
        /// With no device or a "PDL" device, the value comes from the pressure checkbox. With
        /// "HyDatLog" it comes from bit 1 of the channel mask. Any other device type yields false.
        /// DeviceType is compared case-insensitively.
        /// </summary>
        protected bool RTMC_IsPressureEnabled
        {
            get
            {
                if (ConnectedDeviceInfo == null)
                {
                    // IsChecked is a nullable bool, so the indeterminate state (null) counts as
                    // unchecked.
                    return CheckBox_RTMC_Preasure.IsChecked.HasValue &&
                        CheckBox_RTMC_Preasure.IsChecked.Value;
                }
                else if (string.Compare(ConnectedDeviceInfo.DeviceType, "PDL", true) == 0)
                {
                    return CheckBox_RTMC_Preasure.IsChecked.HasValue &&
                        CheckBox_RTMC_Preasure.IsChecked.Value;
                }
                else if (string.Compare(ConnectedDeviceInfo.DeviceType, "HyDatLog", true) == 0)
                {
                    // Only the lowest bit matters here. A mask of 33 (32 + 1) enables pressure and
                    // conductivity.
                    return (RTMC_SelectedMeasureChannels & 1) != 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Pulse exists only for "PDL" devices and follows its checkbox.
        /// </summary>
        protected bool RTMC_IsPulseEnabled
        {
            get
            {
                if (string.Compare(ConnectedDeviceInfo.DeviceType, "PDL", true) == 0)
                {
                    return CheckBox_RTMC_Pulse.IsChecked.HasValue &&
                        CheckBox_RTMC_Pulse.IsChecked.Value;
                }
                return false;
            }
        }

        /// <summary>
        /// Temperature exists only for "PDL" devices and follows its checkbox.
        /// </summary>
        protected bool RTMC_IsTemperatureEnabled
        {
            get
            {
                if (string.Compare(ConnectedDeviceInfo.DeviceType, "PDL", true) == 0)
                {
                    return CheckBox_RTMC_Temperature.IsChecked.HasValue &&
                        CheckBox_RTMC_Temperature.IsChecked.Value;
                }
                return false;
            }
        }

        /// <summary>
        /// For "HyDatLog", flow is bit 4 of the channel mask. A mask of 52 (32 + 16 + 4) enables
        /// flow, turbidity and conductivity but not pressure.
        /// </summary>
        protected bool RTMC_IsFlowEnabled
        {
            get
            {
                if (string.Compare(ConnectedDeviceInfo.DeviceType, "HyDatLog", true) == 0)
                {
                    return (RTMC_SelectedMeasureChannels & 4) != 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Turbidity is bit 16 of the "HyDatLog" channel mask.
        /// </summary>
        protected bool RTMC_IsTurbidityEnabled
        {
            get
            {
                if (string.Compare(ConnectedDeviceInfo.DeviceType, "HyDatLog", true) == 0)
                {
                    return (RTMC_SelectedMeasureChannels & 16) != 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Conductivity is bit 32 of the "HyDatLog" channel mask.
        /// </summary>
        protected bool RTMC_IsConductivityEnabled
        {
            get
            {
                if (string.Compare(ConnectedDeviceInfo.DeviceType, "HyDatLog", true) == 0)
                {
                    return (RTMC_SelectedMeasureChannels & 32) != 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Sets the enabled state and visibility of the real-time inputs and value labels for the
        /// connected device type. A DeviceType other than "PDL" or "HyDatLog" matches no branch,
        /// and the controls keep whatever state they had.
        /// </summary>
        private void Refresh_RTMC_Enabled()
        {
            // The combo box SelectionChanged handler also calls this method. Until isWindowInited
            // is set, it returns without touching any control.
            if (!isWindowInited)
            {
                return; //wenn das Fenster noch nicht Initialisiert ist dann hier raus!!!
            }

            try
            {
                // dcState is fixed at false in this method. Every control assigned !dcState is
                // therefore enabled, and every control assigned dcState (stop, close) is disabled.
                bool dcState = false;
                if (ConnectedDeviceInfo == null)
                {
                    //DataLogger wurde noch nicht verbunden
                    CheckBox_RTMC_Preasure.IsEnabled = false;
                    CheckBox_RTMC_Temperature.IsEnabled = false;
                    CheckBox_RTMC_Pulse.IsEnabled = false;
                    CheckBox_RTMC_Flow.IsEnabled = false;
                    TextBox_RTMC_Measurename.IsEnabled = true;
                    TextBox_RTMC_Interval.IsEnabled = true;
                    CheckBox_RTMC_RecordInLogger.IsEnabled = true;
                    // With no device, every start, stop and running-measure button is disabled.
                    // Only the name, interval and record-in-logger fields stay editable.
                    Button_RealTimeMeasure_Start.IsEnabled = false;
                    Button_RealTimeMeasure_Stop.IsEnabled = false;
                    Button_RealTimeMeasure_RunningMeasure.IsEnabled = false;
                    Button_RealTimeMeasure_RunningMeasureClose.IsEnabled = false;
                    Button_RealTimeMeasure_RunningMeasureStop.IsEnabled = false;

                    //Bestimmen des sichtbaren Container
                    ComboBox_RTMC_MeasureChannels.Visibility = Visibility.Collapsed;
                    WrapPanel_RTMC_MeasureChannels.Visibility = Visibility.Visible;
                    CheckBox_RTMC_Preasure.Visibility = Visibility.Visible;
                    CheckBox_RTMC_Temperature.Visibility = Visibility.Collapsed;
                    CheckBox_RTMC_Pulse.Visibility = Visibility.Collapsed;
                    CheckBox_RTMC_Flow.Visibility = Visibility.Collapsed;


                    //Bestimmen der sichtbaren Markierungen
                    Label_RTMC_Preasure_Title.Visibility = Visibility.Hidden;
                    Label_RTMC_Preasure.Visibility = Visibility.Hidden;

                    Label_RTMC_Temperature_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Temperature.Visibility = Visibility.Collapsed;

                    Label_RTMC_Pulse_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Pulse.Visibility = Visibility.Collapsed;

                    Label_RTMC_Flow_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Flow.Visibility = Visibility.Collapsed;

                    Label_RTMC_Turbidity_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Turbidity.Visibility = Visibility.Collapsed;

                    Label_RTMC_Conductivity_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Conductivity.Visibility = Visibility.Collapsed;
                }
                else if (string.Compare(ConnectedDeviceInfo.DeviceType, "PDL", true) == 0)
                {
                    //DataLogger ist am Typ PreDatLog
                    CheckBox_RTMC_Preasure.IsEnabled = !dcState;
                    CheckBox_RTMC_Temperature.IsEnabled = !dcState;
                    CheckBox_RTMC_Pulse.IsEnabled = !dcState;
                    CheckBox_RTMC_Flow.IsEnabled = false;
                    TextBox_RTMC_Measurename.IsEnabled = !dcState;
                    TextBox_RTMC_Interval.IsEnabled = !dcState;
                    CheckBox_RTMC_RecordInLogger.IsEnabled = !dcState;
                    
                    Button_RealTimeMeasure_Start.IsEnabled = !dcState;
                    Button_RealTimeMeasure_Stop.IsEnabled = dcState;
                    Button_RealTimeMeasure_RunningMeasure.IsEnabled = !dcState;
                    Button_RealTimeMeasure_RunningMeasureClose.IsEnabled = dcState;
                    Button_RealTimeMeasure_RunningMeasureStop.IsEnabled = dcState;
                    
                    //Bestimmen des sichtbaren Container
                    ComboBox_RTMC_MeasureChannels.Visibility = Visibility.Collapsed;
                    WrapPanel_RTMC_MeasureChannels.Visibility = Visibility.Visible;
                    CheckBox_RTMC_Preasure.Visibility = Visibility.Visible;
                    CheckBox_RTMC_Temperature.Visibility = Visibility.Visible;
                    CheckBox_RTMC_Pulse.Visibility = Visibility.Visible;
                    CheckBox_RTMC_Flow.Visibility = Visibility.Collapsed;


                    //Bestimmen der sichtbaren Markierungen
                    if (RTMC_IsPressureEnabled)
                    {
                        Label_RTMC_Preasure_Title.Visibility = Visibility.Visible;
                        Label_RTMC_Preasure.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label_RTMC_Preasure_Title.Visibility = Visibility.Collapsed;
                        Label_RTMC_Preasure.Visibility = Visibility.Collapsed;
                    }

                    if (RTMC_IsTemperatureEnabled)
                    {
                        Label_RTMC_Temperature_Title.Visibility = Visibility.Visible;
                        Label_RTMC_Temperature.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label_RTMC_Temperature_Title.Visibility = Visibility.Collapsed;
                        Label_RTMC_Temperature.Visibility = Visibility.Collapsed;
                    }

                    if (RTMC_IsPulseEnabled)
                    {
                        Label_RTMC_Pulse_Title.Visibility = Visibility.Visible;
                        Label_RTMC_Pulse.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label_RTMC_Pulse_Title.Visibility = Visibility.Collapsed;
                        Label_RTMC_Pulse.Visibility = Visibility.Collapsed;
                    }

                    Label_RTMC_Flow_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Flow.Visibility = Visibility.Collapsed;

                    Label_RTMC_Turbidity_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Turbidity.Visibility = Visibility.Collapsed;

                    Label_RTMC_Conductivity_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Conductivity.Visibility = Visibility.Collapsed;
                }
                else if (string.Compare(ConnectedDeviceInfo.DeviceType, "HyDatLog", true) == 0)
                {
                    //DataLogger ist am Typ HyDatLog
                    CheckBox_RTMC_Preasure.IsEnabled = !dcState;
                    CheckBox_RTMC_Temperature.IsEnabled = false;
                    CheckBox_RTMC_Pulse.IsEnabled = false;
                    CheckBox_RTMC_Flow.IsEnabled =  !dcState;
                    TextBox_RTMC_Measurename.IsEnabled = !dcState;
                    TextBox_RTMC_Interval.IsEnabled = !dcState;
                    CheckBox_RTMC_RecordInLogger.IsEnabled = !dcState;
                    
                    Button_RealTimeMeasure_Start.IsEnabled = !dcState;
                    Button_RealTimeMeasure_Stop.IsEnabled = dcState;
                    Button_RealTimeMeasure_RunningMeasure.IsEnabled = !dcState;
                    Button_RealTimeMeasure_RunningMeasureClose.IsEnabled = dcState;
                    Button_RealTimeMeasure_RunningMeasureStop.IsEnabled = dcState;
                    // Only this branch sets the enabled state of the channel combo box.
                    ComboBox_RTMC_MeasureChannels.IsEnabled = !dcState;


                    //Bestimmen des sichtbaren Container
                    ComboBox_RTMC_MeasureChannels.Visibility = Visibility.Visible;
                    WrapPanel_RTMC_MeasureChannels.Visibility = Visibility.Collapsed;
                    CheckBox_RTMC_Preasure.Visibility = Visibility.Collapsed;
                    CheckBox_RTMC_Temperature.Visibility = Visibility.Collapsed;
                    CheckBox_RTMC_Pulse.Visibility = Visibility.Collapsed;
                    CheckBox_RTMC_Flow.Visibility = Visibility.Collapsed;


                    //Bestimmen der sichtbaren Markierungen
                    if (RTMC_IsPressureEnabled)
                    {
                        Label_RTMC_Preasure_Title.Visibility = Visibility.Visible;
                        Label_RTMC_Preasure.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label_RTMC_Preasure_Title.Visibility = Visibility.Collapsed;
                        Label_RTMC_Preasure.Visibility = Visibility.Collapsed;
                    }

                    Label_RTMC_Temperature_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Temperature.Visibility = Visibility.Collapsed;

                    Label_RTMC_Pulse_Title.Visibility = Visibility.Collapsed;
                    Label_RTMC_Pulse.Visibility = Visibility.Collapsed;

                    if (RTMC_IsFlowEnabled)
                    {
                        Label_RTMC_Flow_Title.Visibility = Visibility.Visible;
                        Label_RTMC_Flow.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label_RTMC_Flow_Title.Visibility = Visibility.Collapsed;
                        Label_RTMC_Flow.Visibility = Visibility.Collapsed;
                    }

                    if (RTMC_IsTurbidityEnabled)
                    {
                        Label_RTMC_Turbidity_Title.Visibility = Visibility.Visible;
                        Label_RTMC_Turbidity.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label_RTMC_Turbidity_Title.Visibility = Visibility.Collapsed;
                        Label_RTMC_Turbidity.Visibility = Visibility.Collapsed;
                    }

                    if (RTMC_IsConductivityEnabled)
                    {
                        Label_RTMC_Conductivity_Title.Visibility = Visibility.Visible;
                        Label_RTMC_Conductivity.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Label_RTMC_Conductivity_Title.Visibility = Visibility.Collapsed;
                        Label_RTMC_Conductivity.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }


        /// <summary>
        /// Starts a real-time measurement. It reloads the program options, applies the unit
        /// settings, refreshes the inputs, then creates or reuses the action, copies the current UI
        /// settings into it and starts it.
        /// </summary>
        private void Button_RealTimeMeasure_Start_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The options are read from the user option file on every start, so edits made
                // since the last run take effect.
                ProgramOptions.Load(ProgramInfo.UserProgramOptionPath);

                PreasureValueConverter.Unit = ProgramOptions.Settings.PreasureUnit;
                // The converters show one more decimal place than the option holds. A setting of 2
                // displays 3 places.
                PreasureValueConverter.DefaultDecimalPlaces = (byte)(ProgramOptions.Settings.PreasureDecimalPlaces + 1);

                FlowValueConverter.Unit = ProgramOptions.Settings.FlowUnit;
                FlowValueConverter.DefaultDecimalPlaces = (byte)(ProgramOptions.Settings.FlowDecimalPlaces + 1); 

                // The refresh runs before the enabled flags are read, so the visible labels match
                // the channels handed to the action.
                Refresh_RTMC_Enabled();

                // The action and its event subscriptions are created only once. Later starts reuse
                // the instance and add no duplicate handlers.
                if (this.action_RealTimeMeasurement == null)
                {
                    this.action_RealTimeMeasurement = new Actions.RealTimeMeasurement();
                    this.action_RealTimeMeasurement.BeginProcessing += new EventHandler(action_RealTimeMeasurement_BeginProcessing);
                    this.action_RealTimeMeasurement.EndProcessing += new EventHandler(action_RealTimeMeasurement_EndProcessing);
                    this.action_RealTimeMeasurement.MeasurementReaded += new MeasurementEventHandler(action_RealTimeMeasurement_MeasurementReaded);
                }

                // Every setting is copied again on each click, so changes made between runs reach
                // the reused action.
                this.action_RealTimeMeasurement.MeasurementName = TextBox_RTMC_Measurename.Text;
                this.action_RealTimeMeasurement.Interval = RealTimeMeasurement_Interval;
                this.action_RealTimeMeasurement.RecordInLogger = CheckBox_RTMC_RecordInLogger.IsChecked.HasValue && CheckBox_RTMC_RecordInLogger.IsChecked.Value;
                this.action_RealTimeMeasurement.RecordMeasurementsinDb = CheckBox_RTCM_RecordInDb.IsChecked.HasValue && CheckBox_RTCM_RecordInDb.IsChecked.Value;
                // These flags come from the device-specific properties, so channels that the
                // connected type lacks are always passed as false.
                this.action_RealTimeMeasurement.IsPresaureEnabled = RTMC_IsPressureEnabled;
                this.action_RealTimeMeasurement.IsTemperatureEnabled= RTMC_IsTemperatureEnabled;
                this.action_RealTimeMeasurement.IsPulseEnabled = RTMC_IsPulseEnabled;
                this.action_RealTimeMeasurement.IsFlowEnabled = RTMC_IsFlowEnabled;
                this.action_RealTimeMeasurement.IsTurbidityEnabled = RTMC_IsTurbidityEnabled;
                this.action_RealTimeMeasurement.IsConductivityEnabled = RTMC_IsConductivityEnabled;
                // The adapter, device and device info are passed as they are at click time. The
                // action works with whatever is connected now.
                this.action_RealTimeMeasurement.DataAdapter = DataAdapter;
                this.action_RealTimeMeasurement.DataLogger = DataLoggerDevice;
                this.action_RealTimeMeasurement.DataLoggerInfo = ConnectedDeviceInfo;

         
                this.action_RealTimeMeasurement.Start();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Does nothing if no real-time measurement was ever started, because the action field is
        /// still null.
        /// </summary>
        private void Button_RealTimeMeasure_Stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.action_RealTimeMeasurement != null)
                {
                    this.action_RealTimeMeasurement.StopMeasurement();
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Starts a running measurement with the same create-once pattern. Only the adapter, device
        /// and device info are passed, with no channel or interval settings.
        /// </summary>
        private void Button_RealTimeMeasure_RunningMeasure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.action_RunningMeasurement == null)
                {
                    this.action_RunningMeasurement = new Actions.RunningMeasurement();
                    this.action_RunningMeasurement.BeginProcessing += new EventHandler(action_RunningMeasurement_BeginProcessing);
                    this.action_RunningMeasurement.EndProcessing += new EventHandler(action_RunningMeasurement_EndProcessing);
                    this.action_RunningMeasurement.MeasurementReaded += new MeasurementEventHandler(action_RunningMeasurement_MeasurementReaded);
                }

                this.action_RunningMeasurement.DataAdapter = DataAdapter;
                this.action_RunningMeasurement.DataLogger = DataLoggerDevice;
                this.action_RunningMeasurement.DataLoggerInfo = ConnectedDeviceInfo;
                

                this.action_RunningMeasurement.Start();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Calls CloseMeasurement on the existing running-measurement action. It does nothing
        /// before the first start.
        /// </summary>
        private void Button_RealTimeMeasure_RunningMeasureClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.action_RunningMeasurement != null)
                {
                    this.action_RunningMeasurement.CloseMeasurement();
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Calls StopMeasurement on the existing running-measurement action. It does nothing before
        /// the first start.
        /// </summary>
        private void Button_RealTimeMeasure_RunningMeasureStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.action_RunningMeasurement != null)
                {
                    this.action_RunningMeasurement.StopMeasurement();
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// A new channel mask changes which "HyDatLog" value labels are shown, so the whole
        /// real-time panel is refreshed.
        /// </summary>
        private void ComboBox_RTMC_MeasureChannels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Refresh_RTMC_Enabled();
        }
        #endregion


        #region Zeitgesteuerte Messung

        /// <summary>
        /// Chooses between the pulse and flow checkboxes from the runtime type of DataLoggerDevice.
        /// A null device fails both type tests and hides both checkboxes.
        /// </summary>
        private void Refresh_TCM_Visible()
        {
            try
            {
                if (DataLoggerDevice is PreDatLog)
                {
                    CheckBox_TCM_Pulse.Visibility = Visibility.Visible;
                    CheckBox_TCM_Flow.Visibility = Visibility.Collapsed;
                }
                else if (DataLoggerDevice is HyDatLog)
                {
                    CheckBox_TCM_Pulse.Visibility = Visibility.Collapsed;
                    CheckBox_TCM_Flow.Visibility = Visibility.Visible;
                }
                else
                {
                    CheckBox_TCM_Pulse.Visibility = Visibility.Collapsed;
                    CheckBox_TCM_Flow.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Start and stop are enabled exactly when a device object exists. Nothing else about the
        /// device is checked.
        /// </summary>
        private void Refresh_TCM_Enabled()
        {
            try
            {
                bool isConnected = DataLoggerDevice != null;
                //Starten/Stoppen des Messtimers zur Datenaufnahme über Logger
                Button_TCM_Start.IsEnabled = isConnected;
                Button_TCM_StopTimer.IsEnabled = isConnected;
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Configures and starts the time-controlled measurement. The action and its begin, end and
        /// progress handlers are created once on the first click. Name, interval, start time, stop
        /// time, timer flag and input flags are then copied on every click.
        /// </summary>
        private void Button_TCM_Start_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (this.action_TimeControledMeasure == null)
                {
                    this.action_TimeControledMeasure = new Actions.TimeControledMeasure();
                    this.action_TimeControledMeasure.BeginProcessing += new EventHandler(action_TimeControledMeasure_BeginProcessing);
                    this.action_TimeControledMeasure.EndProcessing += new EventHandler(action_TimeControledMeasure_EndProcessing);
                    this.action_TimeControledMeasure.Processing += new ProcessStateEventHandler(action_TimeControledMeasure_Processing);
                }

                DateTime selectedDate;
                DateTime selectedTime;

                this.action_TimeControledMeasure.MeasureName = TextBox_TCM_Measurename.Text;
                this.action_TimeControledMeasure.Interval = TCM_Interval;
                // SelectedDate and SelectedTime are nullable. If a picker is empty, .Value throws,
                // the error is shown, and Start is not reached. The fields assigned before that
                // point remain on the action.
                selectedDate = DatePicker_TCM_StartDate.SelectedDate.Value;
                selectedTime = TimePicker_TCM_StartTime.SelectedTime.Value;
                // The date comes from the date picker and the time of day from the time picker. A
                // picked time of 14:05:30.750 becomes 14:05:30 on the picked day, because
                // milliseconds are dropped and the DateTime kind is unspecified.
                this.action_TimeControledMeasure.StartTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, selectedTime.Hour, selectedTime.Minute, selectedTime.Second);
                selectedDate = DatePicker_TCM_StopDate.SelectedDate.Value;
                selectedTime = TimePicker_TCM_StopTime.SelectedTime.Value;
                this.action_TimeControledMeasure.StopTime = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, selectedTime.Hour, selectedTime.Minute, selectedTime.Second);
                // The timer flag and the four input flags treat an indeterminate checkbox as off.
                // The pulse and flow flags are read even when Refresh_TCM_Visible has hidden their
                // checkbox.
                this.action_TimeControledMeasure.EnabledTimer = CheckBox_TCM_EneabledTimer.IsChecked.HasValue && CheckBox_TCM_EneabledTimer.IsChecked.Value;
                this.action_TimeControledMeasure.EnabledPreasureInput = CheckBox_TCM_Preasure.IsChecked.HasValue && CheckBox_TCM_Preasure.IsChecked.Value;
                this.action_TimeControledMeasure.EnabledTemperatureInput = CheckBox_TCM_Temperature.IsChecked.HasValue && CheckBox_TCM_Temperature.IsChecked.Value;
                this.action_TimeControledMeasure.EnabledPulseInput = CheckBox_TCM_Pulse.IsChecked.HasValue && CheckBox_TCM_Pulse.IsChecked.Value;
                this.action_TimeControledMeasure.EnabledFlowInput = CheckBox_TCM_Flow.IsChecked.HasValue && CheckBox_TCM_Flow.IsChecked.Value;

                // Only the device is passed to this action, not the data adapter.
                this.action_TimeControledMeasure.DataLogger = DataLoggerDevice;
                this.action_TimeControledMeasure.Start();
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }

        /// <summary>
        /// Stops the timer on the device. The call is bracketed by Action_ConnectionPing_Lock and
        /// Action_ConnectionPing_Unlock. The unlock sits in finally, so it also runs when StopTimer
        /// throws or DataLoggerDevice is null.
        /// </summary>
        private void Button_TCM_Stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Action_ConnectionPing_Lock();
                // A false return from StopTimer is reported as an input error, using the localized
                // text from the language manager.
                if (!DataLoggerDevice.StopTimer())
                {
                    UserMessages.ShowInputError(MainLanguageManager["Error_Msg_CantTimerStop"]);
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
        /// Sets only the start time picker. The date picker keeps its day, and the start handler
        /// uses only the hour, minute and second of this value.
        /// </summary>
        private void MenuItem_HeaderStartTimeNow_Click(object sender, RoutedEventArgs e)
        {
            TimePicker_TCM_StartTime.SelectedTime = DateTime.Now;
        }

        /// <summary>
        /// Sets only the stop time picker. The stop date picker keeps its day.
        /// </summary>
        private void MenuItem_HeaderStopTimeNow_Click(object sender, RoutedEventArgs e)
        {
            TimePicker_TCM_StopTime.SelectedTime = DateTime.Now;
        }

        /// <summary>
        /// Fills both start pickers with the current moment, which the start handler truncates to
        /// whole seconds.
        /// </summary>
        private void Button_TCM_StartNow_Click(object sender, RoutedEventArgs e)
        {
            DatePicker_TCM_StartDate.SelectedDate = DateTime.Now;
            TimePicker_TCM_StartTime.SelectedTime = DateTime.Now;
        }

        /// <summary>
        /// Fills both stop pickers with the current moment.
        /// </summary>
        private void Button_TCM_StopNow_Click(object sender, RoutedEventArgs e)
        {
            DatePicker_TCM_StopDate.SelectedDate = DateTime.Now;
            TimePicker_TCM_StopTime.SelectedTime = DateTime.Now;
        }
        #endregion
        #endregion
        #region Debuging
        /// <summary>
        /// Fills the data adapter with one synthetic measurement record and its points, for testing
        /// the display.
        /// </summary>
        private void Debug_InsertFullLines()
        {
            try
            {
                Random r = new Random();
                UInt64 chanelIndex = 4;
                string measureName = "Messung 3";
                UInt64 measureIndex;
                UInt64 measurePoints = 50;
                UInt32 interval = 2000;

                DateTime startTime = DateTime.Now;
                // interval * measurePoints is 2000 * 50 = 100000 ms, so stopTime lies 100 seconds
                // after startTime.
                DateTime stopTime = startTime.AddMilliseconds(interval * measurePoints);
                // The index returned by InsertRecord becomes the key under which every point below
                // is stored.
                measureIndex = DataAdapter.InsertRecord(chanelIndex, measureName, startTime, stopTime, interval, (byte)6, null);

                for (UInt64 index = 0; index < measurePoints; index++)
                {
                    // Pressure is drawn from [0, 10) and temperature from [0, 50). For pulse,
                    // Random.Next(0, 10000) excludes its upper bound, giving 0 to 9999.
                    float measurePreasure = Convert.ToSingle(r.NextDouble() * 10.0);
                    float measureTemperature = Convert.ToSingle(r.NextDouble() * 50.0);
                    UInt32 measurePulse = Convert.ToUInt32(r.Next(0, 10000));
                    // Point i is stamped at i * 2000 ms after the start. The last point (i = 49)
                    // lands at 98000 ms, one interval before stopTime.
                    DateTime time = startTime.AddMilliseconds(interval * index);
                    // Debug.WriteLine is conditional on the DEBUG symbol, so this trace disappears
                    // in release builds.
                    Debug.WriteLine(string.Format("y={0}  dt={1}", index, time));
                    DataAdapter.InsertPreDatLogMeasurement(measureIndex, index, time, measurePreasure, measureTemperature, measurePulse);
                }
            }
            catch (Exception exc)
            {
                UserMessages.ShowSystemError(exc);
            }
        }
        #endregion

    }
}
