/*
 * Draws the chart's lines, dims or highlights point markers under the mouse, removes a line chosen
 * in the legend, and looks up a line's value at a given time. RefreshLines turns each LineItems
 * entry into one Polyline on Canvas_Lines, placing each point with TimeAxis for X and the axis
 * that matches the entry's LineType for Y. Removing a line clears one flag in
 * RecordLineEnabledStates and drops the record's row from RecordSource once no flag is left. It
 * then runs ResetLineBrushes, CompileDataSource and RefreshChart in that order. The MouseOver
 * properties are dependency properties that only this class can set.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using SK.UserMessage;

using TELTAVIO.Gui.Chart;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TELTAVIO.Gui
{
    /// <summary> 
    /// LineChart
    /// </summary>
    public partial class LineChart : Grid
    {
#region request render
        /// <summary>
        /// Rebuilds every line shape from scratch and returns at once while LockRender is true, so
        /// nothing is redrawn until the lock is released and this is called again. Each LineItems
        /// entry yields exactly one Polyline, which is both added to Canvas_Lines and stored on the
        /// entry's Shape.
        /// </summary>
        private void RefreshLines()
        {
            // Tells the point loop whether the current point made it onto the line.
            bool isValidRender = false;

            if (LockRender == true)
            {
                return;
            }

            // Runs before the loop, so the clearing never touches the polylines created below.
            ClearLines();



            foreach (var lineData in LineItems)
            {
                // Points that fail validation are skipped, not treated as breaks, so the polyline
                // joins the valid points on either side of a gap with a straight segment.
                var lines = new System.Windows.Shapes.Polyline();

                foreach (var point in lineData.Points)
                {
                    Point pLine = new Point();

                    // Reset for every point so one point's success cannot carry over to the next.
                    // A LineType with no case here leaves it false, and that point is dropped.
                    isValidRender = false;

                    // Every case keeps the same rule: the axis for the line's type must be
                    // Enabled, X must pass TimeAxis.IsValidValue, and Y must pass that axis's
                    // IsValidValue. Only then is the point converted to canvas coordinates.
                    // Example: while FlowAxis is disabled, every point of a Flow line is dropped,
                    // and its Polyline is still added, with no points.
                    switch (lineData.LineType)
                    {
                        case LineChartType.Preasure:
                            if (PreasureAxis.Enabled == true)
                            {
                                if (TimeAxis.IsValidValue(point.X) && PreasureAxis.IsValidValue(point.Y))
                                {
                                    isValidRender = true;


                                    pLine = new Point(TimeAxis.ConvertToCanvas(point.X), PreasureAxis.ConvertToCanvas(point.Y));
                                }
                            }
                            break;

                        case LineChartType.Flow:
                            if (FlowAxis.Enabled == true)
                            {
                                if (TimeAxis.IsValidValue(point.X) && FlowAxis.IsValidValue(point.Y))
                                {
                                    isValidRender = true;

                                    pLine = new Point(TimeAxis.ConvertToCanvas(point.X), FlowAxis.ConvertToCanvas(point.Y));
                                }

                            }
                            break;

                        case LineChartType.Pulse:
                            if (PulseAxis.Enabled == true)
                            {
                                if (TimeAxis.IsValidValue(point.X) && PulseAxis.IsValidValue(point.Y))
                                {
                                    isValidRender = true;

                                    pLine = new Point(TimeAxis.ConvertToCanvas(point.X), PulseAxis.ConvertToCanvas(point.Y));
                                }
                            }
                            break;

                        case LineChartType.Temperature:
                            if (TemperatureAxis.Enabled == true)
                            {
                                if (TimeAxis.IsValidValue(point.X) && TemperatureAxis.IsValidValue(point.Y))
                                {
                                    isValidRender = true;

                                    pLine = new Point(TimeAxis.ConvertToCanvas(point.X), TemperatureAxis.ConvertToCanvas(point.Y));
                                }
                            }
                            break;

                        case LineChartType.Turbidity:
                            if (TurbidityAxis.Enabled == true)
                            {
                                if (TimeAxis.IsValidValue(point.X) && TurbidityAxis.IsValidValue(point.Y))
                                {
                                    isValidRender = true;

                                    pLine = new Point(TimeAxis.ConvertToCanvas(point.X), TurbidityAxis.ConvertToCanvas(point.Y));
                                }

                            }
                            break;

                        case LineChartType.Conductivity:
                            if (ConductivityAxis.Enabled == true)
                            {
                                if (TimeAxis.IsValidValue(point.X) && ConductivityAxis.IsValidValue(point.Y))
                                {
                                    isValidRender = true;

                                    pLine = new Point(TimeAxis.ConvertToCanvas(point.X), ConductivityAxis.ConvertToCanvas(point.Y));
                                }

                            }
                            break;
                    }



                    // pLine is still the default (0,0) when validation failed, so this check keeps
                    // such points out of the line.
                    if( isValidRender == true)
                    {
                        lines.Points.Add(pLine);
                    }

                }



                // Stroke colour comes from the entry. Thickness comes from line_Stroke_Normal, and
                // caps and joins are rounded so the segment ends look smooth.
                lines.SnapsToDevicePixels = true;
                lines.FillRule = FillRule.EvenOdd;
                lines.Stroke = lineData.Color;

                lines.StrokeThickness = line_Stroke_Normal;
                lines.StrokeDashCap = PenLineCap.Round;
                lines.StrokeEndLineCap = PenLineCap.Round;
                lines.StrokeLineJoin = PenLineJoin.Round;
                lines.StrokeStartLineCap = PenLineCap.Round;

                // Keeps a reference so other code can reach the shape drawn for this entry.
                lineData.Shape = lines;

                // Added even when no points passed validation, so every LineItems entry always has
                // a child on the canvas.
                Canvas_Lines.Children.Add(lines);

                
            }
        }

        /// <summary>
        /// fires when mouse is over the point.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LinePoint_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // The sender must be an Ellipse and its Tag a LineChartData. If either cast fails,
                // the exception is only written to debug output and the opacity stays as it was.
                var point = (Ellipse)sender;
                var lineInfoData = (LineChartData)point.Tag;

                // Hovered markers are shown fully opaque, and MouseLeave sets them back to 0.40.
                point.Opacity = 1.0;// opacity;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// fires when mouse is away from the point.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LinePoint_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                var point = (Ellipse)sender;

                // Returns the marker to the dimmed 0.40 opacity that MouseEnter lifts to 1.0.
                point.Opacity = 0.40;// opacity;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }
        #endregion
#region remove line
        /// <summary>
        /// remove selected line.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Legend_RemoveLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {



                // Stays null when no row in RecordSource has the selected line's RecordID.
                DataRow theOnlyRecordRow = null;

                // With nothing selected, a UserException carrying a localized message is thrown
                // and shown to the user as an input error by the catch below.
                if (ListView_Legends.SelectedItem == null)
                {
                    throw new UserException(Utils.LanguageManager["Error_Msg_NoRecordSelected"]);
                }

                var selectedLineData = (LineChartData)ListView_Legends.SelectedItem;

                //try to get the record to remove.
                foreach (DataRow row in RecordSource.Rows)
                {
                    // Unboxes Record_ID as UInt64. A column of any other type throws
                    // InvalidCastException, which is shown as a system error. The first matching
                    // row is taken.
                    if ((UInt64)row["Record_ID"] == selectedLineData.RecordID)
                    {
                        theOnlyRecordRow = row;
                        break;
                    }
                }



                // If no row or no state entry is found, nothing is changed, but the brushes, data
                // and chart are still refreshed below.
                if (theOnlyRecordRow != null)
                {
                    if (RecordLineEnabledStates.ContainsKey(selectedLineData.RecordID) == true)
                    {
                        var theOnlyRecordLineState = RecordLineEnabledStates[selectedLineData.RecordID];

                        // Only the flag for the removed line's type is cleared, so the record's
                        // other lines stay on the chart. Example: a record showing pressure and
                        // temperature loses only pressure here, and its row stays.
                        switch (selectedLineData.LineType)
                        {
                            case LineChartType.Preasure:
                                theOnlyRecordLineState.IsPreasureEnabled = false;
                                break;

                            case LineChartType.Temperature:
                                theOnlyRecordLineState.IsTemperatureEnabled = false;
                                break;

                            case LineChartType.Pulse:
                                theOnlyRecordLineState.IsPulseEnabled = false;
                                break;

                            case LineChartType.Flow:
                                theOnlyRecordLineState.IsFlowEnabled = false;
                                break;

                            case LineChartType.Turbidity:
                                theOnlyRecordLineState.IsTurbidityEnabled = false;
                                break;

                            case LineChartType.Conductivity:
                                theOnlyRecordLineState.IsConductivityEnabled = false;
                                break;
                        }




                        //need to remove the whole record from the source?
                        if (!theOnlyRecordLineState.IsPreasureEnabled &&
                            !theOnlyRecordLineState.IsTemperatureEnabled &&
                            !theOnlyRecordLineState.IsPulseEnabled &&
                            !theOnlyRecordLineState.IsFlowEnabled &&
                            !theOnlyRecordLineState.IsTurbidityEnabled &&
                            !theOnlyRecordLineState.IsConductivityEnabled
                            )
                        {
                            // The row and its state entry are removed together, once all six flags
                            // are off, so the dictionary keeps no entry for a record that has left
                            // the source.
                            RecordSource.Rows.Remove(theOnlyRecordRow);
                            RecordLineEnabledStates.Remove(selectedLineData.RecordID);
                        }
                    }
                }

                // Order matters: brushes are reset first, then the line data is compiled again
                // from the changed RecordSource, and only then is the chart drawn.
                ResetLineBrushes();

                CompileDataSource();
                RefreshChart();



                // Removing the last record raises OnCloseDiagramm, so the owner learns the chart
                // has nothing left to show.
                if (RecordSource != null && RecordSource.Rows.Count == 0)
                {
                    OnCloseDiagramm(EventArgs.Empty);
                }


            }
            catch (UserException uex)
            {
                UserMessages.ShowInputError(uex.Message);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }
        #endregion

        /// <summary>
        /// Begin and end marks of the pressure-difference selection. Both are plain field-backed
        /// properties, not dependency properties, and are visible only to this class and
        /// subclasses.
        /// </summary>
        protected ChartMarkItem SelectedPresureDiffMarkBegin
        {
            get { return pSelectedPresureDiffMarkBegin; }
            set { pSelectedPresureDiffMarkBegin = value; }
        }

        protected ChartMarkItem SelectedPresureDiffMarkEnd
        {
            get { return pSelectedPresureDiffMarkEnd; }
            set { pSelectedPresureDiffMarkEnd = value; }
        }

        /// <summary>
        /// The MouseOver values are dependency properties with private setters, so outside code and
        /// bindings can read them but only this class writes them. Being nullable, each can be set
        /// to null as well as to a number.
        /// </summary>
        public uint? MouseOverXAxisIntervalStep
        {
            get { return (uint?)GetValue(MouseOverXAxisIntervalStep_Property); }
            private set { SetValue(MouseOverXAxisIntervalStep_Property, value); }
        }

        public double? MouseOverXAxisValue
        {
            get { return (double?)GetValue(MouseOverXAxisValue_Property); }
            private set { SetValue(MouseOverXAxisValue_Property, value); }
        }

        public double? MouseOverYAxisPercentValue
        {
            get { return (double?)GetValue(MouseOverYAxisPercentValue_Property); }
            private set { SetValue(MouseOverYAxisPercentValue_Property, value); }
        }

        public double? MouseOverPreasureValue
        {
            get { return (double?)GetValue(MouseOverPreasureValue_Property); }
            private set { SetValue(MouseOverPreasureValue_Property, value); }
        }

        public double? MouseOverTemperatureValue
        {
            get { return (double?)GetValue(MouseOverTemperatureValue_Property); }
            private set { SetValue(MouseOverTemperatureValue_Property, value); }
        }

        public double? MouseOverPulseValue
        {
            get { return (double?)GetValue(MouseOverPulseValue_Property); }
            private set { SetValue(MouseOverPulseValue_Property, value); }
        }

        public double? MouseOverFlowValue
        {
            get { return (double?)GetValue(MouseOverFlowValue_Property); }
            private set { SetValue(MouseOverFlowValue_Property, value); }
        }


        public double? MouseOverTurbidityValue
        {
            get { return (double?)GetValue(MouseOverTurbidityValue_Property); }
            private set { SetValue(MouseOverTurbidityValue_Property, value); }
        }

        /// <summary>
        /// The interval variants follow the same read-only dependency-property pattern as the plain
        /// MouseOver values above.
        /// </summary>
        public double? MouseOverTurbidityIntervalValue
        {
            get { return (double?)GetValue(MouseOverTurbidityIntervalValue_Property); }
            private set { SetValue(MouseOverTurbidityIntervalValue_Property, value); }
        }

        public double? MouseOverConductivityIntervalValue
        {
            get { return (double?)GetValue(MouseOverConductivityIntervalValue_Property); }
            private set { SetValue(MouseOverConductivityIntervalValue_Property, value); }
        }

        public double? MouseOverConductivityValue
        {
            get { return (double?)GetValue(MouseOverConductivityValue_Property); }
            private set { SetValue(MouseOverConductivityValue_Property, value); }
        }

        public double? MouseOverPreasureIntervalValue
        {
            get { return (double?)GetValue(MouseOverPreasureIntervalValue_Property); }
            private set { SetValue(MouseOverPreasureIntervalValue_Property, value); }
        }

        public double? MouseOverTemperatureIntervalValue
        {
            get { return (double?)GetValue(MouseOverTemperatureIntervalValue_Property); }
            private set { SetValue(MouseOverTemperatureIntervalValue_Property, value); }
        }

        public double? MouseOverPulseIntervalValue
        {
            get { return (double?)GetValue(MouseOverPulseIntervalValue_Property); }
            private set { SetValue(MouseOverPulseIntervalValue_Property, value); }
        }

        public double? MouseOverFlowIntervalValue
        {
            get { return (double?)GetValue(MouseOverFlowIntervalValue_Property); }
            private set { SetValue(MouseOverFlowIntervalValue_Property, value); }
        }

        /// <summary>
        /// Private and backed by a plain field, so it takes no part in bindings or change
        /// notification.
        /// </summary>
        private double? SelectedPreasureDiffStartValue
        {
            get { return pSelectedPreasureDiffStartValue; }
            set { pSelectedPreasureDiffStartValue = value; }
        }

        /// <summary>
        /// Same read-only dependency-property pattern, holding the hovered position on the time
        /// axis as a DateTime.
        /// </summary>
        public DateTime? MouseOverXAxisDateTime
        {
            get { return (DateTime?)GetValue(MouseOverXAxisDateTime_Property); }
            private set { SetValue(MouseOverXAxisDateTime_Property, value); }
        }

        /// <summary>
        /// Converts t to milliseconds elapsed since startTime and compares that number with the
        /// point X values. It returns the Y of the first point whose X is at or beyond that number,
        /// with no interpolation.
        /// </summary>
        double GetValueFromTime(DateTime t, Chart.LineChartType lineType)
        {
            double valueAtTime = double.NaN;


            var lineData = GetSelectedLineChartData(lineType);

            // A t earlier than startTime gives a negative time, which matches the first point if
            // one exists.
            double time = (t - startTime).TotalMilliseconds;

            // Debug trace of the computed offset, with no effect on the result.
            Debug.WriteLine(String.Format("GetValueFromTime ms = {0}", time));


            // Walks the line's points from First through Next in stored order. Example: for X
            // values 0, 1000 and 2000 and a time of 1500, the walk stops at the 2000 point and
            // returns its Y.
            var currentPoint = lineData.Points.First;

            while (currentPoint != null)
            {
                if (currentPoint.Value.X >= time)
                {
                    valueAtTime = currentPoint.Value.Y;


                    break;
                }

                currentPoint = currentPoint.Next;
            }


            // Still NaN when the line has no points or every X lies before the requested time.
            return valueAtTime;
        }

        /// <summary>
        /// Only pressure, temperature, flow and pulse are mapped here. Percent falls to the default
        /// and yields NaN.
        /// </summary>
        double GetValueFromTime(DateTime t, Chart.ChartMarkAxisReference axisRef)
        {
            // Initial value only; every case either overwrites it or returns before it is used.
            Chart.LineChartType lineType = Chart.LineChartType.Preasure;

            switch (axisRef)
            {
                case Chart.ChartMarkAxisReference.Presure:                    
                    lineType = Chart.LineChartType.Preasure;
                    break;

                case Chart.ChartMarkAxisReference.Temperature:
                    lineType = Chart.LineChartType.Temperature;
                    break;

                case Chart.ChartMarkAxisReference.Flow:
                    lineType = Chart.LineChartType.Flow;                    
                    break;

                case Chart.ChartMarkAxisReference.Pulse:
                    lineType = Chart.LineChartType.Pulse;                    
                    break;

                default:
                    return double.NaN;
            }

            // Hands off to the LineChartType overload, so both overloads give the same result for
            // a given line type.
            return GetValueFromTime(t, lineType);
        }
    }//end class
}//end namespace
