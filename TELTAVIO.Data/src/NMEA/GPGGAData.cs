namespace TELTAVIO.Data.NMEA {
    using System;
    using System.Text;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Serialisiert eine GPGGA NMEA 0183 Anweisung
    /// </summary>
    public class GPGGAData {
        /// <summary>
        /// Bit 0 of the leading flags byte in the binary form; it is set only when DGPSRef holds a
        /// value.
        /// </summary>
        private const int Nullable_BitNumber_DGPSRef = 1;
        private float utcTimeData;
        private float latitude;
        private char latitudeOrientation;
        private CoordinateValue latitudeValue;
        private float longitude;
        private char longitudeOrientation;
        private CoordinateValue longitudeValue;
        private byte quality;
        private byte numberOfSatellites;
        private float dilutionOfPrecision;
        private float meanSeaLevel;
        private char meanSeaLevelUnit;
        private float geoidalSeparation;
        private char geoidalSeparationUnit;
        private float age;
        private System.Nullable<ushort> dGPSRef;

        #region Constructors
        /// <summary>
        /// Creates a new instance of the GPGGA class.
        /// </summary>
        private GPGGAData() { }

        /// <summary>
        /// Creates a new instance of the GPGGA class.
        /// </summary>
        public GPGGAData(float uTCTimeData, 
                         float latitude, 
                         char latitudeOrientation, 
                         float longitude, 
                         char longitudeOrientation, 
                         byte quality, 
                         byte numberOfSatellites, 
                         float dilutionOfPrecision, 
                         float meanSeaLevel, 
                         char meanSeaLevelUnit, 
                         float geoidalSeparation, 
                         char geoidalSeparationUnit, 
                         float age, 
                         UInt16? dGPSRef) {
            this.UTCTimeData = uTCTimeData;
            this.Latitude = latitude;
            this.LatitudeOrientation = latitudeOrientation;
            this.Longitude = longitude;
            this.LongitudeOrientation = longitudeOrientation;
            this.Quality = quality;
            this.NumberOfSatellites = numberOfSatellites;
            this.DilutionOfPrecision = dilutionOfPrecision;
            this.MeanSeaLevel = meanSeaLevel;
            this.MeanSeaLevelUnit = meanSeaLevelUnit;
            this.GeoidalSeparation = geoidalSeparation;
            this.GeoidalSeparationUnit = geoidalSeparationUnit;
            this.Age = age;
            this.DGPSRef = dGPSRef;

            // en-GB gives '.' as the decimal separator, so the text form does not depend on the
            // machine's culture.
            CultureInfo ci = new System.Globalization.CultureInfo("en-GB");
            // The coordinate values are rebuilt from the same ddmm.mmmm text as the NMEA field, so
            // both constructors produce matching values.
            this.LatitudeValue = new CoordinateValue(string.Format(ci, "{0:0000.0000}", this.Latitude), this.LatitudeOrientation.ToString());
            this.LongitudeValue = new CoordinateValue(string.Format(ci, "{0:0000.0000}", this.Longitude), this.LongitudeOrientation.ToString());
        }

        /// <summary>
        /// Erzeugt eine neue Instanz der GPGGA Klasse. Diese wird anhand 
        /// des Datensatzes (NMEA Zeichenkette) initialisiert.
        /// </summary>
        /// <param name="data">NMEA Zeichenkette</param>
        public GPGGAData(string data) {
            CultureInfo ci = new CultureInfo("en-GB");
            // The checksum is also split off at '*', so a complete sentence gives at least 15
            // fields, with the checksum as the last one.
            String[] records = Regex.Split(data, @"[,*]");

            // Too few fields means index 14 below would not exist, so such a line is rejected up
            // front.
            if (records == null || records.Length < 15) throw new NMEAException("Ungültiger NMEA Datensatz.\r\n" + data);
            if (string.Compare(records[0], "$GPGGA") != 0) throw new NMEAException("Ungültiger GPGGA Datensatz.\r\n" + data);

            // Convert.ToSingle throws on an empty field, so time, position, DOP, altitude and
            // separation must always be present.
            this.UTCTimeData = Convert.ToSingle(records[1], ci);
            this.Latitude = Convert.ToSingle(records[2], ci);
            // Anything other than exactly "N" is taken as 'S', including an empty field.
            if (string.Compare(records[3], "N") == 0)
                this.LatitudeOrientation = 'N';
            else
                this.LatitudeOrientation = 'S';
            this.LatitudeValue = new CoordinateValue(records[2], records[3]);

            this.Longitude = Convert.ToSingle(records[4], ci);
            // Anything other than exactly "E" is taken as 'W', including an empty field.
            if (string.Compare(records[5], "E") == 0)
                this.LongitudeOrientation = 'E';
            else
                this.LongitudeOrientation = 'W';
            this.LongitudeValue = new CoordinateValue(records[4], records[5]);

            this.Quality = Convert.ToByte(records[6]);
            this.NumberOfSatellites = Convert.ToByte(records[7]);
            this.DilutionOfPrecision = Convert.ToSingle(records[8], ci);
            this.MeanSeaLevel = Convert.ToSingle(records[9], ci);
            // An empty unit field leaves the unit as '\0'.
            if (!string.IsNullOrEmpty(records[10])) this.MeanSeaLevelUnit = records[10][0];
            this.GeoidalSeparation = Convert.ToSingle(records[11], ci);
            if (!string.IsNullOrEmpty(records[12])) this.GeoidalSeparationUnit = records[12][0];
            // The age field is empty when there is no differential correction. NaN marks it as
            // missing, and ToString leaves that field empty again.
            if (!string.IsNullOrEmpty(records[13].Trim()))
                this.Age = Convert.ToSingle(records[13], ci);
            else
                this.Age = Single.NaN;
            // An empty station field becomes null, which Write stores as 0xFFFF with flag bit 0
            // cleared.
            if (!string.IsNullOrEmpty(records[14].Trim()))
                this.DGPSRef = Convert.ToUInt16(records[14]);
            else
                this.DGPSRef = null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Liefert die Länge einer GPGGA NMEA Anweisung 
        /// im Binärformat für die serialisierte Speicherung.
        /// </summary>
        public static int Length {
            // 1 flags + 4 time + 4+1 latitude + 4+1 longitude + 1 quality + 1 satellites + 4 DOP +
            // 4+1 altitude + 4+1 separation + 4 age + 2 station = 37 bytes. Change this whenever
            // Write or Read changes.
            get { return 37; }
        }

        /// <summary>
        /// Gibt den UTC Zeit Wert im Format 
        /// hhmmss.ss zurück.
        /// </summary>
        public float UTCTimeData {
            get { return this.utcTimeData; }
            private set { this.utcTimeData = value; }
        }

        /// <summary>
        /// Gibt die UTC Zeit zurück.
        /// </summary>
        public DateTime UTCTime {
            get {
                int partHours, partMinutes, partSeconds, partSeconds100;
                // Example: 123519.5 becomes "123519.50", which gives 12:35:19 and 50 hundredths,
                // or 500 ms.
                string strValue = string.Format("{0:000000.00}", UTCTimeData);
                partHours = Convert.ToInt32(strValue.Substring(0, 2));
                partMinutes = Convert.ToInt32(strValue.Substring(2, 2));
                partSeconds = Convert.ToInt32(strValue.Substring(4, 2));
                partSeconds100 = Convert.ToInt32(strValue.Substring(7, 2));
                // The sentence carries no date, so the date is today's local date even though the
                // time is UTC. Around midnight the result can land on the wrong day.
                return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                    partHours, partMinutes, partSeconds, partSeconds100 * 10);
            }
        }

        /// <summary>
        /// Gibt die Position als Breitengrad im Format ddmm.mmmm an.
        /// </summary>
        public float Latitude {
            get { return this.latitude; }
            private set { this.latitude = value; }
        }

        /// <summary>
        /// Gibt die Position als Breitengrad im Format N/S an.
        /// </summary>
        public char LatitudeOrientation {
            get { return this.latitudeOrientation; }
            private set { this.latitudeOrientation = value; }
        }

        public CoordinateValue LatitudeValue {
            get { return this.latitudeValue; }
            private set { this.latitudeValue = value; }
        }

        /// <summary>
        /// Gibt die Position als Längengrad im Format dddmm.mmmm an.
        /// </summary>
        public float Longitude {
            get { return this.longitude; }
            private set { this.longitude = value; }
        }

        /// <summary>
        /// Gibt die Position als Längengrad im Format E/W an.
        /// </summary>
        public char LongitudeOrientation {
            get { return this.longitudeOrientation; }
            private set { this.longitudeOrientation = value; }
        }

        public CoordinateValue LongitudeValue {
            get { return this.longitudeValue; }
            private set { this.longitudeValue = value; }
        }

        /// <summary>
        /// 0 - fix not available
        /// 1 - GPS fix
        /// 2 - Differential GPS fix
        /// Usage in this standard: 
        /// 0 - position fix not available or invalid (0)
        /// 1 - valid position fix, SPS mode (1)
        /// 2 - valid position fix differential GPS mode (QS)
        /// 3 - post processed position, surveyor grade (QS)
        /// 4 - valid position fix, high-accuracy RTK mode (QS)
        /// 5 - valid position fix, flt-accuracy RTK mode (QS)
        /// 6 - dead reckoning mode
        /// 7 - inertial unit mode
        /// 8 - manual input, fixed position
        /// 9 - PPS mode (most accurate)
        /// </summary>
        public byte Quality {
            get { return this.quality; }
            private set { this.quality = value; }
        }

        /// <summary>
        /// Anzahl der Satelliten im Erfassungsbereich. 
        /// </summary>
        public byte NumberOfSatellites {
            get { return this.numberOfSatellites; }
            private set { this.numberOfSatellites = value; }
        }

        /// <summary>
        /// Dilution of precision, HDOP (horizontal dilution of precision)
        /// </summary>
        public float DilutionOfPrecision {
            get { return this.dilutionOfPrecision; }
            private set { this.dilutionOfPrecision = value; }
        }

        /// <summary>
        /// Höhe des Sensors über dem Meeresspiegel.
        /// </summary>
        public float MeanSeaLevel {
            get { return this.meanSeaLevel; }
            private set { this.meanSeaLevel = value; }
        }

        /// <summary>
        /// Einheit für MeanSeaLevel (in der Regel M für Meter)
        /// </summary>
        public char MeanSeaLevelUnit {
            get { return this.meanSeaLevelUnit; }
            private set { this.meanSeaLevelUnit = value; }
        }

        /// <summary>
        /// Trennung zwischen Meeresspiegel und WGS-84 Ellipsoid.
        /// </summary>
        public float GeoidalSeparation {
            get { return this.geoidalSeparation; }
            private set { this.geoidalSeparation = value; }
        }

        /// <summary>
        /// Einheit für GeoidalSeparation (in der Regel M für Meter)
        /// </summary>
        public char GeoidalSeparationUnit {
            get { return this.geoidalSeparationUnit; }
            private set { this.geoidalSeparationUnit = value; }
        }

        /// <summary>
        /// Alter des DGPs Rohwertes.
        /// </summary>
        public float Age {
            get { return this.age; }
            private set { this.age = value; }
        }

        /// <summary>
        /// DGPS Referenzstation.
        /// </summary>
        public ushort? DGPSRef {
            get { return this.dGPSRef; }
            private set { this.dGPSRef = value; }
        }
        #endregion

        /// <summary>
        /// Liefert den kompletten NMEA 0183 Datensatz der GPGGA Nachricht
        /// Die Checksumme wird dabei korrekt berechnet.
        /// </summary>
        /// <returns>NMEA Zeile für GPGGA</returns>
        public override string ToString() {
            StringBuilder sb = new StringBuilder(80);
            CultureInfo ci = new CultureInfo("en-GB");

            sb.Append("$GPGGA,");
            sb.AppendFormat(ci, "{0:000000.00},", this.UTCTimeData);
            sb.AppendFormat(ci, "{0:0000.0000},", this.Latitude);
            sb.Append(this.LatitudeOrientation);
            sb.Append(',');
            sb.AppendFormat(ci, "{0:00000.0000},", this.Longitude);
            sb.Append(this.LongitudeOrientation);
            sb.Append(',');
            // Quality is an integer, so no culture is needed here.
            sb.AppendFormat("{0},", Quality);
            sb.AppendFormat("{0:D2},", NumberOfSatellites);
            sb.AppendFormat(ci, "{0:0.0},", DilutionOfPrecision);
            sb.AppendFormat(ci, "{0:0.0},", MeanSeaLevel);
            sb.Append(MeanSeaLevelUnit);
            sb.Append(',');
            sb.AppendFormat(ci, "{0:0.0},", GeoidalSeparation);
            sb.Append(GeoidalSeparationUnit);
            sb.Append(',');
            // A NaN age writes nothing, which leaves an empty field between the commas.
            if (!Single.IsNaN(Age)) sb.AppendFormat(ci, "{0:0.0}", Age);
            sb.Append(',');
            // A null DGPSRef formats as an empty string, leaving the last field empty.
            sb.AppendFormat("{0:D4}", DGPSRef);
            sb.Append('*');
            // The checksum covers the text between '$' and '*', so the '*' must already be
            // appended.
            sb.Append(CalculateChecksum(sb.ToString()));

            return sb.ToString();
        }

        /// <summary>
        /// Ermittelt die NMEA Prüfsumme der gegebenen Zeichenkette.
        /// </summary>
        /// <param name="data">NMEA Datensatz ($..*00)</param>
        /// <returns>Die berechnete Prüfsumme als Zeichenkette. Leere Zeichenkette, falls nicht vorhanden</returns>
        public static string CalculateChecksum(string data) {
            // Without '*' there is no end marker, and an empty string is returned.
            int posAsterix = data.IndexOf('*');
            if (posAsterix < 0) return String.Empty;

            // The XOR starts with the first character after '$'. If '$' is missing, IndexOf gives
            // -1 and the XOR starts at the first character of the string. Example: "$A,*" gives
            // 0x41 ^ 0x2C = 0x6D, returned as "6D".
            byte checksum = Convert.ToByte(data[data.IndexOf('$') + 1]);
            for (int n = data.IndexOf('$') + 2; n < posAsterix; n++) {
                checksum ^= Convert.ToByte(data[n]);
            }
            return checksum.ToString("X2");
        }

        /// <summary>
        /// Schreibt die Daten des Sensors im Binärformat in den BinaryWriter.
        /// </summary>
        /// <param name="bw">BinaryWriter</param>
        public void Write(System.IO.BinaryWriter bw) {
            // Only bit 0 is used. Read checks the same bit to tell a real station from the
            // placeholder.
            byte flags = 0;
            if (this.DGPSRef != null) flags |= 1;

            bw.Write(flags);
            bw.Write(this.UTCTimeData);
            bw.Write(this.Latitude);
            // Character fields are stored as one byte each, so Convert.ToByte throws on characters
            // above 255.
            byte bOrientation = Convert.ToByte(this.LatitudeOrientation);
            bw.Write(bOrientation);
            bw.Write(this.Longitude);
            bOrientation = Convert.ToByte(this.LongitudeOrientation);
            bw.Write(bOrientation);
            bw.Write(this.Quality);
            bw.Write(this.NumberOfSatellites);
            bw.Write(this.DilutionOfPrecision);
            bw.Write(this.MeanSeaLevel);
            bOrientation = Convert.ToByte(this.MeanSeaLevelUnit);
            bw.Write(bOrientation);
            bw.Write(this.GeoidalSeparation);
            bOrientation = Convert.ToByte(this.GeoidalSeparationUnit);
            bw.Write(bOrientation);
            // The age is stored even when it is NaN, and it comes back as NaN.
            bw.Write(this.Age);
            // The placeholder keeps every record exactly Length bytes long, whether or not a
            // station is present.
            if (this.DGPSRef != null)
                bw.Write(this.DGPSRef.Value);
            else
                bw.Write((UInt16)0xFFFF);
        }

        /// <summary>
        /// Liest die Daten des Sensors aus dem BinaryReader.
        /// </summary>
        /// <param name="s">BinaryReader mit den gespeicherten Daten</param>
        public static GPGGAData Read(System.IO.BinaryReader s) {
            // Field order here must match Write exactly, because the format has no field tags.
            GPGGAData gpgga = new GPGGAData();

            byte bflag = s.ReadByte();
            gpgga.UTCTimeData = s.ReadSingle();
            gpgga.Latitude = s.ReadSingle();
            byte latOrientation = s.ReadByte();
            gpgga.LatitudeOrientation = Convert.ToChar(latOrientation);
            gpgga.Longitude = s.ReadSingle();
            latOrientation = s.ReadByte();
            gpgga.LongitudeOrientation = Convert.ToChar(latOrientation);
            gpgga.Quality = s.ReadByte();
            gpgga.NumberOfSatellites = s.ReadByte();
            gpgga.DilutionOfPrecision = s.ReadSingle();
            gpgga.MeanSeaLevel = s.ReadSingle();
            latOrientation = s.ReadByte();
            gpgga.MeanSeaLevelUnit = Convert.ToChar(latOrientation);
            gpgga.GeoidalSeparation = s.ReadSingle();
            latOrientation = s.ReadByte();
            gpgga.GeoidalSeparationUnit = Convert.ToChar(latOrientation);
            gpgga.Age = s.ReadSingle();
            if ((bflag & 0x01) != 0) {
                gpgga.DGPSRef = s.ReadUInt16();
            } else {
                // The two placeholder bytes must still be consumed, so the stream stays aligned
                // with the next record.
                s.ReadUInt16();
                gpgga.DGPSRef = null;
            }

            // The coordinate values are not stored in the binary form, so they are rebuilt here
            // the same way the value constructor builds them.
            CultureInfo ci = new System.Globalization.CultureInfo("en-GB");
            gpgga.LatitudeValue = new CoordinateValue(string.Format(ci, "{0:0000.0000}", gpgga.Latitude), gpgga.LatitudeOrientation.ToString());
            gpgga.LongitudeValue = new CoordinateValue(string.Format(ci, "{0:0000.0000}", gpgga.Longitude), gpgga.LongitudeOrientation.ToString());

            return gpgga;
        }
    }
}
