/*
 * Compiles the live measurement list into chart lines and summary texts for the real-time view of
 * the LineChart grid. CompileRealTimeData resets the chart state, walks RealTimeDataSource once,
 * and sorts each value by measurement type into per-quantity point lists while tracking time and
 * value extremes. It then registers a single record-line state under a fixed id and adds one
 * LineChartData per non-empty quantity. Finally it formats the extremes, count and pulse sum into
 * display strings. ToBar and ToCubicMeterPerHour turn display-unit values back into the units the
 * value converters format. StartTimeDrageAndDrop packs one sampled point into a text drag payload.
 */
using TELTAVIO.Devices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace TELTAVIO.Gui
{
	/// <summary>
	/// Interaktionslogik für LineChart.xaml
	/// </summary>
	public partial class LineChart : Grid
	{
		/// <summary>
		/// Must run on the UI thread's LineChart instance, because it overwrites shared chart
		/// fields (extremes, start/stop, LineItems, record states) and relies on ClearCompiledData
		/// running before anything is added. The result is not returned but left in those fields
		/// and properties.
		/// </summary>
		private void CompileRealTimeData()
		{
			// Storage for the data compile
			LinkedList<Point> PreasurePoints = new LinkedList<Point>();
			// Each list collects one quantity as (milliseconds since the first measurement, value)
			// points in source order. The lists are handed to the line items as they are, so they
			// must not be reused after this method.
			LinkedList<Point> FlowPoints = new LinkedList<Point>();
			LinkedList<Point> TemperaturePoints = new LinkedList<Point>();
			LinkedList<Point> PulsePoints = new LinkedList<Point>();
			LinkedList<Point> TurbidityPoints = new LinkedList<Point>();
			LinkedList<Point> ConductivityPoints = new LinkedList<Point>();

			// Starts true and only a PreDatLogMeasurement sets it false, so an empty source counts
			// as HyDat and a source mixing both kinds counts as PreDat.
			bool IsHyDat = true;
			// Accumulates rounded pulse counts from PreDat measurements for the PulseSum text.
			UInt32 pulseSum = 0;

			RecordLineState recordLineState = null;

			// Fixed id 4294967294 (UInt32.MaxValue minus one) shared by every real-time line. It
			// is also the key of the real-time entry in RecordLineEnabledStates.
			UInt32 recordId = UInt32.MaxValue-1;
			// Default caption from the language resources; replaced by the first row's
			// MesurementName when RecordSource has rows.
			string recordName = TELTAVIO.Gui.Utils.LanguageManager["Header_RealTimeMeasureControl"];
			uint? recordInterval = null;
			// Cleared so the first measurement in the loop becomes the time origin for all x
			// values.
			this.pRTM_StartTime = null;


			// make sure there are no old values
			this.ClearCompiledData();

			// Initialize some values
			if ((this.RecordSource != null) && (this.RecordSource.Rows.Count > 0))
			{
				// Only the first row is read. The casts below throw InvalidCastException if
				// MesurementName is not a string or Interval is not a boxed uint, for example
				// DBNull.
				DataRow row = this.RecordSource.Rows[0];

				recordName = (string)row["MesurementName"];
				this.SmallestInterval = (uint)row["Interval"];
			}
			else
			{
				// Without a record source the smallest interval falls back to 1000.
				this.SmallestInterval = 1000;
			}

			// Start/stop time and the pressure, flow, turbidity and conductivity extremes are
			// nulled so the first value seen in the loop initialises each of them.
			this.SmallestStartTime = null;
			this.GreatestStopTime = null;
			this.SmallestPreasure = null;
			this.GreatestPreasure = null;
			this.SmallestFlow = null;
			this.GreatestFlow = null;
			this.SmallestTurbidity = null;
			this.GreatestTurbidity = null;
			this.SmallestConductivity = null;
			this.GreatestConductivity = null;

			// Iterate entiere data source
			foreach (Devices.DataLoggerMeasurement measurement in this.RealTimeDataSource)
			{
				// Initialize DateTime
				if (!this.pRTM_StartTime.HasValue)
				{
					// The origin is the first measurement's stamp, not the smallest one, so
					// out-of-order stamps give negative x values. Example: origin 10:00:00.000,
					// stamp 10:00:02.500 gives x = 2500.
					this.pRTM_StartTime = Devices.TELTAVIODateTime.ConvertToDateTime(measurement.Stamp);
				}

				// The stamp is converted again for every measurement, including the first, whose
				// diff is therefore zero.
				DateTime stamp = Devices.TELTAVIODateTime.ConvertToDateTime(measurement.Stamp);
				TimeSpan diff = stamp - pRTM_StartTime.Value;

				// Set SmallestStartTime value
				if (!this.SmallestStartTime.HasValue)
				{
					// initialization
					this.SmallestStartTime = stamp;
				}
				else if (stamp < this.SmallestStartTime)
				{
					// Earlier stamp found; the summary start time follows the true minimum even
					// when the list is unordered.
					this.SmallestStartTime = stamp;
				}

				// Set GreatestStopTime value
				if (!this.GreatestStopTime.HasValue)
				{
					// initialization
					this.GreatestStopTime = stamp;
				}
				else if (stamp > this.GreatestStopTime)
				{
					// Later stamp found; becomes the summary stop time.
					this.GreatestStopTime = stamp;
				}

				// Let's look what kind of data we have
				if (measurement is HyDatLogV2Measurement)
				{
					// The type tests are tried in order and the first match wins, so each
					// measurement is compiled by exactly one branch. HyDat V2 is the only branch
					// that yields turbidity and conductivity.
					HyDatLogV2Measurement hydatv2Measurement = (HyDatLogV2Measurement)measurement;

					#region Preasure
					// Preasure Compiling
					if (hydatv2Measurement.Preasure != null)
					{
						// The raw value is treated as bar. Only the MilliBar setting converts it;
						// any other unit keeps the value, so points and extremes are in the
						// display unit.
						double preasure = Convert.ToDouble(hydatv2Measurement.Preasure);
						switch (PreasureValueConverter.Unit)
						{
							case PreasureUnit.MilliBar:
								preasure = PreasureValueConverter.ConvertBarToMilliBar(preasure);
								break;
						}
						// Points and extremes use the same converted value, so axis scaling and
						// summary agree.
						PreasurePoints.AddLast(new Point(diff.TotalMilliseconds, preasure));

						// Minimal value
						if (!this.SmallestPreasure.HasValue)
						{
							// Initialisation
							this.SmallestPreasure = preasure;
						}
						else if (preasure < this.SmallestPreasure.Value)
						{
							// New minimum in display units; ToBar undoes the unit change when the
							// summary is formatted.
							this.SmallestPreasure = preasure;
						}

						// Maximal Wert
						if (!this.GreatestPreasure.HasValue)
						{
							// Initialisation
							this.GreatestPreasure = preasure;
						}
						else if (preasure > this.GreatestPreasure.Value)
						{
							// New maximum in display units.
							this.GreatestPreasure = preasure;
						}
					}
					#endregion

					#region Flow
					// Flow Compiling
					if (hydatv2Measurement.Flow != null)
					{
						double flow = Convert.ToDouble(hydatv2Measurement.Flow);
						// Points and extremes hold whatever ConvertFlowForChart returns. The
						// summary later passes them through ToCubicMeterPerHour, so both must
						// agree on FlowValueConverter.Unit.
						flow = ConvertFlowForChart(flow);
						FlowPoints.AddLast(new Point(diff.TotalMilliseconds, flow));

						// Minimal value
						if (!this.SmallestFlow.HasValue)
						{
							// Initialisation
							this.SmallestFlow = flow;
						}
						else if (flow < this.SmallestFlow.Value)
						{
							// New flow minimum in chart units.
							this.SmallestFlow = flow;
						}

						// Maximal Wert
						if (!this.GreatestFlow.HasValue)
						{
							// Initialisation
							this.GreatestFlow = flow;
						}
						else if (flow > this.GreatestFlow.Value)
						{
							// New flow maximum in chart units.
							this.GreatestFlow = flow;
						}
					}
					#endregion

					#region Turbidity
					// Turbidity Compiling
					if (hydatv2Measurement.Turbidity != null)
					{
						// Turbidity is plotted and summarised without unit conversion.
						double turb = Convert.ToDouble(hydatv2Measurement.Turbidity);
						TurbidityPoints.AddLast(new Point(diff.TotalMilliseconds, turb));

						// Minimal value
						if (!this.SmallestTurbidity.HasValue)
						{
							// Initialisation
							this.SmallestTurbidity = turb;
						}
						else if (turb < this.SmallestTurbidity.Value)
						{
							this.SmallestTurbidity = turb;
						}

						// Maximal Wert
						if (!this.GreatestTurbidity.HasValue)
						{
							// Initialisation
							this.GreatestTurbidity = turb;
						}
						else if (turb > this.GreatestTurbidity.Value)
						{
							this.GreatestTurbidity = turb;
						}
					}
					#endregion

					#region Conductivity
					// Conductivity Compiling
					if (hydatv2Measurement.Conductivity != null)
					{
						// Conductivity is plotted and summarised without unit conversion.
						double cond = Convert.ToDouble(hydatv2Measurement.Conductivity);
						ConductivityPoints.AddLast(new Point(diff.TotalMilliseconds, cond));

						// Minimal value
						if (!this.SmallestConductivity.HasValue)
						{
							// Initialisation
							this.SmallestConductivity = cond;
						}
						else if (cond < this.SmallestConductivity.Value)
						{
							this.SmallestConductivity = cond;
						}

						// Maximal Wert
						if (!this.GreatestConductivity.HasValue)
						{
							// Initialisation
							this.GreatestConductivity = cond;
						}
						else if (cond > this.GreatestConductivity.Value)
						{
							this.GreatestConductivity = cond;
						}
					}
					#endregion
				}
				else if (measurement is HyDatLogMeasurement)
				{
					// The older HyDat record carries only pressure and flow, handled exactly as in
					// the V2 branch.
					HyDatLogMeasurement hydatMeasurement = (HyDatLogMeasurement)measurement;

					#region Preasure
					// Preasure Compiling
					if (hydatMeasurement.Preasure != null)
					{
						double preasure = Convert.ToDouble(hydatMeasurement.Preasure);
						switch (PreasureValueConverter.Unit)
						{
							case PreasureUnit.MilliBar:
								preasure = PreasureValueConverter.ConvertBarToMilliBar(preasure);
								break;
						}
						PreasurePoints.AddLast(new Point(diff.TotalMilliseconds, preasure));

						// Minimal value
						if (!this.SmallestPreasure.HasValue)
						{
							// Initialisation
							this.SmallestPreasure = preasure;
						}
						else if (preasure < this.SmallestPreasure.Value)
						{
							this.SmallestPreasure = preasure;
						}

						// Maximal Wert
						if (!this.GreatestPreasure.HasValue)
						{
							// Initialisation
							this.GreatestPreasure = preasure;
						}
						else if (preasure > this.GreatestPreasure.Value)
						{
							this.GreatestPreasure = preasure;
						}
					}
					#endregion

					#region Flow
					// Flow Compiling
					if (hydatMeasurement.Flow != null)
					{
						double flow = Convert.ToDouble(hydatMeasurement.Flow);
						flow = ConvertFlowForChart(flow);
						FlowPoints.AddLast(new Point(diff.TotalMilliseconds, flow));

						// Minimal value
						if (!this.SmallestFlow.HasValue)
						{
							// Initialisation
							this.SmallestFlow = flow;
						}
						else if (flow < this.SmallestFlow.Value)
						{
							this.SmallestFlow = flow;
						}

						// Maximal Wert
						if (!this.GreatestFlow.HasValue)
						{
							// Initialisation
							this.GreatestFlow = flow;
						}
						else if (flow > this.GreatestFlow.Value)
						{
							this.GreatestFlow = flow;
						}
					}
					#endregion
				}
				else if (measurement is PreDatLogMeasurement)
				{
					PreDatLogMeasurement preMeasurement = (PreDatLogMeasurement)measurement;
					// One PreDat measurement is enough to switch the whole chart to PreDat mode.
					IsHyDat = false;

					#region Preasure
					// Preasure Compiling
					if (preMeasurement.Preasure != null)
					{
						double preasure = Convert.ToDouble(preMeasurement.Preasure);
						switch (PreasureValueConverter.Unit)
						{
							case PreasureUnit.MilliBar:
								preasure = PreasureValueConverter.ConvertBarToMilliBar(preasure);
								break;
						}
						PreasurePoints.AddLast(new Point(diff.TotalMilliseconds, preasure));

						// Minimal value
						if (!this.SmallestPreasure.HasValue)
						{
							// Initialisation
							this.SmallestPreasure = preasure;
						}
						else if (preasure < this.SmallestPreasure.Value)
						{
							this.SmallestPreasure = preasure;
						}

						// Maximal Wert
						if (!this.GreatestPreasure.HasValue)
						{
							// Initialisation
							this.GreatestPreasure = preasure;
						}
						else if (preasure > this.GreatestPreasure.Value)
						{
							this.GreatestPreasure = preasure;
						}
					}
					#endregion

					#region Temperature
					// Temperature Compiling
					if (preMeasurement.Temperature != null)
					{
						// Temperature is plotted and summarised without unit conversion.
						double temperatur = Convert.ToDouble(preMeasurement.Temperature);
						TemperaturePoints.AddLast(new Point(diff.TotalMilliseconds, temperatur));

						// Minimal value
						if (!this.SmallestTemperature.HasValue)
						{
							// Initialisation
							this.SmallestTemperature = temperatur;
						}
						else if (temperatur < this.SmallestTemperature.Value)
						{
							this.SmallestTemperature = temperatur;
						}

						// Maximal Wert
						if (!this.GreatestTemperature.HasValue)
						{
							// Initialisation
							this.GreatestTemperature = temperatur;
						}
						else if (temperatur > this.GreatestTemperature.Value)
						{
							this.GreatestTemperature = temperatur;
						}
					}
					#endregion

					#region Pulse
					// Pulse Compiling
					if (preMeasurement.Pulse != null)
					{
						double pulse = Convert.ToDouble(preMeasurement.Pulse);
						// Convert.ToUInt32 rounds to the nearest integer, ties to even, so 2.5
						// adds 2 and 3.5 adds 4. A negative pulse value throws OverflowException
						// here.
						pulseSum += Convert.ToUInt32(pulse);
						PulsePoints.AddLast(new Point(diff.TotalMilliseconds, pulse));

						// Minimal value
						if (!this.SmallestPulse.HasValue)
						{
							// Initialisation
							this.SmallestPulse = pulse;
						}
						else if (pulse < this.SmallestPulse.Value)
						{
							this.SmallestPulse = pulse;
						}

						// Maximal Wert
						if (!this.GreatestPulse.HasValue)
						{
							// Initialisation
							this.GreatestPulse = pulse;
						}
						else if (pulse > this.GreatestPulse.Value)
						{
							this.GreatestPulse = pulse;
						}
					}
					#endregion
				}
			}

			// Any earlier state under the real-time id is removed first so the Add below never
			// meets an existing key. The fresh state enables all six lines again, dropping any
			// earlier per-line choice.
			if (RecordLineEnabledStates.ContainsKey(recordId))
			{
				RecordLineEnabledStates.Remove(recordId);
			}

			recordLineState = new RecordLineState(recordId, true, true, true, true, true, true);
			RecordLineEnabledStates.Add(recordId, recordLineState);

			// A line is added only when its flag is set and it has points. The order pressure,
			// temperature, pulse, flow, turbidity, conductivity fixes the order in LineItems. Each
			// GetNext*Brush is called only for lines actually added.
			if ((recordLineState.IsPreasureEnabled) && (PreasurePoints.Count != 0))
			{
				Chart.LineChartData lineItem = new Chart.LineChartData();
				lineItem.RecordID = recordId;
				lineItem.LineType = Chart.LineChartType.Preasure;
				// The list itself becomes the line's data; it is not copied.
				lineItem.Points = PreasurePoints;
				lineItem.Name = recordName;
				lineItem.Color = this.GetNextPreasureLineBrush();
				LineItems.Add(lineItem);
			}

			if ((recordLineState.IsTemperatureEnabled) && (TemperaturePoints.Count != 0))
			{
				Chart.LineChartData lineItem = new Chart.LineChartData();
				lineItem.RecordID = recordId;
				lineItem.LineType = Chart.LineChartType.Temperature;
				lineItem.Points = TemperaturePoints;
				lineItem.Name = recordName;
				lineItem.Color = this.GetNextTemperatureLineBrush();
				LineItems.Add(lineItem);
			}

			if ((recordLineState.IsPulseEnabled) && (PulsePoints.Count != 0))
			{
				Chart.LineChartData lineItem = new Chart.LineChartData();
				lineItem.RecordID = recordId;
				lineItem.LineType = Chart.LineChartType.Pulse;
				lineItem.Points = PulsePoints;
				lineItem.Name = recordName;
				lineItem.Color = this.GetNextPulseLineBrush();
				LineItems.Add(lineItem);
			}

			if ((recordLineState.IsFlowEnabled) && (FlowPoints.Count != 0))
			{
				Chart.LineChartData lineItem = new Chart.LineChartData();
				lineItem.RecordID = recordId;
				lineItem.LineType = Chart.LineChartType.Flow;
				lineItem.Points = FlowPoints;
				lineItem.Name = recordName;
				lineItem.Color = this.GetNextFlowLineBrush();
				LineItems.Add(lineItem);
			}

			if ((recordLineState.IsTurbidityEnabled) && (TurbidityPoints.Count != 0))
			{
				Chart.LineChartData lineItem = new Chart.LineChartData();
				lineItem.RecordID = recordId;
				lineItem.LineType = Chart.LineChartType.Turbidity;
				lineItem.Points = TurbidityPoints;
				lineItem.Name = recordName;
				lineItem.Color = this.GetNextTurbidityLineBrush();
				LineItems.Add(lineItem);
			}

			if ((recordLineState.IsConductivityEnabled) && (ConductivityPoints.Count != 0))
			{
				Chart.LineChartData lineItem = new Chart.LineChartData();
				lineItem.RecordID = recordId;
				lineItem.LineType = Chart.LineChartType.Conductivity;
				lineItem.Points = ConductivityPoints;
				lineItem.Name = recordName;
				lineItem.Color = this.GetNextConductivityLineBrush();
				LineItems.Add(lineItem);
			}

			// Value Converters for compiled measurements 
			PreasureValueConverter preasureConverter = new PreasureValueConverter();
			TemperatureValueConverter temperatureConverter = new TemperatureValueConverter();
			FlowValueConverter flowConveter = new FlowValueConverter();
			TurbidityValueConverter turbidityConveter = new TurbidityValueConverter();
			ConductivityValueConverter conductivityConveter = new ConductivityValueConverter();


			// Write all compiled values
			if ((this.SmallestStartTime != null) && (this.GreatestStopTime != null))
			{
				this.MeasureStartTime = this.SmallestStartTime.Value;
				this.MeasureStopTime = this.GreatestStopTime.Value;
			}

			#region Preasure Compiled Values
			// Greatest Preasure value
			if (this.GreatestPreasure != null)
			{
				// The maximum is in display units, so ToBar brings it back to bar before
				// formatting, undoing the conversion done in the loop.
				this.PreasureMaximum = (string)preasureConverter.Convert((ToBar(this.GreatestPreasure.Value)), typeof(string), null, null);
			}
			else
			{
				// "---" marks a quantity that had no values, here and in the branches below.
				this.PreasureMaximum = "---";
			}

			// Smallest Preasure value
			if (this.SmallestPreasure != null)
			{
				this.PreasureMinimum = (string)preasureConverter.Convert((ToBar(this.SmallestPreasure.Value)), typeof(string), null, null);
			}
			else
			{
				this.PreasureMinimum = "---";
			}

			// Preasure Difrence
			if ((this.GreatestPreasure != null) && (this.SmallestPreasure != null))
			{
				// The span is taken in display units and converted once. With bar as the unit, 2.4
				// minus 1.8 gives 0.6 formatted directly.
				this.PreasureDiff = (string)preasureConverter.Convert((ToBar(this.GreatestPreasure.Value - this.SmallestPreasure.Value)), typeof(string), null, null);
			}
			else
			{
				this.PreasureDiff = "---";
			}
			#endregion

			#region Temperature Compiled Values
			// Smallest Temperature value
			if (this.SmallestTemperature != null)
			{
				// Temperature extremes are formatted as stored, since the loop applied no unit
				// change.
				this.TemperatureMinimum = (string)temperatureConverter.Convert((this.SmallestTemperature.Value), typeof(string), null, null);
			}
			else
			{
				this.TemperatureMinimum = "---";
			}

			// Greatest Temperature value
			if (this.GreatestTemperature != null)
			{
				this.TemperatureMaximum = (string)temperatureConverter.Convert((this.GreatestTemperature.Value), typeof(string), null, null);
			}
			else
			{
				this.TemperatureMaximum = "---";
			}
			#endregion

			#region Flow
			// Smallest Flow value
			if (this.SmallestFlow != null)
			{
				// Flow extremes are turned into cubic metres per hour before formatting, matching
				// the unit the converter is given.
				this.FlowMinimum = (string)flowConveter.Convert((ToCubicMeterPerHour(this.SmallestFlow.Value)), typeof(string), null, null);
			}
			else
			{
				this.FlowMinimum = "---";
			}

			// Greatest Flow value
			if (this.GreatestFlow != null)
			{
				this.FlowMaximum = (string)flowConveter.Convert((ToCubicMeterPerHour(this.GreatestFlow.Value)), typeof(string), null, null);
			}
			else
			{
				this.FlowMaximum = "---";
			}
			#endregion

			#region Turbidity
			// Smallest Turbidity value
			if (this.SmallestTurbidity != null)
			{
				// Turbidity extremes are formatted as stored.
				this.TurbidityMinimum = (string)turbidityConveter.Convert((this.SmallestTurbidity.Value), typeof(string), null, null);
			}
			else
			{
				this.TurbidityMinimum = "---";
			}

			// Greatest Turbidity value
			if (this.GreatestTurbidity != null)
			{
				this.TurbidityMaximum = (string)turbidityConveter.Convert((this.GreatestTurbidity.Value), typeof(string), null, null);
			}
			else
			{
				this.TurbidityMaximum = "---";
			}
			#endregion

			#region Conductivity
			// Smallest Conductivity value
			if (this.SmallestConductivity != null)
			{
				// Conductivity extremes are formatted as stored.
				this.ConductivityMinimum = (string)conductivityConveter.Convert((this.SmallestConductivity.Value), typeof(string), null, null);
			}
			else
			{
				this.ConductivityMinimum = "---";
			}

			// Greatest Conductivity value
			if (this.GreatestConductivity != null)
			{
				this.ConductivityMaximum = (string)conductivityConveter.Convert((this.GreatestConductivity.Value), typeof(string), null, null);
			}
			else
			{
				this.ConductivityMaximum = "---";
			}
			#endregion

			#region Interval
			// Measurement interval
			if (recordInterval == null)
			{
				// recordInterval is never set in this method, so this branch is the one taken.
				this.MeasureInterval = "---";
			}
			else
			{
				IntervalValueConverter intervalConverter = new IntervalValueConverter();
				this.MeasureInterval = (string)intervalConverter.Convert(recordInterval.Value, typeof(string), null, null);
			}
			#endregion

			#region Measurements Count
			this.MesurementName = recordName;
			// Counts every measurement in the source, including ones of other types or with all
			// values null that added no points.
			this.MeasurementCount = Convert.ToString(this.RealTimeDataSource.Count);
			// "---" appears only when no pulse point exists. A sum of zero from real zero pulses
			// is still shown as 0.
			if (PulsePoints.Count == 0)
			{
				this.PulseSum = "---";
			}
			else
			{
				this.PulseSum = Convert.ToString(pulseSum);
			}
			#endregion

			// is this HyDat or PreDat
			this.IsHyDatLogChart = IsHyDat;
			// Derived from the property just set, so the two flags stay mutually exclusive as long
			// as that property returns the stored value.
			this.IsPreDatLogChart = !IsHyDatLogChart;
		}

		/// <summary>
		/// Inverse of the loop's pressure switch: only MilliBar is converted back. Any other unit
		/// is returned unchanged as already in bar.
		/// </summary>
		private static double ToBar(double preasure)
		{
			return PreasureValueConverter.Unit == PreasureUnit.MilliBar ? PreasureValueConverter.ConvertMilliBarToBar(preasure) : preasure;
		}

		/// <summary>
		/// Turns a flow in the configured unit into cubic metres per hour for the summary
		/// converter. Litres per second and per minute are converted; any other unit is returned as
		/// is.
		/// </summary>
		private static double ToCubicMeterPerHour(double flow)
		{
			switch (FlowValueConverter.Unit)
			{
				case FlowUnit.LiterPerSecond:
					return FlowValueConverter.ConvertLiterPerSecondToCubicMeterPerHour(flow);
				case FlowUnit.LiterPerMinute:
					return FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(flow);
				default:
					return flow;
			}
		}

		#region Time Drage and Drop
		/// <summary>
		/// The flag is backed by the field pIsTimeDrageAndDropEnabled. It can only be switched on
		/// from outside, through EnabledTimeDrageAndDrop.
		/// </summary>
		public bool IsTimeDrageAndDropEnabled
		{
			get { return this.pIsTimeDrageAndDropEnabled; }
			private set { this.pIsTimeDrageAndDropEnabled = value; }
		}

		public void EnabledTimeDrageAndDrop()
		{
			// Goes through the private setter; nothing in this file sets the flag back to false.
			this.IsTimeDrageAndDropEnabled = true;
		}

		/// <summary>
		/// Builds a text payload with one "Name=value" line per quantity, CRLF-terminated and
		/// always starting with DateTime. Null quantities are left out. Example: pressure 2.5 and
		/// everything else null gives "DateTime=…\r\nPressure=2.5\r\n".
		/// </summary>
		private void StartTimeDrageAndDrop(DateTime dt, double? pressure, double? flow, double? temperature, double? pulse, double? turbidity, double? conductivity)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// AppendFormat uses the current culture, so date and decimal formats in the payload
			// follow the user's regional settings.
			sb.AppendFormat("DateTime={0}\r\n", dt);
			if (pressure != null) { sb.AppendFormat("Pressure={0}\r\n", pressure.Value); }
			if (flow != null) { sb.AppendFormat("Flow={0}\r\n", flow.Value); }
			if (temperature != null) { sb.AppendFormat("Temperature={0}\r\n", temperature.Value); }
			if (pulse != null) { sb.AppendFormat("Pulse={0}\r\n", pulse.Value); }
			if (turbidity != null) { sb.AppendFormat("Turbidity={0}\r\n", turbidity.Value); }
			if (conductivity != null) { sb.AppendFormat("Conductivity={0}\r\n", conductivity.Value); }

			// The payload is offered only as plain text, so drop targets receive the key/value
			// lines as a string.
			DataObject dataObj = new DataObject(DataFormats.Text.ToString(), sb.ToString());
			// DoDragDrop blocks until the drag ends and allows only a copy, so the debug output
			// below runs after the drop or cancel.
			DragDrop.DoDragDrop(this, dataObj, DragDropEffects.Copy);

			// Output for Debug
			System.Diagnostics.Debug.WriteLine("Drag Value:");
			// Unlike the payload, every quantity is written to the debug output; null values print
			// as an empty string after the label.
			System.Diagnostics.Debug.WriteLine(string.Format("Datum/Zeit: {0}", dt));
			System.Diagnostics.Debug.WriteLine(string.Format("Druck: {0}", pressure));
			System.Diagnostics.Debug.WriteLine(string.Format("Durchfluß: {0}", flow));
			System.Diagnostics.Debug.WriteLine(string.Format("Temperatur: {0}", temperature));
			System.Diagnostics.Debug.WriteLine(string.Format("Impulse: {0}", pulse));
			System.Diagnostics.Debug.WriteLine(string.Format("Trübung: {0}", turbidity));
			System.Diagnostics.Debug.WriteLine(string.Format("Leitfähigkeit: {0}", conductivity));

		}
		#endregion


	}
}
