/*
 * Keeps PreDatLogMesurementRow records in one binary file. The first TableHeader.Length bytes hold
 * a TableHeader, and rows are appended back to back after it. Callers set Source and call
 * Initialize once, which creates the file if it is missing; every other public method throws until
 * then. Each query rereads and checks the header, opens its own FileStream and scans all h.Count
 * rows from the start, skipping deleted ones, so no file handle is held between calls. Inserts
 * take IDs from the header's NextPrimaryKey, grow the file in 2048-byte blocks of 0xFF when space
 * runs low, write the rows and only then rewrite the header.
 */
#region Using Directives

using System;

using System.IO;




using System.Collections.Generic;

using TELTAVIO.Data.V3.Core;

#endregion Using Directives

namespace TELTAVIO.Data.V1.Core
{
    public class PreDatLogMesurementTable : IDisposable
    {
        #region Fields (9)

        private bool pIsInitialize;
        private const string FormatTagBegin = "TELTAVIO-MRT";
        private const string FormatTagEnd = "MEVT";
        /// <summary>
        /// Byte count of a new file and of each block appended by EnlargeDataSource; the header's
        /// Size grows by this amount each time.
        /// </summary>
        private const long DefaultSize = 2048;
        // Flag: Has Dispose already been called?
        private bool disposed = false;
        private string pSource = String.Empty;

        /// <summary>
        /// SelectNative cursor: the stream position just after the last row of the previous page,
        /// or -1 when no page is cached.
        /// </summary>
        private long SelectNative_LastStart = -1;
        /// <summary>
        /// Offset a caller must pass to resume from the cursor, equal to the previous start offset
        /// plus count; -1 when no cursor is set.
        /// </summary>
        private int SelectNative_LastOffset = -1;
        /// <summary>
        /// Loop index of the row at the cursor position, so a resumed scan still stops at h.Count.
        /// </summary>
        private int SelectNative_Lastindex=-1;

        #endregion Fields

        #region Constructors (2)

        public PreDatLogMesurementTable()
        {
            IsInitialize = false;
        }

        ~PreDatLogMesurementTable()
        {
            Dispose(false);
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// Path of the table file, which must be non-empty before Initialize. Each method opens
        /// this path anew, so changing it later makes the following calls use the new file without
        /// another Initialize.
        /// </summary>
        public String Source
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
        #endregion Properties

        #region Methods (25)

        // Public methods (13)

        public void Initialize()
        {
            if (String.IsNullOrEmpty(Source))
            {
                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            }
            if (IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            }
            // The flag is set before CreateNewDataSource and ReadHeader because both reach
            // IsInitializeValidation and would throw otherwise. It stays set even if the header
            // check below throws, so a second Initialize call then fails as already initialized.
            IsInitialize = true;
            if (!File.Exists(Source))
            {
                CreateNewDataSource();
            }
            TableHeader h = ReadHeader();
        }

        /// <summary>
        /// Returns the IDs of all non-deleted rows, in file order.
        /// </summary>
        public uint[] SelectIDs()
        {
            long WritePtr = TableHeader.Length;

            List<PreDatLogMesurementRow> result = new List<PreDatLogMesurementRow>();
            List<uint> rIDs = new List<uint>();
            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                // h.Count includes deleted rows; they are read and discarded so that the reader
                // stays on row boundaries.
                for (uint i = 0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted)
                    {
                        rIDs.Add(r.ID);
                    }
                }
            }

            return rIDs.ToArray();
        }

        /// <summary>
        /// Counts the non-deleted rows of every record with a full scan, using the same filter as
        /// SelectNative, so it gives the total available for paging.
        /// </summary>
        public uint SelectNativeCount()
        {

            long WritePtr = TableHeader.Length;
            uint rc = 0;

            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted)
                    {
                        rc++;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Copies up to count non-deleted rows, after skipping offset of them, into result from
        /// index 0 and returns how many were copied; result needs at least count slots. When offset
        /// equals the offset that follows the previous page, the scan resumes from the saved
        /// position instead of rereading the skipped rows. Example: count 50 and offset 0 fill
        /// result[0..49] and save offset 50, so a call with offset 50 starts right after the last
        /// copied row.
        /// </summary>
        public uint SelectNative(Int32 count, Int32 offset, PreDatLogMesurementRow[] result)
        {
            long WritePtr = TableHeader.Length;
            uint ref_result_index = 0;
            int local_start_offset = offset;
            uint index0 = 0;
            IsInitializeValidation();

            TableHeader h = ReadHeader();

            // Resume: jump to the stored stream position and row index. The requested rows begin
            // there, so nothing is left to skip.
            if (offset == SelectNative_LastOffset)
            {
                WritePtr = SelectNative_LastStart;
                index0 = (uint)SelectNative_Lastindex;
                offset = 0;
            }

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = index0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    try
                    {
                        r.Read(br);
                    }
                    catch (Exception ex)
                    { 
                        // Wraps a row read failure with the row index and the header count, to
                        // locate the row that failed.
                        throw new Exception(String.Format("Fehler beim laden eines PreDatLog-Datensatzes. Nummer {0} Anzahl={1}", i, h.Count), ex); 
                    }
                    if (!r.IsDeleted)
                    {
                        if (offset == 0)
                        {
                            result[ref_result_index] = r;
                            ref_result_index++;
                            if (ref_result_index >= count)
                            {
                                // The reader now stands at the start of row i+1, which becomes the
                                // resume point for the next page.
                                SelectNative_LastStart = br.BaseStream.Seek(0, SeekOrigin.Current);
                                SelectNative_LastOffset = local_start_offset + count;
                                SelectNative_Lastindex = (int)i+1;
                                return ref_result_index;
                            }
                        }
                        else
                        {
                            offset--;
                        }
                    }
                }
            }
            // The table ran out before the page filled, so the cursor is cleared and the next call
            // scans from the beginning.
            SelectNative_LastStart = -1;
            SelectNative_LastOffset = -1;
            return ref_result_index;
        }

        /// <summary>
        /// Returns the first non-deleted row with this ID by linear scan, or null when none
        /// matches.
        /// </summary>
        public PreDatLogMesurementRow SelectOne(uint id)
        {
            long WritePtr = TableHeader.Length;

            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted && r.ID == id)
                    {
                        return r;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reports which of pressure, temperature and pulse appear in at least one non-deleted row
        /// of the record. All three start false and stay false for an unknown record.
        /// </summary>
        public void HasMeasurements(uint recordID, out bool hasPreasure, out bool hasTemperature, out bool hasPulse)
        {
            long WritePtr = TableHeader.Length;
            hasTemperature = false;
            hasPulse = false;
            hasPreasure = false;

            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted && r.RecordID == recordID)
                    {
                        if (r.Preasure.HasValue) { hasPreasure = true; }
                        if (r.Temperature.HasValue) { hasTemperature = true; }
                        if (r.Pulse.HasValue) { hasPulse = true; }
                    }
                    // Stops reading once all three are found, since no later row can turn them
                    // back to false.
                    if (hasPreasure && hasTemperature && hasPulse) break;
                }
            }
        }

        /// <summary>
        /// Returns every non-deleted row of the record, sorted by Number ascending because the
        /// comparer's default sort kind is Rise.
        /// </summary>
        public IList<PreDatLogMesurementRow> Select(uint RecordID)
        {
            long WritePtr = TableHeader.Length;

            List<PreDatLogMesurementRow> result = new List<PreDatLogMesurementRow>();

            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted && r.RecordID == RecordID)
                    {
                        result.Add(r);
                    }
                }
            }
            result.Sort(new PreDatLogMeasurementRowNumberComparer());
            return result;
        }

        /// <summary>
        /// offset and maxCount apply to matching rows in file order before sorting, so only the
        /// returned page is sorted by Number. Example: offset 2 and maxCount 3 skip the first two
        /// matches, keep the next three and stop reading; maxCount 0 returns an empty list without
        /// reading any rows.
        /// </summary>
        public IList<PreDatLogMesurementRow> Select(uint RecordID, uint offset, uint maxCount)
        {
            long WritePtr = TableHeader.Length;
            long RowLength = PreDatLogMesurementRow.Length;

            List<PreDatLogMesurementRow> result = new List<PreDatLogMesurementRow>();

            uint pos = 0;

            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count && maxCount > 0; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted && r.RecordID == RecordID)
                    {
                        if (pos >= offset)
                        {
                            result.Add(r);
                            maxCount--;
                        }
                        pos++;
                    }
                }
            }
            result.Sort(new PreDatLogMeasurementRowNumberComparer());
            return result;
        }

        /// <summary>
        /// Returns the non-deleted rows of the record whose Stamp, converted to DateTime, lies
        /// between startTime and stopTime inclusive. The rows are sorted by Number, then thinned
        /// when filterInterval differs from recordInterval.
        /// </summary>
        public IList<PreDatLogMesurementRow> Select(uint RecordID, DateTime startTime, DateTime stopTime,uint recordInterval,uint filterInterval)
        {
            long WritePtr = TableHeader.Length;
            long RowLength = PreDatLogMesurementRow.Length;

            List<PreDatLogMesurementRow> result = new List<PreDatLogMesurementRow>();

            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted && r.RecordID == RecordID)
                    {
                        DateTime rt = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(r.Stamp);
                        if (rt >= startTime && rt <= stopTime)
                        {
                            result.Add(r);
                        }
                    }
                }
            }
            result.Sort(new PreDatLogMeasurementRowNumberComparer());

            // Inervall-Filter
            if (recordInterval != filterInterval)
            {
                // Keeps every inc-th row. Example: recordInterval 10 and filterInterval 60 give
                // inc 6, keeping sorted rows 0, 6, 12 and so on; filterInterval 5 floors to 0,
                // which is raised to 1, so all rows stay. A recordInterval of 0 with a nonzero
                // filterInterval divides to infinity, and Convert.ToInt32 then throws
                // OverflowException.
                int inc = Math.Max(1, Convert.ToInt32(Math.Floor((double)filterInterval / (double)recordInterval)));
                List<PreDatLogMesurementRow> nList = new List<PreDatLogMesurementRow>();
                int cc = 0;
                foreach (PreDatLogMesurementRow r in result)
                {
                    // inc is at least 1, so cc returns to zero after inc rows and every
                    // inc-th row is kept.
                    if (cc == 0)
                    {
                        nList.Add(r);
                        cc = inc;
                    }
                    cc--;
                }
                result.Clear();
                result = nList;
            }

            return result;
        }

        /// <summary>
        /// Counts the non-deleted rows of the record by full scan, the same rows Select(RecordID)
        /// returns.
        /// </summary>
        public uint SelectCount(uint RecordID)
        {
            long WritePtr = TableHeader.Length;

            List<PreDatLogMesurementRow> result = new List<PreDatLogMesurementRow>();
            uint rc = 0;

            IsInitializeValidation();

            TableHeader h = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                br.BaseStream.Seek(WritePtr, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    PreDatLogMesurementRow r = new PreDatLogMesurementRow();
                    r.Read(br);
                    if (!r.IsDeleted && r.RecordID == RecordID)
                    {
                        rc++;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Appends one row. It sets row.ID from NextPrimaryKey, overwriting any value from the
        /// caller, writes the row at WritePosition, then advances the key, WritePosition and Count
        /// in the header. The returned object is the same instance, now carrying its new ID.
        /// </summary>
        public PreDatLogMesurementRow Insert(PreDatLogMesurementRow row)
        {
            IsInitializeValidation();

            TableHeader h = ReadHeader();

            row.ID = h.NextPrimaryKey;

            // Enlarges when fewer than four row lengths remain before Size. One call adds a single
            // DefaultSize block, and the header is reread to pick up the new Size.
            if (h.WritePosition + 4 * PreDatLogMesurementRow.Length >= h.Size)
            {
                EnlargeDataSource();
                h = ReadHeader();
            }

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                stream.Seek(h.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(stream));
                stream.Flush();
                stream.Close();
            }

            // The header is rewritten only after the row bytes are flushed, so Count never covers
            // a row whose write threw.
            h.NextPrimaryKey = h.NextPrimaryKey + 1;
            h.WritePosition = h.WritePosition + PreDatLogMesurementRow.Length;
            h.Count = h.Count + 1;

            WriteHeader(h);
            return row;
        }

        /// <summary>
        /// Appends one row per measurement for recordID, with consecutive IDs from NextPrimaryKey,
        /// in one file open, then rewrites the header once. A null or empty array returns after the
        /// initialization check without touching the file.
        /// </summary>
        public void Insert(uint recordID, TELTAVIO.Devices.DataLoggerMeasurement[] measurements)
        {
            IsInitializeValidation();
            if (measurements == null || measurements.Length == 0)
            {
                return;
            }

            TableHeader h = ReadHeader();

            // Enlarges when the batch plus ten spare row lengths would reach Size; as in the
            // single-row Insert, one DefaultSize block is added per call.
            if (h.WritePosition + (10 + measurements.Length) * PreDatLogMesurementRow.Length >= h.Size)
            {
                EnlargeDataSource();
                h = ReadHeader();
            }
            // One row object is reused. Each iteration sets ID, Number, Stamp and the three
            // measured values before writing it.
            PreDatLogMesurementRow row = new PreDatLogMesurementRow();
            row.RecordID = recordID;
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                using (BinaryWriter bw = new BinaryWriter(stream))
                {
                    stream.Seek(h.WritePosition, SeekOrigin.Begin);
                    for (int i = 0; i < measurements.Length; i++)
                    {
                        // Every element must be a PreDatLogMeasurement, or the cast throws
                        // InvalidCastException. Rows already written in this batch are then not
                        // counted, because the header is not rewritten.
                        TELTAVIO.Devices.PreDatLogMeasurement m = (TELTAVIO.Devices.PreDatLogMeasurement)measurements[i];
                        row.ID = h.NextPrimaryKey;
                        row.Number = m.Number;
                        row.Stamp = m.Stamp;
                        row.Preasure = m.Preasure;
                        row.Temperature = m.Temperature;
                        row.Pulse = m.Pulse;
                        row.Write(bw);
                        h.NextPrimaryKey = h.NextPrimaryKey + 1;
                    }
                    stream.Flush();
                    stream.Close();
                }
            }
            // NextPrimaryKey already advanced in the loop; WritePosition and Count advance by the
            // batch size here, and Convert.ToUInt32 throws OverflowException if Count would exceed
            // the uint range.
            h.WritePosition = h.WritePosition + measurements.Length * PreDatLogMesurementRow.Length;
            h.Count = Convert.ToUInt32(h.Count + measurements.Length);
            WriteHeader(h);
        }

        /// <summary>
        /// No file handle is held between calls, so disposing only marks the instance and does not
        /// block later method calls.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Use SupressFinalize in case a subclass
            // of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }

        // Protected methods (6)

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // Note disposing has been done.
                disposed = true;
            }
        }

        protected bool IsInitialize
        {
            get
            {
                return pIsInitialize;
            }
            private set
            {
                pIsInitialize = value;
            }
        }

        /// <summary>
        /// Guard called first by every public query and insert, and by ReadHeader and WriteHeader.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
            }
        }
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Tags are compared case-insensitively; any mismatch rejects the file.
            if (String.Compare(h.FormatTagBegin, PreDatLogMesurementTable.FormatTagBegin, true) != 0)
            {
                throw new Exception(String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            }
            if (String.Compare(h.FormatTagEnd, PreDatLogMesurementTable.FormatTagEnd, true) != 0)
            {
                throw new Exception(String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
            }
        }

        /// <summary>
        /// Overwrites only the header bytes at offset 0; the rows after it are left as they are.
        /// </summary>
        protected void WriteHeader(TableHeader header)
        {
            IsInitializeValidation();
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryWriter bw = new BinaryWriter(stream);
                stream.Seek(0, SeekOrigin.Begin);
                header.Write(bw);
                stream.Flush();
                stream.Close();
            }
        }

        /// <summary>
        /// Opens the file read-only just for the header and validates its tags before returning.
        /// </summary>
        protected TableHeader ReadHeader()
        {
            TableHeader h = new TableHeader();
            IsInitializeValidation();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(stream);
                stream.Seek(0, SeekOrigin.Begin);
                h.Read(br);                
                stream.Close();
            }
            HeaderValidation(h);
            return h;
        }

        // Private methods (2)

        private void EnlargeDataSource()
        {
            // The block is appended at the physical end of the file, which the header's Size
            // tracks. The format tags are set again before the header is rewritten.
            TableHeader h = ReadHeader();
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                byte[] data = new byte[DefaultSize];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = 0xff;
                }
                stream.Seek(0, SeekOrigin.End);
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();
            }
            h.FormatTagBegin = PreDatLogMesurementTable.FormatTagBegin;
            h.FormatTagEnd = PreDatLogMesurementTable.FormatTagEnd;
            h.Size = h.Size + DefaultSize;
            WriteHeader(h);
        }

        private void CreateNewDataSource()
        {
            // CreateNew throws IOException if the file already exists. The file is first filled
            // with DefaultSize bytes of 0xFF, then the header is written over its start: Size is
            // DefaultSize, rows begin right after the header, and the key and count are 0.
            using (FileStream stream = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                byte[] data = new byte[DefaultSize];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = 0xff;
                }
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();
            }
            TableHeader h = new TableHeader();
            h.FormatTagBegin = PreDatLogMesurementTable.FormatTagBegin;
            h.FormatTagEnd = PreDatLogMesurementTable.FormatTagEnd;
            h.Version = new byte[] { 0x01, 0x00, 0x00, 0x00 };
            h.Size = DefaultSize;
            h.WritePosition = TableHeader.Length;
            h.NextPrimaryKey = 0;
            h.Count = 0;
            WriteHeader(h);
        }

        #endregion Methods
    }
}
