/*
 * Stores data-logger measurement rows in one binary file and reads, filters, counts, marks and
 * compacts them. The file holds a TableHeader at offset 0, followed by fixed-length rows packed
 * one after another, with unused space filled with 0xFF bytes. Every operation opens the file by
 * name, reads the header, works on the rows and writes the header back, so no file handle is held
 * between calls. Initialize must run first, and every file method checks it. An optional
 * MeasurementIndex records where each contiguous run of rows with one RecordID starts and how many
 * rows it has; Select, count and insert paths use it when set.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PELBEZA.ProgressInterface;
using TELTAVIO.Devices;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// A row is never removed from the file. Delete only marks it, readers skip marked rows, and
    /// DataReorganization copies the unmarked rows into a new file.
    /// </summary>
    public class HyDatLogMesurementTable : IDisposable, IMeasurementDataTable, IDataTable
    {
        #region Constructors

        /// <summary>
        /// Starts uninitialized with the default version and no index, so every query scans the
        /// whole file until IndexTable is assigned.
        /// </summary>
        public HyDatLogMesurementTable()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
            this.IndexTable = null;
        }

        /// <summary>
        /// The finalizer only sets the disposed flag, since the class keeps no open file between
        /// calls.
        /// </summary>
        ~HyDatLogMesurementTable()
        {
            this.Dispose(false);
        }

        #endregion

        #region General Properties and Method

        /// <summary>
        /// HeaderValidation compares both tags with the stored header without regard to case, and
        /// the enlarge and create paths write them back.
        /// </summary>
        private const string FormatTagBegin = "TELTAVIO-HDL";
        private const string FormatTagEnd = "MEVT";
        /// <summary>
        /// Size in bytes (10 × 1024 = 10240) of a new file and of each growth step. It counts the
        /// header bytes too, because the header is written over the start of the filled area.
        /// </summary>
        private const long DefaultEnlargeSize = 10 * 1024;

        /// <summary>
        /// Path of the data file. Each method reopens it by this name, so changing it after
        /// Initialize points later calls at another file without checking that file's header
        /// version.
        /// </summary>
        private string pSource = string.Empty;

        public string Source
        {
            get { return this.pSource; }
            set { this.pSource = value; }
        }

        /// <summary>
        /// Set from the file header by Initialize and put back to the default by Deinitialize.
        /// </summary>
        private TableVersion pVersion = null;

        public TableVersion Version { get { return this.pVersion; } }

        /// <summary>
        /// Every row has the same length, so row k starts at TableHeader.Length + k × RowLength.
        /// </summary>
        public int RowLength { get { return HyDatLogMesurementRow.Length; } }

        /// <summary>
        /// When null, the methods scan every row. When set, it must match the file, because the
        /// indexed paths read only the addresses it lists.
        /// </summary>
        private MeasurementIndex indexTable;

        public MeasurementIndex IndexTable
        {
            get { return this.indexTable; }
            set { this.indexTable = value; }
        }

        /// <summary>
        /// Returns true when an existing file was opened and its header version read. Returns false
        /// when no file existed and a new empty one was created. In both cases the table counts as
        /// initialized afterwards.
        /// </summary>
        public bool Initialize()
        {
            // The flag is set before the file is touched, because CreateNewDataSource and
            // ReadHeader go through WriteHeader/ReadHeader, and those throw unless the table is
            // initialized.
            if (string.IsNullOrEmpty(this.Source)) { throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein."); }
            if (this.IsInitialize) { throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert."); }
            this.IsInitialize = true;

            // CreateNewDataSource uses FileMode.CreateNew, which throws if the file exists, so
            // this check picks the branch.
            if (!File.Exists(this.Source))
            {// Datenquelle existiert nicht

                // Datenquelle anlegen
                this.CreateNewDataSource();

                return false;
            }
            else
            {// Datenquelle existiert
                // ReadHeader also checks the format tags and throws on a foreign file, so the
                // version is taken only from a valid header.
                TableHeader header = this.ReadHeader();

                this.pVersion = new TableVersion(header.Version[0], header.Version[1], header.Version[2], header.Version[3]);

                return true;
            }

        }

        /// <summary>
        /// Clears only the in-memory state. The file is untouched, and Initialize can run again
        /// afterwards.
        /// </summary>
        public void Deinitialize()
        {
            this.IsInitialize = false;
            this.pVersion = TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Turns a row count into bytes. For example, 100 rows of length 40 would add 4000 bytes of
        /// 0xFF and raise header.Size by the same amount.
        /// </summary>
        public void EnlargeMemory(long count)
        {
            long newDataSize = count * HyDatLogMesurementRow.Length;
            this.EnlargeDataSource(newDataSize);
        }

        /// <summary>
        /// Reads rows in file order starting at currentPosition, which may be null to start at row
        /// 0. It returns up to maximumCount unmarked rows as a read-only list. Marked rows are
        /// skipped but still advance the position, so a caller can page through the file with the
        /// same RowPosition.
        /// </summary>
        public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
        {
            List<IDataRow> list = new List<IDataRow>();
            long firstRowPositon = TableHeader.Length;
            long rowLength = this.RowLength;

            this.IsInitializeValidation();

            TableHeader header = this.ReadHeader();

            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);

                long currentRowIndex = 0;
                // TotalIndex is a row number, not a byte offset, and it is turned into an address
                // in the seek below.
                if (currentPosition != null)
                {
                    currentRowIndex = currentPosition.TotalIndex;
                }

                // For example, a position of 5 seeks to TableHeader.Length + 5 × RowLength, the
                // start of the sixth row.
                br.BaseStream.Seek(firstRowPositon + (currentRowIndex * rowLength), SeekOrigin.Begin);

                // Stops at the header's row count or when enough unmarked rows were collected.
                // With maximumCount 3 and row 1 marked, rows 0–3 are read, rows 0, 2 and 3 are
                // returned, and the position moves by 4.
                for (long i = currentRowIndex; i < (long)header.Count && list.Count < maximumCount; i++)
                {
                    HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                    row.Read(br);

                    if (!row.IsDeleted)
                    {
                        list.Add(row);
                    }

                    // Advanced once per row read, marked or not, so the next call resumes right
                    // after the last row examined.
                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                }

                fs.Close();
            }


            // Wrapped as read-only. DataReorganization casts the items back to
            // HyDatLogMesurementRow.
            return list.AsReadOnly();
        }

        /// <summary>
        /// Same paging scan as the other SelectRaw, except that only unmarked rows whose RecordID
        /// matches are returned. Rows of other records still advance currentPosition. It always
        /// walks the file and ignores IndexTable.
        /// </summary>
        public IList<IMeasurementDataRow> SelectRaw(ulong RecordID, uint maxCount, RowPosition currentPosition)
        {
            List<IMeasurementDataRow> list = new List<IMeasurementDataRow>();
            long firstRowPositon = TableHeader.Length;
            long rowLength = this.RowLength;

            this.IsInitializeValidation();

            TableHeader header = this.ReadHeader();

            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fs);

                long currentRowIndex = 0;
                long rowCount = Convert.ToInt64(header.Count);

                if (currentPosition != null)
                {
                    currentRowIndex = currentPosition.TotalIndex;
                }

                br.BaseStream.Seek(firstRowPositon + (currentRowIndex * rowLength), SeekOrigin.Begin);

                // maxCount counts matching rows, so a record with few rows may cause a scan to the
                // end of the file in one call.
                for (long i = currentRowIndex; i < rowCount && list.Count < maxCount; i++)
                {
                    HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                    row.Read(br);

                    if (!row.IsDeleted && row.RecordID == RecordID)
                    {
                        list.Add(row);
                    }

                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                }
                fs.Close();
            }


            return list.AsReadOnly();
        }

        /// <summary>
        /// Counts every written row, including rows marked as deleted, because header.Count is
        /// never lowered by DeleteUnselect.
        /// </summary>
        public ulong SelectRawDataRowCount()
        {
            this.IsInitializeValidation();
            TableHeader header = this.ReadHeader();
            return header.Count;
        }

        /// <summary>
        /// Reports whether any unmarked row of the record carries a pressure or flow value.
        /// hasTemperature is only set false here.
        /// </summary>
        public void HasMeasurements(ulong recordID, out bool hasPreasure, out bool hasTemperature, out bool hasFlow)
        {
            hasPreasure = false;
            hasTemperature = false;
            hasFlow = false;
            this.IsInitializeValidation();

            // Without an index, every row is scanned, and the scan stops early once both flags are
            // true.
            if (this.IndexTable == null)
            {// ohne Index 
                long firstRowPositon = TableHeader.Length;
                TableHeader header = this.ReadHeader();

                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);
                    br.BaseStream.Seek(firstRowPositon, SeekOrigin.Begin);


                    // Reads rows in order from the first one, and a single seek is enough because
                    // rows are contiguous.
                    for (ulong i = 0; i < header.Count; i++)
                    {
                        HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                        row.Read(br);

                        if (!row.IsDeleted && row.RecordID == recordID)
                        {// Messpunkt
                            if (row.Preasure.HasValue)
                            {
                                hasPreasure = true;
                            }
                            if (row.Flow.HasValue)
                            {
                                hasFlow = true;
                            }
                        }

                        // Checked for every row, matching or not, so the scan ends as soon as both
                        // values have been seen.
                        if (hasPreasure && hasFlow)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {// mit Index
                // With an index, only the first row of each run listed for the record is read, not
                // the rest of the run.
                IList<MeasurementIndexRow> indexRows = this.IndexTable.Select(recordID);

                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);

                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        HyDatLogMesurementRow row = new HyDatLogMesurementRow();

                        // StartAddress is a byte offset into the file, the address the row had
                        // when it was written.
                        br.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);

                        row.Read(br);


                        if (!row.IsDeleted)
                        {
                            if (row.Preasure.HasValue)
                            {
                                hasPreasure = true;
                            }
                            if (row.Flow.HasValue)
                            {
                                hasFlow = true;
                            }
                            // Stops at the first unmarked run start, so the flags describe that
                            // one row. Runs whose first row is marked are passed over.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skips the first offset matching rows and returns up to maxCount after them, sorted with
        /// HyDatLogMeasurementRowNumberComparer. For example, offset 2 and maxCount 3 over matches
        /// m0..m5 return m2, m3 and m4. A maxCount of 0 or less returns an empty list.
        /// </summary>
        public IList<HyDatLogMesurementRow> Select(ulong RecordID, ulong offset, int maxCount)
        {
            List<HyDatLogMesurementRow> list = new List<HyDatLogMesurementRow>();

            if (IndexTable == null)
            {// ohne Index
                long firstRowPositon = TableHeader.Length;
                long rowLength = PreDatLogMesurementRow.Length;
                ulong foundIndex = 0;

                this.IsInitializeValidation();
                TableHeader header = this.ReadHeader();

                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);
                    br.BaseStream.Seek(firstRowPositon, SeekOrigin.Begin);


                    // maxCount is counted down as rows are taken, so the scan ends once the page
                    // is full.
                    for (ulong i = 0; i < header.Count && maxCount > 0; i++)
                    {
                        HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                        row.Read(br);

                        if (!row.IsDeleted && row.RecordID == RecordID)
                        {// richtige Messdaten

                            // foundIndex counts matching rows seen so far, both skipped and taken,
                            // which makes offset a position among the record's rows.
                            if (foundIndex >= offset)
                            {
                                list.Add(row);
                                maxCount--;
                            }

                            foundIndex++;
                        }
                    }
                }
            }
            else
            {// mit Index
                // foundIndex carries across index runs, so the offset applies to the record's rows
                // taken in the order the index returns its runs.
                ulong foundIndex = 0;
                long readRecords = 0;

                IList<MeasurementIndexRow> indexRows = IndexTable.Select(RecordID);

                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);

                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        br.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        readRecords = 0;

                        // Reads the run row by row, up to its MeasureCount or until the page is
                        // full. The RecordID is checked again, and marked rows are skipped.
                        while (list.Count < maxCount && readRecords < indexRow.MeasureCount)
                        {// Messdaten einlesen

                            HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                            readRecords++;
                            row.Read(br);

                            if (!row.IsDeleted && row.RecordID == RecordID)
                            { // richtiger Messpunkt

                                if (foundIndex >= offset)
                                {
                                    list.Add(row);
                                }

                                foundIndex++;
                            }
                        }

                        // Once full, later runs are not opened.
                        if (list.Count >= maxCount)
                        {
                            break;
                        }
                    }
                }
            }

            // Results are sorted after collection, because index runs and file order need not
            // follow the comparer's order.
            list.Sort(new HyDatLogMeasurementRowNumberComparer());
            return list;
        }

        /// <summary>
        /// Returns the unmarked rows of one record whose Stamp lies within startTime..stopTime,
        /// both ends included, sorted with HyDatLogMeasurementRowNumberComparer. The rows are then
        /// thinned when filterInterval differs from recordInterval.
        /// </summary>
        public IList<HyDatLogMesurementRow> Select(ulong RecordID, DateTime startTime, DateTime stopTime, uint recordInterval, uint filterInterval)
        {
            List<HyDatLogMesurementRow> list = new List<HyDatLogMesurementRow>();
            this.IsInitializeValidation();

            if (this.IndexTable == null)
            {// ohne Index 

                long firstRowPositon = TableHeader.Length;
                long rowLength = HyDatLogMesurementRow.Length;
                TableHeader header = this.ReadHeader();

                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);
                    br.BaseStream.Seek(firstRowPositon, SeekOrigin.Begin);


                    for (ulong i = 0; i < header.Count; i++)
                    {
                        HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                        row.Read(br);

                        if (!row.IsDeleted && row.RecordID == RecordID)
                        {
                            // Both bounds are inclusive, so a row stamped exactly at startTime or
                            // stopTime is kept.
                            if (row.Stamp >= startTime && row.Stamp <= stopTime)
                            {
                                list.Add(row);
                            }
                        }
                    }
                }
            }
            else
            {// mit Index

                long readRecords = 0;

                IList<MeasurementIndexRow> indexRows = IndexTable.Select(RecordID);
                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);

                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        br.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        readRecords = 0;

                        while (readRecords < indexRow.MeasureCount)
                        {// Messdaten einlesen

                            HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                            readRecords++;
                            row.Read(br);

                            if (!row.IsDeleted && row.RecordID == RecordID)
                            { // richtiger Messpunkt

                                if (row.Stamp >= startTime && row.Stamp <= stopTime)
                                {
                                    list.Add(row);
                                }

                            }
                        }
                    }
                }
            }

            list.Sort(new HyDatLogMeasurementRowNumberComparer());

            // Thinning runs on the sorted list, so it keeps rows at regular steps in comparer
            // order, not in file order.
            if (recordInterval != filterInterval)
            {// Datenfilterung nach Zeitintervall

                // The step is the whole number of recorded intervals per filter interval.
                // Recording every 10 with a filter of 30 gives 3, and 35 also gives 3. A
                // filterInterval below recordInterval gives 0, which keeps every row. A
                // recordInterval of 0 with a non-zero filter gives infinity, and Convert.ToInt32
                // throws OverflowException.
                int nextInterval = Convert.ToInt32(Math.Floor((double)filterInterval / (double)recordInterval));
                List<HyDatLogMesurementRow> lr = new List<HyDatLogMesurementRow>();

                int interval = 0;
                // Traced with a step of 3: row 0 is added and the counter set to 3 and then
                // lowered to 2, rows 1 and 2 bring it to 0, and row 3 is added again. So rows 0,
                // 3, 6 … are kept.
                foreach (HyDatLogMesurementRow row in list)
                {
                    if (interval <= 0)
                    {
                        lr.Add(row);
                        interval = nextInterval;
                    }
                    interval--;
                }

                list.Clear();
                list = lr;
            }

            // Sorted again after thinning, which keeps the same order, since the thinned list is
            // taken from the sorted one.
            list.Sort(new HyDatLogMeasurementRowNumberComparer());
            return list;
        }

        /// <summary>
        /// Without an index, counts the unmarked rows of the record by reading the whole file. With
        /// an index, it adds up the MeasureCount of the record's runs without opening the data
        /// file.
        /// </summary>
        public ulong SelectCount(ulong RecordID)
        {
            ulong foundDataSets = 0;
            this.IsInitializeValidation();

            if (this.IndexTable == null)
            {// ohne Index 

                long firstRowPositon = TableHeader.Length;
                List<HyDatLogMesurementRow> list = new List<HyDatLogMesurementRow>();
                TableHeader header = this.ReadHeader();

                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fs);
                    br.BaseStream.Seek(firstRowPositon, SeekOrigin.Begin);


                    for (ulong i = 0; i < header.Count; i++)
                    {
                        HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                        row.Read(br);

                        if (!row.IsDeleted && row.RecordID == RecordID)
                        {
                            foundDataSets++;
                        }
                    }
                }
            }
            else
            {// mit Index

                // This relies on the index matching the file. DeleteUnselect and
                // DataReorganization rebuild it after rows are marked or removed.
                IList<MeasurementIndexRow> indexRows = IndexTable.Select(RecordID);
                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    foundDataSets += Convert.ToUInt64(indexRow.MeasureCount);
                }
            }

            return foundDataSets;
        }

        /// <summary>
        /// Appends one row, gives it the next primary key, updates the header, then extends or adds
        /// the record's index run. The caller's row object is changed, because ID is set on it, and
        /// the same object is returned.
        /// </summary>
        public HyDatLogMesurementRow Insert(HyDatLogMesurementRow row)
        {
            this.IsInitializeValidation();

            // TableHeader einlesen
            TableHeader header = this.ReadHeader();

            // PrimaryKey setzen
            row.ID = header.NextPrimaryKey;

            // Platzt im der Datenqulle prüfen
            if (header.WritePosition + (4 * HyDatLogMesurementRow.Length) >= header.Size)
            {
                // The space check allows for four rows of headroom, and growth adds
                // DefaultEnlargeSize bytes at the end of the file. The header is reread because
                // EnlargeDataSource wrote a new Size.
                this.EnlargeDataSource();

                header = this.ReadHeader();
            }

            // Datensatz an der Datenquelle anhängen
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // WritePosition is the byte offset just after the last written row. It starts at
                // TableHeader.Length in a new file.
                fs.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(fs));
                fs.Flush();
                fs.Close();
            }

            // TableHeader aktualiseren   
            header.NextPrimaryKey++;
            // The header is written only after the row is flushed, so Count and WritePosition
            // always move forward together.
            header.WritePosition += HyDatLogMesurementRow.Length;
            header.Count++;
            this.WriteHeader(header);

            // The index logic reads row.Address.Value after Write, so the row must have an address
            // by then.
            if (this.IndexTable != null)
            {// Index aktualisieren
                IList<MeasurementIndexRow> indexRows = this.IndexTable.Select(row.RecordID);
                bool updateOk = false;
                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    // A run is extended only when the new row sits right after its last row. For
                    // example, a run at 1000 with 3 rows of length 40 ends at 1120, and a row
                    // written at 1120 makes it 4 rows.
                    if (indexRow.StartAddress + (indexRow.MeasureCount * row.RowLength) == row.Address.Value)
                    {
                        indexRow.MeasureCount += 1;

                        this.IndexTable.Update(indexRow);
                        updateOk = true;
                        break;
                    }
                }

                // When no run ends where the row was written, a new run of one row starts at the
                // row's address. Its RecordStartTime is taken from the "StartTime" column of the
                // record's row in the index's data adapter.
                if (!updateOk)
                {// neue Werte in Index einfügen  

                    DataRow dri = this.IndexTable.DataAdapter.SelectOneRecord(row.RecordID);

                    MeasurementIndexRow newIndexRow = new MeasurementIndexRow();
                    newIndexRow.StartAddress = Convert.ToInt64(row.Address.Value);
                    newIndexRow.RecordID = row.RecordID;
                    newIndexRow.MeasureCount = Convert.ToInt64(1);
                    newIndexRow.RecordStartTime = Convert.ToDateTime(dri["StartTime"]);

                    this.IndexTable.Insert(newIndexRow);
                }
            }
            return row;
        }

        /// <summary>
        /// Appends the first row_count items of rows as one run of a single record. The items get
        /// consecutive primary keys, and then the index is updated once. rows is enumerated more
        /// than once, so it must yield the same items each time.
        /// </summary>
        public void Insert(IEnumerable<HyDatLogMesurementRow> rows, int row_count)
        {
            // Returns with no effect for null rows or a count of 0. With a non-zero count and an
            // empty sequence, First() throws InvalidOperationException.
            if (rows == null || row_count == 0) { return; }

            this.IsInitializeValidation();

            // TableHeader einlesen
            TableHeader header = this.ReadHeader();
            {// identische RecordID prüfen
                // Every row to be written must share the first row's RecordID. A mismatch throws
                // before anything is written, so the file is left unchanged.
                ulong recordID = rows.First().RecordID;

                int i = 0;
                foreach (HyDatLogMesurementRow row in rows)
                {
                    if (i >= row_count)
                    {
                        break;
                    }

                    if (row.RecordID != recordID)
                    {
                        throw new InvalidOperationException("Die Datensätze müssen die gleiche RecordID haben.");
                    }

                    i++;
                }
            }


            // Platzt im der Datenqulle prüfen
            if (header.WritePosition + (4 * HyDatLogMesurementRow.Length) >= header.Size)
            {
                // The space check is the same four-row headroom test as the single-row Insert, and
                // the header is reread after growth.
                this.EnlargeDataSource();

                header = this.ReadHeader();
            }

            {// Datensatz an der Datenquelle anhängen
                // Holds the address of the first written row, which is where the index run for
                // this batch begins.
                long? startWriteAddress = null;

                using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
                {
                    fs.Seek(header.WritePosition, SeekOrigin.Begin);

                    int i = 0;
                    foreach (HyDatLogMesurementRow row in rows)
                    {

                        if (i >= row_count)
                        {
                            break;
                        }

                        // PrimaryKey setzen
                        row.ID = header.NextPrimaryKey;
                        // Keys are handed out in write order, and header counters are updated in
                        // memory, then written once after the stream is closed.
                        header.NextPrimaryKey++;

                        row.Write(new BinaryWriter(fs));
                        // TableHeader aktualiseren   
                        header.WritePosition += HyDatLogMesurementRow.Length;
                        header.Count++;

                        // Only the first row's address is kept. The later rows follow it directly,
                        // one row length apart.
                        if (i == 0)
                        {
                            startWriteAddress = row.Address.Value;
                        }

                        i++;
                    }
                    fs.Flush();
                    fs.Close();
                };

                // Written after all rows are flushed, so Count and WritePosition cover the whole
                // batch.
                this.WriteHeader(header);

                if (this.IndexTable != null)
                {// Index aktualisieren

                    long firstRowLength = HyDatLogMesurementRow.Length;

                    ulong recordID = rows.First().RecordID;

                    IList<MeasurementIndexRow> indexRows = this.IndexTable.Select(recordID);

                    bool updateOk = false;
                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        // The batch is joined to a run that ends exactly where the first row was
                        // written. Otherwise a new run is created.
                        if (indexRow.StartAddress + (indexRow.MeasureCount * firstRowLength) == startWriteAddress.Value)
                        {
                            // The run grows by row_count, which is also the number of rows the
                            // write loop was limited to.
                            indexRow.MeasureCount += row_count;

                            this.IndexTable.Update(indexRow);
                            updateOk = true;
                            break;
                        }
                    }

                    if (!updateOk)
                    {// neue Werte in Index einfügen  



                        // New runs take RecordStartTime from the record's "StartTime" column, as
                        // the single-row Insert does.
                        DataRow dri = this.IndexTable.DataAdapter.SelectOneRecord(recordID);

                        MeasurementIndexRow newIndexRow = new MeasurementIndexRow();
                        newIndexRow.StartAddress = Convert.ToInt64(startWriteAddress);
                        newIndexRow.RecordID = recordID;
                        newIndexRow.MeasureCount = Convert.ToInt64(row_count);
                        newIndexRow.RecordStartTime = Convert.ToDateTime(dri["StartTime"]);

                        this.IndexTable.Insert(newIndexRow);
                    }
                }
            }
        }

        /// <summary>
        /// Appends rows with new primary keys and updated header counters, with no RecordID check
        /// and no index update. DataReorganization uses it to copy rows into a fresh file, so
        /// copied rows are renumbered from that file's NextPrimaryKey.
        /// </summary>
        private void InsertRaw(IEnumerable<HyDatLogMesurementRow> rows, int row_count)
        {
            if (rows == null || row_count == 0) { return; }

            this.IsInitializeValidation();

            // TableHeader einlesen
            TableHeader header = this.ReadHeader();


            // Platzt im der Datenqulle prüfen
            if (header.WritePosition + (4 * HyDatLogMesurementRow.Length) >= header.Size)
            {
                this.EnlargeDataSource();

                header = this.ReadHeader();
            }

            // Datensatz an der Datenquelle anhängen
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Seek(header.WritePosition, SeekOrigin.Begin);

                int i = 0;
                foreach (HyDatLogMesurementRow row in rows)
                {
                    if (i >= row_count)
                    {
                        break;
                    }

                    // PrimaryKey setzen
                    row.ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;

                    row.Write(new BinaryWriter(fs));
                    // TableHeader aktualiseren   
                    header.WritePosition += HyDatLogMesurementRow.Length;
                    header.Count++;

                    i++;
                }

                fs.Flush();
                fs.Close();
            };
            this.WriteHeader(header);
        }

        /// <summary>
        /// Turns logger measurements into rows of one record and writes them as a single block. The
        /// header is then updated and one index run is extended or created. Each item must be a
        /// HyDatLogMeasurement, or the cast throws InvalidCastException partway through, after
        /// earlier rows were written but before the header records them.
        /// </summary>
        public void Insert(ulong recordID, uint interval, DataLoggerMeasurement[] measurements)
        {
            long firstWriteAddress = 0;
            long firstRowLength = HyDatLogMesurementRow.Length;

            this.IsInitializeValidation();

            // Returns without effect for null or empty input, but only after the initialization
            // check.
            if (measurements == null || measurements.Length == 0) { return; }

            // TableHeader einlesen
            TableHeader header = this.ReadHeader();

            // Platzt im der Datenqulle prüfen
            if (header.WritePosition + ((10 + measurements.Length) * HyDatLogMesurementRow.Length) >= header.Size)
            {
                // Headroom here is ten rows plus one per measurement, but growth is still a single
                // DefaultEnlargeSize step.
                this.EnlargeDataSource();

                header = this.ReadHeader();
            }
            // One row object is reused for every measurement, and each field is overwritten before
            // each Write.
            HyDatLogMesurementRow row = new HyDatLogMesurementRow();
            row.RecordID = recordID;

            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                fs.Seek(header.WritePosition, SeekOrigin.Begin);

                for (int i = 0; i < measurements.Length; i++)
                {
                    // Stamp values go through TELTAVIODateTime.ConvertToDateTime before the
                    // sub-1000 correction below.
                    HyDatLogMeasurement hm = (HyDatLogMeasurement)measurements[i];

                    row.ID = header.NextPrimaryKey;
                    row.Number = hm.Number;
                    row.Stamp = TELTAVIODateTime.ConvertToDateTime(hm.Stamp);
                    row.Preasure = hm.Preasure;
                    row.Flow = hm.Flow;
                    // When interval is not a multiple of 1000, the remainder of Number × interval
                    // below 1000 is added as milliseconds. With interval 250, Number 3 gives 750
                    // and Number 4 gives 0.
                    if (interval % 1000u != 0)
                    {
                        ulong milIntervall = row.Number * interval % 1000ul;
                        row.Stamp = row.Stamp.AddMilliseconds(milIntervall);
                    }
                    row.Write(bw);

                    if (i == 0)
                    {
                        firstWriteAddress = row.Address.Value;
                    }


                    header.NextPrimaryKey++;
                }
                bw.Flush();
                bw.Close();
            }
            // TableHeader aktualiseren
            header.WritePosition += measurements.Length * HyDatLogMesurementRow.Length;
            // Header counters grow by the whole array length at once, matching the rows written in
            // the loop above.
            header.Count += Convert.ToUInt64(measurements.Length);
            this.WriteHeader(header);



            if (this.IndexTable != null)
            {// Index aktualisieren

                IList<MeasurementIndexRow> indexRows = this.IndexTable.Select(recordID);

                bool updateOk = false;
                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    // The run is extended when it ends exactly at the first written row. For
                    // example, a run at 1000 with 3 rows of length 40 is extended by a block
                    // written at 1120.
                    if (indexRow.StartAddress + (indexRow.MeasureCount * firstRowLength) == firstWriteAddress)
                    {
                        indexRow.MeasureCount += measurements.LongLength;

                        this.IndexTable.Update(indexRow);
                        updateOk = true;
                        break;
                    }
                }

                if (!updateOk)
                {// neue Werte in Index einfügen  

                    DataRow dri = this.IndexTable.DataAdapter.SelectOneRecord(recordID);

                    MeasurementIndexRow newIndexRow = new MeasurementIndexRow();
                    newIndexRow.StartAddress = Convert.ToInt64(firstWriteAddress);
                    newIndexRow.RecordID = recordID;
                    newIndexRow.MeasureCount = Convert.ToInt64(measurements.LongLength);
                    newIndexRow.RecordStartTime = Convert.ToDateTime(dri["StartTime"]);

                    this.IndexTable.Insert(newIndexRow);
                }
            }

        }

        /// <summary>
        /// Marks every unmarked row of the record whose Stamp lies outside begin..end as deleted
        /// and rewrites it in place. It returns how many of the record's rows fall inside the
        /// range. Rows of other records and header counters are left as they are.
        /// </summary>
        public ulong DeleteUnselect(ulong recordID, DateTime begin, DateTime end)
        {
            ulong keepDataCount = 0;

            long firstRowPositon = TableHeader.Length;

            List<HyDatLogMesurementRow> list = new List<HyDatLogMesurementRow>();
            long rowLength = HyDatLogMesurementRow.Length;


            this.IsInitializeValidation();
            TableHeader header = this.ReadHeader();

            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader br = new BinaryReader(fs);
                BinaryWriter bw = new BinaryWriter(fs);
                br.BaseStream.Seek(firstRowPositon, SeekOrigin.Begin);

                for (ulong i = 0; i < header.Count; i++)
                {
                    HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                    // Datensatz einlesen
                    long readRowPosition = firstRowPositon + (Convert.ToInt64(header.Count) * rowLength) - (Convert.ToInt64(i + 1) * rowLength);
                    // Rows are visited from last to first. With Count 5, i = 0 reads row 4 and i =
                    // 4 reads row 0.
                    br.BaseStream.Seek(readRowPosition, SeekOrigin.Begin);
                    row.Read(br);

                    if (!row.IsDeleted && row.RecordID == recordID)
                    {
                        if (row.Stamp >= begin && row.Stamp <= end)
                        {
                            keepDataCount++;
                        }
                        else
                        {// Datensatz als gelöscht markieren
                            // The marked row is written back at the address it was read from, and
                            // the same stream is shared by the reader and the writer.
                            row.Delete();
                            bw.BaseStream.Seek(readRowPosition, SeekOrigin.Begin);
                            row.Write(bw);
                        }
                    }
                }
            }

            // Index runs may now count marked rows, so the index is replaced instead of adjusted.
            if (this.IndexTable != null)
            {// Index löschen - beim nächsten "Select"-Aufruf neu erstellen. 
                this.IndexTable.DataAdapter.CreateNewHyDatLogIndex();
            }

            return keepDataCount;
        }

        /// <summary>
        /// Shifts the Stamp of every unmarked row of the record by timeDiff milliseconds, walking
        /// from the last row to the first. A difference of 0 returns true before the initialization
        /// check and without opening the file. NaN returns false.
        /// </summary>
        public bool CorrectTime(ulong recordID, double timeDiff)
        {
            // The zero case returns before IsInitializeValidation, so it succeeds even on an
            // uninitialized table.
            if (timeDiff == 0d) { return true; }
            if (double.IsNaN(timeDiff)) { return false; }


            long firstRowPositon = TableHeader.Length;
            long rowLength = HyDatLogMesurementRow.Length;

            this.IsInitializeValidation();
            TableHeader header = this.ReadHeader();

            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader br = new BinaryReader(fs);
                for (ulong i = 0; i < header.Count; i++)
                {
                    HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                    // Datensatz einlesen
                    br.BaseStream.Seek(firstRowPositon + (Convert.ToInt64(header.Count) * rowLength) - (Convert.ToInt64(i + 1) * rowLength), SeekOrigin.Begin);
                    row.Read(br);
                    // The shift is applied before the record check, so a stamp pushed outside the
                    // DateTime range throws ArgumentOutOfRangeException even on a row that would
                    // not be written. Rows already rewritten keep their new time.
                    row.Stamp = row.Stamp.AddMilliseconds(timeDiff);
                    if (!row.IsDeleted && row.RecordID == recordID)
                    {// Zeitdaten korregieren 
                        BinaryWriter bw = new BinaryWriter(fs);
                        bw.BaseStream.Seek(firstRowPositon + (Convert.ToInt64(header.Count) * rowLength) - (Convert.ToInt64(i + 1) * rowLength), SeekOrigin.Begin);
                        row.Write(bw);
                    }
                }
                fs.Close();
            }
            return true;
        }

        /// <summary>
        /// Removes marked rows by copying the unmarked ones into a temporary file in batches. The
        /// temporary file then becomes Source, and the previous file is kept as Source + ".bak". If
        /// an index is attached, its file is recreated empty.
        /// </summary>
        public void DataReorganization(IProgressState ProgressState)
        {
            // Rows are copied in batches of up to 10000 unmarked rows per SelectRaw call.
            int selectCount = 10000;// maximum reogranzisation count per time
            RowPosition rowPosition = new RowPosition();
            IList<IDataRow> list;
            HyDatLogMesurementTable reorgTable = new HyDatLogMesurementTable();
            string sourceFile = this.Source;
            // The temporary file takes the data file's name with its extension changed to ".tmp".
            // A leftover one is deleted so Initialize creates a fresh file with keys starting at
            // 0.
            string tempFile = Path.ChangeExtension(this.Source, ".tmp");
            string backupFile = this.Source + ".bak";
            reorgTable.Source = tempFile;

            if (File.Exists(reorgTable.Source))
            {
                File.Delete(reorgTable.Source);
            }

            reorgTable.Initialize();

            ulong maxSelectCount = this.SelectRawDataRowCount();
            if (ProgressState != null)
            {
                // The progress maximum is the header row count, which includes marked rows. The
                // final top-up below fills the gap left by skipped rows.
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(maxSelectCount));
            }
            do
            {
                // The shared RowPosition resumes each batch after the rows already examined.
                list = this.SelectRaw(selectCount, rowPosition);
                reorgTable.InsertRaw(list.Cast<HyDatLogMesurementRow>(), list.Count);
                if (ProgressState != null)
                {
                    ProgressState.ActualProgressStep.AddStep(Convert.ToDouble(list.Count));
                }

            } while (list.Count == selectCount);

            // A short batch can only come from reaching the end of the file, so the loop ends
            // there. If the last batch is exactly full, one more empty batch is read, and
            // InsertRaw ignores it.
            if (File.Exists(backupFile))
            {// altes Backup löschen
                File.Delete(backupFile);
            }
            // The original file is moved aside before the copy takes its name. This object keeps
            // its Source path, so later calls open the reorganized file.
            File.Move(sourceFile, backupFile);
            File.Move(tempFile, sourceFile);

            // Row addresses changed, so the index file is deleted and the index is initialized
            // again from scratch.
            if (this.IndexTable != null)
            {
                if (File.Exists(this.IndexTable.Source))
                {
                    File.Delete(this.IndexTable.Source);
                }
                this.IndexTable.Initialize();
            }

            // For example, with 100 rows of which 10 are marked, 90 steps are added during copying
            // and the remaining 10 are added here.
            if (ProgressState != null && ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep)
            {
                ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Only sets the disposed flag and suppresses the finalizer. No file stays open between
        /// calls.
        /// </summary>
        public void Dispose()
        {
            // dem GC bescheid sagen, dass das Object aufgeräumt ist
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool disposed = false;
        /// <summary>
        /// The flag guards against a second disposal, and nothing else is released here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // dispose only once
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
        #endregion

        #region Protected Properties and Methods

        private bool isInitialize;

        /// <summary>
        /// Only Initialize and Deinitialize can change it.
        /// </summary>
        protected bool IsInitialize
        {
            get { return this.isInitialize; }
            private set { this.isInitialize = value; }
        }

        /// <summary>
        /// Called at the start of every public file method except the zero-difference exit of
        /// CorrectTime. It throws InvalidOperationException before Initialize.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize) { throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert."); }
        }

        /// <summary>
        /// Throws a plain Exception naming Source, with (A) when the begin tag differs and (B) when
        /// the end tag differs. The comparison ignores case.
        /// </summary>
        protected virtual void HeaderValidation(TableHeader h)
        {
            if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
            {// Ungültiges Dateiformat
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", this.Source));
            }

            if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
            {// Ungültiges Dateiformat
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", this.Source));
            }
        }

        /// <summary>
        /// Overwrites the first TableHeader.Length bytes of the file. Rows start after that, so
        /// they are not touched.
        /// </summary>
        protected void WriteHeader(TableHeader header)
        {
            IsInitializeValidation();
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Seek auf den Anfang der Datei
                fs.Seek(0, SeekOrigin.Begin);

                header.Write(new BinaryWriter(fs));
                fs.Flush();
                fs.Close();
            }
        }

        /// <summary>
        /// Reads the header from offset 0 and rejects a file whose format tags do not match. Every
        /// scan and insert starts with this, so they all see the latest counters.
        /// </summary>
        protected TableHeader ReadHeader()
        {
            TableHeader header = new TableHeader();

            IsInitializeValidation();
            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
            {
                // Seek auf den Anfang der Datei
                fs.Seek(0, SeekOrigin.Begin);

                header.Read(new BinaryReader(fs));
                fs.Close();
            }
            // Validation runs after the stream is closed, so a failed check leaves no handle open.
            this.HeaderValidation(header);
            return header;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Appends enlargeSize bytes of 0xFF to the end of the file, rewrites both format tags and
        /// adds enlargeSize to header.Size. The whole block is built in memory before writing.
        /// </summary>
        private void EnlargeDataSource(long enlargeSize)
        {
            TableHeader header = this.ReadHeader();

            using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                byte[] emptyArray = new byte[enlargeSize];
                for (int i = 0; i < emptyArray.Length; i++)
                {
                    emptyArray[i] = 255;
                }


                // Writes at the current end of the file, whatever its length, not at header.Size.
                fs.Seek(0, SeekOrigin.End);
                fs.Write(emptyArray, 0, emptyArray.Length);
                fs.Flush();
                fs.Close();
            };


            // The tags are written again so the header stays valid even if they were stored in a
            // different case.
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Size += enlargeSize;

            this.WriteHeader(header);
        }
        /// <summary>
        /// The parameterless form used by the insert methods grows the file by DefaultEnlargeSize,
        /// 10240 bytes.
        /// </summary>
        private void EnlargeDataSource()
        {
            this.EnlargeDataSource(DefaultEnlargeSize);
        }

        /// <summary>
        /// Creates the file with 10240 bytes of 0xFF and writes a fresh header over its start. The
        /// new header has no rows, key 0, the default version, and WritePosition right after the
        /// header.
        /// </summary>
        private void CreateNewDataSource()
        {
            // FileMode.CreateNew throws IOException if the file already exists. Initialize calls
            // this only after File.Exists returned false.
            using (FileStream fs = new FileStream(this.Source, FileMode.CreateNew, FileAccess.Write))
            {
                fs.Seek(0, SeekOrigin.End);
                for (int i = 0; i < DefaultEnlargeSize; i++)
                {
                    fs.WriteByte(255);
                }
                fs.Flush();
                fs.Close();
            }

            TableHeader header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;

            header.Version = TableHeader.DefaultVersion.ToBytes();
            // Size covers the whole file including the header bytes, so the space free for rows is
            // Size − TableHeader.Length.
            header.Size = DefaultEnlargeSize;
            // The first row is written right after the header, the same offset the select methods
            // seek to for row 0.
            header.WritePosition = TableHeader.Length;
            header.NextPrimaryKey = 0;
            header.Count = 0;


            this.WriteHeader(header);
        }

        #endregion
    }
}
