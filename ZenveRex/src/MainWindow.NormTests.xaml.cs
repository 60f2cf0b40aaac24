/*
 * Handles this part of the main window: debug sample-data insertion, the running total-flow
 * counter, the G469 test workflow and the W400_2 result properties. StartG469Test checks the
 * selected record, builds a G469Test with default values, stores it in BufferedG469Test and shows
 * the G469 tab. After that, the selection and value-changed handlers recompute the power volume
 * and phase times through RefreshGuiG469TestType and RefreshG469Logic. UseAllG469Inputs copies the
 * GUI fields back into ActualG469Test, so checking, printing and writing settings each call it
 * first. G469RemoveTest writes the inputs into programOptions.Settings and then drops the test and
 * its tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using SK.UserMessage;
using TELTAVIO.Gui;
using DataHandler=ZenveRex.NormTests.W400_2.W400_2Test;
using System.Windows.Markup;
using ZenveRex;
using PELBEZA.ProgressInterface;
using TLM;
using System.Data;
using ZenveRex.Converter;
using ZenveRex.NormTests;
using NormTests = ZenveRex.NormTests;
using System.Xaml;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using TELTAVIO.Devices;



namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Debug
        /// <summary>
        /// Inserts sample data in stages: five PreDatLog loggers with four records each and growing
        /// measurement series, then the same for five HyDatLog loggers. Each stage has its own try,
        /// so a failing stage shows its error and the later stages continue with whatever IDs were
        /// collected so far.
        /// </summary>
        private void Button_Debug_InsertTestData_Click(object sender, RoutedEventArgs e)
        {
            // One Random instance serves every random value in the HyDatLog record stage.
            Random rand = new Random();

            try
            {
                // The finally at the end re-enables the button even when an exception escapes the
                // inner stages.
                Button_Debug_InsertTestData.IsEnabled = false;

                List<ulong> loggers = new List<ulong>();
                List<ulong> measurements = new List<ulong>();
                // measureNumber is never reset, so record names continue across both device types:
                // "Messung 0" to "Messung 39" when all 40 inserts succeed.
                int measureNumber = 0;

                try
                {
                    // Serial numbers run 200000 to 200004, passed as strings.
                    int snr = 200000;

                    for (int i = 0; i < 5; i++)
                    {
                        // The returned ID is the key that the record stage attaches its records
                        // to.
                        ulong loggerID = DataAdapter.InsertDataLoggerInfo(snr.ToString(), "PreDatLog " + i, "Example GmbH", "Beispielweg 1", "12345", "Musterstadt", "0000000/000000", "PDL", new Version(2, 0, 0, 0));
                        loggers.Add(loggerID);
                        snr++;
                    }
                }
                catch (Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }

                long startTicks;

                try
                {
                    // DateTime ticks are 100 ns units. Each record spans 30000 ticks (3 ms), and
                    // the next one starts 3000 ticks (0.3 ms) later, so consecutive records
                    // overlap.
                    startTicks = DateTime.Now.Ticks;

                    for (int j = 0; j < loggers.Count; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // The arguments 5000, 1 and null are passed unchanged for every
                            // PreDatLog record.
                            ulong measurementID = DataAdapter.InsertRecord(loggers[j], "Messung " + measureNumber++, new DateTime(startTicks), new DateTime(startTicks + 30000), 5000, 1, null);
                            measurements.Add(measurementID);
                            startTicks += 3000;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }

                try
                {
                    startTicks = DateTime.Now.Ticks;
                    float flow = 0.01F;
                    float press1 = 30;
                    uint time1 = 100;

                    // The record at index i1 gets 10 + 5·i1 rows: 10 for the first, 15 for the
                    // second, 105 for the twentieth, 1150 in all for 20 records.
                    for (ulong i1 = 0; i1 < (ulong)measurements.Count; i1++)
                    {
                        // i2 restarts at 0 for each record and is passed as the first argument of
                        // each row.
                        for (ulong i2 = 0; i2 < 10 + i1 * 5; i2++)
                        {
                            DataAdapter.InsertPreDatLogMeasurement(i2, measurements[(int)i1], new DateTime(startTicks), flow, press1, time1);
                            startTicks += 3000;
                            // flow, press1 and time1 are not reset per record, so the values keep
                            // rising across all records: the first row of the second record
                            // continues from where the first record's tenth row left off.
                            flow += 0.01F;
                            press1 += 0.01F;
                            time1 += 10;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }

                // Clearing the lists means the HyDatLog stages use only their own IDs;
                // measureNumber keeps counting.
                loggers.Clear();
                measurements.Clear();

                try
                {
                    // The same serial numbers 200000 to 200004 are used again, this time for the
                    // HyDatLog loggers.
                    int snr = 200000;

                    for (int i = 0; i < 5; i++)
                    {
                        ulong loggerID = DataAdapter.InsertDataLoggerInfo(snr.ToString(), "HyDatLog " + i, "Example GmbH", "Beispielweg 1", "12345", "Musterstadt", "0000000/000000", "HyDatLog", new Version(2, 0, 0, 0));
                        loggers.Add(loggerID);
                        snr++;
                    }
                }
                catch (Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }

                try
                {
                    startTicks = DateTime.Now.Ticks;

                    for (int j = 0; j < loggers.Count; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Random.Next excludes its upper bound, so rand1 lies in 100..999 and
                            // the other value in 1000..7999. rand1 is passed as the last argument
                            // as a float.
                            UInt32 rand1 = (UInt32)rand.Next(100, 1000);
                            ulong measurementID = DataAdapter.InsertRecord(loggers[j], "Messung " + measureNumber++, new DateTime(startTicks), new DateTime(startTicks + 30000),
                                (uint)rand.Next(1000, 8000), 1, (float)rand1);
                            measurements.Add(measurementID);
                            startTicks += 3000;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }

                try
                {
                    // The timestamps restart at the current time rather than continuing from the
                    // PreDatLog rows.
                    startTicks = DateTime.Now.Ticks;
                    float Flow = 0.01F;
                    float p1RawValue = 30;

                    for (ulong i1 = 0; i1 < (ulong)measurements.Count; i1++)
                    {
                        for (ulong i2 = 0; i2 < 10 + i1 * 5; i2++)
                        {
                            // Flow and p1RawValue rise by 0.01 per row across all records; the
                            // last two arguments are always null here.
                            DataAdapter.InsertHyDatLogMeasurement(i2, measurements[(int)i1], new DateTime(startTicks), Flow, p1RawValue, null, null);
                            startTicks += 3000;
                            Flow += 0.01F;
                            p1RawValue += 0.01F;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }

                // Runs even when some stages failed, because their exceptions were caught above.
                RefreshDataLoggerInfo();
            }
            finally
            {
                Button_Debug_InsertTestData.IsEnabled = true;
            }
        }
        

        /// <summary>
        /// Sets the counter to zero, mirrors it into the settings and saves them to the user option
        /// path; errors are shown, not rethrown.
        /// </summary>
        private void Button_TotalFlowSum_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TotalFlowSum = 0;
                programOptions.Settings.CurrentTotalFlowSum = TotalFlowSum;
                this.ProgramOptions.Save(ProgramInfo.UserProgramOptionPath);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Adds the TotalFlow of every record of the selected logger within the date filter to
        /// TotalFlowSum. It returns silently when no logger is selected or the device type is not
        /// "HyDatLog" (case-insensitive).
        /// </summary>
        private void MenuItem_SumTotalFlow_Click(object sender, RoutedEventArgs e)
        {
            DataTable table = null;
            float value = 0;

            try
            {
                ulong? loggerID = GetSelectedDataLoggerInfoID();
                if (!loggerID.HasValue)
                    return;

                if (string.Compare(GetSelectedDataLoggerDeviceType(), "HyDatLog", true) != 0)
                    return;

                table = new DataTable();
                // If either date picker has no date, SelectedDate.Value throws
                // InvalidOperationException, which lands in the catch below.
                DataAdapter.FillRecords(table, loggerID.Value, DatePicker_Filter_From.SelectedDate.Value, DatePicker_Filter_To.SelectedDate.Value);

                foreach (DataRow row in table.Rows)
                {
                    // Records without a total (DBNull) are skipped.
                    if (!(row["TotalFlow"] is DBNull))
                    {
                        // The unboxing cast succeeds only if the column holds a Single; any other
                        // boxed type throws InvalidCastException. Example: rows with 1.5 and 2.5
                        // give value 4.
                        value += (float)row["TotalFlow"];
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
            finally
            {
                // This runs in finally, so a partial sum gathered before an exception is still
                // added and saved. A sum of exactly 0 skips the save entirely.
                if (value != 0)
                {
                    TotalFlowSum += value;
                    programOptions.Settings.CurrentTotalFlowSum = TotalFlowSum;
                    this.ProgramOptions.Save(ProgramInfo.UserProgramOptionPath);
                }

                // The table is disposed on every path, including the early returns above, which
                // leave it null.
                if (table != null)
                {
                    table.Dispose();
                    table = null;
                }
            }
        }
        #endregion

        #region NormTests.G469 (Kanaldichtigkeitstest)
        /// <summary>
        /// A null value means no logo: the reset menu item sets it to null, and UseAllG469Inputs
        /// copies it unchanged into the test header.
        /// </summary>
        public Uri G469LogoPath
        {
            get { return (Uri)GetValue(G469LogoPath_Property); }
            private set { SetValue(G469LogoPath_Property, value); }
        }

        /// <summary>
        /// Null whenever no G469 test is open; RefreshG469Logic and G496_UpdateProgramSettings
        /// check for this.
        /// </summary>
        public NormTests.G469.G469Test ActualG469Test
        {
            get { return (NormTests.G469.G469Test)GetValue(ActualG469Test_Property); }
            private set { SetValue(ActualG469Test_Property, value); }
        }

        /// <summary>
        /// Read-only from outside; the private setter writes the backing dependency property.
        /// </summary>
        public float G469_TestLength
        {
            get { return (float)GetValue(G469_TestLength_Property); }
            private set { SetValue(G469_TestLength_Property, value); }
        }

        /// <summary>
        /// Opens a G469 test for the selected record in four guarded stages. If validation or test
        /// creation fails, the method shows the error and returns before any tab is added. Failures
        /// in the GUI initialisation or tab stages are only shown, and the method continues.
        /// </summary>
        private void StartG469Test()
        {
            ulong? recordID;
            LineChartPage page = null;
            DataRow selectedRow = null;
            DataRow selectedDeviceRow = null;

            try
            {
                recordID = GetSelectedRecordID();
                selectedRow = GetSelectedRecordRow();
                selectedDeviceRow = GetSelectedDataLoggerInfoRow();

                // A record row, a logger row and a record ID are all required; the UserException
                // is shown through the catch below.
                if (selectedRow == null || selectedDeviceRow == null || !recordID.HasValue)
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelected"]);

                bool hp, hdp, ces, h, tig, fdp;
                // Only the hp flag is evaluated; the other five outputs are ignored here.
                DataAdapter.HasMeasurements(recordID.Value, out hp, out hdp, out ces, out h, out tig, out fdp);

                if (!hp)
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoPreassureForG469Test"]);

                //Konfiguration defaultwerte einstellen
                if (!string.IsNullOrEmpty(ProgramOptions.Settings.DefaultLogoPath))
                    G469LogoPath = new Uri(ProgramOptions.Settings.DefaultLogoPath);

                NumericTextBox_G469LogoWidth.Value = ProgramOptions.Settings.DefaultlogoSize.Width;
                NumericTextBox_G469LogoHeight.Value = ProgramOptions.Settings.DefaultlogoSize.Height;
                TextBox_G469_Address1.Text = ProgramOptions.Settings.DefaultReportAddress1;
                TextBox_G469_Address2.Text = ProgramOptions.Settings.DefaultReportAddress2;

                //Bereits durchgeführte Messungen der Ergebnis-Chart hinzufügen
                RecordLineState rls = new RecordLineState(recordID.Value, true, false, false, false, false, false);
                // The header is filled from the record row's "MesurementName" column.
                page = CreateRecordChartPage(string.Format(MainLanguageManager["Header_Chart_G469Test"], selectedRow["MesurementName"]));
                page.SetLineEnabledState((byte)RecordLineType.PresDiff, rls);
                page.EnabledTimeDrageAndDrop();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
                return;
            }

            //Test-Object erstellen
            try
            {
                // A new test object is created on every call, with the starting values MainPipe,
                // diameter 63 and test length 51, and the measurement window taken from the record
                // row.
                ActualG469Test = new NormTests.G469.G469Test();

                ActualG469Test.RecordID = recordID.Value;
                ActualG469Test.SelectedTestType = NormTests.G469.G469TestType.MainPipe;
                ActualG469Test.SelectedPipeDiameter = 63;
                ActualG469Test.SelectedTestLength = 51;
                ActualG469Test.MeassureBegin = (DateTime)selectedRow["StartTime"];
                ActualG469Test.MeassureEnd = (DateTime)selectedRow["StopTime"];
                // Must run after MeassureBegin and MeassureEnd are set, because the phase start
                // times are computed from MeassureBegin.
                SetG469AutoTestTimeLogic();

                //globale Einstellungen übernehmen
                if (programOptions.Settings.G469 != null)
                {
                    // The stored G469 settings replace the defaults in both the test object and
                    // the text fields.
                    ActualG469Test.TestLocation = programOptions.Settings.G469.Location;
                    ActualG469Test.Street = programOptions.Settings.G469.Street;
                    ActualG469Test.Company = programOptions.Settings.G469.Company;
                    ActualG469Test.ExecuterName = programOptions.Settings.G469.Executer;
                    ActualG469Test.OrderNumber = programOptions.Settings.G469.OrderNumber;
                    ActualG469Test.HeadLine_Address1 = programOptions.Settings.G469.Address1;
                    ActualG469Test.HeadLine_Address2 = programOptions.Settings.G469.Address2;
                    ActualG469Test.HeadLine_LogoSize = programOptions.Settings.G469.LogoSize;

                    try
                    {
                        // An empty path means no logo. An invalid absolute path makes the Uri
                        // constructor throw; catching it here lets the remaining fields still be
                        // applied.
                        if (string.IsNullOrEmpty(programOptions.Settings.G469.LogoPath))
                            ActualG469Test.HeadLine_LogoPath = null;
                        else
                            ActualG469Test.HeadLine_LogoPath = new Uri(programOptions.Settings.G469.LogoPath, UriKind.Absolute);
                    }
                    catch (Exception ex)
                    {
                        UserMessages.ShowSystemError(ex);
                    }

                    // Without a stored logo, G469LogoPath keeps the default logo set earlier.
                    if (ActualG469Test.HeadLine_LogoPath != null)
                        G469LogoPath = ActualG469Test.HeadLine_LogoPath;
                    NumericTextBox_G469LogoWidth.Value = ActualG469Test.HeadLine_LogoSize.Width;
                    NumericTextBox_G469LogoHeight.Value = ActualG469Test.HeadLine_LogoSize.Height;
                    TextBox_G469_Address1.Text = ActualG469Test.HeadLine_Address1;
                    TextBox_G469_Address2.Text = ActualG469Test.HeadLine_Address2;
                    TextBox_G469_TestLocation.Text = ActualG469Test.TestLocation;
                    TextBox_G469_Street.Text = ActualG469Test.Street;
                    TextBox_G469_Company.Text = ActualG469Test.Company;
                    TextBox_G469_ExecuterName.Text = ActualG469Test.ExecuterName;
                    TextBox_G469_OrderNumber.Text = ActualG469Test.OrderNumber;
                }

                ActualG469Test.Chart = page.MainChart;
                // A test opened again for the same record replaces the buffered one.
                BufferedG469Test[recordID.Value] = ActualG469Test;

                // The Tag links the chart page back to its test object.
                page.Tag = ActualG469Test;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
                return;
            }

            //gui initialisieren
            try
            {
                // When this changes the selection, ComboBox_SelectedTestData_SelectionChanged
                // fires, which fills the diameter list and recomputes the values.
                ComboBox_SelectedTestData.SelectedValue = NormTests.G469.G469Test.TestTypes[0];
                DateTimePicker_G469_TestDate.Value = DateTime.Now;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }

            //Tab-Add und -Select
            try
            {
                // The tab is added only once, so a repeated start just selects it again.
                if (!TabControl_Operations.Items.Contains(TabItem_G469))
                    TabControl_Operations.Items.Add(TabItem_G469);

                TabControl_Operations.SelectedItem = TabItem_G469;
                Expander_Main.IsExpanded = true;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Settings must be written back first: G496_UpdateProgramSettings does nothing once
        /// ActualG469Test is null. It reads ActualG469Test, not the test argument.
        /// </summary>
        private void G469RemoveTest(NormTests.G469.G469Test test)
        {
            G496_UpdateProgramSettings();
            BufferedG469Test.Remove(test.RecordID);

            if (TabControl_Operations.Items.Contains(TabItem_G469))
                TabControl_Operations.Items.Remove(TabItem_G469);

            ActualG469Test = null;
        }

        /// <summary>
        /// Rebuilds the diameter choices from the current test. Each item keeps the raw float in
        /// Tag for RefreshG469Logic, and shows it as text formatted by the Converter_SingleTime
        /// resource with " mm" as the parameter.
        /// </summary>
        private void RefreshGuiG469TestType()
        {
            IValueConverter conv = (IValueConverter)Resources["Converter_SingleTime"];
            ComboBox_PipeDiameters.Items.Clear();

            foreach (var item in ActualG469Test.PipeDiameters)
            {
                float diameter = item;
                ComboBoxItem newitem = new ComboBoxItem();
                newitem.Content = conv.Convert(diameter, typeof(float), " mm", null);
                newitem.Tag = diameter;
                ComboBox_PipeDiameters.Items.Add(newitem);
            }

            // The first diameter is selected only when nothing is selected, so an existing
            // selection index is kept.
            if (ComboBox_PipeDiameters.Items.Count > 0 && ComboBox_PipeDiameters.SelectedIndex == -1)
                ComboBox_PipeDiameters.SelectedIndex = 0;
        }

        /// <summary>
        /// Pushes the selected diameter and test length into the test, then recomputes the power
        /// volume and the three phase durations. The power-volume field is visible only for
        /// MainPipe.
        /// </summary>
        private void RefreshG469Logic()
        {
            if (ActualG469Test == null)
                return;

            SingleRangePConverter rangeConverter = new SingleRangePConverter();
            SingleMinuteConverter minuteConverter = new SingleMinuteConverter();

            if (ActualG469Test.SelectedTestType == NormTests.G469.G469TestType.MainPipe)
            {
                TextBlock_G469_PowerVolume.Visibility = Visibility.Visible;
                TextBox_G469_PowerVolume.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_G469_PowerVolume.Visibility = Visibility.Collapsed;
                TextBox_G469_PowerVolume.Visibility = Visibility.Collapsed;
            }

            if (ComboBox_PipeDiameters.SelectedIndex >= 0)
            {
                ComboBoxItem cbi = (ComboBoxItem)ComboBox_PipeDiameters.SelectedItem;
                // The unboxing relies on the float stored in Tag by RefreshGuiG469TestType.
                float value = (float)cbi.Tag;
                if (ActualG469Test.SelectedPipeDiameter != value)
                    ActualG469Test.SelectedPipeDiameter = value;
            }

            // An empty length box makes Value.Value throw; the calling handlers log the exception
            // instead of showing it.
            ActualG469Test.SelectedTestLength = (float)NumericTextBox_G469_TestLength.Value.Value;

            NormTests.SingleRange powerV = ActualG469Test.GetPowerVolume();
            // A null range clears the field; otherwise it shows the converted range followed by "
            // m³".
            if (powerV == null)
                TextBox_G469_PowerVolume.Text = string.Empty;
            else
                TextBox_G469_PowerVolume.Text = ((string)rangeConverter.Convert(powerV, typeof(string), null, null)) + " m³";

            float strengthTestTime, contractionTime, leakTestingTime;
            // The durations are in minutes, as the AddMinutes calls in SetG469AutoTestTimeLogic
            // show.
            ActualG469Test.GetTestTimes(out strengthTestTime, out contractionTime, out leakTestingTime);
            TextBox_G469_StrengthTest.Text = ((string)minuteConverter.Convert(strengthTestTime, null, null, null));
            TextBox_G469_ContractionTime.Text = ((string)minuteConverter.Convert(contractionTime, null, null, null));
            TextBox_G469_LeakTesting.Text = ((string)minuteConverter.Convert(leakTestingTime, null, null, null));
        }

        /// <summary>
        /// Lays the three phases back to back from MeassureBegin, using the durations for the
        /// current type, diameter and length. Example: begin 10:00, strength test 15 min,
        /// contraction 10 min → contraction starts 10:15, leak testing 10:25.
        /// </summary>
        private void SetG469AutoTestTimeLogic()
        {
            float strengthTestTime, contractionTime, leakTestingTime;
            ActualG469Test.GetTestTimes(out strengthTestTime, out contractionTime, out leakTestingTime);
            ActualG469Test.StrengthTestBegin = ActualG469Test.MeassureBegin.AddMinutes(0);
            ActualG469Test.ContractionTimeBegin = ActualG469Test.StrengthTestBegin.AddMinutes(strengthTestTime);
            ActualG469Test.LeakTestingTimeBegin = ActualG469Test.ContractionTimeBegin.AddMinutes(contractionTime);

            // The pickers are only pre-filled here; UseAllG469Inputs reads them back, so the
            // user's edits take precedence over these computed times.
            DateTimePicker_G469_MeasureBegin.Value = ActualG469Test.MeassureBegin;
            DateTimePicker_G469_MeasureEnd.Value = ActualG469Test.MeassureEnd;
            DateTimePicker_G469_StrengthTestBegin.Value = ActualG469Test.StrengthTestBegin;
            DateTimePicker_G469_ContractionTimeBegin.Value = ActualG469Test.ContractionTimeBegin;
            DateTimePicker_G469_LeakTestingBegin.Value = ActualG469Test.LeakTestingTimeBegin;
        }

        private void ComboBox_SelectedTestData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox combo = (ComboBox)sender;

                // The handler acts only when a test is open and exactly one item was added. Each
                // item's Data holds a G469TestType.
                if (ActualG469Test != null && e.AddedItems.Count == 1)
                {
                    NormTests.TextDataItem di = (NormTests.TextDataItem)e.AddedItems[0];

                    if (ActualG469Test.SelectedTestType != (NormTests.G469.G469TestType)(di.Data))
                        ActualG469Test.SelectedTestType = (NormTests.G469.G469TestType)(di.Data);

                    // The list is rebuilt before RefreshG469Logic, so the recompute reads the
                    // newly selected diameter.
                    RefreshGuiG469TestType();
                    RefreshG469Logic();
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and written to debug output, not shown to the user.
                UserMessages.ErrorLog("MainWindow.ComboBox_SelectedTestData_SelectionChanged", ex.Message, ex);
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        private void ComboBox_PipeDiameters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Reruns the full recompute whenever the user picks a different diameter.
                RefreshG469Logic();
            }
            catch (Exception ex)
            {
                UserMessages.ErrorLog("MainWindow.ComboBox_PipeDiameters_SelectionChanged", ex.Message, ex);
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        private void NumericTextBox_G469_TestLength_ValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reruns the full recompute whenever the length value changes.
                RefreshG469Logic();
            }
            catch (Exception ex)
            {
                UserMessages.ErrorLog("MainWindow.NumericTextBox_G469_TestLength_ValueChanged", ex.Message, ex);
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Copies every GUI field into ActualG469Test. Any empty numeric box or date picker makes
        /// .Value.Value throw InvalidOperationException, so callers wrap this in a try.
        /// </summary>
        private void UseAllG469Inputs()
        {
            ActualG469Test.HeadLine_LogoPath = G469LogoPath;
            ActualG469Test.HeadLine_LogoSize = new Size(NumericTextBox_G469LogoWidth.Value.Value, NumericTextBox_G469LogoHeight.Value.Value);
            ActualG469Test.HeadLine_Address1 = TextBox_G469_Address1.Text;
            ActualG469Test.HeadLine_Address2 = TextBox_G469_Address2.Text;
            ActualG469Test.TestLocation = TextBox_G469_TestLocation.Text;
            ActualG469Test.Street = TextBox_G469_Street.Text;
            ActualG469Test.Company = TextBox_G469_Company.Text;
            ActualG469Test.ExecuterName = TextBox_G469_ExecuterName.Text;
            ActualG469Test.OrderNumber = TextBox_G469_OrderNumber.Text;
            ActualG469Test.TestDateTime = DateTimePicker_G469_TestDate.Value.Value;
            ActualG469Test.MeassureBegin = DateTimePicker_G469_MeasureBegin.Value.Value;
            ActualG469Test.MeassureEnd = DateTimePicker_G469_MeasureEnd.Value.Value;
            ActualG469Test.StrengthTestBegin = DateTimePicker_G469_StrengthTestBegin.Value.Value;
            ActualG469Test.ContractionTimeBegin = DateTimePicker_G469_ContractionTimeBegin.Value.Value;
            ActualG469Test.LeakTestingTimeBegin = DateTimePicker_G469_LeakTestingBegin.Value.Value;
        }

        private void Button_G469_CheckInputs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UseAllG469Inputs();
                string[] exceptableItems;
                // On failure, exceptableItems holds language keys, each translated and written on
                // its own line.
                if (ActualG469Test.Check(out exceptableItems))
                {
                    TextBlock_G469_Result.Text = MainLanguageManager["Header_G469_Result_Success"];
                    TextBlock_G469_Result.Foreground = Brushes.DarkGreen;
                    TextBlock_G469_Result_Errors.Text = string.Empty;
                }
                else
                {
                    TextBlock_G469_Result.Text = MainLanguageManager["Header_G469_Result_Mistake"];
                    TextBlock_G469_Result.Foreground = Brushes.Red;
                    // Clearing first keeps errors from an earlier check out of the list.
                    TextBlock_G469_Result_Errors.Text = string.Empty;

                    foreach (var item in exceptableItems)
                    {
                        TextBlock_G469_Result_Errors.AppendText(MainLanguageManager[item] + "\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_G469_Print_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The preview is shown modally with the test object itself after the inputs have
                // been copied in.
                G469PrintPreviewWindow previewWindow = new G469PrintPreviewWindow();
                UseAllG469Inputs();
                previewWindow.G469Test = ActualG469Test;
                previewWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_G469_SelectLogo_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = null;

            try
            {
                openFileDialog = new OpenFileDialog();
                // The filter lists PNG, JPEG, Bitmap and all files; the title is left empty.
                openFileDialog.Filter = "PNG|*.png|JPEG|*.jpg|Bitmap|*.bmp|Alle Dateien|*.*";
                openFileDialog.Title = "";

                // The dialog opens at the current logo only if that file still exists.
                if (G469LogoPath != null && File.Exists(G469LogoPath.LocalPath))
                {
                    openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(G469LogoPath.LocalPath);
                    openFileDialog.FileName = System.IO.Path.GetFileName(G469LogoPath.LocalPath);
                }

                bool? result = openFileDialog.ShowDialog();

                // ShowDialog returns a nullable bool; only an explicit true accepts the chosen
                // file.
                if (result.HasValue && result.Value == true)
                    G469LogoPath = new Uri(openFileDialog.FileName, UriKind.Absolute);
            }
            catch (UserException ex)
            {
                UserMessages.ShowInputError(ex.Message);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
            finally
            {
                openFileDialog = null;
            }
        }

        private void MenuItem_G400_ResetLogo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the G469 logo; the next UseAllG469Inputs copies the null into the test
                // header.
                G469LogoPath = null;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Writes the current inputs into the G469 settings object; it does not save them to disk.
        /// It does nothing when Settings.G469 is null.
        /// </summary>
        private void G496_UpdateProgramSettings()
        {
            // Both the open test and the G469 settings object must exist.
            if (ActualG469Test != null && programOptions.Settings.G469 != null)
            {
                UseAllG469Inputs();
                programOptions.Settings.G469.Location = ActualG469Test.TestLocation;
                programOptions.Settings.G469.Street = ActualG469Test.Street;
                programOptions.Settings.G469.Company = ActualG469Test.Company;
                programOptions.Settings.G469.Executer = ActualG469Test.ExecuterName;
                programOptions.Settings.G469.OrderNumber = ActualG469Test.OrderNumber;
                programOptions.Settings.G469.Address1 = ActualG469Test.HeadLine_Address1;
                programOptions.Settings.G469.Address2 = ActualG469Test.HeadLine_Address2;
                programOptions.Settings.G469.LogoSize = ActualG469Test.HeadLine_LogoSize;

                // A missing logo is stored as an empty string, which StartG469Test reads back as
                // no logo.
                if (ActualG469Test.HeadLine_LogoPath != null)
                    programOptions.Settings.G469.LogoPath = ActualG469Test.HeadLine_LogoPath.LocalPath;
                else
                    programOptions.Settings.G469.LogoPath = string.Empty;
            }
        }
        #endregion

        #region NormTests.W400_2 (Druckgefälle)

        #region MainTestResult
        /// <summary>
        /// The four W400 result values below are dependency-property wrappers that only this class
        /// can set.
        /// </summary>
        public string W400_MainTestResult_PressureDrop
        {
            get { return (string)GetValue(W400_MainTestResult_PressureDrop_Property); }
            private set { SetValue(W400_MainTestResult_PressureDrop_Property, value); }
        }

        public Brush W400_MainTestResult_PressureDropColor
        {
            get { return (Brush)GetValue(W400_MainTestResult_PressureDropColor_Property); }
            private set { SetValue(W400_MainTestResult_PressureDropColor_Property, value); }
        }

        public string W400_MainTestResult_Tightness
        {
            get { return (string)GetValue(W400_MainTestResult_Tightness_Property); }
            private set { SetValue(W400_MainTestResult_Tightness_Property, value); }
        }

        public Brush W400_MainTestResult_TightnessColor
        {
            get { return (Brush)GetValue(W400_MainTestResult_TightnessColor_Property); }
            private set { SetValue(W400_MainTestResult_TightnessColor_Property, value); }
        }
        #endregion

        /// <summary>
        /// Unlike the dependency properties above, this is a plain field, so assigning it raises no
        /// change notification.
        /// </summary>
        private NormTests.W400_2.W400_2Test pActualW400_2Test = null;
        public NormTests.W400_2.W400_2Test ActualW400_2Test
        {
            get { return pActualW400_2Test; }
            private set { pActualW400_2Test = value; }
        }
        #endregion
    }
}
