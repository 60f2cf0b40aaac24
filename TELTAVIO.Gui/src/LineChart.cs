/*
 * A WPF chart control, derived from Grid, that draws measurement lines for pressure, temperature,
 * pulse, flow, turbidity and conductivity, and shows their summary values. The constructor sets
 * step counts and empty collections and builds the axes before the markup is loaded, then binds
 * the legend list to LineItems. When the control loads, it sizes the drawing canvas from the
 * screen work area and redraws. Replacing the data adapter or a record's line state rebuilds the
 * data source and then redraws. A change to either X-axis limit only sets a flag, so the Y-axis
 * range is recalculated later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Windows.Controls;

using TELTAVIO.Devices;
using TELTAVIO.Gui.Chart;

namespace TELTAVIO.Gui
{
    public partial class LineChart : System.Windows.Controls.Grid
    {
        #region Fields
        /// <summary>
        /// Number of major and minor tick steps on the value axes; the constructor sets them to 10
        /// and 20.
        /// </summary>
        private uint pMajorStepCount;
        private uint pMinorStepCount;
        private ChartAxis pPreasureAxis;
        private ChartAxis pTemperatureAxis;
        private ChartAxis pPulseAxis;
        private ChartAxis pFlowAxis;
        private ChartAxis pTurbidityAxis;
        private ChartAxis pConductivityAxis;

        /// <summary>
        /// Step count for the time axis. Its property setter redraws only when a data adapter and a
        /// record source are both present.
        /// </summary>
        private uint pXAxisStepCount = 0;
        private LineChartMode pDataSourceMode = LineChartMode.Database;
        /// <summary>
        /// The current data adapter. It is set only through the DataAdapter property, which
        /// rebuilds the data source and redraws each time.
        /// </summary>
        private TELTAVIO.Data.V3.TELTAVIODataAdapter pDataAdapter = null;
        private bool pIsReportChart = false;
        private Cursor pDefaultCursor = Cursors.Cross;
        private Cursor pSelectRangeCursor = Cursors.Cross;
        /// <summary>
        /// Starts at DateTime.MaxValue, so any real time compares as earlier when the earliest time
        /// is being found.
        /// </summary>
        private DateTime startTime = DateTime.MaxValue;
        /// <summary>
        /// Starts as true so the first render calculates the Y-axis range. Each change to the
        /// X-axis minimum or maximum sets it to true again.
        /// </summary>
        private bool pInvalidateYAxisRange = true;

        /// <summary>
        /// Each measurement kind has its own palette of ten brushes and an index into it. The
        /// indexes are reset through ResetLineBrushes whenever a record's line state changes.
        /// </summary>
        private Brush[] pPreasureLineBrushes = new Brush[] { Brushes.Red, Brushes.DarkGreen, Brushes.Orange, Brushes.Crimson, Brushes.DarkCyan, Brushes.DarkSalmon, Brushes.Olive, Brushes.RoyalBlue, Brushes.Thistle, Brushes.Teal };
        private int pPreasureLineBrushes_Index = 0;
        private Brush[] pTemperatureLineBrushes = new Brush[] { Brushes.Green, Brushes.Maroon, Brushes.GreenYellow, Brushes.Navy, Brushes.Peru, Brushes.Pink, Brushes.Goldenrod, Brushes.Indigo, Brushes.Brown, Brushes.BurlyWood };
        private int pTemperatureLineBrushes_Index = 0;
        private Brush[] pPulseLineBrushes = new Brush[] { Brushes.Black, Brushes.DarkGray, Brushes.Chocolate, Brushes.DarkOliveGreen, Brushes.DeepPink, Brushes.Khaki, Brushes.MediumVioletRed, Brushes.PeachPuff, Brushes.SandyBrown, Brushes.Yellow };
        private int pPulseLineBrushes_Index = 0;
        private Brush[] pFlowLineBrushes = new Brush[] { Brushes.Blue, Brushes.SeaGreen, Brushes.Tomato, Brushes.SkyBlue, Brushes.DarkViolet, Brushes.Gold, Brushes.SlateGray, Brushes.RoyalBlue, Brushes.SpringGreen, Brushes.MediumPurple };
        private int pFlowLineBrushes_Index = 0;
        private Brush[] pTurbidityLineBrushes = new Brush[] { Brushes.DarkViolet, Brushes.Magenta, Brushes.MistyRose, Brushes.PaleVioletRed, Brushes.Pink, Brushes.Tomato, Brushes.Purple, Brushes.Teal, Brushes.SpringGreen, Brushes.MediumPurple };
        private int pTurbidityLineBrushes_Index = 0;
        private Brush[] pConductivityLineBrushes = new Brush[] { Brushes.DarkGreen, Brushes.SeaGreen, Brushes.Lime, Brushes.SkyBlue, Brushes.DarkViolet, Brushes.Gold, Brushes.SlateGray, Brushes.RoyalBlue, Brushes.SpringGreen, Brushes.MediumPurple };
        private int pConductivityLineBrushes_Index = 0;

        private bool LockRender = false;
        private double majorStepLength = 5;
        private double minorStepLength = 2;
        private double line_Stroke_Normal = 1;
        private Brush pMajorStepLineBrush = Brushes.Silver;
        private double vStepLabelSpace = 2;
        private Size? pManuallyScreenSize = null;
        private MouseOperationType pMouseOperation = MouseOperationType.None;
        /// <summary>
        /// Overlay rectangle for selecting a time range with the mouse. The constructor sets its
        /// blue outline, its thickness and its translucent fill.
        /// </summary>
        private Rectangle pRact_XAxisRangeSelection = new Rectangle();
        /// <summary>
        /// Start position and time of the range selection in progress. The time starts at
        /// DateTime.MinValue.
        /// </summary>
        private uint pSelectedXAxisRangeStart = 0;
        private DateTime pSelectedXAxisTime = DateTime.MinValue;
        private Point? pSelectedMarkPosition = null;
        private MouseMoveOperytionType pMouseMoveOperation = MouseMoveOperytionType.None;
        private LineChartData pSelectedLineIntervalViewData = null;
        private Shape pLineIntervalViewShape = null;
        private Point? pLastSelectedLineIntervalViewPoint = null;
        private DateTime? pRTM_StartTime = null;

        // Backing fields of the events and properties in the other parts of this class.
        private EventHandler pCloseDiagramm;
        private ChartAxis pTimeAxis;
        private ChartAxis pYAxisPercent;
        private ChartAxis pPrimaryYAxis;
        private Dictionary<UInt64, RecordLineState> pRecordLineEnabledStates;
        private ObservableCollection<ChartMarkItem> pMarkItems;
        private ObservableCollection<LineChartData> pLineItems;
        private Dictionary<UInt64, DataTable> pMeasurementTables;
        private DateTime? pSmallestStartTime;
        private DateTime? pGreatestStopTime;
        private double? pSmallestPreasure;
        private double? pGreatestPreasure;
        private double? pSmallestPulse;
        private double? pGreatestPulse;
        private double? pSmallestTurbidity;
        private double? pGreatestTurbidity;
        private double? pSmallestConductivity;
        private double? pGreatestConductivity;
        private uint? pSmallestInterval;
        private ChartMarkItem pSelectedPresureDiffMarkBegin;
        private ChartMarkItem pSelectedPresureDiffMarkEnd;
        private double? pSelectedPreasureDiffStartValue;
        private LinkedList<DataLoggerMeasurement> pRealTimeDataSource;
        private bool pIsTimeDrageAndDropEnabled;
        #endregion

        #region Constructors
        /// <summary>
        /// Fills every collection before InitializeComponent and before the Loaded handler, so code
        /// that runs during markup loading or binding never finds a null collection.
        /// </summary>
        public LineChart()
        {
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();

            // Setting XAxisStepCount here does not redraw, because DataAdapter is still null at
            // this point.
            this.XAxisStepCount = 0;
            this.MajorStepCount = 10;
            this.MinorStepCount = 20;
            this.MarkItems = new ObservableCollection<ChartMarkItem>();
            this.MeasurementTables = new Dictionary<ulong, DataTable>();
            this.LineItems = new ObservableCollection<LineChartData>();
            this.RecordLineEnabledStates = new Dictionary<ulong, RecordLineState>();
            // The axis objects are created before the markup is loaded.
            this.InitializeAxis();

            InitializeComponent();

            this.DataContext = Utils.LanguageManager;
            // The legend list binds directly to LineItems, so adding or removing a line item shows
            // up in the legend.
            this.ListView_Legends.DataContext = this.LineItems;

            this.Loaded += new RoutedEventHandler(LineChart_Loaded);
            this.pRact_XAxisRangeSelection.Stroke = Brushes.Blue;
            this.pRact_XAxisRangeSelection.StrokeThickness = 1;
            // BrushConverter parses the hex color string. The "as" cast leaves Fill null if the
            // result is not a SolidColorBrush.
            this.pRact_XAxisRangeSelection.Fill = converter.ConvertFromString("#65004BF2") as SolidColorBrush;

            this.SynchronizedCharts = new List<LineChart>();
            this.IsMainChart = false;
            this.IsChartSynchronizeEnable = false;
            this.IsHyDatLogChart = false;
            // IsPreDatLogChart is always the opposite of IsHyDatLogChart. Both have private
            // setters, and this is the only place in the file that assigns them.
            this.IsPreDatLogChart = !(this.IsHyDatLogChart);
            this.SelectedPresureDiffMarkBegin = null;
            this.SelectedPresureDiffMarkEnd = null;
            this.RealTimeDataSource = new LinkedList<DataLoggerMeasurement>();

            // The cross cursor over the plot area is the default, and it is the same cursor that
            // range selection uses.
            this.Canvas_Lines.Cursor = this.pDefaultCursor;
        }
        #endregion

        #region Events


        /// <summary>
        /// Sets the language data context again and fills in the axis captions before the first
        /// full redraw.
        /// </summary>
        void LineChart_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = Utils.LanguageManager;
            this.RefreshLanguage();

            // The canvas takes 80% of the work-area width and 60% of its height. For example, a
            // 1920×1040 work area gives a 1536×624 canvas.
            this.Canvas_Lines.Width = SystemParameters.WorkArea.Width / 100 * 80;
            this.Canvas_Lines.Height = SystemParameters.WorkArea.Height / 100 * 60;

            this.RefreshChart();
        }

        void LineChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Builds the axis captions from localized headers. Pressure and flow get a unit suffix
        /// that follows the active converter unit, and temperature always gets °C.
        /// </summary>
        private void RefreshLanguage()
        {
            
            // Without a language manager, the captions are left as they are.
            if (Utils.LanguageManager != null)
            {
                this.PreasureAxis.Text = Utils.LanguageManager["Header_Preasure"];
                // Only Bar and MilliBar add a suffix. Any other pressure unit leaves the caption
                // with no unit.
                switch (PreasureValueConverter.Unit)
                {
                    case PreasureUnit.Bar: this.PreasureAxis.Text += "[ bar ]"; break;
                    case PreasureUnit.MilliBar: this.PreasureAxis.Text += "[ mbar ]"; break;
                }
                this.TemperatureAxis.Text = Utils.LanguageManager["Header_Temperature"]  +"[ °C ]";
                this.PulseAxis.Text = Utils.LanguageManager["Header_Pulse"];
                this.FlowAxis.Text = Utils.LanguageManager["Header_Flow"];
                // Liters per second, liters per minute and cubic meters per hour get a suffix. Any
                // other flow unit leaves the caption with no unit.
                switch (FlowValueConverter.Unit)
                {                    
                    case FlowUnit.LiterPerSecond: this.FlowAxis.Text += "[ l/s ]"; break;
                    case FlowUnit.LiterPerMinute: this.FlowAxis.Text += "[ l/min ]"; break;
                    case FlowUnit.CubicMeterPerHour: this.FlowAxis.Text += "[ m³/h ]"; break;
                }
            }
        }

        /// <summary>
        /// GPS fix recorded at the start of the log. This and the properties below are wrappers
        /// that read and write their dependency property values through GetValue and SetValue.
        /// </summary>
        public TELTAVIO.Data.NMEA.GPGGAData HyDatLogGPSStart
        {
            get { return (TELTAVIO.Data.NMEA.GPGGAData)GetValue(HyDatLogGPSStart_Property); }
            set { SetValue(HyDatLogGPSStart_Property, value); }
        }

        public TELTAVIO.Data.NMEA.GPGGAData HyDatLogGPSStop
        {
            get { return (TELTAVIO.Data.NMEA.GPGGAData)GetValue(HyDatLogGPSStop_Property); }
            set { SetValue(HyDatLogGPSStop_Property, value); }
        }

        /// <summary>
        /// The summary values below are strings that have already been formatted for display.
        /// </summary>
        public string TotalFlow
        {
            get { return (string)GetValue(TotalFlow_Property); }
            set { SetValue(TotalFlow_Property, value); }
        }

        public double? SelectedPreasureDiffBegin
        {
            get { return (double?)GetValue(SelectedPreasureDiffBegin_Property); }
            set { SetValue(SelectedPreasureDiffBegin_Property, value); }
        }

        public double? SelectedPreasureDiffEnd
        {
            get { return (double?)GetValue(SelectedPreasureDiffEnd_Property); }
            set { SetValue(SelectedPreasureDiffEnd_Property, value); }
        }

        public double? SelectedPreasureDiff
        {
            get { return (double?)GetValue(SelectedPreasureDiff_Property); }
            set { SetValue(SelectedPreasureDiff_Property, value); }
        }

        public string ChartTitle
        {
            get { return (string)GetValue(ChartTitle_Property); }
            set { SetValue(ChartTitle_Property, value); }
        }

        public Uri LogoPath
        {
            get { return (Uri)GetValue(LogoPath_Property); }
            set { SetValue(LogoPath_Property, value); }
        }

        public double LogoWidth
        {
            get { return (double)GetValue(LogoWidth_Property); }
            set { SetValue(LogoWidth_Property, value); }
        }

        public double LogoHeight
        {
            get { return (double)GetValue(LogoHeight_Property); }
            set { SetValue(LogoHeight_Property, value); }
        }

        public string MesurementName
        {
            get { return (string)GetValue(MesurementName_Property); }
            set { SetValue(MesurementName_Property, value); }
        }

        public string ExecuteFrom
        {
            get { return (string)GetValue(ExecuteFrom_Property); }
            set { SetValue(ExecuteFrom_Property, value); }
        }

        public string ExecuteFor
        {
            get { return (string)GetValue(ExecuteFor_Property); }
            set { SetValue(ExecuteFor_Property, value); }
        }

        public DateTime MeasureStartTime
        {
            get { return (DateTime)GetValue(MeasureStartTime_Property); }
            set { SetValue(MeasureStartTime_Property, value); }
        }

        public DateTime MeasureStopTime
        {
            get { return (DateTime)GetValue(MeasureStopTime_Property); }
            set { SetValue(MeasureStopTime_Property, value); }
        }

        public string MeasurementCount
        {
            get { return (string)GetValue(MeasurementCount_Property); }
            set { SetValue(MeasurementCount_Property, value); }
        }

        public string MeasureInterval
        {
            get { return (string)GetValue(MeasureInterval_Property); }
            set { SetValue(MeasureInterval_Property, value); }
        }

        public string PreasureMinimum
        {
            get { return (string)GetValue(PreasureMinimum_Property); }
            set { SetValue(PreasureMinimum_Property, value); }
        }

        public string PreasureMaximum
        {
            get { return (string)GetValue(PreasureMaximum_Property); }
            set { SetValue(PreasureMaximum_Property, value); }
        }

        public string PreasureDiff
        {
            get { return (string)GetValue(PreasureDiff_Property); }
            set { SetValue(PreasureDiff_Property, value); }
        }

        public string TemperatureMinimum
        {
            get { return (string)GetValue(TemperatureMinimum_Property); }
            set { SetValue(TemperatureMinimum_Property, value); }
        }

        public string TemperatureMaximum
        {
            get { return (string)GetValue(TemperatureMaximum_Property); }
            set { SetValue(TemperatureMaximum_Property, value); }
        }

        public string PulseSum
        {
            get { return (string)GetValue(PulseSum_Property); }
            set { SetValue(PulseSum_Property, value); }
        }

        public string FlowMinimum
        {
            get { return (string)GetValue(FlowMinimum_Property); }
            set { SetValue(FlowMinimum_Property, value); }
        }

        public string FlowMaximum
        {
            get { return (string)GetValue(FlowMaximum_Property); }
            set { SetValue(FlowMaximum_Property, value); }
        }

        public string TurbidityMinimum
        {
            get { return (string)GetValue(TurbidityMinimum_Property); }
            set { SetValue(TurbidityMinimum_Property, value); }
        }

        public string TurbidityMaximum
        {
            get { return (string)GetValue(TurbidityMaximum_Property); }
            set { SetValue(TurbidityMaximum_Property, value); }
        }

        public string ConductivityMinimum
        {
            get { return (string)GetValue(ConductivityMinimum_Property); }
            set { SetValue(ConductivityMinimum_Property, value); }
        }

        public string ConductivityMaximum
        {
            get { return (string)GetValue(ConductivityMaximum_Property); }
            set { SetValue(ConductivityMaximum_Property, value); }
        }

        /// <summary>
        /// Limits of the visible X-axis range. Null means no limit has been set. Changing either
        /// one marks the Y-axis range as stale.
        /// </summary>
        public float? XAxis_Minimum
        {
            get { return (float?)GetValue(XAxis_Minimum_Property); }
            set { SetValue(XAxis_Minimum_Property, value); }
        }

        public float? XAxis_Maximum
        {
            get { return (float?)GetValue(XAxis_Maximum_Property); }
            set { SetValue(XAxis_Maximum_Property, value); }
        }

        /// <summary>
        /// The data table that holds the records to plot. Its change handler passes the new value
        /// to OnRecordSourceChanged.
        /// </summary>
        public DataTable RecordSource
        {
            get { return (DataTable)GetValue(RecordSource_Property); }
            set { SetValue(RecordSource_Property, value); }
        }

        /// <summary>
        /// Every assignment, including null or the same adapter again, rebuilds the data source and
        /// redraws immediately.
        /// </summary>
        public TELTAVIO.Data.V3.TELTAVIODataAdapter DataAdapter
        {
            get { return this.pDataAdapter; }
            set
            {
                this.pDataAdapter = value;
                // The data source must be rebuilt before RefreshChart, because RefreshChart draws
                // from the rebuilt data.
                this.CompileDataSource();
                this.RefreshChart();
            }
        }

        /// <summary>
        /// Only sets the flag and does not redraw. The new X range takes effect on the next
        /// RefreshChart.
        /// </summary>
        private static void OnXAxis_MinimumValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineChart lineChart = (LineChart)d;
            lineChart.pInvalidateYAxisRange = true;
        }

        private static void OnXAxis_MaximumValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineChart lineChart = (LineChart)d;
            lineChart.pInvalidateYAxisRange = true;
        }

        /// <summary>
        /// Exceptions from the instance handler are written to the debug output and are not
        /// rethrown, so a failed reload does not propagate to the code that set RecordSource.
        /// </summary>
        private static void OnRecordSourceProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                var d_LineChart = (LineChart)d;
                d_LineChart.OnRecordSourceChanged(d, args);
            }
            catch (Exception err)
            {
                Debug.WriteLine(err.ToString());
            }
        }

        /// <summary>
        /// Follows the same pattern for the title: it forwards to OnTitleChanged and writes any
        /// exception to the debug output.
        /// </summary>
        private static void OnTitleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                var d_LineChart = (LineChart)d;
                d_LineChart.OnTitleChanged(d, args);
            }
            catch (Exception err)
            {
                Debug.WriteLine(err.ToString());
            }
        }

        #endregion

        #region PrivateProperties

        /// <summary>
        /// Gets the enabled state of the record.
        /// </summary>
        public RecordLineState GetLineEnabledState(uint recordID)
        {
            // The uint record ID is widened to the UInt64 dictionary key. An ID with no stored
            // state returns null.
            if(this.RecordLineEnabledStates.ContainsKey(recordID) == true)
            {
                return this.RecordLineEnabledStates[recordID];
            }
            return null;
        }

        /// <summary>
        /// Null is rejected with ArgumentNullException. Otherwise the state replaces or adds the
        /// entry for value.RecordID, so there is at most one state per record.
        /// </summary>
        public void SetLineEnabledState(RecordLineState value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Der Wert null ist unzulässig.");
            }

            if (this.RecordLineEnabledStates.ContainsKey(value.RecordID) == true)
            {
                this.RecordLineEnabledStates[value.RecordID] = value;
            }
            else
            {
                this.RecordLineEnabledStates.Add(value.RecordID, value);
            }
            // The palette indexes are reset before the data source is rebuilt, so the lines are
            // colored from the start of each palette again, and then the chart redraws.
            ResetLineBrushes();
            this.CompileDataSource();
            this.RefreshChart();
        }
        /// <summary>
        /// Removes the enabled state for RecordID.
        /// </summary>
        public void RemoveLineEnabledState(uint recordID)
        {
            // Removing an ID that is not present does nothing. This method does not rebuild the
            // data source or redraw, so the chart keeps showing the old state until the next
            // refresh.
            this.RecordLineEnabledStates.Remove(recordID);
        }
        #endregion

        /// <summary>
        /// Whether this chart takes part in synchronization with the charts in SynchronizedCharts,
        /// and whether it is the main chart of that group.
        /// </summary>
        internal bool IsChartSynchronizeEnable { get; set; }

        internal bool IsMainChart { get; set; }

        /// <summary>
        /// Created empty by the constructor. Only the getter is public to the assembly, so other
        /// code fills the list but cannot replace it.
        /// </summary>
        internal List<LineChart> SynchronizedCharts { get; private set; }

        /// <summary>
        /// Returns the first chart in SynchronizedCharts whose IsMainChart flag is set, or null if
        /// the list is empty or no chart has the flag.
        /// </summary>
        private LineChart GetMainLineChart()
        {
            foreach (LineChart chart in this.SynchronizedCharts)
            {
                if (chart.IsMainChart == true)
                {
                    return chart;
                }
            }
            return null;
        }

        public uint MajorStepCount
        {
            get { return this.pMajorStepCount; }
            set { this.pMajorStepCount = value; }
        }

        public uint MinorStepCount
        {
            get { return this.pMinorStepCount; }
            set { this.pMinorStepCount = value; }
        }

        /// <summary>
        /// Redraws only when a data adapter and a record source are both present. Otherwise the
        /// value is just stored and used by the next RefreshChart.
        /// </summary>
        public uint XAxisStepCount
        {
            get { return this.pXAxisStepCount; }
            set
            {
                this.pXAxisStepCount = value;
                if (this.DataAdapter != null && this.RecordSource != null)
                {
                    this.RefreshChart();
                }
            }
        }

        public bool IsHyDatLogChart { get; private set; }

        public bool IsPreDatLogChart { get; private set; }

        /// <summary>
        /// Measures the legend list against a fixed available size and returns the size it needs,
        /// for example for laying out a page. It does not arrange the list.
        /// </summary>
        public Size GetLegendSize()
        {
            this.ListView_Legends.Measure(new Size(793.76, 1122.56));
            return this.ListView_Legends.DesiredSize;
        }
    }
}
