namespace TELTAVIO.Devices {
   using System;

   /// <summary> rohe, nicht kalibrierte Messung eines PreDATLog's</summary>
   public class PreDatLogRawMeasurement {

        /// <remarks>Backingfield für <see cref="Preasure"/></remarks>
      private float? mPreasure;

      /// <remarks>Backingfield für <see cref="Temperature"/></remarks>
      private float? mTemperature;

      /// <remarks>Backingfield für <see cref="Pulse"/></remarks>
      private UInt32? mPulse;

        /// <summary> Constructor </summary>
        /// <param name="preasure">Druck</param>
        /// <param name="temperature">Temperatur</param>
        /// <param name="pulse">Puls</param>
        public PreDatLogRawMeasurement(float? preasure, float? temperature, UInt32? pulse) {
            // Any of the three values may be null when that quantity is missing from a record.
            Preasure = preasure;
            Temperature = temperature;
            Pulse = pulse;
        }

        /// <summary> Anzahl der gültigen Messwerte im PreDatLog-Messdatensatz </summary>
        public int ValueCount {
            get {
                // Always 3, matching indexer positions 0 to 2.
                return 3;
            }
        }

        /// <summary> Indexer - der angegeben Messwert wird zurückgegeben.</summary>
        /// <param name="index">Index des gewünschten Messwertes</param>
        /// <returns>den Messwert, auf den der Index zeigt</returns>
      public object this[int index] {
         get {
            // The order is fixed: 0 is pressure, 1 is temperature and 2 is pulse. Values come back
            // boxed, and a missing value comes back as null.
            switch (index) {
               case 0: return Preasure;
               case 1: return Temperature;
               case 2: return Pulse;
               default: throw new ArgumentOutOfRangeException("PreDatLogRawMeasurement[index]", index, "Für Index muß ein Wert aus {0=Druck, 1=Temperatur, 2=Puls} übergeben werden.");
            }
         }
      }

      /// <summary> Druck</summary>
      public float? Preasure {
         get { return mPreasure; }
         private set { mPreasure = value; }
      }

      /// <summary> Temperatur </summary>
      public float? Temperature {
         get { return mTemperature; }
         private set { mTemperature = value; }
      }

      /// <summary> Pulse </summary>
      public UInt32? Pulse {
         get { return mPulse; }
         private set { mPulse = value; }
      }
   }
}
