/*
 * Holds one chart series: its record id, line type, display name and brush, plus the point list
 * and the drawn shape that code inside this assembly fills in. All setters are internal, so code
 * outside the assembly can read a series but not change it. Points and Shape cannot be seen from
 * outside at all.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;

namespace TELTAVIO.Gui.Chart
{
    public class LineChartData
    {
        #region Fields

        private ulong recordID;
        
        private LineChartType lineType;
        
        private string name;
        
        private Brush color;
        
        private LinkedList<Point> points;
        
        private Shape shape;

        #endregion

        #region Constructors

        /// <summary>
        /// Defaults to the Preasure line type, a green brush, an empty name and an empty point
        /// list. Shape stays null until something assigns it.
        /// </summary>
        public LineChartData()
        {
            LineType = LineChartType.Preasure;
            Name = String.Empty;
            Color = Brushes.Green;
            Points = new LinkedList<Point>();
            Shape = null;
        }

        #endregion

        #region Properties

        public ulong RecordID
        {
            get { return recordID; }
            internal set { recordID = value; }
        }
        
        public LineChartType LineType
        {
            get { return lineType; }
            internal set { lineType = value; }
        }
        
        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }
        public Brush Color
        {
            get { return color; }
            internal set { color = value; }
        }
        internal LinkedList<Point> Points
        {
            get { return points; }
            set { points = value; }
        }
        internal Shape Shape
        {
            get { return shape; }
            set { shape = value; }
        }
        #endregion
    }
}
