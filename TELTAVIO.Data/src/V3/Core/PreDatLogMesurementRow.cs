using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Repräsentiert eine Datenzeile der PreDatLogMesurement Tabelle, die vor der Auslieferung
    /// verwendet wird
    /// </summary>
    public class PreDatLogMesurementRow
        : IMeasurementDataRow
    {
        #region Const Filds

        /// <summary>
        /// Länge der Datenzeile
        /// </summary>
        public static readonly int Length = 49;

        #endregion

        #region Fields

        /// <summary>
        /// Der Luftdruck kann bei diesem Datenlogger fehlen
        /// </summary>
        public float? Preasure;
        /// <summary>
        /// Die Temperatur kann bei diesem Datenlogger fehlen
        /// </summary>
        public float? Temperature;
        /// <summary>
        /// Der Umdrehungscounter
        /// </summary>
        public uint? Pulse;

        #endregion

        #region PropertiesAndEvents

        /// <summary>
        /// Zeilen Flags
        /// </summary>
        protected byte RowFlags;
        /// <summary>
        /// Bit 0 marks the row as deleted; Delete only ever sets it and nothing in this class
        /// clears it again.
        /// </summary>
        private ulong pID;
        /// <summary>
        /// Die ID wird durch die Tabelle gesetzt
        /// </summary>
        public ulong ID
        {
            get { return pID; }
            set { pID = value; }
        }
        /// <summary>
        /// ID vom Datensatz
        /// </summary>
        private ulong pRecordID;
        /// <summary>
        /// ID vom Datensatz
        /// </summary>
        public ulong RecordID
        {
            get { return pRecordID; }
            set { pRecordID = value; }
        }
        private ulong pNumber;
        /// <summary>
        /// Laufende Nummer des Wert für diesen Datensatz (0 beginnt)
        /// </summary>
        public ulong Number
        {
            get { return pNumber; }
            set { pNumber = value; }
        }
        /// <summary>
        /// Zeitstempel
        /// </summary>
        private DateTime pStamp;
        /// <summary>
        /// Zeitstempel
        /// </summary>
        public DateTime Stamp
        {
            get { return pStamp; }
            set { pStamp = value; }
        }
        /// <summary>
        /// Zeigt an, ob die Logzeile gelöscht wurde
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return ((RowFlags & 1) == 1);
            }
        }
        /// <summary>
        /// Länge der Logzeile
        /// </summary>
        public int RowLength
        {
            get { return Length; }
        }
        private long? pAddress;
        /// <summary>
        /// Wird nur beim Lesen von den Daten gesetzt, beim Schreiben nicht bearbeitet.
        /// </summary>
        public long? Address
        {
            get { return pAddress; }
            private set { pAddress = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public PreDatLogMesurementRow()
        {
            RowFlags = 0;
            ID = 0;
            RecordID = 0;
            Number = 0;
            Stamp = new DateTime();
            Preasure = new float?();
            Temperature = new float?();
            Pulse = new uint?();
            Address = new long?();
        }

        #endregion

        #region Base Members

        /// <summary>
        /// Die Logzeile als Gelöscht markieren
        /// </summary>
        public void Delete()
        {
            RowFlags |= 1;
        }

        #endregion

        #region Private and Protected Members

        /// <summary>
        /// Return the Flag byte with the IsPreasureExists bit.
        /// </summary>
        protected byte PreasureFlag
        {
            get
            {
                byte b = 0;
                // Bit 1 set means "value missing"; a present value leaves the flag byte at 0.
                if (!Preasure.HasValue) b |= 2;
                return b;
            }
        }
        /// <summary>
        /// Return the Flag byte with the IsTemperature bit.
        /// </summary>
        protected byte TemperatureFlag
        {
            get
            {
                byte b = 0;
                if (!Temperature.HasValue) b |= 2;
                return b;
            }
        }
        /// <summary>
        /// Return the Flag byte with the IsMagnetCount bit.
        /// </summary>
        protected byte PulseFlag
        {
            get
            {
                byte b = 0;
                if (!Pulse.HasValue) b |= 2;
                return b;
            }
        }

        #endregion

        #region IMeasurementDataRow Member

        /// <summary>
        /// Daten in Binär Writer schreiben
        /// </summary>
        /// <param name="s">Datenstrom</param>
        public void Write(BinaryWriter s)
        {
            // The start offset is captured before any byte is written, so Address names the first
            // byte of this row in the stream.
            Address = s.BaseStream.Seek(0, SeekOrigin.Current);

            s.Write(RowFlags);
            s.Write(ID);
            s.Write(RecordID);
            s.Write(Number);

            // The timestamp takes exactly 9 bytes, the size DataConverter.ConvertToByteArray
            // requires, and this keeps the row layout fixed.
            byte[] d = new byte[9];
            DataConverter.ConvertToByteArray(Stamp, d, 0);
            s.BaseStream.Write(d, 0, d.Length);

            // Each optional value is one flag byte plus a 4-byte slot that is always written, so
            // the row length stays the same whether or not a value is present.
            s.Write(PreasureFlag);
            // A missing pressure still writes NaN into its slot; on reading, only flag bit 1
            // decides presence, not the stored value.
            if (Preasure.HasValue)
                s.Write((float)Preasure);
            else
                s.Write(float.NaN);
            s.Write(TemperatureFlag);
            if (Temperature.HasValue)
                s.Write((float)Temperature);
            else
                s.Write(float.NaN);
            // A missing pulse count writes 0, which cannot be told apart from a real 0 without
            // flag bit 1.
            s.Write(PulseFlag);
            if (Pulse.HasValue)
                s.Write((uint)Pulse);
            else
                s.Write((uint)0);
        }
        /// <summary>
        /// Daten von Binär Reader lesen
        /// </summary>
        /// <param name="s">Datenstrom</param>
        public void Read(BinaryReader s)
        {
            byte[] d = new byte[9];

            // Read mirrors Write field by field and in the same order; changing the order or width
            // on one side breaks every stored row.
            Address = s.BaseStream.Seek(0, SeekOrigin.Current);

            RowFlags = s.ReadByte();
            ID = s.ReadUInt64();
            RecordID = s.ReadUInt64();
            Number = s.ReadUInt64();
            s.BaseStream.Read(d, 0, d.Length);
            Stamp = DataConverter.ConvertToBDateTime(d, 0);

            // The 4-byte value is read even when flag bit 1 says it is missing, so the stream
            // stays aligned to the next field.
            byte b = s.ReadByte();
            float f = s.ReadSingle();
            if ((b & 2) == 2)
                Preasure = new float?();
            else
                Preasure = f;

            b = s.ReadByte();
            f = s.ReadSingle();
            if ((b & 2) == 2)
                Temperature = new float?();
            else
                Temperature = f;

            b = s.ReadByte();
            uint i = s.ReadUInt32();
            if ((b & 2) == 2)
                Pulse = new uint?();
            else
                Pulse = i;
        }

        #endregion
    }
}
