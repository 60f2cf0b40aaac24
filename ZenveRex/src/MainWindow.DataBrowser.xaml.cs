/*
 * Backs the main window's data browser and the connection to a data logger. Loggers, their records
 * and each record's measurements are loaded through DataAdapter into DataTables that are bound to
 * a combo box and data grids, with the record and measurement lists read one page at a time. Each
 * refresh throws away the previous table and builds a new one, and the device type of the logger
 * selected in the combo box decides which measurement grid and columns are shown. The device half
 * opens a PreDatLog or HyDatLog, reacts to its Opened and Closed events by switching the buttons
 * between connected and disconnected states, and runs option download/upload actions and clock
 * writes. Clock writes hold the connection-ping lock while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Data;
using System.Threading;
using System.Diagnostics;
using System.Windows.Threading;


using TELTAVIO.Devices;
using PELBEZA.ProgressInterface;

using SK.UserMessage;
using PELBEZA.ColorPicker;

using ZenveRex.Actions;
using System.Security.Principal;

namespace ZenveRex
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
  public partial class MainWindow : Window
	{
    #region UInt32 Record_Page_Count - Deklaration
    /// <summary>
    /// Anzahl der Seiten bezogen auf die Anzahl der Records.
    /// </summary>
    public UInt32 Record_Page_Count
    {
      // The value lives in a WPF dependency property, so XAML bindings see each change.
      // RefreshRecords recomputes it after every record load.
      get { return (UInt32)GetValue(Record_Page_CountProperty); }
      set { SetValue(Record_Page_CountProperty, value); }
    }
    #endregion

    #region UInt64 Selected_Measurement_Page - Deklaration
    /// <summary>
    /// Aktuell ausgewählte Messungsseite.
    /// </summary>
    public UInt64 Selected_Measurement_Page
    {
      // Zero-based page index. RefreshMeasurements multiplies it by MeasurementCountPerPage to get
      // the first row to fetch and shows it plus one in Label_Measurement_SelectedPage. It is not
      // reset here when the record changes.
      get { return (UInt64)GetValue(Selected_Measurement_PageProperty); }
      set { SetValue(Selected_Measurement_PageProperty, value); }
    }
    #endregion

    #region UInt64 Measurement_Count - Deklaration
    /// <summary>
    /// Anzahl der Messwerte eines Records.
    /// </summary>
    public UInt64 Measurement_Count
    {
      // Set from the device-specific count query in RefreshMeasurements(UInt64) for the record
      // whose measurements are shown.
      get { return (UInt64)GetValue(Measurement_CountProperty); }
      set { SetValue(Measurement_CountProperty, value); }
    }
    #endregion

    #region UInt64 Measurement_Page_Count - Deklaration
    /// <summary>
    /// Anzahl der Seiten bezogen auf die Anzahl der Messwerte.
    /// </summary>
    public UInt64 Measurement_Page_Count
    {
      // Rounded-up page count derived from Measurement_Count, also set in
      // RefreshMeasurements(UInt64).
      get { return (UInt64)GetValue(Measurement_Page_CountProperty); }
      set { SetValue(Measurement_Page_CountProperty, value); }
    }
    #endregion

    #region DataTable DataTable_DataLoggerInfo - Deklaration
    /// <summary>
    /// Zeigt die gefilterten Datenlogger an.
    /// </summary>
    public DataTable DataTable_DataLoggerInfo
    {
      get
      {
        // The field is replaced by every RefreshDataLoggerInfo call, so the reference returned
        // here changes after each refresh.
        return dataTable_DataLoggerInfo;
      }
    }
    #endregion

    #region TELTAVIO.Data.V3.TELTAVIODataAdapter DataAdapter  - Deklaration
    /// <summary>
    /// Zugriff auf die Datenbank.
    /// </summary>
    protected TELTAVIO.Data.V3.TELTAVIODataAdapter DataAdapter
    {
      // Assigned once in InitializeDataAdapter. Every Fill and Get call in this class goes through
      // this instance.
      get;
      private set;
    }
    #endregion

    #region void InitializeDataAdapter() - Deklaration
    /// <summary>
    /// Initialisiert den Datenbankzugriff.
    /// </summary>
    private void InitializeDataAdapter()
    {
      // Datenbankzugriff zweisen
      DataAdapter = new TELTAVIO.Data.V3.TELTAVIODataAdapter();

      // Datenbank anpassen
      DataAdapter.BeginDatabaseReorganize += new PELBEZA.ProgressInterface.ProcessStateEventHandler(DataAdapter_BeginDatabaseReorganize);
      // Both handlers are attached before Open is called, so reorganize events raised while
      // opening already reach them.
      DataAdapter.EndDatabaseReorganize += new EventHandler(DataAdapter_EndDatabaseReorganize);

      // Datenbankzugriff öffnen
      DataAdapter.Source = ProgramOptions.Settings.DatabaseDirectory;
      // Source and SecurityPointCount are taken from the program settings and must be set before
      // Open.
      DataAdapter.SecurityPointCount = ProgramOptions.Settings.MaximumSecurityPoitCount;
      DataAdapter.Open();
    }
    #endregion

    #region DataAdapter_BeginDatabaseReorganize - Deklaration
    /// <summary>
    /// Tritt ein bevor die Datenbank reorganisiert wird.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void DataAdapter_BeginDatabaseReorganize(object sender, PELBEZA.ProgressInterface.ProcessStateEventArgs args)
    {
      try
      {
        // The event may come from a non-UI thread. In that case the else branch re-enters this
        // same handler on the UI thread, so the UI work below only ever runs on the dispatcher
        // thread.
        if (Dispatcher.CheckAccess() == true)
        {
          LookUser();
          BeginProgressState(String.Empty);
          // A viewer left over from an earlier reorganize is stopped and dropped first, so at most
          // one ProgressStateViewerThread is held by pProgressStateViewerThread at a time.
          if (pProgressStateViewerThread != null)
          {
            if (pProgressStateViewerThread.IsRunning == true)
              pProgressStateViewerThread.Stop();
            pProgressStateViewerThread = null;
          }
          pProgressStateViewerThread = new ProgressStateViewerThread(this);
          pProgressStateViewerThread.Start(args.ProgressState);
        }
        else
        {
          // Dispatcher.Invoke is synchronous, so the raising thread waits until the UI-thread call
          // has finished. Exceptions inside that call are caught by its own try block.
          Dispatcher.Invoke(DispatcherPriority.Normal, new PELBEZA.ProgressInterface.ProcessStateEventHandler(DataAdapter_BeginDatabaseReorganize), sender, args);
        }
      }
      catch (Exception ex)
      {
        UserMessages.ErrorLog("MainWindow.DataAdapter_BeginDatabaseReorganize", "Es ist ein Fehler beim neu Organisieren der Datenbank ausgetreten.", ex);
      }
    }
    #endregion

    #region DataAdapter_EndDatabaseReorganize - Deklaration
    /// <summary>
    /// Tritt ein nach dem die Datenbank reorganisiert wurde.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void DataAdapter_EndDatabaseReorganize(object sender, EventArgs args)
    {
      try
      {
        if (Dispatcher.CheckAccess() == true)
        {
          // A failed logger refresh is swallowed so that unlocking the user and ending the
          // progress display below still happen.
          try
          {
            RefreshDataLoggerInfo();
          }
          catch (Exception) { }
          // Counterpart to LookUser in DataAdapter_BeginDatabaseReorganize. Together with stopping
          // the viewer thread, this closes what the begin handler opened.
          UnlookUser();
          EndProgressState(String.Empty);
          if (pProgressStateViewerThread != null)
          {
            if (pProgressStateViewerThread.IsRunning == true)
              pProgressStateViewerThread.Stop();
            pProgressStateViewerThread = null;
          }
        }
        else
        {
          Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(DataAdapter_EndDatabaseReorganize), sender, args);
        }
      }
      catch (Exception ex)
      {
        UserMessages.ErrorLog("MainWindow.DataAdapter_EndDatabaseReorganize", "Es ist ein Fehler beim neu Organisieren der Datenbank ausgetreten.", ex);
      }
    }
    #endregion

    #region UInt64? GetSelectedDataLoggerInfoID() - Deklaration
    /// <summary>
    /// Liefert die nummer des Datenloggers.
    /// </summary>
    /// <returns></returns>
    private UInt64? GetSelectedDataLoggerInfoID()
    {
      UInt64? result;
      DataRow dr = GetSelectedDataLoggerInfoRow();
      // The direct cast unboxes, so the DataLoggerInfo_ID column must hold a UInt64.
      // GetSelectedRecordID uses Convert.ToUInt64 instead, which also accepts other numeric types.
      if (dr != null)
        result = (UInt64)dr["DataLoggerInfo_ID"];
      else
        result = null;
      return result;
    }
    #endregion

    #region DataRow GetSelectedDataLoggerInfoRow() - Deklaration
    /// <summary>
    /// Liefert die aktuelle Datenlogger Zeile zurück.
    /// </summary>
    /// <returns></returns>
    private DataRow GetSelectedDataLoggerInfoRow()
    {
      DataRow result = null;
      // The type check makes a null or non-row selection return null rather than throw.
      if (ComboBox_DataLoggers.SelectedItem is DataRowView)
      {
        DataRowView drv = (DataRowView)ComboBox_DataLoggers.SelectedItem;
        result = drv.Row;
      }
      return result;
    }
    #endregion

    #region string GetSelectedDataLoggerDeviceType() - Deklaration
    /// <summary>
    /// Liefert den Gerätetyp des aktuellen Datenloggers zurück.
    /// </summary>
    /// <returns></returns>
    private string GetSelectedDataLoggerDeviceType()
    {
      String result = String.Empty;
      if (ComboBox_DataLoggers.SelectedItem is DataRowView)
      {
        DataRowView drv = (DataRowView)ComboBox_DataLoggers.SelectedItem;
        // With nothing selected the result stays String.Empty. It then matches neither device-type
        // string in RefreshMeasurements(UInt64), and TotalFlowVisibility becomes false.
        result = (String)drv.Row["DeviceType"];
      }
      return result;
    }
    #endregion

    #region UInt64? GetSelectedRecordID() - Deklaration
    /// <summary>
    /// Liefert die nummer des Records.
    /// </summary>
    /// <returns></returns>
    private UInt64? GetSelectedRecordID()
    {
      UInt64? result;
      DataRow dr = GetSelectedRecordRow();
      // A null row means no record is selected in DataGrid_Records, and callers such as
      // RefreshMeasurements() treat that as "clear the grids".
      if (dr == null)
        result = null;
      else
        result = Convert.ToUInt64(dr["Record_ID"]);
      return result;
    }
    #endregion  

    #region UInt64[] GetSelectedRecordIDs() - Deklaration
    /// <summary>
    /// Liefert die nummern aller ausgewählten Records.
    /// </summary>
    /// <returns></returns>
    private UInt64[] GetSelectedRecordIDs()
    {
      List<UInt64> result = new List<UInt64>();
      DataRow[] drs = GetSelectedRecordRows();
      // GetSelectedRecordRows always returns an array, so with no selection this yields an empty
      // UInt64 array, never null.
      if (drs != null)
      {
        foreach (DataRow dr in drs)
          result.Add(Convert.ToUInt64(dr["Record_ID"]));
      }
      return result.ToArray();
    }
    #endregion

    #region DataRow GetSelectedRecordRow() - Deklaration
    /// <summary>
    /// Liefert die aktuelle Record Zeile zurück.
    /// </summary>
    /// <returns></returns>
    private DataRow GetSelectedRecordRow()
    {
      DataRow result = null;
      if (DataGrid_Records.SelectedItem is DataRowView)
      {
        DataRowView drv = (DataRowView)DataGrid_Records.SelectedItem;
        result = drv.Row;
      }
      return result;
    }
    #endregion

    #region DataRow[] GetSelectedRecordRows() - Deklaration
    /// <summary>
    /// Liefert die ausgewählten Records.
    /// </summary>
    /// <returns></returns>
    private DataRow[] GetSelectedRecordRows()
    {
      List<DataRow> result = new List<DataRow>();
      // Unlike GetSelectedRecordRow, each selected item is cast to DataRowView without a type
      // check, so any other item type makes the cast throw.
      foreach (Object o in DataGrid_Records.SelectedItems)
      {
        DataRowView drv = (DataRowView)o;
        result.Add(drv.Row);
      }
      return result.ToArray();
    }
    #endregion

    #region void RefreshDataLoggerInfo() - Deklaration
    /// <summary>
    /// Aktualisieret die Tabelle der Datenlogger.
    /// </summary>
    private void RefreshDataLoggerInfo()
    {
      try
      {
        StopWatch sw = new StopWatch();
        Debug.WriteLine("> MainWindow.RefreshDataLoggerInfo()");

        // The previous table is disposed before a new one is created, so the combo box is never
        // bound to a partly filled old table.
        if (dataTable_DataLoggerInfo != null)
        {
          dataTable_DataLoggerInfo.Dispose();
          dataTable_DataLoggerInfo = null;
        }
        dataTable_DataLoggerInfo = new DataTable("DataLogger");
        // SelectedDate.Value throws when a date picker has no date. That exception, like any fill
        // error, ends up in ShowSystemError below.
        DataAdapter.FillDataLoggerInfo(dataTable_DataLoggerInfo
          , DatePicker_Filter_From.SelectedDate.Value
          , DatePicker_Filter_To.SelectedDate.Value);

        // Rebinding the combo box's DataContext to the new table replaces its whole item list.
        ComboBox_DataLoggers.DataContext = dataTable_DataLoggerInfo;

        Debug.WriteLine(String.Format("> MainWindow.RefreshDataLoggerInfo() Laufzeit={0} ms", sw.RunTimeMillisecond));
      }
      catch (Exception ex)
      {
        UserMessages.ShowSystemError(ex);
      }
    }
    #endregion

    #region void RefreshRecords() - Deklaration
    /// <summary>
    /// Aktualisieret die Tabelle der Records
    /// und lädt die Messwerte des ersten Records.
    /// </summary>
    private void RefreshRecords()
    {
      StopWatch sw = new StopWatch();
      Debug.WriteLine("> MainWindow.RefreshRecords()");
      try
      {
        if (dataTable_Records != null)
        {
          dataTable_Records.Dispose();
          dataTable_Records = null;
        }
        dataTable_Records = new DataTable("Records");

        UInt64? dataLoggerID = GetSelectedDataLoggerInfoID();

        // The grid is unbound before the logger check, so with no logger selected the records grid
        // ends up empty.
        DataGrid_Records.DataContext = null;

        // This return leaves the whole method: the timing output and the first-record measurement
        // load below are skipped too.
        if (dataLoggerID == null)
          return;

        // Paging by offset and count: with RecordCountPerPage 20 and Selected_Record_Page 2, rows
        // from offset 40 are requested, at most 20 of them, within the From/To date filter.
        DataAdapter.FillRecords(dataTable_Records
          , dataLoggerID.Value
          , Selected_Record_Page * ProgramOptions.Settings.RecordCountPerPage
          , ProgramOptions.Settings.RecordCountPerPage
          , DatePicker_Filter_From.SelectedDate.Value
          , DatePicker_Filter_To.SelectedDate.Value);

        // The count uses the same date filter as FillRecords above.
        Record_Count = DataAdapter.GetRecordCount(dataLoggerID.Value, DatePicker_Filter_From.SelectedDate.Value, DatePicker_Filter_To.SelectedDate.Value);
        // Rounded-up division: 45 records at 20 per page gives 45 / 20 = 2, and the remainder 5
        // adds one, so 3 pages. An exact multiple such as 40 gives 2 with no increment.
        Record_Page_Count = (uint)(Record_Count / ProgramOptions.Settings.RecordCountPerPage);
        if (Record_Count % ProgramOptions.Settings.RecordCountPerPage != 0)
          Record_Page_Count++;

        DataGrid_Records.DataContext = dataTable_Records;
        Label_Record_SelectedPage.Content = Selected_Record_Page + 1;

        // Case-insensitive match on the selected logger's device type: only the HyDatLog type
        // turns TotalFlowVisibility on.
        TotalFlowVisibility = (String.Compare(GetSelectedDataLoggerDeviceType(), "HyDatLog", true) == 0);
        Debug.WriteLine(String.Format("TotalFlowVisibility = {0}", TotalFlowVisibility));

        RefreshRecordNaviEnabled();
      }
      catch (TELTAVIO.Gui.UserException ex) { UserMessages.ShowInputError(ex.Message); }
      catch (Exception ex) { UserMessages.ShowSystemError(ex); }

      Debug.WriteLine(String.Format("> MainWindow.RefreshRecords() Laufzeit={0} ms", sw.RunTimeMillisecond));
      // This is a separate try, so the first record's measurements still load even when the count
      // or page-count step above threw after the records were filled.
      try
      {
        if (dataTable_Records != null && dataTable_Records.Rows.Count > 0)
        {
          // The first row of the loaded page is shown, not the grid's selection. The direct cast
          // requires Record_ID to be stored as UInt64.
          UInt64 recordID = (UInt64)dataTable_Records.Rows[0]["Record_ID"];
          RefreshMeasurements(recordID);
        }
      }
      catch (TELTAVIO.Gui.UserException ex) { UserMessages.ShowInputError(ex.Message); }
      catch (Exception ex) { UserMessages.ShowSystemError(ex); }
    }
    #endregion

    #region void RefreshMeasurements() - Deklaration
    /// <summary>
    /// Aktualisieret die Messwerte des ausgewählten Records.
    /// </summary>
    private void RefreshMeasurements()
    {
      try
      {
        StopWatch sw = new StopWatch();
        Debug.WriteLine("> MainWindow.RefreshMeasurements()");

        if (dataTable_Measurements != null)
        {
          dataTable_Measurements.Dispose();
          dataTable_Measurements = null;
        }
        dataTable_Measurements = new DataTable("Measurements");

        UInt64? recordID = GetSelectedRecordID();

        // With no record selected both measurement grids are unbound, so neither shows stale rows.
        if (recordID == null)
        {
          DataGrid_HyDatLogMeasurements.DataContext = null;
          DataGrid_PreDatLogMeasurements.DataContext = null;
          return;
        }

        // Delegates to the overload, which disposes and rebuilds dataTable_Measurements again on
        // its own.
        RefreshMeasurements(recordID.Value);

        Debug.WriteLine(String.Format("> MainWindow.RefreshMeasurements() Laufzeit={0} ms", sw.RunTimeMillisecond));
      }
      catch (TELTAVIO.Gui.UserException ex) { UserMessages.ShowInputError(ex.Message); }
      catch (Exception ex) { UserMessages.ShowSystemError(ex); }
    }
    #endregion

    #region void RefreshMeasurements(UInt64 recordID) - Deklaration
    /// <summary>
    /// Aktualisieret die Messwerte des angegebenen Records.
    /// </summary>
    private void RefreshMeasurements(UInt64 recordID)
    {
      StopWatch sw = new StopWatch();
      Debug.WriteLine("> MainWindow.RefreshMeasurements(UInt32)");
      try
      {
        if (dataTable_Measurements != null)
        {
          dataTable_Measurements.Dispose();
          dataTable_Measurements = null;
        }

        // Both grids are unbound before the new table is filled, so neither grid keeps showing the
        // table disposed just above.
        DataGrid_PreDatLogMeasurements.DataContext = null;
        DataGrid_HyDatLogMeasurements.DataContext = null;

        dataTable_Measurements = new DataTable("Measurements");



        UInt64 startPos;
        // The branch is chosen from the device type of the logger selected in the combo box,
        // compared case-insensitively. A type matching neither branch leaves both grids unbound
        // and the counts unchanged.
        if (String.Compare(GetSelectedDataLoggerDeviceType(), "PDL", true) == 0)
        {
          // Start row for the page: with Selected_Measurement_Page 3 and MeasurementCountPerPage
          // 100, startPos is 300 and up to 100 rows are fetched.
          startPos = Selected_Measurement_Page * (UInt64)ProgramOptions.Settings.MeasurementCountPerPage;

          DataAdapter.FillPreDatLogMeasurements(dataTable_Measurements, recordID, startPos, ProgramOptions.Settings.MeasurementCountPerPage);
          Measurement_Count = DataAdapter.GetPreMeasureCount(recordID);
          // Rounded-up page count: 250 measurements at 100 per page gives 2, and the remainder 50
          // adds one, so 3 pages.
          Measurement_Page_Count = Measurement_Count / (UInt64)ProgramOptions.Settings.MeasurementCountPerPage;
          if (Measurement_Count % (UInt64)ProgramOptions.Settings.MeasurementCountPerPage != 0)
            Measurement_Page_Count++;

          // Only one grid is bound and visible at a time. The other is unbound and hidden so it
          // never shows rows meant for the other layout.
          DataGrid_PreDatLogMeasurements.DataContext = dataTable_Measurements;
          DataGrid_HyDatLogMeasurements.DataContext = null;

          DataGrid_PreDatLogMeasurements.Visibility = Visibility.Visible;
          DataGrid_HyDatLogMeasurements.Visibility = Visibility.Hidden;
        }
        else if (String.Compare(GetSelectedDataLoggerDeviceType(), "HyDatLog", true) == 0)
        {
          startPos = Selected_Measurement_Page * (UInt64)ProgramOptions.Settings.MeasurementCountPerPage;

          DataAdapter.FillHyDatLogMeasurements(dataTable_Measurements, recordID, startPos, ProgramOptions.Settings.MeasurementCountPerPage);
          Measurement_Count = DataAdapter.GetHyMeasureCount(recordID);
          Measurement_Page_Count = (uint)(Measurement_Count / (UInt64)ProgramOptions.Settings.MeasurementCountPerPage);
          if (Measurement_Count % (UInt64)ProgramOptions.Settings.MeasurementCountPerPage != 0)
            Measurement_Page_Count++;

          DataGrid_PreDatLogMeasurements.DataContext = null;
          DataGrid_HyDatLogMeasurements.DataContext = dataTable_Measurements;

          DataGrid_PreDatLogMeasurements.Visibility = Visibility.Hidden;
          DataGrid_HyDatLogMeasurements.Visibility = Visibility.Visible;

          // With no rows there is nothing to inspect, so a default column set is shown: pressure
          // and flow visible, turbidity and conductivity hidden.
          if ((dataTable_Measurements == null) || (dataTable_Measurements.Rows.Count == 0))
          {
            DataGridColumn_HyDatLog_Pressure.Visibility = Visibility.Visible;
            DataGridColumn_HyDatLog_Flow.Visibility = Visibility.Visible;

            DataGridColumn_HyDatLog_Turbidity.Visibility = Visibility.Hidden;
            DataGridColumn_HyDatLog_Conductivity.Visibility = Visibility.Hidden;
          }
          else
          {
            // Only the first row decides each column for the whole page: a DBNull there hides the
            // column even if later rows have values. The column is looked up by the name
            // "Preasure" as written.
            if (dataTable_Measurements.Rows[0]["Preasure"] is DBNull)
              DataGridColumn_HyDatLog_Pressure.Visibility = Visibility.Hidden;
            else
              DataGridColumn_HyDatLog_Pressure.Visibility = Visibility.Visible;

            if (dataTable_Measurements.Rows[0]["Flow"] is DBNull)
              DataGridColumn_HyDatLog_Flow.Visibility = Visibility.Hidden;
            else
              DataGridColumn_HyDatLog_Flow.Visibility = Visibility.Visible;

            if (dataTable_Measurements.Rows[0]["Turbidity"] is DBNull)
              DataGridColumn_HyDatLog_Turbidity.Visibility = Visibility.Hidden;
            else
              DataGridColumn_HyDatLog_Turbidity.Visibility = Visibility.Visible;

            if (dataTable_Measurements.Rows[0]["Conductivity"] is DBNull)
              DataGridColumn_HyDatLog_Conductivity.Visibility = Visibility.Hidden;
            else
              DataGridColumn_HyDatLog_Conductivity.Visibility = Visibility.Visible;
          }

        }

        // The page label and the navigation refresh run for every device type, including one that
        // matched neither branch.
        Label_Measurement_SelectedPage.Content = Selected_Measurement_Page + 1;

        RefreshMeasurementNaviEnabled();
      }
      catch (TELTAVIO.Gui.UserException ex) { UserMessages.ShowInputError(ex.Message); }
      catch (Exception ex) { UserMessages.ShowSystemError(ex); }

      Debug.WriteLine(String.Format("> MainWindow.RefreshMeasurements(UInt32) Laufzeit={0} ms", sw.RunTimeMillisecond));
    }
    #endregion

    #region SelectFirstDataLoggoer - Deklaration
    /// <summary>
    /// Wählt den ersten Eintrag in der Record Tabelle.
    /// </summary>
    private void SelectFirstDataLoggoer()
    {
      // Despite the method name, this selects the first row of the records grid. CurrentItem and
      // SelectedItem are both set so focus and selection point to the same row.
      if (DataGrid_Records.Items.Count > 0)
      {
        DataGrid_Records.CurrentItem = DataGrid_Records.Items[0];
        DataGrid_Records.SelectedItem = DataGrid_Records.Items[0];
      }
    }
    #endregion

    #region TELTAVIO.Devices.DataLoggerDevice DataLoggerDevice - Deklaration
    /// <summary>
    /// Angeschlossener Datenlogger.
    /// </summary>
    public DataLoggerDevice DataLoggerDevice
    {
      // Set by OpenDataLogger before the device is opened, and cleared by DataLoggerDevice_Closed
      // or when opening fails.
      get;
      private set;
    }
    #endregion

    #region ImageSource ConnectedDeviceImage - Deklaration
    /// <summary>
    /// Bild des angeschlossenen Datenloggers.
    /// </summary>
    public ImageSource ConnectedDeviceImage
    {
      get;
      private set;
    }
    #endregion

    #region TELTAVIO.Devices.DataLoggerInfo ConnectedDeviceInfo - Deklaration
    /// <summary>
    /// Datenlogger Info des Angeschlossener Datenlogger.
    /// </summary>
    protected DataLoggerInfo ConnectedDeviceInfo
    {
      // Read by DataLoggerDevice_Opened to build the tooltip and choose the device image, so it
      // has to be set before Open runs.
      get;
      private set;
    }
    #endregion

    #region void OpenDataLogger(DataLoggerInfo deviceInfo) - Deklaration
    /// <summary>
    /// Öffnet den Ausgewählten Datenlogger.
    /// </summary>
    /// <param name="deviceInfo"></param>
    private void OpenDataLogger(DataLoggerInfo deviceInfo)
    {
      try
      {
        // Device types are compared case-insensitively. A type that is neither string opens
        // nothing and reports no error.
        if (String.Compare(deviceInfo.DeviceType, "PDL", true) == 0)
        {
          PreDatLog dataLogger = new PreDatLog();
          dataLogger.PortName = deviceInfo.PortName;

          // The handlers are attached and both properties are set before Open, so
          // DataLoggerDevice_Opened finds ConnectedDeviceInfo filled if Open raises Opened.
          dataLogger.Opened += new EventHandler(DataLoggerDevice_Opened);
          dataLogger.Closed += new EventHandler(DataLoggerDevice_Closed);
          DataLoggerDevice = dataLogger;
          ConnectedDeviceInfo = deviceInfo;
          // Blocks the calling thread for 400 ms before Open.
          System.Threading.Thread.Sleep(400);
          dataLogger.Open();

          TabControl_Menu.SelectedItem = TabItem_Options_Data;
        }
        else if (String.Compare(deviceInfo.DeviceType, "HyDatLog", true) == 0)
        {
          // new Version throws on a malformed or missing firmware string. The catch below then
          // resets both properties and shows an error.
          System.Version ver = new Version(deviceInfo.FirmwareVersion);
          HyDatLog dataLogger = null;
          // Firmware major version 1 gets HyDatLog. Any other major version gets HyDatLogV2, which
          // the HyDatLog variable also holds.
          if (ver.Major == 1)
            dataLogger = new HyDatLog();
          else
            dataLogger = new HyDatLogV2();
          dataLogger.PortName = deviceInfo.PortName;

          dataLogger.Opened += new EventHandler(DataLoggerDevice_Opened);
          dataLogger.Closed += new EventHandler(DataLoggerDevice_Closed);
          DataLoggerDevice = dataLogger;
          ConnectedDeviceInfo = deviceInfo;
          System.Threading.Thread.Sleep(400);
          dataLogger.Open();

          TabControl_Menu.SelectedItem = TabItem_Options_Data;
        }
      }
      catch (Exception ex)
      {
        // On any failure both properties are cleared and the connection tab is shown again, so the
        // window stays in the disconnected state.
        DataLoggerDevice = null;
        ConnectedDeviceInfo = null;

        TabControl_Menu.SelectedItem = TabItem_Options_Connection;
        UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_OpenDatenLogger"], ex);
      }
    }
    #endregion

    #region DataLoggerDevice_Opened - Deklaration
    /// <summary>
    /// Tritt ein nach dem ein Datenlogger Verbunden wurde. 
    /// Zeigt den LED eine Verbindung an und aktualisiert die Geräteoptienen.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataLoggerDevice_Opened(object sender, EventArgs e)
    {
      try
      {
        // Without device info the UI update is skipped, but the TCM refresh and the ping start
        // below still run.
        if (ConnectedDeviceInfo != null)
        {
          StackPanel panel = new StackPanel();
          // Datenlogger
          TextBlock tbText = new TextBlock();
          tbText.Text = String.Format(MainLanguageManager["Connected_Width_Device"], ConnectedDeviceInfo.DeviceType);
          panel.Children.Add(tbText);
          // COM-Port
          tbText = new TextBlock();
          tbText.Text = String.Format(MainLanguageManager["Connected_On_Port"], ConnectedDeviceInfo.PortName);
          panel.Children.Add(tbText);
          // SerienNummer
          tbText = new TextBlock();
          tbText.Text = String.Format(MainLanguageManager["Connected_SerialNumber"], ConnectedDeviceInfo.SerialNumber);
          panel.Children.Add(tbText);
          // ToolTip
          Image_Connected_Device.ToolTip = panel;

          // The image resource key is "Image_Device_" plus the device type. FindResource throws
          // when there is no such resource, which skips the remaining updates, including the ping
          // start, and lands in ShowSystemError.
          ConnectedDeviceImage = (ImageSource)FindResource("Image_Device_" + ConnectedDeviceInfo.DeviceType);
          Image_Connected_Device.Source = ConnectedDeviceImage;

          Button_Find_PreDatLog.Visibility = Visibility.Hidden;
          Button_Find_HyDatLog.Visibility = Visibility.Hidden;
          Button_Disconnect.Visibility = Visibility.Visible;

          Button_ReloadDeviceProperties.Visibility = Visibility.Visible;
          Button_StoreDeviceProperties.Visibility = Visibility.Visible;
          Button_SetManualyDateTime.IsEnabled = true;
          Button_SetPcDateTime.IsEnabled = true;

          Button_DeleteLastRecord.Visibility = Visibility.Visible;

          if (String.Compare(ConnectedDeviceInfo.DeviceType, "PDL", true) == 0)
          {
            Button_RealTimeMeasure_RunningMeasure.Visibility = Visibility.Visible;
            Button_ShowLoggerTime.Visibility = Visibility.Visible; // immer im Falle eines PDL
            try
            {
              System.Version ver = new Version(ConnectedDeviceInfo.FirmwareVersion);
              // For PDL firmware with major version 2 or higher, the delete-last-record button
              // shown above is hidden again.
              if (ver.Major >= 2) // erst ab version 2.x
                Button_DeleteLastRecord.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
              // A firmware string that cannot be parsed is only logged. The button then stays
              // visible and the rest of the connect handling goes on.
              UserMessages.ErrorLog("MainWindow", "Versionskontrolle zum ausblenden letze Messung löschen.", ex);
            }
            GroupBox_DisplayOptions.Visibility = Visibility.Visible;
          }
          else // HyDatLog
          {
            Button_ShowLoggerTime.Visibility = Visibility.Hidden;
            Button_RealTimeMeasure_RunningMeasure.Visibility = Visibility.Hidden;
            GroupBox_DisplayOptions.Visibility = Visibility.Hidden;
          }
          Refresh_RTMC_Enabled();
        }

        Refresh_TCM_Visible();
        Refresh_TCM_Enabled();

        // The connection ping starts only when every step above succeeded.
        // Action_ConnectionPing_Stop in the Closed handler is its counterpart.
        Action_ConnectionPing_Start();
      }
      catch (Exception ex)
      {
        UserMessages.ShowSystemError(ex);
      }
    }
    #endregion

    #region DataLoggerDevice_Closed - Deklaration
    /// <summary>
    /// Tritt ein nach dem ein Datenlogger Getrennt wurde. 
    /// Zeigt den LED eine trennung an und aktualisiert die Geräteoptienen.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataLoggerDevice_Closed(object sender, EventArgs e)
    {
      try
      {
        // State is cleared first, so the Refresh_ calls further down see null if they read
        // DataLoggerDevice or ConnectedDeviceInfo.
        DataLoggerDevice = null;
        ConnectedDeviceInfo = null;
        Image_Connected_Device.ToolTip = "";
        ConnectedDeviceImage = null;
        Image_Connected_Device.Source = ConnectedDeviceImage;

        // Stops the ping started in DataLoggerDevice_Opened. The clock-write handlers lock and
        // unlock the same ping.
        Action_ConnectionPing_Stop();

        Button_RealTimeMeasure_RunningMeasure.Visibility = Visibility.Hidden;

        Button_Find_PreDatLog.Visibility = Visibility.Visible;
        Button_Find_HyDatLog.Visibility = Visibility.Visible;
        Button_Disconnect.Visibility = Visibility.Hidden;

        Button_ReloadDeviceProperties.Visibility = Visibility.Hidden;
        Button_StoreDeviceProperties.Visibility = Visibility.Hidden;
        Button_SetManualyDateTime.IsEnabled = false;
        Button_SetPcDateTime.IsEnabled = false;

        GroupBox_DisplayOptions.Visibility = Visibility.Hidden;

        Refresh_RTMC_Enabled();

        TabControl_Menu.SelectedItem = TabItem_Options_Connection;

        Refresh_TCM_Visible();
        Refresh_TCM_Enabled();

      }
      catch (Exception ex)
      {
        UserMessages.ShowSystemError(ex);
      }
    }
    #endregion

    #region ReloadPropertiesFromDataLogger - Deklaration
    /// <summary>
    /// Lädt die Geräteoptionen aus dem Datenlogger.
    /// </summary>
    private void ReloadPropertiesFromDataLogger()
    {
      try
      {
        #region DownLoadOptions starten
        // The action is created and its three handlers are attached only once. Later calls reuse
        // the same instance, so no duplicate handlers pile up.
        if (action_DownloadOptions == null)
        {
          action_DownloadOptions = new ZenveRex.Actions.DownloadOptions();
          action_DownloadOptions.BeginProcessing += new EventHandler(action_DownloadOptions_BeginProcessing);
          action_DownloadOptions.EndProcessing += new EventHandler(action_DownloadOptions_EndProcessing);
          action_DownloadOptions.Processing += new TELTAVIO.Devices.ProcessStateEventHandler(action_DownloadOptions_Processing);
        }
        // The current device is handed over each time, as to the other actions.
        action_DownloadOptions.DataLogger = DataLoggerDevice;
        action_DownloadOptions.Start();
        #endregion
      }
      catch (Exception ex)
      {
        UserMessages.ShowSystemError(ex);
      }
    }
    #endregion

    #region StorePropertiesToDataLogger - Deklaration
    /// <summary>
    /// Speichert die Geräteoptionen in den Datenlogger.
    /// </summary>
    private void StorePropertiesToDataLogger()
    {
      try
      {
        #region UploadOptions starten
        if (action_UploadOptions == null)
        {
          action_UploadOptions = new ZenveRex.Actions.UploadOptions();
          action_UploadOptions.BeginProcessing += new EventHandler(action_UploadOptions_BeginProcessing);
          action_UploadOptions.EndProcessing += new EventHandler(action_UploadOptions_EndProcessing);
          action_UploadOptions.Processing += new TELTAVIO.Devices.ProcessStateEventHandler(action_UploadOptions_Processing);
        }
        // The current device is assigned on each call, so a reconnect to another logger is picked
        // up by the reused action.
        action_UploadOptions.DataLogger = DataLoggerDevice;

        // Werte wählen
        action_UploadOptions.OptionValues.Clear();
        // The collection was cleared just above, so it holds only the nine values added in this
        // call: six text fields and three LCD settings. The "Executer" key takes the value of
        // TextBox_ZipCode.
        action_UploadOptions.OptionValues.Add("DeviceName", TextBox_DeviceName.Text);
        action_UploadOptions.OptionValues.Add("Company", TextBox_Company.Text);
        action_UploadOptions.OptionValues.Add("Street", TextBox_Street.Text);
        action_UploadOptions.OptionValues.Add("Location", TextBox_Location.Text);
        action_UploadOptions.OptionValues.Add("Executer", TextBox_ZipCode.Text);
        action_UploadOptions.OptionValues.Add("Phone", TextBox_Phone.Text);

        // The slider values and TextBox_LightingTime.Value are added as they are, without any
        // conversion.
        action_UploadOptions.OptionValues.Add("Brightness", Slider_LCD_Options_Brighness.Value);
        action_UploadOptions.OptionValues.Add("Contrast", Slider_LCD_Options_Contrast.Value);
        action_UploadOptions.OptionValues.Add("LightingTime", TextBox_LightingTime.Value);
        
        //Werte schreiben Ausführen
        action_UploadOptions.Start();
        #endregion
      }
      catch (Exception ex)
      {
        UserMessages.ShowSystemError(ex);
      }
    }
    #endregion

    #region Button_RefreshRecords_Click(object sender, RoutedEventArgs e) - Deklaration
    /// <summary>
    /// Tritt ein wärend der der Button 'Datensätze Aktualisieren' gedrückt wird.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_RefreshRecords_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Reloads only the logger list for the current date filter. RefreshDataLoggerInfo already
        // catches and shows its own errors, so the empty catch here rarely fires.
        RefreshDataLoggerInfo();
      }
      catch (Exception) { }
    }
    #endregion

    #region Button_SetManualyDateTime_Click(object sender, RoutedEventArgs e) - Deklaration
    /// <summary>
    /// Tritt ein wärend der der Button 'Manuel' gedrückt wird.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_SetManualyDateTime_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The ping lock is taken before any device access and released in the finally block on
        // every path, including the no-connection exception.
        Action_ConnectionPing_Lock();
        TELTAVIODateTime dt = new TELTAVIODateTime();
        // The device stores the year minus 2000 in a byte. Convert.ToByte throws for years outside
        // 2000–2255, and an empty date or time picker throws on .Value. Both cases go to
        // ShowSystemError.
        dt.Year = Convert.ToByte(DatePicker_Manually_Date.SelectedDate.Value.Year - 2000);
        dt.Month = Convert.ToByte(DatePicker_Manually_Date.SelectedDate.Value.Month);
        dt.Day = Convert.ToByte(DatePicker_Manually_Date.SelectedDate.Value.Day);
        dt.Hours = Convert.ToByte(TimePicker_Manually_Time.SelectedTime.Value.Hour);
        dt.Minutes = Convert.ToByte(TimePicker_Manually_Time.SelectedTime.Value.Minute);
        dt.Seconds = Convert.ToByte(TimePicker_Manually_Time.SelectedTime.Value.Second);

        // A HyDatLogV2 instance also passes the HyDatLog check, since OpenDataLogger stores it
        // through a HyDatLog variable.
        if (DataLoggerDevice is PreDatLog)
        {
          PreDatLog dataLogger = (PreDatLog)DataLoggerDevice;
          dataLogger.WriteDateTime(dt);
        }
        else if (DataLoggerDevice is HyDatLog)
        {
          HyDatLog dataLogger = (HyDatLog)DataLoggerDevice;
          dataLogger.WriteDateTime(dt);
        }
        else
        {
          // Reached when DataLoggerDevice is null, that is, no device is open. The success message
          // is then skipped.
          throw new Exception("Es ist keine Verbindung geöffnet.");
        }
        UserMessages.ShowInfo(MainLanguageManager["Action_ShowInfo_Name"], MainLanguageManager["InfoMsg_SetClock"]);
      }
      catch (Exception ex)
      {
        UserMessages.ShowSystemError(ex);
      }
      finally
      {
        // Releases the lock taken at the start, whether the write succeeded or not.
        Action_ConnectionPing_Unlock();
      }
    }
    #endregion

    #region Button_SetPcDateTime_Click(object sender, RoutedEventArgs e) - Deklaration
    /// <summary>
    /// Tritt ein wärend der der Button 'PC-Zeit' gedrückt wird.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_SetPcDateTime_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Same sequence as the manual button, but the time comes from the PC clock instead of the
        // pickers.
        Action_ConnectionPing_Lock();
        TELTAVIODateTime dt = new TELTAVIODateTime();
        // DateTime.Now is read once, so all six fields come from the same instant and a second
        // rollover between reads cannot mix values.
        DateTime t = DateTime.Now;
        // Same two-digit year encoding as in Button_SetManualyDateTime_Click: the year minus 2000,
        // stored in a byte.
        dt.Year = Convert.ToByte(t.Year - 2000);
        dt.Month = Convert.ToByte(t.Month);
        dt.Day = Convert.ToByte(t.Day);
        dt.Hours = Convert.ToByte(t.Hour);
        dt.Minutes = Convert.ToByte(t.Minute);
        dt.Seconds = Convert.ToByte(t.Second);

        if (DataLoggerDevice is PreDatLog)
        {
          PreDatLog dataLogger = (PreDatLog)DataLoggerDevice;
          dataLogger.WriteDateTime(dt);
        }
        else if (DataLoggerDevice is HyDatLog)
        {
          HyDatLog dataLogger = (HyDatLog)DataLoggerDevice;
          dataLogger.WriteDateTime(dt);
        }
        else
        {
          throw new Exception("Es ist keine Verbindung geöffnet.");
        }
        UserMessages.ShowInfo(MainLanguageManager["Action_ShowInfo_Name"], MainLanguageManager["InfoMsg_SetClock"]);
      }
      catch (Exception ex)
      {
        UserMessages.ShowSystemError(ex);
      }
      finally
      {
        // Releases the lock taken at the start of this handler, whether the write succeeded or
        // not.
        Action_ConnectionPing_Unlock();
      }
    }
    #endregion

  }
}
