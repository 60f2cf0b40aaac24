/*
 * Abstract base for a mark drawn on a chart, holding a time, a position and the axis it refers to,
 * plus a canvas position and shape that only this assembly sets; subclasses supply Clone.
 */
using System;
using System.Windows;

namespace TELTAVIO.Gui.Chart
{
    public abstract class ChartMarkItem : ICloneable
    {
        public abstract object Clone();

        public ChartMarkItem()
        {
            AxisReference = ChartMarkAxisReference.Presure;
            Shape = null;
        }

        public ChartMarkAxisReference AxisReference
        {
            get; set;
        }

        public DateTime Time
        {
            get; set;
        }

        public Point Position
        {
            get; set;
        }

        internal Point CanvasPosition
        {
            get; set;
        }

        internal System.Windows.FrameworkElement Shape
        {
            get; set;
        }
    }
}
