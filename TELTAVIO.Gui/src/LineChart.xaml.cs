/*
 * Adds user actions to a WPF Grid-based line chart of measurement records. It rearranges the
 * layout for a print preview and applies or clears an x-axis range, copying the range to
 * synchronized charts. It also arms mouse modes for text marks and pressure differences, deletes
 * measurements outside the selected range, clones the chart, sets up the value axes and discards
 * compiled data. Most actions share one state machine (pMouseOperation plus the Canvas_Lines
 * cursor) and the nullable XAxis_Minimum/XAxis_Maximum pair. Refresh always runs in the same
 * order: reset brushes, reload language, compile data, redraw.
 */
#pragma warning disable 1591

namespace TELTAVIO.Gui
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;

    using TELTAVIO.Devices;
    using TELTAVIO.Gui.Chart;

    public partial class LineChart : Grid
    {
        /// <summary>
        /// Private event backed by the pCloseDiagramm delegate field; the public CloseDiagramm
        /// event forwards to it, so every subscription ends up on that single field.
        /// </summary>
        private event EventHandler evh_CloseDiagramm
        {
            add
            {
                this.pCloseDiagramm += value;
            }
            remove
            {
                this.pCloseDiagramm -= value;
            }
        }
        public event EventHandler CloseDiagramm
        {
            add
            {
                this.evh_CloseDiagramm += value;
            }
            remove
            {
                this.evh_CloseDiagramm -= value;
            }
        }
        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call cannot turn the invocation into a null call.
        /// </summary>
        protected virtual void OnCloseDiagramm(EventArgs args)
        {
            EventHandler handler = this.pCloseDiagramm;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Report-only layout change: it throws in real-time mode, then moves the legend and the
        /// pressure-difference texts into a new grid. Nothing in this method moves them back.
        /// </summary>
        public void MakePrintPreview()
        {
            if (this.DataSourceMode == LineChartMode.RealTime)
            {
                throw new UserException(Utils.LanguageManager["Error_Msg_FuctionNotAtRealTimeMeasure"]);
            }

            //The following method removes all elements from the visual tree which have the logical parent grid
            //so this work around creates a temp grid called contextMenuGrid
            Grid contextMenuGrid = new Grid();
            // One default star column and one row; column 0 will hold the legend. A second Auto
            // column is added further down only when a pressure difference is selected.
            contextMenuGrid.ColumnDefinitions.Add(new ColumnDefinition());
            contextMenuGrid.RowDefinitions.Add(new RowDefinition());
            // The temporary grid sits in column 0, row 2 of this chart grid and is added as a
            // child before any elements are moved into it.
            Grid.SetColumn(contextMenuGrid, 0);
            Grid.SetRow(contextMenuGrid, 2);
            this.Children.Add(contextMenuGrid);

            // Marks the chart as a report chart; nothing in this method resets the flag.
            this.pIsReportChart = true;

            // Hidden, unlike Collapsed, keeps the panel's layout space reserved.
            this.StackPanel_Tempinfo.Visibility = Visibility.Hidden;

            Grid.SetColumn(this.ListView_Legends, 0);
            Grid.SetRow(this.ListView_Legends, 0);
            // Switches the legend list to a vertical items panel; FindResource throws if the
            // resource key cannot be found up the resource tree.
            this.ListView_Legends.ItemsPanel = (ItemsPanelTemplate)this.FindResource("ListView_ItemsPanelTemplate_Vertical");

            ((Panel)ListView_Legends.Parent).Children.Remove(this.ListView_Legends);
            // A WPF element can have only one parent, so the legend must be removed from its old
            // panel first; adding it while still parented would throw InvalidOperationException.
            contextMenuGrid.Children.Add(this.ListView_Legends);

            // The pressure-difference block is rebuilt only when a total difference exists; begin
            // and end values are written below only if each one has a value, otherwise their text
            // blocks keep their current text.
            if (this.SelectedPreasureDiff != null)
            {
                // The converter is called directly rather than through a binding: the value is
                // boxed, the target type is Double, parameter and culture are null, and the result
                // is cast to string.
                PreasureValueConverter toStrConvert = new PreasureValueConverter();

                // Make WPF forget the relations between the presurediff textblocks and theyr panels
                ((Panel)this.StackPanel_SelectedPreasureDiffCaption.Parent).Children.Remove(this.StackPanel_SelectedPreasureDiffCaption);
                ((Panel)this.StackPanel_SelectedPreasureDiffBeginCaption.Parent).Children.Remove(this.StackPanel_SelectedPreasureDiffBeginCaption);
                ((Panel)this.StackPanel_SelectedPreasureDiffEndCaption.Parent).Children.Remove(this.StackPanel_SelectedPreasureDiffEndCaption);

                ((Panel)this.TextBlock_SelPreasureDiffHeader.Parent).Children.Remove(this.TextBlock_SelPreasureDiffHeader);
                ((Panel)this.TextBlock_SelPreasureDiffValue.Parent).Children.Remove(this.TextBlock_SelPreasureDiffValue);
                ((Panel)this.TextBlock_SelPreasureDiffBeginValue.Parent).Children.Remove(this.TextBlock_SelPreasureDiffBeginValue);
                ((Panel)this.TextBlock_SelPreasureDiffEndValue.Parent).Children.Remove(this.TextBlock_SelPreasureDiffEndValue);

                // The detached header and value blocks get a small left gap and are vertically
                // centered, because they will sit side by side in a horizontal panel.
                this.TextBlock_SelPreasureDiffHeader.Margin = new Thickness(4, 0, 0, 0);
                this.TextBlock_SelPreasureDiffValue.Margin = new Thickness(4, 0, 0, 0);

                this.TextBlock_SelPreasureDiffHeader.VerticalAlignment = VerticalAlignment.Center;
                this.TextBlock_SelPreasureDiffValue.VerticalAlignment = VerticalAlignment.Center;

                if (this.SelectedPreasureDiff.HasValue == true)
                {
                    // Formats the total pressure difference with the same converter the begin and
                    // end values use.
                    this.TextBlock_SelPreasureDiffValue.Text = (string)toStrConvert.Convert(this.SelectedPreasureDiff.Value, typeof(Double), null, null);
                }
                

                // Setup new Layout
                this.StackPanel_SelectedPreasureDiffBeginCaption.Margin = new Thickness(0, 0, 0, 0);
                // The begin caption panel keeps no margin, so it starts flush at the left of the
                // difference panel; its caption text gets the 4 px gap used throughout.
                this.TextBlock_SelPreasureDiffBeginCaption.Margin = new Thickness(4, 0, 0, 0);
                this.TextBlock_SelPreasureDiffBeginCaption.VerticalAlignment = VerticalAlignment.Center;

                this.TextBlock_SelPreasureDiffBeginValue.Margin = new Thickness(4, 0, 0, 0);
                this.TextBlock_SelPreasureDiffBeginValue.VerticalAlignment = VerticalAlignment.Center;

                if (this.SelectedPreasureDiffBegin.HasValue == true)
                {
                    // The begin value is only written when SelectedPreasureDiffBegin has a value.
                    this.TextBlock_SelPreasureDiffBeginValue.Text = (string)toStrConvert.Convert(this.SelectedPreasureDiffBegin.Value, typeof(Double), null, null);
                }

                // The 8 px left margin on the end caption separates the end pair from the
                // preceding begin value; the total caption at 127 uses the same spacing.
                this.StackPanel_SelectedPreasureDiffEndCaption.Margin = new Thickness(8, 0, 0, 0);
                this.TextBlock_SelPreasureDiffEndCaption.Margin = new Thickness(4, 0, 0, 0);
                this.TextBlock_SelPreasureDiffEndCaption.VerticalAlignment = VerticalAlignment.Center;

                this.TextBlock_SelPreasureDiffEndValue.Margin = new Thickness(4, 0, 0, 0);
                this.TextBlock_SelPreasureDiffEndValue.VerticalAlignment = VerticalAlignment.Center;

                if (this.SelectedPreasureDiffEnd.HasValue == true)
                {
                    // The end value is only written when SelectedPreasureDiffEnd has a value.
                    this.TextBlock_SelPreasureDiffEndValue.Text = (string)toStrConvert.Convert(this.SelectedPreasureDiffEnd.Value, typeof(Double), null, null);
                }

                this.StackPanel_SelectedPreasureDiffCaption.Margin = new Thickness(8, 0, 0, 0);

                // The panel shows begin caption, begin value, end caption, end value, total
                // caption, header and total value, left to right, in the order they are added
                // below.
                StackPanel diffPanel = new StackPanel();

                diffPanel.Children.Add(this.StackPanel_SelectedPreasureDiffBeginCaption);
                diffPanel.Children.Add(this.TextBlock_SelPreasureDiffBeginValue);

                diffPanel.Children.Add(this.StackPanel_SelectedPreasureDiffEndCaption);
                diffPanel.Children.Add(this.TextBlock_SelPreasureDiffEndValue);

                diffPanel.Children.Add(this.StackPanel_SelectedPreasureDiffCaption);
                diffPanel.Children.Add(this.TextBlock_SelPreasureDiffHeader);
                diffPanel.Children.Add(this.TextBlock_SelPreasureDiffValue);

                diffPanel.Orientation = Orientation.Horizontal;

                // Placed in column 1 of the temporary grid, next to the legend in column 0.
                Grid.SetColumn(diffPanel, 1);
                Grid.SetRow(diffPanel, 0);

                // An Auto column sizes to the difference panel's content, so the legend's star
                // column takes the remaining width.
                ColumnDefinition columnDefinition = new ColumnDefinition();
                columnDefinition.Width = GridLength.Auto;

                contextMenuGrid.ColumnDefinitions.Add(columnDefinition);
                contextMenuGrid.Children.Add(diffPanel);
            }
        }

        /// <summary>
        /// Stores a size override, where null clears it, and redraws at once so the chart uses it
        /// immediately.
        /// </summary>
        public void SetManuallyScreenSize(Size? s)
        {
            this.pManuallyScreenSize = s;
            this.RefreshChart();
        }

        #region Actions

        /// <summary>
        /// CompileDataSource must run before RefreshChart so the redraw works on freshly built line
        /// data; brushes and language are reset first so the new lines and captions pick them up.
        /// </summary>
        public void Refresh()
        {
            this.ResetLineBrushes();
            this.RefreshLanguage();
            this.CompileDataSource();
            this.RefreshChart();
        }

        /// <summary>
        /// Applies the range to this chart and redraws. The range is then copied to a synchronized
        /// chart only when both this chart and that chart have synchronization enabled. The values
        /// are stored as given, with no ordering check here.
        /// </summary>
        public void SelectManuallyXAxisRange(float minimum, float maximum)
        {
            this.XAxis_Minimum = minimum;
            this.XAxis_Maximum = maximum;

            this.RefreshChart();

            foreach (LineChart currChart in this.SynchronizedCharts)
            {
                if (this.IsChartSynchronizeEnable && currChart.IsChartSynchronizeEnable)
                {
                    currChart.XAxis_Minimum = this.XAxis_Minimum;
                    currChart.XAxis_Maximum = this.XAxis_Maximum;
                    currChart.RefreshChart();
                }

                // End Mouse Operation
                if (currChart.Canvas_Lines.Children.Contains(currChart.pRact_XAxisRangeSelection))
                {
                    currChart.Canvas_Lines.Children.Remove(currChart.pRact_XAxisRangeSelection);
                }

                currChart.pMouseOperation = MouseOperationType.None;
                currChart.Canvas_Lines.Cursor = this.pDefaultCursor;
            }
        }

        /// <summary>
        /// Only arms the SelectXAxisRangeStart mouse state and the range cursor; no range is set
        /// here. Like the other actions, it throws in real-time mode.
        /// </summary>
        public void SelectXAxisRange()
        {
            if (this.DataSourceMode == LineChartMode.RealTime)
            {
                throw new UserException(Utils.LanguageManager["Error_Msg_FuctionNotAtRealTimeMeasure"]);
            }

            this.pMouseOperation = MouseOperationType.SelectXAxisRangeStart;
            this.Canvas_Lines.Cursor = this.pSelectRangeCursor;
        }

        public void UnselectXAxisRange()
        {
            if (this.DataSourceMode == LineChartMode.RealTime)
            {
                throw new UserException(Utils.LanguageManager["Error_Msg_FuctionNotAtRealTimeMeasure"]);
            }

            // The flag is raised before the x-limits are cleared and the chart is redrawn, so that
            // redraw sees it.
            this.pInvalidateYAxisRange = true;

            // Null limits mean no x-range is selected; RemoveUnselectedMeasures refuses to run in
            // that state.
            XAxis_Minimum = null;
            XAxis_Maximum = null;
            this.RefreshChart();
        }

        public void InsertTextMark()
        {
            if (this.DataSourceMode == LineChartMode.RealTime)
            {
                throw new UserException(Utils.LanguageManager["Error_Msg_FuctionNotAtRealTimeMeasure"]);
            }

            // Arms the text-mark mouse state and reuses the range-selection cursor.
            this.pMouseOperation = MouseOperationType.InsertTextMark;
            this.Canvas_Lines.Cursor = this.pSelectRangeCursor;
        }

        public void InsertPresureDiff()
        {
            if (this.DataSourceMode == LineChartMode.RealTime)
            {
                throw new UserException(Utils.LanguageManager["Error_Msg_FuctionNotAtRealTimeMeasure"]);
            }

            // Arms the first mouse-down state of a pressure-difference pick.
            this.pMouseOperation = MouseOperationType.InsertPresureDiffStart_Down;
            this.Canvas_Lines.Cursor = this.pSelectRangeCursor;

            // The first pressure line in LineItems order becomes the line whose interval is shown
            // while the mouse moves; it is null if the chart has no pressure line.
            this.pSelectedLineIntervalViewData = this.GetSelectedLineChartData(LineChartType.Preasure);
            this.pMouseMoveOperation = MouseMoveOperytionType.ShowLineInterval;
        }

        /// <summary>
        /// Removes the presurediff
        /// </summary>
        public void RemovePresureDiff()
        {
            if (this.DataSourceMode == LineChartMode.RealTime)
            {
                throw new UserException(Utils.LanguageManager["Error_Msg_FuctionNotAtRealTimeMeasure"]);
            }

            // Each end mark is removed from MarkItems and, if its shape is still on the canvas,
            // from Canvas_Lines, then the reference is cleared. Either end may be missing
            // independently.
            if (this.SelectedPresureDiffMarkBegin != null)
            {
                this.MarkItems.Remove(this.SelectedPresureDiffMarkBegin);
                if (this.SelectedPresureDiffMarkBegin.Shape != null && this.Canvas_Lines.Children.Contains(this.SelectedPresureDiffMarkBegin.Shape))
                {
                    this.Canvas_Lines.Children.Remove(this.SelectedPresureDiffMarkBegin.Shape);
                }
                this.SelectedPresureDiffMarkBegin = null;
            }

            if (this.SelectedPresureDiffMarkEnd != null)
            {
                this.MarkItems.Remove(this.SelectedPresureDiffMarkEnd);
                if (this.SelectedPresureDiffMarkEnd.Shape != null && this.Canvas_Lines.Children.Contains(this.SelectedPresureDiffMarkEnd.Shape))
                {
                    this.Canvas_Lines.Children.Remove(this.SelectedPresureDiffMarkEnd.Shape);
                }
                this.SelectedPresureDiffMarkEnd = null;
            }

            // The numeric results are cleared separately from the marks, so a later print preview,
            // which checks SelectedPreasureDiff, no longer builds the difference panel.
            this.SelectedPreasureDiff = null;
            this.SelectedPreasureDiffBegin = null;
            this.SelectedPreasureDiffEnd = null;

            // Both the click state and the move state go back to None, and the interval preview
            // shape is removed, so the canvas ends up as it was before InsertPresureDiff.
            this.pMouseOperation = MouseOperationType.None;
            this.Canvas_Lines.Cursor = this.pDefaultCursor;

            this.pSelectedLineIntervalViewData = null;
            this.pMouseMoveOperation = MouseMoveOperytionType.None;

            if (this.pLineIntervalViewShape != null && this.Canvas_Lines.Children.Contains(this.pLineIntervalViewShape))
            {
                this.Canvas_Lines.Children.Remove(this.pLineIntervalViewShape);
            }
        }

        /// <summary>
        /// Removes all records (see RecordSource) of the records which are not selected
        /// </summary>
        public void RemoveUnselectedMeasures()
        {
            if (this.DataSourceMode == LineChartMode.RealTime)
            {
                throw new UserException(Utils.LanguageManager["Error_Msg_FuctionNotAtRealTimeMeasure"]);
            }

            // Both x-limits must be set; with no selected range the method returns silently
            // without deleting anything.
            if (!this.XAxis_Minimum.HasValue || !this.XAxis_Maximum.HasValue)
            {
                // Range must be selected
                return;
            }

            if (this.RecordSource != null && this.DataAdapter != null)
            {
                // X-axis values are milliseconds offset from startTime. Example: with startTime
                // 10:00:00, a minimum of 1500 and a maximum of 61500, the kept window is
                // 10:00:01.5 to 10:01:01.5.
                DateTime selectedMeasureTimeBegin = startTime.AddMilliseconds(this.XAxis_Minimum.Value);
                DateTime selectedMeasureTimeEnd = startTime.AddMilliseconds(this.XAxis_Maximum.Value);

                foreach (DataRow row in this.RecordSource.Rows)
                {
                    // The unboxing cast requires the Record_ID column to hold UInt64; any other
                    // stored type throws InvalidCastException.
                    ulong recordID = (ulong)row["Record_ID"];

                    // The same time window is passed to the data adapter once for each record row
                    // in RecordSource.
                    this.DataAdapter.DeleteUnselectMeasures(recordID, selectedMeasureTimeBegin, selectedMeasureTimeEnd);
                }

                // A full Refresh follows, so the chart is recompiled from the data after the
                // deletions.
                this.Refresh();
            }
        }

        /// <summary>
        /// A new record source recompiles and redraws, but unlike Refresh it does not reset brushes
        /// or reload language.
        /// </summary>
        protected virtual void OnRecordSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            this.CompileDataSource();
            this.RefreshChart();
        }

        protected virtual void OnTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Get a clone of the chart
        /// </summary>
        /// <returns></returns>
        public LineChart CloneChart()
        {
            // The clone gets settings, limits, pressure-difference values, real-time entries, line
            // states, the data source and copies of the marks. Its title comes from MesurementName
            // rather than from this chart's title.
            LineChart newChart = new LineChart();

            newChart.ChartTitle = this.MesurementName;

            newChart.MesurementName = this.MesurementName;
            newChart.ExecuteFrom = this.ExecuteFrom;
            newChart.ExecuteFor = this.ExecuteFor;

            newChart.LogoPath = this.LogoPath;
            newChart.LogoWidth = this.LogoWidth;
            newChart.LogoHeight = this.LogoHeight;

            newChart.XAxis_Minimum = this.XAxis_Minimum;
            newChart.XAxis_Maximum = this.XAxis_Maximum;
            newChart.SelectedPreasureDiff = this.SelectedPreasureDiff;
            newChart.SelectedPreasureDiffBegin = this.SelectedPreasureDiffBegin;
            newChart.SelectedPreasureDiffEnd = this.SelectedPreasureDiffEnd;
            newChart.DataSourceMode = this.DataSourceMode;

            // The new chart's real-time list is emptied first, then this chart's entries are
            // appended in the same order.
            newChart.RealTimeDataSource.Clear();
            foreach (DataLoggerMeasurement currEntry in this.RealTimeDataSource)
            {
                newChart.RealTimeDataSource.AddLast(currEntry);
            }

            newChart.MajorStepCount = this.MajorStepCount;
            newChart.MinorStepCount = this.MinorStepCount;

            newChart.XAxisStepCount = this.XAxisStepCount;

            foreach (KeyValuePair<UInt64, RecordLineState> currEntry in this.RecordLineEnabledStates)
            {
                // Dictionary.Add throws ArgumentException if the new chart's dictionary already
                // contains one of these keys.
                newChart.RecordLineEnabledStates.Add(currEntry.Key, currEntry.Value);
            }

            // DataAdapter is assigned before RecordSource, so it is already in place if assigning
            // the record source triggers compilation.
            newChart.DataAdapter = this.DataAdapter;
            newChart.RecordSource = this.RecordSource;

            foreach (ChartMarkItem cloneMarkItem in this.MarkItems)
            {
                // Each mark goes through Clone, so the new chart gets its own mark items instead
                // of sharing this chart's instances.
                newChart.MarkItems.Add((ChartMarkItem)cloneMarkItem.Clone());
            }

            return newChart;
        }
        #endregion Actions

        #region Axis

        protected ChartAxis TimeAxis
        {
            get { return this.pTimeAxis; }
            private set { this.pTimeAxis = value; }
        }
        protected ChartAxis PreasureAxis
        {
            get { return this.pPreasureAxis; }
            private set { this.pPreasureAxis = value; }
        }
        protected ChartAxis TemperatureAxis
        {
            get { return this.pTemperatureAxis; }
            private set { this.pTemperatureAxis = value; }
        }
        protected ChartAxis PulseAxis
        {
            get { return this.pPulseAxis; }
            private set { this.pPulseAxis = value; }
        }
        protected ChartAxis FlowAxis
        {
            get { return this.pFlowAxis; }
            private set { this.pFlowAxis = value; }
        }
        protected ChartAxis TurbidityAxis
        {
            get { return this.pTurbidityAxis; }
            private set { this.pTurbidityAxis = value; }
        }
        protected ChartAxis ConductivityAxis
        {
            get { return this.pConductivityAxis; }
            private set { this.pConductivityAxis = value; }
        }
        protected ChartAxis YAxisPercent
        {
            get { return this.pYAxisPercent; }
            private set { this.pYAxisPercent = value; }
        }
        protected ChartAxis PrimaryYAxis
        {
            get { return this.pPrimaryYAxis; }
            private set { this.pPrimaryYAxis = value; }
        }

        private void InitializeAxis()
        {
            // PrimaryYAxis is cleared here; every other axis is recreated with fixed default
            // ranges.
            this.PrimaryYAxis = null;

            // Time axis starts at 0 to 600 and is not inverted, unlike every y-axis below.
            this.TimeAxis = new ChartAxis();
            this.TimeAxis.Enabled = true;
            this.TimeAxis.IsInverse = false;
            this.TimeAxis.Minimum = 0;
            this.TimeAxis.Maximum = 600;
            this.TimeAxis.Text = "Zeit [ ms ]";

            // Specials
            this.YAxisPercent = new ChartAxis();
            // Percent axis covers 0 to 100; all y-axes here use the same SetMajorAndMinorStep(10,
            // 20) call.
            this.YAxisPercent.Enabled = true;
            this.YAxisPercent.IsInverse = true;
            this.YAxisPercent.Minimum = 0;
            this.YAxisPercent.Maximum = 100;
            this.YAxisPercent.SetMajorAndMinorStep(10, 20);
            this.YAxisPercent.Text = "[ % ]";

            this.PreasureAxis = new ChartAxis();

            this.PreasureAxis.Enabled = true;
            this.PreasureAxis.IsInverse = true;
            this.PreasureAxis.Minimum = 0;    // 0 [ mbar ]
            this.PreasureAxis.Maximum = 5000;    // 5000 [ mbar ]
            this.PreasureAxis.SetMajorAndMinorStep(10, 20);
            this.PreasureAxis.Text = "Druck [ mbar ]";

            // Temperature, pulse, turbidity and conductivity axes never set Enabled here, so they
            // keep whatever default ChartAxis gives them; only time, percent, pressure and flow
            // are enabled explicitly.
            this.TemperatureAxis = new ChartAxis();

            this.TemperatureAxis.IsInverse = true;
            this.TemperatureAxis.Minimum = 0;    // 0 [ °C ]
            this.TemperatureAxis.Maximum = 60;
            this.TemperatureAxis.SetMajorAndMinorStep(10, 20);
            this.TemperatureAxis.Text = "Temp. [ °C ]";

            this.FlowAxis = new ChartAxis();
            this.FlowAxis.IsInverse = true;
            this.FlowAxis.Minimum = 0;
            this.FlowAxis.Maximum = 100;
            this.FlowAxis.SetMajorAndMinorStep(10, 20);
            this.FlowAxis.Text = "Durchfluß [ l/min ]";

            this.PulseAxis = new ChartAxis();
            this.PulseAxis.IsInverse = true;
            this.PulseAxis.Minimum = 0;      // 0 Impulse
            this.PulseAxis.Maximum = 100;    // 100 Impulse
            this.PulseAxis.SetMajorAndMinorStep(10, 20);
            this.PulseAxis.Text = "Impulse";

            this.TurbidityAxis = new ChartAxis();
            this.TurbidityAxis.IsInverse = true;
            this.TurbidityAxis.Minimum = 0;
            this.TurbidityAxis.Maximum = 50;
            this.TurbidityAxis.SetMajorAndMinorStep(10, 20);
            this.TurbidityAxis.Text = "Trübung [ FNU ]";

            this.ConductivityAxis = new ChartAxis();
            this.ConductivityAxis.IsInverse = true;
            this.ConductivityAxis.Minimum = 0;
            this.ConductivityAxis.Maximum = 1000;
            this.ConductivityAxis.SetMajorAndMinorStep(10, 20);
            this.ConductivityAxis.Text = "Leitwert [ µS ]";

            // Flow is enabled only after all axes have been created.
            this.FlowAxis.Enabled = true;
        }

        #endregion Axis

        #region Properties

        /// <summary>
        /// Dictionary with all record ids and the line state of this record
        /// </summary>
        private Dictionary<UInt64, RecordLineState> RecordLineEnabledStates
        {
            // Keyed by record id; CloneChart copies every entry into the new chart.
            get { return this.pRecordLineEnabledStates; }
            set { this.pRecordLineEnabledStates = value; }
        }

        /// <summary>
        /// Gets the list of the marks of the chart
        /// </summary>
        public ObservableCollection<ChartMarkItem> MarkItems
        {
            get { return this.pMarkItems; }
            private set { this.pMarkItems = value; }
        }
        /// <summary>
        /// Gets the Line List which represents number of LineItem
        /// </summary>
        public ObservableCollection<LineChartData> LineItems
        {
            get { return this.pLineItems; }
            private set { this.pLineItems = value; }
        }

        private Dictionary<UInt64, DataTable> MeasurementTables
        {
            // Keyed by record id; ClearCompiledData disposes every table before clearing the
            // dictionary.
            get { return this.pMeasurementTables; }
            set { this.pMeasurementTables = value; }
        }

        /// <summary>
        /// Gets the smallest start time of all records
        /// </summary>
        public DateTime? SmallestStartTime
        {
            // Null until a value has been assigned.
            get { return this.pSmallestStartTime; }
            protected set { this.pSmallestStartTime = value; }
        }
        /// <summary>
        /// Gets the greatest stop time of all records
        /// </summary>
        public DateTime? GreatestStopTime
        {
            get { return this.pGreatestStopTime; }
            protected set { this.pGreatestStopTime = value; }
        }

        /// <summary>
        /// Gets the smallest preasure of all records which are using a preasure transducer
        /// </summary>
        protected Double? SmallestPreasure
        {
            get { return this.pSmallestPreasure; }
            set { this.pSmallestPreasure = value; }
        }
        /// <summary>
        /// Gets the greatest preasure of all records which are using a preasure transducer
        /// </summary>
        protected Double? GreatestPreasure
        {
            get { return this.pGreatestPreasure; }
            set { this.pGreatestPreasure = value; }
        }
        /// <summary>
        /// Gets the smallest flow of all records with a flow transducer
        /// </summary>
        public Double? SmallestFlow
        {
            // Flow and temperature limits are stored in dependency properties through
            // GetValue/SetValue, while the other limits use plain backing fields.
            get { return (Double?)GetValue(SmallestFlow_Property); }
            set { SetValue(SmallestFlow_Property, value); }
        }
        /// <summary>
        /// Gets the greatest flow of all records with a flow transducer
        /// </summary>
        public Double? GreatestFlow
        {
            get { return (Double?)GetValue(GreatestFlow_Property); }
            set { SetValue(GreatestFlow_Property, value); }
        }
        /// <summary>
        /// Gets the smallest temperature of all records with a temperature transducer
        /// </summary>
        protected Double? SmallestTemperature
        {
            get { return (Double?)GetValue(SmallestTemperature_Property); }
            set { SetValue(SmallestTemperature_Property, value); }
        }
        /// <summary>
        /// Gets the greatest temperature of all records with a temperature transducer
        /// </summary>
        protected Double? GreatestTemperature
        {
            get { return (Double?)GetValue(GreatestTemperature_Property); }
            set { SetValue(GreatestTemperature_Property, value); }
        }
        /// <summary>
        /// Gets the smallest pulse of all records with a pulse transducer
        /// </summary>
        protected Double? SmallestPulse
        {
            get { return this.pSmallestPulse; }
            set { this.pSmallestPulse = value; }
        }
        /// <summary>
        /// Gets the greatest pulse of all records with a pulse transducer
        /// </summary>
        protected Double? GreatestPulse
        {
            get { return this.pGreatestPulse; }
            set { this.pGreatestPulse = value; }
        }
        /// <summary>
        /// Gets the smallest turbidity of all records with a optical transducer
        /// </summary>
        protected Double? SmallestTurbidity
        {
            get { return this.pSmallestTurbidity; }
            set { this.pSmallestTurbidity = value; }
        }
        /// <summary>
        /// Gets the greatest turbidity of all records with a optical transducer
        /// </summary>
        protected Double? GreatestTurbidity
        {
            get { return this.pGreatestTurbidity; }
            set { this.pGreatestTurbidity = value; }
        }
        /// <summary>
        /// Gets the smallest conductivity of all records with a conductivity transducer
        /// </summary>
        protected Double? SmallestConductivity
        {
            get { return this.pSmallestConductivity; }
            set { this.pSmallestConductivity = value; }
        }
        /// <summary>
        /// Gets the greatest conductivity of all records with a conductivity transducer
        /// </summary>
        protected Double? GreatestConductivity
        {
            get { return this.pGreatestConductivity; }
            set { this.pGreatestConductivity = value; }
        }
        /// <summary>
        /// Gets the smallest interval of all records
        /// </summary>
        protected UInt32? SmallestInterval
        {
            get { return this.pSmallestInterval; }
            set { this.pSmallestInterval = value; }
        }

        #endregion Properties

        /// <summary>
        /// Gets the first line of the given type
        /// </summary>
        protected LineChartData GetSelectedLineChartData(LineChartType lineType)
        {
            // Linear scan in LineItems order: the first line of the given type wins, and null is
            // returned when none matches.
            foreach (LineChartData currLineData in this.LineItems)
            {
                if (currLineData.LineType == lineType)
                {
                    return currLineData;
                }
            }

            return null;
        }

        private void CompileDataSource()
        {
            // Only the Database and RealTime modes compile anything; any other value leaves the
            // compiled data untouched.
            switch (this.DataSourceMode)
            {
                case LineChartMode.Database:
                    this.CompileDatabase();
                    break;
                case LineChartMode.RealTime:
                    this.CompileRealTimeData();
                    break;
            }
        }

        private void ClearCompiledData()
        {
            // The two flags are always set opposite to each other: after clearing, the chart
            // counts as PreDatLog, not HyDatLog.
            this.IsHyDatLogChart = false;
            this.IsPreDatLogChart = !this.IsHyDatLogChart;

            // Drawn lines are cleared before the line data list is emptied.
            this.ClearLines();
            this.LineItems.Clear();

            // Each DataTable is disposed inside the loop and the dictionary is cleared only
            // afterwards, because a dictionary cannot be modified while it is being enumerated.
            foreach (KeyValuePair<UInt64, DataTable> currEntry in this.MeasurementTables)
            {
                currEntry.Value.Dispose();
            }

            this.MeasurementTables.Clear();
        }
    }
}
