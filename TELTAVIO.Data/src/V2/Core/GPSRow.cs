/*
 * Binary row linking a record ID to a start and stop GPGGA position. Its layout is the flag byte,
 * ID, RecordID and two GPGGAData blocks. Bit 0x01 of the flag byte marks deletion.
 */
using System.IO;
using TELTAVIO.Data.NMEA;

namespace TELTAVIO.Data.V2.Core
{
	public class GPSRow
	{

		#region Felder

		protected byte RowFlags;
		public uint ID;
		public uint RecordID;
		public GPGGAData StartPosition;
		public GPGGAData StopPosition;

		#endregion
		#region öffentlich

		public bool IsDeleted
		{
			get
			{
				return ((RowFlags & 0x01) == 0x00) ? false : true;
			}
		}
		public void Delete()
		{
			RowFlags |= 0x01;
		}

		#endregion
		#region Konstruktor

		/// <summary>
		/// Both positions start null, and Write dereferences them, so they must be assigned before
		/// writing.
		/// </summary>
		public GPSRow()
		{
			RowFlags = 0;
			ID = 0;
			RecordID = 0;
			StartPosition = null;
			StopPosition = null;
		}

		#endregion

		#region IAbstractRow Members

		/// <summary>
		/// 9 bytes for flags and the two IDs plus twice GPGGAData.Length.
		/// </summary>
		public static int Length
		{
			get
			{
				int Result = 0;
				Result += sizeof(byte); // RowFlags
				Result += sizeof(uint); // ID
				Result += sizeof(uint); // RecordID
				Result += GPGGAData.Length; // StartPosition
				Result += GPGGAData.Length; // StopPosition		
				return Result;
			}
		}
		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(RowFlags);
			writer.Write(ID);
			writer.Write(RecordID);
			StartPosition.Write(writer);
			StopPosition.Write(writer);
		}

		public void Read(System.IO.BinaryReader reader)
		{
			RowFlags = reader.ReadByte();
			ID = reader.ReadUInt32();
			RecordID = reader.ReadUInt32();
			// Read replaces both positions with the instances returned by GPGGAData.Read.
			StartPosition = GPGGAData.Read(reader);
			StopPosition = GPGGAData.Read(reader);
		}

		#endregion
	}
}
