/*
 * Connects a W400_2Test object to the main window's W400-2 tab and handles that tab's user
 * actions. Initialize_W400 creates the test and initialises it from W400-2.dat in the startup
 * folder. It copies the stored W400-2 settings into the test, then binds every control to one of
 * the test's properties: user inputs TwoWay, computed results OneWay. MenuItem_W400Test_Click
 * checks that the selected record has pressure data, opens a chart page, runs Initialize_W400,
 * buffers the test under the record ID and shows the tab. Date-picker drag handlers fill
 * time/pressure pairs from chart values, the pipe-info buttons edit the test's PipeInfoDataTable,
 * and W400RemoveTest unbuffers the test and hides the tab. ActualW400_2Test is the state all these
 * members share, and most handlers dereference it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using TELTAVIO.Gui;
using TELTAVIO.Gui.Properties;
using TELTAVIO.Data;
using SK.UserMessage;

using ZenveRex.NormTests;
using ZenveRex.NormTests.W400_2;

using ZenveRex.Converter;
using SK.Controls.TextBox.DNF4;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds a new test and attaches all W400-2 controls to it. It is called from
        /// MenuItem_W400Test_Click inside a try block, so any exception thrown here is shown there
        /// and the test is not buffered.
        /// </summary>
        private void Initialize_W400()
        {        

            // Every call replaces ActualW400_2Test with a new object. A test created earlier
            // survives only through its entry in BufferedW400Test.
            ActualW400_2Test = new W400_2Test();

            // The data file is looked up next to the executable via ProgramInfo.StartupPath. What
            // Initialize reads from it is defined in W400_2Test.
            ActualW400_2Test.Initialize(Path.Combine(ProgramInfo.StartupPath, "W400-2.dat"));
            
            // Without stored W400-2 settings, location, company, headers, logo size and logo keep
            // the values set by the constructor and Initialize.
            if (programOptions.Settings.W4002 != null)
            {
                ActualW400_2Test.TestLocation = programOptions.Settings.W4002.Location;
                ActualW400_2Test.Street = programOptions.Settings.W4002.Street;
                ActualW400_2Test.Company = programOptions.Settings.W4002.Company;
                ActualW400_2Test.Executer = programOptions.Settings.W4002.Executer;

                // The settings' Address1/Address2 become the test's Header1/Header2, which the
                // address text boxes further down display.
                ActualW400_2Test.Header1 = programOptions.Settings.W4002.Address1;
                ActualW400_2Test.Header2 = programOptions.Settings.W4002.Address2;

                // The menu handler writes DefaultlogoSize into the two logo-size boxes before this
                // method runs. Once the TwoWay bindings below attach, WPF replaces those local
                // values with LogoWidth and LogoHeight from the test.
                ActualW400_2Test.LogoWidth = programOptions.Settings.W4002.LogoSize.Width;
                ActualW400_2Test.LogoHeight = programOptions.Settings.W4002.LogoSize.Height;

                // The Uri constructor with UriKind.Absolute throws for a relative or malformed
                // path. The catch only reports the error, so LogoUri keeps its earlier value and
                // the rest of the bindings are still set up.
                try
                {
                    if (string.IsNullOrEmpty(programOptions.Settings.W4002.LogoPath))
                        ActualW400_2Test.LogoUri = null;
                    else
                        ActualW400_2Test.LogoUri = new Uri(programOptions.Settings.W4002.LogoPath, 
                                                            UriKind.Absolute);
                }
                catch(Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }
            }

            // Mask-Control
            Binding maskLogoBinding = new Binding();
            // The image shows LogoImage rather than LogoUri. With ValidatesOnExceptions off, an
            // exception while writing back is not turned into a validation error on the control.
            maskLogoBinding.Source = ActualW400_2Test;
            maskLogoBinding.Path = new PropertyPath("LogoImage");
            maskLogoBinding.Mode = BindingMode.TwoWay;
            maskLogoBinding.ValidatesOnExceptions = false;
            Image_W400_Logo.SetBinding(Image.SourceProperty, maskLogoBinding);

            // Mask-Width
            Binding maskLogoWidthBinding = new Binding();
            // The logo width and height boxes write back to the test, so editing them changes
            // LogoWidth/LogoHeight directly.
            maskLogoWidthBinding.Source = ActualW400_2Test;
            maskLogoWidthBinding.Path = new PropertyPath("LogoWidth");
            maskLogoWidthBinding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400LogoWidth.SetBinding(NumericTextBox.Value_Property, maskLogoWidthBinding);

            // Mask-Height
            Binding maskLogoHeightBinding = new Binding();
            maskLogoHeightBinding.Source = ActualW400_2Test;
            maskLogoHeightBinding.Path = new PropertyPath("LogoHeight");
            maskLogoHeightBinding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400LogoHeight.SetBinding(NumericTextBox.Value_Property, maskLogoHeightBinding);


            // #1 Begin #1 Begin #1 Begin #1 Begin #1 Begin #1 Begin #1 Begin
            Binding binding;

            // TestDate
            binding = new Binding();
            // A fresh Binding is built for every control because WPF seals a Binding once it is in
            // use. Changing Path or Source on an instance already in use would throw.
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("TestDateTime");
            binding.Mode = BindingMode.TwoWay;
            DateTimePicker_W400_TestDate.SetBinding(DateTimePicker.ValueProperty, binding);

            // Street
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("Street");
            binding.Mode = BindingMode.TwoWay;
            TextBox_W400_Street.SetBinding(TextBox.TextProperty, binding);

            // TestLocation
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("TestLocation");
            binding.Mode = BindingMode.TwoWay;
            TextBox_W400_TestLocation.SetBinding(TextBox.TextProperty, binding);

            // Company
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("Company");
            binding.Mode = BindingMode.TwoWay;
            TextBox_W400_Company.SetBinding(TextBox.TextProperty, binding);

            // Executer
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("Executer");
            binding.Mode = BindingMode.TwoWay;
            TextBox_W400_ExecuterName.SetBinding(TextBox.TextProperty, binding);
            
            // Temperature
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("Temperature");
            binding.Mode = BindingMode.TwoWay;
            // Temperature and the pressure level are numeric inputs, so both go through
            // NumericTextBox.Value_Property rather than a text property.
            NumericTextBox_W400_Temperature.SetBinding(NumericTextBox.Value_Property, binding);

            // PressureLevel
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PressureLevel");
            binding.Mode = BindingMode.TwoWay;
            TextBox_W400_PressureStep.SetBinding(NumericTextBox.Value_Property, binding);

            // Weather
            IValueConverter conv = new WeatherConverter();
            // Clearing first means a repeated initialisation does not append the weather entries a
            // second time.
            ComboBox_W400_Weather.Items.Clear();
            foreach (Weather item in ActualW400_2Test.WeatherItems)
            {
                // The combo box holds converted strings, not Weather values, so selection is
                // exchanged by index. Item i in the combo box corresponds to WeatherItems[i] only
                // as long as this loop keeps their order.
                ComboBox_W400_Weather.Items.Add(conv.Convert(item, typeof(string), null, null));
            }

            binding = new Binding();
            binding.Source = ActualW400_2Test;
            // No Mode is set; Selector.SelectedIndex binds two-way by default, so a user's pick
            // still reaches SelectedWeatherIndex.
            binding.Path = new PropertyPath("SelectedWeatherIndex");
            ComboBox_W400_Weather.SetBinding(Selector.SelectedIndexProperty, binding);

            // STP
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            // A binding without a Path makes the test itself the combo box's DataContext. Any
            // relative bindings on the combo box therefore resolve against the test, while the
            // explicit SelectedSTP binding below drives the selection.
            ComboBox_W400_STP.SetBinding(FrameworkElement.DataContextProperty, binding);
            
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("SelectedSTP");
            ComboBox_W400_STP.SetBinding(Selector.SelectedItemProperty, binding);

            // SDR
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            // Same arrangement as for STP: the test is the DataContext and SelectedSDR holds the
            // chosen item.
            ComboBox_W400_SDR.SetBinding(FrameworkElement.DataContextProperty, binding);

            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("SelectedSDR");
            ComboBox_W400_SDR.SetBinding(Selector.SelectedItemProperty, binding);

            // The grid's rows come from PipeInfoDataTable. The add and remove handlers edit that
            // same collection, and the remove handler treats the selected rows as PipeInfo
            // objects.
            DataGrid_PipeInfo.DataContext = ActualW400_2Test.PipeInfoDataTable;

            W400_ColumnCombo_Diameter.ItemsSource = ActualW400_2Test.DiameterItems;
            binding = new Binding();
            // This binding has no Source, so for each row it resolves against that row's item. The
            // diameter column edits the Diameter of each PipeInfo, choosing from the shared
            // DiameterItems list.
            binding.Path = new PropertyPath("Diameter");
            W400_ColumnCombo_Diameter.SelectedItemBinding = binding;

            // The material list is bound directly, unlike the weather list, but its selection is
            // likewise exchanged through an index (SelectedMaterialIndex).
            ComboBox_W400_Material.ItemsSource = ActualW400_2Test.MaterialItems;

            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("SelectedMaterialIndex");
            ComboBox_W400_Material.SetBinding(Selector.SelectedIndexProperty, binding);


            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("Header1");
            binding.Mode = BindingMode.TwoWay;
            TextBox_W400_Address1.SetBinding(TextBox.TextProperty, binding);

            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("Header2");
            binding.Mode = BindingMode.TwoWay;
            TextBox_W400_Address2.SetBinding(TextBox.TextProperty, binding);

            // #2 Druckprüfung #2 Druckprüfung #2 Druckprüfung #2 Druckprüfung #2 Druckprüfung #2 Druckprüfung #2
            // RelaxePharseDateTime
            binding = new Binding();
            // Section #2 starts here. Each date picker is paired with a numeric box for the
            // pressure at that time, and PreviewDrop fills most of these pairs from a value
            // dragged off the chart.
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_RelaxePharseDateTime");
            binding.Mode = BindingMode.TwoWay;
            DateTimePicker_W400_RelaxationPhaseBegin.SetBinding(DateTimePicker.ValueProperty, binding);
            
            // PT_T_TestBegin
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_T_TestBegin");
            binding.Mode = BindingMode.TwoWay;
            DateTimePicker_W400_PT_T_TestBegin.SetBinding(DateTimePicker.ValueProperty, binding);

            // PT_P_TestBegin
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_P_TestBegin");
            binding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400_PT_P_TestBegin.SetBinding(NumericTextBox.Value_Property, binding);

            // PT_T_HoldBegin
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_T_HoldBegin");
            binding.Mode = BindingMode.TwoWay;
            DateTimePicker_W400_T_HoldBegin.SetBinding(DateTimePicker.ValueProperty, binding);

            // PT_P_HoldBegin
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_P_HoldBegin");
            binding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400_P_HoldBegin.SetBinding(NumericTextBox.Value_Property, binding);

            // PT_T_Begin
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_T_Begin");
            binding.Mode = BindingMode.TwoWay;
            DateTimePicker_W400_T_Begin.SetBinding(DateTimePicker.ValueProperty, binding);

            // PT_P_Begin
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_P_Begin");
            binding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400_P_Begin.SetBinding(NumericTextBox.Value_Property, binding);

            // PT_T_End
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_T_End");
            binding.Mode = BindingMode.TwoWay;
            DateTimePicker_W400_T_End.SetBinding(DateTimePicker.ValueProperty, binding);

            // PT_P_End
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_P_End");
            binding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400_P_End.SetBinding(NumericTextBox.Value_Property, binding);

            // PT_P_ΔBeginEnd
            binding = new Binding();
            // OneWay because the difference is computed by the test from the entered values. The
            // box only displays it, and edits in it would not reach the test.
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_Result_P_BeginEnd");
            binding.Mode = BindingMode.OneWay;
            NumericTextBox_W400_PT_P_BeginEnd.SetBinding(NumericTextBox.Value_Property, binding);

            // PT_P_Prüfergebnis
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_Result_P_Test");
            binding.Mode = BindingMode.OneWay;
            NumericTextBox_W400_PT_Result_P_Test.SetBinding(NumericTextBox.Value_Property, binding);

            // PT_Ergebnis
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_Result_Info");
            binding.Mode = BindingMode.OneWay;
            // The result text and its colour come from two separate properties bound to the same
            // TextBlock, one to Text and one to Foreground.
            Textbox_W400_PT_ResultInfo.SetBinding(TextBlock.TextProperty, binding);

            // PT_Ergebnis-Color
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("PT_Result_InfoColor");
            binding.Mode = BindingMode.OneWay;
            Textbox_W400_PT_ResultInfo.SetBinding(TextBlock.ForegroundProperty, binding);

            // #3 Messkontrolle #3 Messkontrolle #3 Messkontrolle #3 Messkontrolle #3 Messkontrolle #3 Messkontrolle
            // MT_V_TakenAmount
            binding = new Binding();
            // Section #3: the taken volume is entered by the user, while the allowed volume and
            // the pressure drop bound just below are display-only results.
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_V_TakenAmount");
            binding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400_MT_V_TakenAmount.SetBinding(NumericTextBox.Value_Property, binding);

            // MT_V_Allowed
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_V_Allowed");
            binding.Mode = BindingMode.OneWay;
            NumericTextBox_W400_MT_V_Allowed.SetBinding(NumericTextBox.Value_Property, binding);

            // MT_P_Sink
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_P_Sink");
            binding.Mode = BindingMode.OneWay;
            NumericTextBox_W400_MT_P_Sink.SetBinding(NumericTextBox.Value_Property, binding);

            // MT_T_BK
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_T_BK");
            binding.Mode = BindingMode.TwoWay;
            // The begin (BK) and end (EK) time/pressure pairs are TwoWay inputs that PreviewDrop
            // also fills from the chart.
            DateTimePicker_W400_MT_T_BK.SetBinding(DateTimePicker.ValueProperty, binding);

            // MT_P_BK
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_P_BK");
            binding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400_MT_P_BK.SetBinding(NumericTextBox.Value_Property, binding);

            // MT_T_EK
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_T_EK");
            binding.Mode = BindingMode.TwoWay;
            DateTimePicker_W400_MT_T_EK.SetBinding(DateTimePicker.ValueProperty, binding);

            // MT_P_EK
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_P_EK");
            binding.Mode = BindingMode.TwoWay;
            NumericTextBox_W400_MT_P_EK.SetBinding(NumericTextBox.Value_Property, binding);


            // Linienverlauf (Zeit/Druck)
            StackPanel_MT_LineCourse.DataContext = ActualW400_2Test;

            // MT PressureSink Result
            StackPanel_W400_MT_PSink.DataContext = ActualW400_2Test;

            // MT_Result_PressureSink_Info
            binding = new Binding();
            // The pressure-drop and tightness results of section #3 each get a text and a colour
            // binding, following the same pattern as the section #2 result.
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_Result_PressureSink_Info");
            binding.Mode = BindingMode.OneWay;
            TextBlock_W400_MT_Result_PressureSink_Info.SetBinding(TextBlock.TextProperty, binding);

            // MT_Result_PressureSink_Info-Color
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_Result_PressureSink_InfoColor");
            binding.Mode = BindingMode.OneWay;
            TextBlock_W400_MT_Result_PressureSink_Info.SetBinding(TextBlock.ForegroundProperty, binding);

            // MT_Result_Tightness_Info
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_Result_Tightness_Info");
            binding.Mode = BindingMode.OneWay;
            TextBlock_W400_MT_Result_Tightness_Info.SetBinding(TextBlock.TextProperty, binding);

            // MT_Result_Tightness_Info-Color
            binding = new Binding();
            binding.Source = ActualW400_2Test;
            binding.Path = new PropertyPath("MT_Result_Tightness_InfoColor");
            binding.Mode = BindingMode.OneWay;
            TextBlock_W400_MT_Result_Tightness_Info.SetBinding(TextBlock.ForegroundProperty, binding);
        }

        #region FUNCTIONS
       /// <summary>
       /// Takes the test off screen and out of the buffer. W400_UpdateProgramSettings runs first,
       /// while ActualW400_2Test is still set. Casting RecordID to ulong requires the test to carry
       /// a record ID; the menu handler sets one before buffering.
       /// </summary>
       private void W400RemoveTest(W400_2Test test)
        {
            W400_UpdateProgramSettings();
            // Remove Test!
            BufferedW400Test.Remove((ulong)test.RecordID);

            // Hide TabItem!
            if (TabControl_Operations.Items.Contains(TabItem_W400_2))
                TabControl_Operations.Items.Remove(TabItem_W400_2);

            // From here until the menu handler creates a new test, the handlers that use
            // ActualW400_2Test without a check throw. Their catch blocks report the error. Only
            // DataGrid_PipeInfo_CellEditEnding tests for null.
            ActualW400_2Test = null;
        }
        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// Works in three stages, each with its own try block. A failure while checking the
        /// selection or while creating the test shows the error and returns, so a test is never
        /// started without a chart page, and the tab is never shown without a test.
        /// </summary>
        private void MenuItem_W400Test_Click(object sender, RoutedEventArgs e)
        {
            ulong? recordID;
            LineChartPage measurementPage = null;
            DataRow recordRow = null;
            DataRow dataLoggerRow = null;

            #region Check selecton
            try
            {
                // The record ID, the record row and the data-logger row must all be available.
                // Otherwise a UserException with the localised message is thrown and shown by the
                // catch below.
                recordID = GetSelectedRecordID();
                recordRow = this.GetSelectedRecordRow();
                dataLoggerRow = this.GetSelectedDataLoggerInfoRow();

                if (recordRow == null || dataLoggerRow == null || recordID == null)
                {
                    throw new UserException(MainLanguageManager["Error_Msg_NoRecordSelected"]);
                }

                bool hasP = false, hasDP = false, hasT = false, hasV = false, hasPrat1sek = false, hasFlow;
                // HasMeasurements reports which kinds of measurement the record contains. Only
                // pressure is required for this test; the other flags are read but not used.
                DataAdapter.HasMeasurements(
                        (ulong)recordID, out hasP, out hasDP, out hasT, out hasV, out hasPrat1sek, out hasFlow);

                if (!hasP)
                {
                    throw new UserException(MainLanguageManager["Error_Msg_NoPreassureForW400Test"]);
                }
                // These defaults are replaced by the test's logo size once Initialize_W400 binds
                // the same boxes.
                NumericTextBox_W400LogoWidth.Value = this.ProgramOptions.Settings.DefaultlogoSize.Width;
                NumericTextBox_W400LogoHeight.Value = this.ProgramOptions.Settings.DefaultlogoSize.Height;

                // Only the pressure line of the new chart page receives this state. Time
                // drag-and-drop is switched on so values can be dragged from the chart. The
                // date-picker handlers below accept any dragged string that
                // TryParseChartDragAndDropValue can parse.
                RecordLineState lineState = new RecordLineState((ulong)recordID, true, false, false, false, false, false);
                // The chart header is the localised format string filled with the record's
                // "MesurementName" column.
                measurementPage = CreateRecordChartPage(string.Format(MainLanguageManager["Header_Chart_W400Test"] , recordRow["MesurementName"]));
                measurementPage.SetLineEnabledState((int)LineID.Pressure, lineState);
                measurementPage.EnabledTimeDrageAndDrop();

            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
                return;
            }
            #endregion

            #region Run test
            try
            {
                // Initialize_W400 must run before the next lines because it creates the object
                // they write to. The default-logo fallback runs after it because Initialize_W400
                // may have set LogoUri from the stored settings.
                Initialize_W400();
                // Without a stored W400-2 logo the test starts with the default logo.
                if (ActualW400_2Test.LogoUri == null && !string.IsNullOrEmpty(this.ProgramOptions.Settings.DefaultLogoPath))
                    ActualW400_2Test.LogoUri = new Uri(this.ProgramOptions.Settings.DefaultLogoPath);

                // The test receives the chart page's chart and its record ID. The ID is also the
                // dictionary key used by W400RemoveTest.
                ActualW400_2Test.Chart = measurementPage.MainChart;
                ActualW400_2Test.RecordID = recordID;

                // Add actual Test
                BufferedW400Test[(ulong)recordID] = ActualW400_2Test;
                
                // The page's Tag keeps a reference to the test that belongs to it.
                measurementPage.Tag = (object)ActualW400_2Test;

            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
                return;
            }
            #endregion

            #region Show in GUI
            try
            {
                // Add TabItem
                if (!TabControl_Operations.Items.Contains(TabItem_W400_2))
                    TabControl_Operations.Items.Add(TabItem_W400_2);
                // Contains prevents adding the tab twice when a second test is started, but the
                // tab is selected every time.
                TabControl_Operations.SelectedItem = TabItem_W400_2;

                Expander_Main.IsExpanded = true;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
            #endregion
        }

        // Needed to give Toolbar an overflow only-item!!!
        private void ToolBar_W400_PipeInfo_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            // FindName looks up the "OverflowGrid" part of the applied toolbar template.
            // Collapsing it hides the overflow button. If the template has no such part, the
            // toolbar is left unchanged.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Lets the user pick a logo file and stores it as the test's LogoUri.
        /// </summary>
        private void Button_W400_SelectLogo_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = null;
            try
            {

                openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "PNG|*.png|JPEG|*.jpg|Bitmap|*.bmp|Alle Dateien|*.*";

                openFileDialog.Title = "";
                // When a logo is shown and its file still exists, the dialog opens in that file's
                // folder with the file preselected. AbsolutePath supplies the path part of the
                // file URI.
                if (ActualW400_2Test.LogoImage != null)
                {
                    if (File.Exists(ActualW400_2Test.LogoUri.AbsolutePath))
                    {
                        openFileDialog.InitialDirectory = Path.GetDirectoryName(ActualW400_2Test.LogoUri.AbsolutePath);
                        openFileDialog.FileName = Path.GetFileName(ActualW400_2Test.LogoUri.AbsolutePath);
                    }

                }

                // ShowDialog returns a nullable bool. Only true (the user confirmed) changes the
                // logo; cancelling or closing leaves it as it was.
                if (openFileDialog.ShowDialog() == true)
                {
                    ActualW400_2Test.LogoUri = new Uri(openFileDialog.FileName, UriKind.Absolute);
                }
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
                if (openFileDialog != null)
                {
                    openFileDialog = null;
                }
            }
        }

        private void MenuItem_W400_ResetLogo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing LogoUri removes the logo. The default-logo fallback of the menu handler
                // is not applied again here, so the test has no logo until one is selected.
                ActualW400_2Test.LogoUri = null;
            }
            catch(Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        // Button: Add
        private void Button_W400_PipeInfo_Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Appends an empty PipeInfo row. The grid shows it because the table is the grid's
                // DataContext.
                ActualW400_2Test.PipeInfoDataTable.Add(new PipeInfo());
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        // Button: Remove
        private void Button_W400_PipeInfo_Remove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected there is nothing to remove, so the handler returns without
                // touching the table.
                if (DataGrid_PipeInfo.SelectedItems.Count == 0)
                    return;

                // The selection is copied into an array first because each Remove changes the
                // grid's rows and thus its SelectedItems. Enumerating SelectedItems directly while
                // removing would break the enumeration.
                PipeInfo[] lisItems = new PipeInfo[DataGrid_PipeInfo.SelectedItems.Count];
                DataGrid_PipeInfo.SelectedItems.CopyTo(lisItems, 0);
                foreach (PipeInfo li in lisItems)
                {
                    ActualW400_2Test.PipeInfoDataTable.Remove(li);
                }
            }
            catch (UserException ex)
            {
                UserMessages.ShowInputError(ex.Message);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        // Button: Edit
        private void Button_W400_PipeInfo_Edit_Click(object sender, RoutedEventArgs e)
        {
        }

        // Button: EndEdit
        private void Button_W400_PipeInfo_EndEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        // Button: Cancel
        private void Button_W400_PipeInfo_Cancel_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Effects starts at None, so the drop is refused unless the dragged string parses as a
        /// chart value. Only a parsable value switches the cursor to copy/move and marks the event
        /// handled. Exceptions are written to the error log instead of being shown to the user.
        /// </summary>
        private void DateTimePicker_W400_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;
                if (e.Data.GetDataPresent(DataFormats.StringFormat))
                {
                    var strValue = (string)e.Data.GetData(DataFormats.StringFormat);

                    DateTime date;
                    double? value_p, value_v;
                    double? value_t;
                    double? value_s2;
                    if (TryParseChartDragAndDropValue(strValue, out date, out value_p, out value_v, out value_t, out value_s2))
                    {
                        e.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SK.UserMessage.UserMessages.ErrorLog("DateTimePicker_G469_MeasureBegin_DragOver", ex.Message, ex);
            }

        }


        /// <summary>
        /// Uses the same parsing as PreviewDragOver. Setting a control's value instead of the
        /// test's property works because each pair is TwoWay-bound, so the value reaches the test.
        /// </summary>
        private void DateTimePicker_W400_PreviewDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (sender is DateTimePicker)
                {
                    if (e.Data.GetDataPresent(DataFormats.StringFormat))
                    {
                        var strValue = (string)e.Data.GetData(DataFormats.StringFormat);

                        DateTime date;
                        double? value_p, value_dp;
                        double? value_t;
                        double? value_s2;
                        // Of the parsed outputs, only the date and the pressure are used.
                        if (TryParseChartDragAndDropValue(strValue, out date, out value_p, out value_dp, out value_t, out value_s2))
                        {
                            #region Begin
                            // #2 Druckprüfung - Druckabfall
                            if (sender == DateTimePicker_W400_T_Begin)
                            {
                                DateTimePicker_W400_T_Begin.Value = date;
                                // Pressure is rounded to 4 decimals, e.g. 1.234567 becomes 1.2346.
                                // The cast from double? assumes the dragged value contains a
                                // pressure.
                                NumericTextBox_W400_P_Begin.Value = Math.Round((double)value_p, 4);
                            }
                            if (sender == DateTimePicker_W400_T_End)
                            {
                                DateTimePicker_W400_T_End.Value = date;
                                NumericTextBox_W400_P_End.Value = Math.Round((double)value_p, 4);
                            }

                            // #2 Druckprüfung - Festigkeitsdruckprüfung
                            if (sender == DateTimePicker_W400_PT_T_TestBegin)
                            {
                                DateTimePicker_W400_PT_T_TestBegin.Value = date;
                                NumericTextBox_W400_PT_P_TestBegin.Value = Math.Round((double)value_p, 4);
                            }
                            if (sender == DateTimePicker_W400_T_HoldBegin)
                            {
                                DateTimePicker_W400_T_HoldBegin.Value = date;
                                NumericTextBox_W400_P_HoldBegin.Value = Math.Round((double)value_p, 4);
                            }

                            // #3 Messkontrolle - Druck Senke
                            if (sender == DateTimePicker_W400_MT_T_BK)
                            {
                                DateTimePicker_W400_MT_T_BK.Value = date;
                                NumericTextBox_W400_MT_P_BK.Value = Math.Round((double)value_p, 4);
                            }
                            if (sender == DateTimePicker_W400_MT_T_EK)
                            {
                                DateTimePicker_W400_MT_T_EK.Value = date;
                                NumericTextBox_W400_MT_P_EK.Value = Math.Round((double)value_p, 4);
                            }

                            #endregion

                            // Reached for any picker that parsed the value. A drop on a picker
                            // missing from the list above, such as the test date, changes nothing
                            // but is still marked handled.
                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SK.UserMessage.UserMessages.ErrorLog("DateTimePicker_G469_MeasureBegin_Drop", ex.Message, ex);
            }
            
        }
        #endregion

        /// <summary>
        /// When a pipe-info cell edit ends, the test recalculates the wall thickness. The null
        /// check covers edits after W400RemoveTest has cleared the test.
        /// </summary>
        private void DataGrid_PipeInfo_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (ActualW400_2Test != null)
            {
                ActualW400_2Test.PipeInfoRecalcWallThickness();
            }
        }
    }
}
