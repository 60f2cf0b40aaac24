using System;

namespace TELTAVIO.Gui.Chart
{
    /// <summary>
    /// Marks the start or end of a pressure-difference span; IsStartMark says which.
    /// </summary>
    public class ChartPresureDiffMarkItem : ChartMarkItem, ICloneable
    {
        private bool mvIsStartMark;
        /// <summary>
        /// Gibt an, ob es sich um eine Startmarkierung oder Endmarkierung handelt
        /// </summary>
        public bool IsStartMark
        {
            get { return mvIsStartMark; }
            set { mvIsStartMark = value; }
        }


        /// <summary>
        /// Erstellt eine Kopie der Markierung
        /// </summary>
        /// <returns>geklonte Markierung</returns>
        public override object Clone()
        {
            ChartPresureDiffMarkItem cloned = new ChartPresureDiffMarkItem();

            // New properties must be added here, or clones silently fall back to defaults.
            cloned.AxisReference = this.AxisReference;
            cloned.Position = this.Position;
            cloned.Time = this.Time;
            cloned.IsStartMark = this.IsStartMark;

            return cloned;
        }
    }
}
