/*
 * Represents one measurement record as a fixed-length binary row. Write and Read handle the fields
 * in the same order, and Length must equal the bytes they move. Bit 0x01 of the flag byte marks
 * the row deleted without removing it.
 */
using System.IO;

using TELTAVIO.Devices;

namespace TELTAVIO.Data.V1.Core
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
		public TELTAVIODateTime StartTime;
		public TELTAVIODateTime StopTime;
		public uint Interval;
		public uint MesureCount;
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
				if(!TotalFlow.HasValue) Result |= 0x02;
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

		/// <summary>
		/// Read fills StartTime and StopTime through Assign, so it depends on the instances created
		/// here.
		/// </summary>
		public RecordRow()
		{
			RowFlags = 0;
			ID = 0;
			DataLoggerInfoID = 0;
			MesurementName = string.Empty;
			StartTime = new TELTAVIODateTime(1, 1, 0, 0, 0, 0);
			StopTime = new TELTAVIODateTime(1, 1, 0, 0, 0, 0);
			Interval = 0;
			MesureCount = 0;
			MesureInputs = 0;
			TotalFlow = null;
		}

		#endregion

		#region IAbstractRow Members

		/// <summary>
		/// Sums to 89 bytes: 1 + 4 + 4 + 4 + 50 + 6 + 6 + 4 + 4 + 1 + 1 + 4. The time fields are
		/// counted as 6 bytes each.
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
				Result += 6; // StartTime
				Result += 6; // StopTime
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

			a1 = StartTime.ToArray();
			writer.BaseStream.Write(a1, 0, a1.Length);

			a1 = StopTime.ToArray();
			writer.BaseStream.Write(a1, 0, a1.Length);

			writer.Write(Interval);
			writer.Write(MesureCount);
			writer.Write(MesureInputs);
			writer.Write(TotalFlowFlag);

			// NaN is written when there is no value so that every row keeps the same length.
			if (TotalFlow.HasValue)
			{
				writer.Write(TotalFlow.Value);
			}
			else
			{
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

			a1 = new byte[6];
			reader.BaseStream.Read(a1, 0, a1.Length);
			StartTime.Assign(a1, 0);

			// The 6-byte buffer is reused for StopTime after StartTime has copied from it.
			reader.BaseStream.Read(a1, 0, a1.Length);
			StopTime.Assign(a1, 0);

			Interval = reader.ReadUInt32();
			MesureCount = reader.ReadUInt32();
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
