/*
 * A WPF dialog that lets the user pick a data logger, either from a list persisted in a file or
 * from a list filled by a live device search. Setting DeviceTypeName creates the device object, a
 * PreDatLog or HyDatLog, and wires its four search events to this window. StoreFilePath should
 * also be set before the window loads: Window_Loaded reads the store file and, if that gives no
 * entries, starts a search through Device. Search events may arrive off the UI thread and are
 * marshalled through the Dispatcher to fill FoundDevices and the progress bar. When a search ends,
 * the found loggers are merged into StoredDevices and written back to the file, and choosing a
 * stored logger reopens the hardware to refresh its details before the dialog closes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Diagnostics;
using SK.UserMessage;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using TELTAVIO.Devices;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// This windows shows the founded serial ports and Datalogger. It also shows all stored Datalogger.
    /// You can manualy add a Datalogger, also.
    /// </summary>
    public partial class FindDeviceWindow : Window
    {
        #region Fields and Properties

        /// <summary>
        /// Contains the selected data logger from the stored list or the founded list.
        /// </summary>
        public DataLoggerInfo SelectedDataLogger
        {
            // Stays null until Button_Select_Click succeeds, so callers should read it only after
            // ShowDialog returns true.
            get;
            private set;
        }

        /// <summary>
        /// Get or sets the name of the device type.
        /// </summary>
        public string DeviceTypeName
        {
            get
            {
                return pDeviceTypeName;
            }
            set
            {
                // Matching is case-insensitive; any value other than "PDL" or "HyDatLog" throws
                // before anything is assigned, so the previous name and device stay in place.
                if (string.Compare(value, "PDL", true) == 0)
                {
                    pDeviceTypeName = value;
                    if (Device != null)
                    {
                        // An open previous device is closed first, and any error from closing is
                        // swallowed so that switching the type cannot fail at this step.
                        if (Device.IsOpen)
                        {
                            try
                            {
                                Device.Close();
                            }
                            catch (Exception) { }
                        }
                        Device = null;
                    }
                    Device = new PreDatLog();
                    // Handlers are attached to the new instance; all four re-enter this window and
                    // marshal themselves to the UI thread.
                    Device.FindDevice += Device_FindDevice;
                    Device.FindDeviceProcessing += Device_FindDeviceProcessing;
                    Device.BeginFindDevice += Device_BeginFindDevice;
                    Device.EndFindDevice += Device_EndFindDevice;
                }
                else if (string.Compare(value, "HyDatLog", true) == 0)
                {
                    // Same sequence as the PDL branch, but with a HyDatLog instance.
                    pDeviceTypeName = value;
                    if (Device != null)
                    {
                        if (Device.IsOpen)
                        {
                            try
                            {
                                Device.Close();
                            }
                            catch (Exception) { }
                        }
                        Device = null;
                    }
                    Device = new HyDatLog();
                    Device.FindDevice += Device_FindDevice;
                    Device.FindDeviceProcessing += Device_FindDeviceProcessing;
                    Device.BeginFindDevice += Device_BeginFindDevice;
                    Device.EndFindDevice += Device_EndFindDevice;
                }
                else
                {
                    throw new ArgumentException("Unzulässige Bezeichnung für den Datenloggertyp.", "DeviceTypeName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the file path for the stored data logger informations.
        /// </summary>
        public string StoreFilePath
        {
            // Empty after construction; LoadStoredDevices, SaveStoredDevices and
            // StoreFoundedDevices all report an error while it is empty.
            get;
            set;
        }

        /// <summary>
        /// Contains the device type name.
        /// </summary>
        private string pDeviceTypeName = string.Empty;

        /// <summary>
        /// Contains the founded devices.
        /// </summary>
        protected ObservableCollection<DataLoggerInfo> FoundDevices
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the stored datalogger info.
        /// </summary>
        protected ObservableCollection<DataLoggerInfo> StoredDevices
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the device
        /// </summary>
        protected DataLoggerDevice Device
        {
            get;
            private set;
        }
        #endregion

        #region Konstruktor

        /// <summary>
        /// Create a new instance of FindDeviceWindow.
        /// </summary>
        public FindDeviceWindow()
        {
            SelectedDataLogger = null;
            Device = null;

            // The collections are created before InitializeComponent, but they can only be bound
            // afterwards, because the list boxes exist only once the XAML has been loaded.
            FoundDevices = new ObservableCollection<DataLoggerInfo>();
            StoredDevices = new ObservableCollection<DataLoggerInfo>();

            InitializeComponent();

            // The list boxes bind to these ObservableCollections, so adding or removing items
            // updates the lists, and a list box's SelectedIndex is also the index into its
            // collection.
            ListBox_FoundDataLoggers.DataContext = FoundDevices;
            ListBox_StoredDataLoggers.DataContext = StoredDevices;

            // The caller is expected to assign the real path after construction and before the
            // window is shown.
            StoreFilePath = string.Empty;
        }

        #endregion

        #region Event method: Window_Loaded, Window_Closed

        /// <summary>
        /// Word after window is loaded. Opens all stored devices. If no stored devices are
        /// available then start a new find device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Label_Info.Content = string.Empty;
            // LoadStoredDevices catches its own errors, so a missing or unreadable file also
            // leaves StoredDevices empty and leads to the automatic search below.
            LoadStoredDevices();

            if (StoredDevices.Count == 0)
            {
                Button_Find_Click(sender, e);
            }
        }

        /// <summary>
        /// After closing the window, then stop the searching for devices.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Device is null when DeviceTypeName was never set; the resulting exception is
                // only logged, because the window is already closing.
                if (Device.IsFindDeviceRunning)
                {
                    Device.StopFindDevice();
                }
            }
            catch (Exception ex)
            {
                UserMessages.ErrorLog("FindDeviceWindow.Closed", ex.ToString(), ex);
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }
        #endregion

        #region Buttonclick and Menuitemclick

        /// <summary>
        /// Find button. Disables the controls and starts the search for data loggers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Find_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Find, Select and the three menu items stay disabled during the search;
                // Device_EndFindDevice turns them back on.
                Button_Find.IsEnabled = false;
                Button_Select.IsEnabled = false;
                MenuItem_DeleteStoredDevice.IsEnabled = false;
                MenuItem_ManuallyAddDevice.IsEnabled = false;
                MenuItem_ManuallyAddDevice2.IsEnabled = false;

                // Clearing first means the found list shows only the results of this search, since
                // Device_FindDevice only appends.
                FoundDevices.Clear();
                Device.StartFindDevice();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Es ist ein Fehler beim Suchen der Datenlogger aufgetreten.", ex);
            }
        }

        /// <summary>
        /// Select button. Select data logger from list and returns them OK value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Select_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The active tab decides which list the selection is taken from; if neither tab is
                // selected nothing happens and the dialog stays open.
                if (TabControl_Devices.SelectedItem == TabItem_FoundedDevices)
                {
                    if (ListBox_FoundDataLoggers.SelectedIndex < 0)
                    {
                        UserMessages.ShowInputError("Es muss ein Datenlogger aus der Liste ausgewählt werden.");
                        return;
                    }

                    SelectedDataLogger = FoundDevices[ListBox_FoundDataLoggers.SelectedIndex];
                    // Setting DialogResult to true closes a window shown with ShowDialog and makes
                    // that call return true.
                    DialogResult = true;
                }
                else if (TabControl_Devices.SelectedItem == TabItem_StoredDevices)
                {
                    if (ListBox_StoredDataLoggers.SelectedIndex < 0)
                    {
                        UserMessages.ShowInputError("Es muss ein Datenlogger aus der Liste ausgewählt sein.");
                        return;
                    }

                    SelectedDataLogger = StoredDevices[ListBox_StoredDataLoggers.SelectedIndex];

                    // Only stored entries are checked against the hardware. CheckDataLogger may
                    // replace SelectedDataLogger with refreshed data, and if it throws (for
                    // example because the port cannot be opened) the catch below reports it and
                    // DialogResult stays unset, so the dialog remains open.
                    CheckDataLogger();

                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Es ist ein Fehler beim auswählen eines Datenlogger aufgetreten.", ex);
            }
        }

        /// <summary>
        /// Cancel button. Stop find device routine or close window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While a search runs, Cancel only stops it and leaves the window open, so a
                // second Cancel is needed to close. If stopping throws, the error is shown and
                // execution falls through to Close.
                if (Device.IsFindDeviceRunning)
                {
                    Device.StopFindDevice();
                    return;
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Es ist ein Fehler beim beenden der Suche nach Datenlogger aufgetreten.", ex);
            }

            try
            {
                Close();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Start the process to add a new data logger manually. You can select the
        /// serial port and try to find manually a data logger.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_ManuallyAddDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog supplies the port name; nothing happens unless the user confirms it.
                PortSelectionWindow win = new PortSelectionWindow();
                if (win.ShowDialog() == true)
                {
                    DataLoggerDevice device = null;
                    try
                    {
                        DataLoggerInfo info = new DataLoggerInfo();
                        // A separate temporary device is used here, so the window's search device
                        // is not reopened or reconfigured.
                        if (string.Compare(DeviceTypeName, "PDL", true) == 0)
                        {
                            device = new PreDatLog();
                        }
                        else if (string.Compare(DeviceTypeName, "HyDatLog", true) == 0)
                        {
                            device = new HyDatLog();
                        }
                        else
                        {
                            throw new Exception("Der Gerätetyp " + DeviceTypeName + " wird nicht unterstützt.");
                        }
                        device.PortName = win.SelectedPortName;

                        // Up to three open attempts with a one-second pause between them. Trace:
                        // attempt 1 fails (retries 2, sleep), attempt 2 fails (retries 1, sleep),
                        // attempt 3 fails (retries 0) and the exception is rethrown, so at most
                        // about two seconds are spent waiting.
                        int retries = 3;
                        bool opened = false;
                        while (!opened && retries > 0)
                        {
                            retries--;
                            try
                            {
                                opened = false;
                                device.Open();
                                opened = true;
                            }
                            catch (Exception openEx)
                            {
                                if (retries <= 0)
                                {
                                    throw new Exception(openEx.Message, openEx);
                                }
                                System.Threading.Thread.Sleep(1000);
                            }
                        }

                        // These reads happen only after Open succeeded; any failure in them goes
                        // to the same catch as an open failure.
                        info.DeviceType = DeviceTypeName;
                        info.PortName = device.PortName;
                        info.SerialNumber = device.SerialNumber;
                        info.Name = device.ReadDeviceName();
                        info.FirmwareVersion = device.ReadFirmwareVersion().ToString();

                        // The manual entry is added to the found list and merged at once, so it
                        // updates a stored entry with the same type and serial number, or is
                        // appended if its serial number is non-empty.
                        FoundDevices.Add(info);
                        StoreFoundedDevices();
                        TabControl_Devices.SelectedItem = TabItem_FoundedDevices;
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.ToString());
                        // A non-null device means the type was supported, so any failure in
                        // opening or reading is reported as an open error for that port; a null
                        // device means the unsupported-type exception, which is logged and shown
                        // as a system error.
                        if (device != null)
                        {
                            UserMessages.ShowInputError(string.Format(Utils.LanguageManager["Error_Msg_DataloggerOpen"], device.PortName));
                        }
                        else
                        {
                            UserMessages.ErrorLog("ManuallyAddDevice", ex.ToString(), ex);
                            System.Diagnostics.Debug.WriteLine(ex.ToString());
                            SK.UserMessage.UserMessages.ShowSystemError(Utils.LanguageManager["Error_Msg_ManuallyAddDevice"], ex);
                        }
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the temporary port is always
                        // released before the handler ends.
                        if (device != null)
                        {
                            if (device.IsOpen)
                            {
                                device.Close();
                            }
                            device = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessages.ErrorLog("ManuallyAddDevice", ex.ToString(), ex);
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                SK.UserMessage.UserMessages.ShowSystemError(Utils.LanguageManager["Error_Msg_ManuallyAddDevice"], ex);
            }
        }

        /// <summary>
        /// This function deletes a stored data logger from the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_DeleteStoredDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ListBox_StoredDataLoggers.SelectedIndex < 0)
                {
                    UserMessages.ShowInputError(Utils.LanguageManager["Error_Msg_NoDataLoggerSelected"]);
                    return;
                }

                // The SelectedIndex is also the index into StoredDevices because of the binding,
                // and the file is rewritten immediately after the removal.
                StoredDevices.RemoveAt(ListBox_StoredDataLoggers.SelectedIndex);
                SaveStoredDevices();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// If ListBox_StoredDataLoggers was double clicket on a item, then selected
        /// item like select button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_StoredDataLoggers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ContainerFromElement walks up from the clicked element to its ListBoxItem;
            // double-clicks outside any item give null and are ignored.
            ListBoxItem item = ItemsControl.ContainerFromElement(ListBox_StoredDataLoggers, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                // Button_Select_Click decides by the active tab rather than by which list raised
                // the event; a double-clicked list is on the visible tab, so the two agree.
                Button_Select_Click(sender, e);
            }
        }

        /// <summary>
        /// If ListBox_FoundDataLoggers was double clicket on a item, then selected
        /// item like select button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_FoundDataLoggers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same item hit test as for the stored list, applied to the found list.
            ListBoxItem item = ItemsControl.ContainerFromElement(ListBox_FoundDataLoggers, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                Button_Select_Click(sender, e);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads stored data loggers from file.
        /// </summary>
        private void LoadStoredDevices()
        {
            try
            {
                // Any failure here, including an empty path, is shown as a system error; because
                // Clear comes after Load, a failed load leaves the current list untouched.
                if (string.IsNullOrEmpty(StoreFilePath))
                {
                    throw new Exception("Der Pfad für die gespeicherten Datenlogger wurde nicht definiert.");
                }

                DataLoggerStore store = new DataLoggerStore();
                store.Load(StoreFilePath);

                StoredDevices.Clear();

                // A null or empty array from the store leaves the list empty.
                if (store.DataLoggers != null && store.DataLoggers.Length > 0)
                {
                    foreach (DataLoggerInfo info in store.DataLoggers)
                    {
                        StoredDevices.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Save stored data loggers in file.
        /// </summary>
        private void SaveStoredDevices()
        {
            try
            {
                if (string.IsNullOrEmpty(StoreFilePath))
                {
                    throw new Exception("Der Pfad für die gespeicherten Datenlogger wurde nicht definiert.");
                }

                DataLoggerStore store = new DataLoggerStore();
                // The current list is copied into an array in display order and the whole file is
                // overwritten; Path.Combine with a single argument returns that path unchanged.
                store.DataLoggers = new DataLoggerInfo[StoredDevices.Count];
                StoredDevices.CopyTo(store.DataLoggers, 0);
                store.Save(Path.Combine(StoreFilePath));
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Stores founded data loggers in stored list and save them.
        /// </summary>
        private void StoreFoundedDevices()
        {
            try
            {
                if (string.IsNullOrEmpty(StoreFilePath))
                {
                    throw new Exception("Der Pfad für die gespeicherten Datenlogger wurde nicht definiert.");
                }

                // Entries are matched by device type and serial number, both case-insensitive. A
                // match updates only the port and name of the stored entry in place. For example,
                // stored (PDL, "A1", COM3) and found (pdl, "a1", COM5) leave one stored entry
                // whose port is now COM5.
                foreach (DataLoggerInfo args in FoundDevices)
                {
                    int index = IndexOf_FindDeviceEventArgs(StoredDevices, args);
                    if (index >= 0)
                    {
                        StoredDevices[index].PortName = args.PortName;
                        StoredDevices[index].Name = args.Name;
                    }
                    else
                    {
                        // Unmatched entries without a serial number are never stored, so they
                        // cannot be matched again later.
                        if (!string.IsNullOrEmpty(args.SerialNumber))
                        {
                            StoredDevices.Add(args);
                        }
                    }
                }

                // The file is rewritten even when the loop changed nothing.
                SaveStoredDevices();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Returns the index of the data logger in the list.
        /// </summary>
        /// <param name="list">List of type DataLoggerInfo.</param>
        /// <param name="item">Item of type DataLoggerInfo.</param>
        /// <returns>Index of item in the list.</returns>
        private static int IndexOf_FindDeviceEventArgs(IEnumerable<DataLoggerInfo> list, DataLoggerInfo item)
        {
            // Linear scan that returns the position of the first entry matching by type and serial
            // number, or -1 if there is none.
            int index = 0;
            foreach (DataLoggerInfo args in list)
            {
                if (Equals_FindDeviceEventArgs(args, item))
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        /// <summary>
        /// Compares two DataLoggerInfo on device type and serial number.
        /// </summary>
        /// <param name="a1">DataLoggerInfo item 1.</param>
        /// <param name="a2">DataLoggerInfo item 2.</param>
        /// <returns>true if equal.</returns>
        private static bool Equals_FindDeviceEventArgs(DataLoggerInfo a1, DataLoggerInfo a2)
        {
            // Two null references count as equal.
            if ((a1 == null) && (a1 == a2))
            {
                return true;
            }

            // string.Compare treats two null strings as equal, so two entries that both lack a
            // type or a serial number also compare equal on that field.
            if (string.Compare(a1.DeviceType, a2.DeviceType, true) == 0)
            {
                if (string.Compare(a1.SerialNumber, a2.SerialNumber, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the serial number, name and firmware version of the
        /// selected data logger. Change infomration and save them, if a change
        /// is happend.
        /// </summary>
        private void CheckDataLogger()
        {
            // Button_Select_Click sets SelectedDataLogger just before calling this method.
            if (SelectedDataLogger == null)
                throw new ArgumentNullException("Es ist kein Datenlogger ausgewählt.");

            try
            {
                bool change = false;
                // Reuses the window's search device on the stored port; an open failure propagates
                // to the caller after the finally block runs.
                Device.PortName = SelectedDataLogger.PortName;
                Device.Open();

                // The name is read once and reused both for the comparison and for the refreshed
                // entry.
                string deviceName = Device.ReadDeviceName();

                // Any difference in serial number, name (case-insensitive) or firmware version
                // marks the stored entry as out of date.
                if (string.Compare(Device.SerialNumber, SelectedDataLogger.SerialNumber, true) != 0)
                {
                    change = true;
                }
                if (string.Compare(deviceName, SelectedDataLogger.Name, true) != 0)
                {
                    change = true;
                }
                if (SelectedDataLogger.FirmwareVersion.Equals(Device.FirmwareVersion) == false)
                {
                    change = true;
                }

                if (change)
                {
                    // SelectedDataLogger came from StoredDevices, so it is normally found and
                    // replaced in place; otherwise the refreshed entry is appended.
                    int index = StoredDevices.IndexOf(SelectedDataLogger);
                    Debug.WriteLine("Gespeicherte Datenlogger Information wurden aktualisiert. TotalIndex=" + index);

                    // The refreshed entry keeps the stored type and port but takes its name,
                    // serial number and firmware version from the device.
                    DataLoggerInfo info = new DataLoggerInfo(
                        SelectedDataLogger.DeviceType, SelectedDataLogger.PortName, deviceName, Device.SerialNumber, Device.FirmwareVersion);

                    if (index >= 0)
                    {
                        StoredDevices[index] = info;
                    }
                    else
                    {
                        StoredDevices.Add(info);
                    }

                    SaveStoredDevices();

                    // The caller reads the refreshed entry rather than the outdated one.
                    SelectedDataLogger = info;
                }
            }
            finally
            {
                // The port is closed whether the check succeeded or threw.
                if (Device != null)
                {
                    if (Device.IsOpen)
                    {
                        Device.Close();
                    }
                }
            }
        }
        #endregion

        #region Device events

        private void Device_BeginFindDevice(object sender, EventArgs args)
        {
            try
            {
                // Search events may be raised on a worker thread. In that case the same handler is
                // re-invoked synchronously on the UI thread at Send priority, so the worker waits
                // until the controls have been updated.
                if (Dispatcher.CheckAccess() == false)
                {
                    Dispatcher.Invoke(DispatcherPriority.Send, new EventHandler(Device_BeginFindDevice), sender, args);
                }
                else
                {
                    // Switches to the found tab so the results are visible as they arrive.
                    TabControl_Devices.SelectedItem = TabItem_FoundedDevices;
                    Label_Info.Content = "Es wird nach Datenloggern gesucht\r\nBitte warten...";
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Fehler bei der Suche nache Datenloggern.", ex);
            }
        }

        private void Device_EndFindDevice(object sender, EventArgs args)
        {
            try
            {
                if (Dispatcher.CheckAccess() == false)
                {
                    Dispatcher.Invoke(DispatcherPriority.Send, new EventHandler(Device_EndFindDevice), sender, args);
                }
                else
                {
                    Label_Info.Content = "Die Suche nach Datenlogger ist abgeschlossen.";
                    ProgressBar_TotalState.Value = 0;
                    // The first result is preselected so that Select works without an extra click.
                    if (FoundDevices.Count != 0)
                    {
                        ListBox_FoundDataLoggers.SelectedIndex = 0;
                    }
                    // Every completed search merges its results into the stored list and saves the
                    // file.
                    StoreFoundedDevices();

                    Button_Find.IsEnabled = true;
                    Button_Select.IsEnabled = true;
                    MenuItem_DeleteStoredDevice.IsEnabled = true;
                    MenuItem_ManuallyAddDevice.IsEnabled = true;
                    MenuItem_ManuallyAddDevice2.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Fehler bei der Suche nache Datenloggern.", ex);
            }
        }

        private void Device_FindDeviceProcessing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (Dispatcher.CheckAccess() == false)
                {
                    Dispatcher.Invoke(DispatcherPriority.Send, new ProcessStateEventHandler(Device_FindDeviceProcessing), sender, args);
                }
                else
                {
                    // The reported State is written unchanged as the progress bar value.
                    ProgressBar_TotalState.Value = args.State;
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Fehler bei der Fortschrittanzeige.", ex);
            }
        }

        private void Device_FindDevice(object sender, FindDeviceEventArgs args)
        {
            try
            {
                if (Dispatcher.CheckAccess() == false)
                {
                    Dispatcher.Invoke(DispatcherPriority.Send, new FindDeviceEventHandler(Device_FindDevice), sender, args);
                }
                else
                {
                    // Each found device is appended as a new entry built from the event data;
                    // duplicates are not filtered here.
                    FoundDevices.Add(new DataLoggerInfo(args));
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Fehler bei der Fortschrittanzeige.", ex);
            }
        }
        #endregion
    }
}
