using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
	/// <summary>
	/// Fixed-size index row; Length must equal the bytes Write emits and Read consumes.
	/// </summary>
	public class MeasurementIndexRow : IDataRow
	{
		/// <summary>
		/// Länge einer Datenzeile.
		/// </summary>
		public static readonly int Length	= 42;

		/// <summary>
		/// Flags der Datenzeile.
		/// </summary>
		protected byte RowFlags;

        /// <summary>
        /// Setzt oder liefert den Primary-Key.
        /// </summary>
        private ulong pID;

		/// <summary>
		/// Fremdschlüssel für die Messung.
		/// </summary>
		public ulong RecordID;

		/// <summary>
		/// Anfangsadresse.
		/// </summary>
		public long StartAddress;

		/// <summary>
		/// Anzahl der Messungen.
		/// </summary>
		public long MeasureCount;

		/// <summary>
		/// Startzeitpunkt.
		/// </summary>
		public DateTime RecordStartTime;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public MeasurementIndexRow()
		{
			RowFlags = 0;			
			ID = 0;
		}
				
        /// <summary>
        /// Setzt oder liefert den Primary-Key.
        /// </summary>
        public ulong ID {
			get { return pID; }
			set { pID = value; }
		}

		/// <summary>
		/// Liefert ob der Datensatz gelöscht wurde.
		/// </summary>
		public bool IsDeleted {
			// Bit 0 of RowFlags marks a deleted row; other bits are kept as they are.
			get { return ((RowFlags & 0x01) != 0x00); }
		}

		/// <summary>
		/// Liefert die Länge des Datensatzes.
		/// </summary>
		public int RowLength {
			get { return Length; }
		}

		/// <summary>
		/// Löscht den Datensatz.
		/// </summary>
		public void Delete()
		{
			RowFlags = (byte) (RowFlags | 0x01);
		}
		
		#region Read & Write
		
		/// <summary>
		/// Schreibt den Datensatz.
		/// </summary>
		public void Write(BinaryWriter s)
		{
			s.Write(RowFlags);
			s.Write(ID);
			s.Write(RecordID);
			s.Write(StartAddress);
			s.Write(MeasureCount);
			// The timestamp is written as a fixed 9-byte block so the row length stays constant.
			byte[] stop = new byte[9];
			DataConverter.ConvertToByteArray(RecordStartTime, stop, 0);
			s.BaseStream.Write(stop, 0, stop.Length);
		}

		/// <summary>
		/// Liest den Datensatz.
		/// </summary>
		public void Read(BinaryReader s)
		{	
			RowFlags = s.ReadByte();	
			ID = s.ReadUInt64();
			RecordID = s.ReadUInt64();
			StartAddress = s.ReadInt64();
			MeasureCount = s.ReadInt64();

			byte[] data = new byte[9];
			// Stream.Read may return fewer than 9 bytes at the end of the stream, and the count is
			// not checked.
			s.BaseStream.Read(data, 0, data.Length);
			RecordStartTime = DataConverter.ConvertToBDateTime(data, 0);
		}
		#endregion
	}
}
