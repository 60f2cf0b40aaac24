/*
 * Stores measurement rows in one binary file: a TableHeader at offset 0 holds the format tags,
 * file size, write position, next key and row count, and fixed-length HyDatLogMesurementRow
 * entries follow it back to back. Source must be set and Initialize called once before any other
 * method, because every access goes through ReadHeader, which checks the initialization flag and
 * the format tags. Each query opens its own read-only FileStream, seeks past the header and reads
 * exactly header.Count rows in sequence, skipping rows flagged as deleted. Inserts write the row
 * data first and the updated header afterwards, and grow the file in DefaultSize blocks when free
 * space runs low.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using TELTAVIO.Devices;
using TELTAVIO.Data.V3.Core;

namespace TELTAVIO.Data.V1.Core
{
	/// <summary>
	/// Tabelle der Messungen.
	/// </summary>
	public class HyDatLogMesurementTable : IDisposable
	{
		/// <summary>
		/// Format für gültigen Dateianfang.
		/// </summary>
		private const string FormatTagBegin = "TELTAVIO-HDL";

		/// <summary>
		/// Format für das gültige Dateiende.
		/// </summary>
		private const string FormatTagEnd = "MEVT";

		/// <summary>
		/// Byte count of a newly created file and of each block that EnlargeDataSource appends;
		/// both fill the new space with 0xFF.
		/// </summary>
		private const long DefaultSize = 4096;

		/// <summary>
		/// Gibt an ob die Messwerttabelle geöffnet werden kann.
		/// </summary>
		private bool pIsInitialize;

		#region public: Initialize, selec, insert, delete

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public HyDatLogMesurementTable()
		{
			IsInitialize = false;
		}

		/// <summary>
		/// Dekonstruktor.
		/// </summary>
		~HyDatLogMesurementTable()
		{
			Dispose(false);
		}

		/// <summary>
		/// Quelle der Messwerttabelle.
		/// </summary>
		public string Source {
			get { return pSource; }
			set { pSource = value; }
		}
			
		/// <summary>
		/// Tabelle initialisieren.
		/// </summary>
		public void Initialize()
		{
			// Source is checked before the file is touched, and a second call throws instead of
			// running setup again.
			if (string.IsNullOrEmpty(Source)) throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
			if (IsInitialize) throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
			// The flag is set before the file is created or read because WriteHeader and
			// ReadHeader both call IsInitializeValidation and would throw otherwise.
			IsInitialize = true;
			
			/* Vorbereitungen abschließen */
			if (File.Exists(Source) == false) CreateNewDataSource();

			// The header is read only to run HeaderValidation, so an existing file whose format
			// tags do not match makes Initialize throw.
			TableHeader h = ReadHeader();

			// A value of -1 in all three fields means no SelectNative paging position is stored.
			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1; 
			SelectNative_Lastindex = -1;
		}

		/// <summary>
		/// Liefert alle RecordIDs.
		/// </summary>
		public uint[] SelectIDs()
		{
			long start;
			TableHeader header;
			List<HyDatLogMesurementRow> rows;
			List<uint> ids;

			// Rows start directly after the header; all queries seek here and read header.Count
			// fixed-length rows in sequence.
			start = TableHeader.Length;
			rows = new List<HyDatLogMesurementRow>();
			ids = new List<uint>();

			IsInitializeValidation();
			header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				// header.Count includes deleted rows, so the loop reads every stored row and
				// filters on IsDeleted.
				for (uint i = 0; i < header.Count; i++) {
					HyDatLogMesurementRow row;

					row = new HyDatLogMesurementRow();
					row.Read(r);
					// Collects each RecordID once, as SelectOne matches on RecordID.
					if (row.IsDeleted == false && ids.Contains(row.RecordID) == false)	ids.Add(row.RecordID);
				}
			}

			return ids.ToArray();
		}

		/// <summary>
		/// Wählt einen einzelnen Datensatz.
		/// </summary>
		public HyDatLogMesurementRow SelectOne(uint id)
		{
			long start;
			TableHeader header;

			start = TableHeader.Length;
			IsInitializeValidation();
			header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				for (uint i = 0; i < header.Count; i++) {
					HyDatLogMesurementRow row;
					
					row = new HyDatLogMesurementRow();
					row.Read(r);
					// Matches on the key ID and returns the first live row found, in file order.
					if (row.IsDeleted == false && row.ID == id) return row;
				}
			}

			/* Ergebnis zurückgeben */
			return null;
		}

		/// <summary>
		/// Liefert die Anzahl der Native-Datensätze.
		/// </summary>
		public uint SelectNativeCount()
		{
			long start;
			TableHeader header;
			uint count;

			start = TableHeader.Length;
			count = 0;

			IsInitializeValidation();
			header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				for (uint i = 0; i < header.Count; i++) {
					HyDatLogMesurementRow row;

					row = new HyDatLogMesurementRow();
					row.Read(r);
					// Counts live rows of all records, not of a single RecordID.
					if (row.IsDeleted == false) ++count;
				}
			}

			return count;
		}

		/// <summary>
		/// Paging position saved by SelectNative: the stream offset just after the last returned
		/// row, the offset the next page would start at, and the file row index to resume from.
		/// Both Insert methods and EnlargeDataSource reset them to -1.
		/// </summary>
		private long SelectNative_LastStart = -1;
		private int SelectNative_LastOffset = -1;
		private int SelectNative_Lastindex = -1;

		/// <summary>
		/// Liefert eine Liste aller verhandenen Native-Datensätze.
		/// </summary>
		public uint SelectNative(int count, int offset, HyDatLogMesurementRow[] result)
		{
			long start;
			TableHeader header;
			uint resultCount;
			int resultOffset;
			uint fi;

			start = TableHeader.Length;
			resultCount = 0;
			resultOffset = offset;
			fi = 0;
			
			IsInitializeValidation();
			header = ReadHeader();

			// When the caller asks for the page that directly follows the last one, the scan
			// resumes at the saved stream position and row index instead of skipping offset live
			// rows from the start. Example: SelectNative(50, 0, a) fills 50 rows and stores
			// LastOffset 50, so a following SelectNative(50, 50, a) continues right after the 50th
			// row.
			if (offset == SelectNative_LastOffset) {

				start = SelectNative_LastStart;
				fi = (uint) SelectNative_Lastindex;
				// The saved position already lies past the rows to be skipped, so nothing more is
				// skipped.
				offset = 0;
			}

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				for (uint i = fi; i < header.Count; i++) {
					HyDatLogMesurementRow row;

					row = new HyDatLogMesurementRow();
					try {
						row.Read(r);
					} catch (Exception ex) {
						// Read failures are wrapped with the row index and the header count so a
						// damaged row can be located.
						throw new Exception(string.Format("Fehler beim laden eines HyDatLog-Datensatzes. Nummer {0} Anzahl={1}", i, header.Count), ex);
					}
					
					if (row.IsDeleted == false) {

						// The first offset live rows are counted down and dropped; only after that
						// are rows copied into result.
						if (offset == 0) {
						
							// result must hold at least count entries, because rows are stored at
							// positions 0 to count - 1.
							result[resultCount] = row; 
							resultCount++;
						
							if (resultCount >= count) {
						
								// Seeking by 0 from Current only returns the present stream
								// position, which lies just after the row returned last.
								SelectNative_LastStart = r.BaseStream.Seek(0, SeekOrigin.Current);
								SelectNative_LastOffset = (resultOffset + count);
								SelectNative_Lastindex = (int) i + 1;

								return resultCount;
							}

						} else offset--;
					}
				}	
			}

			// Reaching the end of the table clears the paging position, so the next call scans
			// from the start; resultCount may then be less than count, or 0.
			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;
			SelectNative_Lastindex = -1;

			return resultCount;
		}

        /// <summary>
        /// Prüft ob die Messtabelle überhaupt Messungen enthält.
        /// </summary>
        /// <param name="hasPreasure">Ob Druckmessungen vorhanden sind.</param>
        /// <param name="hasTemperature">Ob Temperaturmessungen vorhanden sind.</param>
        /// <param name="hasFlow">Ob Flußmessungen vorhanden sind.</param>
        public void HasMeasurements(uint recordID, out bool hasPreasure, out bool hasTemperature, out bool hasFlow) 
		{
			long start;
			TableHeader header;
			
			/* Vorbereitungen */
			start = TableHeader.Length;
			
			// The flags start false; hasPreasure and hasFlow are set by any live row of the
			// record, and the scan stops early once both are found.
			hasPreasure = false;
			hasTemperature = false;
			hasFlow = false;

			IsInitializeValidation();
			header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				/* Recordtrefferliste lesen */
				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				for (uint i = 0; i < header.Count; i++) {
					HyDatLogMesurementRow row;
					
					row = new HyDatLogMesurementRow();
					row.Read(r);
					if ((row.IsDeleted == false) && (row.RecordID == recordID)) {

						if (row.Preasure.HasValue == true) hasPreasure = true;
						if (row.Flow.HasValue == true) hasFlow = true;
						if ((hasPreasure == true) && (hasFlow == true)) break;;
					}
				}

			}
		}
					
		/// <summary>
		/// Liefere alle Messwerte.
		/// </summary>
		public IList<HyDatLogMesurementRow> Select(uint RecordID)
		{
			long start;	
			TableHeader header;
			List<HyDatLogMesurementRow> result;

			start = TableHeader.Length;
			result = new List<HyDatLogMesurementRow>();

			IsInitializeValidation();
			header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				/* Recordtrefferliste lesen */
				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				for (uint i = 0; i < header.Count; i++) {
					HyDatLogMesurementRow row;
					
					row = new HyDatLogMesurementRow();
					row.Read(r);
					// All live rows of the record are collected first and then sorted by Number,
					// because file order need not match measurement order.
					if ((row.IsDeleted) == false && (row.RecordID == RecordID)) {
						result.Add(row);
					}
				}

			}

			/* Ergebnis sortieren und zurückgeben */
			result.Sort(new HyDatLogMeasurementRowNumberComparer());
			return result;
		}

        /// <summary>
        /// Liefert einen Teil der Messwerte.
        /// </summary>
        public IList<HyDatLogMesurementRow> Select(uint RecordID, uint offset, uint maxCount)
        {
            long start;
            long length;
            TableHeader header;
            List<HyDatLogMesurementRow> result;
            uint rowOffset;

            start = TableHeader.Length;
            length = HyDatLogMesurementRow.Length;
            result = new List<HyDatLogMesurementRow>();

            rowOffset = 0;

            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader r;

                /* Recordtrefferliste lesen */
                r = new BinaryReader(f);
                r.BaseStream.Seek(start, SeekOrigin.Begin);
                // The loop ends once maxCount rows are taken; a maxCount of 0 returns an empty
                // list without reading any row.
                for (uint i = 0; ((i < header.Count) && (maxCount != 0)); i++)
                {
                    HyDatLogMesurementRow row;

                    row = new HyDatLogMesurementRow();
                    row.Read(r);
                    if ((row.IsDeleted == false) && (row.RecordID == RecordID))
                    {

                        // rowOffset counts the live rows of this record seen so far, so offset
                        // skips matches rather than file rows. Example: offset 2 and maxCount 3
                        // return the 3rd to 5th matching rows in file order.
                        if (rowOffset >= offset)
                        {
                            result.Add(row);
                            maxCount--;
                        }

                        rowOffset++;
                    }
                }
            }

            // Sorting happens after paging, so the page is chosen in file order and only its rows
            // are then ordered by Number.
            result.Sort(new HyDatLogMeasurementRowNumberComparer());
            return result;
        }

        /// <summary>
        /// Liefert Messwerte.
        /// </summary>
        public IList<HyDatLogMesurementRow> Select(uint RecordID, DateTime startTime, DateTime stopTime, uint recordInterval, uint filterInterval)
		{
			long start;
			long length;
			TableHeader header;
			List<HyDatLogMesurementRow> result;
			
			/* Vorbereitungen */
			start = TableHeader.Length;
			length = HyDatLogMesurementRow.Length;
			result = new List<HyDatLogMesurementRow>();

			IsInitializeValidation();
			header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				/* Recordtrefferliste lesen */
				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				for (uint i = 0; i < header.Count; i++) {
					HyDatLogMesurementRow row;
					
					row = new HyDatLogMesurementRow();
					row.Read(r);
					if ((row.IsDeleted == false) && (row.RecordID == RecordID)) {

						DateTime stamp;

						// Stamp is converted to DateTime so both bounds can be compared, each of
						// them inclusively.
						stamp = TELTAVIODateTime.ConvertToDateTime(row.Stamp);
						if ((stamp >= startTime) && (stamp <= stopTime)) {
							
							result.Add(row);
						}
					}
				}

			}

			/* Sortierung nach Nummer */
			result.Sort(new HyDatLogMeasurementRowNumberComparer());

			// Thinning applies only when the intervals differ; the rows are already sorted by
			// Number, so the kept rows are evenly spaced in measurement order.
			if (recordInterval != filterInterval) {

				int skipCount;
				List<HyDatLogMesurementRow> newResult;
				int skip;
				
				// Rows per kept row, rounded down. Example: recordInterval 10 and filterInterval
				// 30 give 3, so rows 0, 3, 6 and so on are kept.
				skipCount = Convert.ToInt32(Math.Floor((double) filterInterval / (double) recordInterval));
				newResult = new List<HyDatLogMesurementRow>();

				skip = 0;
				foreach (HyDatLogMesurementRow row in result) {
						
					// skip counts down from skipCount after each kept row, and a row is kept
					// whenever skip reaches 0.
					if (skip == 0)	{
						
						newResult.Add(row);
						skip = skipCount;
					}
					skip--;
				}

				/* Aktualisieren */
				result.Clear();
				result = newResult;
			}

			/* Ergebnis sortieren und zurückgeben */
			result.Sort(new HyDatLogMeasurementRowNumberComparer());
			return result;
		}

		/// <summary>
		/// Liefert die Anzahl der Messungen für einen Datensatz.
		/// </summary>
		public uint SelectCount(uint RecordID)
		{
			long start;	
			TableHeader header;
			List<HyDatLogMesurementRow> result;
			uint count;

			start = TableHeader.Length;
			result = new List<HyDatLogMesurementRow>();
			count = 0;

			IsInitializeValidation();
			header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
				BinaryReader r;

				/* Recordtrefferliste lesen */
				r = new BinaryReader(f);
				r.BaseStream.Seek(start, SeekOrigin.Begin);
				for (uint i = 0; i < header.Count; i++) {
					HyDatLogMesurementRow row;
					
					row = new HyDatLogMesurementRow();
					row.Read(r);
					// Uses the same filter as Select(uint), so the count equals the length of that
					// list.
					if ((row.IsDeleted == false) && (row.RecordID == RecordID)) {
						count++;
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Fügt ein neuen Datensatz ein.
		/// </summary>
		public HyDatLogMesurementRow Insert(HyDatLogMesurementRow row)
		{
			TableHeader header;

			IsInitializeValidation();
			header = ReadHeader();

			/* Vergabe des Primary-Key */
			row.ID = header.NextPrimaryKey;

			/* Test ob genügend Speicher vorhanden ist */
			if (header.WritePosition + HyDatLogMesurementRow.Length*4 >= header.Size) {
								
				// Growth is triggered when fewer than four row lengths of space remain past
				// WritePosition; the header is read again because EnlargeDataSource stored a new
				// Size.
				EnlargeDataSource();
				header = ReadHeader();
			}

			/* Messdatenzeile schreiben */
			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite)) 
			{
				// The row goes at WritePosition, the end of the used area, so existing rows are
				// not overwritten.
				f.Seek(header.WritePosition, SeekOrigin.Begin);
				row.Write(new BinaryWriter(f));
				f.Flush();
				f.Close();
			}

			/* Tabellenstatus schreiben */
			header.NextPrimaryKey += 1;
			// The header is written only after the row data, so Count covers only rows whose bytes
			// are already in the file. The row took the old NextPrimaryKey as its ID, and the key
			// then advances by one.
			header.WritePosition += HyDatLogMesurementRow.Length;
			header.Count += 1;
			WriteHeader(header);

			// Any insert changes the row sequence, so a stored SelectNative position is dropped.
			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;
			SelectNative_Lastindex = -1;

			/* Ergebnis zurückgeben */
			return row;
		}

		/// <summary>
		/// Fügt Messdaten ein.
		/// </summary>
		public void Insert(uint recordID, DataLoggerMeasurement[] measurements)
		{
			TableHeader header;
			HyDatLogMesurementRow line;

			IsInitializeValidation();

			// A null or empty array returns without reading or writing anything.
			if (measurements == null) return;
			if (measurements.Length <= 0) return;

			header = ReadHeader();

			/* Test ob genügend Speicher vorhanden ist */
			if (header.WritePosition + (10 + (measurements.Length))*HyDatLogMesurementRow.Length >= header.Size) {

				// For a batch, WritePosition plus (10 + n) row lengths must stay below Size.
				// Example: 5 measurements ask for 15 row lengths of space.
				EnlargeDataSource();
				header = ReadHeader();
			}

			// One row object is reused for all measurements: its fields are overwritten and
			// written on each pass, and RecordID stays the same for the whole batch.
			line = new HyDatLogMesurementRow();
			line.RecordID = recordID;

			/* Messdatenzeile schreiben */
			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite)) {
				using (BinaryWriter w = new BinaryWriter(f)) {
					f.Seek(header.WritePosition, SeekOrigin.Begin);
					for (int i = 0; i < measurements.Length; i++) {
						// Each element is cast to HyDatLogMeasurement, so any other
						// DataLoggerMeasurement type throws InvalidCastException.
						HyDatLogMeasurement m = (HyDatLogMeasurement) measurements[i];
						
						// Keys are handed out one after another from NextPrimaryKey, one per
						// measurement.
						line.ID = header.NextPrimaryKey;
						line.Number = m.Number;
						line.Stamp = m.Stamp;
						line.Preasure = m.Preasure;
						line.Flow = m.Flow;

						line.Write(w);
						header.NextPrimaryKey++;
					}
					w.Flush();
					w.Close();
				}
			}

			/* Tabellenstatus schreiben */
			header.WritePosition += measurements.Length*HyDatLogMesurementRow.Length;
			// WritePosition and Count grow by the number of rows written, and the header is stored
			// only after all rows.
			header.Count = Convert.ToUInt32(header.Count + measurements.Length);
			WriteHeader(header);

			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;
			SelectNative_Lastindex = -1;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Gibt alle belegten Ressourcen frei.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose only sets this flag; the class holds no open stream between calls, because every
		/// method opens and closes its own FileStream.
		/// </summary>
		private bool disposed = false;
		protected virtual void Dispose(bool disposing)
		{
			if (disposed == false) {
				
				disposed = true;
			}
		}
		#endregion

		#region protected: Hilfsmethoden
		
		/// <summary>
		/// Gibt an ob die Tabelle geöffnet werden kann.
		/// </summary>
		protected bool IsInitialize {
			get { return pIsInitialize; }
			private set { pIsInitialize = value; }
		}

		/// <summary>
		/// Prüft ob die Tabelle initialisiert wurde.
		/// </summary>
		protected virtual void IsInitializeValidation()
		{
			// This guard is called by every public read and write and by ReadHeader and
			// WriteHeader.
			if (IsInitialize == false) throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
		}

		/// <summary>
		/// Prüft ob der TableHeader gültig ist.
		/// </summary>
		/// <param name="h"></param>
		protected virtual void HeaderValidation(TableHeader h)
		{	
			// The tags are compared ignoring case, and the letters A and B in the message tell
			// which tag failed.
			if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0) throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
			if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0) throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
		}
			
		/// <summary>
		/// Schreibt den TableHeader.
		/// </summary>
		protected void WriteHeader(TableHeader header)
		{
			
			IsInitializeValidation();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite)) 
			{
				
				// The header always sits at offset 0 and is overwritten in place.
				f.Seek(0, SeekOrigin.Begin);
				header.Write(new BinaryWriter(f));
				f.Flush();
				f.Close();
			}
		}
        
		/// <summary>
		/// Liest den TableHeader.
		/// </summary>
		protected TableHeader ReadHeader()
		{
			TableHeader result;
		
			result = new TableHeader();

			IsInitializeValidation();

			/* Header lesen */
			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.Read)) {
					
				f.Seek(0, SeekOrigin.Begin);
				result.Read(new BinaryReader(f));
				f.Close();
			}

			// Every header read is validated, so each query throws on a file with foreign format
			// tags.
			HeaderValidation(result);

			return result;
		}
		
		/// <summary>
		/// Quelle der Messwerttabelle.
		/// </summary>
		private string pSource = string.Empty;
        #endregion

		#region private: Hilfsmethoden (Datenquelleverwaltung)

		/// <summary>
		/// Vergrößert die Tabelle.
		/// </summary>
		private void EnlargeDataSource()
		{
			// The header is read first so its Size can be raised after the file grows.
			TableHeader header = ReadHeader();

			using (FileStream f = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite)) 
			{
				/* Tabellenstruktur setzen und Space reservieren  */
				byte[] data;
				data = new byte[DefaultSize];
				for (int i = 0; i < data.Length; i++) {
					data[i] = 0xFF;
				}

				/* Größe der Tabelle vergrößern */
				f.Seek(0, SeekOrigin.End);
				// The block is appended at the current end of the file, not at Size.
				f.Write(data, 0, data.Length);
                    
				f.Flush();
				f.Close();
			}

			/* Header aktualisieren */
			header.FormatTagBegin = FormatTagBegin;
			header.FormatTagEnd = FormatTagEnd;
			// Size grows by exactly one block per call, and the format tags are written again with
			// it.
			header.Size += DefaultSize;
			WriteHeader(header);

			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;
			SelectNative_Lastindex = -1;
		}

		/// <summary>
		/// Erstellt einen neue Datenquelle.
		/// </summary>
		private void CreateNewDataSource()
		{
			TableHeader header;
			
			/* Tabellenstruktur erstellen */
			using (FileStream f = new FileStream(Source, FileMode.CreateNew, FileAccess.Write)) {

				/* Tabellenstruktur setzen und Space reservieren  */
				byte[] data;
				// The file is opened with CreateNew, which throws if it exists; Initialize calls
				// this method only after File.Exists returns false. The whole first block is
				// filled with 0xFF.
				data = new byte[DefaultSize];
				for (int i = 0; i < data.Length; i++) {
					data[i] = 0xFF;
				}
				
				/* Daten schreiben */
				f.Write(data, 0, data.Length);

				f.Flush();
				f.Close();
			}

			/* Header anlegen */
			header = new TableHeader();
			header.FormatTagBegin = FormatTagBegin;
			header.FormatTagEnd = FormatTagEnd;
			header.Version = new byte[]{1,0,0,0};
			header.Size = DefaultSize;
			// The first row slot starts right after the header, and keys start at 0.
			header.WritePosition = TableHeader.Length;
			header.NextPrimaryKey = 0;
			header.Count = 0;
			// The header overwrites the start of the 0xFF block at offset 0; WriteHeader works
			// here because Initialize set the flag before calling this method.
			WriteHeader(header);
		}

		#endregion
	}
}
