namespace TELTAVIO.Data.V3.Core {
    using System;

    /// <summary>
    /// Datenklasse zur Strukturierung und Serialisierung eines Datensatzes.
    /// Eine Records kann physikalisch in mehrere Files in der Datenbank aufgeteilt sein.
    /// Diese Informationen werden in einer dieser Klassen serialisiert abgelegt.
    /// </summary>
    public class RecordInfoRow : IDataRow {
        #region Fields
        /// <summary>
        /// Flaggen für diese Zeile. Die Bedeutung der Flaggen ist auf den jeweulig virtuellen Format abhängig.
        /// </summary>
        protected byte RowFlags;
        #endregion

        #region Constructors
        /// <summary>
        /// Erstellt eine neue Instanz der <see cref="RecordInfoRow"/>-Klasse.
        /// </summary>
        public RecordInfoRow() {
            this.RowFlags = 0;
            this.ID = 0;
            this.LoggerVersion = new Version();
            this.RecordStopInfo = 0;

            this.Reserved1 = 0;
            this.Reserved2 = 0;
            this.Reserved3 = 0;
            this.Reserved4 = 0;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gibt die Reihenfolge der RecordInfoRow in der Tabelle an.
        /// </summary>
        public ulong ID { get; set; }

        /// <summary>
        /// Welchem Record gehören diese Informationen.
        /// </summary>
        public ulong RecordID { get; set; }

        /// <summary>
        /// Gibt den Zeitpunkt der Übertragung an.
        /// </summary>
        public DateTime DownloadDateTime { get; set; }

        /// <summary>
        /// Gibt die Version der verwendeten Firmware des Loggers an.
        /// </summary>
        public Version LoggerVersion { get; set; }

        /// <summary>
        /// Wiki-Parameter Stopp des Sensors
        ///     0 : Logger wurde nicht angehalten
        ///     1 : Logger wurde manuell angehalten (Taster)
        ///     2 : Logger wurde über PC gestoppt
        /// 
        /// </summary>
        public byte RecordStopInfo { get; set; }

        /// <summary>
        /// Reserved: Padding for Word Allignment with 2 byte
        /// </summary>
        public byte Reserved1 { get; set; }
        /// <summary>
        /// Reserved: Padding for Word Allignment with 4 byte
        /// </summary>
        public byte Reserved2 { get; set; }
        /// <summary>
        /// Reserved: Padding for Word Allignment with 8 byte
        /// </summary>
        public byte Reserved3 { get; set; }
        /// <summary>
        /// Reserved: Padding
        /// </summary>
        public uint Reserved4 { get; set; }

        /// <summary>
        /// Wahr, falls der Eintrag als gelöscht markiert wurde.
        /// </summary>
        public bool IsDeleted {
            // Bit 0 of RowFlags is the deletion mark. Delete sets it, and nothing shown here
            // clears it.
            get { return (this.RowFlags & 0x01) != 0; }
        }

        /// <summary>
        /// Gibt die Länge des serialisierten Records in Bytes an.
        /// </summary>
        public int RowLength {
            // Every row has the same fixed size, so rows can be found by position.
            get { return Length; }
        }
        #endregion

        #region Static Fields
        /// <summary>
        /// Die Länge der serialisierten Instanzen dieser Klasse.
        /// </summary>
        public static readonly int Length = 49;
        #endregion

        #region Methods (IDataRow)
        /// <summary>
        /// Setzt das Flag, dass dieser Datensatz zum Löschen vorgesehen ist.
        /// </summary>
        public void Delete() {
            // Rows are only marked here and are not removed. Readers must check IsDeleted.
            this.RowFlags |= 0x01;
        }

        /// <summary>
        /// Schreibt den Datensatz ins Binärformat.
        /// </summary>
        /// <param name="s">BinaryWriter, der die Daten aufnehmen soll.</param>
        public void Write(System.IO.BinaryWriter s) {
            s.Write(this.RowFlags);
            s.Write(this.ID);
            s.Write(this.RecordID);
            // Only the ticks are stored, so DateTimeKind is lost and comes back as Unspecified.
            s.Write(this.DownloadDateTime.Ticks);
            s.Write(this.LoggerVersion.Major);
            s.Write(this.LoggerVersion.Minor);
            // A Version created without build or revision returns -1 for those parts. They are
            // written as -1 and read back as 0.
            s.Write(this.LoggerVersion.Build);
            s.Write(this.LoggerVersion.Revision);
            s.Write(this.RecordStopInfo);

            s.Write(this.Reserved1);
            s.Write(this.Reserved2);
            s.Write(this.Reserved3);
            s.Write(this.Reserved4);
        }

        /// <summary>
        /// Lädt den Datensatz aus dem Binärformat.
        /// </summary>
        /// <param name="s">BinaryReader, der die Daten enthält.</param>
        public void Read(System.IO.BinaryReader s) {
            this.RowFlags = s.ReadByte();
            this.ID = s.ReadUInt64();
            this.RecordID = s.ReadUInt64();
            // Ticks outside the DateTime range make the constructor throw, and such rows fall back
            // to MinValue.
            try {
                this.DownloadDateTime = new DateTime(s.ReadInt64());
            } catch (Exception) {
                this.DownloadDateTime = DateTime.MinValue;
            }
            try {
                int maj, min, bld, rev;
                maj = s.ReadInt32();
                min = s.ReadInt32();
                bld = s.ReadInt32();
                rev = s.ReadInt32();
                // The Version constructor rejects negative parts, so stored -1 values are turned
                // into 0 first.
                if (maj < 0) maj = 0;
                if (min < 0) min = 0;
                if (bld < 0) bld = 0;
                if (rev < 0) rev = 0;
                this.LoggerVersion = new Version(maj, min, bld, rev);
            } catch (Exception) {
                // If the version cannot be built, it falls back to 0.0.
                this.LoggerVersion = new Version();
            }
            // The reserved fields are still read, so the reader consumes all 49 bytes of the row.
            this.RecordStopInfo = s.ReadByte();
            this.Reserved1 = s.ReadByte();
            this.Reserved2 = s.ReadByte();
            this.Reserved3 = s.ReadByte();
            this.Reserved4 = s.ReadUInt32();
        }
        #endregion
    }
}
