/*
 * Handles the line chart's context-menu actions on text marks and feeds live data-logger
 * measurements into the chart. Add_RTM is the entry point for each measurement: it appends the
 * measurement to RealTimeDataSource, uses the stored time and value extremes to decide whether the
 * chart must be rebuilt, and then either calls CompileRealTimeData or appends points through
 * OnlineCompileRealTimeData. The Smallest/Greatest fields shared by these methods are both the
 * inputs to that decision and the scales that the incremental path maintains. GetValueRanges
 * snapshots those fields, so any bound moved by the incremental path forces a full RefreshChart
 * instead of the cheaper RefreshLines. Pressure and flow readings are converted to the chart's
 * selected units before they are plotted or compared.
 */
namespace TELTAVIO.Gui
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Linq;
    using System.Windows.Shapes;
    using System.IO.IsolatedStorage;
    using System.Printing;
    using TELTAVIO.Data;
    using TELTAVIO.Devices;
    using TELTAVIO.Gui.Chart;
    using SK.UserMessage;

    public partial class LineChart : Grid
    {
        #region MenuItems

        /// <summary>
        /// 修改折線圖記號點的備註文字事件
        /// </summary>
        void MenuItem_ChartMarkItem_Edit_Click(object sender, RoutedEventArgs e)
        {
            // Any failure, including a Tag that is not a ChartTextMarkItem, is caught and shown
            // through UserMessages instead of escaping the click handler.
            try
            {
                // Only a MenuItem sender is handled, and the mark being edited comes from its Tag.
                // The context menu must have stored the ChartTextMarkItem there.
                if (sender is MenuItem)
                {
                    MenuItem _mi = (MenuItem)sender;
                    ChartTextMarkItem _item = (ChartTextMarkItem)_mi.Tag;

                    ChartTextMarkWindow _window = new ChartTextMarkWindow();
                    // The dialog is handed the item itself and nothing is copied back afterwards,
                    // so the refresh below works from whatever state the item holds once the
                    // dialog closes.
                    _window.EditTextMark = _item;
                    // ShowDialog returns a nullable bool. Only an explicit true refreshes the
                    // mark; false or null leaves the chart as it was.
                    if(_window.ShowDialog() == true)
                    {
                        RefreshTextMarkControlContent(_item); //不用  RefreshLines();
                        InsertMarkToCanvas(_item); //一定要呼叫此函式
                    }//if
                }//if
            }
            catch (Exception _ex)
            {
                UserMessages.ShowSystemError(_ex);
            }
        }//void MenuItem_ChartMarkItem_Edit_Click

        /// <summary>
        /// 刪除折線圖記號點的備註文字事件
        /// </summary>
        void MenuItem_ChartMarkItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    MenuItem _mi = (MenuItem)sender;
                    // The mark comes from the menu item's Tag, as in the edit handler, and a wrong
                    // Tag type ends in the catch below.
                    ChartTextMarkItem _item = (ChartTextMarkItem)_mi.Tag;

                    // The shape is removed from Canvas_Lines only when the canvas actually holds
                    // it, and Shape is cleared only in that case. An item whose shape is not on
                    // this canvas keeps its reference.
                    if (_item.Shape != null)
                    {
                        if (Canvas_Lines.Children.Contains(_item.Shape))
                        {
                            Canvas_Lines.Children.Remove(_item.Shape);
                            _item.Shape = null;
                        }//if
                    }//if

                    // The item is dropped from MarkItems whether or not it had a shape on the
                    // canvas.
                    MarkItems.Remove(_item);
                }//if
            }
            catch (Exception _ex)
            {
                UserMessages.ShowSystemError(_ex);
            }
        }//void MenuItem_ChartMarkItem_Delete_Click

        #endregion

        #region  Part XX, Variable select property

        /// <summary>
        /// This is a plain get/set over pDataSourceMode. Setting it here triggers no recompile or
        /// redraw.
        /// </summary>
        public LineChartMode DataSourceMode
        {
            get { return pDataSourceMode; }
            set { pDataSourceMode = value; }
        }

        #endregion

        #region  Part 0x, RTM control

        /// <summary>
        /// Holds every measurement passed to Add_RTM, in arrival order rather than timestamp order.
        /// Only this class can replace the list.
        /// </summary>
        protected LinkedList<DataLoggerMeasurement> RealTimeDataSource
        {
            get
            {
                return pRealTimeDataSource;
            }
            private set
            {
                pRealTimeDataSource = value;
            }
        }

        /// <summary>
        /// Adds one live measurement and redraws only as much as the data requires.
        /// _DateTimeChanged selects a full CompileRealTimeData, and _LinesChanged selects
        /// ResetLineBrushes plus RefreshChart instead of RefreshLines. The measurement is appended
        /// to RealTimeDataSource before either decision, so it is already in the list when either
        /// compile path runs.
        /// </summary>
        public void Add_RTM(DataLoggerMeasurement measure)
        {
            bool _DateTimeChanged = false;
            bool _LinesChanged = false;

            DateTime _stamp = TELTAVIODateTime.ConvertToDateTime(measure.Stamp);

            RealTimeDataSource.AddLast(measure);

            // If any of the three time bounds is missing, there is no time axis to extend. Both a
            // full compile and a full redraw are therefore requested.
            if (GreatestStopTime.HasValue == false || SmallestStartTime.HasValue == false
                || pRTM_StartTime.HasValue == false) //是否為第一次資料，或 Clear 之後
            {
                _DateTimeChanged = true;
                _LinesChanged = true;
            }
            else
            {
                // A stamp at or after the latest plotted time extends the chart to the right. The
                // time axis is not recompiled for this, because OnlineCompileRealTimeData moves
                // GreatestStopTime, but the chart is fully redrawn. Example: with GreatestStopTime
                // at 10:05, a 10:06 sample lands here, while a late 10:04 sample falls through to
                // the per-channel checks below.
                if (_stamp >= GreatestStopTime.Value)
                {
                    _LinesChanged = true;
                }
                else
                {
                    // Only samples older than the latest stamp reach these checks. The type tests
                    // run in this order and the first match wins, so each measurement goes through
                    // one branch only; a measurement of any other type sets no flag.
                    if (measure is PreDatLogMeasurement)
                    {
                        PreDatLogMeasurement _m = (PreDatLogMeasurement)measure;

                        #region Part 01, Preasure

                        if (_m.Preasure != null)
                        {
                            // A channel with no stored maximum has never been plotted. Its line
                            // can only be created by the full compile, so _DateTimeChanged is set
                            // even though no time bound moved.
                            if (GreatestPreasure == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (_m.Preasure >= GreatestPreasure)
                            {
                                _LinesChanged = true;
                                // The maximum is raised here, before the snapshot in the
                                // incremental path is taken, so the range comparison will not see
                                // it move. The full redraw comes from _LinesChanged instead. A
                                // value equal to the maximum also triggers it.
                                GreatestPreasure = (double?)_m.Preasure;
                            }
                        }


                        if (_m.Temperature != null)
                        {
                            if (GreatestTemperature == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (_m.Temperature >= GreatestTemperature)
                            {
                                _LinesChanged = true;
                                GreatestTemperature = (double?)_m.Temperature;
                            }
                        }

                        //pulse
                        if (_m.Pulse != null)
                        {
                            if (GreatestPulse == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (_m.Pulse >= GreatestPulse)
                            {
                                _LinesChanged = true;
                                GreatestPulse = (double?)_m.Pulse;
                            }
                        }

                        #endregion
                    }
                    else if (measure is HyDatLogV2Measurement)
                    {
                        HyDatLogV2Measurement _m = (HyDatLogV2Measurement)measure;

                        #region Part 02, Preasure /flow / trub / conductor

                        if (_m.Preasure != null)
                        {
                            if (GreatestPreasure == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (_m.Preasure >= GreatestPreasure)
                            {
                                _LinesChanged = true;
                                GreatestPreasure = (double?)_m.Preasure;
                            }
                        }


                        if (_m.Flow != null)
                        {
                            if (GreatestFlow == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (ConvertFlowForChart(Convert.ToDouble(_m.Flow.Value)) >= GreatestFlow)
                            {
                                _LinesChanged = true;
                                GreatestFlow = ConvertFlowForChart(Convert.ToDouble(_m.Flow.Value));
                            }
                        }


                        if (_m.Turbidity != null)
                        {
                            if (GreatestTurbidity == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (_m.Turbidity >= GreatestTurbidity)
                            {
                                _LinesChanged = true;
                                GreatestTurbidity = (double?)_m.Turbidity;
                            }
                        }


                        if (_m.Conductivity != null)
                        {
                            if (GreatestConductivity == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (_m.Conductivity >= GreatestConductivity)
                            {
                                _LinesChanged = true;
                                GreatestConductivity = (double?)_m.Conductivity;
                            }
                        }

                        #endregion
                    }
                    else if (measure is HyDatLogMeasurement)
                    {
                        HyDatLogMeasurement _m = (HyDatLogMeasurement)measure;

                        #region Part 03, Preesure , Flow

                        if (_m.Preasure != null)
                        {
                            if (GreatestPreasure == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (_m.Preasure >= GreatestPreasure)
                            {
                                _LinesChanged = true;
                                GreatestPreasure = (double?)_m.Preasure;
                            }
                        }


                        if (_m.Flow != null)
                        {
                            if (GreatestFlow == null)
                            {
                                _DateTimeChanged = true;
                                _LinesChanged = true;
                            }
                            else if (ConvertFlowForChart(Convert.ToDouble(_m.Flow.Value)) >= GreatestFlow)
                            {
                                _LinesChanged = true;
                                GreatestFlow = ConvertFlowForChart(Convert.ToDouble(_m.Flow.Value));
                            }
                        }

                        #endregion
                    }
                }
            }

            if (_DateTimeChanged == true)
            {//時軸範圍已變更
                // On the full rebuild path, the incremental append and the range snapshot are
                // skipped entirely.
                CompileRealTimeData();
                Debug.WriteLine("EZM CompileRealTimeData()");
            }
            else
            {//時間範圍沒改變者，在 CompileRealTimeData() 中會作線的加資料和數值範圍管理
                // Any value range moved by the incremental add calls for a full redraw.
                double?[] _ranges = GetValueRanges();
                // This call is reached only when _DateTimeChanged is false, which guarantees
                // pRTM_StartTime has a value; the method dereferences it without a check.
                OnlineCompileRealTimeData(measure);
                // SequenceEqual compares the twelve bounds position by position, with two nulls
                // counting as equal. Example: a new pressure of 5 when SmallestPreasure was 6
                // changes the first entry, so the chart is fully redrawn even though no time bound
                // moved.
                if (!_ranges.SequenceEqual(GetValueRanges()))
                {
                    _LinesChanged = true;
                }
                Debug.WriteLine("EZM OnlineCompileRealTimeData(measure)");
            }

            if (_LinesChanged == true)
            {
                // Brushes are reset before RefreshChart so the full redraw starts from fresh line
                // brushes. When nothing moved, only RefreshLines is called.
                ResetLineBrushes();
                RefreshChart();
                Debug.WriteLine("EZM RefreshChart()");
            }
            else
            {
                RefreshLines();
                Debug.WriteLine("EZM RefreshLines()");
            }
        }//void Add_RTM

        /// <summary>
        /// Appends one measurement's values to the existing lines and widens the time and value
        /// bounds without rebuilding anything. Precondition: pRTM_StartTime must have a value,
        /// which Add_RTM ensures.
        /// </summary>
        private void OnlineCompileRealTimeData(DataLoggerMeasurement measure)
        {//線性加資料 但時間範圍沒改變時使用的 Function

            DateTime _stamp = TELTAVIODateTime.ConvertToDateTime(measure.Stamp);
            // X coordinates are milliseconds since the real-time start. Example: a start of
            // 10:00:00 and a stamp of 10:00:02.5 give x = 2500. A stamp before the start gives a
            // negative x.
            TimeSpan _ts = _stamp - pRTM_StartTime.Value;

            #region Part 01, Set SmallestStartTime  & GreatestStopTime

            // The time bounds only ever widen. Because the comparisons are strict, a stamp equal
            // to a bound leaves it unchanged.
            if (SmallestStartTime.HasValue == false || _stamp < SmallestStartTime.Value)
            {
                SmallestStartTime = _stamp;
            }//if 

            if (GreatestStopTime.HasValue == false || _stamp > GreatestStopTime.Value)
            {
                GreatestStopTime = _stamp;
            }//if 

            #endregion
            #region Part 02, Set Value

            if(measure is PreDatLogMeasurement)
            {
                #region Part 02 No.01, PreDatLogMeasurement
                
                PreDatLogMeasurement _m = (PreDatLogMeasurement)measure;

                if (_m.Preasure != null)
                {
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Preasure);
                    double _val = _m.Preasure.Value;
                    // A null result means this channel has no line to append to. The method then
                    // falls back to the full CompileRealTimeData and returns at once. Channels
                    // later in this measurement are not appended here, while channels earlier in
                    // this call have already been added to their lines.
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    // Pressure is plotted in millibar when that unit is selected; any other unit
                    // leaves the reading as received. The conversion happens before the bounds
                    // update, so SmallestPreasure and GreatestPreasure stay in display units.
                    switch (PreasureValueConverter.Unit)
                    {
                        case PreasureUnit.MilliBar:
                            _val = PreasureValueConverter.ConvertBarToMilliBar(_val);
                            break;
                    }
                    // Points are appended at the end of the line whatever their timestamp, so a
                    // late sample sits out of time order in the point list.
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, _val));

                    // The bounds compare with < and >, so a value equal to a bound leaves it
                    // unchanged. Add_RTM relies on that when it checks whether the ranges moved.
                    if (SmallestPreasure.HasValue == false || _val < SmallestPreasure.Value)
                    {
                        SmallestPreasure = _val;
                    }//if

                    if (GreatestPreasure.HasValue == false || _val > GreatestPreasure.Value)
                    {
                        GreatestPreasure = _val;
                    }//if 
                }


                if (_m.Temperature != null)
                {
                    // Temperature and pulse are plotted without any unit conversion.
                    double _value = _m.Temperature.Value;
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Temperature);
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, _value));

                    if (SmallestTemperature.HasValue == false || _value < SmallestTemperature.Value)
                    {
                        SmallestTemperature = _value;
                    }//if

                    if (GreatestTemperature.HasValue == false || _value > GreatestTemperature.Value)
                    {
                        GreatestTemperature = _value;
                    }//if 
                }

                if (_m.Pulse != null)
                {
                    double _value = _m.Pulse.Value;
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Pulse);
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, _value));

                    if (SmallestPulse.HasValue == false || _value < SmallestPulse.Value)
                    {
                        SmallestPulse = _value;
                    }//if

                    if (GreatestPulse.HasValue == false || _value > GreatestPulse.Value)
                    {
                        GreatestPulse = _value;
                    }//if
                }

                #endregion
            }
            else if(measure is HyDatLogV2Measurement)
            {
                #region Part 02 No.02, HyDatLogV2Measurement

                // This follows the same steps as the first branch for pressure, then handles flow,
                // turbidity and conductivity. Temperature and pulse are not read from this type.
                HyDatLogV2Measurement _m = (HyDatLogV2Measurement)measure;

                if (_m.Preasure != null)
                {
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Preasure);
                    double _val = _m.Preasure.Value;
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    switch (PreasureValueConverter.Unit)
                    {
                        case PreasureUnit.MilliBar:
                            _val = PreasureValueConverter.ConvertBarToMilliBar(_val);
                            break;
                    }
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, (double)_val));

                    if (SmallestPreasure.HasValue == false || _val < (double)SmallestPreasure.Value)
                    {
                        SmallestPreasure = _val;
                    }//if

                    if (GreatestPreasure.HasValue == false || _val > (double)GreatestPreasure.Value)
                    {
                        GreatestPreasure = _val;
                    }//if 
                }


                if (_m.Flow != null)
                {
                    // The explicit cast unwraps the nullable, which the check above has shown to
                    // be non-null.
                    double _value = (double)_m.Flow;
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Flow);
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    // Flow is converted only after its line is found and before the bounds update.
                    // This keeps SmallestFlow and GreatestFlow in chart units, matching the
                    // comparison in Add_RTM.
                    _value = ConvertFlowForChart(_value);
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, (double)_value));

                    if (SmallestFlow.HasValue == false || _value < (double)SmallestFlow.Value)
                    {
                        SmallestFlow = _value;
                    }//if

                    if (GreatestFlow.HasValue == false || _value > (double)GreatestFlow.Value)
                    {
                        GreatestFlow = _value;
                    }//if
                }



                if (_m.Turbidity != null)
                {
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Turbidity);
                    double _value = Convert.ToDouble( _m.Turbidity.Value);
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, _value));

                    if (SmallestTurbidity.HasValue == false || _value < (double)SmallestTurbidity.Value)
                    {
                        SmallestTurbidity = _value;
                    }//if

                    if (GreatestTurbidity.HasValue == false || _value > (double)GreatestTurbidity.Value)
                    {
                        GreatestTurbidity = _value;
                    }//if 
                }

                if (_m.Conductivity != null)
                {
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Conductivity);
                    double _value = Convert.ToDouble( _m.Conductivity.Value);
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, _value));

                    if (SmallestConductivity.HasValue == false || _value < (double)SmallestConductivity.Value)
                    {
                        SmallestConductivity = _value;
                    }//if

                    if (GreatestConductivity.HasValue == false || _value > (double)GreatestConductivity.Value)
                    {
                        GreatestConductivity = _value;
                    }//if 
                }

                #endregion
            }
            else if (measure is HyDatLogMeasurement)
            {
                #region Part 02 No.03, HyDatLogMeasurement

                // This branch reads only pressure and flow, using the same conversions as the
                // branch above.
                HyDatLogMeasurement _m = (HyDatLogMeasurement)measure;

                if (_m.Preasure != null)
                {
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Preasure);
                    double _val = _m.Preasure.Value;
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    switch (PreasureValueConverter.Unit)
                    {
                        case PreasureUnit.MilliBar:
                            _val = PreasureValueConverter.ConvertBarToMilliBar(_val);
                            break;
                    }
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, _val));

                    if (SmallestPreasure.HasValue == false || _val < SmallestPreasure.Value)
                    {
                        SmallestPreasure = _val;
                    }//if

                    if (GreatestPreasure.HasValue == false || _val > GreatestPreasure.Value)
                    {
                        GreatestPreasure = _val;
                    }//if 
                }


                if (_m.Flow != null)
                {
                    double _value = Convert.ToDouble( _m.Flow.Value);
                    LineChartData _data = GetSelectedLineChartData(LineChartType.Flow);
                    if (_data == null)
                    {
                        CompileRealTimeData();
                        return;
                    }
                    _value = ConvertFlowForChart(_value);
                    _data.Points.AddLast(new Point(_ts.TotalMilliseconds, _value));

                    if (SmallestFlow.HasValue == false || _value < (double)SmallestFlow.Value)
                    {
                        SmallestFlow = _value;
                    }//if

                    if (GreatestFlow.HasValue == false || _value > (double)GreatestFlow.Value)
                    {
                        GreatestFlow = _value;
                    }//if
                }

                #endregion
            }

            #endregion
        }//void OnlineCompileRealTimeData

        /// <summary>
        /// Snapshot of the twelve value bounds as min/max pairs per channel. A new array is built
        /// on every call, so a snapshot taken before OnlineCompileRealTimeData is not affected by
        /// the updates it makes. A channel whose bounds are not listed here cannot trigger the full
        /// redraw in Add_RTM.
        /// </summary>
        private double?[] GetValueRanges()
        {
            return new double?[] { SmallestPreasure, GreatestPreasure, SmallestTemperature, GreatestTemperature,
                SmallestPulse, GreatestPulse, SmallestFlow, GreatestFlow, SmallestTurbidity, GreatestTurbidity,
                SmallestConductivity, GreatestConductivity };
        }

        /// <summary>
        /// Maps a flow reading into the unit selected in FlowValueConverter.Unit. For litre per
        /// second or litre per minute it calls the matching cubic-metre-per-hour converter; any
        /// other unit returns the value unchanged. Add_RTM and OnlineCompileRealTimeData both use
        /// it, so plotted points and the stored flow bounds share one unit.
        /// </summary>
        private double ConvertFlowForChart(double value)
        {
            switch (FlowValueConverter.Unit)
            {
                case FlowUnit.LiterPerSecond:
                    return FlowValueConverter.ConvertCubicMeterPerHourToLiterPerSecond(value);
                case FlowUnit.LiterPerMinute:
                    return FlowValueConverter.ConvertCubicMeterPerHourToLiterPerMinute(value);
            }
            return value;
        }

        #endregion
    }//class
}//namespace
