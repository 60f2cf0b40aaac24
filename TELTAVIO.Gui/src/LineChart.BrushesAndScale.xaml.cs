/*
 * Provides LineChart with rotating line colours for each measurement type, rounding helpers, and
 * the Y-axis range calculation. RefreshYAxis scans each line's points inside the current X window
 * and stores the smallest and greatest Y value for each type in shared nullable fields. It then
 * clears the Y-range invalidation flag. CalculateAutoAxisRange turns a smallest/greatest pair into
 * rounded axis limits plus major and minor step counts, using ConvertToScale for the rounding.
 * Each brush getter keeps its own index field between calls, so colours cycle in order across
 * successive lines of the same type.
 */
#undef TRACE

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Data;

using System.Windows.Media.Animation;
using TELTAVIO.Gui.Chart;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Interaction logic for LineChart.xaml
    /// </summary>
    public partial class LineChart : Grid
    {
        #region Color

        /// <summary>
        /// Hands out brushes from pTemperatureLineBrushes in round-robin order. It returns the
        /// brush at the stored index, then advances the index and wraps it to 0 after the last
        /// entry, so with three brushes successive calls give entries 0, 1, 2, 0. An empty array
        /// makes the first read throw.
        /// </summary>
        private Brush GetNextTemperatureLineBrush()
        {
            Brush result = pTemperatureLineBrushes[pTemperatureLineBrushes_Index];
            pTemperatureLineBrushes_Index++;
            if (pTemperatureLineBrushes_Index >= pTemperatureLineBrushes.Length)
            {
                pTemperatureLineBrushes_Index = 0;
            }
            return result;
        }

        /// <summary>
        /// Same rotation as the temperature getter, over pPulseLineBrushes with its own index, so
        /// pulse colours cycle independently of other types.
        /// </summary>
        private Brush GetNextPulseLineBrush()
        {
            Brush result = pPulseLineBrushes[pPulseLineBrushes_Index];
            pPulseLineBrushes_Index++;
            if (pPulseLineBrushes_Index >= pPulseLineBrushes.Length)
            {
                pPulseLineBrushes_Index = 0;
            }
            return result;
        }

        /// <summary>
        /// Same rotation over pFlowLineBrushes, using its own persistent index.
        /// </summary>
        private Brush GetNextFlowLineBrush()
        {
            Brush result = pFlowLineBrushes[pFlowLineBrushes_Index];
            pFlowLineBrushes_Index++;
            if (pFlowLineBrushes_Index >= pFlowLineBrushes.Length)
            {
                pFlowLineBrushes_Index = 0;
            }
            return result;
        }

        /// <summary>
        /// Same rotation over pTurbidityLineBrushes, using its own persistent index.
        /// </summary>
        private Brush GetNextTurbidityLineBrush()
        {
            Brush result = pTurbidityLineBrushes[pTurbidityLineBrushes_Index];
            pTurbidityLineBrushes_Index++;
            if (pTurbidityLineBrushes_Index >= pTurbidityLineBrushes.Length)
            {
                pTurbidityLineBrushes_Index = 0;
            }
            return result;
        }

        /// <summary>
        /// Same rotation over pConductivityLineBrushes, using its own persistent index.
        /// </summary>
        private Brush GetNextConductivityLineBrush()
        {
            Brush result = pConductivityLineBrushes[pConductivityLineBrushes_Index];
            pConductivityLineBrushes_Index++;
            if (pConductivityLineBrushes_Index >= pConductivityLineBrushes.Length)
            {
                pConductivityLineBrushes_Index = 0;
            }
            return result;
        }

        #endregion

        #region ZomeScaleFunctions
        /// <summary>
        /// For positive values, tries powers of ten from 100000000000 downward and returns the
        /// first one the value reaches. For example, 4560 gives 1000, and 0.05 gives 0.01 because
        /// the loop keeps going into fractions. Negative values start at 10000 and return the
        /// negated power, so -345 gives -100 and anything at or below -10000 gives -10000. Zero
        /// returns 1.
        /// </summary>
        private static double GetWholeNumber(double value)
        {
            if (value > 0)
            {
                double counter;
                double exp = 100000000000;
                do
                {
                    counter = (value / exp);
                    if (counter >= 1)
                    {
                        return exp;
                    }
                    // The loop ends only when repeated division underflows exp to 0, so a value
                    // smaller than every reachable power ends at the final return of 1.
                    exp /= 10;
                } while (exp > 0);
            }
            else
            {
                if (value < 0)
                {
                    double counter;
                    double exp = 10000;
                    do
                    {
                        counter = -value / exp;
                        if (counter >= 1)
                        {
                            return -exp;
                        }
                        exp /= 10;
                    } while (exp > 0);
                }
            }

            return 1;
        }

        /// <summary>
        /// Rounds v to a coarser value for use as an axis limit and always writes the adjusted v to
        /// result. Positive tiers mostly round down, except the 0.1 to 100 range, which steps up.
        /// Zero and tiny values are shifted up by one.
        /// </summary>
        private static void ConvertToScale(double v, out double result)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            result = double.NaN;
            if (v >= 0.0)
            {
                // Each tier of 100 or more floors to a tenth of its tier size: 123456 gives
                // 120000, 12345 gives 12000, 1234 gives 1200 and 123 gives 120.
                if (v >= 100000.0)
                {
                    v = v / 10000;
                    v = System.Math.Floor(v);


                    v *= 10000;
                }
                else
                    if (v >= 10000.0)
                    {
                        v /= 1000.0;
                        v = System.Math.Floor(v);
                        v *= 1000;
                    }
                    else
                        if (v >= 1000.0)
                        {
                            v /= 100.0;
                            v = System.Math.Floor(v);
                            v *= 100;
                        }
                        else
                            if (v >= 100.0)
                            {
                                v /= 10.0;
                                v = System.Math.Floor(v);
                                v *= 10;
                            }
                            else
                                if (v >= 1.0)
                                {
                                    // Values from 1 up to 100 always move up to the next whole
                                    // number, even whole ones: 5.3 gives 6 and 7 gives 8.
                                    v = System.Math.Floor(v) + 1;
                                }
                                else
                                    if (v >= 0.1)
                                    {
                                        v *= 10;
                                        // Rounds up to the next tenth: 0.45 becomes 4.5, floors to
                                        // 4, adds 1 to get 5, and returns 0.5. Exactly 0.1 gives
                                        // 0.2.
                                        v = System.Math.Floor(v)+1;
                                        v /= 10;
                                    }
                                    else
                                        if (v >= 0.01)
                                        {
                                            v *= 100;
                                            // Floors to hundredths, so 0.0567 gives 0.05.
                                            v = System.Math.Floor(v);
                                            v /= 100;
                                        }
                                        else
                                        {
                                            // Values below 0.01, zero included, are shifted up by
                                            // one: 0 gives 1 and 0.005 gives 1.005.
                                            v += 1;
                                        }
            }
            else
            {
                // Negative values are rounded away from zero. -12345 gives -13000, and -2.5
                // gives -3 after the -1. Values between -1 and 0 have 1
                // subtracted: -0.5 gives -1.5.
                if (v <= -10000.0)
                {
                    v /= 1000.0;
                    v = System.Math.Floor(v);
                    v *= 1000;
                }
                else
                    if (v <= -1000.0)
                    {
                        v /= 100.0;
                        v = System.Math.Floor(v);
                        v *= 100;
                    }
                    else
                        if (v <= -100.0)
                        {
                            // Flooring to tens leaves -150 unchanged, while -155 becomes -15.5,
                            // floors to -16, and gives -160.
                            v /= 10.0;
                            v = System.Math.Floor(v);
                            v *= 10;
                        }
                        else
                            if (v <= -1.0)
                            {
                                // Ceiling minus one also moves whole numbers, so -3 gives -4.
                                // Every negative branch therefore yields a value at or below v.
                                v = System.Math.Ceiling(v) - 1;
                            }
                            else
                            {
                                v -= 1;
                            }
            }

            result = v;
        }

        /// <summary>
        /// Sets the axis Minimum, Maximum and step counts from the data extremes, and writes the
        /// counts back through the ref parameters. The minor count is always twice the major count.
        /// downScalePosition starts at 10 and counts major steps; each widening of the range adds
        /// one step.
        /// </summary>
        private static void CalculateAutoAxisRange(ref ChartAxis axis, double smallestValue, double greatestValue, ref uint majorStepCount, ref uint minorStepCount)
        {

            double downScalePosition = 10;
            double s;
            // A flat series gets a fixed span with 10 major and 20 minor steps. Zero gives 0 to
            // 10, and any other value v gives v-5 to v+5, so 20 gives 15 to 25.
            if (smallestValue == greatestValue)
            {
                if (greatestValue == 0)
                {
                    axis.Minimum = 0;
                    axis.Maximum = 10;
                    majorStepCount = 10;
                    minorStepCount = (uint)(majorStepCount * 2);
                    axis.SetMajorAndMinorStep(majorStepCount, minorStepCount);
                }
                else
                {
                    axis.Minimum = smallestValue - 5;
                    axis.Maximum = smallestValue + 5;
                    majorStepCount = 10;
                    minorStepCount = (uint)(majorStepCount * 2);
                    axis.SetMajorAndMinorStep(majorStepCount, minorStepCount);

                }

            }
            else
            {
                double downScaleMin; ConvertToScale(smallestValue, out downScaleMin);
                double downScaleMax; ConvertToScale(greatestValue, out downScaleMax);

                // With a positive rounded maximum, the step s is a tenth of it, and min = max -
                // 10*s works out to 0. The rounded minimum is replaced and the range starts at
                // zero. For 3 and 47: max 48, s 4.8, giving an axis of 0 to 48 with 10 major
                // steps.
                if (downScaleMax > 0)
                {
                    s = Math.Abs(downScaleMax / downScalePosition);
                    downScaleMin = downScaleMax - downScalePosition * s;

                    // Steps below zero one s at a time until the minimum covers smallestValue. For
                    // -7 and 47 the minimum goes 0, -4.8, -9.6, giving -9.6 to 48 with 12 major
                    // and 24 minor steps.
                    while (downScaleMin > smallestValue)
                    {
                        downScaleMin -= s;
                        downScalePosition++;
                    }
                    // ConvertToScale floors large values, so the maximum can sit below
                    // greatestValue. For 0 and 12345: max 12000 and s 1200, so this loop raises
                    // max to 13200 with 11 major steps.
                    while (downScaleMax < greatestValue)
                    {
                        downScaleMax += s;
                        downScalePosition++;
                    }
                    axis.Minimum = downScaleMin;
                    axis.Maximum = downScaleMax;
                }
                else
                {
                    // With a rounded maximum at or below zero, the step is a tenth of the rounded
                    // minimum's magnitude, and max = min + 10*s works out to 0. For -47 and -3:
                    // min -48 and s 4.8, giving -48 to 0 with 10 steps. No loop widens the bottom,
                    // because ConvertToScale never returns more than its negative input.
                    s = Math.Abs(downScaleMin / downScalePosition);
                    downScaleMax = downScaleMin + downScalePosition * s;

                    while (downScaleMax < greatestValue)
                    {
                        downScaleMax += s;
                        downScalePosition++;
                    }
                    axis.Minimum = downScaleMin;
                    axis.Maximum = downScaleMax;
                }
                // downScalePosition only ever holds whole numbers (10 plus one per widening step),
                // so the conversion yields the exact step count.
                majorStepCount = Convert.ToUInt32(downScalePosition);
                minorStepCount = Convert.ToUInt32(downScalePosition) * 2;
                axis.SetMajorAndMinorStep(majorStepCount, minorStepCount);
            }
        }
        #endregion

        #region YAxisRange


        /// <summary>
        /// Recomputes the Y extremes for the pressure, temperature, pulse, flow, turbidity and
        /// conductivity axes across all LineItems. Only points inside the current X window count. A
        /// pair stays null when its axis is disabled or no point of that type falls in the window.
        /// </summary>
        private void RefreshYAxis()
        {
            // Resetting all twelve extremes first keeps values from an earlier scan, or from lines
            // no longer present, out of the new result.
            SmallestPreasure = null;
            GreatestPreasure = null;
            SmallestFlow = null;
            GreatestFlow = null;
            SmallestTurbidity = null;
            GreatestTurbidity = null;
            SmallestConductivity = null;
            GreatestConductivity = null;
            SmallestTemperature = null;
            GreatestTemperature = null;
            SmallestPulse = null;
            GreatestPulse = null;
            foreach (LineChartData lineItem in LineItems)
            {
                // A line whose record row cannot be found contributes nothing to any axis.
                DataRow RecordRow = DataAdapter.SelectOneRecord(lineItem.RecordID);
                if (RecordRow != null)
                {
                    DateTime StartTime = (DateTime)RecordRow["StartTime"];
                    // This cast unboxes the column value, so the stored value must be exactly a
                    // uint or it throws InvalidCastException.
                    uint Interval = (uint)RecordRow["Interval"];


                    int offset;
                    // The X-axis limits divided by the record's Interval give point positions.
                    // With Interval 60, minimum 600 and maximum 1200, points 10 to 19 are scanned:
                    // offset is inclusive and maxIndex exclusive. With no minimum the scan starts
                    // at the first point; with no maximum it runs to the end.
                    if (XAxis_Minimum.HasValue)
                    {
                        offset = Convert.ToInt32(XAxis_Minimum.Value / Interval);
                    }
                    else
                    {
                        offset = 0;
                    }

                    int maxIndex;
                    if (XAxis_Maximum.HasValue)
                    {
                        maxIndex = Convert.ToInt32(XAxis_Maximum.Value / Interval);
                    }
                    else
                    {
                        maxIndex = lineItem.Points.Count;
                    }


                    if (PreasureAxis.Enabled && lineItem.LineType == LineChartType.Preasure)
                    {
                        // Debug.WriteLine is compiled only in DEBUG builds. The TRACE undefine at
                        // the top of the file does not remove it.
                        Debug.WriteLine(String.Format("YAchse: Anzahl={0} offset={1} maxIndex={2}", lineItem.Points.Count, offset, maxIndex));
                        int PointIndex = 0;
                        // Walks the linked list with its enumerator while counting positions,
                        // stops at maxIndex, and skips points before offset. Each block below
                        // repeats this pattern for its own line type and fields.
                        LinkedList<Point>.Enumerator PointEnumerator = lineItem.Points.GetEnumerator();
                        {
                            while (PointEnumerator.MoveNext())
                            {
                                Point point = PointEnumerator.Current;
                                if (PointIndex >= maxIndex)
                                {
                                    break;
                                }
                                if (PointIndex >= offset)
                                {
                                    // A comparison against a null nullable is false, so this
                                    // explicit null check is what lets the first point in the
                                    // window set both extremes.
                                    if (SmallestPreasure == null || point.Y < SmallestPreasure)
                                    {
                                        SmallestPreasure = point.Y;
                                    }
                                    if (GreatestPreasure == null || point.Y > GreatestPreasure)
                                    {
                                        GreatestPreasure = point.Y;
                                    }
                                }
                                PointIndex++;
                            }
                        }
                    }
                    // Each block tests a different LineType, so a given line updates at most one
                    // pair of extremes, and only when that axis is enabled.
                    if (TemperatureAxis.Enabled && lineItem.LineType == LineChartType.Temperature)
                    {
                        int PointIndex = 0;
                        LinkedList<Point>.Enumerator PointEnumerator = lineItem.Points.GetEnumerator();
                        {
                            while (PointEnumerator.MoveNext())
                            {
                                Point point = PointEnumerator.Current;
                                if (PointIndex >= maxIndex)
                                {
                                    break;
                                }
                                if (PointIndex >= offset)
                                {
                                    if (SmallestTemperature == null || point.Y < SmallestTemperature)
                                    {
                                        SmallestTemperature = point.Y;
                                    }
                                    if (GreatestTemperature == null || point.Y > GreatestTemperature)
                                    {
                                        GreatestTemperature = point.Y;
                                    }
                                }
                                PointIndex++;
                            }
                        }
                    }
                    if (PulseAxis.Enabled && lineItem.LineType == LineChartType.Pulse)
                    {
                        int PointIndex = 0;
                        LinkedList<Point>.Enumerator PointEnumerator = lineItem.Points.GetEnumerator();
                        {
                            while (PointEnumerator.MoveNext())
                            {
                                Point point = PointEnumerator.Current;
                                if (PointIndex >= maxIndex)
                                {
                                    break;
                                }
                                if (PointIndex >= offset)
                                {
                                    if (SmallestPulse == null || point.Y < SmallestPulse)
                                    {
                                        SmallestPulse = point.Y;
                                    }
                                    if (GreatestPulse == null || point.Y > GreatestPulse)
                                    {
                                        GreatestPulse = point.Y;
                                    }
                                }
                                PointIndex++;
                            }
                        }
                    }
                    if (FlowAxis.Enabled && lineItem.LineType == LineChartType.Flow)
                    {
                        int PointIndex = 0;
                        LinkedList<Point>.Enumerator PointEnumerator = lineItem.Points.GetEnumerator();
                        {
                            while (PointEnumerator.MoveNext())
                            {
                                Point point = PointEnumerator.Current;
                                if (PointIndex >= maxIndex)
                                {
                                    break;
                                }
                                if (PointIndex >= offset)
                                {
                                    if (SmallestFlow == null || point.Y < SmallestFlow)
                                    {
                                        SmallestFlow = point.Y;
                                    }
                                    if (GreatestFlow == null || point.Y > GreatestFlow)
                                    {
                                        GreatestFlow = point.Y;
                                    }
                                }
                                PointIndex++;
                            }
                        }
                    }
                    if (TurbidityAxis.Enabled && lineItem.LineType == LineChartType.Turbidity)
                    {
                        int PointIndex = 0;
                        LinkedList<Point>.Enumerator PointEnumerator = lineItem.Points.GetEnumerator();
                        {
                            while (PointEnumerator.MoveNext())
                            {
                                Point point = PointEnumerator.Current;
                                if (PointIndex >= maxIndex)
                                {
                                    break;
                                }
                                if (PointIndex >= offset)
                                {
                                    if (SmallestTurbidity == null || point.Y < SmallestTurbidity)
                                    {
                                        SmallestTurbidity = point.Y;
                                    }
                                    if (GreatestTurbidity == null || point.Y > GreatestTurbidity)
                                    {
                                        GreatestTurbidity = point.Y;
                                    }
                                }
                                PointIndex++;
                            }
                        }
                    }
                    if (ConductivityAxis.Enabled && lineItem.LineType == LineChartType.Conductivity)
                    {
                        int PointIndex = 0;
                        LinkedList<Point>.Enumerator PointEnumerator = lineItem.Points.GetEnumerator();
                        {
                            while (PointEnumerator.MoveNext())
                            {
                                Point point = PointEnumerator.Current;
                                if (PointIndex >= maxIndex)
                                {
                                    break;
                                }
                                if (PointIndex >= offset)
                                {
                                    if (SmallestConductivity == null || point.Y < SmallestConductivity)
                                    {
                                        SmallestConductivity = point.Y;
                                    }
                                    if (GreatestConductivity == null || point.Y > GreatestConductivity)
                                    {
                                        GreatestConductivity = point.Y;
                                    }
                                }
                                PointIndex++;
                            }
                        }
                    }
                }
            }

            // Clears the invalidation flag, so the computed Y extremes count as current until
            // something sets the flag again.
            pInvalidateYAxisRange = false;
        }
        #endregion
    }
}
