/*
 * Holds a measurement record with 64-bit IDs and four optional readings: pressure, flow, turbidity
 * and conductivity. It can be built from a HyDatLogMesurementRow to carry that record over into
 * this larger layout. Write and Read share one order: flag byte, three UInt64 IDs, a 9-byte
 * DataConverter stamp, then a flag byte and a float for each reading in the order listed. A
 * missing reading is flag bit 0x02 plus a NaN placeholder, so every record has the size in Length.
 * Address keeps the stream offset of the last Write or Read, and bit 0x1 of the flag byte marks
 * deletion.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
    public class HyDatLogV2MesurementRow : IMeasurementDataRow, IDataRow
    {
        #region Constructor
        public HyDatLogV2MesurementRow()
        {
            this.RowFlags = 0;
            this.ID = 0;
            this.RecordID = 0;
            this.Number = 0;
            this.Stamp = new DateTime();
            this.Preasure = null;
            this.Flow = null;
            this.Turbidity = null;
            this.Conductivity = null;

        }
        /// <summary>
        /// Copies RecordID, Number, Stamp, pressure and flow from the source. ID starts at 0, the
        /// flag byte is cleared and Address is unset, so the source's deletion mark and position
        /// are not carried over. Turbidity and conductivity start absent.
        /// </summary>
        public HyDatLogV2MesurementRow(HyDatLogMesurementRow source)
        {
            this.RowFlags = 0;
            this.ID = 0;
            this.RecordID = source.RecordID;
            this.Number = source.Number;
            this.Stamp = source.Stamp;

            // A null source reading stays null; a present one is copied as its float value.
            if (source.Preasure.HasValue)
            {
                this.Preasure = (float)source.Preasure;
            }
            else
            {
                this.Preasure = null;
            }

            if (source.Flow.HasValue)
            {
                this.Flow = (float)source.Flow;
            }
            else
            {
                this.Flow = null;
            }

            this.Turbidity = null;
            this.Conductivity = null;

        }
        #endregion

        #region Properties
        public UInt64 ID { get; set; }
        public UInt64 RecordID { get; set; }
        public UInt64 Number { get; set; }
        public DateTime Stamp { get; set; }

        public bool IsDeleted
        {
            get
            {
                return (this.RowFlags & 0x1) > 0;
            }
        }

        /// <summary>
        /// Returns the static Length from an instance, so code that holds only the row object can
        /// read the record size.
        /// </summary>
        public int RowLength
        {
            get
            {
                return Length;
            }
        }

        /// <summary>
        /// Position im Stream im der Datensatz geschrieben wurde
        /// </summary>
        public Int64? Address
        {
            // Null until Write or Read records where this record starts in the stream.
            get;
            private set;
        }
        #endregion

        #region Methods
        public void Delete()
        {
            // Only sets the deletion bit; this class never clears it.
            this.RowFlags |= 0x1;
        }
        #endregion

        public Single? Preasure;
        public Single? Flow;

        public Single? Turbidity;
        public Single? Conductivity;


        #region Static Values
        /// <summary>
        /// Fixed by hand at 1 + 8 + 8 + 8 + 9 + 4 × (1 + 4) = 54 bytes, so it has to follow any
        /// change to Write or Read.
        /// </summary>
        public static readonly int Length = 54;
        #endregion

        #region Protected Values

        protected byte RowFlags;
        #endregion

       

        #region Protected Values
        protected byte PreasureFlag
        {
            get
            {
                byte bVal = 0;
                if (!Preasure.HasValue)
                {
                    bVal |= 0x02;
                }
                return bVal;
            }
        }

        protected byte FlowFlag
        {
            get
            {
                byte bVal = 0;
                if (!Flow.HasValue)
                {
                    bVal |= 0x02;
                }
                return bVal;
            }
        }

        /// <summary>
        /// As for pressure and flow, bit 0x02 marks a missing turbidity reading. It is the only bit
        /// this property ever sets.
        /// </summary>
        protected byte TurbidityFlag
        {
            get
            {
                byte bVal = 0;
                if (!Turbidity.HasValue)
                {
                    bVal |= 0x02;
                }
                return bVal;
            }
        }
        protected byte ConductivityFlag
        {
            get
            {
                byte bVal = 0;
                if (!Conductivity.HasValue)
                {
                    bVal |= 0x02;
                }
                return bVal;
            }
        }
        #endregion

        #region Public Methods

        public void Write(BinaryWriter s)
        {
            // Seeking by 0 from Current returns the record's starting offset without moving. A
            // non-seekable stream makes Seek throw NotSupportedException before anything is
            // written.
            Address = s.BaseStream.Seek(0, SeekOrigin.Current);
            s.Write(RowFlags);
            s.Write(ID);
            s.Write(RecordID);
            s.Write(Number);

            byte[] buffer = new byte[9];
            DataConverter.ConvertToByteArray(Stamp, buffer, 0);
            s.BaseStream.Write(buffer, 0, buffer.Length);

            s.Write(PreasureFlag);
            if (Preasure.HasValue)
            {
                s.Write(Preasure.Value);
            }
            else
            {
                s.Write(System.Single.NaN);
            }
            s.Write(FlowFlag);
            if (Flow.HasValue)
            {
                s.Write(Flow.Value);
            }
            else
            {
                s.Write(System.Single.NaN);
            }

            // Turbidity and conductivity come after flow and add 10 bytes to the 44-byte
            // HyDatLogMesurementRow layout, giving the 54 in Length.
            s.Write(TurbidityFlag);
            if (Turbidity.HasValue)
            {
                s.Write(Turbidity.Value);
            }
            else
            {
                s.Write(System.Single.NaN);
            }

            s.Write(ConductivityFlag);
            if (Conductivity.HasValue)
            {
                s.Write(Conductivity.Value);
            }
            else
            {
                // The NaN placeholder keeps the record at 54 bytes even when conductivity is
                // absent.
                s.Write(System.Single.NaN);
            }
        }

        public void Read(BinaryReader s)
        {
            byte[] buffer = new byte[9];
            // Taken before the first byte is read, so Address is the record's start rather than
            // its end.
            Address = s.BaseStream.Seek(0, SeekOrigin.Current);
            RowFlags = s.ReadByte();
            ID = s.ReadUInt64();
            RecordID = s.ReadUInt64();
            Number = s.ReadUInt64();
            s.BaseStream.Read(buffer, 0, buffer.Length);
            Stamp = DataConverter.ConvertToBDateTime(buffer, 0);

            byte pflags = s.ReadByte();
            System.Single tempPreasure = s.ReadSingle();
            if ((pflags & 0x02) > 0)
            {
                Preasure = null;
            }
            else
            {
                Preasure = tempPreasure;
            }

            byte fflags = s.ReadByte();
            System.Single tempFlow = s.ReadSingle();
            if ((fflags & 0x02) > 0)
            {
                Flow = null;
            }
            else
            {
                Flow = tempFlow;
            }

            byte tflags = s.ReadByte();
            // Each float is read even when flagged absent, so the four flag-and-value pairs stay
            // at fixed offsets.
            System.Single tempTurbidity = s.ReadSingle();
            if ((tflags & 0x02) > 0)
            {
                Turbidity = null;
            }
            else
            {
                Turbidity = tempTurbidity;
            }

            byte cflags = s.ReadByte();
            System.Single tempConductivity = s.ReadSingle();
            // Conductivity is the last field, so after this read the stream sits at the start of
            // the next record.
            if ((cflags & 0x02) > 0)
            {
                Conductivity = null;
            }
            else
            {
                Conductivity = tempConductivity;
            }


        }
        #endregion
    }
}
