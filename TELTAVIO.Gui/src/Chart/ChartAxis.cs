using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace TELTAVIO.Gui.Chart
{
    /// <summary>
    /// Stellt eine Darstellungsachse bereit
    /// </summary>
    public class ChartAxis
    {
        #region fields
        ushort mvDecimals;
        #endregion

        #region constructor
        /// <summary>
        /// Konstruktor
        /// </summary>
        public ChartAxis()
        {
            // Scale labels show two decimals unless set otherwise.
            DecimalPleaces = 2;
        }
        #endregion

        #region properties
        /// <summary>
        /// Localer Vorraum fuer Enabled
        /// </summary>
        private bool pEnabled = false;
        /// <summary>
        /// Localer Vorraum fuer InverseAchse
        /// </summary>
        private bool pIsInverse = false;
        /// <summary>
        /// Localer Vorraum fuer CanvasStart
        /// </summary>
        private double pCanvasStart = (double)400;
        /// <summary>
        /// Localer Vorraum fuer CanvasLength
        /// </summary>
        private double pCanvasLength = (double)0;
        /// <summary>
        /// Localer Vorraum fuer Minimum
        /// </summary>
        private double pMinimum = (double)0;
        /// <summary>
        /// Localer Vorraum fuer Maximum
        /// </summary>
        private double pMaximum = (double)100;
        /// <summary>
        /// Achsenbeschriftung
        /// </summary>
        private string pText = string.Empty;
        /// <summary>
        /// Localer Vorraum fuer MajorStep
        /// </summary>
        private double pMajorStep = Double.NaN;
        /// <summary>
        /// Localer Vorraum fuer MinorStep
        /// </summary>
        private double pMinorStep = Double.NaN;

        /// <summary>
        /// Gets or sets the Member
        /// </summary>
        public double Minimum
        {
            get
            {
                return pMinimum;
            }
            set
            {
                pMinimum = value;
            }
        }
        /// <summary>
        /// Gets or sets the Member
        /// </summary>
        public double Maximum
        {
            get
            {
                return pMaximum;
            }
            set
            {
                pMaximum = value;
            }
        }
        /// <summary>
        /// Liefert die Länge der Achse
        /// </summary>
        public double Length
        {
            get
            {
                // Computed on every read, whereas MajorStep and MinorStep are stored values and do
                // not follow later changes of Minimum or Maximum.
                return Maximum - Minimum;
            }
        }
        /// <summary>
        /// Ruft einen Text ab oder Legt ihn fest, der in den
        /// Achsenlabels angezeigt wird.
        /// </summary>
        public string Text
        {
            get
            {
                return pText;
            }
            set
            {
                pText = value;
                // Null or empty text drops the label, so no width is reserved for it.
                if (string.IsNullOrEmpty(pText))
                {
                    pTextLabel = null;
                }
                else
                {
                    if (pTextLabel == null)
                    {
                        pTextLabel = new Label();
                    }
                    // A 270° rotation makes the title read bottom to top; an existing label is
                    // reused and only its content and settings are renewed.
                    pTextLabel.LayoutTransform = new RotateTransform(270);
                    pTextLabel.Content = Text;
                    pTextLabel.FontSize = 10;
                }
            }
        }

        private Label pTextLabel = null;
        /// <summary>
        /// Liefert das Beschriftungslabel
        /// </summary>
        internal Label TextLabel
        {
            get
            {
                return pTextLabel;
            }
        }

        /// <summary>
        /// Gets or sets the Member
        /// </summary>
        public double MajorStep
        {
            get
            {
                return pMajorStep;
            }
            set
            {
                pMajorStep = value;
            }
        }
        /// <summary>
        /// Gets or sets the Member
        /// </summary>
        public double MinorStep
        {
            get
            {
                return pMinorStep;
            }
            set
            {
                pMinorStep = value;
            }
        }
        /// <summary>
        /// Anzahl der um den MajorStepwert
        /// vergrßerten Schritte zwischen Min. und Max.
        /// </summary>
        public int MajorStepCount
        {
            get
            {
                if (Double.IsNaN(MajorStep))
                {
                    return 0;
                }
                // Convert.ToInt32 rounds to nearest with ties to even: Length 100 with step 30
                // gives 3, step 40 (2.5) gives 2. A step of 0 makes the quotient infinite and
                // ToInt32 throws OverflowException, so CalculateLabelWidth tests for 0 first.
                return Convert.ToInt32(Length / MajorStep);
            }
        }
        /// <summary>
        /// Anzahl der um den MinorStepwert
        /// vergrßerten Schritte zwischen Min. und Max.
        /// </summary>
        public int MinorStepCount
        {
            get
            {
                if (Double.IsNaN(MinorStep))
                {
                    return 0;
                }
                return Convert.ToInt32(Length / MinorStep);
            }
        }
        /// <summary>
        /// Gets or sets the Member
        /// </summary>
        public bool IsInverse
        {
            get
            {
                return pIsInverse;
            }
            set
            {
                pIsInverse = value;
            }
        }
        /// <summary>
        /// Gets or sets the Member
        /// </summary>
        public bool Enabled
        {
            get
            {
                return pEnabled;
            }
            set
            {
                pEnabled = value;
            }
        }
        /// <summary>
        /// Liefert eine Arrayliste mit den den einzelnen Majorschritten
        /// entsprechenden Werten
        /// </summary>
        public double[] MajorStepLabelValues
        {
            get
            {
                double[] returnValues = new double[MajorStepCount];
                for (int i = 0; i < returnValues.Length; i++)
                {
                    // Entries start at Minimum and stop one step short of Maximum: 0 to 100 with
                    // step 25 gives 0, 25, 50, 75.
                    returnValues[i] = Minimum + i * MajorStep;
                }
                return returnValues;
            }
        }

        /// <summary>
        /// Anzahl der darzustellenden Nachkommastellen
        /// </summary>
        public ushort DecimalPleaces
        {
            get { return mvDecimals; }
            set { mvDecimals = value; }
        }

        #region Internal

        /// <summary>
        /// Anfangskoordinate der Achse im Canvas
        /// </summary>
        internal double CanvasStart
        {
            get
            {
                return pCanvasStart;
            }
            set
            {
                pCanvasStart = value;
            }
        }

        /// <summary>
        /// Länge der Achse im Canvas
        /// </summary>
        internal double CanvasLength
        {
            get { return pCanvasLength; }
            set { pCanvasLength = value; }
        }
        #endregion
        #endregion

        /// <summary>
        /// Liefert die Breite der Textbeschriftung 
        /// mit Schriftgröße 10 und horizontaler Abweichung (für LayoutTransform) von 4
        /// </summary>
        /// <returns>TextBeschriftung Breite</returns>
        public double CalculateLabelTextWidth()
        {
            double labelWidth = 0;
            if (TextLabel != null)
            {
                // DesiredSize is only valid after Measure; because of the LayoutTransform it is
                // the width of the rotated text. The 4 adds spacing.
                TextLabel.Measure(new Size(800, 800));
                labelWidth += TextLabel.DesiredSize.Width + 4;
            }
            return labelWidth;
        }

        /// <summary>
        /// Liefert die benötigte Breite der Beschriftungen der Achsen
        /// </summary>
        /// <returns>Benötigte Breite</returns>
        public double CalculateLabelWidth()
        {
            double maxLabelWidth = 0;

            // A disabled axis reserves no space, not even for its title.
            if (!Enabled)
            {
                return 0;
            }

            // Without a usable major step no scale labels are measured and only the title width
            // counts.
            if (Double.IsNaN(MajorStep) || MajorStep == 0)
            {
                ;
            }
            else
            {
                TextBlock label = new TextBlock();
                foreach (double labelValue in MajorStepLabelValues)
                {
                    if (MajorStep < 1)
                    {
                        label.Text = String.Format(String.Concat("{0:F", DecimalPleaces, "}"), labelValue);
                    }
                    else
                    {
                        label.Text = String.Format(String.Concat("{0:F", DecimalPleaces, "}"), labelValue);
                    }
                    // Measured against a large bound so each value keeps its single-line width;
                    // one TextBlock is reused and only the widest result is kept.
                    label.Measure(new Size(10000, 10000));
                    if (label.DesiredSize.Width > maxLabelWidth)
                    {
                        maxLabelWidth = label.DesiredSize.Width;
                    }
                }
                label = null;
            }

            maxLabelWidth += CalculateLabelTextWidth();
            return maxLabelWidth;
        }

        /// <summary>
        /// Prüft, ob ein Wert im Bereich der Achse liegt
        /// </summary>
        /// <param name="value">Zu prüfender Wert</param>
        /// <returns>Wert liegt im Bereich</returns>
        public bool IsValidValue(double value)
        {
            if (Double.IsNaN(value))
                return false;
            // Both bounds count as inside; if Maximum is below Minimum, no value is.
            return (value >= Minimum && value <= Maximum);
        }

        /// <summary>
        /// Umrechnung von Achsenkoordinaten in Canvas Koordinaten
        /// </summary>
        /// <param name="value">Achsenkoordinate</param>
        /// <returns>Canvas Koordinate</returns>
        public double ConvertToCanvas(double value)
        {
            // A zero value range or zero canvas length maps every value to CanvasStart instead of
            // dividing by zero.
            if ((Maximum - Minimum) * pCanvasLength == 0)
            {
                return pCanvasStart;
            }

            // Example with Minimum 0, Maximum 100, CanvasStart 400, CanvasLength 300: value 25
            // gives 475, or 325 when inverse, where values grow toward smaller canvas coordinates.
            if (IsInverse == true)
            {
                return pCanvasStart - ((value - Minimum) / (Maximum - Minimum) * pCanvasLength);
            }
            else
            {
                return pCanvasStart + ((value - Minimum) / (Maximum - Minimum) * pCanvasLength);
            }
        }

        /// <summary>
        /// Umrechung von Canvaskoordinaten in Achsenkoordinaten
        /// </summary>
        /// <param name="x">Canvas Koordinate</param>
        /// <returns>Achsenkoordinate</returns>
        public double ConvertToKoordinate(double x)
        {
            // Reverses ConvertToCanvas: 325 inverse gives 25 again. It has no zero guard, so
            // CanvasLength 0 yields infinity or NaN.
            if (IsInverse == true)
            {
                return -(x - pCanvasStart) * (Maximum - Minimum) / pCanvasLength + Minimum;
            }
            else
            {
                return (x - pCanvasStart) * (Maximum - Minimum) / pCanvasLength + Minimum;
            }
        }

        /// <summary>
        /// Legt die Anzahl der Haupt- und Hilfsschritte auf der Achse fest
        /// </summary>
        /// <param name="majorCount">Anzahl der Hauptschritte, ist sie 0 wird MajorStep auf NaN gesetzt</param>
        /// <param name="minorCount">Anzahl der Hilfsschritte, ist sie 0 wird MinorStep auf NaN gesetzt</param>
        public void SetMajorAndMinorStep(uint majorCount, uint minorCount)
        {
            // Steps are fixed from the current Length, so call this after setting Minimum and
            // Maximum and again when they change: 0 to 100 with counts 4 and 20 gives steps 25 and
            // 5.
            if (majorCount == 0)
            {
                pMajorStep = Double.NaN;
            }
            else
            {
                pMajorStep = this.Length / majorCount;
            }
            if (minorCount == 0)
            {
                pMinorStep = Double.NaN;
            }
            else
            {
                pMinorStep = this.Length / minorCount;
            }
        }
    }
}
