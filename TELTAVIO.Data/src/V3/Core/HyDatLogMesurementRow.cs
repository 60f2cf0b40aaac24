/*
 * Holds a measurement record with 64-bit IDs that implements the row interfaces and remembers the
 * stream offset at which it was last written or read. Write and Read share one order: flag byte,
 * three UInt64 IDs, a 9-byte DataConverter stamp, then a flag byte and a float each for pressure
 * and flow. A missing reading is flag bit 0x02 plus a NaN placeholder, so each record keeps the
 * size given by Length. A deletion mark is bit 0x1 of the flag byte.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
    public class HyDatLogMesurementRow : IMeasurementDataRow, IDataRow
    {
        #region Constructor
        public HyDatLogMesurementRow()
        {
            this.RowFlags = 0;
            this.ID = 0;
            this.RecordID = 0;
            this.Number = 0;
            this.Stamp = new DateTime();
            this.Preasure = null;
            this.Flow = null;
            
        }
        #endregion

        #region Properties
        public bool IsDeleted
        {
            get
            {
                return (this.RowFlags & 0x1) > 0;
            }
        }

        /// <summary>
        /// Returns the static Length from an instance, so code that holds only the row object can
        /// get the record size.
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
            // Null until Write or Read records where the record starts in the stream.
            get;
            private set;
        }
        #endregion

        #region Methods
        public void Delete()
        {
            // Only sets the bit; nothing in this class clears it.
            this.RowFlags |= 0x1;
        }
        #endregion

        #region Static Values
        /// <summary>
        /// Fixed by hand at 1 + 8 + 8 + 8 + 9 + 1 + 4 + 1 + 4 = 44 bytes, so it must be updated
        /// whenever the field layout in Write or Read changes.
        /// </summary>
        public static readonly int Length = 44;
        
        #endregion

        #region Protected Values

        protected byte RowFlags;
        #endregion

        #region Public Value
        public System.UInt64 ID { get; set; }
        public System.UInt64 RecordID { get; set; }
        public System.UInt64 Number { get; set; }
        public DateTime Stamp { get; set; } 
        public System.Single? Preasure;
        public System.Single? Flow;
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
        #endregion

        #region Public Methods

        public void Write(BinaryWriter s) 
        {
            // Seeking by 0 from Current only returns the position before the first byte is
            // written. This needs a seekable stream; otherwise Seek throws NotSupportedException.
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
                // The NaN placeholder holds the pressure field's four bytes; the flag byte is what
                // marks the value absent.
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
        }

        public void Read(BinaryReader s)
        {
            byte[] buffer = new byte[9];
            // Taken before the first byte is read, so Address is the record's starting offset.
            Address = s.BaseStream.Seek(0, SeekOrigin.Current);
            RowFlags = s.ReadByte();
            ID = s.ReadUInt64();
            RecordID = s.ReadUInt64();
            Number = s.ReadUInt64();
            s.BaseStream.Read(buffer, 0, buffer.Length);
            Stamp = DataConverter.ConvertToBDateTime(buffer, 0);

            byte pflags = s.ReadByte();
            // The float is read regardless of the flag, so the reader stays aligned for the flow
            // fields.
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
        }

        #endregion



    }
}
