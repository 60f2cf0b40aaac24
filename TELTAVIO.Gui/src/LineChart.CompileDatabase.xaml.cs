/*
 * Builds the chart's in-memory data from the rows of RecordSource. For each record it loads a
 * measurement table through DataAdapter and turns every non-null series value into a point whose X
 * is the milliseconds since a shared start time. It adds one LineChartData per series that is both
 * enabled in the record's RecordLineState and free of nulls. While reading, it updates shared
 * min/max fields, the overall time span, the operator text in ExecuteFrom and the TotalFlow text.
 * Afterwards these, plus the de-duplicated interval, name, count and pulse lists, are formatted
 * into display strings, with "---" where nothing was found. ResetLineBrushes zeroes the per-series
 * brush indexes, and GetNextPreasureLineBrush cycles the pressure index through its brush array.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using TELTAVIO.Data;
using TELTAVIO.Data.NMEA;
using TELTAVIO.Gui.Chart;
using Microsoft.Win32;
using System.Windows.Ink;
using System.Printing;
using System.ComponentModel;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Interaction logic for LineChart.xaml
    /// </summary>
    public partial class LineChart : System.Windows.Controls.Grid
    {
        #region Methods

        /// <summary>
        /// This method will fill the internal database with all data needed to draw the charts.
        /// </summary>
        private void CompileDatabase()
        {
            // Distinct intervals, names and counts are collected across all records, in first-seen
            // order, and joined into summary strings after the record loop.
            List<uint> pIntervalList = new List<uint>();
            List<string> pMeasurementNameList = new List<string>();
            List<ulong> pMeasurementCountList = new List<ulong>();
            // Holds one summed pulse count per record whose pulse line was actually added, so
            // PulseSum lists only drawn pulse series.
            List<uint> PulseCList = new List<uint>();
            // Starts true and is cleared by any record that is not a HyDatLog device, so it stays
            // true only if every record is HyDatLog or there are no records.
            bool pHyDatLogChart = true;

            // ClearCompiledData runs before any field is filled, so LineItems and
            // MeasurementTables start empty on every compile.
            Debug.WriteLine("CompileDatabase()");

            // clear everything
            ClearCompiledData();

            #region default brushes

            // default brushes
            pPreasureLineBrushes_Index = 0;
            // These indexes are zeroed so brush selection restarts from the first brush of each
            // array on every compile.
            pTemperatureLineBrushes_Index = 0;
            pPulseLineBrushes_Index = 0;
            pFlowLineBrushes_Index = 0;

            #endregion

            #region reset range values

            // The min/max fields are nullable so that null means "no value seen yet"; the first
            // value found always replaces a null bound in the comparisons below.
            SmallestStartTime = null;
            GreatestStopTime = null;
            SmallestPreasure = null;
            GreatestPreasure = null;
            SmallestFlow = null;
            GreatestFlow = null;
            SmallestTurbidity = null;
            GreatestTurbidity = null;
            SmallestConductivity = null;
            GreatestConductivity = null;
            SmallestInterval = null;
            // TotalFlow and the GPS fields are rebuilt from scratch, because TotalFlow is appended
            // to with ", " separators inside the record loop.
            TotalFlow = string.Empty;
            HyDatLogGPSStart = null;
            HyDatLogGPSStop = null;

            #endregion

            #region line colors

            // read all lines and store them into memory
            if (RecordSource != null && DataAdapter != null)
            {
                // MaxValue is the seed for the minimum search below; if RecordSource has no rows,
                // it stays MaxValue and bUseRecordStartTime stays false.
                startTime = DateTime.MaxValue; ;

                // Becomes true once a record's StartTime has been taken as the time origin; it
                // enables the one-time correction in the row loop when stamps fall before that
                // origin.
                bool bUseRecordStartTime = false;

                #region Look for global startTime

                // The shared X origin is the earliest StartTime over all records, so lines from
                // different records share one time axis. For example, records starting at 10:00
                // and 09:30 give an origin of 09:30.
                foreach (DataRow record in RecordSource.Rows)
                {
                    // The unboxing cast requires the column to hold a DateTime; a DBNull or any
                    // other type throws InvalidCastException.
                    DateTime _date = (DateTime)record["StartTime"];

                    if (startTime > _date)
                    {
                        startTime = _date;
                        bUseRecordStartTime = true;
                    }
                }

                #endregion

                #region Get HyDatLog GPS Start and Stop Position

                // GPS start and stop positions are read only for the first record in RecordSource,
                // even when several records are compiled.
                if (RecordSource.Rows.Count > 0)
                {
                    ulong RecordID = (ulong)RecordSource.Rows[0]["Record_ID"];

                    if (DataAdapter.ExistsGPGGAData(RecordID))
                    {
                        GPGGAData gps_start = null;
                        GPGGAData gps_stop = null;

                        // Both out values are stored as returned; they are only assigned when
                        // ExistsGPGGAData reports data, otherwise they keep the null set in the
                        // reset block.
                        DataAdapter.SelectGPGGAData(RecordID, out gps_start, out gps_stop);

                        HyDatLogGPSStart = gps_start;
                        HyDatLogGPSStop = gps_stop;
                    }
                }

                #endregion

                // compile the database
                foreach (DataRow record in RecordSource.Rows)
                {
                    // Set from RecordLineEnabledStates below; it decides which series of this
                    // record become lines.
                    RecordLineState _current_record_state = null;

                    // These unboxing casts need the exact column types (ulong, DateTime, string,
                    // uint), otherwise InvalidCastException is thrown.
                    ulong RecordID = (ulong)record["Record_ID"];
                    ulong DataLoggerInfoID = (ulong)record["DataLoggerInfoID"];
                    DateTime StopTime = (DateTime)record["StopTime"];
                    string MesurementName = (string)record["MesurementName"];
                    uint MesurementInterval = (uint)record["Interval"];
                    ulong MeasureCount = (ulong)record["MeasureCount"];

                    // we skip lines, and compile datalogger info information
                    DataTable MesurementTable = new DataTable(MesurementName);
                        
                    // Per-record running total of pulse values; it is pushed into PulseCList only
                    // if this record's pulse line is added.
                    uint DataCount = 0;

                    // iterate for all datalogger
                    DataRow DataLoggerInfoRow = DataAdapter.SelectOneDataLoggerInfo(DataLoggerInfoID);

                    // The device type string drives the default line visibility, which fill method
                    // is used, and whether TotalFlow is read.
                    string DeviceType = (string)DataLoggerInfoRow["DeviceType"];

                    // A case-insensitive match, so "hydatlog" also counts as HyDatLog; a single
                    // non-matching record marks the whole chart as not HyDatLog.
                    if (string.Compare(DeviceType, "HyDatLog", true) != 0)
                    {
                        pHyDatLogChart = false;
                    }
                    
                    // get operator information
                    if (string.IsNullOrEmpty(ExecuteFrom))
                    {
                        // Each field is checked for DBNull before the string cast, because casting
                        // DBNull to string throws.
                        if (DataLoggerInfoRow["Company"] is System.DBNull == false && string.IsNullOrEmpty((string)DataLoggerInfoRow["Company"]) == false)
                        {
                            // Inserts a line break only between parts, so the text never starts
                            // with an empty line.
                            if (string.IsNullOrEmpty(ExecuteFrom) == false)
                            {
                                ExecuteFrom += "\r\n";
                            }
                            ExecuteFrom += (string)DataLoggerInfoRow["Company"];
                        }

                        if (DataLoggerInfoRow["Description"] is System.DBNull == false && string.IsNullOrEmpty((string)DataLoggerInfoRow["Description"]) == false)
                        {
                            if (string.IsNullOrEmpty(ExecuteFrom) == false)
                            {
                                ExecuteFrom += "\r\n";
                            }
                            ExecuteFrom += (string)DataLoggerInfoRow["Description"];
                        }

                        // The address line is added only when street, zip code and location are
                        // all present, in the form "Street, ZipCode Location".
                        if ((DataLoggerInfoRow["Street"] is System.DBNull == false && string.IsNullOrEmpty((string)DataLoggerInfoRow["Street"]) == false) &&
                            (DataLoggerInfoRow["ZipCode"] is System.DBNull == false && string.IsNullOrEmpty((string)DataLoggerInfoRow["ZipCode"]) == false) &&
                            (DataLoggerInfoRow["Location"] is System.DBNull == false && string.IsNullOrEmpty((string)DataLoggerInfoRow["Location"]) == false))
                        {
                            if (string.IsNullOrEmpty(ExecuteFrom) == false)
                            {
                                ExecuteFrom += "\r\n";
                            }
                            ExecuteFrom += (string)DataLoggerInfoRow["Street"] + ", " + (string)DataLoggerInfoRow["ZipCode"] + " " + (string)DataLoggerInfoRow["Location"];
                        }

                        if (DataLoggerInfoRow["Phone"] is System.DBNull == false && string.IsNullOrEmpty((string)DataLoggerInfoRow["Phone"]) == false)
                        {
                            if (string.IsNullOrEmpty(ExecuteFrom) == false)
                            {
                                ExecuteFrom += "\r\n";
                            }
                            // The phone label is localized through LanguageManager under the key
                            // "Header_Phone".
                            ExecuteFrom += Utils.LanguageManager["Header_Phone"] + ": " + (string)DataLoggerInfoRow["Phone"];
                        }
                    }

                    #region Read State Info

                    // A state is created once per RecordID and then reused on later compiles, so
                    // visibility and colors chosen for a record persist across recompiles.
                    if (RecordLineEnabledStates.ContainsKey(RecordID) == false)
                    {
                        if (string.Compare(DeviceType, "PDL", true) == 0)
                        {
                            // PDL records default to the first three flags on and the last three
                            // off; HyDatLog records default to the first and last three on; any
                            // other type enables all six.
                            _current_record_state = new RecordLineState(RecordID, true, true, true, false, false, false);
                        }
                        else if (string.Compare(DeviceType, "HyDatLog", true) == 0)
                        {
                            _current_record_state = new RecordLineState(RecordID, true, false, false, true, true, true);
                        }
                        else
                        {
                            _current_record_state = new RecordLineState(RecordID, true, true, true, true, true, true);
                        }

                        RecordLineEnabledStates.Add(RecordID, _current_record_state);
                    }
                    else
                    {
                        _current_record_state = (RecordLineState)RecordLineEnabledStates[RecordID];
                    }
                    
                    #endregion

                    #region Check intervals

                    // get smallest interval, this we're able to check if all measurements are at the same length
                    // if they're not at the same length, we have to adjust the inbetweens
                    if (SmallestInterval == null || SmallestInterval.Value > MesurementInterval)
                    {
                        SmallestInterval = MesurementInterval;
                    }

                    #endregion

                    #region Saving System Information

                    // Contains already rejects duplicates, so each list keeps one entry per
                    // distinct value in first-seen order. For example, intervals 60, 60 and 300
                    // give the list [60, 300].
                    if (pIntervalList.Count == 0 || !pIntervalList.Contains(MesurementInterval))
                    {
                        pIntervalList.Add(MesurementInterval);
                    }

                    if (pMeasurementNameList.Count == 0 || !pMeasurementNameList.Contains(MesurementName))
                    {
                        pMeasurementNameList.Add(MesurementName);
                    }

                    if (pMeasurementCountList.Count == 0 || !pMeasurementCountList.Contains(MeasureCount))
                    {
                        pMeasurementCountList.Add(MeasureCount);
                    }

                    #endregion

                    #region Create PointCollections and Fill the Datatable

                    // read record history
                    if (string.Compare(DeviceType, "PDL", true) == 0)
                    {
                        // PDL records are filled from offset 0 with int.MaxValue as the count, so
                        // every stored measurement is read.
                        DataAdapter.FillPreDatLogMeasurements(MesurementTable, RecordID, 0, int.MaxValue);
                    }
                    else if (string.Compare(DeviceType, "HyDatLog", true) == 0)
                    {
                        DataAdapter.FillHyDatLogMeasurements(MesurementTable, RecordID);
                    }

                    // save for later adoption of interval
                    MeasurementTables.Add(RecordID, MesurementTable);

                    #region check for available columns

                    // Column presence decides which series are read. Each flag is also cleared
                    // later on the first null in its column, which then suppresses that whole
                    // line.
                    bool isPreasureColumnInDatTable = MesurementTable.Columns.Contains("Preasure");
                    bool isTemperatureColumnInDatTable = MesurementTable.Columns.Contains("Temperature");
                    bool isPulseColumnInDatTable = MesurementTable.Columns.Contains("Pulse");
                    bool isFlowColumnInDatTable = MesurementTable.Columns.Contains("Flow");
                    bool isTurbidityColumnInDatTable = MesurementTable.Columns.Contains("Turbidity");
                    bool isConductivityColumnInDatTable = MesurementTable.Columns.Contains("Conductivity");

                    #endregion

                    #region Create collections

                    // create collections                        
                    LinkedList<System.Windows.Point> pPreasurePointCollection = new LinkedList<System.Windows.Point>();
                    LinkedList<System.Windows.Point> pFlowPointCollection = new LinkedList<System.Windows.Point>();
                    LinkedList<System.Windows.Point> pTemperaturePointCollection = new LinkedList<System.Windows.Point>();
                    LinkedList<System.Windows.Point> pPulsePointCollection = new LinkedList<System.Windows.Point>();
                    LinkedList<System.Windows.Point> pTurbidityPointCollection = new LinkedList<System.Windows.Point>();
                    LinkedList<System.Windows.Point> pConductivityPointCollection = new LinkedList<System.Windows.Point>();

                    #endregion

                    // create line items collection
                    foreach (DataRow row in MesurementTable.Rows)
                    {
                        // X coordinates are milliseconds after the shared startTime. For example,
                        // startTime 09:30:00 and a stamp of 09:30:30 give X = 30000.
                        DateTime dbTimestamp = (DateTime)row["Stamp"];
                        TimeSpan dbTimespan = dbTimestamp - startTime;

                        // A negative offset means this table has stamps earlier than the
                        // record-level origin. The correction runs only on the table's first row
                        // and only while the origin still comes from record StartTimes.
                        if (dbTimespan.TotalMilliseconds < 0 && bUseRecordStartTime == true)
                        {
                            // in row[0], there is the smallest Value.
                            // see: DataAdapter.FillXXX
                            if (row == MesurementTable.Rows[0])
                            {
                                // The origin is reset to MaxValue so the loop below can lower it,
                                // and bUseRecordStartTime is cleared so this correction happens at
                                // most once per compile.
                                startTime = DateTime.MaxValue;
                                foreach (DataRow tmp_row in MesurementTable.Rows)
                                {
                                    DateTime _date = (DateTime)row["Stamp"];

                                    if (startTime > _date)
                                    {
                                        startTime = _date;
                                        bUseRecordStartTime = false;
                                    }
                                }

                                // Recomputes this row's offset against the new origin; rows that
                                // follow use the updated startTime directly.
                                dbTimespan = dbTimestamp - startTime;
                            }
                        }

                        #region Create global SmallestStartTime and GreatestStopTime

                        // The displayed measure time span comes from the actual row stamps, not
                        // from the records' StartTime and StopTime columns.
                        if (SmallestStartTime == null || dbTimestamp < SmallestStartTime.Value)
                        {
                            SmallestStartTime = dbTimestamp;
                        }
                        if (GreatestStopTime == null || dbTimestamp > GreatestStopTime.Value)
                        {
                            GreatestStopTime = dbTimestamp;
                        }

                        #endregion

                        #region Preasure

                        // Once a null appears in this column, the flag turns false, so no further
                        // rows are read for it and the check after the loop drops the whole line,
                        // including points already collected.
                        if (isPreasureColumnInDatTable)
                        {
                            if (row["Preasure"] is DBNull)
                            {
                                isPreasureColumnInDatTable = false;
                            }
                            else
                            {
                                double value = System.Convert.ToDouble(row["Preasure"]);

                                // Preasure in millibar vs bar
                                switch (PreasureValueConverter.Unit)
                                {
                                    case PreasureUnit.Bar: break;
                                    case PreasureUnit.MilliBar: value = PreasureValueConverter.ConvertBarToMilliBar(value); break;
                                }

                                // notice: even with operators, we have to save a "double" into the LineChartData
                                pPreasurePointCollection.AddLast(new System.Windows.Point(dbTimespan.TotalMilliseconds, value));

                                // save smallest and greatest preasure value
                                if (SmallestPreasure == null || value < SmallestPreasure.Value)
                                {
                                    SmallestPreasure = value;
                                }
                                if (GreatestPreasure == null || value > GreatestPreasure.Value)
                                {
                                    GreatestPreasure = value;
                                }
                            }
                        }

                        #endregion

                        #region Temperature

                        if (isTemperatureColumnInDatTable)
                        {
                            if (row["Temperature"] is DBNull)
                            {
                                isTemperatureColumnInDatTable = false;
                            }
                            else
                            {
                                // Temperature values are used without unit conversion.
                                double value = System.Convert.ToDouble(row["Temperature"]);

                                pTemperaturePointCollection.AddLast(new System.Windows.Point(dbTimespan.TotalMilliseconds, value));

                                // save smallest and greatest temperature value
                                if (SmallestTemperature == null || value < SmallestTemperature.Value)
                                {
                                    SmallestTemperature = value;
                                }
                                if (GreatestTemperature == null || value > GreatestTemperature.Value)
                                {
                                    GreatestTemperature = value;
                                }
                            }
                        }

                        #endregion

                        #region Pulse

                        if (isPulseColumnInDatTable)
                        {
                            if (row["Pulse"] is DBNull)
                            {
                                isPulseColumnInDatTable = false;
                            }
                            else
                            {
                                double value = System.Convert.ToDouble(row["Pulse"]);

                                // Convert.ToUInt32 rounds to the nearest integer, with halves
                                // going to even (for example 2.5 becomes 2), and throws
                                // OverflowException for negative values.
                                DataCount += System.Convert.ToUInt32(value);

                                pPulsePointCollection.AddLast(new System.Windows.Point(dbTimespan.TotalMilliseconds, value));

                                // save smallest and greatest pulse value
                                if (SmallestPulse == null || value < SmallestPulse.Value)
                                {
                                    SmallestPulse = value;
                                }
                                if (GreatestPulse == null || value > GreatestPulse.Value)
                                {
                                    GreatestPulse = value;
                                }
                            }
                        }

                        #endregion

                        #region Flow

                        if (isFlowColumnInDatTable)
                        {
                            if (row["Flow"] is DBNull)
                            {
                                isFlowColumnInDatTable = false;
                            }
                            else
                            {
                                // Flow values are kept as stored for CubicMeterPerHour and
                                // converted for the two liter units, so points and flow bounds are
                                // in the display unit.
                                double value = System.Convert.ToDouble(row["Flow"]);

                                // convert to liter per any unit or cubic meter per hour
                                switch (FlowValueConverter.Unit)
                                {
                                    case FlowUnit.CubicMeterPerHour: break;
                                    case FlowUnit.LiterPerSecond: value = FlowValueConverter.ConvertCubicMeterPerHourToLiterPerSecond(value); break;
                                    case FlowUnit.LiterPerMinute: value = FlowValueConverter.ConvertCubicMeterPerHourToLiterPerMinute(value); break;
                                }

                                pFlowPointCollection.AddLast(new System.Windows.Point(dbTimespan.TotalMilliseconds, value));

                                // save smallest and greatest flow value
                                if (SmallestFlow == null || value < SmallestFlow.Value)
                                {
                                    SmallestFlow = value;
                                }
                                if (GreatestFlow == null || value > GreatestFlow.Value)
                                {
                                    GreatestFlow = value;
                                }
                            }
                        }

                        #endregion

                        #region Turbidity

                        if (isTurbidityColumnInDatTable)
                        {
                            if (row["Turbidity"] is DBNull)
                            {
                                isTurbidityColumnInDatTable = false;
                            }
                            else
                            {
                                double value = System.Convert.ToDouble(row["Turbidity"]);

                                pTurbidityPointCollection.AddLast(new System.Windows.Point(dbTimespan.TotalMilliseconds, value));

                                // save smallest and greatest turbidity value
                                if (SmallestTurbidity == null || value < SmallestTurbidity.Value)
                                {
                                    SmallestTurbidity = value;
                                }
                                if (GreatestTurbidity == null || value > GreatestTurbidity.Value)
                                {
                                    GreatestTurbidity = value;
                                }
                            }
                        }

                        #endregion

                        #region Conductivity

                        if (isConductivityColumnInDatTable)
                        {
                            if (row["Conductivity"] is DBNull)
                            {
                                isConductivityColumnInDatTable = false;
                            }
                            else
                            {
                                double value = System.Convert.ToDouble(row["Conductivity"]);

                                pConductivityPointCollection.AddLast(new System.Windows.Point(dbTimespan.TotalMilliseconds, value));

                                // save smallest and greatest conductivity value
                                if (SmallestConductivity == null || value < SmallestConductivity.Value)
                                {
                                    SmallestConductivity = value;
                                }
                                if (GreatestConductivity == null || value > GreatestConductivity.Value)
                                {
                                    GreatestConductivity = value;
                                }
                            }
                        }

                        #endregion
                    }

                    #endregion

                    #region Create the Line

                    // preasure line item
                    if (_current_record_state.IsPreasureEnabled && isPreasureColumnInDatTable)
                    {
                        LineChartData chart_item = new LineChartData();

                        chart_item.RecordID = RecordID;
                        chart_item.LineType = LineChartType.Preasure;
                        chart_item.Points = pPreasurePointCollection;
                        chart_item.Name = MesurementName;
                        // Each series color comes from the record's persisted state, not from the
                        // brush index arrays.
                        chart_item.Color = new SolidColorBrush(_current_record_state.PressureLineColor);

                        LineItems.Add(chart_item);
                    }

                    // temperature line item
                    if (_current_record_state.IsTemperatureEnabled && isTemperatureColumnInDatTable)
                    {
                        LineChartData chart_item = new LineChartData();

                        chart_item.RecordID = RecordID;
                        chart_item.LineType = LineChartType.Temperature;
                        chart_item.Points = pTemperaturePointCollection;
                        chart_item.Name = MesurementName;
                        chart_item.Color = new SolidColorBrush(_current_record_state.TempertureLineColor);

                        LineItems.Add(chart_item);
                    }

                    // pulse line item
                    if (_current_record_state.IsPulseEnabled && isPulseColumnInDatTable)
                    {
                        LineChartData chart_item = new LineChartData();

                        chart_item.RecordID = RecordID;
                        chart_item.LineType = LineChartType.Pulse;
                        chart_item.Points = pPulsePointCollection;
                        chart_item.Name = MesurementName;
                        chart_item.Color = new SolidColorBrush(_current_record_state.PulseLineColor);

                        LineItems.Add(chart_item);

                        // The pulse count is recorded only when the pulse line is added, so hidden
                        // or null-containing pulse series do not appear in PulseSum.
                        PulseCList.Add(DataCount);
                    }

                    // flow line item
                    if (_current_record_state.IsFlowEnabled && isFlowColumnInDatTable)
                    {
                        LineChartData chart_item = new LineChartData();

                        chart_item.RecordID = RecordID;
                        chart_item.LineType = LineChartType.Flow;
                        chart_item.Points = pFlowPointCollection;
                        chart_item.Name = MesurementName;
                        chart_item.Color = new SolidColorBrush(_current_record_state.FlowLineColor);

                        LineItems.Add(chart_item);
                    }

                    // turbidity line item
                    if (_current_record_state.IsTurbidityEnabled && isTurbidityColumnInDatTable)
                    {
                        LineChartData chart_item = new LineChartData();

                        chart_item.RecordID = RecordID;
                        chart_item.LineType = LineChartType.Turbidity;
                        chart_item.Points = pTurbidityPointCollection;
                        chart_item.Name = MesurementName;
                        chart_item.Color = new SolidColorBrush(_current_record_state.TurbidityLineColor);

                        LineItems.Add(chart_item);
                    }

                    // conductivity line item
                    if (_current_record_state.IsConductivityEnabled && isConductivityColumnInDatTable)
                    {
                        LineChartData chart_item = new LineChartData();

                        chart_item.RecordID = RecordID;
                        chart_item.LineType = LineChartType.Conductivity;
                        chart_item.Points = pConductivityPointCollection;
                        chart_item.Name = MesurementName;
                        chart_item.Color = new SolidColorBrush(_current_record_state.ConductivityLineColor);

                        LineItems.Add(chart_item);
                    }

                    #endregion

                    #region Total Flow

                    // Total flow is read only for HyDatLog records whose TotalFlow column is not
                    // DBNull; each value is formatted and joined with ", " in record order.
                    if (string.Compare(DeviceType, "HyDatLog", true) == 0)
                    {
                        if (record["TotalFlow"] is System.DBNull == false)
                        {
                            TotalFlowValueConverter _total_flow_converter = new TotalFlowValueConverter();
                            // The unboxing cast requires the column to hold a float.
                            float _total_flow = (float)record["TotalFlow"];

                            if (string.IsNullOrEmpty(TotalFlow) == false)
                            {
                                TotalFlow += ", ";
                            }
                            TotalFlow += (string)_total_flow_converter.Convert(_total_flow, typeof(string), null, null);
                        }
                    }

                    #endregion
                }
            }

            #endregion

            #region totalflow information

            // These converters format the summary values as strings through their Convert methods,
            // with no parameter or culture passed.
            PreasureValueConverter _preasure_converter = new PreasureValueConverter();
            TemperatureValueConverter _temperature_converter = new TemperatureValueConverter();
            FlowValueConverter _flow_converter = new FlowValueConverter();
            TurbidityValueConverter _turbidity_converter = new TurbidityValueConverter();
            ConductivityValueConverter _conductivity_converter = new ConductivityValueConverter();

            #region entire measure time

            // The measure time span is updated only when at least one row stamp was seen;
            // otherwise MeasureStartTime and MeasureStopTime keep their previous values.
            if (SmallestStartTime != null && GreatestStopTime != null)
            {
                MeasureStartTime = SmallestStartTime.Value;
                MeasureStopTime = GreatestStopTime.Value;
            }

            #endregion

            #region Preasure

            if (GreatestPreasure != null)
            {
                // Debug-only trace of the raw pressure maximum and its bar conversion.
                Debug.WriteLine("[Preasure Maximum]");
                Debug.WriteLine(string.Format("GreatestPreasure.Value = {0}", GreatestPreasure.Value));
                Debug.WriteLine(string.Format("P_Max[mbar] = {0}", PreasureValueConverter.ConvertMilliBarToBar(GreatestPreasure.Value)));

                // store in bar if there is an value available
                switch(PreasureValueConverter.Unit)
                {
                    case PreasureUnit.MilliBar: PreasureMaximum = (string)_preasure_converter.Convert(PreasureValueConverter.ConvertMilliBarToBar(GreatestPreasure.Value), typeof(string), null, null); break;
                    case PreasureUnit.Bar:      PreasureMaximum = (string)_preasure_converter.Convert(GreatestPreasure.Value, typeof(string), null, null); break;
                }
            }
            else
            {
                // "---" marks a summary with no data; it is used the same way for every series
                // below.
                PreasureMaximum = "---";
            }

            if (SmallestPreasure != null)
            {
                // store in bar if there is an value available
                switch(PreasureValueConverter.Unit)
                {
                    case PreasureUnit.MilliBar: PreasureMinimum = (string)_preasure_converter.Convert(PreasureValueConverter.ConvertMilliBarToBar(SmallestPreasure.Value), typeof(string), null, null); break;
                    case PreasureUnit.Bar:      PreasureMinimum = (string)_preasure_converter.Convert(SmallestPreasure.Value, typeof(string), null, null); break;
                }
            }
            else
            {
                PreasureMinimum = "---";
            }

            if (GreatestPreasure != null && SmallestPreasure != null)
            {
                // store in bar if there is an value available
                switch(PreasureValueConverter.Unit)
                {
                    // The span is computed in the display unit and then converted. For MilliBar,
                    // 2500 - 1000 mbar gives 1.5 bar after conversion.
                    case PreasureUnit.MilliBar: PreasureDiff = (string)_preasure_converter.Convert(PreasureValueConverter.ConvertMilliBarToBar(GreatestPreasure.Value - SmallestPreasure.Value), typeof(string), null, null); break;                        
                    case PreasureUnit.Bar:      PreasureDiff = (string)_preasure_converter.Convert(GreatestPreasure.Value - SmallestPreasure.Value, typeof(string), null, null); break;   
                }
            }
            else
            {
                PreasureDiff = "---";
            }

            #endregion

            #region Temperature

            if (SmallestTemperature != null)
            {
                TemperatureMinimum = (string)_temperature_converter.Convert(SmallestTemperature.Value, typeof(string), null, null);
            }
            else
            {
                TemperatureMinimum = "---";
            }

            if (GreatestTemperature != null)
            {
                TemperatureMaximum = (string)_temperature_converter.Convert(GreatestTemperature.Value, typeof(string), null, null);
            }
            else
            {
                TemperatureMaximum = "---";
            }

            #endregion

            #region Flow

            // The flow bounds are in the display unit and are converted back to cubic meters per
            // hour before formatting, which reverses the conversion done in the row loop.
            if (SmallestFlow != null)
            {
                double _min_flow = System.Convert.ToDouble(SmallestFlow.Value);

                // convert minimum of flow in to cubic/hr
                switch (FlowValueConverter.Unit)
                {
                    case FlowUnit.CubicMeterPerHour: break;
                    case FlowUnit.LiterPerSecond: _min_flow = FlowValueConverter.ConvertLiterPerSecondToCubicMeterPerHour(_min_flow); break;
                    case FlowUnit.LiterPerMinute: _min_flow = FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(_min_flow); break;
                }

                FlowMinimum = (string)_flow_converter.Convert(_min_flow, typeof(string), null, null);
            }
            else
            {
                FlowMinimum = "---";
            }

            if (GreatestFlow != null)
            {
                double _max_flow = System.Convert.ToDouble(GreatestFlow.Value);

                // convert maximum of flow in to cubic/hr
                switch (FlowValueConverter.Unit)
                {
                    case FlowUnit.CubicMeterPerHour: break;
                    case FlowUnit.LiterPerSecond: _max_flow = FlowValueConverter.ConvertLiterPerSecondToCubicMeterPerHour(_max_flow); break;
                    case FlowUnit.LiterPerMinute: _max_flow = FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(_max_flow); break;
                }                

                FlowMaximum = (string)_flow_converter.Convert(_max_flow, typeof(string), null, null);
            }
            else
            {
                FlowMaximum = "---";
            }

            #endregion

            #region Turbidity

            if (SmallestTurbidity != null)
            {
                TurbidityMinimum = (string)_turbidity_converter.Convert(SmallestTurbidity.Value, typeof(string), null, null);
            }
            else
            {
                TurbidityMinimum = "---";
            }

            if (GreatestTurbidity != null)
            {
                TurbidityMaximum = (string)_turbidity_converter.Convert(GreatestTurbidity.Value, typeof(string), null, null);
            }
            else
            {
                TurbidityMaximum = "---";
            }

            #endregion

            #region Conductivity

            if (SmallestConductivity != null)
            {
                ConductivityMinimum = (string)_conductivity_converter.Convert(SmallestConductivity.Value, typeof(string), null, null);
            }
            else
            {
                ConductivityMinimum = "---";
            }

            if (GreatestConductivity != null)
            {
                ConductivityMaximum = (string)_conductivity_converter.Convert(GreatestConductivity.Value, typeof(string), null, null);
            }
            else
            {
                ConductivityMaximum = "---";
            }

            #endregion

            #region Interval

            // No records gives "---", one distinct interval gives its formatted value, and several
            // are joined with " / ". For example, [60, 300] gives "formatted 60 / formatted 300".
            if (pIntervalList.Count == 0)
            {
                MeasureInterval = "---";
            }
            else if (pIntervalList.Count == 1)
            {
                IntervalValueConverter _interval_converter = new IntervalValueConverter();

                MeasureInterval = (string)_interval_converter.Convert(pIntervalList[0], typeof(string), null, null);
            }
            else
            {
                IntervalValueConverter _interval_converter = new IntervalValueConverter();
                StringBuilder _sb = new StringBuilder();

                foreach (uint _i in pIntervalList)
                {
                    if (_sb.Length > 0)
                    {
                        _sb.Append(" / ");
                    }
                    _sb.Append((string)_interval_converter.Convert(_i, typeof(string), null, null));
                }

                MeasureInterval = _sb.ToString();
            }

            #endregion

            #region Measure Name

            // Distinct measurement names are shown the same way: a single name as is, several
            // joined with " / ".
            if (pMeasurementNameList.Count == 0)
            {
                MesurementName = "---";
            }
            else if (pMeasurementNameList.Count == 1)
            {
                MesurementName = pMeasurementNameList[0];
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                foreach (string name in pMeasurementNameList)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" / ");
                    }
                    sb.Append(name);
                }

                MesurementName = sb.ToString();
            }

            #endregion

            #region Measure Count

            // A single distinct count is shown as its decimal string; several are joined with " /
            // ".
            if (pMeasurementCountList.Count == 0)
            {
                MeasurementCount = "---";
            }
            else if (pMeasurementCountList.Count == 1)
            {
                MeasurementCount = System.Convert.ToString(pMeasurementCountList[0]);
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                foreach (uint i in pMeasurementCountList)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" / ");
                    }
                    sb.Append(i);
                }

                MeasurementCount = sb.ToString();
            }

            #endregion

            #region Pulse Sum

            // One entry is shown per record whose pulse line was added, in record order; with
            // none, the text is "---".
            if (PulseCList.Count == 0)
            {
                PulseSum = "---";
            }
            else if (PulseCList.Count == 1)
            {
                // store only one datacount
                PulseSum = System.Convert.ToString(PulseCList[0]);
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                foreach (uint i in PulseCList)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" / ");
                   }
                    sb.Append(i);
                }

                PulseSum = sb.ToString();
            }

            #endregion

            #endregion

            // The two flags are always opposite; with no records, the chart counts as HyDatLog
            // because pHyDatLogChart is never cleared.
            IsHyDatLogChart = pHyDatLogChart;
            IsPreDatLogChart = !IsHyDatLogChart;

            // Cleared after the range fields have been recomputed by this compile.
            pInvalidateYAxisRange = false;
        }

        /// <summary>
        /// Resets the line brushes.
        /// </summary>
        private void ResetLineBrushes()
        {
            // Zeroes the brush index of all six series, so the next brush taken for each series is
            // the first in its array.
            pPreasureLineBrushes_Index = 0;
            pTemperatureLineBrushes_Index = 0;
            pPulseLineBrushes_Index = 0;
            pFlowLineBrushes_Index = 0;
            pTurbidityLineBrushes_Index = 0;
            pConductivityLineBrushes_Index = 0;
        }

        /// <summary>
        /// Gets the next Preasure line brush.
        /// </summary>
        /// <returns>The next preasure line brush.</returns>
        private System.Windows.Media.Brush GetNextPreasureLineBrush()
        {
            // Returns the brush at the current index, then advances the index and wraps it to 0 at
            // the array end. With three brushes, successive calls return indexes 0, 1, 2, 0.
            System.Windows.Media.Brush brush = pPreasureLineBrushes[pPreasureLineBrushes_Index];
            pPreasureLineBrushes_Index++;
            if (pPreasureLineBrushes_Index >= pPreasureLineBrushes.Length)
            {
                pPreasureLineBrushes_Index = 0;
            }

            return brush;
        }
        #endregion

    }
}
