using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Data.V3.Core
{
	/// <summary>
	/// Implementierung des <see cref="IDataTable"/>-Interfaces für eine Tabelle mit Online-Records.
	/// </summary>
	public class OnlineRecordTable : IDataTable
	{
		#region Public members

		public OnlineRecordTable()
		{
			IsInitialize = false;
			pVersion = TableHeader.DefaultVersion;
		}

		#endregion

		#region IDataTable-Members

		#region properties

		/// <summary>
		/// Die Datenquelle des Tabelle.
		/// Hier ist der Pfad und Filename angegeben die die Daten beinhaltet.
		/// </summary>
		public string Source
		{
			get
			{
				return pSource;
			}
			set
			{
				pSource = value;
			}
		}

		/// <summary>
		/// Die aktuelle Version der Tabelle. Default = 0.0.0.0.
		/// </summary>
		public TableVersion Version
		{
			get
			{
				return pVersion;
			}
		}


		/// <summary>
		/// Die Länge der Nutztes Rohdaten einer Zeile im Bytes.
		/// </summary>
		public int RowLength
		{
			get
			{
				return OnlineRecordRow.Length;
			}
		}

		#endregion

		#region Public methodes

		/// <summary>
		/// Die Datenbasis wird initialisiert.
		/// Der Source muss vor den Aufruf der Methode explizit mit Paht und Filename
		/// definiert sein. Beispiel: "d:\daten\Data.rrc"
		/// </summary>
		/// <returns>
		/// <b>True</b> es existiert bereits eine Tabelle; <b>False</b> es wurde eine neue Tabelle erstellt.
		/// </returns>
		public bool Initialize()
		{
			#region berprüfungen

			if (string.IsNullOrEmpty(this.Source))
			{
				string message;
				message = "Source muß vor den Aufruf von Initialize definiert sein.";
				throw new InvalidOperationException(message);
			}

			if (this.IsInitialize)
			{
				string message;
				message = "Die Tabelle wurde bereits initialisiert.";
				throw new InvalidOperationException(message);
			}

			#endregion

			// The flag is set before the file is created or read, because ReadHeader and
			// WriteHeader refuse to run without it.
			this.IsInitialize = true;

			if (!File.Exists(this.Source))
			{
				this.CreateNewDataSource();
				// false, da eine neue Tabelle erstellt werden musste.
				return false;
			}
			else
			{
				TableHeader header;
				header = this.ReadHeader();

				#region berprüfungen

				// The tag is compared ignoring case. ReadHeader has already checked both tags the
				// same way.
				if (string.Compare(header.FormatTagBegin, FormatTagBegin, true) != 0)
				{
					string message;
					message = string.Format("Die Quelle \"{0}\" hat ein ungültiges Format.", this.Source);
					throw new Exception(message);
				}

				#endregion

				// The version is taken from the four header bytes in order.
				this.pVersion = new TableVersion(header.Version[0], header.Version[1],
				                                  header.Version[2], header.Version[3]);

				// true, da eine existierende Tabelle geöffnet wurde.
				return true;
			}

		}

		/// <summary>
		/// Die Datenbasis wird deinitialisiert.
		/// </summary>
		public void Deinitialize()
		{
			this.IsInitialize = false;
			// The version goes back to the default until the next Initialize.
			this.pVersion = TableHeader.DefaultVersion;
		}

		/// <summary>
		/// Vergrößert die Kapazität des Speichers um eine Anzahl von Datensätzen.
		/// </summary>
		/// <param name="count">Die Anzahl der Datensätze, für die Platz geschaffen werden soll.</param>
		public void EnlargeMemory(long count)
		{
			long enlargeSize;
			// The size is count rows in bytes. A count of 0 appends nothing but still rewrites the
			// header.
			enlargeSize = count * OnlineRecordRow.Length;
			this.EnlargeDataSource(enlargeSize);
		}
		
		/// <summary>
		/// Eine neue Zeile in eine bestehende Tabelle einfügen.
		/// </summary>
		/// <param name="row">
		/// Ein <see cref="OnlineRecordRow"/>-Objekt, welche in die Tabelle eingefügt werden soll.
		/// </param>
		/// <returns>
		/// Die neu angelegte Zeile (<see cref="OnlineRecordRow"/>).
		/// </returns>
		public OnlineRecordRow Insert(OnlineRecordRow row)
		{
			this.IsInitializeValidation();
			TableHeader header;
			header = this.ReadHeader();

			// The ID comes from NextPrimaryKey before the row is written. The key is advanced and
			// saved with the header only after the row data is on disk.
			row.ID = header.NextPrimaryKey;

			// The file is enlarged once fewer than four row slots remain before Size. It then
			// grows by DefaultEnlargeSize, which is 1000 rows. The header is read again because
			// EnlargeDataSource has rewritten Size.
			if (!(header.WritePosition + (4* OnlineRecordRow.Length) < header.Size))
			{
				this.EnlargeDataSource();
				header = this.ReadHeader();
			}

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
			{
				dest.Seek(header.WritePosition, SeekOrigin.Begin);

				BinaryWriter writer;
				writer = new BinaryWriter(dest);
				row.Write(writer);

				dest.Flush();
				dest.Close();
			}

			header.NextPrimaryKey++;
			header.WritePosition = header.WritePosition + (OnlineRecordRow.Length);
			header.Count++;

			// The header is written last, so Count and WritePosition only cover rows that were
			// actually written.
			this.WriteHeader(header);

			return row;
		}

		/// <summary>
		/// Datensätze effizient einfügen.
		/// </summary>
		/// <param name="rows">Eine Liste von Datensätze, die Einzufügen sind.</param>
		/// <param name="row_count">Die Anzahl der Datensätze, die Eingefügt werden sollen.</param>
		public void Insert(IEnumerable<OnlineRecordRow> rows, int row_count)
		{
			// A null sequence or a count of zero returns without touching the file or checking
			// initialization.
			if (rows == null || row_count == 0)
				return;

			IsInitializeValidation();
			TableHeader header;
			header = ReadHeader();

			long row_size = (long)OnlineRecordRow.Length;

			// Free space is checked once for the whole batch, using the same four-row margin as
			// the single Insert.
			if (!(header.WritePosition + (4*row_size) < header.Size))
			{
				EnlargeDataSource();
				header = ReadHeader();
			}

			using (FileStream dest = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
			{
				dest.Seek(header.WritePosition, SeekOrigin.Begin);

				BinaryWriter writer;
				writer = new BinaryWriter(dest);
				int i = 0;
				foreach (OnlineRecordRow row in rows)
				{
					// At most row_count rows are taken from the sequence, even if it holds more.
					if (i >= row_count)
						break;

					// Each row gets the next key in enumeration order, and rows are stored back to
					// back from WritePosition.
					row.ID = header.NextPrimaryKey;
					header.NextPrimaryKey++;

					row.Write(writer);

					header.WritePosition = header.WritePosition + (row_size);
					header.Count++;

					i++;
				}

				dest.Flush();
				dest.Close();
			}

			// The header with the new Count, key and WritePosition is saved once, after all rows
			// of the batch.
			WriteHeader(header);
		}

		/// <summary>
		/// Liest die RAW-Daten aus der Tabelle
		/// </summary>
		/// <param name="maximumCount">Maximale Anzahl zu lesender Datensätze</param>
		/// <param name="currentPosition">Aktuelle Leseposition. Bei NULL wird an Position 0 gelesen</param>
		/// <returns>Gelesene RAW-Daten</returns>
		/// <remarks>
		/// RAW-Daten sind alle unsortiert in der Tabelle vorliegenden Daten
		/// </remarks>
		public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
		{
			List<IDataRow> list;
			list = new List<IDataRow>();

			long header_length;
			header_length = (long)TableHeader.Length;

			long rowLength;
			rowLength = (long)this.RowLength;

			IsInitializeValidation();
			TableHeader header;
			header = this.ReadHeader();

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
			{
				BinaryReader reader;
				reader = new BinaryReader(dest);

				long p = 0;
				if (currentPosition != null)
				{
					// A position beyond Count starts over at the first row.
					if (currentPosition.TotalIndex > Convert.ToInt64(header.Count))
						currentPosition.Reset();

					p = currentPosition.TotalIndex;
				}

				// Row n starts at TableHeader.Length + n * rowLength.
				reader.BaseStream.Seek(header_length + (p* rowLength), SeekOrigin.Begin);

				// Deleted rows are skipped but still advance the position. The position therefore
				// counts physical rows, while the result holds at most maximumCount live rows.
				for(long i = p; i < (long)header.Count && list.Count < maximumCount; i++)
				{
					OnlineRecordRow row;
					row = new OnlineRecordRow();
					row.Read(reader);

					if (!row.IsDeleted)
						list.Add(row);

					if (currentPosition != null)
						currentPosition.NextIndex();
				}

				dest.Close();
			}

			return list.AsReadOnly();
		}

		public ulong SelectRawDataRowCount()
		{
			IsInitializeValidation();
			TableHeader header;
			header = this.ReadHeader();

			return header.Count;
		}
		
		/// <summary>
		/// Einen einzelnen Datensatz anhand der ID auslesen
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <returns>Der angeforderte Datensatz</returns>
		public OnlineRecordRow SelectFromID(ulong id)
		{
			List<OnlineRecordRow> list;
			list = new List<OnlineRecordRow>();

			long header_length;
			header_length = (long)TableHeader.Length;

			long rowLength;
			rowLength = (long)OnlineRecordRow.Length;

			IsInitializeValidation();
			TableHeader header;
			header = this.ReadHeader();

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
			{
				BinaryReader reader;
				reader = new BinaryReader(dest);

				for(ulong i = 0; i < header.Count; i++)
				{
					OnlineRecordRow row;
					row = new OnlineRecordRow();
					// Rows are scanned from the last row backwards, so newer rows are matched
					// first. With Count = 3 and i = 0 the offset is TableHeader.Length + 2 *
					// rowLength, which is the third row. With i = 2 it is TableHeader.Length, the
					// first row.
					reader.BaseStream.Seek(header_length + ((long)header.Count* rowLength) - (((long)i+1)* rowLength), SeekOrigin.Begin);
					row.Read(reader);

					if (!row.IsDeleted && row.ID == id)
						return row;
				}
				dest.Close();
			}

			return null;
		}

		public IList<OnlineRecordRow> SelectFromRecordID(ulong recordID)
		{
			List<OnlineRecordRow> list;
			list = new List<OnlineRecordRow>();

			long header_length;
			header_length = (long)TableHeader.Length;

			long rowLength;
			rowLength = (long)OnlineRecordRow.Length;

			IsInitializeValidation();
			TableHeader header;
			header = this.ReadHeader();

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
			{
				BinaryReader reader;
				reader = new BinaryReader(dest);

                for (ulong i = 0; i < header.Count; i++)
                {
					OnlineRecordRow row;
					row = new OnlineRecordRow();
					// Same backward scan as in SelectFromID. Only rows that are not deleted and
					// have Status 1 are collected, newest first.
					reader.BaseStream.Seek(header_length + ((long)header.Count* rowLength) - (((long)i+1)* rowLength), SeekOrigin.Begin);
					row.Read(reader);

                    if (!row.IsDeleted && row.Status == 1 && row.RecordID == recordID)
					{
						list.Add(row);
					}
                }
				dest.Close();
			}

			return list;
		}

		/// <summary>
		/// Einen einzelnen Datensatz aktualisieren
		/// </summary>
		/// <param name="updateRow">Der geänderte Datensatz</param>
		/// <returns>True, wenn der Datensatz in der Tabelle gefunden wurde</returns>
		public bool Update(OnlineRecordRow updateRow)
		{
			long header_length;
			header_length = (long)TableHeader.Length;

			long rowLength;
			rowLength = (long)OnlineRecordRow.Length;
			
			bool found = false;

			IsInitializeValidation();
			TableHeader header;
			header = this.ReadHeader();

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
			{
				BinaryReader reader;
				reader = new BinaryReader(dest);

				for(ulong i = 0; i < header.Count; i++)
				{
					OnlineRecordRow row;
					row = new OnlineRecordRow();
					// Backward scan. The loop stops at the first live row whose ID matches, so
					// only the newest such row is overwritten.
					reader.BaseStream.Seek(header_length + ((long)header.Count* rowLength) - (((long)i+1)* rowLength), SeekOrigin.Begin);
					row.Read(reader);
					
					if (!row.IsDeleted && row.ID == updateRow.ID)
					{
						BinaryWriter writer = new BinaryWriter(dest);
						// Reading the row moved the stream past it, so the writer seeks back to
						// the same row start and overwrites the row in place. The header is not
						// changed.
						writer.BaseStream.Seek(header_length + ((long)header.Count* rowLength) - (((long)i+1)* rowLength), SeekOrigin.Begin);
						updateRow.Write(writer);
						found = true;
						break;
					}
				}
				dest.Close();
			}

			return found;
		}

		/// <summary>
		/// Entfernen eines oder mehrerer Datensätze der einem RecordDataTable-Eintrag zugewiesen sind.
		/// </summary>
		/// <param name="recordID">Die RecordDataTable-ID für die die Datensätze entfernt werden sollen</param>
		/// <returns>True, wenn die Datensätze entfernt werden konnten</returns>
		public bool Remove(ulong recordID)
		{
			bool found = false;
			
			return found;
		}
		
		/// <summary>
		/// Entfernen mehrerer RecordDataTable-Einträge inkl. aller zugewiesenen Datensätze (Buchungsvorgänge)
		/// </summary>
		/// <param name="recordIDs">Die RecordDataTable-IDs für die die Datensätze entfernt werden sollen</param>
		public void Remove(ulong[] recordIDs)
		{
			foreach (ulong id in recordIDs)
				Remove(id);
		}

		/// <summary>
		/// Entfernt alle gelöschten Einträge aus der Tabelle.
		/// </summary>
		/// <param name="ProgressState">Status des Fortschritts.</param>
		public void DataReorganization(IProgressState ProgressState)
		{
			int SELECT_BUFFER_SIZE = 10000;
			RowPosition pos;
			pos = new RowPosition();
			IList<IDataRow> list;

			OnlineRecordTable table;
			table = new OnlineRecordTable();

			string srcfile;
			srcfile = Source;
			string destfile;
			// The new table is built beside the source with the extension ".tmp". Any earlier
			// temporary file is deleted first, so Initialize creates a fresh one.
			destfile = Path.ChangeExtension(srcfile, ".tmp");
			string backupfile;
			backupfile = Source + ".bak";

			table.Source = destfile;
			if (File.Exists(table.Source))
				File.Delete(table.Source);
			table.Initialize();

			ulong count;
			count = this.SelectRawDataRowCount();

			if (ProgressState != null)
				ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(count));

			// Rows are copied in blocks of 10000. Insert assigns new IDs in the order the rows are
			// read.
			do
			{
				list = this.SelectRaw(SELECT_BUFFER_SIZE, pos);

				table.Insert(list.Cast<OnlineRecordRow>(), list.Count);

				if (ProgressState != null)
					ProgressState.ActualProgressStep.AddStep((double)list.Count);
			}
			while(SELECT_BUFFER_SIZE == list.Count);

			// The old file is kept as "<Source>.bak", replacing any earlier backup, before the
			// temporary file takes its name.
			if (File.Exists(backupfile))
				File.Delete(backupfile);
			File.Move(srcfile, backupfile);
			File.Move(destfile, srcfile);

			if (ProgressState != null)
				if (ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep)
					ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);

		}

		#endregion

		#region IDispose-Members


		/// <summary>
		/// Destruktor zur automatischen Freigabe der Resourcen.
		/// </summary>
		~OnlineRecordTable()
		{
			Dispose(false);
		}
		
		/// <summary>
		/// Eine nicht mehr benötigte Ressource freigeben.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			// Unterdrückt den Aufruf für den Destruktor/Dekonstruktor, damit die reservierten
			// Resourcen nicht mehrfach freigegeben werden.
			GC.SuppressFinalize(this);
		}

		#endregion

		#endregion
		
		#region private Konstanten

		/// <summary>
		/// Tag, für den Beginn des Header-Datensatzes.
		/// </summary>
		private const string FormatTagBegin = "TELTAVIO-RIT";
		
		/// <summary>
		/// Tag, für das Ende des Header-Datensatzes.
		/// </summary>
		private const string FormatTagEnd = "RECT";
		
		/// <summary>
		/// Standard-Erweiterungsgröße des Speicherbedarfs in Bytes.
		/// </summary>
		private static readonly long DefaultEnlargeSize = (OnlineRecordRow.Length * 1000);

		#endregion
		
		#region private Membervariablen

		/// <summary>
		/// Member-Variable für die Property "Source"
		/// </summary>
		/// <seealso cref="Source"/>
		private string pSource = string.Empty;
		
		/// <summary>
		/// Member-Variable für die Property "Version"
		/// </summary>
		/// <seealso cref="Version"/>
		private TableVersion pVersion = null;
		
		/// <summary>
		/// Privater Member für den Schutz aus dem öffenlichen Zugriff für IDispose.
		/// </summary>
		private bool disposed = false;
		
		protected bool IsInitialize
		{
			get
			{
				return this.pIsInitialize;
			}
			private set
			{
				this.pIsInitialize = value;
			}
		}
		
		private bool pIsInitialize;

		#endregion
		
		#region private Methoden

		/// <summary>
		/// Validierung des Flags, der bestätigt das die Datentabelle korrekt
		/// initialisiert wurde.
		/// </summary>
		protected virtual void IsInitializeValidation()
		{
			// Every file access except Initialize requires a prior Initialize.
			if (!this.IsInitialize)
			{
				string message;
				message = "Die Tabelle wurde noch nicht initialisiert.";
				throw new InvalidOperationException(message);
			}
		}

		/// <summary>
		/// Validierung des Headers.
		/// </summary>
		/// <param name="h">
		/// Ein <see cref="TableHeader"/>-Objekt, mit den Headerinformationen.
		/// </param>
		protected virtual void HeaderValidation(TableHeader h)
		{
			if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
			{
				string message;
				message = string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", this.Source);
				throw new Exception(message);
			}
			if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
			{
				string message;
				message = string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", this.Source);
				throw new Exception(message);
			}
		}
		
		/// <summary>
		/// Dekonstruktor zur automatischen Freigabe der Resourcen.
		/// </summary>
		/// <param name="disposing">
		/// True, wenn die Resourcen bereits explizit freigegeben wurden sollen;
		/// False, wenn die Resourcen komplett aus dem Speicher entfernt werden sollen.
		/// </param>
		/// <seealso cref="Dispose()"/>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				// Only the flag is set, so repeated calls have no further effect.
				this.disposed = true;
			}
		}

		/// <summary>
		/// Schreibt einen <see cref="TableHeader"/> in die Tabelle.
		/// </summary>
		/// <param name="header">
		/// Der Header-Datensatz der in die Datenbank geschrieben werden soll.
		/// </param>
		protected void WriteHeader(TableHeader header)
		{
			this.IsInitializeValidation();

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
			{
				dest.Seek(0, SeekOrigin.Begin);

				BinaryWriter writer;
				writer = new BinaryWriter(dest);
				header.Write(writer);

				dest.Flush();
				dest.Close();
			}
		}

		/// <summary>
		/// Liest den Header der Tabelle.
		/// </summary>
		/// <returns>
		/// Ein <see cref="TableHeader"/>-Objekt, mit den Headerinformationen.
		/// </returns>
		protected TableHeader ReadHeader()
		{
			TableHeader h;
			h = new TableHeader();

			this.IsInitializeValidation();

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
			{
				dest.Seek(0, SeekOrigin.Begin);

				BinaryReader reader;
				reader = new BinaryReader(dest);
				h.Read(reader);

				dest.Close();
			}

			this.HeaderValidation(h);

			return h;
		}

		/// <summary>
		/// Vergrößert die Kapazität des Speichers (File).
		/// </summary>
		/// <param name="enlargeSize">
		/// Die Größe, in Byte, des neu zuteilen Speicherraums.
		/// </param>
		private void EnlargeDataSource(long enlargeSize)
		{
			TableHeader header;
			header = this.ReadHeader();

			using (FileStream dest = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
			{
				byte[] data;
				data = new byte[enlargeSize];
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = 0xFF;
				}

				dest.Seek(0, SeekOrigin.End);
				dest.Write(data, 0, data.Length);
				dest.Flush();
				dest.Close();
			}

			// Both tags are set again before the header is saved.
			header.FormatTagBegin = FormatTagBegin;
			header.FormatTagEnd = FormatTagEnd;
			// Size grows by exactly the number of bytes appended at the end of the file.
			header.Size += enlargeSize;
			this.WriteHeader(header);
		}
		
		/// <summary>
		/// Vergrößert die Kapazität des Speichers (File).
		/// </summary>
		private void EnlargeDataSource()
		{
			this.EnlargeDataSource(DefaultEnlargeSize);
		}
		
		/// <summary>
		/// Erstellen einer neuen Datenbank-Quelle.
		/// </summary>
		private void CreateNewDataSource()
		{
			// CreateNew throws if the file already exists.
			using (FileStream dest = new FileStream(this.Source, FileMode.CreateNew, FileAccess.Write))
			{
				byte[] data;
				data = new byte[DefaultEnlargeSize];
				// Free space is filled with 0xFF bytes, both when the file is created and when it
				// is enlarged.
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = 0xFF;
				}
				dest.Write(data, 0, data.Length);
				dest.Flush();
				dest.Close();
			}

			TableHeader header;
			header = new TableHeader();

			header.FormatTagBegin = FormatTagBegin;
			header.FormatTagEnd = FormatTagEnd;
			header.Version = TableHeader.DefaultVersion.ToBytes();
			// Size counts the whole file in bytes, starting with the first block written here.
			header.Size = DefaultEnlargeSize;
			// Rows start directly after the header, and the first key is 0.
			header.WritePosition = TableHeader.Length;
			header.NextPrimaryKey = 0;
			header.Count = 0;

			this.WriteHeader(header);
		}

		#endregion
	}
}
