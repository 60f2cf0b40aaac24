using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;
using TELTAVIO.Devices;
using TELTAVIO.Gui.Chart;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Chart position on a LineChartPage that the G469 test page sets its line state on; it is the
    /// main chart.
    /// </summary>
    public enum RecordLineType : byte
    {
        PresDiff = 0,
    }

    /// <summary>
    /// Chart position on a LineChartPage that the W400-2 test page sets its line state on; it is
    /// the main chart.
    /// </summary>
    public enum LineID
    {
        Pressure = 0,
    }

    /// <summary>
    /// The chart page of a chart tab: MainChart at position 0 and below it, one per position, the
    /// charts that AddRecord adds. Settings of the page are those of MainChart; the drawing tools
    /// are armed on every chart of the page, and the chart the user draws on ends them on all.
    /// </summary>
    public class LineChartPage : UserControl
    {
        #region Fields
        private StackPanel pChartPanel = new StackPanel();
        // Index = position on the page, 0 is MainChart.
        private List<LineChart> pCharts = new List<LineChart>();
        // Line states set for a position before AddRecord created its chart.
        private Dictionary<int, RecordLineState> pPendingLineStates = new Dictionary<int, RecordLineState>();
        #endregion

        #region Constructors
        public LineChartPage()
        {
            this.MainChart = new LineChart();
            this.MainChart.IsMainChart = true;
            this.pCharts.Add(this.MainChart);
            this.pChartPanel.Children.Add(this.MainChart);

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.Content = this.pChartPanel;
            this.Content = scrollViewer;
        }
        #endregion

        #region Properties
        public LineChart MainChart { get; private set; }

        public string ChartTitle
        {
            get { return this.MainChart.ChartTitle; }
            set { this.MainChart.ChartTitle = value; }
        }

        public DataTable RecordSource
        {
            get { return this.MainChart.RecordSource; }
            set { this.MainChart.RecordSource = value; }
        }

        public LineChartMode DataSourceMode
        {
            get { return this.MainChart.DataSourceMode; }
            set { this.MainChart.DataSourceMode = value; }
        }

        public Uri LogoPath
        {
            get { return this.MainChart.LogoPath; }
            set { this.MainChart.LogoPath = value; }
        }

        public double LogoWidth
        {
            get { return this.MainChart.LogoWidth; }
            set { this.MainChart.LogoWidth = value; }
        }

        public double LogoHeight
        {
            get { return this.MainChart.LogoHeight; }
            set { this.MainChart.LogoHeight = value; }
        }

        /// <summary>
        /// Set on every chart of the page, so added charts read their data through it too.
        /// </summary>
        public TELTAVIO.Data.V3.TELTAVIODataAdapter DataAdapter
        {
            get { return this.MainChart.DataAdapter; }
            set
            {
                foreach (LineChart chart in this.pCharts)
                {
                    chart.DataAdapter = value;
                }
            }
        }

        public uint XAxisStepCount
        {
            get { return this.MainChart.XAxisStepCount; }
            set
            {
                foreach (LineChart chart in this.pCharts)
                {
                    chart.XAxisStepCount = value;
                }
            }
        }

        /// <summary>
        /// Raised by MainChart with itself as sender, when its last record was removed.
        /// </summary>
        public event EventHandler CloseDiagramm
        {
            add { this.MainChart.CloseDiagramm += value; }
            remove { this.MainChart.CloseDiagramm -= value; }
        }
        #endregion

        #region Records
        /// <summary>
        /// Adds a chart below the others that shows the record and returns its position. A
        /// synchronized chart shows the time range of MainChart and follows its mouse operations.
        /// </summary>
        public byte AddRecord(DataRow recordRow, bool synchronized)
        {
            LineChart chart = new LineChart();
            int position = this.pCharts.Count;
            RecordLineState lineState;

            chart.IsChartSynchronizeEnable = synchronized;
            if (synchronized)
            {
                this.MainChart.IsChartSynchronizeEnable = true;
            }

            foreach (LineChart other in this.pCharts)
            {
                other.SynchronizedCharts.Add(chart);
                chart.SynchronizedCharts.Add(other);
            }
            this.pCharts.Add(chart);
            this.pChartPanel.Children.Add(chart);

            // A state set for this position before the chart existed is taken before the data is
            // compiled.
            if (this.pPendingLineStates.TryGetValue(position, out lineState))
            {
                this.pPendingLineStates.Remove(position);
                chart.SetLineEnabledState(lineState);
            }

            DataTable recordSource = recordRow.Table.Clone();
            recordSource.ImportRow(recordRow);

            chart.XAxisStepCount = this.MainChart.XAxisStepCount;
            chart.DataAdapter = this.MainChart.DataAdapter;
            chart.RecordSource = recordSource;

            return (byte)position;
        }

        /// <summary>
        /// Adds the record to the chart at the position, with the given line state.
        /// </summary>
        public void InsertRecord(DataRow recordRow, int position, RecordLineState lineState)
        {
            LineChart chart = this.pCharts[position];

            if (chart.RecordSource == null)
            {
                DataTable recordSource = recordRow.Table.Clone();
                recordSource.ImportRow(recordRow);
                chart.RecordSource = recordSource;
            }
            else
            {
                chart.RecordSource.ImportRow(recordRow);
            }

            // Compiles the data again, now with the added record.
            chart.SetLineEnabledState(lineState);
        }

        /// <summary>
        /// Sets the line state of the chart at the position; for a position that AddRecord has not
        /// created yet it is kept until then.
        /// </summary>
        public void SetLineEnabledState(int position, RecordLineState lineState)
        {
            if (position < this.pCharts.Count)
            {
                this.pCharts[position].SetLineEnabledState(lineState);
            }
            else
            {
                this.pPendingLineStates[position] = lineState;
            }
        }

        public void Add_RTM(DataLoggerMeasurement measure)
        {
            this.MainChart.Add_RTM(measure);
        }
        #endregion

        #region Actions
        public void Refresh()
        {
            foreach (LineChart chart in this.pCharts)
            {
                chart.Refresh();
            }
        }

        public void SelectXAxisRange()
        {
            foreach (LineChart chart in this.pCharts)
            {
                chart.SelectXAxisRange();
            }
        }

        public void UnselectXAxisRange()
        {
            foreach (LineChart chart in this.pCharts)
            {
                chart.UnselectXAxisRange();
            }
        }

        public void InsertTextMark()
        {
            foreach (LineChart chart in this.pCharts)
            {
                chart.InsertTextMark();
            }
        }

        public void InsertPresureDiff()
        {
            foreach (LineChart chart in this.pCharts)
            {
                chart.InsertPresureDiff();
            }
        }

        public void EnabledTimeDrageAndDrop()
        {
            foreach (LineChart chart in this.pCharts)
            {
                chart.EnabledTimeDrageAndDrop();
            }
        }

        /// <summary>
        /// Edits the print header (title, logo, measurement, executed from/for) of MainChart.
        /// </summary>
        public void EditHeaderInfo()
        {
            EditHeaderInfoWindow window = new EditHeaderInfoWindow();

            window.ChartTitle = this.MainChart.ChartTitle;
            window.LogoPath = this.MainChart.LogoPath;
            window.MesurementName = this.MainChart.MesurementName;
            window.ExecuteFrom = this.MainChart.ExecuteFrom;
            window.ExecuteFor = this.MainChart.ExecuteFor;
            window.NumericTextBox_LogoWidth.Value = this.MainChart.LogoWidth;
            window.NumericTextBox_LogoHeight.Value = this.MainChart.LogoHeight;

            if (window.ShowDialog() == true)
            {
                this.MainChart.ChartTitle = window.ChartTitle;
                this.MainChart.LogoPath = window.LogoPath;
                this.MainChart.MesurementName = window.MesurementName;
                this.MainChart.ExecuteFrom = window.ExecuteFrom;
                this.MainChart.ExecuteFor = window.ExecuteFor;
                if (window.NumericTextBox_LogoWidth.Value.HasValue)
                {
                    this.MainChart.LogoWidth = window.NumericTextBox_LogoWidth.Value.Value;
                }
                if (window.NumericTextBox_LogoHeight.Value.HasValue)
                {
                    this.MainChart.LogoHeight = window.NumericTextBox_LogoHeight.Value.Value;
                }
            }
        }

        /// <summary>
        /// Shows the print preview with print copies of MainChart and the next two charts; the
        /// preview window has room for three.
        /// </summary>
        public void PrintChart()
        {
            LineChartPrintPreviewWindow window = new LineChartPrintPreviewWindow();

            window.ChartPageMain = this.CreatePrintChart(0);
            if (this.pCharts.Count > 1)
            {
                window.ChartPageSecondary1 = this.CreatePrintChart(1);
            }
            if (this.pCharts.Count > 2)
            {
                window.ChartPageSecondary2 = this.CreatePrintChart(2);
            }

            window.ShowDialog();
        }

        private LineChart CreatePrintChart(int position)
        {
            LineChart chart = this.pCharts[position].CloneChart();
            chart.MakePrintPreview();
            return chart;
        }
        #endregion
    }
}
