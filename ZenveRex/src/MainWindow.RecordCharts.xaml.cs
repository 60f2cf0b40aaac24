/*
 * Partial MainWindow code for the window's chart and download workflow: paging buttons for the
 * measurement list, a closable record-preview tab, closable line-chart tabs for stored records and
 * for one real-time measurement, and UI-thread handlers for background device actions. Chart tabs
 * are created through CreateEmptyRecordChartPage, tracked in RecordCharts and removed again by the
 * close button or the chart's CloseDiagramm event. Each action handler first checks
 * Dispatcher.CheckAccess and, when raised on a worker thread, re-invokes itself on the dispatcher
 * with the same arguments. Begin handlers lock the connection ping, start the progress display and
 * lock the user; End handlers undo these and then show results or errors. InitializeLineCharts
 * must run before any chart is created, because creation adds to RecordCharts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using TELTAVIO.Data;
using TELTAVIO.Data.V3;
using TELTAVIO.Devices;
using TELTAVIO.Gui;
using TELTAVIO.Gui.Chart;
using ZenveRex.Actions;
using ZenveRex.NormTests.G469;
using ZenveRex.NormTests.W400_2;

using SK.UserMessage;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region MeasureRecord Page Properties and Events
        /// <summary>
        /// Moves forward one page but never past the last zero-based index, Measurement_Page_Count
        /// - 1. With 5 pages and page 4 selected, 4 &lt; 4 fails, so the page stays 4; the list is
        /// refreshed either way.
        /// </summary>
        private void Button_Next_Measure_Page_Click(object sender, RoutedEventArgs e)
        {
            if (Selected_Measurement_Page < (Measurement_Page_Count - 1))
            {
                Selected_Measurement_Page += 1;
            }
            RefreshMeasurements();
        }
        /// <summary>
        /// Sets the last zero-based page index directly, without clamping, so a page count of 0
        /// yields -1 here before the refresh.
        /// </summary>
        private void Button_Last_Measure_Page_Click(object sender, RoutedEventArgs e)
        {
            Selected_Measurement_Page = Measurement_Page_Count - 1;
            RefreshMeasurements();
        }


        #endregion
        #region TabItem_RecordPreview

        /// <summary>
        /// Holds the preview tab only while it is in TabControl_Main; it is null otherwise, and the
        /// RecordPreviewPage getter and the remove method both depend on it.
        /// </summary>
        protected TabItem TabItem_RecordPreview { get; private set; }

        /// <summary>
        /// Finds the preview page by scanning the children of the tab's Grid content and returning
        /// the first RecordPreviewPage. Returns null when no preview tab exists or no child is a
        /// RecordPreviewPage. Create_TabItem_RecordPreview builds exactly this Grid-wrapped layout.
        /// </summary>
        protected RecordPreviewPage RecordPreviewPage
        {
            get
            {

                if (TabItem_RecordPreview == null)
                {
                    return null;
                }

                Grid grid = TabItem_RecordPreview.Content as Grid;
                foreach (UIElement use in grid.Children)
                {
                    if (use is RecordPreviewPage)
                    {
                        return (RecordPreviewPage)use;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Remove Tab_RecordPreview from <c>MainTabControl</c>
        /// </summary>
        private void Remove_TabItem_RecordPreview()
        {
            // The null check makes repeated calls harmless; clearing the reference afterwards
            // makes the RecordPreviewPage getter return null.
            if (TabItem_RecordPreview != null)
            {
                // Tab Remove
                TabControl_Main.Items.Remove(TabItem_RecordPreview);

                TabItem_RecordPreview = null;
            }
        }

        /// <summary>
        /// Add Tab_RecordPreview to <c>MainTabControl</c>
        /// </summary>
        private void Create_TabItem_RecordPreview()
        {
            //
            // create TabItem Header
            //

            // TabItem header
            TextBlock header = new TextBlock();
            // The header text comes from the language manager, so it follows the current UI
            // language when the tab is built.
            header.Text = MainLanguageManager["TabItemHeader_RecordPreview"];
            Grid.SetColumn(header, 0);
            Grid.SetRow(header, 0);

            // TabItem close button
            Button button = new Button();
            // The 16 by 16 close button uses the shared CloseTabButtonStyle resource; FindResource
            // throws if that key cannot be resolved.
            button.Width = 16d;
            button.Height = 16d;
            button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            button.Margin = new Thickness(3d, 0, 0, 0);
            button.Style = (Style)FindResource("CloseTabButtonStyle");
            // The handler ignores its sender and removes the tab through TabItem_RecordPreview, so
            // it closes whichever preview tab is tracked.
            button.Click += new RoutedEventHandler(Button_CloseRecordPreview_Click);
            Grid.SetColumn(button, 1);
            Grid.SetRow(button, 0);

            Grid grid_tbheader = new Grid();
            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = GridLength.Auto;
            grid_tbheader.ColumnDefinitions.Add(cd);
            cd = new ColumnDefinition();
            // A GridLength with GridUnitType.Auto ignores its numeric value, so this column sizes
            // to content just like the first.
            cd.Width = new GridLength(0, GridUnitType.Auto);
            grid_tbheader.ColumnDefinitions.Add(cd);

            grid_tbheader.Children.Add(header);
            grid_tbheader.Children.Add(button);

            // The page is wrapped in a Grid because the RecordPreviewPage getter expects the tab
            // content to be a Grid holding the page.
            RecordPreviewPage newPage = new RecordPreviewPage();

            Grid content = new Grid();
            content.Children.Add(newPage);

            //
            // create TabItem
            //
            TabItem item = new TabItem();
            item.Header = grid_tbheader;
            item.Content = content;

            // The reference is stored before the tab is added. The tab is not selected here.
            TabItem_RecordPreview = item;
            TabControl_Main.Items.Add(item);
        }

        /// <summary>
        /// Close Button Clicked Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_CloseRecordPreview_Click(object sender, RoutedEventArgs e)
        {
            this.Remove_TabItem_RecordPreview();
        }
        #endregion

        #region Recordchart Pages
        /// <summary>
        /// Every chart page built by CreateEmptyRecordChartPage is added here; both close paths
        /// remove the page again.
        /// </summary>
        protected ObservableCollection<LineChartPage> RecordCharts { get; private set; }
        /// <summary>
        /// Resets the real-time chart reference and replaces the chart collection; it must run
        /// before any chart page is created.
        /// </summary>
        private void InitializeLineCharts()
        {
            RealTimeRecordChart = null;
            RecordCharts = new ObservableCollection<LineChartPage>();
        }
        #region KeyPress/Paste/Drop Handling

        /// <summary>
        /// Parses text of one "Key=Value" pair per line. Keys are matched case-insensitively,
        /// unknown keys are ignored, and values are parsed with the current culture. Returns true
        /// only when a DateTime line parsed. Any malformed line or unparsable value returns false
        /// at once. Example: "Pressure=1.5\nFlow=2" sets pressure 1.5 and flow 2 but returns false,
        /// because no DateTime line was found.
        /// </summary>
        private static Boolean TryParseChartDragAndDropValue(String data, out DateTime dt,
            out Double? pressure, out Double? flow, out Double? temperature, out Double? pulse)
        {
            // Only a successfully parsed DateTime line sets this, and it alone decides the final
            // result.
            bool headerFound = false;
            dt = DateTime.MinValue;
            pressure = null;
            flow = null;
            temperature = null;
            pulse = null;

            // Splitting on both CR and LF with empty entries removed treats CRLF, LF and blank
            // lines alike.
            String[] lines = data.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            String[] parts;
            foreach (String line in lines)
            {
                // Empty parts are dropped, so "Flow=" yields one part and "a=b=c" yields three;
                // both fail the length check below.
                parts = line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2)
                {
                    return false;
                }
                // The third argument true makes the comparison ignore case, so "datetime" and
                // "DATETIME" both match.
                if (String.Compare(parts[0], "DateTime", true) == 0)
                {
                    // If a key appears twice, the later line overwrites the earlier value; this
                    // holds for every key.
                    if (DateTime.TryParse(parts[1], out dt))
                        headerFound = true;
                    else
                        return false;
                }
                else if (String.Compare(parts[0], "Pressure", true) == 0)
                {
                    Double val;
                    if (Double.TryParse(parts[1], out val))
                        pressure = val;
                    else
                        return false;
                }
                else if (String.Compare(parts[0], "Flow", true) == 0)
                {
                    Double val;
                    if (Double.TryParse(parts[1], out val))
                        flow = val;
                    else
                        return false;
                }
                else if (String.Compare(parts[0], "Temperature", true) == 0)
                {
                    Double val;
                    if (Double.TryParse(parts[1], out val))
                        temperature = val;
                    else
                        return false;
                }
                else if (String.Compare(parts[0], "Pulse", true) == 0)
                {
                    Double val;
                    if (Double.TryParse(parts[1], out val))
                        pulse = val;
                    else
                        return false;
                }
            }
            // The out values may already be filled when false is returned, so callers must check
            // the result before using them.
            return headerFound;
        }

        #endregion
        #region Recordchart Create

        /// <summary>
        /// Builds the tab header from the TabItemHeader_Chart format and the selected row's
        /// MesurementName. Throws UserException when no record row is selected.
        /// </summary>
        private LineChartPage CreateRecordChartPage()
        {
            System.Data.DataRow selectedRecord = this.GetSelectedRecordRow();
            if (selectedRecord == null)
                throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);

            return CreateRecordChartPage(String.Format(MainLanguageManager["TabItemHeader_Chart"], selectedRecord["MesurementName"]));
        }

        /// <summary>
        /// Reads the selected row again and throws the same UserException when none is selected,
        /// then builds the page for that row.
        /// </summary>
        private LineChartPage CreateRecordChartPage(string tabHeader)
        {
            System.Data.DataRow selectedRecord = this.GetSelectedRecordRow();
            if (selectedRecord == null)
                throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);

            return CreateRecordChartPage(selectedRecord, tabHeader);
        }

        /// <summary>
        /// Copies the given row into a new "Records" table with the standard record columns, so the
        /// chart gets a table of its own. The close button handler later disposes that table, so it
        /// must not be shared with the caller.
        /// </summary>
        private LineChartPage CreateRecordChartPage(System.Data.DataRow selectedRecordRow, string tabHeader)
        {
            if (selectedRecordRow == null)
            {
                throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);
            }


            LineChartPage newChartPage;
            System.Data.DataTable dt = new DataTable("Records");
            TELTAVIODataAdapter.InitRecordColums(dt);
            // DataTable.ImportRow copies the row's values into this table instead of moving the
            // row itself, so the source table keeps its row.
            dt.ImportRow(selectedRecordRow);

            // Creating the empty page also adds its tab, selects it and registers the page in
            // RecordCharts.
            newChartPage = CreateEmptyRecordChartPage(tabHeader);

            newChartPage.RecordSource = dt;
            newChartPage.ChartTitle = (String)selectedRecordRow["MesurementName"];

            return newChartPage;
        }

        /// <summary>
        /// Builds a chart page from the program settings (X-axis step count, logo path and logo
        /// size), hooks its close event, registers it and shows it in a new selected tab with a
        /// close button. The page returned has no RecordSource; each caller assigns one.
        /// </summary>
        private LineChartPage CreateEmptyRecordChartPage(String tabHeader)
        {
            LineChartPage newChartPage = new LineChartPage();
            newChartPage.XAxisStepCount = ProgramOptions.Settings.XAxisStepCount;
            newChartPage.DataAdapter = this.DataAdapter;
            newChartPage.MinHeight = 300;
            newChartPage.MinWidth = 300;
            newChartPage.LogoPath = this.ProgramOptions.Settings.DefaultLogo;
            newChartPage.LogoWidth = this.ProgramOptions.Settings.DefaultlogoSize.Width;
            newChartPage.LogoHeight = this.ProgramOptions.Settings.DefaultlogoSize.Height;

            // A close request raised by the chart reaches chartPage_CloseDiagramm.
            newChartPage.CloseDiagramm += new EventHandler(chartPage_CloseDiagramm);

            // The page is registered before its tab exists.
            this.RecordCharts.Add(newChartPage);

            Grid grid_header = new Grid();
            TextBlock tb_header = new TextBlock();
            Button bc_Close = new Button();

            tb_header.Text = tabHeader;
            Grid.SetColumn(tb_header, 0);
            Grid.SetRow(tb_header, 0);

            bc_Close.Width = 16d;
            bc_Close.Height = 16d;
            bc_Close.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            bc_Close.Margin = new Thickness(3d, 0, 0, 0);
            bc_Close.Style = (Style)FindResource("CloseTabButtonStyle");
            // The close button's handler finds the tab through the button's parent Grid, which
            // depends on the header layout built below.
            bc_Close.Click += new RoutedEventHandler(Button_CloseRecordChartPage_Click);
            Grid.SetColumn(bc_Close, 1);
            Grid.SetRow(bc_Close, 0);

            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = GridLength.Auto;
            grid_header.ColumnDefinitions.Add(cd);
            cd = new ColumnDefinition();
            cd.Width = new GridLength(0, GridUnitType.Auto);
            grid_header.ColumnDefinitions.Add(cd);
            grid_header.Children.Add(tb_header);
            grid_header.Children.Add(bc_Close);

            // Display Data Part
            TabItem tiSubRecord = new TabItem();
            tiSubRecord.Header = grid_header;
            tiSubRecord.Content = newChartPage;
            TabControl_Main.Items.Add(tiSubRecord);
            // Selecting the tab makes SelectedChart return this page at once; the menu tab is
            // switched to the chart options as well.
            TabControl_Main.SelectedItem = tiSubRecord;
            TabControl_Menu.SelectedItem = this.TabItem_Options_Chart; // Switch to Chart-Page

            return newChartPage;
        }

        /// <summary>
        /// Handles a close request from a LineChart: walks up the visual parents to the enclosing
        /// TabItem, releases a buffered G469 test held in the page's Tag, and removes the tab and
        /// the page from RecordCharts. Senders that are not a LineChart are ignored. This path
        /// handles G469 tests only, and the page keeps its DataAdapter and RecordSource.
        /// </summary>
        private void chartPage_CloseDiagramm(object sender, EventArgs e)
        {
            if (sender is LineChart)
            {
                LineChart chart = (LineChart)sender;
                FrameworkElement element = (FrameworkElement)chart.Parent;

                // Climbing stops at the first TabItem or at an element with no parent; in the
                // latter case nothing below runs.
                while (element.Parent != null && !(element is TabItem))
                {
                    element = (FrameworkElement)element.Parent;
                }

                if (element is TabItem)
                {
                    TabItem tab = (TabItem)element;
                    LineChartPage page = (LineChartPage)tab.Content;
                    if (page.Tag is G469Test)
                    {
                        G469Test test = (G469Test)page.Tag;
                        // G469RemoveTest runs only when the test is still buffered under its
                        // RecordID, so a second close finds nothing to remove.
                        if (BufferedG469Test.ContainsKey(test.RecordID))
                        {
                            G469RemoveTest(test);
                        }
                    }

                    TabControl_Main.Items.Remove(tab);
                    RecordCharts.Remove(page);
                }
            }
        }

        /// <summary>
        /// Handles the close button built by CreateEmptyRecordChartPage: button, then header Grid,
        /// then TabItem. It releases a buffered G469 or W400_2 test from the page's Tag, removes
        /// the tab and the page from RecordCharts, detaches the data adapter and disposes the
        /// page's record table. Any exception is shown to the user instead of propagating.
        /// </summary>
        private void Button_CloseRecordChartPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button cbt = (Button)sender;
                if (cbt.Parent is Grid)
                {
                    Grid grid = (Grid)cbt.Parent;// grid_tbheader
                    if (grid.Parent is TabItem)
                    {
                        TabItem tab = (TabItem)grid.Parent;
                        LineChartPage page = (LineChartPage)tab.Content;
                        if (page.Tag is G469Test)
                        {
                            G469Test test = (G469Test)page.Tag;
                            if (BufferedG469Test.ContainsKey(test.RecordID))
                            {
                                G469RemoveTest(test);
                            }
                        }
                        if (page.Tag is W400_2Test)
                        {
                            W400_2Test test = (W400_2Test)page.Tag;
                            // RecordID is cast to ulong to match the key type of BufferedW400Test.
                            if (BufferedW400Test.ContainsKey((ulong)test.RecordID))
                            {
                                W400RemoveTest(test);
                            }
                        }
                        TabControl_Main.Items.Remove(tab);
                        RecordCharts.Remove(page);
                        page.DataAdapter = null;

                        // RecordSource is cleared before Dispose, so the page no longer refers to
                        // the table when it is disposed.
                        if (page.RecordSource != null)
                        {
                            DataTable dt = page.RecordSource;
                            page.RecordSource = null;
                            dt.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion
        /// <summary>
        /// Returns the selected tab's page only when that tab's content is a LineChartPage. For the
        /// preview tab, whose content is a Grid, or when nothing is selected, it returns null.
        /// </summary>
        protected LineChartPage SelectedChart
        {
            get
            {
                LineChartPage chart = null;

                if (this.TabControl_Main.SelectedItem is TabItem &&
                    ((TabItem)this.TabControl_Main.SelectedItem).Content is LineChartPage
                   )
                {
                    chart = (LineChartPage)((TabItem)this.TabControl_Main.SelectedItem).Content;
                }

                return chart;
            }
        }

        /// <summary>
        /// Holds the one chart used for online measuring. CreateRealTimeRecordChart sets it and
        /// EndRealTimeRecord clears it.
        /// </summary>
        protected LineChartPage RealTimeRecordChart { get; private set; }

        /// <summary>
        /// Creates the real-time chart only when none exists; otherwise it logs a programming error
        /// and leaves the existing chart alone. The new chart gets a one-row record table in
        /// OnlineMeasuring mode.
        /// </summary>
        private void CreateRealTimeRecordChart()
        {
            if (RealTimeRecordChart != null)
            {
                UserMessages.ErrorLog("Programming", "[MainWindow] CreateRealTimeRecordChart() aufgerufen und RealTimeRecordChart!=null");
            }
            else
            {
                LineChartPage newChartPage;
                System.Data.DataTable dt = new DataTable("Records");
                TELTAVIODataAdapter.InitRecordColums(dt);
                DataRow rowNewChartPage = dt.NewRow();
                // Both ID columns get the same fixed value, UInt32.MaxValue - 1, rather than the
                // ID of a stored record.
                rowNewChartPage["Record_ID"] = UInt32.MaxValue - 1;
                rowNewChartPage["Interval"] = RealTimeMeasurement_Interval;
                // The measure count and the input mask start at zero, because no samples have
                // arrived yet.
                rowNewChartPage["MeasureCount"] = (UInt32)0;
                rowNewChartPage["MeasureInputs"] = (int)0;
                rowNewChartPage["MesurementName"] = TextBox_RTMC_Measurename.Text;
                // DateTime.Now is read twice, so StopTime is one minute after a start time read a
                // moment earlier.
                rowNewChartPage["StartTime"] = DateTime.Now;
                rowNewChartPage["StopTime"] = DateTime.Now.AddMinutes(1);
                rowNewChartPage["DataLoggerInfoID"] = UInt32.MaxValue - 1;
                dt.Rows.Add(rowNewChartPage);
                // The tab header is the real-time header text, not the record name, and ChartTitle
                // is not set here.
                newChartPage = this.CreateEmptyRecordChartPage(MainLanguageManager["Header_RealTimeMeasureControl"]);
                // The mode is set before RecordSource is assigned, so the page already has it when
                // the table arrives.
                newChartPage.DataSourceMode = LineChartMode.OnlineMeasuring;
                newChartPage.RecordSource = dt;
                RealTimeRecordChart = newChartPage;
            }
        }

        /// <summary>
        /// Only drops the reference: the chart's tab stays open and the page stays in RecordCharts
        /// until the user closes it.
        /// </summary>
        private void EndRealTimeRecord()
        {
            RealTimeRecordChart = null;
        }

        #endregion
        #region Loading Thread Events
        /// <summary>
        /// Forwards progress values to the progress display. Dispatcher.Invoke is synchronous, so a
        /// worker thread that raises this event waits until the UI thread has handled it.
        /// </summary>
        private void action_DownloadRecordInfo_Processing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    this.SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ProcessStateEventHandler(action_DownloadRecordInfo_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Fehler bei der Datenverarbeirung. \r\n(0001)", ex);
            }
        }

        /// <summary>
        /// Begin sequence: lock the connection ping, start the progress display, then lock the
        /// user. The End handler undoes the same steps.
        /// </summary>
        private void action_DownloadRecordInfo_BeginProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Lock();
                    this.BeginProgressState(string.Empty);
                    LookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(action_DownloadRecordInfo_BeginProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Fehler bei der Datenverarbeirung. \r\n(0001)", ex);
            }
        }

        /// <summary>
        /// Unlocks the connection ping and the user, then shows the downloaded record list in the
        /// preview page even when the download failed, so partial results remain visible.
        /// </summary>
        private void action_DownloadRecordInfo_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Unlock();
                    this.EndProgressState(string.Empty);
                    this.RecordPreviewPage.DataSource = action_DownloadRecordInfo.RecordsTable;
                    this.UnlookUser();

                    // A failure with rows present counts as an incomplete download and is reported
                    // with the last exception; a failure with a null or empty table shows no
                    // message.
                    if (!action_DownloadRecordInfo.IsSuccess)
                    {
                        if (action_DownloadRecordInfo.RecordsTable != null
                            && action_DownloadRecordInfo.RecordsTable.Rows.Count > 0)
                        {
                            // incomplete download
                            UserMessages.ShowSystemError(
                                MainLanguageManager["ErrMsg_RecordDownloadIncomplete"],
                                action_DownloadRecordInfo.LastException);
                        }
                        else
                        {
                            // Noch keine Aufzeichnungen vorhanden
                        }
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(action_DownloadRecordInfo_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError("Fehler bei der Datenverarbeirung. \r\n(0001)", ex);
            }
        }

        /// <summary>
        /// Same dispatcher pattern as the other Processing handlers; here errors are shown without
        /// an extra message text.
        /// </summary>
        private void action_DownloadOptions_Processing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    this.SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ProcessStateEventHandler(action_DownloadOptions_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void action_DownloadOptions_BeginProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Lock();
                    this.BeginProgressState(string.Empty);
                    LookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(action_DownloadOptions_BeginProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// On success, copies the device options from the Results dictionary into the settings
        /// controls and expands the main expander; on failure, shows the load error. The user is
        /// unlocked in both cases.
        /// </summary>
        private void action_DownloadOptions_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Unlock();
                    this.EndProgressState(string.Empty);

                    if (action_DownloadOptions.IsSuccess)
                    {
                        TextBox_DeviceName.Text = (string)action_DownloadOptions.Results["DeviceName"];
                        TextBox_Company.Text = (string)action_DownloadOptions.Results["Company"];
                        TextBox_Street.Text = (string)action_DownloadOptions.Results["Street"];
                        TextBox_Location.Text = (string)action_DownloadOptions.Results["Location"];
                        TextBox_ZipCode.Text = (string)action_DownloadOptions.Results["Executer"];
                        TextBox_Phone.Text = (string)action_DownloadOptions.Results["Phone"];
                        Slider_LCD_Options_Brighness.Value = (double)action_DownloadOptions.Results["Brightness"];
                        Slider_LCD_Options_Contrast.Value = (double)action_DownloadOptions.Results["Contrast"];
                        TextBox_LightingTime.Value = Convert.ToDouble(action_DownloadOptions.Results["LightingTime"]) as double?;

                        // DateTime is the only key checked for presence before it is read; every
                        // other key is read directly.
                        if (action_DownloadOptions.Results.ContainsKey("DateTime"))
                        {
                            // Fill Date/Time Picker Controls
                            TELTAVIODateTime datetime = (TELTAVIODateTime)action_DownloadOptions.Results["DateTime"];
                            // The device year is added to 2000 to get the calendar year, so a
                            // stored year of 24 gives 2024.
                            DatePicker_Manually_Date.SelectedDate = new DateTime(
                                    datetime.Year + 2000,
                                    datetime.Month,
                                    datetime.Day);
                            TimePicker_Manually_Time.SelectedTime = TELTAVIODateTime.ConvertToDateTime(datetime);
                        }

                        // The expander is opened only after a successful load, so the filled
                        // fields become visible.
                        if (!Expander_Main.IsExpanded)
                        {
                            Expander_Main.IsExpanded = true;
                        }
                    }
                    else
                    {
                        UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_Load_Customer_Properties"]);
                    }
                    this.UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(action_DownloadOptions_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void action_UploadOptions_Processing(object sender, ProcessStateEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    this.SetProgressState(string.Empty, args.State);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ProcessStateEventHandler(action_UploadOptions_Processing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void action_UploadOptions_BeginProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Lock();
                    this.BeginProgressState(string.Empty);
                    LookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(action_UploadOptions_BeginProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Unlocks and ends the progress display before checking the result, so the UI is released
        /// even when the upload failed.
        /// </summary>
        private void action_UploadOptions_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Unlock();
                    this.EndProgressState(string.Empty);

                    // The upload's own result decides whether to report an error.
                    if (!action_UploadOptions.IsSuccess)
                    {
                        UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_Save_Customer_Properties"]);
                    }

                    this.UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(action_UploadOptions_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Starts a download of measurements: progress display, ping lock and user lock, then stops
        /// and discards any running ProgressStateViewerThread and starts a new one on the
        /// ProgressState from the event args.
        /// </summary>
        private void action_DownloadMeasurements_BeginProcessingEx(object sender, BeginProcessEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    this.BeginProgressState(string.Empty);
                    Action_ConnectionPing_Lock();
                    this.LookUser();
                    if (this.pProgressStateViewerThread != null)
                    {
                        if (this.pProgressStateViewerThread.IsRunning)
                        {
                            this.pProgressStateViewerThread.Stop();
                        }
                        this.pProgressStateViewerThread = null;
                    }
                    this.pProgressStateViewerThread = new ProgressStateViewerThread(this);
                    this.pProgressStateViewerThread.Start(args.ProgressState);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new BeginProcessEventHandler(action_DownloadMeasurements_BeginProcessingEx), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Finishes a measurement download. It stops the progress viewer and reports incomplete
        /// records. It opens a chart for each stored record whose MeasureCount is below
        /// ChartMeasurementCountThreshold, and shows an info message for each larger one. For a
        /// HyDatLog it adds the records' TotalFlow values to the persisted running total. The
        /// logger info is then refreshed and the user unlocked, whatever the result.
        /// </summary>
        private void action_DownloadMeasurements_EndProcessing(object sender, EventArgs args)
        {
            try
            {
                // Local total for this download only; it is added to TotalFlowSum once, after the
                // loop.
                float flowSum = 0;
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Unlock();
                    this.EndProgressState(string.Empty);

                    if (this.pProgressStateViewerThread != null)
                    {
                        if (this.pProgressStateViewerThread.IsRunning)
                        {
                            this.pProgressStateViewerThread.Stop();
                        }
                        this.pProgressStateViewerThread = null;
                    }

                    if (this.action_DownloadMeasurements.IsSuccess)
                    {
                        if (this.action_DownloadMeasurements.StoredRecordIDs != null
                             && this.action_DownloadMeasurements.StoredRecordIDs.Length > 0)
                        {
                            if (this.action_DownloadMeasurements.IncompleteDownloads.Count != 0)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.Append(MainLanguageManager["Error_Msg_IncompleteDownloadDetail"]);
                                foreach (IncompleateDownloadException idEx in this.action_DownloadMeasurements.IncompleteDownloads)
                                {
                                    // Each incomplete record adds one formatted line with its
                                    // index, the count received and the count expected.
                                    sb.AppendFormat(MainLanguageManager["IncompleteDownloadLine"], idEx.RecordIndex, idEx.ActualCount, idEx.TargetCount);
                                }
                                SK.UserMessage.UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_IncompleteDownload"], sb.ToString());
                            }

                            UInt32 recordId;

                            foreach (UInt64 rid in this.action_DownloadMeasurements.StoredRecordIDs)
                            {
                                // IDs are narrowed to UInt32 because SelectOneRecord takes that
                                // type.
                                recordId = (UInt32)rid;

                                System.Data.DataRow row = this.DataAdapter.SelectOneRecord(recordId);
                                if (row != null)
                                {
                                    // Large records get no chart; the user is only told the
                                    // download finished, once for each such record.
                                    if ((UInt64)row["MeasureCount"] < ChartMeasurementCountThreshold)
                                    {
                                        String tabHeader = String.Format(MainLanguageManager["TabItemHeader_Chart"], row["MesurementName"]);
                                        CreateRecordChartPage(row, tabHeader);
                                    }
                                    else
                                    {
                                        SK.UserMessage.UserMessages.ShowInfo(MainLanguageManager["Info_Downlod_Finish"]);
                                    }
                                }
                                // A record not found in the database adds nothing to the total.
                                if(row != null && this.DataLoggerDevice is HyDatLog)
                                {
                                    // For a HyDatLog device, the total of each found row is
                                    // summed. DBNull totals are skipped.
                                    if (!(row["TotalFlow"] is System.DBNull))
                                    {
                                        flowSum += (float)row["TotalFlow"];
                                    }
                                }
                            }
                            // For a HyDatLog the options are saved after every successful download
                            // that stored records, even when the added total is 0.
                            if (this.DataLoggerDevice is HyDatLog)
                            {
                                this.TotalFlowSum += flowSum;
                                this.programOptions.Settings.CurrentTotalFlowSum = TotalFlowSum;
                                this.ProgramOptions.Save(ProgramInfo.UserProgramOptionPath);
                            }
                        }
                        else
                        {
                            SK.UserMessage.UserMessages.ShowInfo(MainLanguageManager["Info_Downlod_Finish"]);
                        }
                    }
                    else
                    {
                        if (this.action_DownloadMeasurements.LastException != null)
                        {
                            UserMessages.ShowSystemError(
                                MainLanguageManager["Error_Msg_DownloadMeasurements"],
                                action_DownloadMeasurements.LastException);
                        }
                        else
                        {
                            UserMessages.ShowSystemError(MainLanguageManager["Error_Msg_DownloadMeasurements"]);
                        }
                    }

                    // Runs after success and failure alike, so the logger's record information
                    // matches what is stored on the device.
                    this.RefreshDataLoggerInfo();
                    this.UnlookUser();
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(action_DownloadMeasurements_EndProcessing), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Same start sequence as the full measurement download, but it locks the ping before
        /// starting the progress display and records Debug_DownloadStartTime when it runs on the UI
        /// thread.
        /// </summary>
        private void action_DownloadSelectedMeasurements_BeginProcessingEx(object sender, BeginProcessEventArgs args)
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    Action_ConnectionPing_Lock();
                    this.BeginProgressState(string.Empty);
                    LookUser();
                    Debug_DownloadStartTime = DateTime.Now;

                    if (this.pProgressStateViewerThread != null)
                    {
                        if (this.pProgressStateViewerThread.IsRunning)
                        {
                            this.pProgressStateViewerThread.Stop();
                        }
                        this.pProgressStateViewerThread = null;
                    }
                    this.pProgressStateViewerThread = new ProgressStateViewerThread(this);
                    this.pProgressStateViewerThread.Start(args.ProgressState);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new BeginProcessEventHandler(action_DownloadSelectedMeasurements_BeginProcessingEx), sender, args);
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }
        #endregion
        }
}
