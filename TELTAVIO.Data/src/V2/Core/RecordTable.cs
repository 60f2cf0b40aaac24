/*
 * RecordTable keeps fixed-size RecordRow records in one binary file, behind a TableHeader stored
 * at offset 0. Source must be set and Initialize called before any other operation, because
 * ReadHeader and WriteHeader check IsInitialize first; Initialize creates the file when it is
 * missing and reads the stored version. Each read or write opens its own FileStream and reads the
 * header again, so the header's Count, WritePosition, Size and NextPrimaryKey are the only state
 * shared between calls. Rows sit back to back after the header and are scanned from the last one
 * to the first. Removal only marks a row as deleted and writes it back in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TELTAVIO.Data.V2.Core
{
    /// <summary>
    /// Die generische Tabelle für die Record-Datensätze (Messwerte)
    /// </summary>
    public class RecordTable
    {
        #region - Eigenschaften -
        /// <summary>
        /// Eigenschaft: IsInitialize
        /// </summary>
        bool pIsInitialize = false;
        /// <summary>
        /// Eigenschaft: IsInitialize
        /// </summary>
        protected bool IsInitialize
        {
            get { return pIsInitialize; }
            private set { pIsInitialize = value; }
        }
        /// <summary>
        /// Eigenschaft: Source
        /// </summary>
        string pSource = string.Empty;
        #endregion

        #region - Eigenschaften -
        /// <summary>
        /// Eigenschaft: Source
        /// </summary>
        public string Source
        {
            get
            {
                return pSource;
            }
            set
            {
                // Initialize does not check the file again after the path changes, so later
                // operations use the new file with the version and initialization state left from
                // the old one.
                pSource = value;
            }
        }
        /// <summary>
        /// Eigenschaft: TableVersion
        /// </summary>
        TableVersion pVersion = null;

        /// <summary>
        /// Eigenschaft: TableVersion
        /// </summary>
        public TableVersion Version
        {
            get
            {
                return pVersion;
            }
        }
        /// <summary>
        /// ReadHeader compares both tags without regard to case, through HeaderValidation;
        /// EnlargeDataSource and CreateNewDataSource write them.
        /// </summary>
        const string FormatTagBegin = "TELTAVIO-RRT";
        const string FormatTagEnd = "RECT";
        /// <summary>
        /// This many bytes, 10240, are written when a file is created and added by each automatic
        /// enlargement.
        /// </summary>
        const long DefaultEnlargeSize = 10 * 1024;
        #endregion

        #region - Konstruktoren / Destruktoren -
        /// <summary>
        /// Der Konstruktor
        /// </summary>
        public RecordTable()
        {
            IsInitialize = false;
            // Until Initialize reads the file, and again after Deinitialize, Version reports
            // TableHeader.DefaultVersion.
            pVersion = TableHeader.DefaultVersion;
        }
        /// <summary>
        /// Der Destruktor
        /// </summary>
        ~RecordTable()
        {
            // The finalizer runs Dispose(false), which only sets the disposed flag.
            Dispose(false);
        }
        #endregion

        #region - Methoden -
        /// <summary>
        /// Die Tabelle vorbereiten
        /// </summary>
        public void Initialize()
        {
            if (string.IsNullOrEmpty(this.Source))
                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");

            if (IsInitialize) throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            // The flag is set before any file access because CreateNewDataSource, through
            // WriteHeader, and ReadHeader both call IsInitializeValidation, which would throw
            // otherwise.
            IsInitialize = true;

            // A new file gets a valid header, so the tag check below passes for a table created
            // here.
            if (!File.Exists(this.Source)) this.CreateNewDataSource();

            var h = this.ReadHeader();
            // ReadHeader has already checked both tags through HeaderValidation, so this check
            // adds something only when HeaderValidation is overridden.
            if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format.", this.Source));

            // The first four header version bytes become the table version.
            pVersion = new TableVersion(h.Version[0], h.Version[1], h.Version[2], h.Version[3]);
        }
        /// <summary>
        /// Die Tabelle deinitialisieren
        /// </summary>
        public void Deinitialize()
        {
            // The file is left untouched; any later operation throws until Initialize runs again.
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }
        /// <summary>
        ///  Platz für Datensätze erzeugen
        /// </summary>
        public void EnlargeMemory(uint count)
        {
            // Grows the file by exactly count row slots and adds that to header.Size; Count and
            // WritePosition stay the same, so Insert later uses the space without triggering its
            // own enlargement.
            var enlargeSize = count * RecordRow.Length;
            this.EnlargeDataSource(enlargeSize);
        }
        /// <summary>
        /// Die Primary Keys der Datensätze lesen.
        /// </summary>
        public uint[] SelectIDs()
        {
            var headerSize = TableHeader.Length;
            var rowSize = RecordRow.Length;

            var l = new List<uint>();
            this.IsInitializeValidation();
            var header = this.ReadHeader();
            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                var reader = new BinaryReader(dsr);
                for (uint i = 0; i < header.Count; i++)
                {
                    var v = new RecordRow();
                    // Row k is stored at headerSize + k * rowSize, so this offset visits the rows
                    // newest first; with Count = 3, i = 0 reads row 2 at headerSize + 2 * rowSize
                    // and i = 2 reads row 0 at headerSize.
                    reader.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                    v.Read(reader);
                    // Deleted rows keep their slot, so Count includes them and they are filtered
                    // out here.
                    if (!v.IsDeleted)
                        l.Add(v.ID);
                }
                dsr.Close();
            }
            return l.ToArray();
        }
        /// <summary>
        /// Einen bestimmten Datensatz mittels Primary Key lesen.
        /// </summary>
        public RecordRow SelectOneRecord(uint id)
        {
            var lood = new List<RecordRow>();

            var headerSize = TableHeader.Length;
            var rowSize = RecordRow.Length;

            this.IsInitializeValidation();
            var header = this.ReadHeader();

            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                var reader = new BinaryReader(dsr);
                for (uint i = 0; i < header.Count; i++)
                {
                    var v = new RecordRow();
                    reader.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                    v.Read(reader);
                    // Returns the first live row with this ID, searching newest first; the using
                    // block still closes the stream on this early return.
                    if (!v.IsDeleted && v.ID == id) return v;
                }
                dsr.Close();
            }
            return null;
        }
        /// <summary>
        /// Eine Datensatzliste von einer DataLoggerInformation lesen.
        /// </summary>
        public IList<RecordRow> Select(uint dataLoggerInfoID)
        {
            var lood = new List<RecordRow>();

            var headerSize = TableHeader.Length;
            var rowSize = RecordRow.Length;

            this.IsInitializeValidation();
            var header = this.ReadHeader();

            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                var reader = new BinaryReader(dsr);
                for (uint i = 0; i < header.Count; i++)
                {
                    var v = new RecordRow();
                    reader.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                    v.Read(reader);
                    // Collects every live row of the logger, newest first.
                    if (!v.IsDeleted && v.DataLoggerInfoID == dataLoggerInfoID) lood.Add(v);
                }
                dsr.Close();
            }
            return lood;
        }
        /// <summary>
        /// Pages through the logger's live rows in the same newest-first order; with offset = 2 and
        /// maxCount = 3 over matches m0 to m5, m0 and m1 are skipped, m2 to m4 are returned, and
        /// the loop stops. With maxCount = 0 the loop never runs and the list is empty.
        /// </summary>
        public IList<RecordRow> Select(uint dataLoggerInfoID, uint offset, uint maxCount)
        {
            var lood = new List<RecordRow>();
            // Counts the matching rows seen so far; other loggers' rows and deleted rows do not
            // count toward the offset.
            uint l_offset = 0;

            var headerSize = TableHeader.Length;
            var rowSize = RecordRow.Length;

            this.IsInitializeValidation();
            var header = this.ReadHeader();

            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                var reader = new BinaryReader(dsr);
                for (uint i = 0; i < header.Count && maxCount != 0; i++)
                {
                    var v = new RecordRow();
                    reader.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                    v.Read(reader);
                    if (!v.IsDeleted && v.DataLoggerInfoID == dataLoggerInfoID)
                    {
                        if (l_offset >= offset)
                        {
                            lood.Add(v);
                            maxCount--;
                        }
                        // The increment comes after the comparison, so offset is the number of
                        // matches skipped before rows are added.
                        l_offset++;
                    }
                }
                dsr.Close();
            }
            return lood;
        }
        /// <summary>
        /// Liest den Primary Key in der RecordRow nach der Messungsreferenz.
        /// </summary>
        public uint? GetRecordID(uint dataLoggerInfoId, string measurementName, DateTime startTime, DateTime stopTime)
        {
            List<RecordRow> lood = new List<RecordRow>();

            var headerSize = TableHeader.Length;
            var rowSize = RecordRow.Length;

            this.IsInitializeValidation();
            var header = this.ReadHeader();

            using (var dsr = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                var reader = new BinaryReader(dsr);
                for (uint i = 0; i < header.Count; i++)
                {
                    var v = new RecordRow();
                    reader.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                    v.Read(reader);
                    var start = v.StartTime;
                    var stop = v.StopTime;
                    // The stored name has char.MinValue padding trimmed before a case-insensitive
                    // comparison; the argument is not trimmed, and both times must match exactly
                    // through DateTime.Equals.
                    if (!v.IsDeleted && v.DataLoggerInfoID == dataLoggerInfoId && string.Compare(v.MesurementName.Trim(char.MinValue), measurementName, true) == 0 && start.Equals(startTime) && stop.Equals(stopTime)) return v.ID;
                }
                dsr.Close();
            }
            return null;
        }
        /// <summary>
        /// Neuen Datensatz in diese Tabelle einfügen.
        /// </summary> 
        public RecordRow Insert(RecordRow row)
        {
            // The key comes from header.NextPrimaryKey, so IDs on the caller's row are overwritten
            // and follow insertion order starting at 0.
            this.IsInitializeValidation();
            var header = this.ReadHeader();
            /* - - - - - - - - - - - - - - -
             * Set new PrimaryKey to RecordRow
             * - - - - - - - - - - - - - - -
             */
            row.ID = header.NextPrimaryKey;
            /* - - - - - - - -
             * Check the Enlarge of this Table
             * - - - - - - - -
             */
            if (header.WritePosition + (4 * RecordRow.Length) >= header.Size)
            {
                // Enlargement starts while fewer than four row slots remain before header.Size,
                // and adds DefaultEnlargeSize bytes once.
                this.EnlargeDataSource();
                // The header is read again because EnlargeDataSource wrote a larger Size; writing
                // back the old copy at the end would shrink Size again.
                header = ReadHeader();
            }
            /* - - - - - - - -
             * Write RecordRow in Table
             * - - - - - - - -
             */
            using (FileStream dsr = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                dsr.Seek(header.WritePosition, SeekOrigin.Begin);
                // The row goes to WritePosition before the header is updated, so Count covers the
                // row only after its bytes are written.
                row.Write(new BinaryWriter(dsr));
                dsr.Flush();
                dsr.Close();
            }
            /* - - - - - - - - - - -
             * Write new Header
             * - - - - - - - - - - -
             */
            header.NextPrimaryKey += 1;
            // WritePosition and Count move forward together, which keeps rows contiguous as the
            // scan offset formula requires.
            header.WritePosition += RecordRow.Length;
            header.Count += 1;
            this.WriteHeader(header);
            return row;
        }
        /// <summary>
        /// Die Anzahl der Einträge aus der Tabelle für ein gegebenes Messgeräte Information lesen.
        /// </summary>
        /// <param name="dataLoggerInfoID">Primay Key des Messergeräte Information</param>
        public uint SelectCount(uint dataLoggerInfoID)
        {
            // ReadHeader checks initialization itself, so an uninitialized table throws here
            // before the later check.
            var header = this.ReadHeader();
            var headerSize = TableHeader.Length;
            var rowSize = RecordRow.Length;
            uint count = 0;

            this.IsInitializeValidation();

            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                var reader = new BinaryReader(dsr);
                for (uint i = 0; i < header.Count; i++)
                {
                    var v = new RecordRow();
                    reader.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                    v.Read(reader);
                    if (!v.IsDeleted && v.DataLoggerInfoID == dataLoggerInfoID)
                        count += 1;
                }
                dsr.Close();
            }
            return count;
        }
        /// <summary>
        /// Den Datensatz mittels Primary Key aktualisieren
        /// </summary>
        public bool Update(RecordRow updateRow)
        {
            // Overwrites the stored row whose ID matches updateRow.ID, in its existing slot; it
            // returns false when no live row has that ID.
            var header = this.ReadHeader();
            var headerSize = TableHeader.Length;
            var rowSize = RecordRow.Length;
            var ret = false;

            this.IsInitializeValidation();

            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                var reader = new BinaryReader(dsr);
                for (uint i = 0; i < header.Count; i++)
                {
                    var v = new RecordRow();
                    reader.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                    v.Read(reader);
                    if (!v.IsDeleted && v.ID == updateRow.ID)
                    {
                        // The reader and writer share one stream, so the write goes to the same
                        // file position the reader used.
                        var writer = new BinaryWriter(dsr);
                        // Reading moved the position past the row, so the writer goes back to the
                        // row's start and overwrites only that slot.
                        writer.BaseStream.Seek(headerSize + (header.Count * rowSize) - ((i + 1) * rowSize), SeekOrigin.Begin);
                        updateRow.Write(writer);
                        ret = true;
                        break;
                    }
                }
                dsr.Close();
            }
            return ret;
        }
        /// <summary>
        /// Entfernt den Datensatz basierend auf den Primary Key
        /// </summary>
        /// <param name="recordID">Primary Key</param>
        public bool Remove(uint recordID)
        {
            bool ret = false;
            // The row is found while it is still live on disk.
            var v = this.SelectOneRecord(recordID);
            if (v == null) return false;
            // Delete changes only the loaded copy; Update still finds the match because the stored
            // row is not yet deleted, and then writes the deleted copy over it.
            v.Delete();
            ret = this.Update(v);
            return ret;
        }
        /// <summary>
        /// Entfernt mehrere Datensätze basierend auf den Primerary Keys
        /// </summary>
        /// <param name="recordIDs">Primary Keys</param>
        public void Remove(uint[] recordIDs)
        {
            // Results are ignored, so IDs that are missing or already removed are skipped
            // silently.
            foreach (uint id in recordIDs)
            {
                this.Remove(id);
            }
        }
        #endregion

        #region - Methoden (Protected) -
        /// <summary>
        /// Anderenfalls wird eine Exception geworden
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
        }
        /// <summary>
        /// Den Header überprüfen
        /// </summary>
        /// <param name="h">Der Header</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Both tags are compared without regard to case; the messages mark which tag failed
            // with A or B.
            if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", this.Source));
            if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", this.Source));
        }
        /// <summary>
        /// Den Header schreiben.
        /// </summary>
        /// <param name="header">Der Header</param>
        protected void WriteHeader(TableHeader header)
        {
            // Only the header bytes at offset 0 are replaced; row data after them stays as it is.
            this.IsInitializeValidation();
            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                dsr.Seek(0, SeekOrigin.Begin);
                header.Write(new BinaryWriter(dsr));
                dsr.Flush();
                dsr.Close();
            }
        }
        /// <summary>
        /// Den Header lesen.
        /// </summary>
        protected TableHeader ReadHeader()
        {
            var header = new TableHeader();
            this.IsInitializeValidation();
            using (var dsr = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                dsr.Seek(0, SeekOrigin.Begin);
                header.Read(new BinaryReader(dsr));
                dsr.Close();
            }
            // Every header read checks both tags, so each public operation fails on a file whose
            // tags do not match.
            this.HeaderValidation(header);
            return header;
        }

        #endregion

        #region - Methoden (Private) -
        /// <summary>
        /// Die Datensatzquelle erweitern.
        /// </summary>
        /// <param name="enlargeSize">Um wie viel byte.</param>
        private void EnlargeDataSource(long enlargeSize)
        {
            // The current header is read first so that Count, WritePosition and NextPrimaryKey
            // keep their values; only Size and the tags change.
            var header = this.ReadHeader();
            using (FileStream dsr = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                byte[] buffer = new byte[enlargeSize];
                // New space is filled with byte 255, as in CreateNewDataSource.
                for (int i = 0; i < buffer.Length; i++) buffer[i] = (byte)255;
                // Bytes are appended at the real end of the file, while header.Size grows by the
                // same amount, so both keep the same difference.
                dsr.Seek(0, SeekOrigin.End);
                dsr.Write(buffer, 0, buffer.Length);
                dsr.Flush();
                dsr.Close();
            }
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Size += enlargeSize;
            this.WriteHeader(header);
        }
        /// <summary>
        /// Die Datensatzquelle erweitern.
        /// </summary>
        private void EnlargeDataSource()
        {
            // Uses the fixed 10240-byte step that Insert relies on.
            EnlargeDataSource(DefaultEnlargeSize);
        }
        /// <summary>
        /// Die Datensatzquelle neue zu erzeugen.
        /// </summary>
        private void CreateNewDataSource()
        {
            // FileMode.CreateNew throws if the file already exists; Initialize calls this only
            // after File.Exists returned false.
            using (var dsr = new FileStream(this.Source, FileMode.CreateNew, FileAccess.Write))
            {
                byte[] buffer = new byte[DefaultEnlargeSize];
                for (int i = 0; i < buffer.Length; i++) buffer[i] = (byte)255;
                dsr.Write(buffer, 0, buffer.Length);
                dsr.Flush();
                dsr.Close();
            }
            // The header overwrites the first TableHeader.Length bytes of the filled block, so
            // Size = 10240 counts the header too.
            var header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Version = TableHeader.DefaultVersion.ToBytes();
            header.Size = DefaultEnlargeSize;
            // The first row starts directly after the header, which matches the scan offset for
            // row 0.
            header.WritePosition = TableHeader.Length;
            // The first inserted row gets ID 0.
            header.NextPrimaryKey = 0;
            header.Count = 0;
            this.WriteHeader(header);
        }
        bool disposed = false;
        /// <summary>
        /// Der Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Only the flag is set here; no stream stays open between calls, since each operation
            // opens and closes its own.
            if (!this.disposed)
            {
                /* - - - - - - - - -
                * Alle Ressourcen freigeben
                * - - - - - - - - -
                */
                this.disposed = true;
            }
        }
        #endregion

    }
}
