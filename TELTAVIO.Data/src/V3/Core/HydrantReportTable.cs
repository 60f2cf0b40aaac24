/*
 * Keeps hydrant report rows in one binary file made of a header followed by fixed-length row
 * slots, and offers select, insert, update, soft delete and compaction over it. Initialize must
 * run first: it either creates the file with a header and 0xFF padding or reads the version from
 * the existing header, and reads and writes of the source file check for it. Each call reopens the
 * file, rereads and tag-checks the header through ReadHeader, and closes the stream again. Rows
 * are only appended at the header's write position. Removal flags a row in place, and
 * DataReorganization copies the live rows into a fresh file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Holds no open file between calls; instance state is the source path, the initialization
    /// flag, the version read from the header and the dispose flag.
    /// </summary>
    public class HydrantReportTable : IDisposable, IDataTable
    {
        /// <summary>
        /// Both tags are written into every new or enlarged header, and HeaderValidation compares
        /// them case-insensitively on each header read.
        /// </summary>
        private const string FormatTagBegin = "TELTAVIO-HRT";
        private const string FormatTagEnd = "MEVT";

        /// <summary>
        /// Growth step of fifty row slots: 437 bytes per row times 50 gives 21850 bytes. It sizes a
        /// new file and each automatic enlargement during Insert.
        /// </summary>
        private static readonly long DefaultEnlargeSize = HydrantReportRow.Length * 50;

        private bool pIsInitialize;
        private bool disposed = false; // Flag: Wurde Dispose schon ausgeführt?
        private string pSource = string.Empty;
        /// <summary>
        /// Holds TableHeader.DefaultVersion until Initialize reads an existing header, and again
        /// after Deinitialize.
        /// </summary>
        private TableVersion pVersion = null;

        public HydrantReportTable()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        ~HydrantReportTable()
        {
            // Finalizer ruft Dispose auf, Parameter = false
            Dispose(false);
        }

        //
        // IDataTable
        //
        public string Source
        {
            get { return pSource; }
            set { pSource = value; }
        }
        public TableVersion Version
        {
            get { return pVersion; }
        }
        /// <summary>
        /// SelectRaw uses this value as the stride between row slots when it seeks to a resume
        /// position.
        /// </summary>
        public int RowLength
        {
            get { return RecordRow.Length; }
        }

        //
        // HydrantReportTable
        //

        public bool Initialize()
        {
            // Returns false when the file did not exist and was created empty, and true when an
            // existing file was opened. Source must be set and the table not yet initialized.
            if (string.IsNullOrEmpty(Source))
                throw new System.InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");

            if (IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");

            // The flag is set before any file access because CreateNewDataSource and ReadHeader
            // both pass through IsInitializeValidation and would otherwise throw.
            IsInitialize = true;


            if (!File.Exists(Source))
            {
                CreateNewDataSource();
                return false;
            }
            else
            {
                TableHeader header = ReadHeader();

                // The header keeps the version as four bytes, the layout CreateNewDataSource
                // writes through DefaultVersion.ToBytes.
                pVersion = new TableVersion(header.Version[0], header.Version[1], header.Version[2], header.Version[3]);
                return true;
            }
        }

        public void Deinitialize()
        {
            // Only the in-memory state is reset; the file stays as it is, and Initialize may be
            // called again afterwards.
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        public void EnlargeMemory(uint count)
        {
            // Grows the file by whole row slots. For example, a count of 10 appends 4370 bytes of
            // 0xFF and raises the header size by the same amount.
            long enlargeSize = count * HydrantReportRow.Length;
            EnlargeDataSource(enlargeSize);
        }

        public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
        {
            // Collects live rows in file order, skipping deleted ones, until maximumCount rows are
            // gathered or the header's row count is reached. With a RowPosition, reading resumes
            // at its TotalIndex, and the position advances for every slot scanned, deleted or not,
            // so repeated calls walk the file in batches.
            List<IDataRow> rlist = new List<IDataRow>();

            long firstRowPosition = TableHeader.Length;
            long RowLen = RowLength;

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);

                // Lese die Daten von / bis
                long StartPosition = 0;
                if (currentPosition != null)
                {
                    // A resume index beyond the row count is reset first, and TotalIndex is read
                    // again after the reset.
                    if (currentPosition.TotalIndex > Convert.ToInt64(header.Count))
                        currentPosition.Reset();

                    StartPosition = currentPosition.TotalIndex;
                }
                // Slots start right after the header, so slot n lies at TableHeader.Length + n *
                // RowLen.
                reader.BaseStream.Seek(firstRowPosition + (StartPosition * RowLen), SeekOrigin.Begin);

                // Whichever limit comes first ends the loop. If 1000 rows are requested from index
                // 0 and 2500 slots exist, the call returns up to 1000 live rows and leaves the
                // position after the last slot it read.
                for (long i = StartPosition; i < Convert.ToInt64(header.Count) && rlist.Count < maximumCount; i++)
                {
                    HydrantReportRow newRow = new HydrantReportRow();
                    newRow.Read(reader);

                    if (!newRow.IsDeleted)
                    {
                        rlist.Add(newRow);
                    }

                    if (currentPosition != null)
                        currentPosition.NextIndex();
                }

                fs.Close();
            }

            // A read-only wrapper is returned, so callers cannot add to the list.
            return rlist.AsReadOnly();
        }

        public ulong SelectRawDataRowCount()
        {
            // Counts every slot ever written, deleted rows included, because Insert raises Count
            // and Remove never lowers it.
            IsInitializeValidation();

            TableHeader header = ReadHeader();

            return header.Count;
        }

        public uint SelectNativeCount()
        {
            // Unlike SelectRawDataRowCount, this scans every slot and counts only rows without the
            // delete flag.
            long firstRowPosition = TableHeader.Length;

            uint count = 0;

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(firstRowPosition, SeekOrigin.Begin);


                for (uint i = 0; i < header.Count; i++)
                {
                    HydrantReportRow newRow = new HydrantReportRow();
                    newRow.Read(reader);

                    if (!newRow.IsDeleted)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        public IList<ulong> SelectIDs()
        {
            // Returns the IDs of live rows in file order as a read-only list.
            long firstRowPosition = TableHeader.Length;

            List<HydrantReportRow> list = new List<HydrantReportRow>();
            List<ulong> idList = new List<ulong>();

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(firstRowPosition, SeekOrigin.Begin);

                for (uint i = 0; i < header.Count; i++)
                {
                    HydrantReportRow newRow = new HydrantReportRow();
                    newRow.Read(reader);

                    if (!newRow.IsDeleted)
                    {
                        idList.Add(newRow.ID);
                    }
                }
            }

            return idList.AsReadOnly();
        }

        public HydrantReportRow SelectOne(ulong ID)
        {
            // Linear scan from the first slot that returns the first live row with a matching ID,
            // or null when none matches. Deleted rows carrying the same ID are passed over.
            long firstRowPosition = TableHeader.Length;

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(firstRowPosition, SeekOrigin.Begin);


                for (ulong i = 0; i < header.Count; i++)
                {
                    HydrantReportRow newRow = new HydrantReportRow();
                    newRow.Read(reader);

                    if (!newRow.IsDeleted && newRow.ID == ID)
                    {
                        return newRow;
                    }
                }
            }

            return null;
        }

        public HydrantReportRow SelectOneWithRecordID(ulong recordID)
        {
            // Same scan as SelectOne, but it matches RecordID. Insert never assigns RecordID, so
            // several live rows may share a value, and only the first in file order is returned.
            long firstRowPosition = TableHeader.Length;

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(firstRowPosition, SeekOrigin.Begin);

                for (ulong i = 0; i < header.Count; i++)
                {
                    HydrantReportRow newRow = new HydrantReportRow();
                    newRow.Read(reader);

                    if (!newRow.IsDeleted && newRow.RecordID == recordID)
                    {
                        return newRow;
                    }
                }
            }

            return null;
        }

        public IList<HydrantReportRow> Select()
        {
            // Returns all live rows as a modifiable list, unlike SelectRaw and SelectIDs, which
            // return read-only wrappers.
            long firstRowPosition = TableHeader.Length;

            List<HydrantReportRow> list = new List<HydrantReportRow>();

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(firstRowPosition, SeekOrigin.Begin);


                for (ulong i = 0; i < header.Count; i++)
                {
                    HydrantReportRow newRow = new HydrantReportRow();
                    newRow.Read(reader);

                    if (!newRow.IsDeleted)
                    {
                        list.Add(newRow);
                    }
                }
            }

            return list;
        }

        public HydrantReportRow Insert(HydrantReportRow row)
        {
            IsInitializeValidation();

            TableHeader header = ReadHeader();

            // Any ID already on the row is replaced by the header's next primary key, which then
            // advances by one.
            row.ID = header.NextPrimaryKey;

            // Enlarges when fewer than four free slots would remain. With a size of 21850 and a
            // write position of 20000, 20000 + 1748 is not below 21850, so 50 slots are appended
            // and the header is reread to pick up the new size.
            if (!(header.WritePosition + 4 * HydrantReportRow.Length < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(fs));
                fs.Flush();
                fs.Close();
            }
            // Write position, count and next key advance only after the row bytes have been
            // flushed.
            header.NextPrimaryKey = header.NextPrimaryKey + 1;
            header.WritePosition = header.WritePosition + HydrantReportRow.Length;
            header.Count = header.Count + 1;

            WriteHeader(header);

            return row;
        }

        public void Insert(IEnumerable<HydrantReportRow> rows, int row_count)
        {
            // Writes up to row_count rows from rows through one open stream, with IDs numbered
            // consecutively from the header's next key. A null sequence or a count of zero returns
            // without touching the file. The free-space check and any enlargement happen once,
            // before the loop.
            long RowLen = HydrantReportRow.Length;

            if (rows == null || row_count == 0)
                return;

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            if (!(header.WritePosition + 4 * RowLen < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Seek(header.WritePosition, SeekOrigin.Begin);

                int i = 0;
                foreach (HydrantReportRow row in rows)
                {
                    // row_count caps the number of rows taken; a shorter sequence simply ends the
                    // loop early.
                    if (i >= row_count)
                        break;

                    row.ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;

                    // Each BinaryWriter writes straight into the shared stream, so rows land back
                    // to back at the advancing write position.
                    row.Write(new BinaryWriter(fs));
                    header.WritePosition += RowLen;
                    header.Count += 1;

                    i++;
                }

                fs.Flush();
                fs.Close();
            }

            WriteHeader(header);
        }

        public bool Update(HydrantReportRow updateRow)
        {
            // Finds the live row with updateRow's ID and overwrites its whole slot. Returns false
            // when no live row has that ID.
            long firstRowPosition = TableHeader.Length;
            long RowLen = HydrantReportRow.Length;

            bool isUpdateOK = false;

            IsInitializeValidation();

            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(fs);

                for (ulong i = 0; i < header.Count; i++)
                {
                    HydrantReportRow newRow = new HydrantReportRow();


                    // Scans from the last slot towards the first at offset first + (Count - i - 1)
                    // * RowLen. With Count 3, the order is slot 2, then 1, then 0.
                    reader.BaseStream.Seek(firstRowPosition + ((long)header.Count * RowLen) - (((long)i + 1) * RowLen), SeekOrigin.Begin);
                    newRow.Read(reader);

                    if (!newRow.IsDeleted && newRow.ID == updateRow.ID)
                    {
                        BinaryWriter writer = new BinaryWriter(fs);
                        // Seeks back to the start of the matched slot, because reading it moved
                        // the stream to the next slot.
                        writer.BaseStream.Seek(firstRowPosition + ((long)header.Count * RowLen) - (((long)i + 1) * RowLen), SeekOrigin.Begin);
                        updateRow.Write(writer);
                        isUpdateOK = true;
                        break;
                    }
                }
                fs.Close();
            }


            return isUpdateOK;
        }

        public bool Remove(ulong ID)
        {
            // Soft delete: the row is found by ID, its delete flag is set and Update rewrites its
            // slot. The slot stays in the file and in the header count until DataReorganization.
            bool isRemoveOK = false;

            HydrantReportRow sr = SelectOne(ID);

            if (sr == null)
                return false;

            sr.Delete();

            isRemoveOK = Update(sr);

            return isRemoveOK;
        }

        public bool RemoveWithRecId(ulong RecordID)
        {
            // Same as Remove, but it finds the row by RecordID; Update then locates the slot to
            // rewrite by the ID of the row found.
            bool isRemoveOK = false;

            HydrantReportRow sr = SelectOneWithRecordID(RecordID);

            if (sr == null)
                return false;

            sr.Delete();

            isRemoveOK = Update(sr);

            return isRemoveOK;
        }

        /// <summary>
        /// Bereinigt die Tabellendatei (enfernt gelöschte Daten)
        /// </summary>
        /// <param name="ProgressState">Mit dem ProgressState kann der Fortschritt überwacht werden.</param>
        public void DataReorganization(PELBEZA.ProgressInterface.IProgressState ProgressState)
        {
            // Batch size for copying. SelectRaw returns fewer rows only when it reaches the end of
            // the slots, so a short batch ends the loop.
            const int SELECT_RAW_MAXIMUN_ROW_COUNT = 1000;

            RowPosition dataPosition = new RowPosition();

            IList<IDataRow> recordData;

            HydrantReportTable newRecordTable = new HydrantReportTable();


            //
            // Erzeuge eine neue Tabelle
            //
            string oldFilePath = Source;
            // For a source such as data.hrt, the temporary file is data.tmp and the backup is
            // data.hrt.bak.
            string newFilePath = Path.ChangeExtension(oldFilePath, ".tmp");
            string bakFilePath = Source + ".bak";

            newRecordTable.Source = newFilePath;

            // A leftover temporary file is deleted so that Initialize creates a new empty table
            // instead of opening stale rows.
            if (File.Exists(newRecordTable.Source))
                File.Delete(newRecordTable.Source);

            newRecordTable.Initialize();


            // The progress maximum is the raw slot count, deleted rows included, while steps are
            // added only for copied rows. The block after the file moves tops progress up to the
            // maximum.
            ulong maximumStepCount = SelectRawDataRowCount();
            if (ProgressState != null)
            {
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(maximumStepCount));
            }


            // Lese die Daten von / bis
            do
            {
                recordData = SelectRaw(SELECT_RAW_MAXIMUN_ROW_COUNT, dataPosition);

                // Insert renumbers the copied rows with fresh IDs starting at zero, in file order.
                // RecordID and all other fields are carried over unchanged.
                newRecordTable.Insert(recordData.Cast<HydrantReportRow>(), recordData.Count);

                if (ProgressState != null)
                {
                    ProgressState.ActualProgressStep.AddStep(Convert.ToDouble(recordData.Count));
                }
            } while (recordData.Count == SELECT_RAW_MAXIMUN_ROW_COUNT);


            //
            // Bereinige und prüfe die Dateipfade
            //
            if (File.Exists(bakFilePath))
                File.Delete(bakFilePath);


            // The old file becomes the backup before the new file takes its name. This instance
            // keeps its Source and stays initialized, so it now reads the compacted file.
            File.Move(oldFilePath, bakFilePath);
            File.Move(newFilePath, oldFilePath);

            if (ProgressState != null && ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep)
            {
                ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
            }

        }

        /// <summary>
        /// Nothing needs releasing, because each method opens and closes its own file stream;
        /// disposal only sets the flag.
        /// </summary>
        public void Dispose()
        {
            // Dem GarbageCollector mitteilen, dass für diese Instanz Dispose bereits
            // explizit aufgerufen wurde und sie somit nicht zu finalisieren ist.

            Dispose(true);

            GC.SuppressFinalize(this);

        }


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // wir besitzen momentan keine Unmanaged Resourcen. Damit diese trotzdem sicher
                // korrekt auf allen System arbeiten, sollte sich diese Klasse trotzdem wie 
                // folgt implementieren.

                this.disposed = true;
            }
        }

        /// <summary>
        /// Derived classes can read the flag, but only this class sets it.
        /// </summary>
        protected bool IsInitialize
        {
            get { return pIsInitialize; }
            private set { pIsInitialize = value; }
        }

        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
        }

        protected virtual void HeaderValidation(TableHeader h)
        {
            // Throws a plain Exception naming the source when either tag differs, ignoring case. A
            // marks the begin tag and B the end tag.
            if (String.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            if (String.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
        }

        /// <summary>
        /// Overwrites the header in place at offset zero. The file must already exist, since
        /// FileMode.Open does not create it.
        /// </summary>
        protected void WriteHeader(TableHeader header)
        {
            IsInitializeValidation();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Seek(0, SeekOrigin.Begin);
                header.Write(new BinaryWriter(fs));
                fs.Flush();
                fs.Close();
            }
        }

        /// <summary>
        /// Every select, insert, update and enlargement starts here, so the header is reread and
        /// its tags rechecked on each operation.
        /// </summary>
        protected TableHeader ReadHeader()
        {
            TableHeader header = new TableHeader();

            IsInitializeValidation();


            using (FileStream ms = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                ms.Seek(0, SeekOrigin.Begin);

                header.Read(new BinaryReader(ms));

                ms.Close();
            }


            HeaderValidation(header);

            return header;
        }

        private void EnlargeDataSource(long enlargeSize)
        {
            // Appends enlargeSize bytes of 0xFF to the end of the file, builds the block in memory
            // in one piece, adds the same amount to the header's Size and writes the tags again.
            TableHeader header = ReadHeader();

            using (FileStream tmp = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Erzeuge den Enlarge-Block
                byte[] enlargeBlock = new byte[enlargeSize];
                // With 0xFF padding, an unwritten slot would read with the delete bit set.
                for (int i = 0; i < enlargeBlock.Length; i++) enlargeBlock[i] = 0xFF;


                // Wirte the block to file
                tmp.Seek(0, SeekOrigin.End);
                tmp.Write(enlargeBlock, 0, enlargeBlock.Length);

                tmp.Flush();
                tmp.Close();
            }

            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Size = header.Size + enlargeSize;

            WriteHeader(header);
        }

        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }

        private void CreateNewDataSource()
        {
            // FileMode.CreateNew throws if the file already exists, so an existing table is never
            // overwritten here.
            using (FileStream fs = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                // WriteHeader then overwrites the first TableHeader.Length bytes of this padding,
                // so Size covers the header region as well as the row slots.
                fs.Seek(0, SeekOrigin.End);
                for (int i = 0; i < DefaultEnlargeSize; i++)
                {
                    fs.WriteByte(0xFF);
                }
                fs.Flush();
                fs.Close();
            }


            TableHeader header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Version = TableHeader.DefaultVersion.ToBytes();
            header.Size = DefaultEnlargeSize;
            // The first row goes right after the header, and primary keys start at zero.
            header.WritePosition = TableHeader.Length;
            header.NextPrimaryKey = 0;
            header.Count = 0;

            WriteHeader(header);
        }
    }
}
