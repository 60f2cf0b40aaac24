/*
 * Stores GPS rows in one file made of a header followed by fixed-length row slots, and offers
 * counting, selection and insertion over it. Each operation opens the file anew, reads the header
 * from disk, checks its format tags and acts on it, so the header on disk is the only state shared
 * between calls. Initialize must run after Source is set; it creates the file when missing and
 * loads the version. Rows are appended at WritePosition, and when preallocated room runs low the
 * file is padded with 0xff bytes and Size grows. Deletion is a flag inside a row, so reads skip
 * deleted rows instead of compacting.
 */
using TELTAVIO.Data.NMEA;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TELTAVIO.Data.V2.Core
{
    public class GPSTable : IDisposable
    {
        #region Constants

        private const string FormatTagBegin = "TELTAVIO-GPS";

        private const string FormatTagEnd = "MEVT";

        /// <summary>
        /// Bytes appended per default enlargement, and also the full initial length, header
        /// included, of a new file and its starting header Size.
        /// </summary>
        private const long DefaultEnlargeSize = 800;

        #endregion

        #region Member

        /// <summary>
        /// Set by Initialize before any file access, because ReadHeader and WriteHeader refuse to
        /// run while it is false.
        /// </summary>
        private bool f_isInitialize;
        private bool disposed = false;
        private string pSource = String.Empty;
        private TableVersion pVersion = null;

        #endregion

        #region Constructors/Destructor

        public GPSTable()
        {
            IsInitialize = false;
            // Until Initialize reads a header, Version reports the default version.
            pVersion = TableHeader.DefaultVersion;
        }
        ~GPSTable()
        {
            Dispose(false);
        }

        #endregion

        #region Properties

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
        public TableVersion Version
        {
            get 
            { 
                return pVersion; 
            }
        }

        #endregion

        #region Public methods

        public void Initialize()
        {
            // Source must name the file first, and Initialize may run only once until Deinitialize
            // clears the flag.
            if (String.IsNullOrEmpty(Source))
                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            if (IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            // Must be set before CreateNewDataSource and ReadHeader, since both reach header
            // methods that check this flag.
            IsInitialize = true;
            if (!File.Exists(Source))
            {
                CreateNewDataSource();
            }
            // Reading the header also checks its tags, so a file of another format makes
            // Initialize throw here.
            var l_header = ReadHeader();
            // The four header version bytes map in order to major, minor, build and revision.
            pVersion = new TableVersion(l_header.Version[0], l_header.Version[1], l_header.Version[2], l_header.Version[3]);
        }
        public void Deinitialize()
        {
            // Only resets in-memory state; the file is untouched, and a later Initialize reads its
            // header again.
            IsInitialize = false;  
            pVersion = TableHeader.DefaultVersion;
        }

        public UInt32 SelectNativeCount()
        {
            // Rows start right after the header; each scan reads Count rows back to back from this
            // offset.
            long l_offset = TableHeader.Length;
            var l_count = (uint)0;

            IsInitializeValidation();
            var l_header = ReadHeader();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader l_reader = new BinaryReader(l_file);
                l_reader.BaseStream.Seek(l_offset, SeekOrigin.Begin);
                // The header Count includes deleted rows, so this counts only rows whose deleted
                // flag is clear, at the cost of reading every row.
                for (uint l_count2 = (uint)0; l_count2 < l_header.Count; l_count2++)
                {
                    var l_row = new GPSRow();
                    l_row.Read(l_reader);
                    if (!l_row.IsDeleted)
                        l_count++;
                }
            }
            return l_count;
        }
        public UInt32[] SelectIDs()
        {
            long l_offset = TableHeader.Length;

            var l_rows = new List<GPSRow>();
            var l_ids = new List<UInt32>();

            IsInitializeValidation();
            var l_header = ReadHeader();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader l_reader = new BinaryReader(l_file);
                l_reader.BaseStream.Seek(l_offset, SeekOrigin.Begin);
                for (uint l_count = (uint)0; l_count < l_header.Count; l_count++)
                {
                    var l_row = new GPSRow();
                    l_row.Read(l_reader);
                    if (!l_row.IsDeleted)
                        l_ids.Add(l_row.ID);
                }
            }
            return l_ids.ToArray();
        }
        public GPSRow SelectOne(UInt32 recordID)
        {
            long l_offset = TableHeader.Length;

            IsInitializeValidation();
            var l_header = ReadHeader();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader l_reader = new BinaryReader(l_file);
                l_reader.BaseStream.Seek(l_offset, SeekOrigin.Begin);
                for (uint l_count = (uint)0; l_count < l_header.Count; l_count++)
                {
                    var l_row = new GPSRow();
                    l_row.Read(l_reader);
                    // Returns the first live row with this record ID in file order; later matches
                    // are ignored and null means no match.
                    if (!l_row.IsDeleted && l_row.RecordID == recordID)
                        return l_row;
                }
            }
            return null;
        }
        public IList<GPSRow> Select(UInt32 recordID)
        {
            long l_offset = TableHeader.Length;

            var l_rows = new List<GPSRow>();
            
            IsInitializeValidation();
            var l_header = ReadHeader();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader l_reader = new BinaryReader(l_file);
                l_reader.BaseStream.Seek(l_offset, SeekOrigin.Begin);
                for (uint l_count = (uint)0; l_count < l_header.Count; l_count++)
                {
                    var l_row = new GPSRow();
                    l_row.Read(l_reader);
                    if (!l_row.IsDeleted && l_row.RecordID == recordID)
                        l_rows.Add(l_row);
                }
            }
            return l_rows;
        }
        /// <summary>
        /// Pages through live rows with this record ID: the first offset matches are skipped, then
        /// up to maxCount are returned. Example: offset 2, maxCount 3 and six matches give the
        /// third, fourth and fifth; maxCount 0 returns an empty list without reading any row.
        /// </summary>
        public IList<GPSRow> Select(UInt32 recordID, UInt32 offset, UInt32 maxCount)
        {
            long l_offset = TableHeader.Length;
            long l_length = PreDatLogMesurementRow.Length;
            var l_rows = new List<GPSRow>();
            var l_offsetCounter = (uint)0;

            IsInitializeValidation();
            var l_header = ReadHeader();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader l_reader = new BinaryReader(l_file);
                l_reader.BaseStream.Seek(l_offset, SeekOrigin.Begin);
                for (uint l_count = (uint)0; l_count < l_header.Count && maxCount!=0; l_count++)
                {
                    var l_row = new GPSRow();
                    l_row.Read(l_reader);
                    if (!l_row.IsDeleted && l_row.RecordID == recordID)
                    {
                        // The counter advances on matches only, so deleted rows and other record
                        // IDs do not use up the offset.
                        if (l_offsetCounter >= offset)
                        {
                            l_rows.Add(l_row);
                            maxCount--;
                        }
                        l_offsetCounter++;
                    }
                }
            }
            return l_rows;
        }
        public IList<GPSRow> Select()
        {
            long l_offset = TableHeader.Length;

            var l_rows = new List<GPSRow>();
            
            IsInitializeValidation();
            var l_header = ReadHeader();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader l_reader = new BinaryReader(l_file);
                l_reader.BaseStream.Seek(l_offset, SeekOrigin.Begin);
                for (uint l_count = (uint)0; l_count < l_header.Count; l_count++)
                {
                    var l_row = new GPSRow();
                    l_row.Read(l_reader);
                    if (!l_row.IsDeleted)
                        l_rows.Add(l_row);
                }
            }
            return l_rows;
        }
        public void EnlargeMemory(UInt32 count)
        {
            // Grows the file by room for count rows in one step instead of the default padding;
            // WritePosition and Count are not changed.
            var l_size = count * GPSRow.Length;
            EnlargeDataSource(l_size);
        }
        public GPSRow Insert(GPSRow row)
        {
            IsInitializeValidation();
            var l_header = ReadHeader();

            // The key is taken from the header before writing; it is used up only when the
            // incremented NextPrimaryKey is written back below.
            row.ID = l_header.NextPrimaryKey;

            // Keeps a headroom of four rows: when WritePosition plus four row lengths reaches
            // Size, the file grows once by DefaultEnlargeSize and the header is reread, since
            // EnlargeDataSource wrote a new Size. Example: Size 800 becomes 800 + 800 = 1600.
            if (l_header.WritePosition + (4 * GPSRow.Length) >= l_header.Size)
            {
                EnlargeDataSource();
                l_header = ReadHeader();
            }

            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // The row overwrites the 0xff padding at the current write position.
                l_file.Seek(l_header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(l_file));
                l_file.Flush();
                l_file.Close();
            }

            l_header.NextPrimaryKey++;
            l_header.WritePosition += GPSRow.Length;
            l_header.Count++;

            // Row bytes are written before the header, so the new row counts only once Count,
            // WritePosition and NextPrimaryKey reach disk here.
            WriteHeader(l_header);

            return row;
        }
        public UInt32 Insert(UInt32 recordID, GPGGAData startPosition, GPGGAData stopPosition)
        {
            IsInitializeValidation();
            var l_header = ReadHeader();
            
            // Unlike the single-row overload, this checks only for room for one more row before
            // growing.
            if (l_header.WritePosition + GPSRow.Length >= l_header.Size)
            {
                EnlargeDataSource();
                l_header = ReadHeader();
            }

            var row = new GPSRow();
            row.RecordID = recordID;
            row.StartPosition = startPosition;
            row.StopPosition = stopPosition;
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                using (var writer = new BinaryWriter(l_file))
                {
                    row.ID = l_header.NextPrimaryKey;

                    l_file.Seek(l_header.WritePosition, SeekOrigin.Begin);
                    row.Write(writer);

                    l_header.NextPrimaryKey++;

                    writer.Flush();
                    writer.Close();
                }
            }

            l_header.WritePosition += GPSRow.Length;
            l_header.Count++;

            WriteHeader(l_header);

            return row.ID;
        }

        /// <summary>
        /// Writes the first row_count entries of rows back to back in one open file and writes the
        /// header once at the end. The room check runs once before the loop and grows the file by
        /// DefaultEnlargeSize at most, whatever row_count is.
        /// </summary>
        public void Insert(GPSRow[] rows, int row_count)
        {
            IsInitializeValidation();
            var l_header = ReadHeader();

            if (l_header.WritePosition + (4 * GPSRow.Length) >= l_header.Size)
            {
                EnlargeDataSource();
                l_header = ReadHeader();
            }

            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                l_file.Seek(l_header.WritePosition, SeekOrigin.Begin);
                for (int i = 0; i < row_count; i++)
                {
                    // Keys are assigned consecutively in array order, continuing from the header's
                    // NextPrimaryKey.
                    rows[i].ID = l_header.NextPrimaryKey;
                    l_header.NextPrimaryKey++;
                    rows[i].Write(new BinaryWriter(l_file));

                    l_header.WritePosition += GPSRow.Length;
                    l_header.Count++;
                }
                l_file.Flush();
                l_file.Close();
            }


            WriteHeader(l_header);
        }
        #endregion

        #region IDisposable Member

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Only marks the instance disposed; every method here closes its file before returning, so
        /// no handle is held between calls.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }
        protected bool IsInitialize
        {
            get { return f_isInitialize; }
            private set { f_isInitialize = value; }
        }
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
        }
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Tags are compared ignoring case; a wrong begin tag throws with marker (A), a wrong
            // end tag with (B).
            if (String.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
                throw new Exception(String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            if (String.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
                throw new Exception(String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
        }
        protected void WriteHeader(TableHeader header)
        {
            IsInitializeValidation();
            // The header is written at offset 0 over the existing bytes; FileMode.Open requires
            // the file to exist already.
            using (var l_file = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                l_file.Seek(0, SeekOrigin.Begin);
                header.Write(new BinaryWriter(l_file));
                l_file.Flush();
                l_file.Close();
            }
        }
        protected TableHeader ReadHeader()
        {
            var l_header = new TableHeader();

            // Every header returned passes HeaderValidation, so all callers fail early on a file
            // of another format.
            IsInitializeValidation();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                l_file.Seek(0, SeekOrigin.Begin);
                l_header.Read(new BinaryReader(l_file));
                l_file.Close();
            }
            HeaderValidation(l_header);
            return l_header;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Appends enlargeSize bytes of 0xff at the end of the file and adds the same amount to the
        /// header Size.
        /// </summary>
        private void EnlargeDataSource(long enlargeSize)
        {
            var l_header = ReadHeader();
            using (FileStream l_file = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                var l_ba = new Byte[enlargeSize];
                for (int i = 0; i < l_ba.Length; i++)
                    l_ba[i] = 0xff;
                l_file.Seek(0, SeekOrigin.End);
                l_file.Write(l_ba, 0, l_ba.Length);
                l_file.Flush();
                l_file.Close();
            }

            // Rewrites the tags with this class's spelling; validation already passed ignoring
            // case, so only letter case can change.
            l_header.FormatTagBegin = FormatTagBegin;
            l_header.FormatTagEnd = FormatTagEnd;
            l_header.Size += enlargeSize;

            WriteHeader(l_header);
        }
        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }
        private void CreateNewDataSource()
        {
            // FileMode.CreateNew throws if the file exists, which Initialize avoids by calling
            // this only when the file is missing.
            using (FileStream l_file = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                l_file.Seek(0, SeekOrigin.End);
                // The whole padding is 0xff, header area included; the header written below then
                // overwrites its first TableHeader.Length bytes.
                for (int i = 0; i < DefaultEnlargeSize; i++)
                    l_file.WriteByte(0xff);
                l_file.Flush();
                l_file.Close();
            }

            var l_header = new TableHeader();
             
            l_header.FormatTagBegin = FormatTagBegin;
            l_header.FormatTagEnd = FormatTagEnd;
            l_header.Version = TableHeader.DefaultVersion.ToBytes();
            // Size is the whole file length including the header, and rows are written starting
            // right after the header.
            l_header.Size = DefaultEnlargeSize;
            l_header.WritePosition = TableHeader.Length;
            l_header.NextPrimaryKey = (uint)0;
            l_header.Count = (uint)0;

            WriteHeader(l_header);
        }

        #endregion
    }
}
