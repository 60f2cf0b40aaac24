namespace TELTAVIO.Devices
{
   /// <summary> Classe für die Einträge in der Druckkorrekturtabelle. </summary>
   public class PreasureCalibrationItem {

        /// <summary> Default Constructor. </summary>
        public PreasureCalibrationItem() {
        }

        /// <summary> Constructor der alle Parameter setzt.</summary>
        /// <param name="preasureRangeBegin"> Der Start des Messbereiches.</param>
        /// <param name="preasureRangeEnd"> Ende des Messbereiches.</param>
        /// <param name="correctionValue"> der Korrekturwert.</param>
        public PreasureCalibrationItem(float preasureRangeBegin, float preasureRangeEnd, float correctionValue) {
            // The constructor does not check that begin is at or below end.
            PreasureRangeBegin = preasureRangeBegin;
            PreasureRangeEnd = preasureRangeEnd;
            CorrectionValue = correctionValue;
        }

        /// <summary> Start des Druckbereiches der Korrigiert wird.</summary>
      public float PreasureRangeBegin{ get; set; }

        /// <summary>  Ende des zu korrigierenden Druckbereiches.</summary>
      public float PreasureRangeEnd{ get; set;}

        /// <summary> Der zur Druckkorrektur verwendet Korrekturwert.</summary>
      public float CorrectionValue{ get; set;}
   }
}
