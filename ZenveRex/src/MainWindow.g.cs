#pragma warning disable 1591

namespace ZenveRex {
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        internal ZenveRex.MainWindow MainWindow1;
        
        internal System.Windows.Controls.TabControl TabControl_Menu;
        
        internal System.Windows.Controls.TabItem TabItem_Options_Connection;
        
        internal System.Windows.Controls.ToolBar ToolBar_Connection;
        
        internal System.Windows.Controls.Button Button_Find_PreDatLog;
        
        internal System.Windows.Controls.Button Button_Find_HyDatLog;
        
        internal System.Windows.Controls.Button Button_Disconnect;
        
        internal System.Windows.Controls.TabItem TabItem_Options_Data;
        
        internal System.Windows.Controls.ToolBar ToolBar_Data;
        
        internal System.Windows.Controls.Button Button_Download_AllMeasurements;
        
        internal System.Windows.Controls.Button Button_Download_RecordInfo;
        
        internal System.Windows.Controls.Button Button_Download_SelMeasurements;
        
        internal System.Windows.Controls.Button Button_DeleteLastRecord;
        
        internal System.Windows.Controls.Button Button_DeleteAllRecords;
        
        internal System.Windows.Controls.Button Button_ExportAll;
        
        internal System.Windows.Controls.Button Button_Import;
        
        internal System.Windows.Controls.Button Button_Debug_InsertTestData;
        
        internal System.Windows.Controls.TabItem TabItem_Options_Chart;
        
        internal System.Windows.Controls.ToolBar ToolBar_Chart;
        
        internal System.Windows.Controls.Button Button_EditHeaderInfo;
        
        internal System.Windows.Controls.Button Button_PrintChart;
        
        internal System.Windows.Controls.Button Button_SelectXAxisRange;
        
        internal System.Windows.Controls.Button Button_UnselectXAxisRange;
        
        internal System.Windows.Controls.Button Button_InsertTextMark;
        
        internal System.Windows.Controls.Button Button_SelectPresureDiff;
        
        internal System.Windows.Controls.TabItem TabItem_Formulars;
        
        internal System.Windows.Controls.ToolBar ToolBar_Forms;
        
        internal System.Windows.Controls.Button Button_HydrantForm;
        
        internal System.Windows.Controls.ToolBar ToolBar_Program;
        
        internal System.Windows.Controls.Button Button_ProgramOptions;
        
        internal System.Windows.Controls.ToolBar ToolBar_Help;
        
        internal System.Windows.Controls.Button Button_Info;
        
        internal System.Windows.Controls.Button Button_Info_G469;
        
        internal System.Windows.Controls.TabControl TabControl_Main;
        
        internal System.Windows.Controls.TabItem TabItem_DataView;
        
        internal System.Windows.Controls.DatePicker DatePicker_Filter_From;
        
        internal System.Windows.Controls.DatePicker DatePicker_Filter_To;
        
        internal System.Windows.Controls.Button Button_RefreshRecords;
        
        internal System.Windows.Controls.ComboBox ComboBox_DataLoggers;
        
        internal System.Windows.Controls.MenuItem MenuItem_EditLogger;
        
        internal System.Windows.Controls.MenuItem MenuItem_DeleteLogger;
        
        internal System.Windows.Controls.DataGrid DataGrid_Records;
        
        internal System.Windows.Controls.MenuItem MenuItem_ShowRecordChart;
        
        internal System.Windows.Controls.MenuItem MenuItem_AddRecordChart;
        
        internal System.Windows.Controls.MenuItem MenuItem_EditRecord;
        
        internal System.Windows.Controls.MenuItem MenuItem_DeleteRecord;
        
        internal System.Windows.Controls.MenuItem MenuItem_W400Test;
        
        internal System.Windows.Controls.MenuItem MenuItem_G469Test;
        
        internal System.Windows.Controls.MenuItem MenuTem_Export_RecordToCSV;
        
        internal System.Windows.Controls.MenuItem MenuItem_Export_RecordToXml;
        
        internal System.Windows.Controls.MenuItem MenuItem_SumTotalFlow;
        
        internal System.Windows.Controls.MenuItem MenuItem_HydrantForm;
        
        internal System.Windows.Controls.MenuItem MenuItem_CreateNewHydrantForm;
        
        internal System.Windows.Controls.MenuItem MenuItem_ShowHydrantForm;
        
        internal System.Windows.Controls.MenuItem MenuItem_DeleteHydrantForm;
        
        internal System.Windows.Controls.MenuItem MenuItem_TimeCorrection;
        
        internal System.Windows.Controls.Separator Separator_GPS;
        
        internal System.Windows.Controls.MenuItem MenuItem_ShowGPSData;
        
        internal System.Windows.Controls.MenuItem MenuItem_ShowInfo;
        
        internal System.Windows.Controls.Button Button_TotalFlowSum;
        
        internal System.Windows.Controls.Button Button_First_Record_Page;
        
        internal System.Windows.Controls.Button Button_Prev_Record_Page;
        
        internal System.Windows.Controls.Label Label_Record_SelectedPage;
        
        internal System.Windows.Controls.Button Button_Next_Record_Page;
        
        internal System.Windows.Controls.Button Button_Last_Record_Page;
        
        internal System.Windows.Controls.DataGrid DataGrid_PreDatLogMeasurements;
        
        internal System.Windows.Controls.DataGrid DataGrid_HyDatLogMeasurements;
        
        internal System.Windows.Controls.DataGridTextColumn DataGridColumn_HyDatLog_Pressure;
        
        internal System.Windows.Controls.DataGridTextColumn DataGridColumn_HyDatLog_Flow;
        
        internal System.Windows.Controls.DataGridTextColumn DataGridColumn_HyDatLog_Turbidity;
        
        internal System.Windows.Controls.DataGridTextColumn DataGridColumn_HyDatLog_Conductivity;
        
        internal System.Windows.Controls.Button Button_First_Measure_Page;
        
        internal System.Windows.Controls.Button Button_Prev_Measure_Page;
        
        internal System.Windows.Controls.Label Label_Measurement_SelectedPage;
        
        internal System.Windows.Controls.Button Button_Next_Measure_Page;
        
        internal System.Windows.Controls.Button Button_Last_Measure_Page;
        
        internal System.Windows.Controls.Expander Expander_Main;
        
        internal System.Windows.Controls.Button Button_ReloadDeviceProperties;
        
        internal System.Windows.Controls.Button Button_StoreDeviceProperties;
        
        internal System.Windows.Controls.TabControl TabControl_Operations;
        
        internal System.Windows.Controls.Grid GridBox_CustomerData;
        
        internal System.Windows.Controls.TextBox TextBox_Company;
        
        internal System.Windows.Controls.TextBox TextBox_DeviceName;
        
        internal System.Windows.Controls.TextBox TextBox_Street;
        
        internal System.Windows.Controls.TextBox TextBox_ZipCode;
        
        internal System.Windows.Controls.TextBox TextBox_Location;
        
        internal System.Windows.Controls.TextBox TextBox_Phone;
        
        internal System.Windows.Controls.GroupBox GroupBox_DisplayOptions;
        
        internal System.Windows.Controls.Label Label_LCD_Options_Brighness;
        
        internal System.Windows.Controls.Slider Slider_LCD_Options_Brighness;
        
        internal System.Windows.Controls.Label Label_LCD_Options_Contrast;
        
        internal System.Windows.Controls.Grid Grid_LCD_Options_Contrast;
        
        internal System.Windows.Controls.Slider Slider_LCD_Options_Contrast;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox TextBox_LightingTime;
        
        internal System.Windows.Controls.DatePicker DatePicker_Manually_Date;
        
        internal SK.Controls.TextBox.DNF4.TimePicker TimePicker_Manually_Time;
        
        internal System.Windows.Controls.Button Button_SetManualyDateTime;
        
        internal System.Windows.Controls.Button Button_SetPcDateTime;
        
        internal System.Windows.Controls.Button Button_ShowLoggerTime;
        
        internal System.Windows.Controls.TabItem TabItem_RTMC;
        
        internal System.Windows.Controls.Button Button_RealTimeMeasure_Start;
        
        internal System.Windows.Controls.Button Button_RealTimeMeasure_Stop;
        
        internal System.Windows.Controls.Button Button_RealTimeMeasure_RunningMeasure;
        
        internal System.Windows.Controls.Button Button_RealTimeMeasure_RunningMeasureClose;
        
        internal System.Windows.Controls.Button Button_RealTimeMeasure_RunningMeasureStop;
        
        internal System.Windows.Controls.GroupBox GroupBox_RTMC_Options;
        
        internal System.Windows.Controls.Grid Grid_RTMC_Options;
        
        internal System.Windows.Controls.TextBox TextBox_RTMC_Measurename;
        
        internal System.Windows.Controls.TextBox TextBox_RTMC_Interval;
        
        internal System.Windows.Controls.ComboBox ComboBox_RTMC_MeasureChannels;
        
        internal System.Windows.Controls.WrapPanel WrapPanel_RTMC_MeasureChannels;
        
        internal System.Windows.Controls.CheckBox CheckBox_RTMC_Preasure;
        
        internal System.Windows.Controls.CheckBox CheckBox_RTMC_Temperature;
        
        internal System.Windows.Controls.CheckBox CheckBox_RTMC_Pulse;
        
        internal System.Windows.Controls.CheckBox CheckBox_RTMC_Flow;
        
        internal System.Windows.Controls.CheckBox CheckBox_RTMC_RecordInLogger;
        
        internal System.Windows.Controls.CheckBox CheckBox_RTCM_RecordInDb;
        
        internal System.Windows.Controls.Grid Grid_RTMC_Values;
        
        internal System.Windows.Controls.Label Label_RTMC_Preasure_Title;
        
        internal System.Windows.Controls.Label Label_RTMC_Temperature_Title;
        
        internal System.Windows.Controls.Label Label_RTMC_Pulse_Title;
        
        internal System.Windows.Controls.Label Label_RTMC_Flow_Title;
        
        internal System.Windows.Controls.Label Label_RTMC_Turbidity_Title;
        
        internal System.Windows.Controls.Label Label_RTMC_Conductivity_Title;
        
        internal System.Windows.Controls.Label Label_RTMC_Preasure;
        
        internal System.Windows.Controls.Label Label_RTMC_Temperature;
        
        internal System.Windows.Controls.Label Label_RTMC_Pulse;
        
        internal System.Windows.Controls.Label Label_RTMC_Flow;
        
        internal System.Windows.Controls.Label Label_RTMC_Turbidity;
        
        internal System.Windows.Controls.Label Label_RTMC_Conductivity;
        
        internal System.Windows.Controls.TabItem TabItem_TCM;
        
        internal System.Windows.Controls.TextBox TextBox_TCM_Measurename;
        
        internal System.Windows.Controls.TextBox TextBox_TCM_Interval;
        
        internal System.Windows.Controls.DatePicker DatePicker_TCM_StartDate;
        
        internal SK.Controls.TextBox.DNF4.TimePicker TimePicker_TCM_StartTime;
        
        internal System.Windows.Controls.MenuItem MenuItem_HeaderStartTimeNow;
        
        internal System.Windows.Controls.Button Button_TCM_StartNow;
        
        internal System.Windows.Controls.DatePicker DatePicker_TCM_StopDate;
        
        internal SK.Controls.TextBox.DNF4.TimePicker TimePicker_TCM_StopTime;
        
        internal System.Windows.Controls.MenuItem MenuItem_HeaderStopTimeNow;
        
        internal System.Windows.Controls.Button Button_TCM_StopNow;
        
        internal System.Windows.Controls.CheckBox CheckBox_TCM_EneabledTimer;
        
        internal System.Windows.Controls.Button Button_TCM_Start;
        
        internal System.Windows.Controls.Button Button_TCM_StopTimer;
        
        internal System.Windows.Controls.CheckBox CheckBox_TCM_Preasure;
        
        internal System.Windows.Controls.CheckBox CheckBox_TCM_Temperature;
        
        internal System.Windows.Controls.CheckBox CheckBox_TCM_Pulse;
        
        internal System.Windows.Controls.CheckBox CheckBox_TCM_Flow;
        
        internal System.Windows.Controls.TabItem TabItem_G469;
        
        internal System.Windows.Controls.ComboBox ComboBox_SelectedTestData;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_G469_TestDate;
        
        internal System.Windows.Controls.TextBox TextBox_G469_TestLocation;
        
        internal System.Windows.Controls.TextBox TextBox_G469_Street;
        
        internal System.Windows.Controls.TextBox TextBox_G469_Company;
        
        internal System.Windows.Controls.TextBox TextBox_G469_ExecuterName;
        
        internal System.Windows.Controls.TextBox TextBox_G469_OrderNumber;
        
        internal System.Windows.Controls.ComboBox ComboBox_PipeDiameters;
        
        internal System.Windows.Controls.TextBlock TextBox_G469_TestLength;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_G469_TestLength;
        
        internal System.Windows.Controls.TextBlock TextBlock_G469_PowerVolume;
        
        internal System.Windows.Controls.TextBox TextBox_G469_PowerVolume;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_G469_MeasureBegin;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_G469_MeasureEnd;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_G469_StrengthTestBegin;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_G469_ContractionTimeBegin;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_G469_LeakTestingBegin;
        
        internal System.Windows.Controls.TextBox TextBox_G469_StrengthTest;
        
        internal System.Windows.Controls.TextBox TextBox_G469_ContractionTime;
        
        internal System.Windows.Controls.TextBox TextBox_G469_LeakTesting;
        
        internal System.Windows.Controls.Button Button_G469_CheckInputs;
        
        internal System.Windows.Controls.Button Button_G469_Print;
        
        internal System.Windows.Controls.TextBlock TextBlock_G469_Result;
        
        internal System.Windows.Controls.TextBox TextBlock_G469_Result_Errors;
        
        internal System.Windows.Controls.MenuItem MenuItem_G400_ResetLogo;
        
        internal System.Windows.Controls.Button Button_G469_SelectLogo;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_G469LogoWidth;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_G469LogoHeight;
        
        internal System.Windows.Controls.TextBox TextBox_G469_Address1;
        
        internal System.Windows.Controls.TextBox TextBox_G469_Address2;
        
        internal System.Windows.Controls.TabItem TabItem_W400_2;
        
        internal System.Windows.Controls.TabControl TabControl_W400_2;
        
        internal System.Windows.Controls.TabItem TabItem_W400_TestData;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_TestDate;
        
        internal System.Windows.Controls.TextBox TextBox_W400_TestLocation;
        
        internal System.Windows.Controls.TextBox TextBox_W400_Street;
        
        internal System.Windows.Controls.TextBox TextBox_W400_Company;
        
        internal System.Windows.Controls.TextBox TextBox_W400_ExecuterName;
        
        internal System.Windows.Controls.ComboBox ComboBox_W400_Material;
        
        internal System.Windows.Controls.ComboBox ComboBox_W400_STP;
        
        internal System.Windows.Controls.ComboBox ComboBox_W400_SDR;
        
        internal System.Windows.Controls.ComboBox ComboBox_W400_Weather;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_Temperature;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox TextBox_W400_PressureStep;
        
        internal System.Windows.Controls.ToolBar ToolBar_W400_PipeInfo;
        
        internal System.Windows.Controls.Button Button_W400_PipeInfo_Add;
        
        internal System.Windows.Controls.Button Button_W400_PipeInfo_Remove;
        
        internal System.Windows.Controls.Button Button_W400_PipeInfo_Edit;
        
        internal System.Windows.Controls.Button Button_W400_PipeInfo_EndEdit;
        
        internal System.Windows.Controls.Button Button_W400_PipeInfo_Cancel;
        
        internal System.Windows.Controls.DataGrid DataGrid_PipeInfo;
        
        internal System.Windows.Controls.DataGridComboBoxColumn W400_ColumnCombo_Diameter;
        
        internal System.Windows.Controls.Image Image_W400_Logo;
        
        internal System.Windows.Controls.MenuItem MenuItem_W400_ResetLogo;
        
        internal System.Windows.Controls.Button Button_W400_SelectLogo;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400LogoWidth;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400LogoHeight;
        
        internal System.Windows.Controls.TextBox TextBox_W400_Address1;
        
        internal System.Windows.Controls.TextBox TextBox_W400_Address2;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_RelaxationPhaseBegin;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_PT_T_TestBegin;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_PT_P_TestBegin;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_T_HoldBegin;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_P_HoldBegin;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_PT_P_BeginEnd;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_PT_Result_P_Test;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_T_Begin;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_P_Begin;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_T_End;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_P_End;
        
        internal System.Windows.Controls.TextBlock Textbox_W400_PT_ResultInfo;
        
        internal System.Windows.Controls.TabItem TabItem_W400_MainTest;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_MT_V_TakenAmount;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_MT_V_Allowed;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_MT_P_Sink;
        
        internal System.Windows.Controls.TextBlock TextBlock_W400_MT_Result_PressureSink_Info;
        
        internal System.Windows.Controls.TextBlock TextBlock_W400_MT_Result_Tightness_Info;
        
        internal System.Windows.Controls.StackPanel StackPanel_MT_LineCourse;
        
        internal System.Windows.Controls.RadioButton RadioButton_W400_MT_Uncertain;
        
        internal System.Windows.Controls.StackPanel StackPanel_W400_MT_PSink;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_MT_T_BK;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_MT_P_BK;
        
        internal SK.Controls.TextBox.DNF4.DateTimePicker DateTimePicker_W400_MT_T_EK;
        
        internal SK.Controls.TextBox.DNF4.NumericTextBox NumericTextBox_W400_MT_P_EK;
        
        internal System.Windows.Controls.Button Button_W400_Print;
        
        internal System.Windows.Controls.Primitives.StatusBar StatusBar_Main;
        
        internal System.Windows.Controls.Image Image_Connected_Device;
        
        internal System.Windows.Controls.ProgressBar ProgressBar_State;
        
        internal System.Windows.Controls.Label Label_ProgressBar_State;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/LOG-Control;component/mainwindow.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
                case 1:
                    MainWindow1 = (ZenveRex.MainWindow)target;
                    MainWindow1.Closed += Window_Closed;
                    MainWindow1.Loaded += Window_Loaded;
                    return;
                case 2: TabControl_Menu = (System.Windows.Controls.TabControl)target; return;
                case 3: TabItem_Options_Connection = (System.Windows.Controls.TabItem)target; return;
                case 4: ToolBar_Connection = (System.Windows.Controls.ToolBar)target; return;
                case 5:
                    Button_Find_PreDatLog = (System.Windows.Controls.Button)target;
                    Button_Find_PreDatLog.Click += Button_Find_PreDatLog_Click;
                    return;
                case 6:
                    Button_Find_HyDatLog = (System.Windows.Controls.Button)target;
                    Button_Find_HyDatLog.Click += Button_Find_HyDatLog_Click;
                    return;
                case 7:
                    Button_Disconnect = (System.Windows.Controls.Button)target;
                    Button_Disconnect.Click += Button_Disconnect_Click;
                    return;
                case 8: TabItem_Options_Data = (System.Windows.Controls.TabItem)target; return;
                case 9: ToolBar_Data = (System.Windows.Controls.ToolBar)target; return;
                case 10:
                    Button_Download_AllMeasurements = (System.Windows.Controls.Button)target;
                    Button_Download_AllMeasurements.Click += Button_Download_AllMeasurements_Click;
                    return;
                case 11:
                    Button_Download_RecordInfo = (System.Windows.Controls.Button)target;
                    Button_Download_RecordInfo.Click += Button_Download_RecordInfo_Click;
                    return;
                case 12:
                    Button_Download_SelMeasurements = (System.Windows.Controls.Button)target;
                    Button_Download_SelMeasurements.Click += Button_Download_SelMeasurements_Click;
                    return;
                case 13:
                    Button_DeleteLastRecord = (System.Windows.Controls.Button)target;
                    Button_DeleteLastRecord.Click += Button_DeleteLastRecord_Click;
                    return;
                case 14:
                    Button_DeleteAllRecords = (System.Windows.Controls.Button)target;
                    Button_DeleteAllRecords.Click += Button_DeleteAllRecords_Click;
                    return;
                case 15:
                    Button_ExportAll = (System.Windows.Controls.Button)target;
                    Button_ExportAll.Click += Button_ExportAll_Click;
                    return;
                case 16:
                    Button_Import = (System.Windows.Controls.Button)target;
                    Button_Import.Click += Button_Import_Click;
                    return;
                case 17:
                    Button_Debug_InsertTestData = (System.Windows.Controls.Button)target;
                    Button_Debug_InsertTestData.Click += Button_Debug_InsertTestData_Click;
                    return;
                case 18: TabItem_Options_Chart = (System.Windows.Controls.TabItem)target; return;
                case 19: ToolBar_Chart = (System.Windows.Controls.ToolBar)target; return;
                case 20:
                    Button_EditHeaderInfo = (System.Windows.Controls.Button)target;
                    Button_EditHeaderInfo.Click += Button_EditHeaderInfo_Click;
                    return;
                case 21:
                    Button_PrintChart = (System.Windows.Controls.Button)target;
                    Button_PrintChart.Click += Button_PrintChart_Click;
                    return;
                case 22:
                    Button_SelectXAxisRange = (System.Windows.Controls.Button)target;
                    Button_SelectXAxisRange.Click += Button_SelectXAxisRange_Click;
                    return;
                case 23:
                    Button_UnselectXAxisRange = (System.Windows.Controls.Button)target;
                    Button_UnselectXAxisRange.Click += Button_UnselectXAxisRange_Click;
                    return;
                case 24:
                    Button_InsertTextMark = (System.Windows.Controls.Button)target;
                    Button_InsertTextMark.Click += Button_InsertTextMark_Click;
                    return;
                case 25:
                    Button_SelectPresureDiff = (System.Windows.Controls.Button)target;
                    Button_SelectPresureDiff.Click += Button_SelectPresureDiff_Click;
                    return;
                case 26: TabItem_Formulars = (System.Windows.Controls.TabItem)target; return;
                case 27: ToolBar_Forms = (System.Windows.Controls.ToolBar)target; return;
                case 28:
                    Button_HydrantForm = (System.Windows.Controls.Button)target;
                    Button_HydrantForm.Click += Button_HydrantForm_Click;
                    return;
                case 29: ToolBar_Program = (System.Windows.Controls.ToolBar)target; return;
                case 30:
                    Button_ProgramOptions = (System.Windows.Controls.Button)target;
                    Button_ProgramOptions.Click += Button_ProgramOptions_Click;
                    return;
                case 31: ToolBar_Help = (System.Windows.Controls.ToolBar)target; return;
                case 32:
                    Button_Info = (System.Windows.Controls.Button)target;
                    Button_Info.Click += Button_Info_Click;
                    return;
                case 33:
                    Button_Info_G469 = (System.Windows.Controls.Button)target;
                    Button_Info_G469.Click += Button_Info_G469_Click;
                    return;
                case 34:
                    TabControl_Main = (System.Windows.Controls.TabControl)target;
                    TabControl_Main.SelectionChanged += TabControl_Main_SelectionChanged;
                    return;
                case 35: TabItem_DataView = (System.Windows.Controls.TabItem)target; return;
                case 36: DatePicker_Filter_From = (System.Windows.Controls.DatePicker)target; return;
                case 37: DatePicker_Filter_To = (System.Windows.Controls.DatePicker)target; return;
                case 38:
                    Button_RefreshRecords = (System.Windows.Controls.Button)target;
                    Button_RefreshRecords.Click += Button_RefreshRecords_Click;
                    return;
                case 39:
                    ComboBox_DataLoggers = (System.Windows.Controls.ComboBox)target;
                    ComboBox_DataLoggers.SelectionChanged += ComboBox_DataLoggers_SelectionChanged;
                    return;
                case 40:
                    MenuItem_EditLogger = (System.Windows.Controls.MenuItem)target;
                    MenuItem_EditLogger.Click += MenuItem_EditLogger_Click;
                    return;
                case 41:
                    MenuItem_DeleteLogger = (System.Windows.Controls.MenuItem)target;
                    MenuItem_DeleteLogger.Click += MenuItem_DeleteLogger_Click;
                    return;
                case 42:
                    DataGrid_Records = (System.Windows.Controls.DataGrid)target;
                    DataGrid_Records.SelectionChanged += DataGrid_Records_SelectionChanged;
                    return;
                case 43:
                    ((System.Windows.Controls.ContextMenu)target).Opened += DataGrid_Records_ContextMenu_Opened;
                    return;
                case 44:
                    MenuItem_ShowRecordChart = (System.Windows.Controls.MenuItem)target;
                    MenuItem_ShowRecordChart.Click += MenuItem_ShowRecordChart_Click;
                    return;
                case 45:
                    MenuItem_AddRecordChart = (System.Windows.Controls.MenuItem)target;
                    MenuItem_AddRecordChart.Click += MenuItem_AddRecordChart_Click;
                    return;
                case 46:
                    MenuItem_EditRecord = (System.Windows.Controls.MenuItem)target;
                    MenuItem_EditRecord.Click += MenuItem_EditRecord_Click;
                    return;
                case 47:
                    MenuItem_DeleteRecord = (System.Windows.Controls.MenuItem)target;
                    MenuItem_DeleteRecord.Click += MenuItem_DeleteRecord_Click;
                    return;
                case 48:
                    MenuItem_W400Test = (System.Windows.Controls.MenuItem)target;
                    MenuItem_W400Test.Click += MenuItem_W400Test_Click;
                    return;
                case 49:
                    MenuItem_G469Test = (System.Windows.Controls.MenuItem)target;
                    MenuItem_G469Test.Click += MenuItem_G469Test_Click;
                    return;
                case 50:
                    MenuTem_Export_RecordToCSV = (System.Windows.Controls.MenuItem)target;
                    MenuTem_Export_RecordToCSV.Click += MenuTem_Export_RecordToCSV_Click;
                    return;
                case 51:
                    MenuItem_Export_RecordToXml = (System.Windows.Controls.MenuItem)target;
                    MenuItem_Export_RecordToXml.Click += MenuItem_Export_RecordToXml_Click;
                    return;
                case 52:
                    MenuItem_SumTotalFlow = (System.Windows.Controls.MenuItem)target;
                    MenuItem_SumTotalFlow.Click += MenuItem_SumTotalFlow_Click;
                    return;
                case 53: MenuItem_HydrantForm = (System.Windows.Controls.MenuItem)target; return;
                case 54:
                    MenuItem_CreateNewHydrantForm = (System.Windows.Controls.MenuItem)target;
                    MenuItem_CreateNewHydrantForm.Click += MenuItem_CreateNewHydrantForm_Click;
                    return;
                case 55:
                    MenuItem_ShowHydrantForm = (System.Windows.Controls.MenuItem)target;
                    MenuItem_ShowHydrantForm.Click += MenuItem_ShowHydrantForm_Click;
                    return;
                case 56:
                    MenuItem_DeleteHydrantForm = (System.Windows.Controls.MenuItem)target;
                    MenuItem_DeleteHydrantForm.Click += MenuItem_DeleteHydrantForm_Click;
                    return;
                case 57:
                    MenuItem_TimeCorrection = (System.Windows.Controls.MenuItem)target;
                    MenuItem_TimeCorrection.Click += MenuItem_TimeCorrection_Click;
                    return;
                case 58: Separator_GPS = (System.Windows.Controls.Separator)target; return;
                case 59:
                    MenuItem_ShowGPSData = (System.Windows.Controls.MenuItem)target;
                    MenuItem_ShowGPSData.Click += MenuItem_ShowGPSData_Click;
                    return;
                case 60:
                    MenuItem_ShowInfo = (System.Windows.Controls.MenuItem)target;
                    MenuItem_ShowInfo.Click += MenuItem_ShowInfo_Click;
                    return;
                case 61:
                    Button_TotalFlowSum = (System.Windows.Controls.Button)target;
                    Button_TotalFlowSum.Click += Button_TotalFlowSum_Click;
                    return;
                case 62:
                    Button_First_Record_Page = (System.Windows.Controls.Button)target;
                    Button_First_Record_Page.Click += Button_First_Record_Page_Click;
                    return;
                case 63:
                    Button_Prev_Record_Page = (System.Windows.Controls.Button)target;
                    Button_Prev_Record_Page.Click += Button_Prev_Record_Page_Click;
                    return;
                case 64: Label_Record_SelectedPage = (System.Windows.Controls.Label)target; return;
                case 65:
                    Button_Next_Record_Page = (System.Windows.Controls.Button)target;
                    Button_Next_Record_Page.Click += Button_Next_Record_Page_Click;
                    return;
                case 66:
                    Button_Last_Record_Page = (System.Windows.Controls.Button)target;
                    Button_Last_Record_Page.Click += Button_Last_Record_Page_Click;
                    return;
                case 67: DataGrid_PreDatLogMeasurements = (System.Windows.Controls.DataGrid)target; return;
                case 68:
                case 70:
                    ((System.Windows.Controls.MenuItem)target).Click += MenuItem_PrintMeasureTable_Click;
                    return;
                case 69: DataGrid_HyDatLogMeasurements = (System.Windows.Controls.DataGrid)target; return;
                case 71: DataGridColumn_HyDatLog_Pressure = (System.Windows.Controls.DataGridTextColumn)target; return;
                case 72: DataGridColumn_HyDatLog_Flow = (System.Windows.Controls.DataGridTextColumn)target; return;
                case 73: DataGridColumn_HyDatLog_Turbidity = (System.Windows.Controls.DataGridTextColumn)target; return;
                case 74: DataGridColumn_HyDatLog_Conductivity = (System.Windows.Controls.DataGridTextColumn)target; return;
                case 75:
                    Button_First_Measure_Page = (System.Windows.Controls.Button)target;
                    Button_First_Measure_Page.Click += Button_First_Measure_Page_Click;
                    return;
                case 76:
                    Button_Prev_Measure_Page = (System.Windows.Controls.Button)target;
                    Button_Prev_Measure_Page.Click += Button_Prev_Measure_Page_Click;
                    return;
                case 77: Label_Measurement_SelectedPage = (System.Windows.Controls.Label)target; return;
                case 78:
                    Button_Next_Measure_Page = (System.Windows.Controls.Button)target;
                    Button_Next_Measure_Page.Click += Button_Next_Measure_Page_Click;
                    return;
                case 79:
                    Button_Last_Measure_Page = (System.Windows.Controls.Button)target;
                    Button_Last_Measure_Page.Click += Button_Last_Measure_Page_Click;
                    return;
                case 80: Expander_Main = (System.Windows.Controls.Expander)target; return;
                case 81:
                    Button_ReloadDeviceProperties = (System.Windows.Controls.Button)target;
                    Button_ReloadDeviceProperties.Click += Button_ReloadDeviceProperties_Click;
                    return;
                case 82:
                    Button_StoreDeviceProperties = (System.Windows.Controls.Button)target;
                    Button_StoreDeviceProperties.Click += Button_StoreDeviceProperties_Click;
                    return;
                case 83: TabControl_Operations = (System.Windows.Controls.TabControl)target; return;
                case 84: GridBox_CustomerData = (System.Windows.Controls.Grid)target; return;
                case 85: TextBox_Company = (System.Windows.Controls.TextBox)target; return;
                case 86: TextBox_DeviceName = (System.Windows.Controls.TextBox)target; return;
                case 87: TextBox_Street = (System.Windows.Controls.TextBox)target; return;
                case 88: TextBox_ZipCode = (System.Windows.Controls.TextBox)target; return;
                case 89: TextBox_Location = (System.Windows.Controls.TextBox)target; return;
                case 90: TextBox_Phone = (System.Windows.Controls.TextBox)target; return;
                case 91: GroupBox_DisplayOptions = (System.Windows.Controls.GroupBox)target; return;
                case 92: Label_LCD_Options_Brighness = (System.Windows.Controls.Label)target; return;
                case 93: Slider_LCD_Options_Brighness = (System.Windows.Controls.Slider)target; return;
                case 94: Label_LCD_Options_Contrast = (System.Windows.Controls.Label)target; return;
                case 95: Grid_LCD_Options_Contrast = (System.Windows.Controls.Grid)target; return;
                case 96: Slider_LCD_Options_Contrast = (System.Windows.Controls.Slider)target; return;
                case 97: TextBox_LightingTime = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 98: DatePicker_Manually_Date = (System.Windows.Controls.DatePicker)target; return;
                case 99: TimePicker_Manually_Time = (SK.Controls.TextBox.DNF4.TimePicker)target; return;
                case 100:
                    Button_SetManualyDateTime = (System.Windows.Controls.Button)target;
                    Button_SetManualyDateTime.Click += Button_SetManualyDateTime_Click;
                    return;
                case 101:
                    Button_SetPcDateTime = (System.Windows.Controls.Button)target;
                    Button_SetPcDateTime.Click += Button_SetPcDateTime_Click;
                    return;
                case 102:
                    Button_ShowLoggerTime = (System.Windows.Controls.Button)target;
                    Button_ShowLoggerTime.Click += Button_ShowDeviceTime_Click;
                    return;
                case 103: TabItem_RTMC = (System.Windows.Controls.TabItem)target; return;
                case 104:
                    Button_RealTimeMeasure_Start = (System.Windows.Controls.Button)target;
                    Button_RealTimeMeasure_Start.Click += Button_RealTimeMeasure_Start_Click;
                    return;
                case 105:
                    Button_RealTimeMeasure_Stop = (System.Windows.Controls.Button)target;
                    Button_RealTimeMeasure_Stop.Click += Button_RealTimeMeasure_Stop_Click;
                    return;
                case 106:
                    Button_RealTimeMeasure_RunningMeasure = (System.Windows.Controls.Button)target;
                    Button_RealTimeMeasure_RunningMeasure.Click += Button_RealTimeMeasure_RunningMeasure_Click;
                    return;
                case 107:
                    Button_RealTimeMeasure_RunningMeasureClose = (System.Windows.Controls.Button)target;
                    Button_RealTimeMeasure_RunningMeasureClose.Click += Button_RealTimeMeasure_RunningMeasureClose_Click;
                    return;
                case 108:
                    Button_RealTimeMeasure_RunningMeasureStop = (System.Windows.Controls.Button)target;
                    Button_RealTimeMeasure_RunningMeasureStop.Click += Button_RealTimeMeasure_RunningMeasureStop_Click;
                    return;
                case 109: GroupBox_RTMC_Options = (System.Windows.Controls.GroupBox)target; return;
                case 110: Grid_RTMC_Options = (System.Windows.Controls.Grid)target; return;
                case 111: TextBox_RTMC_Measurename = (System.Windows.Controls.TextBox)target; return;
                case 112: TextBox_RTMC_Interval = (System.Windows.Controls.TextBox)target; return;
                case 113:
                    ComboBox_RTMC_MeasureChannels = (System.Windows.Controls.ComboBox)target;
                    ComboBox_RTMC_MeasureChannels.SelectionChanged += ComboBox_RTMC_MeasureChannels_SelectionChanged;
                    return;
                case 114: WrapPanel_RTMC_MeasureChannels = (System.Windows.Controls.WrapPanel)target; return;
                case 115: CheckBox_RTMC_Preasure = (System.Windows.Controls.CheckBox)target; return;
                case 116: CheckBox_RTMC_Temperature = (System.Windows.Controls.CheckBox)target; return;
                case 117: CheckBox_RTMC_Pulse = (System.Windows.Controls.CheckBox)target; return;
                case 118: CheckBox_RTMC_Flow = (System.Windows.Controls.CheckBox)target; return;
                case 119: CheckBox_RTMC_RecordInLogger = (System.Windows.Controls.CheckBox)target; return;
                case 120: CheckBox_RTCM_RecordInDb = (System.Windows.Controls.CheckBox)target; return;
                case 121: Grid_RTMC_Values = (System.Windows.Controls.Grid)target; return;
                case 122: Label_RTMC_Preasure_Title = (System.Windows.Controls.Label)target; return;
                case 123: Label_RTMC_Temperature_Title = (System.Windows.Controls.Label)target; return;
                case 124: Label_RTMC_Pulse_Title = (System.Windows.Controls.Label)target; return;
                case 125: Label_RTMC_Flow_Title = (System.Windows.Controls.Label)target; return;
                case 126: Label_RTMC_Turbidity_Title = (System.Windows.Controls.Label)target; return;
                case 127: Label_RTMC_Conductivity_Title = (System.Windows.Controls.Label)target; return;
                case 128: Label_RTMC_Preasure = (System.Windows.Controls.Label)target; return;
                case 129: Label_RTMC_Temperature = (System.Windows.Controls.Label)target; return;
                case 130: Label_RTMC_Pulse = (System.Windows.Controls.Label)target; return;
                case 131: Label_RTMC_Flow = (System.Windows.Controls.Label)target; return;
                case 132: Label_RTMC_Turbidity = (System.Windows.Controls.Label)target; return;
                case 133: Label_RTMC_Conductivity = (System.Windows.Controls.Label)target; return;
                case 134: TabItem_TCM = (System.Windows.Controls.TabItem)target; return;
                case 135: TextBox_TCM_Measurename = (System.Windows.Controls.TextBox)target; return;
                case 136: TextBox_TCM_Interval = (System.Windows.Controls.TextBox)target; return;
                case 137: DatePicker_TCM_StartDate = (System.Windows.Controls.DatePicker)target; return;
                case 138: TimePicker_TCM_StartTime = (SK.Controls.TextBox.DNF4.TimePicker)target; return;
                case 139:
                    MenuItem_HeaderStartTimeNow = (System.Windows.Controls.MenuItem)target;
                    MenuItem_HeaderStartTimeNow.Click += MenuItem_HeaderStartTimeNow_Click;
                    return;
                case 140:
                    Button_TCM_StartNow = (System.Windows.Controls.Button)target;
                    Button_TCM_StartNow.Click += Button_TCM_StartNow_Click;
                    return;
                case 141: DatePicker_TCM_StopDate = (System.Windows.Controls.DatePicker)target; return;
                case 142: TimePicker_TCM_StopTime = (SK.Controls.TextBox.DNF4.TimePicker)target; return;
                case 143:
                    MenuItem_HeaderStopTimeNow = (System.Windows.Controls.MenuItem)target;
                    MenuItem_HeaderStopTimeNow.Click += MenuItem_HeaderStopTimeNow_Click;
                    return;
                case 144:
                    Button_TCM_StopNow = (System.Windows.Controls.Button)target;
                    Button_TCM_StopNow.Click += Button_TCM_StopNow_Click;
                    return;
                case 145: CheckBox_TCM_EneabledTimer = (System.Windows.Controls.CheckBox)target; return;
                case 146:
                    Button_TCM_Start = (System.Windows.Controls.Button)target;
                    Button_TCM_Start.Click += Button_TCM_Start_Click;
                    return;
                case 147:
                    Button_TCM_StopTimer = (System.Windows.Controls.Button)target;
                    Button_TCM_StopTimer.Click += Button_TCM_Stop_Click;
                    return;
                case 148: CheckBox_TCM_Preasure = (System.Windows.Controls.CheckBox)target; return;
                case 149: CheckBox_TCM_Temperature = (System.Windows.Controls.CheckBox)target; return;
                case 150: CheckBox_TCM_Pulse = (System.Windows.Controls.CheckBox)target; return;
                case 151: CheckBox_TCM_Flow = (System.Windows.Controls.CheckBox)target; return;
                case 152: TabItem_G469 = (System.Windows.Controls.TabItem)target; return;
                case 153:
                    ComboBox_SelectedTestData = (System.Windows.Controls.ComboBox)target;
                    ComboBox_SelectedTestData.SelectionChanged += ComboBox_SelectedTestData_SelectionChanged;
                    return;
                case 154:
                    DateTimePicker_G469_TestDate = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_G469_TestDate);
                    return;
                case 155: TextBox_G469_TestLocation = (System.Windows.Controls.TextBox)target; return;
                case 156: TextBox_G469_Street = (System.Windows.Controls.TextBox)target; return;
                case 157: TextBox_G469_Company = (System.Windows.Controls.TextBox)target; return;
                case 158: TextBox_G469_ExecuterName = (System.Windows.Controls.TextBox)target; return;
                case 159: TextBox_G469_OrderNumber = (System.Windows.Controls.TextBox)target; return;
                case 160:
                    ComboBox_PipeDiameters = (System.Windows.Controls.ComboBox)target;
                    ComboBox_PipeDiameters.SelectionChanged += ComboBox_PipeDiameters_SelectionChanged;
                    return;
                case 161: TextBox_G469_TestLength = (System.Windows.Controls.TextBlock)target; return;
                case 162:
                    NumericTextBox_G469_TestLength = (SK.Controls.TextBox.DNF4.NumericTextBox)target;
                    NumericTextBox_G469_TestLength.ValueChanged += NumericTextBox_G469_TestLength_ValueChanged;
                    return;
                case 163: TextBlock_G469_PowerVolume = (System.Windows.Controls.TextBlock)target; return;
                case 164: TextBox_G469_PowerVolume = (System.Windows.Controls.TextBox)target; return;
                case 165:
                    DateTimePicker_G469_MeasureBegin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_G469_MeasureBegin);
                    return;
                case 166:
                    DateTimePicker_G469_MeasureEnd = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_G469_MeasureEnd);
                    return;
                case 167:
                    DateTimePicker_G469_StrengthTestBegin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_G469_StrengthTestBegin);
                    return;
                case 168:
                    DateTimePicker_G469_ContractionTimeBegin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_G469_ContractionTimeBegin);
                    return;
                case 169:
                    DateTimePicker_G469_LeakTestingBegin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_G469_LeakTestingBegin);
                    return;
                case 170: TextBox_G469_StrengthTest = (System.Windows.Controls.TextBox)target; return;
                case 171: TextBox_G469_ContractionTime = (System.Windows.Controls.TextBox)target; return;
                case 172: TextBox_G469_LeakTesting = (System.Windows.Controls.TextBox)target; return;
                case 173:
                    Button_G469_CheckInputs = (System.Windows.Controls.Button)target;
                    Button_G469_CheckInputs.Click += Button_G469_CheckInputs_Click;
                    return;
                case 174:
                    Button_G469_Print = (System.Windows.Controls.Button)target;
                    Button_G469_Print.Click += Button_G469_Print_Click;
                    return;
                case 175: TextBlock_G469_Result = (System.Windows.Controls.TextBlock)target; return;
                case 176: TextBlock_G469_Result_Errors = (System.Windows.Controls.TextBox)target; return;
                case 177:
                    MenuItem_G400_ResetLogo = (System.Windows.Controls.MenuItem)target;
                    MenuItem_G400_ResetLogo.Click += MenuItem_G400_ResetLogo_Click;
                    return;
                case 178:
                    Button_G469_SelectLogo = (System.Windows.Controls.Button)target;
                    Button_G469_SelectLogo.Click += Button_G469_SelectLogo_Click;
                    return;
                case 179: NumericTextBox_G469LogoWidth = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 180: NumericTextBox_G469LogoHeight = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 181: TextBox_G469_Address1 = (System.Windows.Controls.TextBox)target; return;
                case 182: TextBox_G469_Address2 = (System.Windows.Controls.TextBox)target; return;
                case 183: TabItem_W400_2 = (System.Windows.Controls.TabItem)target; return;
                case 184:
                    TabControl_W400_2 = (System.Windows.Controls.TabControl)target;
                    TabControl_W400_2.SelectionChanged += TabControl_W400_2_SelectionChanged;
                    return;
                case 185: TabItem_W400_TestData = (System.Windows.Controls.TabItem)target; return;
                case 186:
                    DateTimePicker_W400_TestDate = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_W400_TestDate);
                    return;
                case 187: TextBox_W400_TestLocation = (System.Windows.Controls.TextBox)target; return;
                case 188: TextBox_W400_Street = (System.Windows.Controls.TextBox)target; return;
                case 189: TextBox_W400_Company = (System.Windows.Controls.TextBox)target; return;
                case 190: TextBox_W400_ExecuterName = (System.Windows.Controls.TextBox)target; return;
                case 191: ComboBox_W400_Material = (System.Windows.Controls.ComboBox)target; return;
                case 192: ComboBox_W400_STP = (System.Windows.Controls.ComboBox)target; return;
                case 193: ComboBox_W400_SDR = (System.Windows.Controls.ComboBox)target; return;
                case 194: ComboBox_W400_Weather = (System.Windows.Controls.ComboBox)target; return;
                case 195: NumericTextBox_W400_Temperature = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 196: TextBox_W400_PressureStep = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 197:
                    ToolBar_W400_PipeInfo = (System.Windows.Controls.ToolBar)target;
                    ToolBar_W400_PipeInfo.Loaded += ToolBar_W400_PipeInfo_Loaded;
                    return;
                case 198:
                    Button_W400_PipeInfo_Add = (System.Windows.Controls.Button)target;
                    Button_W400_PipeInfo_Add.Click += Button_W400_PipeInfo_Add_Click;
                    return;
                case 199:
                    Button_W400_PipeInfo_Remove = (System.Windows.Controls.Button)target;
                    Button_W400_PipeInfo_Remove.Click += Button_W400_PipeInfo_Remove_Click;
                    return;
                case 200:
                    Button_W400_PipeInfo_Edit = (System.Windows.Controls.Button)target;
                    Button_W400_PipeInfo_Edit.Click += Button_W400_PipeInfo_Edit_Click;
                    return;
                case 201:
                    Button_W400_PipeInfo_EndEdit = (System.Windows.Controls.Button)target;
                    Button_W400_PipeInfo_EndEdit.Click += Button_W400_PipeInfo_EndEdit_Click;
                    return;
                case 202:
                    Button_W400_PipeInfo_Cancel = (System.Windows.Controls.Button)target;
                    Button_W400_PipeInfo_Cancel.Click += Button_W400_PipeInfo_Cancel_Click;
                    return;
                case 203:
                    DataGrid_PipeInfo = (System.Windows.Controls.DataGrid)target;
                    DataGrid_PipeInfo.SelectionChanged += DataGrid_Records_SelectionChanged;
                    DataGrid_PipeInfo.CellEditEnding += DataGrid_PipeInfo_CellEditEnding;
                    return;
                case 204: W400_ColumnCombo_Diameter = (System.Windows.Controls.DataGridComboBoxColumn)target; return;
                case 205: Image_W400_Logo = (System.Windows.Controls.Image)target; return;
                case 206:
                    MenuItem_W400_ResetLogo = (System.Windows.Controls.MenuItem)target;
                    MenuItem_W400_ResetLogo.Click += MenuItem_W400_ResetLogo_Click;
                    return;
                case 207:
                    Button_W400_SelectLogo = (System.Windows.Controls.Button)target;
                    Button_W400_SelectLogo.Click += Button_W400_SelectLogo_Click;
                    return;
                case 208: NumericTextBox_W400LogoWidth = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 209: NumericTextBox_W400LogoHeight = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 210: TextBox_W400_Address1 = (System.Windows.Controls.TextBox)target; return;
                case 211: TextBox_W400_Address2 = (System.Windows.Controls.TextBox)target; return;
                case 212:
                    DateTimePicker_W400_RelaxationPhaseBegin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachDateTimeDrop(DateTimePicker_W400_RelaxationPhaseBegin);
                    return;
                case 213:
                    DateTimePicker_W400_PT_T_TestBegin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachW400DateTimeDrop(DateTimePicker_W400_PT_T_TestBegin);
                    return;
                case 214:
                    NumericTextBox_W400_PT_P_TestBegin = (SK.Controls.TextBox.DNF4.NumericTextBox)target;
                    AttachPressureDrop(NumericTextBox_W400_PT_P_TestBegin);
                    return;
                case 215:
                    DateTimePicker_W400_T_HoldBegin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachW400DateTimeDrop(DateTimePicker_W400_T_HoldBegin);
                    return;
                case 216:
                    NumericTextBox_W400_P_HoldBegin = (SK.Controls.TextBox.DNF4.NumericTextBox)target;
                    AttachPressureDrop(NumericTextBox_W400_P_HoldBegin);
                    return;
                case 217: NumericTextBox_W400_PT_P_BeginEnd = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 218: NumericTextBox_W400_PT_Result_P_Test = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 219:
                    DateTimePicker_W400_T_Begin = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachW400DateTimeDrop(DateTimePicker_W400_T_Begin);
                    return;
                case 220: NumericTextBox_W400_P_Begin = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 221:
                    DateTimePicker_W400_T_End = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachW400DateTimeDrop(DateTimePicker_W400_T_End);
                    return;
                case 222: NumericTextBox_W400_P_End = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 223: Textbox_W400_PT_ResultInfo = (System.Windows.Controls.TextBlock)target; return;
                case 224: TabItem_W400_MainTest = (System.Windows.Controls.TabItem)target; return;
                case 225: NumericTextBox_W400_MT_V_TakenAmount = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 226: NumericTextBox_W400_MT_V_Allowed = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 227: NumericTextBox_W400_MT_P_Sink = (SK.Controls.TextBox.DNF4.NumericTextBox)target; return;
                case 228: TextBlock_W400_MT_Result_PressureSink_Info = (System.Windows.Controls.TextBlock)target; return;
                case 229: TextBlock_W400_MT_Result_Tightness_Info = (System.Windows.Controls.TextBlock)target; return;
                case 230: StackPanel_MT_LineCourse = (System.Windows.Controls.StackPanel)target; return;
                case 231: RadioButton_W400_MT_Uncertain = (System.Windows.Controls.RadioButton)target; return;
                case 232: StackPanel_W400_MT_PSink = (System.Windows.Controls.StackPanel)target; return;
                case 233:
                    DateTimePicker_W400_MT_T_BK = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachW400DateTimeDrop(DateTimePicker_W400_MT_T_BK);
                    return;
                case 234:
                    NumericTextBox_W400_MT_P_BK = (SK.Controls.TextBox.DNF4.NumericTextBox)target;
                    AttachPressureDrop(NumericTextBox_W400_MT_P_BK);
                    return;
                case 235:
                    DateTimePicker_W400_MT_T_EK = (SK.Controls.TextBox.DNF4.DateTimePicker)target;
                    AttachW400DateTimeDrop(DateTimePicker_W400_MT_T_EK);
                    return;
                case 236:
                    NumericTextBox_W400_MT_P_EK = (SK.Controls.TextBox.DNF4.NumericTextBox)target;
                    AttachPressureDrop(NumericTextBox_W400_MT_P_EK);
                    return;
                case 237:
                    Button_W400_Print = (System.Windows.Controls.Button)target;
                    Button_W400_Print.Click += Button_W400_Print_Click;
                    return;
                case 238: StatusBar_Main = (System.Windows.Controls.Primitives.StatusBar)target; return;
                case 239: Image_Connected_Device = (System.Windows.Controls.Image)target; return;
                case 240: ProgressBar_State = (System.Windows.Controls.ProgressBar)target; return;
                case 241: Label_ProgressBar_State = (System.Windows.Controls.Label)target; return;
            }
            _contentLoaded = true;
        }
        
        private void AttachDateTimeDrop(System.Windows.UIElement element) {
            element.PreviewDragOver += DateTimePicker_DateTime_PreviewDragOver;
            element.PreviewDrop += DateTimePicker_DateTime_PreviewDrop;
        }
        
        private void AttachW400DateTimeDrop(System.Windows.UIElement element) {
            element.PreviewDragOver += DateTimePicker_W400_PreviewDragOver;
            element.PreviewDrop += DateTimePicker_W400_PreviewDrop;
        }
        
        private void AttachPressureDrop(System.Windows.UIElement element) {
            element.PreviewDragOver += NumericTextBox_Pressure_PreviewDragOver;
            element.PreviewDrop += NumericTextBox_Pressure_PreviewDrop;
        }
    }
}

#pragma warning restore 1591
