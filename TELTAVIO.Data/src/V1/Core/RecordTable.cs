/*
 * Stores record rows in one binary file: a TableHeader at offset 0, then fixed-length RecordRow
 * entries appended contiguously, with unused space pre-filled with 0xFF bytes. Initialize must run
 * once after Source is set; it creates a missing file and unlocks every other operation, each of
 * which opens and closes its own FileStream. Inserts append at the header's WritePosition and then
 * advance key, position and count in the header. Reads scan all Count rows from the last written
 * back to the first and skip deleted rows. Removal rewrites a row in place as deleted and never
 * shrinks the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TELTAVIO.Devices;

namespace TELTAVIO.Data.V1.Core
{
    public class RecordTable
    {
        /// <summary>
        /// Written into every new or enlarged header and compared case-insensitively on every
        /// header read; a file whose tags differ is rejected as having an invalid format.
        /// </summary>
        private const string FormatTagBegin = "TELTAVIO-RRT";
        private const string FormatTagEnd = "RECT";
        /// <summary>
        /// Number of 0xFF bytes used both for the initial file and for each automatic growth during
        /// Insert.
        /// </summary>
        private const System.Int64 DefaultEnlargeSize = 1024;

        public RecordTable()
        {
            IsInitialize = false;
        }

        /// <summary>
        /// The finalizer only sets the disposed flag; no stream stays open between calls.
        /// </summary>
        ~RecordTable()
        {
            Dispose(false);
        }
        #region Public Property
        public System.String Source
        {
            get { return pSource; }
            set { pSource = value; }
        }
        private System.String pSource = System.String.Empty;

        /// <summary>
        /// Order matters: IsInitialize is set before any file work because CreateNewDataSource and
        /// ReadHeader refuse to run while the table is uninitialized. Once the flag is set, a
        /// second call throws.
        /// </summary>
        public void Initialize()
        {
            // Validierung
            if (String.IsNullOrEmpty(Source) == true) throw new System.InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            if (IsInitialize == true) throw new System.InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            // Interesse markieren.
            IsInitialize = true;
            // Initialisierung beginnen.
            if (System.IO.File.Exists(Source) == false)
            {
                // Neue Datei initialisieren.
                this.CreateNewDataSource();
            }
            // Datenquelle auf Gültigkeit prüfen.
            TableHeader header = this.ReadHeader();
            // Case-insensitive, so tags that differ only in letter case are accepted.
            if (System.String.Compare(header.FormatTagBegin, FormatTagBegin, true) != 0)
            {
                throw new System.Exception(System.String.Format("Die Quelle \"{0}\" hat ein ungültiges Format.", this.Source));
            }
        }

        /// <summary>
        /// Grows the file by room for count rows: count 10 appends 10 × RecordRow.Length bytes of
        /// 0xFF and raises the header's Size by the same amount.
        /// </summary>
        public void EnlargeMemory(System.UInt32 count)
        {
            System.Int64 enlargeSize = count * RecordRow.Length;
            this.EnlargeDataSource(enlargeSize);
        }

        /// <summary>
        /// Returns the IDs of all non-deleted rows, newest first.
        /// </summary>
        public System.UInt32[] SelectIDs()
        {
            // Validierungen.
            this.IsInitializeValidation();

            TableHeader tabelheader = this.ReadHeader();
            System.Int64 headerlength = TableHeader.Length;
            System.Int64 rowlength = RecordRow.Length;

            List<System.UInt32> ids = new List<System.UInt32>();
            
            // Ausgabe
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                System.UInt32 index;
                RecordRow row;

                // Positions are computed from the end: with Count 3, index 0 seeks to header + 2
                // rows (the last written) and index 2 to header + 0, so the output runs from
                // newest to oldest.
                for (index = 0; index < tabelheader.Count; index++)
                {
                    row = new RecordRow();

                    // Lesezeiger setzen.
                    reader.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                    // Raw-Datei lesen.
                    row.Read(reader);
                    // Ausgabe.
                    if (row.IsDeleted == false)
                    {
                        ids.Add(row.ID);
                    }
                }

                //Datei schließen.
                fs.Close();
            }
            // Ausgabe.
            return ids.ToArray();
        }

        /// <summary>
        /// Returns the newest non-deleted row with the given ID, or null if there is none; deleted
        /// rows with that ID are ignored.
        /// </summary>
        public RecordRow SelectOneRecord(UInt32 id)
        {
            TableHeader tabelheader;
            List<RecordRow> rows = new List<RecordRow>();
            System.Int64 headerlength = TableHeader.Length;
            System.Int64 rowlength = RecordRow.Length;

            // Validierungen.
            this.IsInitializeValidation();
            tabelheader = this.ReadHeader();
            // Lesen aus der Datei.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                System.UInt32 index;
                RecordRow row;

                for (index = 0; index < tabelheader.Count; index++)
                {
                    row = new RecordRow();

                    // Lesezeiger setzen.
                    reader.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                    // Raw-Datei lesen.
                    row.Read(reader);
                    // Ausgabe.
                    if (row.IsDeleted == false && row.ID == id)
                    {
                        return row;
                    }
                }

                //Datei schließen.
                fs.Close();
            }
            // Ausgabe.
            return null;
        }

        /// <summary>
        /// Stellt Daten von der Datenquelle bereit.  
        /// </summary>
        /// <param name="dataLoggerInfoID">
        /// Einschränkung auf die DataLoggerInfoID.
        /// </param>
        /// <returns>
        /// Ausgabe.
        /// </returns>
        public IList<RecordRow> Select(System.UInt32 dataLoggerInfoID)
        {
            TableHeader tabelheader;
            List<RecordRow> rows = new List<RecordRow>();
            System.Int64 headerlength = TableHeader.Length;
            System.Int64 rowlength = RecordRow.Length;
            
            // Validierungen.
            this.IsInitializeValidation();
            tabelheader = this.ReadHeader();
            // Lesen aus der Datei.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                System.UInt32 index;
                RecordRow row;

                for (index = 0; index < tabelheader.Count; index++)
                {
                    row = new RecordRow();

                    // Lesezeiger setzen.
                    reader.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                    // Raw-Datei lesen.
                    row.Read(reader);
                    // Ausgabe.
                    if (row.IsDeleted == false && row.DataLoggerInfoID== dataLoggerInfoID)
                    {
                        rows.Add(row);
                    }
                }

                //Datei schließen.
                fs.Close();
            }
            // Ausgabe.
            return rows;
        }

        /// <summary>
        /// Stellt Daten von der Datenquelle bereit.  
        /// </summary>
        /// <param name="dataLoggerInfoID">
        /// Einschränkung auf die DataLoggerInfoID.
        /// </param>
        /// <param name="offset">
        /// Beginn beim n-ten passenden Datensatz.
        /// </param>
        /// <param name="maxCount">
        /// Maximal anzahl an zu ladenden Datensätzen.
        /// </param>
        /// <returns>
        /// Ausgabe.
        /// </returns>
        public IList<RecordRow> Select(System.UInt32 dataLoggerInfoID, System.UInt32 offset, System.UInt32 maxCount)
        {
            TableHeader tabelheader;
            List<RecordRow> rows = new List<RecordRow>();
            System.UInt32 relativeIndex=0;
            System.Int64 headerlength = TableHeader.Length;
            System.Int64 rowlength = RecordRow.Length;

            // Validierungen.
            this.IsInitializeValidation();
            tabelheader = this.ReadHeader();
            // Lesen aus der Datei.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                System.UInt32 index;
                RecordRow row;

                for (index = 0; index < tabelheader.Count && maxCount != 0; index++)
                {
                    row = new RecordRow();

                    // Lesezeiger setzen.
                    reader.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                    // Raw-Datei lesen.
                    row.Read(reader);
                    // Ausgabe.
                    if (row.IsDeleted == false && row.DataLoggerInfoID == dataLoggerInfoID)
                    {
                        // relativeIndex advances for every match, whether it is taken or skipped,
                        // so offset counts matches and not file rows.
                        if (relativeIndex >= offset)
                        {
                            rows.Add(row);
                            maxCount--;
                        }
                        relativeIndex++;
                    }
                }

                //Datei schließen.
                fs.Close();
            }
            // Ausgabe.
            return rows;
        }

        /// <summary>
        /// Returns the ID of the newest non-deleted row that matches logger ID, measurement name
        /// and exact start and stop times, or null.
        /// </summary>
        public System.UInt32? GetRecordID(System.UInt32 dataLoggerInfoId, System.String measurementName, System.DateTime startTime, System.DateTime stopTime)
        {
            TableHeader tabelheader;
            List<RecordRow> rows = new List<RecordRow>();
            System.Int64 headerlength = TableHeader.Length;
            System.Int64 rowlength = RecordRow.Length;

            // Validierungen.
            this.IsInitializeValidation();
            tabelheader = this.ReadHeader();
            // Lesen aus der Datei.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                System.UInt32 index;
                RecordRow row;
                System.DateTime rowstart;
                System.DateTime rowstop;

                for (index = 0; index < tabelheader.Count; index++)
                {
                    row = new RecordRow();

                    // Lesezeiger setzen.
                    reader.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                    // Raw-Datei lesen.
                    row.Read(reader);
                    // Both times are converted for every row read. In the check below, the stored
                    // name is trimmed of NUL characters (new char[1] holds one '\0') and compared
                    // ignoring case, and DateTime.Equals compares ticks, so a difference of one
                    // millisecond fails the match.
                    rowstart = TELTAVIODateTime.ConvertToDateTime(row.StartTime);
                    rowstop = TELTAVIODateTime.ConvertToDateTime(row.StopTime);
                    
                    // Ausgabe.
                    if (row.IsDeleted == false && 
                        row.DataLoggerInfoID == dataLoggerInfoId && 
                        String.Compare(row.MesurementName.Trim(new char[1]), measurementName, true) == 0 &&
                        rowstart.Equals(startTime) &&
                        rowstop.Equals(stopTime) &&
                        true)
                    {
                        return row.ID;
                    }
                }

                //Datei schließen.
                fs.Close();
            }
            // Ausgabe.
            return null;
        }

        /// <summary>
        /// The caller's ID is overwritten with the header's NextPrimaryKey, so IDs follow insertion
        /// order from 0 and the returned row carries the assigned ID. When WritePosition plus four
        /// row lengths reaches Size, DefaultEnlargeSize bytes are appended first, at most once per
        /// insert.
        /// </summary>
        public RecordRow Insert(RecordRow row)
        {
            // Vorbereitung.
            this.IsInitializeValidation();
            TableHeader header = this.ReadHeader();
            row.ID= header.NextPrimaryKey;

            // Prüfung auf Speicherfreiraum.
            if ((header.WritePosition + (4 * RecordRow.Length)) >= header.Size)
            {
                // Optische Größe Erwitern.
                this.EnlargeDataSource();
                // Re-read because EnlargeDataSource rewrote the header with the larger Size;
                // keeping the old copy would put the stale Size back through WriteHeader below.
                header = this.ReadHeader();
            }

            // Schreiben.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Zur Position gehen.
                fs.Seek(header.WritePosition, System.IO.SeekOrigin.Begin);
                // Schreiben.
                row.Write(new System.IO.BinaryWriter(fs));
                // Datei schließen.
                fs.Flush();
                fs.Close();
            }

            // Header aktualisieren.
            header.NextPrimaryKey = header.NextPrimaryKey + 1;
            // The header changes only after the row has been written and flushed, so if the write
            // throws the header still marks the old end. WritePosition advances by exactly one row
            // length, which keeps row i at TableHeader.Length + i × RecordRow.Length, the layout
            // the backward scans depend on.
            header.WritePosition = header.WritePosition + RecordRow.Length;
            header.Count = header.Count + 1;
            this.WriteHeader(header);
            return row;
        }

        /// <summary>
        /// Counts the non-deleted rows of a logger with the same full backward scan as Select,
        /// without keeping the rows.
        /// </summary>
        public System.UInt32 SelectCount(UInt32 dataLoggerInfoID)
        {
            TableHeader tabelheader;
            System.Int64 headerlength = TableHeader.Length;
            System.Int64 rowlength = RecordRow.Length;
            System.UInt32 count=0;

            // Validierungen.
            this.IsInitializeValidation();
            tabelheader = this.ReadHeader();
            // Lesen aus der Datei.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                System.UInt32 index;
                RecordRow row;

                for (index = 0; index < tabelheader.Count; index++)
                {
                    row = new RecordRow();

                    // Lesezeiger setzen.
                    reader.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                    // Raw-Datei lesen.
                    row.Read(reader);
                    // Ausgabe.
                    if (row.IsDeleted == false && row.DataLoggerInfoID == dataLoggerInfoID)
                    {
                        count++;
                    }
                }

                //Datei schließen.
                fs.Close();
            }
            // Ausgabe.
            return count;
        }

        /// <summary>
        /// Overwrites, in place, the stored row whose ID matches updateRow.ID and returns true;
        /// returns false when no non-deleted stored row has that ID. The deleted check looks at the
        /// stored copy and not at updateRow, so a row carrying its own deleted state can still be
        /// written over a live one.
        /// </summary>
        public Boolean Update(RecordRow updateRow)
        {
            TableHeader tabelheader;
            System.Int64 headerlength = TableHeader.Length;
            System.Int64 rowlength = RecordRow.Length;
            Boolean changed=false;

            // Validierungen.
            this.IsInitializeValidation();
            tabelheader = this.ReadHeader();
            // Lesen aus der Datei.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
                System.UInt32 index;
                RecordRow row;

                for (index = 0; index < tabelheader.Count; index++)
                {
                    row = new RecordRow();

                    // Lesezeiger setzen.
                    reader.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                    // Raw-Datei lesen.
                    row.Read(reader);
                    // Ausgabe.
                    if (row.IsDeleted == false && row.ID == updateRow.ID)
                    {
                        // The writer shares fs with the reader, so it seeks back to the same
                        // offset the row was just read from before overwriting it.
                        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);
                        // Lesezeiger setzen.
                        writer.BaseStream.Seek(headerlength + (tabelheader.Count * rowlength) - ((index + 1) * rowlength), System.IO.SeekOrigin.Begin);
                        // Schreiben der Row.
                        updateRow.Write(writer);
                        // Veränderung signalisieren.
                        changed = true;
                        // Schleife abbrechen.
                        break;
                    }
                }

                //Datei schließen.
                fs.Close();
            }
            // Ausgabe.
            return changed;
        }

        /// <summary>
        /// Deletion is logical: the row is read, marked through Delete and written back with
        /// Update, so file size, WritePosition and Count stay the same. Returns false when the ID
        /// is unknown or already deleted.
        /// </summary>
        public bool Remove(System.UInt32 recordID)
        {
            Boolean changed=false;

            RecordRow row = this.SelectOneRecord(recordID);

            if (row == null) return false;

            row.Delete();

            changed = this.Update(row);

            return changed;
        }
        #endregion


        #region Dispose
        /// <summary>
        /// Only records that disposal happened; each operation already closes its own file stream.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }
        private bool disposed = false;
        #endregion

        #region Private Property
        
        /// <summary>
        /// Set only by Initialize; guards every header read and write.
        /// </summary>
        protected bool IsInitialize
        {
            get { return pIsInitialize; }
            private set { pIsInitialize = value; }
        }
        private bool pIsInitialize=false;

        protected virtual void IsInitializeValidation()
        {
            if (this.IsInitialize == false) throw new System.InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
        }

        /// <summary>
        /// Both tags are compared ignoring case; the (A) and (B) suffixes tell which tag failed.
        /// </summary>
        protected virtual void HeaderValidation(TableHeader h)
        {
            if (String.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
            {
                throw new System.Exception(System.String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", this.Source));
            }
            if (String.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
            {
                throw new System.Exception(System.String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", this.Source));
            }
            return;
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Always writes at offset 0 over the existing header bytes; the rows after the header are
        /// untouched.
        /// </summary>
        protected void WriteHeader(TableHeader header)
        {
            // Prüfung.
            this.IsInitializeValidation();

            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Lesezeiger setzen.
                fs.Seek(0, System.IO.SeekOrigin.Begin);
                header.Write(new System.IO.BinaryWriter(fs));
                // Datei schließen.
                fs.Flush();
                fs.Close();
            }
        }

        /// <summary>
        /// Reads the header fresh from disk on every call and validates both tags, so each
        /// operation sees the latest Count and WritePosition and fails on a file with a foreign
        /// format.
        /// </summary>
        protected TableHeader ReadHeader()
        {
            // Datenspeicher erstellen und initialisieren.
            TableHeader h = new TableHeader();

            // Prüfung.
            this.IsInitializeValidation();

            // Datenkopf einlesen.
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                // Lesezeiger setzen.
                fs.Seek(0, System.IO.SeekOrigin.Begin);
                // Datenkopf einlesen.
                h.Read(new System.IO.BinaryReader(fs));
                // Datenstrom schließen.
                fs.Close();
            }
            // Prüfung.
            this.HeaderValidation(h);
            // Ausgabe.
            return h;
        }

        /// <summary>
        /// Validates by reading the header first, then appends enlargeSize bytes of 0xFF at the
        /// file end and rewrites the header with Size raised by enlargeSize and both tags set
        /// again; with the default size, Size 1024 becomes 2048.
        /// </summary>
        private void EnlargeDataSource(System.Int64 enlargeSize)
        {
            TableHeader header = this.ReadHeader();
            using (System.IO.FileStream fs = new System.IO.FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Vorlage erstellen.
                Byte[] raw = new Byte[enlargeSize];
                for (int index = 0; index < raw.Length; index++) raw[index] = 0xFF;

                // Datei erweiteren.
                fs.Seek(0, System.IO.SeekOrigin.End);
                fs.Write(raw, 0, raw.Length);
                fs.Flush();
                fs.Close();
            }
            // Header wiederherstellen.
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Size = header.Size + enlargeSize;
            this.WriteHeader(header);
        }

        private void EnlargeDataSource()
        {
            this.EnlargeDataSource(DefaultEnlargeSize);
        }

        /// <summary>
        /// FileMode.CreateNew throws if the file already exists. The file starts as
        /// DefaultEnlargeSize bytes of 0xFF, and the header is then written over its start with
        /// Size 1024, WritePosition just past the header, and key and count at zero.
        /// </summary>
        private void CreateNewDataSource()
        {
            // Datenquelle erstellen.
            using (System.IO.FileStream fs = new FileStream(this.Source, FileMode.CreateNew, FileAccess.Write))
            {
                byte[] raw = new Byte[DefaultEnlargeSize];

                // Vorlage erstellen.
                for (int index = 0; index < raw.Length; index++) raw[index] = 0xFF;

                fs.Write(raw, 0, raw.Length);

                fs.Flush();
                fs.Close();
            }

            this.WriteHeader(new TableHeader()
            {
                FormatTagBegin = FormatTagBegin,
                FormatTagEnd = FormatTagEnd,
                Version = new byte[4] { 0x01, 0x00, 0x00, 0x00 },
                Size = DefaultEnlargeSize,
                WritePosition = TableHeader.Length,
                NextPrimaryKey = 0,
                Count = 0
            });
        }
        #endregion
    }
}
