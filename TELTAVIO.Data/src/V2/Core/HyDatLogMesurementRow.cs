/*
 * Holds one measurement record with a DateTime timestamp and optional pressure and flow readings,
 * stored in a layout that Length counts as 32 bytes. The order is: flag byte, three uint IDs, a
 * stamp that DataConverter packs into 9 bytes, then a flag byte and a float each for pressure and
 * flow. Write and Read must keep this order. A deletion mark is bit 0x1 of the flag byte. A
 * missing reading is flag bit 0x02 followed by a NaN placeholder, so each record has the same
 * size.
 */
using System;
using System.IO;
using TELTAVIO.Devices;

namespace TELTAVIO.Data.V2.Core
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
            // new DateTime() is DateTime.MinValue until an assignment or Read replaces it.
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
                // Bit 0x1 of RowFlags marks the row deleted. The byte is written and read whole,
                // so other bits survive a round trip.
                return (this.RowFlags & 0x1) > 0;
            }
        }
        #endregion

        #region Methods
        public void Delete()
        {
            // Sets the deletion bit only; nothing in this class clears it.
            this.RowFlags |= 0x1;
        }
        #endregion

        #region Static Values
        public static int Length
        {
            get
            {
                // The sum is 1 + 4 + 4 + 4 + 9 + 1 + 4 + 1 + 4 = 32 bytes. The 9 has to match the
                // stamp buffer size in Write and Read.
                int length = 0;
                length += 1;                    // Flags
                length += sizeof(uint);         // ID
                length += sizeof(uint);         // RecordID
                length += sizeof(uint);         // Number
                length += 9;                    // Stamp
                length += sizeof(byte);         // PreasureFlag
                length += sizeof(Single);       // Preasure
                length += sizeof(byte);         // FlowFlag
                length += sizeof(Single);       // Flow            
                return length;
            }
        }
        #endregion

        #region Protected Values

        protected byte RowFlags;
        #endregion

        #region Public Value
        public uint ID;
        public uint RecordID;
        public uint Number;
        public DateTime Stamp; 
        public System.Single? Preasure;
        public System.Single? Flow;
        #endregion

        #region Protected Values
        protected byte PreasureFlag
        {
            get
            {
                // Bit 0x02 signals a missing pressure reading. Read maps it back to null whatever
                // float follows.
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
            // The stamp buffer is always 9 bytes and is written in full, so the record length does
            // not depend on the date.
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
                // The placeholder keeps the flow field at its fixed offset when pressure is
                // absent.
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
            RowFlags = s.ReadByte();
            ID = s.ReadUInt32();
            RecordID = s.ReadUInt32();
            Number = s.ReadUInt32();
            s.BaseStream.Read(buffer, 0, buffer.Length);
            // Decodes the 9 bytes just read; the buffer offset 0 matches the offset used by Write.
            Stamp = DataConverter.ConvertToBDateTime(buffer, 0);

            byte pflags = s.ReadByte();
            // The float is consumed even when flagged absent, keeping the reader aligned for the
            // flow fields.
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
