using System;

namespace TELTAVIO.Devices
{
	/// <summary>
	/// One logger record with two optional channels, pressure and flow, read by position through
	/// the indexer.
	/// </summary>
	public class HyDatLogMeasurement : DataLoggerMeasurement
	{
		#region fields 

		/// <summary>
		/// Der gemessene Druck.
		/// <remarks>Kann null sein, wenn s nicht gemessen wurde.</remarks>
		/// </summary>
		private float? preasure;

		/// <summary>
		/// Der gemessene Durchfluß.
		/// <remarks>Kann null sein, wenn s nicht gemessen wurde.</remarks>
		/// </summary>
		private float? flow; 

		#endregion

		#region properties

		/// <summary>
		/// Ruft die Anzahl der Werte ab.
		/// </summary>
		public override int ValueCount
		{
			// Must match the number of cases in the indexer below: 0 is pressure, 1 is flow.
			get { return 2; }
		}

		/// <summary>
		/// Ruft einen MesswertDruck anhand seines Indexes ab.
		/// </summary>
		/// <param name="index">Index des MesswertDruck.</param>
		public override object this[int index]
		{
			// Returns a boxed nullable, so an unmeasured channel comes back as null rather than 0.
			get
			{
                switch (index)
                {
                    case 0:
                        return Preasure;
                    case 1:
                        return Flow;
                    default:
                        // The first argument is used as the parameter name in the exception; any
                        // index outside 0..1, including negatives, ends here.
                        throw new ArgumentOutOfRangeException("HyDatLogMeasurement[index]", index, "Für Index muß ein Wert aus {0=Druck, 1=Durchfluß} übergeben werden.");
                }
			}
		}

		/// <summary>
		/// Ruft den gemessenen Druck ab.
		/// </summary>
		public float? Preasure
		{
			get { return preasure;}
			private set { preasure = value;}
		}

		/// <summary>
		/// Ruft den gemessenen Durchfluß ab.
		/// </summary>
		public float? Flow
		{
			get { return flow; }
			private set { flow = value; }
		} 

		#endregion

		/// <summary>
		/// Initialisiert eine Instanz von <see cref="T:HyDatLogMeasurement" />.
		/// </summary>
		/// <param name="number">Interne Nummer der Messung</param>
		/// <param name="stamp">Zeitstempel der Messung.</param>
		/// <param name="preasure">Gemessener Druck.</param>
		/// <param name="flow">Gemessener Durchfluß.</param>
		public HyDatLogMeasurement( uint number, TELTAVIODateTime stamp, float? preasure, float? flow )
            : base(number, stamp)
		{
            // Null is kept as is and marks a channel that was not measured.
            Preasure = preasure;
            Flow = flow;
		}
	}
}
