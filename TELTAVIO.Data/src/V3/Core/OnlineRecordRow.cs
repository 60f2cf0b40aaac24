/*
 * Fixed-size binary row holding an ID, a RecordID, a status byte and a counter, plus a flags byte
 * whose low bit marks the row as deleted.
 */
using System;

namespace TELTAVIO.Data.V3.Core
{
    public class OnlineRecordRow : IDataRow
    {
        #region Static

        /// <summary>
        /// One flag byte, two 8-byte IDs, one status byte and an 8-byte count give 26 bytes,
        /// exactly what Write emits and Read consumes.
        /// </summary>
        public static readonly Int32 Length = 1 + 8 + 8 + 1 + 8;

        #endregion Static

        #region Fields

        protected byte RowFlags = 0;

        #endregion Fields

        #region Constructors

        public OnlineRecordRow()
        {
            RowFlags = 0;
            ID = 0;
        }

        #endregion Constructors

        #region Public Members

        #region Properties
        public ulong ID { get; set; }

        public ulong RecordID { get; set; }

        public Byte Status { get; set; }

        public ulong DownloadedMeasureCount { get; set; }

        #endregion Properties

        #endregion Public Members

        #region IDataRow-Member

        public bool IsDeleted
        {
            get 
            {
                // Only bit 0 is tested; other bits read from a file are kept and written back
                // unchanged.
                return ((RowFlags & 0x01) != 0);
            }
        }

        public Int32 RowLength
        {
            get { return Length; }
        }

        public void Delete()
        {
            // Changes only the in-memory flag; the deletion reaches the file only when the row is
            // written again.
            RowFlags = (byte)(RowFlags | (byte)0x01);
        }
                
        public void Write(System.IO.BinaryWriter s)
        {
            s.Write(RowFlags);
            s.Write(ID);
            s.Write(RecordID);
            s.Write(Status);
            s.Write(DownloadedMeasureCount);
        }

        /// <summary>
        /// Reads the fields in the same order and widths as Write, advancing the reader by exactly
        /// Length bytes.
        /// </summary>
        public void Read(System.IO.BinaryReader s)
        {
            RowFlags = s.ReadByte();
            ID = s.ReadUInt64();
            RecordID = s.ReadUInt64();
            Status = s.ReadByte();
            DownloadedMeasureCount = s.ReadUInt64();
        }

        #endregion IDataRow-Member
    }
}
