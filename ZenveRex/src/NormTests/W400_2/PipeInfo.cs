using System.ComponentModel;

namespace ZenveRex.NormTests.W400_2
{
    /// <summary>
    /// Klasse welche die für das Rohr relevanten Daten hält
    /// </summary>
    public class PipeInfo : INotifyPropertyChanged
    {
        public PipeInfo()
        {
            WallThickness = 0d;
        }

        #region Eigenschaften
        /// <summary>
        /// Länge des Rohres
        /// </summary>
        private double? pLaylength = null;

        /// <summary>
        /// Liefert oder übernimmt die Länge des Rohres
        /// </summary>
        public double? Laylength
        {
            get { return pLaylength; }
            set 
            { 
                pLaylength = value; 
                OnPropertyChanged("Laylength");
                // A change to WallThickness is announced here, but its value does not change until
                // CalculateWallThickness runs.
                OnPropertyChanged("WallThickness");
            }
        }

        /// <summary>
        /// Wanddicke der Tubewall
        /// </summary>
        private double pWallThickness;

        /// <summary>
        /// Gibt zurück oder legt fest, wie dick die Rohrwand ist
        /// </summary>
        public double WallThickness
        {
            get { return pWallThickness; }
            // WallThickness can only be set inside this class, through CalculateWallThickness.
            private set { pWallThickness = value; }
        }

        /// <summary>
        /// Diameter des Rohres
        /// </summary>
        private double? pDiameter = null;

        /// <summary>
        /// Liefert oder setzt den Diameter des Rohres
        /// </summary>
        public double? Diameter
        {
            get { return pDiameter; }
            set 
            { 
                pDiameter = value; 
                OnPropertyChanged("Diameter");
                OnPropertyChanged("WallThickness");
            }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Wall thickness is the diameter divided by the SDR, for example 110 / 11 = 10. If
        /// Diameter is null, the old thickness is kept and the change is still announced. An sdr of
        /// 0 gives infinity, because double division does not throw.
        /// </summary>
        internal void CalculateWallThickness(double sdr)
        {
            if (Diameter.HasValue)
                WallThickness = Diameter.Value / sdr;
            OnPropertyChanged("WallThickness"); 
        }

        #endregion 

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Reads the event field once per check and call without a local copy. On one UI thread
            // this is fine.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }

}
