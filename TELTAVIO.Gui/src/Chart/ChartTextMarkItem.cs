using System;
using System.Windows.Media;

namespace TELTAVIO.Gui.Chart
{
    /// <summary>
    /// Chart marker that draws Text with its own font settings at the inherited Position.
    /// </summary>
    public class ChartTextMarkItem : ChartMarkItem, ICloneable
    {
        #region Property
        private FontFamily mvFontFamily;
        /// <summary>
        /// Schriftfamilie
        /// </summary>
        public FontFamily FontFamily
        {
            get { return mvFontFamily; }
            set { mvFontFamily = value; }
        }

        private double mvFontSize;
        /// <summary>
        /// Schriftgröße
        /// </summary>
        public double FontSize
        {
            get { return mvFontSize; }
            set { mvFontSize = value; }
        }

        private System.Windows.FontStyle mvFontStyle;
        /// <summary>
        /// Schriftstil
        /// </summary>
        public System.Windows.FontStyle FontStyle
        {
            get { return mvFontStyle; }
            set { mvFontStyle = value; }
        }

        private System.Windows.FontWeight mvFontWeight;
        /// <summary>
        /// Schriftstärke
        /// </summary>
        public System.Windows.FontWeight FontWeight
        {
            get { return mvFontWeight; }
            set { mvFontWeight = value; }
        }

        private System.Windows.Media.Brush mvForeground;
        /// <summary>
        /// Schriftfarbe
        /// </summary>
        public System.Windows.Media.Brush Foreground
        {
            get { return mvForeground; }
            set { mvForeground = value; }
        }

        private string mvText;
        /// <summary>
        /// Text
        /// </summary>
        public string Text
        {
            get { return mvText; }
            set { mvText = value; }
        }

        private ChartMarkOrientation mvOrientation;
        /// <summary>
        /// Orientierung des Textes
        /// </summary>
        public ChartMarkOrientation Orientation
        {
            get { return mvOrientation; }
            set { mvOrientation = value; }
        }
        #endregion

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public ChartTextMarkItem()
        {
        }

        /// <summary>
        /// Erstellt eine Kopie der Markierung
        /// </summary>
        /// <returns>geklonte Markierung</returns>
        public override object Clone()
        {
            // Clone copies references, so FontFamily and Foreground are the same objects in both
            // marks; a mutable brush changed through one mark changes in the other.
            ChartTextMarkItem cloned = new ChartTextMarkItem();

            // Every property is copied by hand, including AxisReference, Position and Time from
            // ChartMarkItem; a property added here or to the base must also be assigned here or
            // clones lose it.
            cloned.AxisReference = this.AxisReference;
            cloned.FontFamily = this.FontFamily;
            cloned.FontSize = this.FontSize;
            cloned.FontStyle = this.FontStyle;
            cloned.FontWeight = this.FontWeight;
            cloned.Foreground = this.Foreground;
            cloned.Orientation = this.Orientation;
            cloned.Position = this.Position;
            cloned.Text = this.Text;
            cloned.Time = this.Time;

            return cloned;
        }
    }
}
