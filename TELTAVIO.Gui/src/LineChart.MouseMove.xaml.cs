/*
 * Turns the pointer position over the line canvas into readout values for the chart. The time-axis
 * position is snapped down to an interval step, and each enabled axis gets a raw coordinate plus
 * the sampled series value at that step. Canvas_Lines_MouseMove reads the point once and passes
 * that same point to this chart's Sync_MouseMove and to every synchronized chart whose flag is on,
 * so all charts read out at the same pixel position. Mouse leave clears the per-step state in the
 * same way. Results go into the MouseOver* properties, the range-selection rectangle and a marker
 * ellipse, and every handler sends exceptions to debug output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using TELTAVIO.Gui.Chart;

namespace TELTAVIO.Gui 
{
  public partial class LineChart : Grid
  {
    /// <summary>
    /// Takes a point in the line canvas's pixel space and updates each readout. A property is
    /// reassigned only when its value actually differs, so unchanged values are not written again
    /// on every mouse event. The time-axis step must be computed first because every series lookup
    /// below depends on it.
    /// </summary>
    protected internal void Sync_MouseMove(Point p)
    {
      try {
        if (TimeAxis != null) {
          double posOnAxis = TimeAxis.ConvertToKoordinate(p.X);

          // Inside the axis range the step is updated. Outside it, only the step and date are
          // cleared; MouseOverXAxisValue keeps its last in-range value.
          if (posOnAxis >= TimeAxis.Minimum && posOnAxis <= TimeAxis.Maximum) {
            if (SmallestInterval != null) {
              // Snaps down to a multiple of SmallestInterval. For example, with interval 500 and
              // position 1234.7, Floor(2.4694) is 2, so the step is 1000. Convert.ToUInt32 throws
              // for values outside the uint range, and that exception ends this whole update in
              // the catch below.
              uint currentIntervalStep = Convert.ToUInt32(Math.Floor(posOnAxis / SmallestInterval.Value) * SmallestInterval.Value);
              if (MouseOverXAxisIntervalStep == null || MouseOverXAxisIntervalStep.Value != currentIntervalStep) {
                MouseOverXAxisIntervalStep = currentIntervalStep;
                // The step is used as a millisecond offset from MeasureStartTime, so the date is
                // recomputed only when the snapped step changes.
                MouseOverXAxisDateTime = MeasureStartTime.AddMilliseconds(currentIntervalStep);
              }
            }
            if (MouseOverXAxisValue != posOnAxis)
              MouseOverXAxisValue = posOnAxis;

            switch (pMouseOperation) {
              case MouseOperationType.SelectXAxisRangeStop:
                if (MouseOverXAxisIntervalStep != null) {
                  // While a range selection is being dragged, the rectangle stretches from its
                  // fixed left edge to the canvas position of the current step.
                  double width = TimeAxis.ConvertToCanvas(MouseOverXAxisIntervalStep.Value) - Canvas.GetLeft(pRact_XAxisRangeSelection);
                  // Keeps the rectangle at least one pixel wide when the step lies at or left of
                  // where the selection started.
                  if (width < 1d)
                    width = 1d;
                  if (pRact_XAxisRangeSelection.Width != width)
                    pRact_XAxisRangeSelection.Width = width;
                }
                break;
            }
          } else if (MouseOverXAxisIntervalStep != null) {
            MouseOverXAxisIntervalStep = null;
            MouseOverXAxisDateTime = null;
          }
        }

        // The percent axis has no Enabled check and no series lookup; it only converts the
        // pointer's Y position.
        if (YAxisPercent != null) {
          double posOnAxis = YAxisPercent.ConvertToKoordinate(p.Y);
          if (MouseOverYAxisPercentValue != posOnAxis)
            MouseOverYAxisPercentValue = posOnAxis;
        }

        if (PreasureAxis != null && PreasureAxis.Enabled) {

          double? selectedIntervalValue = null;
          if (MouseOverXAxisIntervalStep != null) {
            // The lookup runs only while a step is known, so leaving the time range also clears
            // every series value to null.
            var lineChartData = GetSelectedLineChartData(LineChartType.Preasure);
            if (lineChartData != null) {
              // Walks the points in list order and expects them sorted by ascending X. It behaves
              // as sample-and-hold: an exact match returns its own Y, and otherwise the first
              // point past the step returns the previous point's Y. For example, with points at 0,
              // 1000 and 2000 and a step of 1500, the walk stops at 2000 and takes the Y of 1000.
              // If the first point is already past the step it is used itself, and if every point
              // lies before the step the value stays null.
              var currElem = lineChartData.Points.First;
              while (currElem != null) {
                if (currElem.Value.X == MouseOverXAxisIntervalStep.Value) {
                  selectedIntervalValue = currElem.Value.Y;
                  // In millibar mode the value is converted to bar, so
                  // MouseOverPreasureIntervalValue and MouseOverPreasureValue always hold bar
                  // while the axis coordinates stay in the display unit.
                  if (PreasureValueConverter.Unit == PreasureUnit.MilliBar)
                    selectedIntervalValue = PreasureValueConverter.ConvertMilliBarToBar(selectedIntervalValue.Value);
                  break;
                } else if (currElem.Value.X > MouseOverXAxisIntervalStep.Value) {
                  var prevElem = currElem.Previous != null ? currElem.Previous : currElem;
                  selectedIntervalValue = prevElem.Value.Y;
                  if (PreasureValueConverter.Unit == PreasureUnit.MilliBar)
                    selectedIntervalValue = PreasureValueConverter.ConvertMilliBarToBar(selectedIntervalValue.Value);
                  break;
                }

                currElem = currElem.Next;
              }
            }
          }
          if (MouseOverPreasureIntervalValue != selectedIntervalValue)
            MouseOverPreasureIntervalValue = selectedIntervalValue;

          // The raw pointer position on the pressure axis is converted the same way, giving a bar
          // value that is independent of the chosen unit.
          double posOnAxis = PreasureAxis.ConvertToKoordinate(p.Y);
          if (PreasureValueConverter.Unit == PreasureUnit.MilliBar)
            posOnAxis = PreasureValueConverter.ConvertMilliBarToBar(posOnAxis);
          if (MouseOverPreasureValue != posOnAxis)
            MouseOverPreasureValue = posOnAxis;
        }

        // Temperature uses the same sample-and-hold lookup with no unit conversion.
        if (TemperatureAxis != null && TemperatureAxis.Enabled) {

          double? selectedIntervalValue = null;
          if (MouseOverXAxisIntervalStep != null) {
            var lineChartData = GetSelectedLineChartData(LineChartType.Temperature);
            if (lineChartData != null) {
              var currElem = lineChartData.Points.First;
              while (currElem != null) {
                if (currElem.Value.X == MouseOverXAxisIntervalStep.Value) {
                  selectedIntervalValue = currElem.Value.Y;
                  break;
                } else if (currElem.Value.X > MouseOverXAxisIntervalStep.Value) {
                  var prevElem = currElem.Previous != null ? currElem.Previous : currElem;
                  selectedIntervalValue = prevElem.Value.Y;
                  break;
                }

                currElem = currElem.Next;
              }
            }
          }
          if (MouseOverTemperatureIntervalValue != selectedIntervalValue)
            MouseOverTemperatureIntervalValue = selectedIntervalValue;

          double posOnAxis = TemperatureAxis.ConvertToKoordinate(p.Y);
          if (MouseOverTemperatureValue != posOnAxis)
            MouseOverTemperatureValue = posOnAxis;
        }


        // Pulse uses the same lookup with no unit conversion.
        if (PulseAxis != null && PulseAxis.Enabled) {

          double? selectedIntervalValue = null;
          if (MouseOverXAxisIntervalStep != null) {
            var lineChartData = GetSelectedLineChartData(LineChartType.Pulse);
            if (lineChartData != null) {
              var currElem = lineChartData.Points.First;
              while (currElem != null) {
                if (currElem.Value.X == MouseOverXAxisIntervalStep.Value) {
                  selectedIntervalValue = currElem.Value.Y;
                  break;
                } else if (currElem.Value.X > MouseOverXAxisIntervalStep.Value) {
                  var prevElem = currElem.Previous != null ? currElem.Previous : currElem;
                  selectedIntervalValue = prevElem.Value.Y;
                  break;
                }

                currElem = currElem.Next;
              }
            }
          }
          if (MouseOverPulseIntervalValue != selectedIntervalValue)
            MouseOverPulseIntervalValue = selectedIntervalValue;

          double posOnAxis = PulseAxis.ConvertToKoordinate(p.Y);
          if (MouseOverPulseValue != posOnAxis)
            MouseOverPulseValue = posOnAxis;
        }


        // Flow readouts are converted to cubic metres per hour for the two litre units; any other
        // unit is left as the axis gives it.
        if (FlowAxis != null && FlowAxis.Enabled) {

          double? selectedIntervalValue = null;
          if (MouseOverXAxisIntervalStep != null) {
            var lineChartData = GetSelectedLineChartData(LineChartType.Flow);
            if (lineChartData != null) {
              var currElem = lineChartData.Points.First;
              while (currElem != null) {
                if (currElem.Value.X == MouseOverXAxisIntervalStep.Value) {
                  selectedIntervalValue = currElem.Value.Y;
                  switch (FlowValueConverter.Unit) {
                    case FlowUnit.LiterPerSecond: selectedIntervalValue = FlowValueConverter.ConvertLiterPerSecondToCubicMeterPerHour(selectedIntervalValue.Value); break;
                    case FlowUnit.LiterPerMinute: selectedIntervalValue = FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(selectedIntervalValue.Value); break;
                  }
                  break;
                } else if (currElem.Value.X > MouseOverXAxisIntervalStep.Value) {
                  var prevElem = currElem.Previous != null ? currElem.Previous : currElem;
                  selectedIntervalValue = prevElem.Value.Y;
                  switch (FlowValueConverter.Unit) {
                    case FlowUnit.LiterPerSecond: selectedIntervalValue = FlowValueConverter.ConvertLiterPerSecondToCubicMeterPerHour(selectedIntervalValue.Value); break;
                    case FlowUnit.LiterPerMinute: selectedIntervalValue = FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(selectedIntervalValue.Value); break;
                  }
                  break;
                }

                currElem = currElem.Next;
              }
            }
          }
          if (MouseOverFlowIntervalValue != selectedIntervalValue)
            MouseOverFlowIntervalValue = selectedIntervalValue;

          double posOnAxis = FlowAxis.ConvertToKoordinate(p.Y);
          switch (FlowValueConverter.Unit) {
            case FlowUnit.LiterPerSecond: posOnAxis = FlowValueConverter.ConvertLiterPerSecondToCubicMeterPerHour(posOnAxis); break;
            case FlowUnit.LiterPerMinute: posOnAxis = FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(posOnAxis); break;
          }
          if (MouseOverFlowValue != posOnAxis)
            MouseOverFlowValue = posOnAxis;
        }


        // Turbidity uses the same lookup with no unit conversion.
        if (TurbidityAxis != null && TurbidityAxis.Enabled) {

          double? selectedIntervalValue = null;
          if (MouseOverXAxisIntervalStep != null) {
            var lineChartData = GetSelectedLineChartData(LineChartType.Turbidity);
            if (lineChartData != null) {
              var currElem = lineChartData.Points.First;
              while (currElem != null) {
                if (currElem.Value.X == MouseOverXAxisIntervalStep.Value) {
                  selectedIntervalValue = currElem.Value.Y;
                  break;
                } else if (currElem.Value.X > MouseOverXAxisIntervalStep.Value) {
                  var prevElem = currElem.Previous != null ? currElem.Previous : currElem;
                  selectedIntervalValue = prevElem.Value.Y;
                  break;
                }

                currElem = currElem.Next;
              }
            }
          }
          if (MouseOverTurbidityIntervalValue != selectedIntervalValue)
            MouseOverTurbidityIntervalValue = selectedIntervalValue;


          double posOnAxis = TurbidityAxis.ConvertToKoordinate(p.Y);
          if (MouseOverTurbidityValue != posOnAxis)
            MouseOverTurbidityValue = posOnAxis;
        }


        // Conductivity uses the same lookup with no unit conversion.
        if (ConductivityAxis != null && ConductivityAxis.Enabled) {

          double? selectedIntervalValue = null;
          if (MouseOverXAxisIntervalStep != null) {
            var lineChartData = GetSelectedLineChartData(LineChartType.Conductivity);
            if (lineChartData != null) {
              var currElem = lineChartData.Points.First;
              while (currElem != null) {
                if (currElem.Value.X == MouseOverXAxisIntervalStep.Value) {
                  selectedIntervalValue = currElem.Value.Y;
                  break;
                } else if (currElem.Value.X > MouseOverXAxisIntervalStep.Value) {
                  var prevElem = currElem.Previous != null ? currElem.Previous : currElem;
                  selectedIntervalValue = prevElem.Value.Y;
                  break;
                }

                currElem = currElem.Next;
              }
            }
          }
          if (MouseOverConductivityIntervalValue != selectedIntervalValue)
            MouseOverConductivityIntervalValue = selectedIntervalValue;


          double posOnAxis = ConductivityAxis.ConvertToKoordinate(p.Y);
          if (MouseOverConductivityValue != posOnAxis)
            MouseOverConductivityValue = posOnAxis;
        }


        // In ShowLineInterval mode a marker is placed on the pressure series at the current step.
        // It needs selected view data, a step and a pressure value; without any of these the
        // marker stays where it was.
        switch (pMouseMoveOperation) {
          case MouseMoveOperytionType.ShowLineInterval:
            if (pSelectedLineIntervalViewData != null && 
                MouseOverXAxisIntervalStep != null && 
                MouseOverPreasureIntervalValue != null) {
              Point currPoint = new Point(MouseOverXAxisIntervalStep.Value, MouseOverPreasureIntervalValue.Value);
              // Repositioning is skipped while the pointer stays within the same step and pressure
              // value.
              if (pLastSelectedLineIntervalViewPoint == null || !pLastSelectedLineIntervalViewPoint.Equals(currPoint)) {
                pLastSelectedLineIntervalViewPoint = currPoint;

                // The ellipse is created once and reused across moves and mouse leaves.
                if (pLineIntervalViewShape == null) {
                  pLineIntervalViewShape = new Ellipse() {
                    Width = 10,
                    Height = 10
                  };
                }
                pLineIntervalViewShape.Fill = pSelectedLineIntervalViewData.Color;

                // The stored point is in bar, but PreasureAxis expects the display unit, so in
                // millibar mode it is converted back before mapping to the canvas.
                double val = pLastSelectedLineIntervalViewPoint.Value.Y;
                switch (PreasureValueConverter.Unit) {
                  case PreasureUnit.MilliBar: val = PreasureValueConverter.ConvertBarToMilliBar(val); break;
                }

                // Subtracting half the width and height centres the 10-pixel ellipse on the data
                // point.
                Canvas.SetLeft(pLineIntervalViewShape, TimeAxis.ConvertToCanvas(pLastSelectedLineIntervalViewPoint.Value.X) - pLineIntervalViewShape.Width / 2d);
                Canvas.SetTop(pLineIntervalViewShape, PreasureAxis.ConvertToCanvas(val) - pLineIntervalViewShape.Height / 2d);

                // The marker is added only once so it is never inserted twice into the canvas
                // children.
                if (!Canvas_Lines.Children.Contains(pLineIntervalViewShape))
                  Canvas_Lines.Children.Add(pLineIntervalViewShape);
              }
            }
            break;
        }
      } catch (Exception e) {
        // Any failure only writes to debug output, so one bad update leaves the earlier readouts
        // in place.
        Debug.WriteLine(e.ToString());
      }
    }

    /// <summary>
    /// Clears the step, the date and every per-series sampled value, then removes the marker. The
    /// raw axis coordinates such as MouseOverXAxisValue keep their last values.
    /// </summary>
    protected internal void Sync_MouseLeave()
    {
      try {
        MouseOverXAxisIntervalStep = null;
        MouseOverXAxisDateTime = null;
        MouseOverPreasureIntervalValue = null;
        MouseOverTemperatureIntervalValue = null;
        MouseOverPulseIntervalValue = null;
        MouseOverFlowIntervalValue = null;
        MouseOverTurbidityIntervalValue = null;
        MouseOverConductivityIntervalValue = null;

        // Only the shape is removed from the canvas; the ellipse instance is kept for reuse on the
        // next move.
        if (pLineIntervalViewShape != null && Canvas_Lines.Children.Contains(pLineIntervalViewShape))
          Canvas_Lines.Children.Remove(pLineIntervalViewShape);
        // Resetting the last point makes the next move redraw the marker even if it lands on the
        // same step and value.
        pLastSelectedLineIntervalViewPoint = null;
      } catch (Exception e) {
        Debug.WriteLine(e.ToString());
      }
    }

    private void Canvas_Lines_MouseMove(object sender, MouseEventArgs e) 
    {
      try {
        // The cast expects this handler to be attached to a Canvas, and the pointer position is
        // taken relative to that canvas.
        Canvas canvas = (Canvas)sender;
        Point p = Mouse.GetPosition(canvas);
        // This chart is updated first, then each partner receives the same pixel point.
        // Sync_MouseMove catches its own exceptions, so a failure in one chart does not stop the
        // loop.
        Sync_MouseMove(p);

        // Both this chart and each partner must have synchronization enabled for the partner to
        // follow.
        if (IsChartSynchronizeEnable) {
          foreach (var syncChart in SynchronizedCharts) 
            if (syncChart.IsChartSynchronizeEnable) 
              syncChart.Sync_MouseMove(p);
        }
      } catch (Exception ex) {
        Debug.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// There is no try block here because Sync_MouseLeave already catches its own exceptions, and
    /// the same enabled checks decide which partners are cleared.
    /// </summary>
    private void Canvas_Lines_MouseLeave(object sender, MouseEventArgs e) 
    {
      Sync_MouseLeave();

      if (IsChartSynchronizeEnable) {
        foreach (var syncChart in SynchronizedCharts) 
          if (syncChart.IsChartSynchronizeEnable)
            syncChart.Sync_MouseLeave();
      }
    }
  }
}
