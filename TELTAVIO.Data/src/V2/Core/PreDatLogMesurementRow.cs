using System;
using System.IO;

namespace TELTAVIO.Data.V2.Core
{
    /// <summary>
    /// Hilfklasse, repräsentiert eine Messung einer Messfahrt als Zeile in einer MDB-Datei.
    /// </summary>
    public class PreDatLogMesurementRow
    {
        /// <summary>
        /// Bit 0x01 marks a soft-deleted row. The row stays in the file and the readers skip it.
        /// </summary>
        protected byte RowFlags;

        /// <summary>
        /// Primärschlüssel.
        /// </summary>
        public UInt32 ID;
        /// <summary>
        /// Fremdschlüssel.
        /// </summary>
        public UInt32 RecordID;
        /// <summary>
        /// Messung-Nummer innerhalb einer Messfahrt.
        /// </summary>
        public UInt32 Number;
        /// <summary>
        /// Datum und Zeit der Messung (STRM-Zeit).
        /// </summary>
        public DateTime Stamp;
        /// <summary>
        /// Meßwert der Barometersensors (bar) an der Stelle, an der die Messung stattfand.
        /// </summary>
        public Single? Preasure;
        /// <summary>
        /// Meßwert der Temperatur an der Stelle, an der die Messung stattfand.
        /// </summary>
        public Single? Temperature;
        /// <summary>
        /// Anzahl der Samples, die im Rahmen der Messung während der sich einstellenen Ruhelage ermittelt wurden.
        /// </summary>
        public UInt32? Pulse;

        public PreDatLogMesurementRow()
        {
            RowFlags = 0;
            ID = 0;
            RecordID = 0;
            Number = 0;
            Stamp = new DateTime();
            Preasure = null;
            Temperature = null;
            Pulse = null;
        }

        /// <summary>
        /// Liefert "wahr", wenn die Messung wegen Ignorierung gelöscht wurde.
        /// </summary>
        public Boolean IsDeleted
        {
            get { return (RowFlags & 0x01) != 0; }
        }
        /// <summary>
        /// Löscht die Messung.
        /// </summary>
        public void Delete()
        {
            // Deleting only sets the flag in memory. The row has to be written again for the
            // deletion to reach the file.
            RowFlags |= 0x01;
        }

        /// <summary>
        /// Bit 0x02 in a value flag means "no value". The value slot is still written, so the row
        /// keeps a fixed size.
        /// </summary>
        protected Byte PreasureFlag
        {
            get
            {
                Byte v = 0;
                if (!Preasure.HasValue)
                    v |= 0x02;
                return v;
            }
        }
        protected Byte TemperatureFlag
        {
            get
            {
                Byte v = 0;
                if (!Temperature.HasValue)
                    v |= 0x02;
                return v;
            }
        }
        protected Byte PulseFlag
        {
            get
            {
                Byte v = 0;
                if (!Pulse.HasValue)
                    v |= 0x02;
                return v;
            }
        }

        /// <summary>
        /// Liefert die Größe einer Instanz in Byte.
        /// </summary>
        public static Int32 Length
        {
            // Fixed on-disk size of a row: 1 + 4 + 4 + 4 + 9 + 3 × (1 + 4) = 37 bytes. Every row
            // must take exactly this many bytes, or sequential reads drift out of step.
            get
            {
                Int32 l = 0;
                l += 1;                                 // RowFlags
                l += 4;                                 // ID
                l += 4;                                 // RecordID
                l += 4;                                 // Number
                // The stamp uses a 9-byte encoding from DataConverter, not DateTime.ToBinary.
                l += 9;                                 // Stamp
                l += 1;                                 // Preasure.HasValue
                l += 4;                                 // Preasure.Value
                l += 1;                                 // Temperature.HasValue
                l += 4;                                 // Temperature.Value
                l += 1;                                 // Pulse.HasValue
                l += 4;                                 // Pulse.Value
                return l;
            }
        }

        /// <summary>
        /// Schreibt die Messung in die mit "s" geöffnete Datei.
        /// </summary>
        /// <param name="s">BinraryWriter einer MDB-Datei unter den Bedingung der Klasse.</param>
        public void Write(BinaryWriter s)
        {
            s.Write(RowFlags);
            s.Write(ID);
            s.Write(RecordID);
            s.Write(Number);
            // Stamp bytes go to the base stream directly. The BinaryWriter does no buffering of
            // its own here, so ordering is kept.
            Byte[] m = new Byte[9];
            DataConverter.ConvertToByteArray(Stamp, m, 0);
            s.BaseStream.Write(m, 0, m.Length);
            s.Write(PreasureFlag);
            if (Preasure.HasValue)
                s.Write(Preasure.Value);
            else
                s.Write(Single.NaN);

            s.Write(TemperatureFlag);
            if (Temperature.HasValue)
                s.Write(Temperature.Value);
            else
                s.Write(Single.NaN);

            s.Write(PulseFlag);
            if (Pulse.HasValue)
                s.Write(Pulse.Value);
            else
                s.Write(0u);
        }
        /// <summary>
        /// Ließt die Messung der mit "s" geöffneten Datei.
        /// </summary>
        /// <param name="s">BinraryWreader einer MDB-Datei unter den Bedingung der Klasse.</param>
        public void Read(BinaryReader s)
        {
            Byte[] m = new Byte[9];
            RowFlags = s.ReadByte();
            ID = s.ReadUInt32();
            RecordID = s.ReadUInt32();
            Number = s.ReadUInt32();
            s.BaseStream.Read(m, 0, m.Length);
            Stamp = DataConverter.ConvertToBDateTime(m, 0);
            byte v = s.ReadByte();
            // The value is always consumed, even when the flag says null, so the stream stays
            // aligned to the next field.
            Single f = s.ReadSingle();
            if ((v & 0x02) == 0)
                Preasure = f;
            else
                Preasure = null;
            v = s.ReadByte();
            f = s.ReadSingle();
            if ((v & 0x02) == 0)
                Temperature = f;
            else
                Temperature = null;
            v = s.ReadByte();
            UInt32 i = s.ReadUInt32();
            if ((v & 0x02) == 0)
                Pulse = i;
            else
                Pulse = null;
        }
    }
}
