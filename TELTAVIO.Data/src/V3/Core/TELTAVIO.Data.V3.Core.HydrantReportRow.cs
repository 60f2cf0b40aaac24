/*
 * Represents one hydrant report record and converts it to and from a fixed binary row slot. Write
 * and Read walk the same fields in the same order: a flag byte whose lowest bit marks deletion,
 * two 64-bit keys, fixed-width text, 16-bit numbers and three 5-byte dates. The table calls Read
 * with a reader already placed at a slot and Write at a chosen offset. Any change to field order
 * or widths must therefore be made in both methods and in Length.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
    public class HydrantReportRow : IDataRow
    {
        /// <summary>
        /// Bit 0 is the delete mark; the other bits are written and read back unchanged.
        /// </summary>
        protected byte RowFlags;
        /// <summary>
        /// Sum of the widths Write uses, when each text field takes the width passed to
        /// DataConverter: 1 flag + 8 ID + 8 RecordID = 17, text 380, seven Int16 14, one byte,
        /// three dates 15, and five 16-bit values 10, giving 437.
        /// </summary>
        public static readonly int Length = 437;
        private ulong pID;
        /// <summary>
        /// Stored right after ID; unlike ID, the table's Insert never assigns it.
        /// </summary>
        public ulong RecordID;

        public string TheDistrict;
        public string Street;
        public string CustomerHint;

        public string ValvesNo;
        public Int16 PlumbingFixtures;
        public Int16 Manufacturer;
        public Int16 Material;
        public Int16 PN;
        public Int16 DN;
        public Int16 OverallLength;
        public Int16 LineDimension;
        public byte SpecialFunction;
        public string SpecialFunction_VentNo;
        public string SpecialFunction_FlushNo;

        public DateTime? InstallationDate;
        public DateTime? DateDecommissioning;
        public string NextTest;

        public UInt16 Underfloor;
        public UInt16 AboveFloor;
        public Int16 Defect;
        public Int16 TestCycle;

        public string WrittenReportOfDefectsNo;
        public string WrittenIncidentReportNo;
        public UInt16 OtherSteps;

        public DateTime? CheckAtDate;
        public string TesterName;
        public string VisaStamp;

        public string FittingDescription1;
        public string FittingDescription2;

        public HydrantReportRow()
        {
            // All other fields keep their type defaults, so dates start as null and strings as
            // null, until Read or the caller fills them.
            RowFlags = 0x00;
            ID = 0;
            RecordID = 0;
        }

        public ulong ID
        {
            get { return pID; }
            set { pID = value; }
        }

        public bool IsDeleted
        {
            // True when bit 0 of the flag byte is set, so a slot of 0xFF padding reads as deleted.
            get { return ((RowFlags & 0x01) == 0x0) ? false : true; }
        }

        public int RowLength
        { get { return Length; } }

        public void Delete()
        {
            // Only the in-memory bit changes; the row must be written back, as the table's Update
            // does, for the mark to reach the file. No method clears it.
            RowFlags |= 0x01; // isDelete = true
        }

        public void Write(BinaryWriter writer)
        {
            // This field order is the on-disk layout and must match Read exactly. BinaryWriter
            // stores ID and RecordID as 64-bit little-endian values.
            writer.Write(RowFlags);                   //0
            writer.Write(ID);                         //1
            
            writer.Write(RecordID);                   //2

            // Text goes straight to the underlying stream at the width given, which keeps every
            // slot the same length whatever the string holds.
            byte[] BArray = DataConverter.FixedStringToByteArray(TheDistrict, 50);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(Street, 50);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(CustomerHint, 30);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(ValvesNo, 30);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            writer.Write(PlumbingFixtures);
            writer.Write(Manufacturer);
            writer.Write(Material);
            writer.Write(PN);
            writer.Write(DN);
            writer.Write(OverallLength);
            writer.Write(LineDimension);
            writer.Write(SpecialFunction);

            BArray = DataConverter.FixedStringToByteArray(SpecialFunction_VentNo, 20);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(SpecialFunction_FlushNo, 20);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            // A date takes five bytes: a presence flag of 1, the day, the month, then the year's
            // high and low bytes. For example, 15 March 2021 becomes 01 0F 03 07 E5, and a missing
            // date is five zero bytes.
            BArray = new byte[5];

            if (InstallationDate.HasValue)
            {
                UInt16 vYear = Convert.ToUInt16(InstallationDate.Value.Year);
                
                BArray[0] = 0x01;
                BArray[1] = Convert.ToByte(InstallationDate.Value.Day);
                BArray[2] = Convert.ToByte(InstallationDate.Value.Month);
                // The year is split high byte first, unlike the little-endian integers
                // BinaryWriter writes elsewhere in the row.
                BArray[3] = Convert.ToByte(vYear >> 8);
                BArray[4] = Convert.ToByte(vYear &  0xFF);
            }
            else
            {
                for (int i = 0; i < BArray.Length; i++)
                    BArray[i] = 0x00;
            }
            writer.Write(BArray, 0, 5);

            BArray = new byte[5];

            if (DateDecommissioning.HasValue)
            {
               UInt16 vYear = Convert.ToUInt16(DateDecommissioning.Value.Year);

               BArray[0] = 0x01;
               BArray[1] = Convert.ToByte(DateDecommissioning.Value.Day);
               BArray[2] = Convert.ToByte(DateDecommissioning.Value.Month);
               BArray[3] = Convert.ToByte(vYear >> 8);
               BArray[4] = Convert.ToByte(vYear &  0xFF);

            }
            else
            {
                for (int i = 0; i < BArray.Length; i++)
                    BArray[i] = 0x00;
            }

            writer.Write(BArray, 0, 5);

            BArray = DataConverter.FixedStringToByteArray(NextTest, 20);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            writer.Write(Underfloor);
            writer.Write(AboveFloor);
            writer.Write(Defect);
            writer.Write(TestCycle);

            BArray = DataConverter.FixedStringToByteArray(WrittenReportOfDefectsNo, 20);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(WrittenIncidentReportNo, 20);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            writer.Write(OtherSteps);

            BArray = new byte[5];

            if (CheckAtDate.HasValue)
            {
               UInt16 vYear = Convert.ToUInt16(CheckAtDate.Value.Year);

               BArray[0] = 0x01;
               BArray[1] = Convert.ToByte(CheckAtDate.Value.Day);
               BArray[2] = Convert.ToByte(CheckAtDate.Value.Month);
               BArray[3] = Convert.ToByte(vYear >> 8);
               BArray[4] = Convert.ToByte(vYear &  0xFF);
            }
            else
            {
                for (int i = 0; i < BArray.Length; i++)
                    BArray[i] = 0x00;
            }
            writer.Write(BArray, 0, 5);

            BArray = DataConverter.FixedStringToByteArray(TesterName, 30);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(VisaStamp, 30);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(FittingDescription1, 30);
            writer.BaseStream.Write(BArray, 0, BArray.Length);

            BArray = DataConverter.FixedStringToByteArray(FittingDescription2, 30);
            writer.BaseStream.Write(BArray, 0, BArray.Length);
        }

        public void Read(BinaryReader reader)
        {
            // Reads the same fields in Write's order and leaves the stream after this row, where
            // the table's sequential scans expect the next slot.
            RowFlags = reader.ReadByte();
            ID = reader.ReadUInt64();

            RecordID = reader.ReadUInt64();


            // One 50-byte buffer is reused for all text and date fields. Shorter fields fill only
            // its front, so the bytes past them still hold data from earlier reads.
            byte[] Buffer = new byte[50];

            reader.BaseStream.Read(Buffer, 0, Buffer.Length);
            TheDistrict         = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, Buffer.Length);
            Street              = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, 30);
            // Each field narrower than 50 bytes has its last byte set to zero before conversion,
            // while the two 50-byte fields are converted exactly as read.
            Buffer[29] = 0x00;
            CustomerHint        = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, 30);
            Buffer[29] = 0x00;
            ValvesNo            = DataConverter.ByteArrayToString(Buffer);

            PlumbingFixtures = reader.ReadInt16();
            Manufacturer = reader.ReadInt16();
            Material = reader.ReadInt16();
            PN = reader.ReadInt16();
            DN = reader.ReadInt16();
            OverallLength = reader.ReadInt16();
            LineDimension = reader.ReadInt16();

            SpecialFunction = reader.ReadByte();

            reader.BaseStream.Read(Buffer, 0, 20);
            Buffer[19] = 0x00;
            SpecialFunction_VentNo = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, 20);
            Buffer[19] = 0x00;
            SpecialFunction_FlushNo = DataConverter.ByteArrayToString(Buffer);


            reader.BaseStream.Read(Buffer, 0, 5);
            // A zero flag byte means no date. Otherwise day, month and the high-byte-first year
            // are rebuilt, so 01 0F 03 07 E5 gives 15 March 2021.
            if (Buffer[0] != 0x00)
            {
                try
                {
                    int vDay    = Buffer[1];
                    int vMonth  = Buffer[2];
                    int vYear   = (Buffer[3] << 8) | Buffer[4];

                    InstallationDate = new DateTime(vYear, vMonth, vDay);
                }
                catch (Exception e)
                {
                    // An impossible date such as day 0 or month 13 is only written to debug
                    // output. The field then keeps its previous value, which is null on a freshly
                    // constructed row.
                    System.Diagnostics.Debug.WriteLine(string.Format("HydrantReportRow.Read InstallationDate\r\n{0}", e));
                }
            }
            else
            {
                InstallationDate = null;
            }

            reader.BaseStream.Read(Buffer, 0, 5);
            if (Buffer[0] != 0x00)
            {
                try
                {
                    int vDay    = Buffer[1];
                    int vMonth  = Buffer[2];
                    int vYear   = (Buffer[3] << 8) | Buffer[4];

                    DateDecommissioning = new DateTime(vYear, vMonth, vDay);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("HydrantReportRow.Read DateDecommissioning\r\n{0}", e));
                }
            }
            else
            {
                DateDecommissioning = null;
            }

            reader.BaseStream.Read(Buffer, 0, 20);
            Buffer[19] = 0x00;
            NextTest = DataConverter.ByteArrayToString(Buffer);

            
            Underfloor = reader.ReadUInt16();
            AboveFloor = reader.ReadUInt16();
            Defect = reader.ReadInt16();
            TestCycle = reader.ReadInt16();

            reader.BaseStream.Read(Buffer, 0, 20);
            Buffer[19] = 0x00;
            WrittenReportOfDefectsNo = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, 20);
            Buffer[19] = 0x00;
            WrittenIncidentReportNo = DataConverter.ByteArrayToString(Buffer);

            // Read as unsigned 16-bit, matching the UInt16 that Write stores.
            OtherSteps = reader.ReadUInt16();

            reader.BaseStream.Read(Buffer, 0, 5);
            if (Buffer[0] != 0x00)
            {
                try
                {
                    int vDay    = Buffer[1];
                    int vMonth  = Buffer[2];
                    int vYear   = (Buffer[3] << 8) | Buffer[4];

                    CheckAtDate = new DateTime(vYear, vMonth, vDay);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("HydrantReportRow.Read CheckAtDate\r\n{0}", e));
                }
            }
            else
            {
                CheckAtDate = null;
            }


            reader.BaseStream.Read(Buffer, 0, 30);
            Buffer[29] = 0x00;
            TesterName = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, 30);
            Buffer[29] = 0x00;
            VisaStamp = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, 30);
            Buffer[29] = 0x00;
            FittingDescription1 = DataConverter.ByteArrayToString(Buffer);

            reader.BaseStream.Read(Buffer, 0, 30);
            Buffer[29] = 0x00;
            FittingDescription2 = DataConverter.ByteArrayToString(Buffer);
        }
    }
}
