using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
	/// <summary>
	/// Fixed-size GPS row holding two positions per record.
	/// </summary>
	public class GPSRow : IDataRow
	{
		/// <summary>
		/// Länge einer Datenzeile.
		/// </summary>
		public static readonly int Length	= 
			17 + 
			NMEA.GPGGAData.Length +
			NMEA.GPGGAData.Length;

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
		/// GPS-Koordinaten davor.
		/// </summary>
		public NMEA.GPGGAData StartPosition;

		/// <summary>
		/// GPS-Koordinaten danach.
		/// </summary>
		public NMEA.GPGGAData StopPosition;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public GPSRow()
		{
			RowFlags = 0;			
			ID = 0;
			RecordID = 0;
			// Both positions must be set before Write, as it calls Write on each.
			StartPosition = null;
			StopPosition = null;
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
			// Start is written before stop; Read must keep the same order.
			StartPosition.Write(s);
			StopPosition.Write(s);
		}

		/// <summary>
		/// Liest den Datensatz.
		/// </summary>
		public void Read(BinaryReader s)
		{	
			RowFlags = s.ReadByte();	
			ID = s.ReadUInt64();
			RecordID = s.ReadUInt64();
			StartPosition = NMEA.GPGGAData.Read(s);
			StopPosition = NMEA.GPGGAData.Read(s);
		}
		#endregion
	}
}
