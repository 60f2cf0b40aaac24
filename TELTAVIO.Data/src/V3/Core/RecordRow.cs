using System;

namespace TELTAVIO.Data.V3.Core
{
    ///<summary>
    ///Represent TELTAVIO Records entries as a RecordRow object
    ///</summary>
    public class RecordRow : IDataRow
    {
        /**************
         * СТРУТЦУРА
         * 
         * RowFlags [UInt8]
         * 
         * ID [UInt64]
         * DataLoggerInfoID [UInt64]
         * MesurementName [Fixed String 50]
         * StartTime  [DateTime]        = Подразумевается DateTime.Ticks (Int64) + Date kind (uint8)
         * StopTime   [DateTime]        = Подразумевается DateTime.Ticks (Int64) + Date kind (uint8)
         * Interval   [UInt32]
         * Count      [UInt64]
         * MesureInputs  [Uint8]        = Bit message
         * TotalFlowFlag [UInt8]
         * TotalFlow  [Single]          = ничего = Single.NaN = остальное - значения
         * **/

        public const int MesurementName_Length = 50;

        /// <summary>
        /// Byte size of one stored record: 1+8+8+50+9+9+4+8+1+1+4 = 103. Every record takes exactly
        /// this many bytes, so changing any field size here or in Write/Read moves every later
        /// record in the file.
        /// </summary>
        public static readonly int Length = 1 //RowFlags
            + 8 //ID
            + 8 //DataLoggerInfoID
            + MesurementName_Length //MesurementName
            + 8 + 1 //StartTime  [DateTime]        = Подразумевается DateTime.Ticks (Int64) + Date kind (uint8)
            + 8 + 1 //StopTime   [DateTime]        = Подразумевается DateTime.Ticks (Int64) + Date kind (uint8)
            + 4 //Interval
            + 8 //Count
            + 1 //MesureInputs
            + 1 //TotalFlow update indicator
            + 4; //TotalFlow

        ///<summary>
        ///Set all field for RecordRow object to default (empty) values
        ///</summary>
        public RecordRow()
        {
            // No flags set, so a new row is not deleted.
            RowFlags = 0;
            ID = 0;
            DataLoggerInfoID = 0;
            MesurementName = string.Empty;
            // The start and stop times default to this fixed date rather than DateTime.MinValue.
            StartTime = new DateTime(2012, 1, 1, 0, 0, 0);
            StopTime = new DateTime(2012, 1, 1, 0, 0, 0);
            Interval = 0;
            MeasureCount = 0;
            MesureInputs = 0;
            // A null TotalFlow is written as the empty flag plus a NaN placeholder.
            TotalFlow = null;

        }

        protected byte RowFlags = 0; //Битовая маска флагов строки

        public UInt64 ID //ID Записи (генерируется при записи)
        {

            get
            {
                return ID_i;
            }

            set
            {
                ID_i = value;
            }
        }

        private UInt64 ID_i = 0;
        public UInt64 DataLoggerInfoID;
        public String MesurementName;
        public DateTime StartTime;
        public DateTime StopTime;
        public UInt32 Interval;
        public UInt64 MeasureCount; 
        public Byte MesureInputs; //Bit message
        public Single? TotalFlow;

        /// <summary>
        /// This is derived only from TotalFlow and is not stored as a field. Only the
        /// TotalFlow_IsEmpty bit is ever set here.
        /// </summary>
        protected byte TotalFlowFlag
        {
            get
            {
                Byte result = 0;
                if (!TotalFlow.HasValue)
                {
                    result |= (byte)DataRowFlags.TotalFlow_IsEmpty;
                }
                return result;
            }
        }

        /// <summary>
        /// The row stays in the file; only the flag bit marks it as deleted.
        /// </summary>
        public bool IsDeleted //Показывает удалена строка или нет
        {
            get { return (RowFlags & (Byte)DataRowFlags.IsDeleted) != 0; }
        }

        public int RowLength
        {
            get
            {
                return RecordRow.Length;
            }
        }

        /// <summary>
        /// This only sets the bit in memory, and the row must be written again for the change to
        /// persist. It cannot be undone from this class.
        /// </summary>
        public void Delete() //Удаляет данные
        {
            RowFlags |= (Byte)DataRowFlags.IsDeleted;
        }

        public void Write(System.IO.BinaryWriter s)
        {
            // The field order here must match Read exactly, since the record has no field tags or
            // separators.
            s.Write(RowFlags);

            s.Write(ID);
            s.Write(DataLoggerInfoID);

            // The name is always written as a fixed 50-byte block, whatever its actual length.
            byte[] buffFS = DataConverter.FixedStringToByteArray(MesurementName, MesurementName_Length);
            s.BaseStream.Write(buffFS, 0, buffFS.Length);

            // Nine bytes hold each DateTime, as 8 bytes of ticks plus 1 byte of kind. The buffer
            // is reused for both times.
            byte[] buff = new byte[9];

            DataConverter.ConvertToByteArray(StartTime, buff, 0);
            s.BaseStream.Write(buff, 0, buff.Length);

            DataConverter.ConvertToByteArray(StopTime, buff, 0);
            s.BaseStream.Write(buff, 0, buff.Length);

            s.Write(Interval);
            s.Write(MeasureCount);
            s.Write(MesureInputs);
            s.Write(TotalFlowFlag);

            // Four bytes are written in both branches so the record length stays at Length.
            if (TotalFlow.HasValue)
            {
                s.Write(TotalFlow.Value);
            }
            else
            {
                s.Write(Single.NaN);
            }
        }

        public void Read(System.IO.BinaryReader s)
        {
            RowFlags = s.ReadByte();

            ID = s.ReadUInt64();
            DataLoggerInfoID = s.ReadUInt64();

            // This reads directly from BaseStream, bypassing the BinaryReader. The reader must
            // therefore not have buffered ahead.
            byte[] buffFS = new byte[MesurementName_Length];

            s.BaseStream.Read(buffFS, 0, buffFS.Length);

            MesurementName = DataConverter.ByteArrayToString(buffFS);

            byte[] buff = new byte[9];

            s.BaseStream.Read(buff, 0, buff.Length);

            StartTime = DataConverter.ConvertToBDateTime(buff, 0);

            s.BaseStream.Read(buff, 0, buff.Length);

            StopTime = DataConverter.ConvertToBDateTime(buff, 0);

            Interval = s.ReadUInt32();
            MeasureCount = s.ReadUInt64();
            MesureInputs = s.ReadByte();

            // Only a flag of exactly 0 yields a value. Any other flag gives null, and the stored
            // float is then ignored.
            byte flag = s.ReadByte();
            // The float is always consumed, even when the flag marks it empty, so the stream stays
            // aligned on the next record.
            Single tmpSng = s.ReadSingle();
            if (flag == 0)
            {
                TotalFlow = tmpSng;
            }
            else
            {
                TotalFlow = null;
            }
        }
    }
}
