/*
 * Stores measurement rows in a single binary file: a fixed-length header at offset 0, followed by
 * fixed-length rows laid out one after another. Source must be set and Initialize called before
 * anything else; Initialize creates a 10 KB file if none exists and reads the version from the
 * header. Every query reopens the file and re-reads and validates the header. It then reads
 * header.Count rows in sequence from just past the header and skips rows marked deleted. Inserts
 * write at header.WritePosition and append 0xFF filler when free space runs low, then rewrite the
 * header with new key, position and count, so the on-disk header is the only state shared between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TELTAVIO.Data.V2.Core
{
    /// <summary>
    /// Only the file path, the version and the initialization flag live in memory; all row data and
    /// counters are read from the file on each call.
    /// </summary>
    public class PreDatLogMesurementTable : IDisposable
    {
        /// <summary>
        /// Starts uninitialized with the default version; the real version is known only after
        /// Initialize reads the file header.
        /// </summary>
        public PreDatLogMesurementTable()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Dispose(false) only sets the disposed flag; every stream in this class is opened and
        /// closed inside a single method call.
        /// </summary>
        ~PreDatLogMesurementTable()
        {
            Dispose(false);
        }

        //-----------------------------------------------------------------

        public string Source
        {
            get { return pSource; }
            set { pSource = value; }
        }

        /// <summary>
        /// Holds the file's version only between Initialize and Deinitialize; at any other time it
        /// is TableHeader.DefaultVersion.
        /// </summary>
        public TableVersion Version
        {
            get { return pVersion; }
        }

        // ----------------------------------------------------------------

        public void Initialize()
        {
            // The path is needed at once, because Initialize checks for the file, may create it,
            // and reads its header.
            if (string.IsNullOrEmpty(Source))
                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");

            // A second Initialize without Deinitialize throws, so the version is never re-read
            // over an active table.
            if (IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");

            // The flag must be set before the file work below, because CreateNewDataSource,
            // WriteHeader and ReadHeader all call IsInitializeValidation and would otherwise
            // throw.
            IsInitialize = true;

            // A missing file gets a new 10 KB file filled with 0xFF and a fresh header; an
            // existing file is used as it is and is not checked here beyond ReadHeader.
            if (!File.Exists(Source))
            {
                CreateNewDataSource();
            }

            // ReadHeader checks both format tags, so a file of another format makes Initialize
            // throw after the flag is already set.
            var header = ReadHeader();
            // The four version components are taken from header.Version bytes 0 to 3, in that
            // order.
            pVersion = new TableVersion(header.Version[0], header.Version[1], header.Version[2], header.Version[3]);
        }

        /// <summary>
        /// Only resets in-memory state; the file is untouched, and every data method throws until
        /// Initialize is called again.
        /// </summary>
        public void Deinitialize()
        {
            IsInitialize = false;

            pVersion = TableHeader.DefaultVersion;
        }

        // ----------------------------------------------------------------

        public UInt32[] SelectIDs()
        {
            // Rows start directly after the header, so row i lies at TableHeader.Length + i *
            // PreDatLogMesurementRow.Length.
            long headerPosition = TableHeader.Length;
            var result = new List<PreDatLogMesurementRow>();
            var index = new List<UInt32>();

            // check header
            IsInitializeValidation();
            // header.Count counts every row ever written, including ones marked deleted, because
            // DeleteUnselect only marks rows and never lowers Count.
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                // IDs come back in file order, which is insertion order; deleted rows are skipped
                // but still read to advance the stream.
                for (UInt32 i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    t.Read(reader);

                    if (!t.IsDeleted)
                    {
                        index.Add(t.ID);
                    }
                }
            }

            return index.ToArray();
        }

        /// <summary>
        /// Each flag becomes true if any non-deleted row of the record has that value; with no
        /// matching rows all three stay false.
        /// </summary>
        public void HasMeasurements(uint recordID, out bool hasPreasure, out bool hasTemperature, out bool hasPulse)
        {
            long headerPosition = TableHeader.Length;

            hasPreasure = false;
            hasTemperature = false;
            hasPulse = false;

            // check header
            IsInitializeValidation();
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                for (UInt32 i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    t.Read(reader);

                    if ((!t.IsDeleted) && (t.RecordID == recordID))
                    {
                        if (t.Preasure.HasValue)
                        {
                            hasPreasure = true;
                        }

                        if (t.Temperature.HasValue)
                        {
                            hasTemperature = true;
                        }

                        if (t.Pulse.HasValue)
                        {
                            hasPulse = true;
                        }
                    }

                    // Checked after every row, matching or not, so the scan stops as soon as all
                    // three kinds have been seen.
                    if (hasPreasure && hasTemperature && hasPulse)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Die ID ist der eindenutige Primärschlüssel
        /// </summary>
        public PreDatLogMesurementRow SelectOne(UInt32 id)
        {
            // Linear scan over all rows; the first non-deleted row with the ID is returned, and
            // null means no such row.
            long headerPosition = TableHeader.Length;

            // check header
            IsInitializeValidation();
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                for (UInt32 i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    t.Read(reader);

                    if ((!t.IsDeleted) && (t.ID == id))
                    {
                        return t;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gibt eine Datentabelle zurück mit den adressierten Werten:
        /// 
        /// RecordID:   Nummer der Verbindung
        /// </summary>
        public IList<PreDatLogMesurementRow> Select(UInt32 RecordID)
        {
            // Collects every non-deleted row of the record and then sorts the list by Number with
            // PreDatLogMeasurementRowNumberComparer.
            long headerPosition = TableHeader.Length;
            var datas = new List<PreDatLogMesurementRow>();

            // check header
            IsInitializeValidation();
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                for (UInt32 i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    t.Read(reader);

                    if ((!t.IsDeleted) &&
                        (t.RecordID == RecordID))
                    {
                        datas.Add(t);
                    }
                }
            }

            // Order By Number
            // ------------------------
            datas.Sort(new PreDatLogMeasurementRowNumberComparer());

            return datas;
        }

        /// <summary>
        /// offset and maxCount are applied in file order before sorting, so only the chosen page is
        /// sorted by Number; a maxCount of 0 returns an empty list without reading any rows.
        /// </summary>
        public IList<PreDatLogMesurementRow> Select(UInt32 RecordID, UInt32 offset, UInt32 maxCount)
        {
            long headerPosition = TableHeader.Length;
            long rowPosition = PreDatLogMesurementRow.Length;
            var datas = new List<PreDatLogMesurementRow>();

            UInt32 start = 0;

            // check header
            IsInitializeValidation();
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                // The loop ends early once maxCount has been counted down to zero.
                for (UInt32 i = 0; (i < header.Count) && (maxCount != 0); i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    t.Read(reader);

                    if ((!t.IsDeleted) &&
                        (t.RecordID == RecordID))
                    {
                        // start counts matching rows in file order, e.g. offset 2 and maxCount 3
                        // over matches A,B,C,D,E,F yields C,D,E.
                        if (start >= offset)
                        {
                            datas.Add(t);
                            maxCount--;
                        }

                        start++;
                    }
                }
            }

            // Order By Number
            // ------------------------
            datas.Sort(new PreDatLogMeasurementRowNumberComparer());

            return datas;
        }

        /// <summary>
        /// Keeps rows of the record whose Stamp is within startTime and stopTime, inclusive, sorts
        /// them by Number, and then thins them when the two intervals differ.
        /// </summary>
        public IList<PreDatLogMesurementRow> Select(UInt32 RecordID, DateTime startTime, DateTime stopTime, uint recordInterval, uint filterInterval)
        {
            long headerPosition = TableHeader.Length;
            long rowPosition = PreDatLogMesurementRow.Length;
            var datas = new List<PreDatLogMesurementRow>();

            // check header
            IsInitializeValidation();
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                for (UInt32 i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    t.Read(reader);

                    if ((!t.IsDeleted) &&
                        (t.RecordID == RecordID))
                    {
                        if ((t.Stamp >= startTime) && (t.Stamp <= stopTime))
                        {
                            datas.Add(t);
                        }
                    }
                }
            }

            // Order By Number
            // ------------------------
            datas.Sort(new PreDatLogMeasurementRowNumberComparer());

            // Filter
            // ---------------------------------
            if (recordInterval != filterInterval)
            {
                // steps is the floor of filterInterval / recordInterval, e.g. 60 / 10 gives 6, so
                // every sixth row is kept; a recordInterval of 0 with a nonzero filterInterval
                // gives infinity, which Convert.ToInt32 rejects with an OverflowException.
                int steps = Convert.ToInt32(System.Math.Floor((double)filterInterval / (double)recordInterval));
                var filterDatas = new List<PreDatLogMesurementRow>();
                int step = 0;

                foreach (PreDatLogMesurementRow row in datas)
                {
                    // The first row is always kept, then steps - 1 rows are skipped; with steps 3
                    // this keeps rows 0, 3, 6 and so on, and with steps 0 (filterInterval below
                    // recordInterval) every row is kept.
                    if (step <= 0)
                    {
                        filterDatas.Add(row);
                        step = steps;
                    }

                    step--;
                }

                datas.Clear();
                datas = filterDatas;
            }

            return datas;
        }

        /// <summary>
        /// Counts the non-deleted rows of the record in one full scan, without building or sorting
        /// a list.
        /// </summary>
        public UInt32 SelectCount(UInt32 RecordID)
        {
            long headerPosition = TableHeader.Length;
            var datas = new List<PreDatLogMesurementRow>();
            UInt32 count = 0;

            // check header
            IsInitializeValidation();
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                for (UInt32 i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    t.Read(reader);

                    if ((!t.IsDeleted) &&
                        (t.RecordID == RecordID))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Wird verwendet um die Speichergröße aufzuweisen.
        /// 
        /// Diese Methode wird verwendet um die Daten schneller in die Tabelle schreiben zu können.
        /// </summary>
        public void EnlargeMemory(uint count)
        {
            // Grows the file by room for count rows, e.g. count 100 appends 100 row lengths of
            // 0xFF, so later inserts pass the free-space check without growing.
            long enlargeSize = count * PreDatLogMesurementRow.Length;

            EnlargeDataSource(enlargeSize);
        }

        /// <summary>
        /// Assigns header.NextPrimaryKey as the row's ID, overwriting any ID the caller set, and
        /// returns the same object.
        /// </summary>
        public PreDatLogMesurementRow Insert(PreDatLogMesurementRow row)
        {
            // check
            IsInitializeValidation();
            TableHeader header = ReadHeader();

            // gib ID
            row.ID = header.NextPrimaryKey;

            // enlarge ?
            if ((header.WritePosition + 4 * PreDatLogMesurementRow.Length) >= header.Size)
            {
                // Runs when fewer than four row lengths of space remain before header.Size; it
                // grows by DefaultEnlargeSize once, and the header is re-read because
                // EnlargeDataSource has rewritten Size.
                EnlargeDataSource();

                // now we need with new size as typical
                header = ReadHeader();
            }

            // insert
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // The row overwrites 0xFF filler at WritePosition, which always points just past
                // the last written row.
                fs.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(fs));

                fs.Flush();
                fs.Close();
            }

            // Header aktualisieren
            header.NextPrimaryKey++;
            // The row counts only once the header is rewritten below; readers rely on Count, so
            // until then it is not seen.
            header.WritePosition += PreDatLogMesurementRow.Length;
            header.Count++;
            WriteHeader(header);

            return row;
        }

        /// <summary>
        /// Writes the first row_count entries of rows with consecutive IDs in one stream, then
        /// updates the header once for the whole batch.
        /// </summary>
        public void Insert(PreDatLogMesurementRow[] rows, int row_count)
        {
            // check
            IsInitializeValidation();
            TableHeader header = ReadHeader();

            // enlarge ?
            if ((header.WritePosition + 4 * PreDatLogMesurementRow.Length) >= header.Size)
            {
                // The free-space check is made once, before the loop, with the same four-row
                // margin, and grows the file at most once by DefaultEnlargeSize.
                EnlargeDataSource();

                // now we need with new size as typical
                header = ReadHeader();
            }

            // insert
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Seek(header.WritePosition, SeekOrigin.Begin);

                for (int i = 0; i < row_count; i++)
                {
                    // Each row gets the next key in array order; the caller's objects are changed
                    // in place.
                    rows[i].ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;

                    rows[i].Write(new BinaryWriter(fs));

                    header.WritePosition += PreDatLogMesurementRow.Length;
                    header.Count++;
                }

                fs.Flush();
                fs.Close();
            }

            // Header aktualisieren
            WriteHeader(header);
        }

        /// <summary>
        /// Converts device measurements into rows of one record and appends them in a single pass;
        /// each element must be a PreDatLogMeasurement.
        /// </summary>
        public void Insert(UInt32 recordID, uint interval, TELTAVIO.Devices.DataLoggerMeasurement[] measurements)
        {
            // check
            IsInitializeValidation();
            // A null or empty array does nothing at all, not even a header read.
            if ((measurements == null) || (measurements.Length == 0))
            {
                // OK, nothing to do
            }
            else
            {
                // enlarge ?
                TableHeader header = ReadHeader();

                // The margin here is ten rows plus one per measurement, but growth still adds
                // DefaultEnlargeSize only once.
                if ((header.WritePosition + (10 + measurements.Length) * PreDatLogMesurementRow.Length) >= header.Size)
                {
                    EnlargeDataSource();

                    // now we need with new size as typical
                    header = ReadHeader();
                }

                // insert
                PreDatLogMesurementRow pdlmr = new PreDatLogMesurementRow();
                // One row object is reused for every measurement; it is written right after its
                // fields are set, so overwriting it in the next pass is harmless.
                pdlmr.RecordID = recordID;

                using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
                using (BinaryWriter writer = new BinaryWriter(fs))
                {
                    fs.Seek(header.WritePosition, SeekOrigin.Begin);

                    for (int i = 0; i < measurements.Length; i++)
                    {
                        // The cast throws InvalidCastException for any other DataLoggerMeasurement
                        // type, after earlier rows of this call have already been written.
                        TELTAVIO.Devices.PreDatLogMeasurement t = (TELTAVIO.Devices.PreDatLogMeasurement)measurements[i];

                        pdlmr.ID = header.NextPrimaryKey;
                        pdlmr.Number = t.Number;
                        pdlmr.Stamp = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(t.Stamp);
                        pdlmr.Preasure = t.Preasure;
                        pdlmr.Temperature = t.Temperature;
                        pdlmr.Pulse = t.Pulse;

                        // Damit Millisekundengenau gemessen werden kann.
                        if ((interval % 1000) != 0)
                        {
                            // Adds the sub-second part of Number * interval, with interval in
                            // milliseconds, e.g. interval 1500 and Number 3 give 4500 % 1000 = 500
                            // ms; intervals that are whole seconds skip this step.
                            UInt32 ms = pdlmr.Number * interval % 1000;
                            pdlmr.Stamp = pdlmr.Stamp.AddMilliseconds(ms);
                        }

                        // All rows share one writer, which writes straight after the previous row
                        // without any seeking.
                        pdlmr.Write(writer);

                        header.NextPrimaryKey++;
                    }

                    fs.Flush();
                    fs.Close();
                }

                // header aktualisieren
                header.WritePosition += measurements.Length * PreDatLogMesurementRow.Length;
                // The header is advanced by the full measurement count only after every row has
                // been written.
                header.Count = System.Convert.ToUInt32(header.Count + measurements.Length);
                WriteHeader(header);
            }
        }

        /// <summary>
        /// Marks as deleted every non-deleted row of the record whose Stamp lies outside
        /// begin..end, inclusive bounds; the return value counts the rows inside the range, which
        /// are kept.
        /// </summary>
        public UInt32 DeleteUnselect(UInt32 recordID, DateTime begin, DateTime end)
        {
            UInt32 deletedItems = 0;
            long headerPosition = TableHeader.Length;
            long headerOffset;
            var rows = new List<PreDatLogMesurementRow>();
            long rowliste = PreDatLogMesurementRow.Length;

            // check header
            IsInitializeValidation();
            var header = ReadHeader();

            // read datas
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(fs);
                BinaryWriter writer = new BinaryWriter(fs);

                reader.BaseStream.Seek(headerPosition, SeekOrigin.Begin);

                for (UInt32 i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow t = new PreDatLogMesurementRow();
                    // Walks from the last row back to the first, e.g. Count 3 gives offsets H+2L,
                    // H+L, H for i = 0, 1, 2, where H is the header length and L the row length.
                    headerOffset = headerPosition + header.Count * rowliste - ((i + 1) * rowliste);
                    // Seeking before each read is required because the walk goes backwards and
                    // each read moves the stream forward.
                    reader.BaseStream.Seek(headerOffset, SeekOrigin.Begin);
                    t.Read(reader);

                    if ((!t.IsDeleted) &&
                        (t.RecordID == recordID))
                    {
                        if ((t.Stamp >= begin) && (t.Stamp <= end))
                        {
                            deletedItems++;
                        }
                        else
                        {
                            // The row is rewritten in place with its deleted mark; Count and
                            // WritePosition are unchanged, so its space is not reused.
                            t.Delete();

                            writer.BaseStream.Seek(headerOffset, SeekOrigin.Begin);
                            t.Write(writer);
                        }
                    }
                }
            }

            return deletedItems;
        }

        // ----------------------------------------------------------------
        #region IDisposable Members

        public void Dispose()
        {
            // No finalizer work remains after an explicit Dispose, so finalization is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only records that disposal happened; no method checks the flag, so the table stays
        /// usable afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        #endregion

        // ----------------------------------------------------------------

        const string FormatTagBegin = "TELTAVIO-MRT";
        /// <summary>
        /// Both format tags are compared case-insensitively in HeaderValidation.
        /// </summary>
        const string FormatTagEnd = "MEVT";
        /// <summary>
        /// 10240 bytes, used both as the size of a new file, header included, and as the default
        /// growth step.
        /// </summary>
        const long DefaultEnlargeSize = 1024 * 10; // 10kb

        bool disposed = false;
        string pSource = String.Empty;
        TableVersion pVersion = null;

        // speichert, ob die Tabelle initialisiert wurde
        protected bool IsInitialize { get; private set; }

        // prüft ob die Tabelle initialisiert wurde
        protected virtual void IsInitializeValidation()
        {
            // Every read and write path, including ReadHeader and WriteHeader, runs this check
            // first.
            if (!IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
            }
        }

        // prüft die Formatkennungen im Header der angegebenen Datei
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Case-insensitive match of the leading tag; failure throws a plain Exception tagged
            // (A), and a bad trailing tag gives (B).
            bool r = string.Compare(h.FormatTagBegin, FormatTagBegin, true) == 0;

            // HeaderTag "Anfang"
            if (!r)
            {
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            }

            // HeaderTag "Ende"
            r = string.Compare(h.FormatTagEnd, FormatTagEnd, true) == 0;

            if (!r)
            {
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
            }
        }

        // - schreibt den Header
        protected void WriteHeader(TableHeader header)
        {
            // Rewrites the header at offset 0 in its own stream; callers must pass a complete
            // header, as all its fields are written.
            IsInitializeValidation();

            using (FileStream fs = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
            {
                fs.Seek(0, SeekOrigin.Begin);

                header.Write(new BinaryWriter(fs));

                fs.Flush();
                fs.Close();
            }
        }

        // - liest den Header aus
        protected TableHeader ReadHeader()
        {
            // Opens the file read-only, reads the header from offset 0, and validates the tags
            // only after the stream is closed.
            TableHeader header = new TableHeader();

            // check
            IsInitializeValidation();

            // StreamLesen:
            using (FileStream fs = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                fs.Seek(0, SeekOrigin.Begin);

                header.Read(new BinaryReader(fs));

                fs.Close();
            }

            HeaderValidation(header);

            return header;
        }

        // - vergrößert den Speicher der Datenbank
        private void EnlargeDataSource(long enlargeSize)
        {
            // Reading the header first validates the file and supplies the current Size to be
            // increased.
            TableHeader header = ReadHeader();

            // StreamSchreiben
            using (FileStream fs = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
            {
                // Filler goes at the physical end of the file, one 0xFF byte at a time, while
                // header.Size is only increased by the same amount.
                fs.Seek(0, SeekOrigin.End);

                for (long i = 0; i < enlargeSize; i++)
                {
                    fs.WriteByte(0xFF);
                }

                fs.Flush();
                fs.Close();
            }

            // schreibe Header
            header.FormatTagBegin = FormatTagBegin;
            // The tags are set again before the header is rewritten, along with the larger Size.
            header.FormatTagEnd = FormatTagEnd;
            header.Size += enlargeSize;
            WriteHeader(header);
        }

        /// <summary>
        /// Adds the default 10240 bytes.
        /// </summary>
        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }

        // Erstellt eine Tabelle in einer neuen Datei und erstellt einen Header.
        private void CreateNewDataSource()
        {
            // StreamSchreiben
            using (FileStream fs = new FileStream(Source, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write))
            {
                // A full DefaultEnlargeSize block of 0xFF is written at once; FileMode.CreateNew
                // throws if the file appeared since the File.Exists check.
                byte[] buffer = new byte[DefaultEnlargeSize];

                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = 0xFF;
                }

                fs.Write(buffer, 0, buffer.Length);
                fs.Flush();
                fs.Close();
            }

            // erstelle Header
            TableHeader header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Version = TableHeader.DefaultVersion.ToBytes();
            // Size covers the whole block, header included, which is what the free-space checks in
            // Insert compare WritePosition against.
            header.Size = DefaultEnlargeSize;
            // The first row is placed right after the header, which matches the offset every
            // reader seeks to.
            header.WritePosition = TableHeader.Length;
            // Keys start at 0 and only grow, so IDs stay unique even after rows are marked
            // deleted.
            header.NextPrimaryKey = 0;
            header.Count = 0;
            WriteHeader(header);
        }
    }
}
