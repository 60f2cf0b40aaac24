/*
 * Redraws the line chart on its canvas from scratch. RefreshChart clears the canvas, works out
 * from the line items which of the six Y axes are shown, and computes Y ranges with one shared
 * step count. It sets the time range by data-source mode and sizes the plot area from the measured
 * label widths. It then draws the primary Y axis at the left with grid lines, stacks the other
 * enabled Y axes to the right of the plot, draws the time axis through RenderXAxis, and finally
 * calls RefreshLines and inserts the mark items. Every drawing step converts values through the
 * CanvasStart, CanvasLength and ranges set earlier in RefreshChart, so that order must be kept;
 * ClearLines separately detaches the shapes held by the line items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TELTAVIO.Gui.Chart;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Diagnostics;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Interaktionslogik für LineChart.xaml
    /// </summary>
    public partial class LineChart : Grid
    {
        #region Private/Internal Functions

        /// <summary>
        /// Rebuilds the whole chart on every call. Order matters: enable flags first, then ranges,
        /// then widths and canvas geometry, then the primary axis, secondary axes, time axis, lines
        /// and marks, because each drawing step reads values set before it. If no line item enables
        /// an axis, the method returns with an empty canvas.
        /// </summary>
        private void RefreshChart()
        {
            double screenHeight;
            // The order of this array decides the order in which secondary axes are stacked right
            // of the plot, and its indices match allYAxisLabelWidth.
            ChartAxis[] AllYAxis = { PreasureAxis, FlowAxis, TemperatureAxis, PulseAxis, TurbidityAxis, ConductivityAxis };
            double[] allYAxisLabelWidth = new double[AllYAxis.Length];
            double yAxisLabelWith = 0;
            double yAxisLabelHeight = 0;
            double textBoxStart = 10;
            double xAxisStart;
            double xAxisLength;
            bool bAxisHasValue = false;
            uint yOffsetCounter = 0;

            // Reset before the lock check, so a locked call also leaves no primary axis.
            PrimaryYAxis = null;

            #region Skip if screen is locked
            // While LockRender is set, the canvas keeps whatever was drawn last.
            if (LockRender)
                return;
            #endregion

            // Every child is removed, including line shapes and axis text labels; all of it is
            // drawn again further down.
            Canvas_Lines.Children.Clear();
            // All axes start disabled so that an axis whose line item has gone since the last
            // refresh is hidden again.
            PreasureAxis.Enabled = false;
            TemperatureAxis.Enabled = false;
            PulseAxis.Enabled = false;
            FlowAxis.Enabled = false;
            TurbidityAxis.Enabled = false;
            ConductivityAxis.Enabled = false;

            #region Chart-Linien prüfen und markieren welche dargestellt werden sollen
            foreach (LineChartData lineItem in LineItems)
            {
                // Line types not listed here enable no axis; if no item enables one, the method
                // returns below after the canvas was already cleared.
                switch (lineItem.LineType)
                {
                    case LineChartType.Preasure:
                        PreasureAxis.Enabled = true;
                        yOffsetCounter++;
                        break;
                    case LineChartType.Temperature:
                        TemperatureAxis.Enabled = true;
                        yOffsetCounter++;
                        break;
                    case LineChartType.Pulse:
                        PulseAxis.Enabled = true;
                        yOffsetCounter++;
                        break;
                    case LineChartType.Flow:
                        FlowAxis.Enabled = true;
                        yOffsetCounter++;
                        break;
                    case LineChartType.Turbidity:
                        TurbidityAxis.Enabled = true;
                        yOffsetCounter++;
                        break;
                    case LineChartType.Conductivity:
                        ConductivityAxis.Enabled = true;
                        yOffsetCounter++;
                        break;
                }
            }
            #endregion

            #region YAchsen-Legende ausblenden die nicht benutzt werden
            // Each header/value pair of the legend follows the Enabled flag of its axis.
            if (PreasureAxis.Enabled)
            {
                TextBlock_PreasureHeader.Visibility = Visibility.Visible;
                TextBlock_PreasureValue.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_PreasureHeader.Visibility = Visibility.Collapsed;
                TextBlock_PreasureValue.Visibility = Visibility.Collapsed;
            }

            if (TemperatureAxis.Enabled)
            {
                TextBlock_TempHeader.Visibility = Visibility.Visible;
                TextBlock_TempValue.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_TempHeader.Visibility = Visibility.Collapsed;
                TextBlock_TempValue.Visibility = Visibility.Collapsed;
            }

            if (PulseAxis.Enabled)
            {
                TextBlock_PulseHeader.Visibility = Visibility.Visible;
                TextBlock_PulseValue.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_PulseHeader.Visibility = Visibility.Collapsed;
                TextBlock_PulseValue.Visibility = Visibility.Collapsed;
            }

            if (FlowAxis.Enabled)
            {
                TextBlock_FlowHeader.Visibility = Visibility.Visible;
                TextBlock_FlowValue.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_FlowHeader.Visibility = Visibility.Collapsed;
                TextBlock_FlowValue.Visibility = Visibility.Collapsed;
            }

            if (TurbidityAxis.Enabled)
            {
                TextBlock_TurbidityHeader.Visibility = Visibility.Visible;
                TextBlock_TurbidityValue.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_TurbidityHeader.Visibility = Visibility.Collapsed;
                TextBlock_TurbidityValue.Visibility = Visibility.Collapsed;
            }

            if (ConductivityAxis.Enabled)
            {
                TextBlock_ConductivityHeader.Visibility = Visibility.Visible;
                TextBlock_ConductivityValue.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_ConductivityHeader.Visibility = Visibility.Collapsed;
                TextBlock_ConductivityValue.Visibility = Visibility.Collapsed;
            }
            #endregion
            #region Stellenwert der AnzeigeEinheit
            // Only pressure and flow take their decimal places from the value converters on each
            // refresh; the other axes keep whatever DecimalPleaces they already hold.
            PreasureAxis.DecimalPleaces = (ushort)PreasureValueConverter.DefaultDecimalPlaces;
            FlowAxis.DecimalPleaces = (ushort)FlowValueConverter.DefaultDecimalPlaces;
            #endregion

            #region PrimaryYAxis setzen!
            // Priority is pressure, flow, temperature, pulse, turbidity, conductivity; the first
            // enabled axis becomes primary and is drawn at the left with the grid lines.
            if (PreasureAxis.Enabled)
            {
                PrimaryYAxis = PreasureAxis;
            }
            else if (FlowAxis.Enabled)
            {
                PrimaryYAxis = FlowAxis;
            }
            else if (TemperatureAxis.Enabled)
            {
                PrimaryYAxis = TemperatureAxis;
            }
            else if (PulseAxis.Enabled)
            {
                PrimaryYAxis = PulseAxis;
            }
            else if (TurbidityAxis.Enabled)
            {
                PrimaryYAxis = TurbidityAxis;
            }
            else if (ConductivityAxis.Enabled)
            {
                PrimaryYAxis = ConductivityAxis;
            }
            else
            {
                PrimaryYAxis = null;
                // Es gibt keine Chart-Daten zum Anzeigen
                return;
            }
            #endregion
            #region Automatisch eine Skalenteilung bestimmen
            if (pInvalidateYAxisRange)
            {
                RefreshYAxis();
            }

            // The first quantity in this order that has both a smallest and a greatest value is
            // auto-scaled by CalculateAutoAxisRange, which also writes pMajorStepCount and
            // pMinorStepCount; bAxisHasValue records that this has happened. This choice follows
            // the data values and is independent of PrimaryYAxis, which follows the enabled line
            // types.
            if (SmallestPreasure.HasValue && GreatestPreasure.HasValue)
            {
                CalculateAutoAxisRange(ref pPreasureAxis,
                   SmallestPreasure.Value,
                   GreatestPreasure.Value,
                   ref pMajorStepCount,
                   ref pMinorStepCount);
                bAxisHasValue = true;
            }
            if (SmallestFlow.HasValue && GreatestFlow.HasValue)
            {
                if (!bAxisHasValue)
                {
                    // AutoAxis is not Preasure!
                    CalculateAutoAxisRange(ref pFlowAxis,
                        SmallestFlow.Value,
                        GreatestFlow.Value,
                        ref pMajorStepCount,
                        ref pMinorStepCount);
                    bAxisHasValue = true;
                    // When a later quantity is the one auto-scaled, axes earlier in the order are
                    // given the new step counts as well.
                    PreasureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
                else
                {
                    // Axes after the auto-scaled one keep their own data range, rounded outwards
                    // to wholeNumber, but take the shared step counts, so each Y axis is split
                    // into the same number of steps.
                    FlowAxis.Minimum = SmallestFlow.Value;
                    FlowAxis.Maximum = GreatestFlow.Value;

                    // Should not be zero because the Y Axis allways starts wirh zero!
                    if (FlowAxis.Maximum == 0 && FlowAxis.Maximum == 0)
                    {
                        FlowAxis.Maximum = 10;
                    }

                    // The rounding unit comes from the greatest value via GetWholeNumber.
                    double wholeNumber = GetWholeNumber(GreatestFlow.Value);

                    FlowAxis.Maximum = Math.Ceiling(FlowAxis.Maximum);
                    // Rounds the maximum up to a multiple of wholeNumber: with wholeNumber 10 and
                    // a greatest flow of 36.4, the ceiling is 37 and 37 + (10 - 7) gives 40.
                    FlowAxis.Maximum = FlowAxis.Maximum + (wholeNumber - FlowAxis.Maximum % wholeNumber);

                    FlowAxis.Minimum = Math.Floor(FlowAxis.Minimum);
                    // For a non-negative minimum this rounds down to a multiple: a smallest flow
                    // of 13.8 floors to 13, and 13 - 3 gives 10.
                    FlowAxis.Minimum = FlowAxis.Minimum - (FlowAxis.Minimum % wholeNumber);

                    FlowAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
            }
            if (SmallestTemperature.HasValue && GreatestTemperature.HasValue)
            {
                if (!bAxisHasValue)
                {
                    // AutoAxis is not Preasure,Flow!
                    CalculateAutoAxisRange(ref pTemperatureAxis,
                        SmallestTemperature.Value,
                        GreatestTemperature.Value,
                        ref pMajorStepCount,
                        ref pMinorStepCount);
                    bAxisHasValue = true;
                    PreasureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    FlowAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
                else
                {
                    // Rounded the same way as the flow range, using the step counts fixed by the
                    // auto-scaled axis.
                    TemperatureAxis.Minimum = SmallestTemperature.Value;
                    TemperatureAxis.Maximum = GreatestTemperature.Value;

                    // Should not be zero because the Y Axis allways starts wirh zero!
                    if (TemperatureAxis.Maximum == 0 && TemperatureAxis.Maximum == 0)
                    {
                        TemperatureAxis.Maximum = 10;
                    }

                    double wholeNumber = GetWholeNumber(GreatestTemperature.Value);

                    TemperatureAxis.Maximum = Math.Ceiling(TemperatureAxis.Maximum);
                    TemperatureAxis.Maximum = TemperatureAxis.Maximum + (wholeNumber - TemperatureAxis.Maximum % wholeNumber);

                    TemperatureAxis.Minimum = Math.Floor(TemperatureAxis.Minimum);
                    TemperatureAxis.Minimum = TemperatureAxis.Minimum - (TemperatureAxis.Minimum % wholeNumber);

                    TemperatureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
            }
            if (SmallestPulse.HasValue && GreatestPulse.HasValue)
            {
                if (!bAxisHasValue)
                {
                    // AutoAxis is not Preasure,Flow,Temperature!
                    CalculateAutoAxisRange(ref pPulseAxis,
                        SmallestPulse.Value,
                        GreatestPulse.Value,
                        ref pMajorStepCount,
                        ref pMinorStepCount);
                    bAxisHasValue = true;
                    PreasureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    FlowAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    TemperatureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
                else
                {
                    // Same range rounding as for flow, with the shared step counts.
                    PulseAxis.Minimum = SmallestPulse.Value;
                    PulseAxis.Maximum = GreatestPulse.Value;

                    // Should not be zero because the Y Axis allways starts wirh zero!
                    if (PulseAxis.Maximum == 0 && PulseAxis.Maximum == 0)
                    {
                        PulseAxis.Maximum = 10;
                    }

                    double wholeNumber = GetWholeNumber(GreatestPulse.Value);

                    PulseAxis.Maximum = Math.Ceiling(PulseAxis.Maximum);
                    PulseAxis.Maximum = PulseAxis.Maximum + (wholeNumber - PulseAxis.Maximum % wholeNumber);

                    PulseAxis.Minimum = Math.Floor(PulseAxis.Minimum);
                    PulseAxis.Minimum = PulseAxis.Minimum - (PulseAxis.Minimum % wholeNumber);

                    PulseAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
            }
            if (SmallestTurbidity.HasValue && GreatestTurbidity.HasValue)
            {
                if (!bAxisHasValue)
                {
                    // AutoAxis is not Preasure,Flow,Temperature,Pulse!
                    CalculateAutoAxisRange(ref pTurbidityAxis,
                        SmallestTurbidity.Value,
                        GreatestTurbidity.Value,
                        ref pMajorStepCount,
                        ref pMinorStepCount);
                    bAxisHasValue = true;
                    PreasureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    FlowAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    TemperatureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    TurbidityAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
                else
                {
                    // Same range rounding as for flow, with the shared step counts.
                    TurbidityAxis.Minimum = SmallestTurbidity.Value;
                    TurbidityAxis.Maximum = GreatestTurbidity.Value;

                    // Should not be zero because the Y Axis allways starts wirh zero!
                    if (TurbidityAxis.Maximum == 0 && TurbidityAxis.Maximum == 0)
                    {
                        TurbidityAxis.Maximum = 10;
                    }

                    double wholeNumber = GetWholeNumber(GreatestTurbidity.Value);

                    TurbidityAxis.Maximum = Math.Ceiling(TurbidityAxis.Maximum);
                    TurbidityAxis.Maximum = TurbidityAxis.Maximum + (wholeNumber - TurbidityAxis.Maximum % wholeNumber);

                    TurbidityAxis.Minimum = Math.Floor(TurbidityAxis.Minimum);
                    TurbidityAxis.Minimum = TurbidityAxis.Minimum - (TurbidityAxis.Minimum % wholeNumber);

                    TurbidityAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
            }
            if (SmallestConductivity.HasValue && GreatestConductivity.HasValue)
            {
                if (!bAxisHasValue)
                {
                    // AutoAxis is not Preasure,Flow,Temperature,Pulse,Turbidity!
                    CalculateAutoAxisRange(ref pConductivityAxis,
                        SmallestConductivity.Value,
                        GreatestConductivity.Value,
                        ref pMajorStepCount,
                        ref pMinorStepCount);
                    bAxisHasValue = true;
                    PreasureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    FlowAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    TemperatureAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    TurbidityAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                    ConductivityAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
                else
                {
                    // Same range rounding as for flow, with the shared step counts.
                    ConductivityAxis.Minimum = SmallestConductivity.Value;
                    ConductivityAxis.Maximum = GreatestConductivity.Value;

                    // Should not be zero because the Y Axis allways starts wirh zero!
                    if (ConductivityAxis.Maximum == 0 && ConductivityAxis.Maximum == 0)
                    {
                        ConductivityAxis.Maximum = 10;
                    }

                    double wholeNumber = GetWholeNumber(GreatestConductivity.Value);

                    ConductivityAxis.Maximum = Math.Ceiling(ConductivityAxis.Maximum);
                    ConductivityAxis.Maximum = ConductivityAxis.Maximum + (wholeNumber - ConductivityAxis.Maximum % wholeNumber);

                    ConductivityAxis.Minimum = Math.Floor(ConductivityAxis.Minimum);
                    ConductivityAxis.Minimum = ConductivityAxis.Minimum - (ConductivityAxis.Minimum % wholeNumber);

                    ConductivityAxis.SetMajorAndMinorStep(MajorStepCount, MinorStepCount);
                }
            }
            #endregion

            #region Automatisch den Wertebereich der X-Achse bestimmen
            // In real-time mode the X range starts at 0 and its maximum only changes when the data
            // outgrows it. A span under a minute shows 60000 ms; once the span reaches the current
            // maximum it becomes twice the span, e.g. 90 s against a 60000 ms axis gives 180000
            // ms; otherwise the maximum stays, so the axis does not rescale on every new sample.
            if (DataSourceMode == LineChartMode.RealTime)
            {
                TimeSpan chartTimeSpan;
                double xAxiChartMax;

                chartTimeSpan = TimeSpan.Zero;
                // Without both times the span stays zero, which falls into the one-minute case.
                if (GreatestStopTime.HasValue && SmallestStartTime.HasValue)
                    chartTimeSpan = GreatestStopTime.Value - SmallestStartTime.Value;

                // Anzeigebereich optimieren
                if (chartTimeSpan.TotalMinutes < 1)
                {
                    // Zeitbereich weniger als eine Minute
                    xAxiChartMax = 60000;
                }
                else if (chartTimeSpan.TotalMilliseconds >= (double)TimeAxis.Maximum)
                {
                    // Zeitbereich größer als der aktuelle Anzeigebereich
                    xAxiChartMax = chartTimeSpan.TotalMilliseconds * 2;
                }
                else
                {
                    xAxiChartMax = TimeAxis.Maximum;
                }

                TimeAxis.Minimum = 0;
                TimeAxis.Maximum = xAxiChartMax;
            }
            else
            {
                // A non-main chart with synchronisation enabled copies the time range of the chart
                // from GetMainLineChart. Otherwise an explicit XAxis_Minimum/XAxis_Maximum pair
                // takes precedence over a range computed from the data.
                if (!IsMainChart && IsChartSynchronizeEnable)
                {
                    // Synchron mit main Chart
                    LineChart mainLineChart = GetMainLineChart();
                    TimeAxis.Minimum = mainLineChart.TimeAxis.Minimum;
                    TimeAxis.Maximum = mainLineChart.TimeAxis.Maximum;
                }
                else if (XAxis_Minimum.HasValue && XAxis_Maximum.HasValue)
                {
                    TimeAxis.Minimum = XAxis_Minimum.Value;
                    TimeAxis.Maximum = XAxis_Maximum.Value;
                }
                else if (SmallestStartTime.HasValue && GreatestStopTime.HasValue)
                {
                    TimeSpan chartTimeSpan;
                    TimeSpan offsetTimeSpan;
                    double measureDistance;

                    chartTimeSpan = GreatestStopTime.Value - SmallestStartTime.Value;
                    if (SmallestInterval.HasValue)
                        measureDistance = SmallestInterval.Value;
                    else
                        measureDistance = 1000;

                    // One measuring interval (1000 ms when none is known) is added after the last
                    // stop time, then 5 % head room: a 60 s span with a 1000 ms interval gives
                    // 61000 ms and a maximum of 64050 ms. If none of the three cases applies,
                    // TimeAxis keeps its previous range.
                    offsetTimeSpan = GreatestStopTime.Value.AddMilliseconds(measureDistance) - SmallestStartTime.Value;

                    // Anzeigebereich optimieren
                    TimeAxis.Minimum = 0;
                    TimeAxis.Maximum = offsetTimeSpan.TotalMilliseconds + (offsetTimeSpan.TotalMilliseconds / 100 * 5);
                }
            }

            Debug.WriteLine(String.Format("X-Achse: Min={0} Max={1}", TimeAxis.Minimum, TimeAxis.Maximum));

            #endregion

            #region Berechne Y-Achsen Breite
            // Label widths of all six axes in the array are summed whatever their Enabled flag,
            // using whatever CalculateLabelWidth returns. The primary axis's own width is kept in
            // yAxisLabelHeight and later sets the left margin.
            int enabledAxisCount = 0;
            for (int axisCounter = 0; axisCounter < allYAxisLabelWidth.Length; axisCounter++)
            {
                if (AllYAxis[axisCounter].Enabled)
                {
                    enabledAxisCount++;
                }

                allYAxisLabelWidth[axisCounter] = AllYAxis[axisCounter].CalculateLabelWidth();
                yAxisLabelWith += allYAxisLabelWidth[axisCounter];

                if (AllYAxis[axisCounter] == PrimaryYAxis)
                    yAxisLabelHeight = allYAxisLabelWidth[axisCounter];
            }

            // With a single Y axis no secondary axis stands right of the plot. So half the width
            // of a sample two-line timestamp plus 5 px is reserved there, because the X labels are
            // centred on their ticks and the last one would otherwise overhang the axis end.
            if (enabledAxisCount == 1)
            {
                // Zeitstempel berücksichtigen
                DateTime now = DateTime.Now;
                TextBlock testTimestampText = new TextBlock();
                testTimestampText.Text = now.ToString("dd.MM.yyyy\r\n HH:mm:ss");
                // The very large size lets Measure report the natural size of the text without
                // wrapping.
                testTimestampText.Measure(new Size(100000000, 100000000));

                yAxisLabelWith += testTimestampText.DesiredSize.Width / 2 + 5;
            }
            #endregion

            #region Bestimme Gesamtfensterbreite des Linighcharts
            // A non-empty manual screen size overrides the canvas size; a null or empty one leaves
            // the current canvas size in use.
            if (pManuallyScreenSize != null && !pManuallyScreenSize.Value.IsEmpty)
            {
                if (Canvas_Lines.Width != pManuallyScreenSize.Value.Width)
                {
                    Canvas_Lines.Width = pManuallyScreenSize.Value.Width;
                }

                if (Canvas_Lines.Height != pManuallyScreenSize.Value.Height)
                {
                    Canvas_Lines.Height = pManuallyScreenSize.Value.Height;
                }
            }

            // Plot width is the canvas width minus all reserved label width and a 10 px margin on
            // each side, e.g. 800 - 120 - 20 = 660 px.
            xAxisLength = Canvas_Lines.Width - yAxisLabelWith - 2 * textBoxStart;
            // With the origin placed 20 px below screenHeight, a 460 px canvas gives a 400 px plot
            // height, an origin at y 420 and 40 px under the X axis for the two-line timestamps.
            screenHeight = Canvas_Lines.Height - 60;
            #endregion

            Point orginPoint;
            // The left edge of the plot is the margin, the primary axis's label width and one
            // major tick length.
            xAxisStart = textBoxStart + yAxisLabelHeight + majorStepLength;
            orginPoint = new Point(xAxisStart, screenHeight + 20);

            // All Y axes, YAxisPercent included, share one origin Y and one length, so each maps
            // values to heights only through its own Minimum and Maximum.
            TimeAxis.CanvasStart = orginPoint.X;
            TimeAxis.CanvasLength = xAxisLength;

            PreasureAxis.CanvasStart = orginPoint.Y;
            PreasureAxis.CanvasLength = screenHeight;
            FlowAxis.CanvasStart = orginPoint.Y;
            FlowAxis.CanvasLength = screenHeight;
            TemperatureAxis.CanvasStart = orginPoint.Y;
            TemperatureAxis.CanvasLength = screenHeight;
            PulseAxis.CanvasStart = orginPoint.Y;
            PulseAxis.CanvasLength = screenHeight;
            TurbidityAxis.CanvasStart = orginPoint.Y;
            TurbidityAxis.CanvasLength = screenHeight;
            ConductivityAxis.CanvasStart = orginPoint.Y;
            ConductivityAxis.CanvasLength = screenHeight;

            YAxisPercent.CanvasStart = orginPoint.Y;
            YAxisPercent.CanvasLength = screenHeight;

            #region Zuerst die PrimaryAxis rendern damit diese das Transformationsprinzip für alle andere bestimmt
            // The primary axis is drawn at offset 0, facing left, and is the only one that draws
            // grid lines across the plot.
            if (PrimaryYAxis != null)
            {
                RenderYAxis(PrimaryYAxis, 0, true, true);
            }
            #endregion

            #region Y-Achsen legende rendern
            // Secondary axes start at the right end of the X axis. The offset is the time axis's
            // pixel length, and each drawn axis pushes the next one right by its own label width:
            // a 660 px plot and a first secondary label 50 px wide put the second axis 710 px from
            // the origin.
            double yAxisOffset = TimeAxis.ConvertToCanvas(TimeAxis.Maximum) - TimeAxis.ConvertToCanvas(TimeAxis.Minimum);

            for (int counter = 0; counter < AllYAxis.Length; counter++)
            {
                ChartAxis axis;

                axis = AllYAxis[counter];

                // Skip disabled Y Axis
                // Skip primary axis because we already render the axis!
                if (!axis.Enabled || axis == PrimaryYAxis)
                    continue;

                RenderYAxis(axis, yAxisOffset, false, false);
                yAxisOffset += allYAxisLabelWidth[counter];
            }
            #endregion

            #region X-Achsen legende rendern
            // RenderXAxis reads PrimaryYAxis, which cannot be null here because RefreshChart
            // returned earlier when no axis was enabled.
            RenderXAxis(TimeAxis);
            #endregion

            #region Rendere Linien
            // Lines and marks are added after the axes, so with equal ZIndex the canvas draws them
            // on top of axes and grid lines.
            RefreshLines();
            #endregion

            #region Marks rendern
            foreach (ChartMarkItem markItem in MarkItems)
            {
                InsertMarkToCanvas(markItem);
            }
            #endregion
        }

        /// <summary>
        /// Draws the time axis as a horizontal line at the canvas height of the primary Y axis's
        /// minimum, then XAxisStepCount evenly spaced ticks with date/time labels. PrimaryYAxis
        /// must be set before the call.
        /// </summary>
        private void RenderXAxis(ChartAxis axis)
        {
            Line xAxisLine = new Line();

            xAxisLine.Stroke = System.Windows.Media.Brushes.Black;
            xAxisLine.StrokeThickness = 1;
            xAxisLine.X1 = axis.ConvertToCanvas(axis.Minimum);
            xAxisLine.Y1 = PrimaryYAxis.ConvertToCanvas(PrimaryYAxis.Minimum);
            xAxisLine.X2 = axis.ConvertToCanvas(axis.Maximum);
            xAxisLine.Y2 = xAxisLine.Y1;
            Canvas_Lines.Children.Add(xAxisLine);

            // Skalenteilung rendern
            if (XAxisStepCount > 1 && SmallestInterval.HasValue && SmallestStartTime.HasValue)
            {
                // SmallestInterval cancels out: tick i sits at Minimum + i * (Maximum - Minimum) /
                // (XAxisStepCount - 1), and requiring XAxisStepCount > 1 keeps that divisor at
                // least 1. For 0 to 64050 ms and five steps, the ticks fall every 16012.5 ms.
                double numberOfMeasuredValues = (axis.Maximum - axis.Minimum) / (double)SmallestInterval;
                double majorStepInterval = numberOfMeasuredValues / (XAxisStepCount - 1);
                Size textBlockMeasureSize = new Size(10000000, 10000000);

                for (int i = 0; i < XAxisStepCount; i++)
                {
                    double majorStepPosition;
                    Line xMajorStepLine;
                    TextBlock stepLabelText;

                    majorStepPosition = axis.ConvertToCanvas(axis.Minimum + i * majorStepInterval * (double)SmallestInterval);

                    xMajorStepLine = new Line();
                    xMajorStepLine.Stroke = System.Windows.Media.Brushes.Black;
                    xMajorStepLine.StrokeThickness = 1;
                    xMajorStepLine.StrokeDashCap = PenLineCap.Round;
                    xMajorStepLine.X1 = majorStepPosition;
                    xMajorStepLine.Y1 = xAxisLine.Y1;
                    xMajorStepLine.X2 = majorStepPosition;
                    // The tick hangs majorStepLength below the baseline, since canvas Y grows
                    // downward.
                    xMajorStepLine.Y2 = xAxisLine.Y1 + majorStepLength;
                    Canvas_Lines.Children.Add(xMajorStepLine);

                    DateTime currentDateTime;
                    if (XAxis_Minimum.HasValue)
                    {
                        // Tick offsets are counted from axis.Minimum, so XAxis_Minimum is added
                        // back before turning them into times after SmallestStartTime.
                        currentDateTime = SmallestStartTime.Value.AddMilliseconds(i * majorStepInterval * (double)SmallestInterval + XAxis_Minimum.Value);
                    }
                    else
                    {
                        currentDateTime = SmallestStartTime.Value.AddMilliseconds(i * majorStepInterval * (double)SmallestInterval);
                    }

                    // Text rendern
                    stepLabelText = new TextBlock();
                    stepLabelText.Text = currentDateTime.ToString("dd.MM.yyyy\r\n HH:mm:ss");
                    stepLabelText.Measure(textBlockMeasureSize);
                    // The label is centred horizontally on its tick and starts 2 px below the
                    // tick's end.
                    Canvas.SetLeft(stepLabelText, majorStepPosition - stepLabelText.DesiredSize.Width / 2);
                    Canvas.SetTop(stepLabelText, xMajorStepLine.Y2 + 2);
                    Canvas_Lines.Children.Add(stepLabelText);
                }
            }
        }

        /// <summary>
        /// Draws one Y axis at horizontal offset x from the time-axis origin: value labels, axis
        /// line, minor and major ticks, optional grid lines and the axis's TextLabel.
        /// leftOrientation puts ticks and labels left of the line, otherwise right; grid lines need
        /// both renderMajorLine and leftOrientation.
        /// </summary>
        private void RenderYAxis(ChartAxis axis, double x, bool leftOrientation, bool renderMajorLine)
        {
            Line yAxisLine;
            int majorAxis = 0;
            int minorAxis = 0;
            double majorStepTextWidth = 0;
            double yAxisDescriptionTextXOffset = axis.CalculateLabelTextWidth();

            majorAxis = axis.MajorStepCount;
            minorAxis = axis.MinorStepCount;

            // Y-Achsen Zeichnen
            if (majorAxis != 0)
            {
                // With a MajorStepCount of n there are n + 1 labels, from Minimum to Minimum + n *
                // MajorStep; with zero steps no labels are drawn.
                TextBlock[] majorStepTextBoxArray;

                majorStepTextBoxArray = new TextBlock[0];
                majorStepTextBoxArray = new TextBlock[majorAxis + 1];

                for (int i = 0; i < majorStepTextBoxArray.Length; i++)
                {
                    majorStepTextBoxArray[i] = new TextBlock();

                    if (axis.MajorStep >= 1)
                    {
                        // Fixed-point format with DecimalPleaces digits, e.g. 2 gives 12.50 with
                        // the current culture's separator.
                        majorStepTextBoxArray[i].Text = String.Format("{0:F" + axis.DecimalPleaces + "}",
                            axis.Minimum + i * axis.MajorStep);
                    }
                    else
                    {
                        majorStepTextBoxArray[i].Text = String.Format("{0:F" + axis.DecimalPleaces + "}",
                            axis.Minimum + (i * axis.MajorStep));
                    }

                    // Each label is measured before placement so that its width can right-align it
                    // and its height can centre it on the tick.
                    majorStepTextBoxArray[i].Measure(new Size(10000, 10000));
                    if (majorStepTextBoxArray[i].DesiredSize.Width > majorStepTextWidth)
                    {
                        majorStepTextWidth = majorStepTextBoxArray[i].DesiredSize.Width;
                    }
                }

                for (int i = 0; i < majorStepTextBoxArray.Length; i++)
                {
                    double textBlockTop;
                    double textBlockLeft;

                    // The label is centred vertically on its major tick.
                    textBlockTop = axis.ConvertToCanvas(axis.Minimum + i * axis.MajorStep) -
                        (majorStepTextBoxArray[i].DesiredSize.Height / 2) - 1;
                    if (leftOrientation)
                    {
                        // On the left side the label's right edge stops vStepLabelSpace short of
                        // the tick's outer end.
                        textBlockLeft = (x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum) - majorStepLength) -
                            majorStepTextBoxArray[i].DesiredSize.Width - vStepLabelSpace;
                    }
                    else
                    {
                        // On the right side the label starts vStepLabelSpace beyond the tick's
                        // outer end.
                        textBlockLeft = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum) + majorStepLength
                            + vStepLabelSpace;
                    }
                    Canvas.SetLeft(majorStepTextBoxArray[i], textBlockLeft);
                    Canvas.SetTop(majorStepTextBoxArray[i], textBlockTop);
                    Canvas_Lines.Children.Add(majorStepTextBoxArray[i]);
                }
            }

            // Achsenlinie zeichnen
            yAxisLine = new Line();
            yAxisLine.Stroke = System.Windows.Media.Brushes.Black;
            yAxisLine.StrokeThickness = 1;
            yAxisLine.StrokeDashCap = PenLineCap.Round;
            // The axis line stands at x from the time-axis origin and spans the axis from its
            // minimum to its maximum.
            yAxisLine.X1 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum);
            yAxisLine.Y1 = axis.ConvertToCanvas(axis.Minimum);
            yAxisLine.X2 = yAxisLine.X1;
            yAxisLine.Y2 = axis.ConvertToCanvas(axis.Maximum);
            Canvas_Lines.Children.Add(yAxisLine);

            // Minor ticks use indices 0 to MinorStepCount - 1 at multiples of MinorStep from
            // Minimum, pointing to the same side as the labels.
            for (int i = 0; i < minorAxis; i++)
            {
                Line yMinorStepLine;

                yMinorStepLine = new Line();
                yMinorStepLine.Stroke = System.Windows.Media.Brushes.Black;
                yMinorStepLine.StrokeThickness = 1;
                yMinorStepLine.StrokeDashCap = PenLineCap.Round;
                if (leftOrientation)
                {
                    yMinorStepLine.X1 = (x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum)) - minorStepLength;
                    yMinorStepLine.X2 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum);
                }
                else
                {
                    yMinorStepLine.X1 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum);
                    yMinorStepLine.X2 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum) + minorStepLength;
                }
                yMinorStepLine.Y1 = axis.ConvertToCanvas(axis.Minimum + i * axis.MinorStep);
                yMinorStepLine.Y2 = yMinorStepLine.Y1;
                yMinorStepLine.ToolTip = String.Format("{0}", i * minorAxis);
                Canvas_Lines.Children.Add(yMinorStepLine);
            }

            // Major Step Lines
            for (int i = 0; i <= majorAxis; i++)
            {
                Line yMajorStepLine;
                // Weitere Linien im Koordinatensystem darstellen
                if (renderMajorLine && leftOrientation)
                {
                    yMajorStepLine = new Line();
                    yMajorStepLine.Stroke = pMajorStepLineBrush;
                    yMajorStepLine.StrokeThickness = 1;
                    yMajorStepLine.X1 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum);
                    yMajorStepLine.Y1 = axis.ConvertToCanvas(axis.Minimum + i * axis.MajorStep);
                    yMajorStepLine.X2 = x + TimeAxis.ConvertToCanvas(TimeAxis.Maximum);
                    yMajorStepLine.Y2 = yMajorStepLine.Y1;
                    Canvas_Lines.Children.Add(yMajorStepLine);
                }

                yMajorStepLine = new Line();
                yMajorStepLine.Stroke = System.Windows.Media.Brushes.Black;
                yMajorStepLine.StrokeThickness = 1;
                // Major ticks are majorStepLength long, so they reach past the shorter minor ticks
                // on the label side.
                if (leftOrientation)
                {
                    yMajorStepLine.X1 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum) - majorStepLength;
                    yMajorStepLine.X2 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum);
                }
                else
                {
                    yMajorStepLine.X1 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum);
                    yMajorStepLine.X2 = x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum) + majorStepLength;
                }
                yMajorStepLine.Y1 = axis.ConvertToCanvas(axis.Minimum + i * axis.MajorStep);
                yMajorStepLine.Y2 = yMajorStepLine.Y1;
                Canvas_Lines.Children.Add(yMajorStepLine);
            }

            // TextLabel is one element reused across refreshes; RefreshChart clears the canvas and
            // this re-adds it. The Contains check stops a second add, since a WPF element can have
            // only one parent.
            if(axis.TextLabel != null)
            {
                if (!Canvas_Lines.Children.Contains(axis.TextLabel))
                {
                    Canvas_Lines.Children.Add(axis.TextLabel);
                }

                if (leftOrientation)
                {
                    // On the left, the label's left edge sits one full label width outside the
                    // ticks and spacing.
                    Canvas.SetLeft(axis.TextLabel, (x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum)) - majorStepLength - vStepLabelSpace - axis.CalculateLabelWidth());
                }
                else
                {
                    // On the right, the left edge is set so the text ends one label width past the
                    // ticks and spacing, which right-aligns it within the reserved width.
                    Canvas.SetLeft(axis.TextLabel, (x + TimeAxis.ConvertToCanvas(TimeAxis.Minimum)) + majorStepLength + vStepLabelSpace + axis.CalculateLabelWidth() - axis.CalculateLabelTextWidth());
                }
                // The label sits 10 px above the top end of the axis.
                Canvas.SetTop(axis.TextLabel, axis.ConvertToCanvas(axis.Maximum) - 10);
            }
        }

        /// <summary>
        /// Removes each line item's shape from the canvas and sets its Shape to null, leaving the
        /// items without a shape. Items without a shape are skipped, and a null LineItems does
        /// nothing.
        /// </summary>
        private void ClearLines()
        {
            if (LineItems != null)
            {
                foreach (LineChartData lineChartItem in this.LineItems)
                {
                    if (lineChartItem.Shape != null)
                    {
                        this.Canvas_Lines.Children.Remove(lineChartItem.Shape);
                        lineChartItem.Shape = null;
                    }
                }
            }
        }

        #endregion
    }
}
