/*
 * Holds one measurement record (three IDs, a timestamp and optional pressure and flow readings)
 * and serializes it to and from a binary layout that Length counts as 29 bytes. Write and Read
 * must walk the fields in the same order, because nothing else marks where one field ends. A
 * deletion mark is a bit in the leading flag byte rather than a removal. A missing reading is
 * stored as flag bit 0x02 plus a NaN placeholder, so the record keeps the same size.
 */
using System;
using System.IO;
using TELTAVIO.Devices;

namespace TELTAVIO.Data.V1.Core
{
    public class HyDatLogMesurementRow
    {
        #region Constructor
        public HyDatLogMesurementRow()
        {
            this.RowFlags = 0;
            this.ID = 0;
            this.RecordID = 0;
            this.Number = 0;
            this.Stamp = new TELTAVIODateTime();
            this.Preasure = null;
            this.Flow = null;
        }
        #endregion

        #region Properties
        public bool IsDeleted
        {
            get
            {
                // Bit 0x1 of RowFlags is the deletion mark. The other bits are written and read
                // back with the byte but are not interpreted here.
                return (this.RowFlags & 0x1) > 0;
            }
        }
        #endregion

        #region Methods
        public void Delete()
        {
            // Only sets the bit; nothing in this class clears it. Write stores it as part of
            // RowFlags.
            this.RowFlags |= 0x1;
        }
        #endregion

        #region Static Values
        public static int Length
        {
            get
            {
                // The sum is 1 + 4 + 4 + 4 + 6 + 1 + 4 + 1 + 4 = 29 bytes. The 6 holds only if the
                // stamp array that Write emits is as long as the six bytes Read consumes.
                int length = 0;
                length += 1;                    // Flags
                length += sizeof(uint);         // ID
                length += sizeof(uint);         // RecordID
                length += sizeof(uint);         // Number
                length += 6;                    // Stamp
                length += sizeof(byte);         // PreasureFlag
                length += sizeof(Single);       // Preasure
                length += sizeof(byte);         // FlowFlag
                length += sizeof(Single);       // Flow            
                return length;
            }
        }
        #endregion

        #region Protected Values

        /// <summary>
        /// The first byte of every record, holding the deletion bit.
        /// </summary>
        protected byte RowFlags;
        #endregion

        #region Public Value
        public uint ID;
        public uint RecordID;
        public uint Number;
        public TELTAVIODateTime Stamp; 
        public System.Single? Preasure;
        public System.Single? Flow;
        #endregion

        #region Protected Values
        protected byte PreasureFlag
        {
            get
            {
                // Bit 0x02 means no pressure reading. Read turns a set bit into null and ignores
                // the float stored after it.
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
            s.Write(RowFlags);
            s.Write(ID);
            s.Write(RecordID);
            s.Write(Number);
            // Write emits as many bytes as ToArray returns, while Read always takes six, so the
            // two stay aligned only for a six-byte stamp.
            byte[] buffer = Stamp.ToArray();
            s.BaseStream.Write(buffer, 0, buffer.Length);
            s.Write(PreasureFlag);
            if (Preasure.HasValue)
            {
                s.Write(Preasure.Value);
            }
            else
            {
                // The NaN placeholder keeps the record at full length when the value is missing.
                // The flag byte, not the NaN, is what marks the value absent.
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
            byte[] buffer = new byte[6];
            RowFlags = s.ReadByte();
            ID = s.ReadUInt32();
            RecordID = s.ReadUInt32();
            Number = s.ReadUInt32();
            s.BaseStream.Read(buffer, 0, buffer.Length);
            // Assign fills the existing Stamp object instead of replacing it, so Stamp must not be
            // null when Read runs; the constructor supplies one.
            Stamp.Assign(buffer, 0);

            byte pflags = s.ReadByte();
            // The float is read even when the flag says absent, so the stream is left at the next
            // field.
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
