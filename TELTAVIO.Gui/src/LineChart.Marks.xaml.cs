/*
 * Turns left-button presses and releases on the line canvas into chart actions, driven by the
 * shared pMouseOperation state. The actions are dragging out an X-axis zoom range, placing a text
 * mark, placing a begin/end pair of pressure marks that yields a pressure difference, or otherwise
 * starting a time drag-and-drop. The press handler records the position, interval step or time
 * under the pointer and, for most tools, moves the state to its matching release value; the
 * release handler reads those fields, finishes the action and resets state on the charts in
 * SynchronizedCharts. Finished marks go through CreateMark, which turns the canvas point into axis
 * coordinates stored on the mark, builds the visual with CreateMarkControl, adds it to MarkItems
 * and positions it with InsertMarkToCanvas. CreateMark converts pressure to bar and flow to cubic
 * metres per hour before storing, and InsertMarkToCanvas converts them back to the display unit
 * for placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Interaction logic for LineChart.xaml
    /// </summary>
    public partial class LineChart
    {
        #region Private methods

        /// <summary>
        /// Press handler for the line canvas. It branches on pMouseOperation and records what the
        /// matching release needs: a range start, a mark position or a mark time. A press for a
        /// pressure pair always moves to its *_Up state. The zoom press moves on only when the
        /// pointer is on the step grid and the primary Y axis exists, and the text mark press
        /// leaves the state as it is.
        /// </summary>
        private void Canvas_Lines_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Declared before the try so the catch block can restore the cursor when a failure
            // happens after the cast.
            Canvas canvas = null;

            try
            {
                canvas = (Canvas)sender;

                System.Diagnostics.Debug.WriteLine("Canvas_Lines_MouseLeftButtonDown-Begin: OP=" + this.pMouseOperation.ToString());

                switch (this.pMouseOperation)
                {
                    // First press of a zoom drag: takes the interval step under the pointer as the
                    // range start and shows a selection rectangle, one unit wide, spanning the
                    // whole primary Y axis. It then switches to SelectXAxisRangeStop so the
                    // release handler finishes the zoom. Without a step or a primary axis, nothing
                    // is drawn and the state stays as it is.
                    case MouseOperationType.SelectXAxisRangeStart:
                        {
                            if ((this.MouseOverXAxisIntervalStep != null) && (this.PrimaryYAxis != null))
                            {
                                this.pSelectedXAxisRangeStart = this.MouseOverXAxisIntervalStep.Value;

                                this.pRact_XAxisRangeSelection.Width = 1.0;
                                // Canvas Y grows downward, so the axis minimum maps to the larger
                                // canvas value; for example, a minimum at 400 and a maximum at 20
                                // give a height of 380.
                                this.pRact_XAxisRangeSelection.Height = this.PrimaryYAxis.ConvertToCanvas(this.PrimaryYAxis.Minimum) - this.PrimaryYAxis.ConvertToCanvas(this.PrimaryYAxis.Maximum);
                                Canvas.SetLeft(this.pRact_XAxisRangeSelection, this.TimeAxis.ConvertToCanvas(this.pSelectedXAxisRangeStart));
                                // The minimum's canvas position minus the height equals the
                                // maximum's canvas position (400 - 380 = 20), so the rectangle's
                                // top sits at the axis maximum and its bottom at the minimum.
                                Canvas.SetTop(this.pRact_XAxisRangeSelection, this.PrimaryYAxis.ConvertToCanvas(this.PrimaryYAxis.Minimum) - this.pRact_XAxisRangeSelection.Height);

                                // The release handler takes this rectangle off the canvas again
                                // before the state returns to None.
                                this.Canvas_Lines.Children.Add(this.pRact_XAxisRangeSelection);
                                this.pMouseOperation = MouseOperationType.SelectXAxisRangeStop;
                            }
                            break;
                        }
                    // A text mark press keeps the raw mouse position and the time under the
                    // pointer. The state is left at InsertTextMark so the release handler opens
                    // the input dialog.
                    case MouseOperationType.InsertTextMark:
                        {
                            this.pSelectedMarkPosition = Mouse.GetPosition(canvas);
                            this.pSelectedXAxisTime = this.MouseOverXAxisDateTime.Value;

                            System.Diagnostics.Debug.WriteLine("Canvas_Lines_MouseLeftButtonDown: InsertTextMark At " + this.MouseOverXAxisDateTime.ToString());

                            break;
                        }
                    // Starting a new pressure pair replaces the previous one. The difference
                    // values are cleared and both old marks are taken out of MarkItems and off the
                    // canvas.
                    case MouseOperationType.InsertPresureDiffStart_Down:
                        {
                            this.SelectedPreasureDiff = null;
                            this.SelectedPreasureDiffBegin = null;
                            this.SelectedPreasureDiffEnd = null;

                            // This time is later stored on the begin mark, and CreateMark uses it
                            // to look up the recorded pressure.
                            this.pSelectedXAxisTime = this.MouseOverXAxisDateTime.Value;

                            if (this.SelectedPresureDiffMarkBegin != null)
                            {
                                this.MarkItems.Remove(this.SelectedPresureDiffMarkBegin);
                                // The Contains check skips the removal when the shape was never
                                // placed or has already been taken off the canvas.
                                if ((this.SelectedPresureDiffMarkBegin.Shape != null) && (this.Canvas_Lines.Children.Contains(this.SelectedPresureDiffMarkBegin.Shape)))
                                {
                                    this.Canvas_Lines.Children.Remove(this.SelectedPresureDiffMarkBegin.Shape);
                                }
                                this.SelectedPresureDiffMarkBegin = null;
                            }

                            if (this.SelectedPresureDiffMarkEnd != null)
                            {
                                this.MarkItems.Remove(this.SelectedPresureDiffMarkEnd);
                                if ((this.SelectedPresureDiffMarkEnd.Shape != null) && (this.Canvas_Lines.Children.Contains(this.SelectedPresureDiffMarkEnd.Shape)))
                                {
                                    this.Canvas_Lines.Children.Remove(this.SelectedPresureDiffMarkEnd.Shape);
                                }
                                this.SelectedPresureDiffMarkEnd = null;
                            }

                            // Snaps the mark to the interval step and pressure value under the
                            // pointer rather than the raw mouse point. If either value is missing,
                            // no position is kept and the following release creates no mark.
                            if ((this.MouseOverXAxisIntervalStep != null) && (this.MouseOverPreasureIntervalValue != null))
                            {
                                double px = this.MouseOverPreasureIntervalValue.Value;


                                // The pressure under the pointer is converted from bar to millibar
                                // when millibar is the display unit, so it matches the scale used
                                // by PreasureAxis.ConvertToCanvas; for example, 1.2 becomes 1200
                                // before mapping. In bar it passes through unchanged.
                                switch (PreasureValueConverter.Unit)
                                {
                                    case PreasureUnit.Bar:
                                        {
                                            break;
                                        }
                                    case PreasureUnit.MilliBar:
                                        {
                                            px = PreasureValueConverter.ConvertBarToMilliBar(px);
                                            break;
                                        }
                                }

                                double getSelectedXValue = this.TimeAxis.ConvertToCanvas(this.MouseOverXAxisIntervalStep.Value);
                                double getSelectedYValue = this.PreasureAxis.ConvertToCanvas(px);

                                this.pSelectedMarkPosition = new Point(getSelectedXValue, getSelectedYValue);

                                System.Diagnostics.Debug.WriteLine("Zeit: t=" + this.MouseOverXAxisIntervalStep.Value + "  t_k=" + getSelectedXValue);
                                System.Diagnostics.Debug.WriteLine("Zeit: P=" + this.MouseOverPreasureIntervalValue.Value + "  P_k=" + getSelectedYValue);
                            }
                            else
                            {
                                this.pSelectedMarkPosition = null;
                            }

                            // The state is switched even when no position was found. The release
                            // handler then leaves the state unchanged because
                            // pSelectedMarkPosition is null.
                            this.pMouseOperation = MouseOperationType.InsertPresureDiffStart_Up;
                            break;
                        }
                    // Second press of the pressure pair: applies the same snapping as the first
                    // press and also records the time for the end mark. It then moves the state to
                    // InsertPresureDiffStop_Up so the release creates the end mark.
                    case MouseOperationType.InsertPresureDiffStop_Down:
                        {
                            if ((this.MouseOverXAxisIntervalStep != null) && (this.MouseOverPreasureIntervalValue != null))
                            {
                                double px = this.MouseOverPreasureIntervalValue.Value;


                                switch (PreasureValueConverter.Unit)
                                {
                                    case PreasureUnit.Bar:
                                        {
                                            break;
                                        }
                                    case PreasureUnit.MilliBar:
                                        {
                                            px = PreasureValueConverter.ConvertBarToMilliBar(px);
                                            break;
                                        }
                                }

                                double getSelectedXValue = this.TimeAxis.ConvertToCanvas(this.MouseOverXAxisIntervalStep.Value);
                                double getSelectedYValue = this.PreasureAxis.ConvertToCanvas(px);

                                this.pSelectedMarkPosition = new Point(getSelectedXValue, getSelectedYValue);
                                this.pSelectedXAxisTime = this.MouseOverXAxisDateTime.Value;

                                System.Diagnostics.Debug.WriteLine("Zeit: t=" + this.MouseOverXAxisIntervalStep.Value + "  t_k=" + getSelectedXValue);
                                System.Diagnostics.Debug.WriteLine("Zeit: P=" + this.MouseOverPreasureIntervalValue.Value + "  P_k=" + getSelectedYValue);
                            }
                            else
                            {
                                this.pSelectedMarkPosition = null;
                            }

                            this.pMouseOperation = MouseOperationType.InsertPresureDiffStop_Up;
                            break;
                        }
                    // In any other state, when time drag-and-drop is enabled, turns the X-axis
                    // value (milliseconds after the earliest start time) into an absolute time. It
                    // then starts the drag with the channel values currently under the pointer.
                    default:
                        {
                            if ((this.IsTimeDrageAndDropEnabled) && (this.MouseOverXAxisValue != null) && (this.SmallestStartTime != null))
                            {
                                // For example, an X value of 90000 gives a time 1 min 30 s after
                                // SmallestStartTime.
                                System.DateTime getTime = this.SmallestStartTime.Value.AddMilliseconds(this.MouseOverXAxisValue.Value);


                                this.StartTimeDrageAndDrop(getTime, this.MouseOverPreasureIntervalValue, this.MouseOverFlowIntervalValue, this.MouseOverTemperatureIntervalValue, this.MouseOverPulseIntervalValue, this.MouseOverTurbidityIntervalValue, this.MouseOverConductivityIntervalValue);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above cancels the current operation and restores the
                // default cursor, so a failed click does not leave the chart stuck halfway through
                // a tool.
                this.pMouseOperation = MouseOperationType.None;
                if (canvas != null)
                {
                    canvas.Cursor = this.pDefaultCursor;
                }

                System.Diagnostics.Debug.WriteLine("Canvas_Lines_MouseLeftButtonDown-Exception: " + ex.Message);
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

            System.Diagnostics.Debug.WriteLine("Canvas_Lines_MouseLeftButtonDown-Ende: OP=" + this.pMouseOperation.ToString());
        }

        /// <summary>
        /// Release handler. It acts only in SelectXAxisRangeStop, InsertPresureDiffStart_Up,
        /// InsertPresureDiffStop_Up and InsertTextMark; in any other state a release only writes
        /// trace output. Exceptions are only traced here, so unlike in the press handler, a failure
        /// leaves the state as it was.
        /// </summary>
        private void Canvas_Lines_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Canvas canvas = (Canvas)sender;

                System.Diagnostics.Debug.WriteLine("Canvas_Lines_MouseLeftButtonUp-Begin: OP=" + this.pMouseOperation.ToString());

                switch (this.pMouseOperation)
                {
                    case MouseOperationType.SelectXAxisRangeStop:
                        {
                            // Release of a zoom drag. If the pointer is off the step grid or there
                            // is no primary Y axis, nothing happens: the state stays
                            // SelectXAxisRangeStop and the rectangle stays shown.
                            if ((this.MouseOverXAxisIntervalStep != null) && (this.PrimaryYAxis != null))
                            {
                                this.Canvas_Lines.Children.Remove(this.pRact_XAxisRangeSelection);
                                this.pMouseOperation = MouseOperationType.None;
                                canvas.Cursor = this.pDefaultCursor;

                                // Zooms only when the dragged span reaches SmallestInterval steps;
                                // a shorter drag keeps the old range but still refreshes, and
                                // dragging leftwards leaves the step difference negative (taken as
                                // long, so the unsigned steps do not wrap), so no zoom.
                                if (((long)this.MouseOverXAxisIntervalStep.Value - this.pSelectedXAxisRangeStart) >= this.SmallestInterval.Value)
                                {
                                    this.XAxis_Minimum = (float)this.pSelectedXAxisRangeStart;
                                    this.XAxis_Maximum = (float)this.MouseOverXAxisIntervalStep.Value;
                                }

                                this.pSelectedXAxisRangeStart = 0;

                                // Redraws with either the new range or the unchanged one.
                                this.RefreshChart();

                                // A synchronized chart gets the same X range only when both this
                                // chart and that chart have synchronization enabled. Every
                                // synchronized chart still has its selection rectangle removed and
                                // its mouse state and cursor reset.
                                foreach (LineChart synchronizedChart in this.SynchronizedCharts)
                                {
                                    if (this.IsChartSynchronizeEnable && synchronizedChart.IsChartSynchronizeEnable)
                                    {
                                        synchronizedChart.XAxis_Minimum = this.XAxis_Minimum;
                                        synchronizedChart.XAxis_Maximum = this.XAxis_Maximum;
                                        synchronizedChart.RefreshChart();
                                    }

                                    if (synchronizedChart.Canvas_Lines.Children.Contains(synchronizedChart.pRact_XAxisRangeSelection))
                                    {
                                        synchronizedChart.Canvas_Lines.Children.Remove(synchronizedChart.pRact_XAxisRangeSelection);
                                    }

                                    synchronizedChart.pMouseOperation = MouseOperationType.None;
                                    // The other chart gets this chart's default cursor, not its
                                    // own.
                                    synchronizedChart.Canvas_Lines.Cursor = this.pDefaultCursor;
                                }
                            }

                            break;
                        }
                    // Release after the first pressure press: creates the begin mark at the
                    // snapped point, then waits for the second press in
                    // InsertPresureDiffStop_Down.
                    case MouseOperationType.InsertPresureDiffStart_Up:
                        {
                            if (this.pSelectedMarkPosition != null)
                            {
                                this.pMouseOperation = MouseOperationType.InsertPresureDiffStop_Down;

                                TELTAVIO.Gui.Chart.ChartPresureDiffMarkItem markItem = new Chart.ChartPresureDiffMarkItem();
                                markItem.AxisReference = Chart.ChartMarkAxisReference.Presure;
                                markItem.IsStartMark = true;
                                markItem.Time = this.pSelectedXAxisTime;

                                // CreateMark replaces the Y coordinate with the recorded pressure
                                // at pSelectedXAxisTime, stored in bar. SelectedPreasureDiffBegin
                                // therefore holds that recorded value, not the pointer height.
                                this.CreateMark(this.pSelectedMarkPosition.Value, markItem);

                                this.SelectedPresureDiffMarkBegin = markItem;
                                this.SelectedPreasureDiffBegin = this.SelectedPresureDiffMarkBegin.Position.Y;
                            }

                            // The synchronized charts drop any pending operation, mouse-move mode
                            // and selected interval data, so only this chart continues with the
                            // pair.
                            foreach (LineChart synchronizedChart in this.SynchronizedCharts)
                            {
                                synchronizedChart.pMouseOperation = MouseOperationType.None;
                                synchronizedChart.Canvas_Lines.Cursor = this.pDefaultCursor;
                                synchronizedChart.pMouseMoveOperation = MouseMoveOperytionType.None;
                                synchronizedChart.pSelectedLineIntervalViewData = null;
                            }

                            break;
                        }
                    // Release after the second press: ends the tool, removes the interval view
                    // shape, creates the end mark and computes the pressure difference.
                    case MouseOperationType.InsertPresureDiffStop_Up:
                        {
                            if (this.pSelectedMarkPosition != null)
                            {
                                this.pMouseOperation = MouseOperationType.None;
                                canvas.Cursor = this.pDefaultCursor;
                                this.pMouseMoveOperation = MouseMoveOperytionType.None;
                                this.pSelectedLineIntervalViewData = null;

                                if (this.Canvas_Lines.Children.Contains(this.pLineIntervalViewShape))
                                {
                                    this.Canvas_Lines.Children.Remove(this.pLineIntervalViewShape);
                                }

                                TELTAVIO.Gui.Chart.ChartPresureDiffMarkItem markItem = new Chart.ChartPresureDiffMarkItem();
                                markItem.AxisReference = Chart.ChartMarkAxisReference.Presure;
                                markItem.IsStartMark = false;
                                markItem.Time = this.pSelectedXAxisTime;

                                this.CreateMark(this.pSelectedMarkPosition.Value, markItem);

                                this.SelectedPresureDiffMarkEnd = markItem;
                                this.pSelectedMarkPosition = null;
                                this.SelectedPreasureDiffEnd = this.SelectedPresureDiffMarkEnd.Position.Y;
                                // End minus begin in the stored unit; for example, a begin of 2.5
                                // and an end of 1.8 give -0.7, so a drop in pressure comes out
                                // negative.
                                this.SelectedPreasureDiff = this.SelectedPresureDiffMarkEnd.Position.Y - this.SelectedPresureDiffMarkBegin.Position.Y;
                            }

                            foreach (LineChart synchronizedChart in this.SynchronizedCharts)
                            {
                                synchronizedChart.pMouseOperation = MouseOperationType.None;
                                synchronizedChart.Canvas_Lines.Cursor = this.pDefaultCursor;
                            }

                            break;
                        }
                    // Text mark release: the operation is ended before the modal dialog opens, so
                    // Cancel also leaves the tool. Only a true dialog result creates the mark,
                    // using the dialog's TextMark at the pressed position.
                    case MouseOperationType.InsertTextMark:
                        {
                            if (this.pSelectedMarkPosition != null)
                            {
                                this.pMouseOperation = MouseOperationType.None;
                                canvas.Cursor = this.pDefaultCursor;

                                ChartTextMarkWindow dlgInputTextMark = new ChartTextMarkWindow();
                                dlgInputTextMark.MarkTime = this.pSelectedXAxisTime;

                                // ShowDialog blocks until the window closes; a null result and a
                                // false result both count as not confirmed.
                                bool? getDialogResult = dlgInputTextMark.ShowDialog();

                                if ((getDialogResult != null) && (getDialogResult.Value == true))
                                {
                                    this.CreateMark(this.pSelectedMarkPosition.Value, dlgInputTextMark.TextMark);
                                }
                            }

                            foreach (LineChart synchronizedChart in this.SynchronizedCharts)
                            {
                                synchronizedChart.pMouseOperation = MouseOperationType.None;
                                synchronizedChart.Canvas_Lines.Cursor = this.pDefaultCursor;
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Canvas_Lines_MouseLeftButtonUp-Exception: " + ex.Message);
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

            System.Diagnostics.Debug.WriteLine("Canvas_Lines_MouseLeftButtonUp-Ende: OP=" + this.pMouseOperation.ToString());
        }

        /// <summary>
        /// Stores the mark's position in axis coordinates, then builds its control, registers it
        /// and places it. For every axis, X comes from the canvas X through TimeAxis. Percent
        /// converts the canvas Y through YAxisPercent. Presure, Temperature, Pulse and Flow ignore
        /// the canvas Y and use the recorded value at mark.Time from GetValueFromTime. Any
        /// AxisReference not listed leaves Position as it was.
        /// </summary>
        private void CreateMark(Point p, TELTAVIO.Gui.Chart.ChartMarkItem mark)
        {
            double getYValue;

            switch (mark.AxisReference)
            {
                case Chart.ChartMarkAxisReference.Percent:
                    {
                        mark.Position = new Point(this.TimeAxis.ConvertToKoordinate(p.X), this.YAxisPercent.ConvertToKoordinate(p.Y));
                        break;
                    }
                case Chart.ChartMarkAxisReference.Presure:
                    {
                        getYValue = this.GetValueFromTime(mark.Time, mark.AxisReference);

                        System.Diagnostics.Debug.WriteLine("CreateMark: Y=" + getYValue);

                        // Pressure is stored in bar, so a millibar reading is converted back, for
                        // example 1200 to 1.2; InsertMarkToCanvas reverses this for placement.
                        switch (PreasureValueConverter.Unit)
                        {
                            case PreasureUnit.Bar:
                                {
                                    break;
                                }
                            case PreasureUnit.MilliBar:
                                {
                                    getYValue = PreasureValueConverter.ConvertMilliBarToBar(getYValue);
                                    break;
                                }
                        }

                        mark.Position = new Point(this.TimeAxis.ConvertToKoordinate(p.X), getYValue);

                        break;
                    }
                case Chart.ChartMarkAxisReference.Temperature:
                    {
                        getYValue = this.GetValueFromTime(mark.Time, mark.AxisReference);

                        mark.Position = new Point(this.TimeAxis.ConvertToKoordinate(p.X), getYValue);
                        break;
                    }
                case Chart.ChartMarkAxisReference.Pulse:
                    {
                        getYValue = this.GetValueFromTime(mark.Time, mark.AxisReference);

                        mark.Position = new Point(this.TimeAxis.ConvertToKoordinate(p.X), getYValue);
                        break;
                    }
                case Chart.ChartMarkAxisReference.Flow:
                    {
                        getYValue = this.GetValueFromTime(mark.Time, mark.AxisReference);

                        // Flow is stored in cubic metres per hour, so the litre-based display
                        // units are converted; any other unit passes through unchanged.
                        switch (FlowValueConverter.Unit)
                        {
                            case FlowUnit.LiterPerMinute:
                                {
                                    getYValue = FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(getYValue);
                                    break;
                                }
                            case FlowUnit.LiterPerSecond:
                                {
                                    getYValue = FlowValueConverter.ConvertLiterPerSecondToCubicMeterPerHour(getYValue);
                                    break;
                                }
                        }

                        mark.Position = new Point(this.TimeAxis.ConvertToKoordinate(p.X), getYValue);

                        break;
                    }
            }

            // The order matters here. The pressure control's tooltip reads Position.Y, so Position
            // must be set before the control is built. Setting Shape first lets InsertMarkToCanvas
            // reuse this control instead of building a second one.
            mark.Shape = CreateMarkControl(mark);
            
            this.MarkItems.Add(mark);
            this.InsertMarkToCanvas(mark);
        }

        /// <summary>
        /// Brings an existing mark's control in line with the mark after its properties change. For
        /// a text mark shown as a callout, the inner TextBlock and the corner are updated in place;
        /// the cast to TextBlock relies on the child layout that CreateMarkControl builds. For a
        /// pressure mark, only the tooltip is rebuilt from Position.Y.
        /// </summary>
        private void RefreshTextMarkControlContent(Chart.ChartMarkItem markItem)
        {
            if (markItem is Chart.ChartTextMarkItem)
            {
                TELTAVIO.Gui.Chart.ChartTextMarkItem textMark = (Chart.ChartTextMarkItem)markItem;

                if (textMark.Shape is CalloutDecorator)
                {
                    CalloutDecorator callout = (CalloutDecorator)textMark.Shape;
                    TextBlock text = (TextBlock)callout.Child;

                    text.FontFamily = textMark.FontFamily;
                    text.FontSize = textMark.FontSize;
                    text.FontStyle = textMark.FontStyle;
                    text.FontWeight = textMark.FontWeight;
                    text.Foreground = textMark.Foreground;
                    text.Text = textMark.Text;

                    callout.CornerPosition = textMark.Orientation;
                }
                else
                {
                    CalloutDecorator callout = (CalloutDecorator)this.CreateMarkControl(textMark);
                }
            }
            else if (markItem is Chart.ChartPresureDiffMarkItem)
            {
                PreasureValueConverter converter = new PreasureValueConverter();

                FrameworkElement shape = markItem.Shape;
                shape.ToolTip = Utils.LanguageManager["Header_Preasure"] + ": " + converter.Convert(markItem.Position.Y, typeof(double), null, null);
            }
        }

        /// <summary>
        /// Builds the visual for a mark: a callout around a TextBlock for a text mark, a 20x20
        /// triangle for a pressure mark, and null for any other mark type. The mark is kept in Tag
        /// so handlers can get from the element back to its mark.
        /// </summary>
        private FrameworkElement CreateMarkControl(Chart.ChartMarkItem markItem)
        {
            if (markItem is Chart.ChartTextMarkItem)
            {
                TELTAVIO.Gui.Chart.ChartTextMarkItem textMark = (Chart.ChartTextMarkItem)markItem;

                TextBlock text = new TextBlock();
                text.FontFamily = textMark.FontFamily;
                text.FontSize = textMark.FontSize;
                text.FontStyle = textMark.FontStyle;
                text.FontWeight = textMark.FontWeight;
                text.Foreground = textMark.Foreground;
                text.Text = textMark.Text;
                text.Margin = new Thickness(10.0);

                CalloutDecorator calloutControl = new CalloutDecorator();
                calloutControl.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3D69A7FF"));
                calloutControl.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("DodgerBlue"));
                calloutControl.BorderThickness = 3.0;
                calloutControl.TailLength = 30.0;
                calloutControl.Child = text;
                calloutControl.CornerPosition = textMark.Orientation;
                // Measuring against a large size fills in DesiredSize before the element is laid
                // out; InsertMarkToCanvas needs that size to offset the callout from its anchor.
                calloutControl.Measure(new Size(10000, 10000));

                calloutControl.Tag = textMark;

                // Report charts get no context menu. Elsewhere, the Edit and Delete items carry
                // the mark in their Tag for their click handlers.
                if (!this.pIsReportChart)
                {
                    ContextMenu contextMenu = new ContextMenu();

                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = Utils.LanguageManager["Header_EditChartMark"];
                    menuItem.Click += new RoutedEventHandler(MenuItem_ChartMarkItem_Edit_Click);
                    menuItem.Tag = textMark;
                    contextMenu.Items.Add(menuItem);

                    menuItem = new MenuItem();
                    menuItem.Header = Utils.LanguageManager["Header_DeleteChartMark"];
                    menuItem.Click += new RoutedEventHandler(MenuItem_ChartMarkItem_Delete_Click);
                    menuItem.Tag = textMark;
                    contextMenu.Items.Add(menuItem);

                    calloutControl.ContextMenu = contextMenu;
                }

                return (calloutControl);
            }
            else if (markItem is Chart.ChartPresureDiffMarkItem)
            {
                Chart.ChartPresureDiffMarkItem presureDiffMarkItem = (Chart.ChartPresureDiffMarkItem)markItem;
                PreasureValueConverter converter = new PreasureValueConverter();

                Polygon polygon = new Polygon();
                PointCollection pc = new PointCollection();

                // The begin mark is a triangle pointing right (tip at 20,10) and the end mark
                // points left (tip at 0,10), so the two point at their samples from either side.
                if (presureDiffMarkItem.IsStartMark)
                {
                    pc.Add(new Point(0.0, 0.0));
                    pc.Add(new Point(20.0, 10.0));
                    pc.Add(new Point(0.0, 20.0));
                    pc.Add(new Point(0.0, 0.0));
                }
                else
                {
                    pc.Add(new Point(0.0, 10.0));
                    pc.Add(new Point(20.0, 0.0));
                    pc.Add(new Point(20.0, 20.0));
                    pc.Add(new Point(0.0, 10.0));
                }

                polygon.Points = pc;
                polygon.Fill = Brushes.Black;
                // Stretch.Fill scales the point set to the explicit 20x20 size. InsertMarkToCanvas
                // places these shapes using Width and Height rather than DesiredSize, so both must
                // be set.
                polygon.Stretch = Stretch.Fill;
                polygon.Width = 20;
                polygon.Height = 20;

                polygon.Tag = markItem;
                polygon.ToolTip = Utils.LanguageManager["Header_Preasure"] + ": " + converter.Convert(markItem.Position.Y, typeof(double), null, null);

                return (polygon);
            }

            return (null);
        }

        /// <summary>
        /// Converts a mark's stored axis position into canvas coordinates and saves it in
        /// CanvasPosition. It then offsets the control from that anchor according to the mark type
        /// and orientation, and adds it to Canvas_Lines if it is not already there. It uses the
        /// mark's existing Shape when there is one; otherwise it creates a new control for this
        /// placement.
        /// </summary>
        private void InsertMarkToCanvas(Chart.ChartMarkItem mark)
        {
            FrameworkElement markPosition;

            if (mark.Shape != null)
            {
                markPosition = mark.Shape;
            }
            else
            {
                markPosition = CreateMarkControl(mark);
            }

            // Measured again so DesiredSize is valid whichever path produced the control; the
            // callout offsets below depend on it.
            markPosition.Measure(new Size(10000, 10000));

            System.Diagnostics.Debug.WriteLine("InsertMarkToCanvas-Begin: P=" + mark.Position);

            switch (mark.AxisReference)
            {
                case Chart.ChartMarkAxisReference.Percent:
                    {
                        mark.CanvasPosition = new Point(this.TimeAxis.ConvertToCanvas(mark.Position.X), this.YAxisPercent.ConvertToCanvas(mark.Position.Y));
                        break;
                    }
                case Chart.ChartMarkAxisReference.Presure:
                    {
                        double px = mark.Position.Y;

                        // A stored bar value is turned into millibar when that is the display
                        // unit, for example 1.2 becomes 1200, before PreasureAxis maps it.
                        switch (PreasureValueConverter.Unit)
                        {
                            case PreasureUnit.Bar:
                                {
                                    break;
                                }
                            case PreasureUnit.MilliBar:
                                {
                                    px = PreasureValueConverter.ConvertBarToMilliBar(px);
                                    break;
                                }
                        }

                        mark.CanvasPosition = new Point(this.TimeAxis.ConvertToCanvas(mark.Position.X), this.PreasureAxis.ConvertToCanvas(px));

                        break;
                    }
                case Chart.ChartMarkAxisReference.Temperature:
                    {
                        mark.CanvasPosition = new Point(this.TimeAxis.ConvertToCanvas(mark.Position.X), this.TemperatureAxis.ConvertToCanvas(mark.Position.Y));
                        break;
                    }
                case Chart.ChartMarkAxisReference.Pulse:
                    {
                        mark.CanvasPosition = new Point(this.TimeAxis.ConvertToCanvas(mark.Position.X), this.PulseAxis.ConvertToCanvas(mark.Position.Y));
                        break;
                    }
                case Chart.ChartMarkAxisReference.Flow:
                    {
                        double getYValue = mark.Position.Y;

                        // Reverses CreateMark's flow conversion, turning the stored cubic metres
                        // per hour into the display unit before mapping.
                        switch (FlowValueConverter.Unit)
                        {
                            case FlowUnit.LiterPerMinute:
                                {
                                    getYValue = FlowValueConverter.ConvertCubicMeterPerHourToLiterPerMinute(getYValue);
                                    break;
                                }
                            case FlowUnit.LiterPerSecond:
                                {
                                    getYValue = FlowValueConverter.ConvertCubicMeterPerHourToLiterPerSecond(getYValue);
                                    break;
                                }
                        }

                        mark.CanvasPosition = new Point(this.TimeAxis.ConvertToCanvas(mark.Position.X), this.FlowAxis.ConvertToCanvas(getYValue));

                        break;
                    }
            }

            // For a text mark, Orientation decides which edge of the callout sits on the anchor.
            // Top* values put the top edge on the point so the callout hangs below it; Bottom*
            // values and the two *Bottom values put the bottom edge there so it sits above. Center
            // values subtract half the width: TopCenter with a 120-wide callout at X 300 gives
            // Left 240. LeftBottom places like BottomLeft and RightBottom like BottomRight, and
            // any other value sets no position.
            if (mark is Chart.ChartTextMarkItem)
            {
                Chart.ChartTextMarkItem textMarkItem = (Chart.ChartTextMarkItem)mark;

                switch (textMarkItem.Orientation)
                {
                    case Chart.ChartMarkOrientation.TopCenter:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X - (markPosition.DesiredSize.Width / 2.0));
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y);
                            break;
                        }
                    case Chart.ChartMarkOrientation.TopLeft:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X);
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y);
                            break;
                        }
                    case Chart.ChartMarkOrientation.TopRight:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X - markPosition.DesiredSize.Width);
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y);
                            break;
                        }
                    case Chart.ChartMarkOrientation.LeftBottom:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X);
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y - markPosition.DesiredSize.Height);
                            break;
                        }
                    case Chart.ChartMarkOrientation.RightBottom:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X - markPosition.DesiredSize.Width);
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y - markPosition.DesiredSize.Height);
                            break;
                        }
                    case Chart.ChartMarkOrientation.BottomCenter:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X - (markPosition.DesiredSize.Width / 2.0));
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y - markPosition.DesiredSize.Height);
                            break;
                        }
                    case Chart.ChartMarkOrientation.BottomLeft:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X);
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y - markPosition.DesiredSize.Height);
                            break;
                        }
                    case Chart.ChartMarkOrientation.BottomRight:
                        {
                            Canvas.SetLeft(markPosition, mark.CanvasPosition.X - markPosition.DesiredSize.Width);
                            Canvas.SetTop(markPosition, mark.CanvasPosition.Y - markPosition.DesiredSize.Height);
                            break;
                        }
                }
            }
            else if (mark is Chart.ChartPresureDiffMarkItem)
            {
                Chart.ChartPresureDiffMarkItem presureDiffMarkItem = (Chart.ChartPresureDiffMarkItem)mark;

                // The begin triangle is placed entirely to the left of the anchor and the end
                // triangle entirely to the right, both centred vertically. With the 20x20 size, a
                // begin mark anchored at (300, 150) gets Left 280 and Top 140.
                if (presureDiffMarkItem.IsStartMark)
                {
                    Canvas.SetLeft(markPosition, mark.CanvasPosition.X - markPosition.Width);
                    Canvas.SetTop(markPosition, mark.CanvasPosition.Y - (markPosition.Height / 2.0));
                }
                else
                {
                    Canvas.SetLeft(markPosition, mark.CanvasPosition.X);
                    Canvas.SetTop(markPosition, mark.CanvasPosition.Y - (markPosition.Height / 2.0));
                }
            }

            // Adding an element that is already a child of the canvas would throw, so a second
            // call for the same mark only moves it.
            if (!this.Canvas_Lines.Children.Contains(markPosition))
            {
                this.Canvas_Lines.Children.Add(markPosition);
            }

            System.Diagnostics.Debug.WriteLine("InsertMarkToCanvas-Ende: P=" + mark.Position + "  Left=" + Canvas.GetLeft(markPosition) + " Top=" + Canvas.GetTop(markPosition) + " Height=" + markPosition.DesiredSize.Height);
        }

        #endregion
    }
}
