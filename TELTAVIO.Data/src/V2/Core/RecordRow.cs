/*
 * Fixed-length binary record row with the same field order as the V1 row. Here the start and stop
 * times are DateTime values, each stored in a 9-byte field converted by DataConverter. Write and
 * Read must keep the same order, and Length must equal the bytes they move. Bit 0x01 of the flag
 * byte marks the row deleted.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V2.Core
{
	public class RecordRow
	{

		#region Felddimensionen

		/// <summary>
		/// The name always occupies exactly this many bytes: NUL-padded when shorter, truncated
		/// when longer.
		/// </summary>
		public const int MesurementName_Length = 50;

		#endregion
		#region Felder

		protected byte RowFlags;
		public uint ID;
		public uint RecordIDFromDevice;
		public uint DataLoggerInfoID;
		public string MesurementName;
		public DateTime StartTime;
		public DateTime StopTime;
		public uint Interval;
		public uint MeasureCount;
		public byte MesureInputs;
		public float? TotalFlow;

		#endregion
		#region private

		/// <summary>
		/// 0x02 when TotalFlow has no value, 0 otherwise; Read treats any nonzero byte as no value.
		/// </summary>
		protected byte TotalFlowFlag
		{
			get
			{
				byte Result = 0;
				if (!TotalFlow.HasValue) Result |= 0x02;
				return Result;
			}
		}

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

		public RecordRow()
		{
			RowFlags = 0;
			ID = 0;
			DataLoggerInfoID = 0;
			MesurementName = string.Empty;
			StartTime = new DateTime(2012, 1, 1, 0, 0, 0);
			StopTime = new DateTime(2012, 1, 1, 0, 0, 0);
			Interval = 0;
			MeasureCount = 0;
			MesureInputs = 0;
			TotalFlow = null;
		}

		#endregion

		#region IAbstractRow Members

		/// <summary>
		/// Sums to 95 bytes: 1 + 4 + 4 + 4 + 50 + 9 + 9 + 4 + 4 + 1 + 1 + 4. This is 6 more than
		/// the V1 row because each time field takes 9 bytes.
		/// </summary>
		public static int Length
		{
			get
			{
				int Result = 0;
				Result += sizeof(byte); // RowFlags
				Result += sizeof(uint); // ID
				Result += sizeof(uint); // RecordIDFromDevice
				Result += sizeof(uint); // DataLoggerInfoID
				Result += MesurementName_Length; // MesurementName
				Result += 9; // StartTime
				Result += 9; // StopTime
				Result += sizeof(uint); // Interval
				Result += sizeof(uint); // MesureCount
				Result += sizeof(byte); // MesureInputs
				Result += sizeof(byte); // TotalFlowFlag
				Result += sizeof(float); // TotalFlow				
				return Result;
			}
		}
		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(RowFlags);
			writer.Write(ID);
			writer.Write(RecordIDFromDevice);
			writer.Write(DataLoggerInfoID);

			byte[] a1 = DataConverter.FixedStringToByteArray(MesurementName, MesurementName_Length);
			writer.BaseStream.Write(a1, 0, a1.Length);

			// One 9-byte buffer serves both times; StartTime is written out before StopTime
			// overwrites it.
			a1 = new byte[9];

			DataConverter.ConvertToByteArray(StartTime, a1, 0);
			writer.BaseStream.Write(a1, 0, a1.Length);
			DataConverter.ConvertToByteArray(StopTime, a1, 0);
			writer.BaseStream.Write(a1, 0, a1.Length);

			writer.Write(Interval);
			writer.Write(MeasureCount);
			writer.Write(MesureInputs);
			writer.Write(TotalFlowFlag);

			if (TotalFlow.HasValue)
			{
				writer.Write(TotalFlow.Value);
			}
			else
			{
				// NaN is written when there is no value so that every row keeps the same length.
				writer.Write(float.NaN);
			}
		}

		public void Read(System.IO.BinaryReader reader)
		{
			RowFlags = reader.ReadByte();
			ID = reader.ReadUInt32();
			RecordIDFromDevice = reader.ReadUInt32();
			DataLoggerInfoID = reader.ReadUInt32();

			byte[] a1 = new byte[MesurementName_Length];
			reader.BaseStream.Read(a1, 0, a1.Length);
			MesurementName = DataConverter.ByteArrayToString(a1);

			// Both times are read through the same buffer, each converted before the next read
			// overwrites it.
			a1 = new byte[9];
			reader.BaseStream.Read(a1, 0, a1.Length);
			StartTime = DataConverter.ConvertToBDateTime(a1, 0);
			reader.BaseStream.Read(a1, 0, a1.Length);
			StopTime = DataConverter.ConvertToBDateTime(a1, 0);

			Interval = reader.ReadUInt32();
			MeasureCount = reader.ReadUInt32();
			MesureInputs = reader.ReadByte();

			byte v = reader.ReadByte();
			float f = reader.ReadSingle();

			// The stored float is used only when the flag byte is 0; with any other flag,
			// TotalFlow becomes null.
			if (v == 0) TotalFlow = f;
			else TotalFlow = null;
		}

		#endregion

	}
}
