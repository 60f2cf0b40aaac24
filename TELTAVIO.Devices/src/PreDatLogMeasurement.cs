using System;

namespace TELTAVIO.Devices
{
  /// <summary>
  /// Repräsentiert eine einzelne Messung in der Aufzeichnung eines Pre-DatLogs.
  /// </summary>
  public class PreDatLogMeasurement : DataLoggerMeasurement 
  {
    /// <summary>
    /// Initialisiert eine neue Instanz.
    /// </summary>
    /// <param name="number">Nummer.</param>
    /// <param name="stamp">Zeitstempel.</param>
    /// <param name="preasure">Druckwert.</param>
    /// <param name="temperature">Temperaturwert.</param>
    /// <param name="pulse">Durchflusswert.</param>
    public PreDatLogMeasurement( UInt32 number, TELTAVIODateTime stamp
      , float? preasure
      , float? temperature
      , UInt32? pulse = null)
      : base( number, stamp )
    {
      // Any of the three values may be null, for example when the recording's measure kind does
      // not include that input.
      this.Preasure = preasure;
      this.Temperature = temperature;
      this.Pulse = pulse;
    }

    /// <summary>
    /// Anzahl der Werte einer Messung (Index des Parametes "value" in Methode GetValue)
    /// </summary>
    public override int ValueCount { get { return 3; } }

    /// <summary>
    /// Liefert den Wert mit dem eingegebenen Index zurück.
    /// </summary>
    /// <param name="index">0 = Druck, 1 = Temperatur, 2 = Durchfluss</param>
    public override object this[int index]
    {
      // Returns the nullable value boxed, so a missing value comes back as null rather than 0.
      get
      {
        // Index order is fixed: 0 pressure, 1 temperature, 2 pulse, matching ValueCount 3.
        switch (index)
        {
          case 0: return this.Preasure;
          case 1: return this.Temperature;
          case 2: return this.Pulse;
          default:
            // Thrown for any index outside 0 to 2. The parameter name and message text name
            // another type and list only two values, so do not rely on them for this class.
            throw new ArgumentOutOfRangeException( "HyDatLogMeasurement[index]", index, "Für Index muß ein Wert aus {0=Druck, 1=Durchfluß} übergeben werden." );
        }
      }
    }

    /// <summary>
    /// The setters are private, so a measurement cannot change after construction.
    /// </summary>
    private float? _preasure;

    /// <summary>
    /// Druckwert in Bar.
    /// </summary>
    public float? Preasure
    {
      get { return this._preasure; }
      private set { this._preasure = value; }
    }

    private float? _temperature;

    /// <summary>
    /// Temperaturwert.
    /// </summary>
    public float? Temperature
    {
      get { return this._temperature; }
      private set { this._temperature = value; }
    }

    /// <summary>
    /// An unsigned pulse count, unlike the float pressure and temperature.
    /// </summary>
    private UInt32? _pulse;

    /// <summary>
    /// Durchflusswert in m³.
    /// </summary>
    public UInt32? Pulse
    {
      get { return this._pulse; }
      private set { this._pulse = value; }
    }

  }
}
