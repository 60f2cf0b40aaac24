/*
 * Stores data logger rows in one file: a fixed-size TableHeader at offset 0, followed by
 * fixed-length DataLoggerInfoRow slots. The file grows in DefaultSize blocks filled with 0xff.
 * Source must be set and Initialize called once before any other method. Every operation opens the
 * file afresh, reads and validates the header, and scans the slots linearly, skipping rows whose
 * deleted flag is set. Removal is soft: the row is flagged and rewritten in place through Update.
 * SelectNative keeps a cached stream position and offset so consecutive pages can resume without
 * rescanning.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TELTAVIO.Data.V1.Core
{
	public class DataLoggerInfoTable
	{
		/// <summary>
		/// Both tags are compared case-insensitively by HeaderValidation; a file whose header lacks
		/// them is rejected.
		/// </summary>
		const string FormatTagBegin = "TELTAVIO-DRT";
		const string FormatTagEnd = "DLOG";
		/// <summary>
		/// Byte count of a freshly created file and the amount added each time the file is
		/// enlarged.
		/// </summary>
		const long DefaultSize = 1024;

		/// <summary>
		/// Set once by Initialize and never reset; every header read or write checks it.
		/// </summary>
		private bool pIsInitialize;
		protected bool IsInitialize
		{
			get { return pIsInitialize; }
			private set { pIsInitialize = value; }
		}
		/// <summary>
		/// Throws unless Initialize has run; virtual so a derived table can change the guard.
		/// </summary>
		protected virtual void IsInitializeValidation()
		{
			if (!IsInitialize)
				throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
		}



		public DataLoggerInfoTable()
		{
			IsInitialize = false;
		}
		/// <summary>
		/// Dispose(false) only sets the disposed flag; no file handle is held between calls.
		/// </summary>
		~DataLoggerInfoTable()
		{
			Dispose(false);
		}



		/// <summary>
		/// Paging cache for SelectNative. It holds the stream position just after the last row of
		/// the previous page and the offset the next page would start at. -1 in both means there is
		/// no cache.
		/// </summary>
		private long SelectNative_LastStart = -1;
		private int SelectNative_LastOffset = -1;
		private bool disposed = false;
		private string pSource = string.Empty;

		public string Source
		{
			get { return pSource; }
			set { pSource = value; }
		}
		/// <summary>
		/// Throws if Source is empty or the table was already initialised, and creates the file
		/// when it does not exist yet.
		/// </summary>
		public void Initialize()
		{
			if (string.IsNullOrEmpty(Source))
				throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");

			if (IsInitialize)
				throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");

			// Set before the file is created or read, because WriteHeader and ReadHeader call
			// IsInitializeValidation and would throw otherwise.
			IsInitialize = true;

			if (!File.Exists(Source)) {
				CreateNewDataSource();
			}

			// Reading the header runs HeaderValidation, so an existing file with wrong tags throws
			// here.
			TableHeader Header = ReadHeader();

			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;
		}
		/// <summary>
		/// Returns every non-deleted row in file order.
		/// </summary>
		public IList<DataLoggerInfoRow> Select()
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();

			List<DataLoggerInfoRow> Result = new List<DataLoggerInfoRow>();
			long StartPosition = TableHeader.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream)) {

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				// Header.Count counts every slot ever inserted, including rows later flagged
				// deleted, so it bounds the physical scan.
				for (uint i = 0; i < Header.Count; ++i) {

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);
					
					if (!Row.IsDeleted)
						Result.Add(Row);

				}
				
				return Result;
			}
		}
		/// <summary>
		/// Same scan as Select but collects only the IDs.
		/// </summary>
		public uint[] SelectIDs()
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();

			List<uint> Result = new List<uint>();
			long StartPosition = TableHeader.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				for (uint i = 0; i < Header.Count; ++i)
				{

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted)
						Result.Add(Row.ID);

				}

				return Result.ToArray();
			}
		}

		/// <summary>
		/// Returns the first non-deleted row with this ID, or null when none exists or it was
		/// removed.
		/// </summary>
		public DataLoggerInfoRow SelectOne(uint id)
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();
			
			long StartPosition = TableHeader.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				for (uint i = 0; i < Header.Count; ++i)
				{

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted && Row.ID == id)
					{
						return Row;
					}

				}

				return null;
			}
		}

		/// <summary>
		/// Skips offset live rows, then copies up to count live rows into result, which must hold
		/// at least count entries; returns how many were filled. Example: count 10, offset 0 fills
		/// 10 rows and caches LastOffset 10. A following call with offset 10 then seeks to the
		/// cached position with offset set to 0 instead of skipping 10 rows again.
		/// </summary>
		public uint SelectNative(int count, int offset, DataLoggerInfoRow[] result)
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();

			uint result_index = 0;
			int i_offset = offset;

			long StartPosition = TableHeader.Length;
			// Paging shortcut: when the requested offset equals the end of the last page, reading
			// resumes from the cached position. The loop index then starts at that row, so
			// Header.Count still bounds the rows that are read.
			if (offset == SelectNative_LastOffset)
			{
				StartPosition = SelectNative_LastStart;
				offset = 0;
			}

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				// The start index is derived from the byte position. A cached position of
				// TableHeader.Length + 12 * row length gives i = 12, so the scan still ends at
				// Header.Count.
				for (uint i = (uint)((StartPosition - TableHeader.Length) / DataLoggerInfoRow.Length); i < Header.Count; ++i)
				{

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted)
					{

						if (offset == 0)
						{ // normaler Betrieb
							result[result_index] = Row;
							++result_index;

							if (result_index == count)
							{
								// Seek(0, Current) returns the position without moving it, which
								// is the start of the next unread slot.
								SelectNative_LastStart = TableReader.BaseStream.Seek(0, SeekOrigin.Current);
								SelectNative_LastOffset = i_offset + count;
								return result_index;
							}
						}
						else
						{ // Setup
							--offset;
						}

					}
				}

			}

			// Running out of rows before the page is full clears the cache, so the next call scans
			// from the first slot.
			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;

			return result_index;
		}

		/// <summary>
		/// Counts live rows only; this can be lower than Header.Count, which includes deleted
		/// slots.
		/// </summary>
		public uint SelectCount()
		{
			uint Result = 0;

			IsInitializeValidation();

			TableHeader Header = ReadHeader();

			long StartPosition = TableHeader.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				for (uint i = 0; i < Header.Count; ++i)
				{
					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted)
						Result++;
				}

			}

			return Result;
		}
		/// <summary>
		/// Overwrites any caller-set ID with header.NextPrimaryKey and appends the row at
		/// WritePosition. It then advances the key, position and count in the header and returns
		/// the same row object.
		/// </summary>
		public DataLoggerInfoRow Insert(DataLoggerInfoRow row)
		{
			IsInitializeValidation();

			TableHeader header = ReadHeader();

			row.ID = header.NextPrimaryKey;

			// Grows the file once fewer than four row lengths remain before Size. The header is
			// reread because EnlargeDataSource has written a larger Size.
			if(header.WritePosition + (4*DataLoggerInfoRow.Length) >= header.Size) {// wenn nur noch für 4 Mesungen platz ist wird aufgefüllt (optimiert auf IOs)

				EnlargeDataSource();
				header = ReadHeader();

			}

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
			{

				Stream.Seek(header.WritePosition, SeekOrigin.Begin);
				row.Write(new BinaryWriter(Stream));
				Stream.Flush();
				Stream.Close();

			}
			
			// The header is written only after the row bytes are on disk, so Count never covers an
			// unwritten slot.
			header.NextPrimaryKey++;
			header.WritePosition += DataLoggerInfoRow.Length;
			header.Count++;
			WriteHeader(header);

			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;

			return row;
		}
		/// <summary>
		/// Returns the IDs of all live rows with this serial number. Stored fields are NUL-padded,
		/// so NULs and whitespace are trimmed before a case-insensitive comparison.
		/// </summary>
		public uint[] GetDataLoggerID(string serialNumber)
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();

			List<uint> Result = new List<uint>();
			long StartPosition = TableHeader.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				for (uint i = 0; i < Header.Count; ++i)
				{

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted
						&& string.Compare(Row.SerialNumber.Trim('\0').Trim(), serialNumber.Trim(), true) == 0)

						Result.Add(Row.ID);

				}

				return Result.ToArray();
			}
		}

		/// <summary>
		/// Returns the first live row whose text fields all match (trimmed, case-insensitive) and
		/// whose FirmwareVersion is equal; null if none.
		/// </summary>
		public uint? GetDataLoggerID(
			string serialNumber,
			string description,
			string company,
			string street,
			string zipCode,
			string location,
			string phone,
			string deviceTyp,
			Version firmwareVersion)
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();
			long StartPosition = TableHeader.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				for (uint i = 0; i < Header.Count; ++i)
				{

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted
						&& string.Compare(Row.SerialNumber.Trim('\0').Trim(), serialNumber.Trim(), true) == 0
						&& string.Compare(Row.Description.Trim('\0').Trim(), description.Trim(), true) == 0
						&& string.Compare(Row.Company.Trim('\0').Trim(), company.Trim(), true) == 0
						&& string.Compare(Row.Street.Trim('\0').Trim(), street.Trim(), true) == 0
						&& string.Compare(Row.ZipCode.Trim('\0').Trim(), zipCode.Trim(), true) == 0
						&& string.Compare(Row.Location.Trim('\0').Trim(), location.Trim(), true) == 0
						&& string.Compare(Row.Phone.Trim('\0').Trim(), phone.Trim(), true) == 0
						&& string.Compare(Row.DeviceTyp.Trim('\0').Trim(), deviceTyp.Trim(), true) == 0
						&& Row.FirmwareVersion.Equals(firmwareVersion))

						return Row.ID;

				}

				return null;
			}
		}

		/// <summary>
		/// Matches on serial number and device type only; returns the first hit or null.
		/// </summary>
		public uint? GetDataLoggerID(string serialNumber, string deviceTyp)
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();
			long StartPosition = TableHeader.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				for (uint i = 0; i < Header.Count; ++i)
				{

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted
						&& string.Compare(Row.SerialNumber.Trim('\0').Trim(), serialNumber.Trim(), true) == 0
						&& string.Compare(Row.DeviceTyp.Trim('\0').Trim(), deviceTyp.Trim(), true) == 0)

						return Row.ID;

				}

				return null;
			}

		}
		/// <summary>
		/// Finds the live row with updateRow.ID and overwrites its slot with all of updateRow,
		/// including its flag byte. Returns false when no live row has that ID.
		/// </summary>
		public bool Update(DataLoggerInfoRow updateRow)
		{
			IsInitializeValidation();

			TableHeader Header = ReadHeader();

			long StartPosition = TableHeader.Length;
			long RowLength = DataLoggerInfoRow.Length;

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
			using (BinaryReader TableReader = new BinaryReader(Stream))
			{

				TableReader.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

				for (uint i = 0; i < Header.Count; ++i)
				{

					DataLoggerInfoRow Row = new DataLoggerInfoRow();
					Row.Read(TableReader);

					if (!Row.IsDeleted && Row.ID == updateRow.ID)
					{
						using (BinaryWriter TabelWriter = new BinaryWriter(Stream))
						{
							// After Row.Read the position is the end of the matched slot; stepping
							// back one row length lands on its start.
							TabelWriter.BaseStream.Seek(TableReader.BaseStream.Seek(0, SeekOrigin.Current) - RowLength, SeekOrigin.Begin);
							updateRow.Write(TabelWriter);
							return true;
						}
					}

				}
			}

			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;

			return false;
		}
		/// <summary>
		/// Flags the row deleted and persists it through Update. The slot and Header.Count stay
		/// unchanged, while SelectCount drops by one.
		/// </summary>
		public bool Remove(uint loggerID)
		{
			bool Result = false;
			DataLoggerInfoRow ToReamoved = SelectOne(loggerID);

			if (ToReamoved == null)
				return false;

			ToReamoved.Delete();
			Result = Update(ToReamoved);
			SelectNative_LastStart = -1;
			SelectNative_LastOffset = -1;
			return Result;
		}
		/// <summary>
		/// Only marks the object disposed, since each operation opens and closes its own stream.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.disposed = true;
			}
		}
		/// <summary>
		/// Throws a plain Exception tagged (A) for a bad begin tag and (B) for a bad end tag.
		/// </summary>
		protected virtual void HeaderValidation(TableHeader h)
		{
			if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
			{
				throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
			}

			if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
			{
				throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
			}
		}

		/// <summary>
		/// Overwrites the header at offset 0 of the existing file.
		/// </summary>
		protected void WriteHeader(TableHeader header)
		{
			IsInitializeValidation();

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
			{
				Stream.Seek(0, SeekOrigin.Begin);
				header.Write(new BinaryWriter(Stream));
				Stream.Flush();
				Stream.Close();
			}
		}

		/// <summary>
		/// Every operation calls this, so each one works from the header as currently stored on
		/// disk.
		/// </summary>
		protected TableHeader ReadHeader()
		{
			TableHeader Header = new TableHeader();

			IsInitializeValidation();

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
			{
				Stream.Seek(0, SeekOrigin.Begin);
				Header.Read(new BinaryReader(Stream));
				Stream.Close();
			}

			HeaderValidation(Header);

			return Header;
		}

		/// <summary>
		/// Appends DefaultSize bytes of 0xff at the end of the file, raises the header Size by the
		/// same amount and rewrites both tags.
		/// </summary>
		private void EnlargeDataSource()
		{
			TableHeader Header = ReadHeader();

			using (FileStream Stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
			{

				byte[] buffer = new byte[DefaultSize];

				for (int i = 0; i < buffer.Length; ++i) buffer[i] = 0xff;

				Stream.Seek(0, SeekOrigin.End);
				Stream.Write(buffer, 0, buffer.Length);
				Stream.Flush();
				Stream.Close();

			}

			Header.FormatTagBegin = FormatTagBegin;
			Header.FormatTagEnd = FormatTagEnd;
			Header.Size += DefaultSize; ;
			WriteHeader(Header);

		}

		/// <summary>
		/// FileMode.CreateNew throws if the file already exists. The DefaultSize block is written
		/// first and the header is then written over its start. WritePosition starts right after
		/// the header and keys start at 0.
		/// </summary>
		private void CreateNewDataSource()
		{
			using (FileStream Stream = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
			{

				byte[] buffer = new byte[DefaultSize];

				for (int i = 0; i < buffer.Length; ++i) buffer[i] = 0xff;

				Stream.Write(buffer, 0, buffer.Length);
				Stream.Flush();
				Stream.Close();

			}

			TableHeader header = new TableHeader()
			{
				FormatTagBegin = FormatTagBegin,
				FormatTagEnd = FormatTagEnd,
				Version = new byte[] { 1, 0, 0, 0 },
				Size = DefaultSize,
				WritePosition = TableHeader.Length,
				NextPrimaryKey = 0,
				Count = 0
			};

			WriteHeader(header);
		}

	}
}
