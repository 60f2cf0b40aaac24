/*
 * Stores HyDatLogV2 measurement rows in one flat binary file: a TableHeader at offset 0 followed
 * by fixed-length rows, with the unused tail filled with 0xFF bytes. Every read or write opens its
 * own FileStream and reloads the header through ReadHeader, so the header's Count, WritePosition,
 * Size and NextPrimaryKey are the only state shared between calls. Source must be set and
 * Initialize called before any other member, since ReadHeader and WriteHeader both check
 * IsInitialize. When an IndexTable is attached, inserts keep its per-record segments (start
 * address plus row count) up to date and lookups jump straight to those segments; without one,
 * every query scans all Count rows from the start of the row area.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PELBEZA.ProgressInterface;
using TELTAVIO.Devices;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Datenbankschnittstelle für die Tabelle der HyDatLogV2-Messwerte.
    /// </summary>
    public class HyDatLogV2MesurementTable : IDisposable, IMeasurementDataTable, IDataTable
    {
        /// <summary>
        /// Both format tags are checked case-insensitively on every header read by
        /// HeaderValidation, and are written back whenever the file is created or enlarged.
        /// </summary>
        private const string FormatTagBegin = "TELTAVIO-HDL"; //! Tag für das Quellenformat ab V2.0.0.0 (HyDatLogV2Messurement).
        private const string FormatTagEnd = "MEVT"; //! Tag für das Quellenformat ab V2.0.0.0 (HyDatLogV2Messurement).
        /// <summary>
        /// Serves both as the initial size of a new file and as the fixed amount of bytes added
        /// each time an insert finds too little room left.
        /// </summary>
        private const long DefaultEnlargeSize = 10240L; //! 10 kB

        /// <summary>
        /// File path of the table; it is empty until a caller assigns it, and Initialize refuses to
        /// run while it is empty.
        /// </summary>
        private string pSource = string.Empty;
        private TableVersion pVersion = null;
        /// <summary>
        /// When null, all record lookups fall back to a full file scan; when set, inserts extend or
        /// add its segments and selects read only the segments it returns.
        /// </summary>
        private MeasurementIndex indexTable;

        #region Konstruktoren und Destruktoren
        /// <summary>
        /// Leaves the table uninitialized with the default version; a caller has to assign Source
        /// and then call Initialize before using any other member.
        /// </summary>
        public HyDatLogV2MesurementTable()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
            IndexTable = null;
        }

        /// <summary>
        /// Calls Dispose(false), which only sets the disposed flag, because the class keeps no file
        /// handle open between method calls.
        /// </summary>
        ~HyDatLogV2MesurementTable()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Gibt die Datenquelle der Messwert-Tabelle
        /// </summary>
        public string Source
        {
            get { return pSource; }
            set { pSource = value; }
        }

        /// <summary>
        /// Gibt die Version der Messwert-Tabelle
        /// </summary>
        public TableVersion Version
        {
            get { return pVersion; }
        }

        /// <summary>
        /// Gibt die Länge einer Zeile in Bytes an.
        /// </summary>
        public int RowLength
        {
            // Mirrors the static row length so that callers holding the table through its
            // interface can compute row offsets.
            get { return HyDatLogV2MesurementRow.Length; }
        }

        /// <summary>
        /// Gibt die Indextabelle an.
        /// </summary>
        public MeasurementIndex IndexTable
        {
            get { return indexTable; }
            set { indexTable = value; }
        }

        /// <summary>
        /// Initialisieren
        /// </summary>
        /// <returns>Gibt true, wenn die Quelle schon existierte, sonst false.</returns>
        public bool Initialize()
        {
            // Either creates a fresh file or reads the existing header; the return value tells the
            // caller which case happened. A second call without Deinitialize throws.
            TableHeader header;

            if (string.IsNullOrEmpty(Source))
            {
                throw new System.InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            }
            else if (IsInitialize)
            {
                throw new System.InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            }

            // The flag is set before the file is touched because CreateNewDataSource and
            // ReadHeader go through WriteHeader and ReadHeader, which throw unless IsInitialize is
            // true. If ReadHeader then throws on a bad format, the flag stays set.
            IsInitialize = true;

            if (!File.Exists(Source))
            {
                // A missing file is created with a default header and an empty row area, so the
                // method reports false and Version keeps TableHeader.DefaultVersion.
                CreateNewDataSource();
                return false;
            }
            else
            {
                header = ReadHeader();
                // The four version bytes stored in the header are copied in order into the four
                // parts of the TableVersion.
                pVersion = new TableVersion(header.Version[0], header.Version[1], header.Version[2], header.Version[3]);
                return true;
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn die Tabelle nicht mehr in Benutzung ist.
        /// </summary>
        public void Deinitialize()
        {
            // Only resets the in-memory state; the file and the header are left as they are, and
            // Initialize may be called again afterwards.
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Vergrößert den Speicherbereich, so dass count Zeilen eingefügt werden können.
        /// </summary>
        /// <param name="count">Anzahl der einzufügenden Zeilen.</param>
        public void EnlargeMemory(long count)
        {
            // Converts a row count into bytes, so that 5 rows add 5 times the row length of 0xFF
            // bytes to the end of the file and to the header Size.
            long enlargeSize = count * HyDatLogV2MesurementRow.Length;
            EnlargeDataSource(enlargeSize);
        }

        /// <summary>
        /// Pages through the physical rows starting at the position held in currentPosition and
        /// returns up to maximumCount rows that are not deleted. Because the position is advanced
        /// for every row read, a following call with the same RowPosition continues right after the
        /// last row read.
        /// </summary>
        public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
        {
            List<IDataRow> rows = new List<IDataRow>();
            // Rows begin directly after the header, so the row at physical index k lies at
            // TableHeader.Length plus k times RowLength.
            long msg_offset = TableHeader.Length;
            long msg_length = RowLength;
            
            IsInitializeValidation();
            var header = ReadHeader();
            using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader brSource = new BinaryReader(fsSource);
                long curpos = 0;
                if (currentPosition != null)
                {
                    curpos = currentPosition.TotalIndex;
                }

                // With a null position the read starts at row 0, and in that case every call
                // returns the same first page.
                brSource.BaseStream.Seek(msg_offset + curpos * msg_length, SeekOrigin.Begin); //! Position
                long num = curpos;

                // The count limit applies only to rows that are returned, so deleted rows are
                // skipped without using up the page. A page shorter than maximumCount therefore
                // means the loop reached header.Count.
                while ((num < (long)header.Count) && (rows.Count < maximumCount))
                {
                    HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                    row.Read(brSource);

                    if (!row.IsDeleted)
                    {
                        rows.Add(row);
                    }

                    // Deleted rows also advance the position, which keeps TotalIndex equal to the
                    // physical row index rather than the number of rows returned.
                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                    num++;
                }

                fsSource.Close();
            }
            // The caller receives a read-only wrapper and cannot add rows to the list.
            return rows.AsReadOnly();
        }

        /// <summary>
        /// Works like the paging SelectRaw but returns only rows whose RecordID matches. The
        /// position still advances for every row read, including rows of other records and deleted
        /// ones.
        /// </summary>
        public IList<IMeasurementDataRow> SelectRaw(ulong RecordID, uint maxCount, RowPosition currentPosition)
        {
            List<IMeasurementDataRow> rows = new List<IMeasurementDataRow>();
            long msg_offset = TableHeader.Length;
            long msg_length = RowLength;

            IsInitializeValidation();
            var header = ReadHeader();
            using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader brSource = new BinaryReader(fsSource);
                long num = 0;
                long totalCount = (long)header.Count;
                long curpos = 0;
                if (currentPosition != null)
                {
                    curpos = currentPosition.TotalIndex;
                }

                brSource.BaseStream.Seek(msg_offset + curpos * msg_length, SeekOrigin.Begin); //! Position
                num = curpos;

                // maxCount is unsigned, and a value of 0 returns an empty list without reading any
                // rows.
                while ((num < totalCount) && (rows.Count < maxCount))
                {
                    HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                    row.Read(brSource);

                    if (!row.IsDeleted && row.RecordID == RecordID)
                    {
                        rows.Add(row);
                    }

                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                    num++;
                }

                fsSource.Close();
            }
            return rows.AsReadOnly();
        }

        /// <summary>
        /// Returns the header Count, which counts every written row, including rows later marked as
        /// deleted.
        /// </summary>
        public ulong SelectRawDataRowCount()
        {
            IsInitializeValidation();
            TableHeader header = ReadHeader();
            return header.Count;
        }

        /// <summary>
        /// Prüft, welche Messgrößen die Aufzeichnung hat.
        /// Aus Performancegründen wird abgebrochen, sobald ein Preasure- und Flow-Wert vorhanden ist.
        /// </summary>
        /// <param name="recordID">Aufzeichnungs-ID</param>
        /// <param name="hasPreasure">Wert ist bei Rückgabe true, wenn die Aufzeichnung Druckwerte besitzt, sonst false.</param>
        /// <param name="hasFlow">Wert ist bei Rückgabe true, wenn die Aufzeichnung Flusswerte besitzt, sonst false.</param>
        /// <param name="hasTurbidity">Wert ist bei Rückgabe true, wenn die Aufzeichnung Trübungswerte besitzt, sonst false.</param>
        /// <param name="hasConductivity">Wert ist bei Rückgabe true, wenn die Aufzeichnung Leitfähigkeitswerte besitzt, sonst false.</param>
        public void HasMeasurements(ulong recordID, out bool hasPreasure, out bool hasFlow, out bool hasTurbidity, out bool hasConductivity)
        {
            // All four flags start as false, so a record with no matching rows reports none of the
            // measured quantities.
            hasPreasure = false;
            hasFlow = false;
            hasTurbidity = false;
            hasConductivity = false;

            IsInitializeValidation();
            // Without an index the whole file is scanned, and only non-deleted rows of the
            // requested record set flags.
            if (IndexTable == null)
            {
                long msg_offset = TableHeader.Length;
                TableHeader header = ReadHeader();
                using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader brSource = new BinaryReader(fsSource);
                    brSource.BaseStream.Seek(msg_offset, SeekOrigin.Begin); //! Position
                    ulong num = 0;

                    while (num < header.Count)
                    {
                        HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                        row.Read(brSource);

                        if (!row.IsDeleted && row.RecordID == recordID)
                        {
                            if (row.Preasure != null)
                            {
                                hasPreasure = true;
                            }

                            if (row.Flow != null)
                            {
                                hasFlow = true;
                            }

                            if (row.Turbidity != null)
                            {
                                hasTurbidity = true;
                            }

                            if (row.Conductivity != null)
                            {
                                hasConductivity = true;
                            }
                        }

                        // Stops the scan as soon as both pressure and flow are found. Turbidity
                        // and conductivity are then reported only if a row seen before that point
                        // had them.
                        if (hasPreasure && hasFlow)
                        {
                            break;
                        }
                        num++;
                    }
                }
            }
            else
            {
                // With an index the method seeks to each segment start of the record and reads the
                // row there. It stops after the first such row that is not deleted, so the flags
                // describe that single row.
                IList<MeasurementIndexRow> rows = IndexTable.Select(recordID);
                using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader brSource = new BinaryReader(fsSource);
                    foreach (MeasurementIndexRow indexRow in rows)
                    {
                        HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                        brSource.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        row.Read(brSource);

                        if (!row.IsDeleted)
                        {
                            if (row.Preasure != null)
                            {
                                hasPreasure = true;
                            }

                            if (row.Flow != null)
                            {
                                hasFlow = true;
                            }

                            if (row.Turbidity != null)
                            {
                                hasTurbidity = true;
                            }

                            if (row.Conductivity != null)
                            {
                                hasConductivity = true;
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wählt alle Zeilen aus der Messwert-Tabelle, welche die RecordID haben. 
        /// </summary>
        /// <param name="RecordID">RecordID</param>
        /// <param name="offset">Versatz an markierten Zeilen.</param>
        /// <param name="maxCount">Maximale Anzahl der zurück zu gebenden Datensätze</param>
        /// <returns>Die Messwert-Tabelle</returns>
        public IList<HyDatLogV2MesurementRow> Select(ulong RecordID, ulong offset, int maxCount)
        {
            // Returns the matching rows of one record after skipping the first offset matches, at
            // most maxCount of them, sorted with the row number comparer.
            List<HyDatLogV2MesurementRow> rows = new List<HyDatLogV2MesurementRow>();

            if (IndexTable == null)
            {
                long msg_offset = TableHeader.Length;
                long msg_length = PreDatLogMesurementRow.Length;
                ulong totalCounter = 0;

                IsInitializeValidation();
                var header = ReadHeader();
                using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader brSource = new BinaryReader(fsSource);
                    brSource.BaseStream.Seek(msg_offset, SeekOrigin.Begin); //! Position
                    ulong num = 0;

                    // In this branch maxCount is used up as rows are added, and a maxCount of 0 or
                    // less returns an empty list.
                    while ((num < header.Count) && (maxCount > 0))
                    {
                        HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                        row.Read(brSource);

                        if (!row.IsDeleted && row.RecordID == RecordID)
                        {
                            // offset counts matching rows rather than physical rows. With offset
                            // 2, the first two non-deleted rows of the record are skipped and the
                            // third is the first one returned.
                            if (totalCounter >= offset)
                            {
                                rows.Add(row);
                                --maxCount;
                            }

                            ++totalCounter;
                        }
                        num++;
                    }
                }
            }
            else
            {
                // counter carries the number of matching rows across all segments, so the offset
                // applies to the record as a whole and not to each segment.
                uint counter = 0;
                long measurecounter = 0;
                IList<MeasurementIndexRow> indexRows = IndexTable.Select(RecordID);
                using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader brSource = new BinaryReader(fsSource);
                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        brSource.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        measurecounter = 0;

                        // Reads at most MeasureCount consecutive rows from the segment start and
                        // stops early once enough rows have been collected.
                        while ((rows.Count < maxCount) && (measurecounter < indexRow.MeasureCount))
                        {
                            HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                            measurecounter++;
                            row.Read(brSource);

                            if (!row.IsDeleted && row.RecordID == RecordID)
                            {
                                if (counter >= offset)
                                {
                                    rows.Add(row);
                                }

                                ++counter;
                            }
                        }

                        // Leaves the segment loop as soon as the result is full, so later segments
                        // are never opened.
                        if (rows.Count >= maxCount)
                        {
                            break;
                        }
                    }
                }
            }

            // Segment order and file order need not follow the row numbers, so the result is
            // sorted before it is returned.
            rows.Sort(new HyDatLogV2MeasurementRowNumberComparer());
            return rows;
        }

        /// <summary>
        /// Wählt alle Zeilen aus der Messwert-Tabelle, welche die RecordID haben. 
        /// </summary>
        /// <param name="RecordID">RecordID</param>
        /// <returns>Die Messwert-Tabelle</returns>
        public IList<HyDatLogV2MesurementRow> Select(ulong RecordID, DateTime startTime, DateTime stopTime, uint recordInterval, uint filterInterval)
        {
            // Collects the rows of one record stamped within startTime to stopTime and then thins
            // them from the record interval to the filter interval. When both intervals are equal,
            // all rows in range are kept.
            List<HyDatLogV2MesurementRow> rows = new List<HyDatLogV2MesurementRow>();

            IsInitializeValidation();
            if (IndexTable == null)
            {
                long msg_offset = TableHeader.Length;
                long msg_length = HyDatLogV2MesurementRow.Length;

                var header = ReadHeader();
               
                using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader brSource = new BinaryReader(fsSource);
                    brSource.BaseStream.Seek(msg_offset, SeekOrigin.Begin); //! Position
                    ulong num = 0;

                    while (num < header.Count)
                    {
                        HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();

                        row.Read(brSource);

                        if (!row.IsDeleted && row.RecordID == RecordID)
                        {
                            // Both ends of the range are inclusive, so rows stamped exactly at
                            // startTime or stopTime are included.
                            if ((row.Stamp >= startTime) && (row.Stamp <= stopTime))
                            {
                                rows.Add(row);
                            }
                        }

                        num++;
                    }
                }
            }
            else
            {
                long measurecounter = 0;
                // Reads every row of every segment of the record; rows are still checked for
                // deletion and RecordID because the segment contents come from the file.
                IList<MeasurementIndexRow> indexRows = IndexTable.Select(RecordID);
                using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader brSource = new BinaryReader(fsSource);
                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        brSource.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        measurecounter = 0;

                        while (measurecounter < indexRow.MeasureCount)
                        {
                            HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                            measurecounter++;
                            row.Read(brSource);

                            if (!row.IsDeleted && row.RecordID == RecordID)
                            {
                                if ((row.Stamp >= startTime) && (row.Stamp <= stopTime))
                                {
                                    rows.Add(row);
                                }
                            }
                        }
                    }
                }
            }

            // The rows are sorted before thinning so that the kept rows are evenly spaced by row
            // number rather than by file position.
            rows.Sort(new HyDatLogV2MeasurementRowNumberComparer());

            if (recordInterval != filterInterval)
            {
                // Thinning keeps every n-th row, where n = floor(filterInterval / recordInterval).
                // For example, a 60 s filter over a 10 s record keeps every 6th row. If
                // filterInterval is smaller than recordInterval, n is 0 and every row is kept.
                // A recordInterval of 0 gives a non-finite quotient, which Convert rejects.
                int filterCounter = System.Convert.ToInt32(Math.Floor(System.Convert.ToDouble(filterInterval) / System.Convert.ToDouble(recordInterval)));
                List<HyDatLogV2MesurementRow> filtered = new List<HyDatLogV2MesurementRow>();
                // Trace with filterCounter 3: the first row is kept and filter becomes 3, then
                // drops to 2, 1 and 0 over the next rows, so rows 0, 3, 6 and so on are kept. With
                // filterCounter 0 or 1, every row is kept.
                int filter = 0;
                foreach (HyDatLogV2MesurementRow temp in rows)
                {
                    if (filter <= 0)
                    {
                        filtered.Add(temp);
                        filter = filterCounter;
                    }

                    --filter;
                }

                rows.Clear();
                rows = filtered;
            }

            // The thinned list keeps the sorted order, so this second sort leaves the result
            // unchanged.
            rows.Sort(new HyDatLogV2MeasurementRowNumberComparer());
            return rows;
        }

        /// <summary>
        /// Gibt die Anzahl der Referenzen zurück, die die Tabelle hat.
        /// </summary>
        /// <param name="RecordID">RecordID</param>
        /// <returns>Anzahl der Referenzen.</returns>
        public ulong SelectCount(ulong RecordID)
        {
            // Counts the rows of one record, either by scanning the file or by adding up the
            // segment counts from the index.
            ulong rows = 0;

            IsInitializeValidation();
            if (IndexTable == null)
            {
                long msg_offset = TableHeader.Length;

                // lowOffsetRows is never filled; the count is kept in rows alone.
                List<HyDatLogV2MesurementRow> lowOffsetRows = new List<HyDatLogV2MesurementRow>();
                
                var header = ReadHeader();
                using (FileStream fsSource = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader brSource = new BinaryReader(fsSource);
                    brSource.BaseStream.Seek(msg_offset, SeekOrigin.Begin); //! Position
                    ulong num = 0;

                    while (num < header.Count)
                    {
                        HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();
                        row.Read(brSource);

                        if (!row.IsDeleted && row.RecordID == RecordID)
                        {
                            rows++;
                        }

                        num++;
                    }
                }
            }
            else
            {
                // The index branch does not open the data file: it trusts MeasureCount and does
                // not look at deletion flags, so it returns whatever the segments hold.
                IList<MeasurementIndexRow> indexRows = IndexTable.Select(RecordID);
                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    rows += Convert.ToUInt64(indexRow.MeasureCount);
                }
            }

            return rows;
        }

        /// <summary>
        /// Fügt eine Zeile an die Messwert-Tabelle an.
        /// </summary>
        /// <param name="row">Zeile</param>
        /// <returns>Ergänzte Zeile</returns>
        public HyDatLogV2MesurementRow Insert(HyDatLogV2MesurementRow row)
        {
            // Appends one row at WritePosition, assigns it the next primary key, updates the
            // header and then extends or creates the record's index segment.
            IsInitializeValidation();
            var header = ReadHeader();

            // The ID is taken from the header before any enlargement, and the later enlargement
            // only adds bytes, so the key assigned here is the one that is stored.
            row.ID = header.NextPrimaryKey;

            // Keeps a reserve of four row lengths: when less room is left, the file grows by
            // DefaultEnlargeSize and the header is reloaded so that the new Size is used.
            if ((header.WritePosition + 4 * HyDatLogV2MesurementRow.Length) >= header.Size)
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            using (FileStream fsTarget = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Rows are always appended at WritePosition and never written into the 0xFF area
                // beyond it, so the rows on disk stay contiguous.
                fsTarget.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(fsTarget));
                fsTarget.Flush();
                fsTarget.Close();
            }

            // The header fields are advanced only after the row has been written and flushed, and
            // WriteHeader then saves them in one step.
            header.NextPrimaryKey++;
            header.WritePosition += HyDatLogV2MesurementRow.Length;
            header.Count += 1;

            WriteHeader(header);

            // The address used for the index is taken from row.Address after Write.
            if (IndexTable != null)
            {
                IList<MeasurementIndexRow> rows = IndexTable.Select(row.RecordID);
                bool UpdateOnly = false;
                foreach (MeasurementIndexRow temp in rows)
                {
                    // A segment is extended when the new row starts exactly at its end. For
                    // example, a segment starting at 1000 with 3 rows of length L ends at 1000 +
                    // 3L, so a row written there raises the count to 4.
                    if (((temp.StartAddress + (temp.MeasureCount * row.RowLength)) == row.Address.Value))
                    {
                        temp.MeasureCount++;
                        IndexTable.Update(temp);
                        UpdateOnly = true;
                        break;
                    }
                }

                if (!UpdateOnly)
                {
                    // A new segment is started, and its RecordStartTime is copied from the
                    // StartTime column of the record's row in the database.
                    DataRow dbrow = IndexTable.DataAdapter.SelectOneRecord(row.RecordID);

                    MeasurementIndexRow newIndex = new MeasurementIndexRow();
                    newIndex.StartAddress = row.Address.Value;
                    newIndex.RecordID = row.RecordID;
                    newIndex.MeasureCount = 1;
                    newIndex.RecordStartTime = (DateTime)dbrow["StartTime"];
                    IndexTable.Insert(newIndex);
                }
            }

            return row;
        }

        /// <summary>
        /// Fügt Zeilen an die Messwert-Tabelle an.
        /// </summary>
        /// <param name="rows">Zeilen</param>
        /// <param name="row_count">Anzahl der Zeilen aus dem Array.</param>
        public void Insert(IEnumerable<HyDatLogV2MesurementRow> rows, int row_count)
        {
            // Writes up to row_count rows of one record in a single pass, then extends or adds one
            // index segment for the whole block.
            if ((rows == null) || (row_count == 0))
            {
                return;
            }

            IsInitializeValidation();
            var header = ReadHeader();

            long first_address = 0;
            long row_length = HyDatLogV2MesurementRow.Length;

            // First on an empty sequence throws InvalidOperationException, so rows must hold at
            // least one element whenever row_count is not 0.
            ulong recordID = rows.First().RecordID;
            int i = 0;
            // All RecordIDs are checked before anything is written, so a mixed batch throws and
            // leaves the file and header untouched.
            foreach (var temp in rows)
            {
                if (i >= row_count)
                {
                    break;
                }

                if (temp.RecordID != recordID)
                {
                    throw new InvalidOperationException("Die Datensätze müssen die gleiche RecordID haben.");
                }

                ++i;
            }

            // Room is checked only for four rows, and the file grows by DefaultEnlargeSize at most
            // once per call.
            if ((header.WritePosition + 4 * HyDatLogV2MesurementRow.Length) >= header.Size)
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            using (FileStream fsTarget = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fsTarget.Seek(header.WritePosition, SeekOrigin.Begin);
                i = 0;
                foreach (var temp in rows)
                {
                    if (i >= row_count)
                    {
                        break;
                    }

                    // Each row gets the next key in sequence. With NextPrimaryKey 100 and three
                    // rows, the IDs are 100, 101 and 102, and the header then holds 103.
                    temp.ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;
                    temp.Write(new BinaryWriter(fsTarget));

                    header.WritePosition += HyDatLogV2MesurementRow.Length;
                    header.Count += 1;
                    // Only the address of the first row is kept, because the index describes the
                    // block as one contiguous run starting there.
                    if (i == 0)
                    {
                        first_address = temp.Address.Value;
                    }

                    ++i;
                }

                fsTarget.Flush();
                fsTarget.Close();
            }

            // The header is written once after the whole batch, so Count and WritePosition grow by
            // the number of rows actually written.
            WriteHeader(header);

            if (IndexTable != null)
            {
                IList<MeasurementIndexRow> foundIndex = IndexTable.Select(recordID);
                bool UpdateOnly = false;
                foreach (MeasurementIndexRow temp in foundIndex)
                {
                    // The block joins an existing segment only if it starts exactly where that
                    // segment ends; otherwise it becomes a new segment of row_count rows.
                    if (((temp.StartAddress + (temp.MeasureCount * row_length)) == first_address))
                    {
                        temp.MeasureCount += row_count;
                        IndexTable.Update(temp);
                        UpdateOnly = true;
                        break;
                    }
                }

                if (!UpdateOnly)
                {
                    DataRow dbrow = IndexTable.DataAdapter.SelectOneRecord(recordID);

                    MeasurementIndexRow newIndex = new MeasurementIndexRow();
                    newIndex.StartAddress = first_address;
                    newIndex.RecordID = recordID;
                    newIndex.MeasureCount = row_count;
                    newIndex.RecordStartTime = (DateTime)dbrow["StartTime"];
                    IndexTable.Insert(newIndex);
                }
            }
        }

        /// <summary>
        /// Fügt Zeilen an die Messwert-Tabelle an.
        /// </summary>
        /// <param name="rows">Zeilen</param>
        /// <param name="row_count">Anzahl der Zeilen aus dem Array.</param>
        private void InsertRaw(IEnumerable<HyDatLogV2MesurementRow> rows, int row_count)
        {
            // Same write path as the bulk Insert but without the RecordID check and without
            // updating the index. DataReorganization uses it and rebuilds the index itself
            // afterwards.
            if ((rows == null) || (row_count == 0))
            {
                return;
            }

            IsInitializeValidation();
            var header = ReadHeader();

            long first_address = 0;
            long row_length = HyDatLogV2MesurementRow.Length;

            // An empty block returns at the top, so the last, empty page of a reorganization adds
            // nothing.
            if ((header.WritePosition + 4 * HyDatLogV2MesurementRow.Length) >= header.Size)
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            using (FileStream fsTarget = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fsTarget.Seek(header.WritePosition, SeekOrigin.Begin);
                int i = 0;
                foreach (var temp in rows)
                {
                    if (i >= row_count)
                    {
                        break;
                    }

                    temp.ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;
                    temp.Write(new BinaryWriter(fsTarget));

                    header.WritePosition += HyDatLogV2MesurementRow.Length;
                    header.Count += 1;
                    if (i == 0)
                    {
                        first_address = temp.Address.Value;
                    }

                    ++i;
                }

                fsTarget.Flush();
                fsTarget.Close();
            }

            WriteHeader(header);
        }

        /// <summary>
        /// Fügt ein Array in die Tabelle an.
        /// </summary>
        /// <param name="recordID">RecordID der Aufzeichnung</param>
        /// <param name="measurements">Array der Messwerte</param>
        /// <param name="interval">Intervall in Millisekunden</param>
        public void Insert(ulong recordID, uint interval, DataLoggerMeasurement[] measurements)
        {
            // Converts device measurements of one record into rows and appends them all in one
            // pass, adjusting sub-second time stamps from the interval in milliseconds.
            IsInitializeValidation();

            if ((measurements == null) || (measurements.Length == 0))
            {
                return;
            }

            TableHeader header;

            HyDatLogV2MesurementRow row;

            long first_address = 0;
            long row_length = HyDatLogV2MesurementRow.Length;

            header = ReadHeader();

            // The reserve here is 10 rows plus one per measurement, but the file still grows by a
            // single DefaultEnlargeSize block per call.
            if ((header.WritePosition + (10 + measurements.Length) * HyDatLogV2MesurementRow.Length) >= header.Size)
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            // One row object is reused for every measurement, and only the fields set in the
            // matching branch are overwritten on each pass.
            row = new HyDatLogV2MesurementRow();
            row.RecordID = recordID;
            using (FileStream fsTarget = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryWriter msg_write = new BinaryWriter(fsTarget);

                fsTarget.Seek(header.WritePosition, SeekOrigin.Begin);
                for (int i = 0; i < measurements.Length; i++)
                {
                    // HyDatLogV2Measurement supplies all four quantities, while
                    // HyDatLogMeasurement supplies only pressure and flow.
                    if (measurements[i] is HyDatLogV2Measurement)
                    {
                        HyDatLogV2Measurement subTemp = (HyDatLogV2Measurement)measurements[i];
                       
                        row.ID = header.NextPrimaryKey;
                        row.Number = subTemp.Number;
                        row.Stamp = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(subTemp.Stamp);
                        row.Preasure = subTemp.Preasure;
                        row.Flow = subTemp.Flow;
                        row.Turbidity = subTemp.Turbidity;
                        row.Conductivity = subTemp.Conductivity;
                    }
                    else if (measurements[i] is HyDatLogMeasurement)
                    {
                        HyDatLogMeasurement subMeasurement = (HyDatLogMeasurement)measurements[i];
                        row.ID = header.NextPrimaryKey;
                        row.Number = subMeasurement.Number;
                        row.Stamp = TELTAVIO.Devices.TELTAVIODateTime.ConvertToDateTime(subMeasurement.Stamp);
                        row.Preasure = subMeasurement.Preasure;
                        row.Flow = subMeasurement.Flow;
                    }

                    // Whole-second intervals need no correction. With an interval of 500 ms, row
                    // number 3 gives (3 × 500) mod 1000 = 500, so 500 ms are added, while row
                    // number 2 gives 0 and its stamp is unchanged.
                    if ((interval % 1000) != 0)
                    {
                        ulong id = (row.Number * interval) % 1000;
                        row.Stamp = row.Stamp.AddMilliseconds(id);
                    }
                    row.Write(msg_write);

                    if (i == 0)
                    {
                        // The first row's address marks the start of the block for the index
                        // segment logic below.
                        first_address = row.Address.Value;
                    }

                    header.NextPrimaryKey++;
                }

               
                msg_write.Flush();
                msg_write.Close();
            }

            // WritePosition and Count are advanced by the array length after the loop, rather than
            // per row as in the other insert methods.
            header.WritePosition += (measurements.Length * HyDatLogV2MesurementRow.Length);
            header.Count = Convert.ToUInt64(header.Count + (ulong)measurements.Length);
            WriteHeader(header);

            if (IndexTable != null)
            {
                IList<MeasurementIndexRow> rows = IndexTable.Select(recordID);
                bool UpdateOnly = false;
                foreach (MeasurementIndexRow temp in rows)
                {
                    // As in the other inserts, an existing segment is extended only when the new
                    // block starts exactly at its end; otherwise a segment of measurements.Length
                    // rows is added.
                    if (((temp.StartAddress + (temp.MeasureCount * row_length)) == first_address))
                    {
                        temp.MeasureCount += measurements.LongLength;
                        IndexTable.Update(temp);
                        UpdateOnly = true;
                        break;
                    }
                }

                if (!UpdateOnly)
                {
                    DataRow dbrow = IndexTable.DataAdapter.SelectOneRecord(recordID);

                    MeasurementIndexRow newIndex = new MeasurementIndexRow();
                    newIndex.StartAddress = first_address;
                    newIndex.RecordID = recordID;
                    newIndex.MeasureCount = measurements.LongLength;
                    newIndex.RecordStartTime = (DateTime)dbrow["StartTime"];
                    IndexTable.Insert(newIndex);
                }
            }
        }

        /// <summary>
        /// Verwirft die nicht ausgewählten Daten im angegebenen Zeitbereich.
        /// </summary>
        /// <param name="recordID">RecordID</param>
        /// <param name="begin">Startzeitpunkt (inklusiv)</param>
        /// <param name="end">Endzeitpunkt (inklusiv)</param>
        /// <returns>Anzahl der gelöschten Datensätze</returns>
        public ulong DeleteUnselect(ulong recordID, DateTime begin, DateTime end)
        {
            // Within one record, keeps the rows stamped inside begin to end and marks every other
            // non-deleted row of that record as deleted in place. The returned value is the number
            // of rows inside the range.
            ulong selectCount = 0;
            TableHeader header;
            long msg_offset = TableHeader.Length;
            long position;
            List<HyDatLogV2MesurementRow> rows = new List<HyDatLogV2MesurementRow>();
            long row_length = HyDatLogV2MesurementRow.Length;
            HyDatLogV2MesurementRow row;
            IsInitializeValidation();
            header = ReadHeader();
            using (FileStream fsTarget = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader brTarget = new BinaryReader(fsTarget);
                BinaryWriter bwTarget = new BinaryWriter(fsTarget);
                brTarget.BaseStream.Seek(msg_offset, SeekOrigin.Begin); //! Position
                ulong num = 0;

                while (num < header.Count)
                {
                    row = new HyDatLogV2MesurementRow();

                    // Rows are visited from last to first. For num 0 the position is offset +
                    // (Count − 1)·L, the last row, and for num = Count − 1 it is offset, the first
                    // row.
                    position = msg_offset + ((long)header.Count * row_length) - (((long)num + 1) * row_length);
                    brTarget.BaseStream.Seek(position, SeekOrigin.Begin);
                    row.Read(brTarget);
                    // Both range limits are inclusive, as in the time-range Select.
                    bool test = (row.Stamp >= begin) && (row.Stamp <= end);
                    bool test1 = !row.IsDeleted && row.RecordID == recordID;
                    if (test1)
                    {
                        if (test)
                        {
                            selectCount++;
                        }
                        else
                        {
                            // Deletion only sets the row's deleted state and rewrites the row at
                            // the same position; the file size, Count and WritePosition do not
                            // change.
                            row.Delete();
                            bwTarget.BaseStream.Seek(position, SeekOrigin.Begin);
                            row.Write(bwTarget);
                        }
                    }

                    num++;
                }
            }

            if (IndexTable != null)
            {
                // Row deletions change the segments, so the index is rebuilt through the data
                // adapter rather than patched segment by segment.
                IndexTable.DataAdapter.CreateNewHyDatLogIndex();
            }

            return selectCount;
        }

        /// <summary>
        /// Shifts the stamp of every non-deleted row of one record by timeDiff milliseconds,
        /// rewriting each row in place from the last row to the first.
        /// </summary>
        public bool CorrectTime(ulong recordID, double timeDiff)
        {
            TableHeader header;
            long msg_offset = TableHeader.Length;
            long row_length = HyDatLogV2MesurementRow.Length;
            // A zero shift returns true at once, without checking initialization or opening the
            // file.
            if (timeDiff == 0)
            {
                return true;
            }

            // NaN is rejected with false before the file is opened, so no row is changed.
            if (double.IsNaN(timeDiff))
            {
                return false;
            }

            IsInitializeValidation();
            header = ReadHeader();
            using (FileStream fsTarget = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader brTarget = new BinaryReader(fsTarget);

                ulong num = 0;

                while (num < header.Count)
                {
                    HyDatLogV2MesurementRow row = new HyDatLogV2MesurementRow();

                    // Uses the same back-to-front position formula as DeleteUnselect, and the
                    // write below seeks back to that same position because reading moved the
                    // stream past the row.
                    brTarget.BaseStream.Seek(msg_offset + (long)header.Count * row_length - (((long)num + 1) * row_length), SeekOrigin.Begin);
                    row.Read(brTarget);
                    if (!row.IsDeleted && row.RecordID == recordID)
                    {
                        row.Stamp = row.Stamp.AddMilliseconds(timeDiff);
                        BinaryWriter bwTarget = new BinaryWriter(fsTarget);
                        bwTarget.BaseStream.Seek(msg_offset + (long)header.Count * row_length - (((long)num + 1) * row_length), SeekOrigin.Begin);
                        row.Write(bwTarget);
                    }

                    num++;
                }

                fsTarget.Close();
            }
            return true;
        }

        /// <summary>
        /// Soll die Daten-Quelle reorganisieren.
        /// </summary>
        /// <param name="ProgressState">Rückmeldung an das UI.</param>
        public void DataReorganization(IProgressState ProgressState)
        {
            // Compacts the file by copying every non-deleted row into a new file in blocks of
            // 10000, then swaps the files and rebuilds the index. Row IDs are renumbered from 0 in
            // the new file.
            int blockcount = 10000;
            RowPosition position = new RowPosition();
            IList<IDataRow> rows;
            HyDatLogV2MesurementTable target = new HyDatLogV2MesurementTable();
            string source = Source;
            // The temporary file sits next to the source with a .tmp extension, while the backup
            // keeps the full name with .bak appended.
            string tempFile = Path.ChangeExtension(source, ".tmp");
            string bakFile = Source + ".bak";

            target.Source = tempFile;
           

            // A leftover temporary file from an earlier run is removed first, because Initialize
            // only creates a new file when none exists.
            if (File.Exists(target.Source))
            {
                File.Delete(target.Source);
            }
            target.Initialize();

            // The progress maximum is the header Count, which includes deleted rows that are not
            // copied; the top-up at the end covers that gap.
            ulong totalcount = SelectRawDataRowCount();
            if (ProgressState != null)
            {
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, System.Convert.ToDouble(totalcount));
            }

            // A full block of 10000 live rows may not be the last one, so the loop ends only on a
            // shorter page. With exactly 10000 rows, a final empty page is read and InsertRaw
            // returns without writing.
            do
            {
                rows = SelectRaw(blockcount, position);
                target.InsertRaw(rows.Cast<HyDatLogV2MesurementRow>(), rows.Count);
                if (ProgressState != null)
                {
                    ProgressState.ActualProgressStep.AddStep(System.Convert.ToDouble(rows.Count));
                }
            } while (rows.Count == blockcount);

            // Any earlier backup is deleted, the original becomes the new backup, and the
            // compacted file takes the original name, so this instance's Source now refers to the
            // compacted data.
            if (File.Exists(bakFile))
            {
                File.Delete(bakFile);
            }
            File.Move(source, bakFile);
            File.Move(tempFile, source);

            // Addresses change during compaction, so the index file is deleted and
            // IndexTable.Initialize is called to set it up again.
            if (IndexTable != null)
            {
                if (File.Exists(IndexTable.Source))
                {
                    File.Delete(IndexTable.Source);
                }
                IndexTable.Initialize();
            }

            // Fills the progress step to its maximum when the number of copied rows stayed below
            // the starting count.
            if ((ProgressState != null) && (ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep))
            {
                ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
            }
        }

        /// <summary>
        /// Import a data logger file processing one single data logger.
        /// </summary>
        /// <param name="ProgressState">Progress state object.</param>
        /// <param name="source">Data logger file to be import. This file must contain only one data logger.</param>
        public void ImportFrom(IProgressState ProgressState, HyDatLogMesurementTable source)
        {
            // Copies every non-deleted row of an older HyDatLogMesurementTable into this table,
            // converting each one and inserting it with a new primary key. The source table must
            // already be initialized, since its SelectRaw checks for that.
            int blockcount = 10000;
            RowPosition position = new RowPosition();
            IList<IDataRow> rows;
            HyDatLogV2MesurementTable target = this;


            ulong totalcount = source.SelectRawDataRowCount();
            if (ProgressState != null)
            {
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, System.Convert.ToDouble(totalcount));
            }

            do
            {
                rows = source.SelectRaw(blockcount, position);
                foreach (IDataRow temp in rows)
                {
                    // Each row goes through the single-row Insert, so the index is also updated
                    // row by row while the import runs.
                    target.Insert(new HyDatLogV2MesurementRow((HyDatLogMesurementRow)temp));
                }
                if (ProgressState != null)
                {
                    ProgressState.ActualProgressStep.AddStep(System.Convert.ToDouble(rows.Count));
                }
            } while (rows.Count == blockcount);

            // After the import the index file is deleted and initialized again, as after a
            // reorganization.
            if (IndexTable != null)
            {
                if (File.Exists(IndexTable.Source))
                {
                    File.Delete(IndexTable.Source);
                }
                IndexTable.Initialize();
            }

            if ((ProgressState != null) && (ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep))
            {
                ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
            }
        }

        #region IDisposable Member

        /// <summary>
        /// Set by the first Dispose call; no other state is released, because each method closes
        /// its own stream before it returns.
        /// </summary>
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the Dispose path and the finalizer path only set the flag, and repeated calls
        /// change nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        #endregion

        #region protected Methoden
        #region Eigenschaften
        /// <summary>
        /// Set by Initialize and cleared by Deinitialize; every method that reads the header checks
        /// it through IsInitializeValidation.
        /// </summary>
        private bool isInitialize;

        /// <summary>
        /// Aussage, ob die Datenquelle schon geöffnet ist.
        /// </summary>
        protected bool IsInitialize
        {
            get
            {
                return isInitialize;
            }
            private set
            {
                isInitialize = value;
            }
        }

        /// <summary>
        /// Validierung, ob die Tabelle initialisiert ist.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            // Guards every file access, so calling a table method before Initialize throws
            // InvalidOperationException.
            if (!IsInitialize)
            {
                throw new System.InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
            }
        }
        #endregion

        /// <summary>
        /// Validierung des TableHeaders.
        /// </summary>
        /// <param name="h">Tabellenkopf</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Both tags are compared ignoring case. A file with any other tags is rejected on
            // every header read, and the message marks with A or B which tag did not match.
            if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
            {
                throw new System.Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            }

            if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
            {
                throw new System.Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
            }
        }

        /// <summary>
        /// Schreibt den Tabellenkopf in die Datenquelle.
        /// </summary>
        /// <param name="header">Tabellenkopf</param>
        protected void WriteHeader(TableHeader header)
        {
            // Opens the file, writes the header at offset 0 and closes it again, so each header
            // update is flushed to disk on its own.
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
        /// Liest den TableHeader von der Datenquelle.
        /// </summary>
        /// <returns>TableHeader</returns>
        protected TableHeader ReadHeader()
        {
            // Every read reloads the header from disk, so changes made by earlier calls are always
            // taken from the file and not from memory.
            TableHeader header = new TableHeader();

            IsInitializeValidation();
            
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                fs.Seek(0, SeekOrigin.Begin);
                header.Read(new BinaryReader(fs));
                fs.Close();
            }

            // Validation runs after the stream is closed, so a file with wrong tags throws here
            // before any row is read.
            HeaderValidation(header);

            return header;
        }
        #endregion

        #region private Methoden
        /// <summary>
        /// Vergrößert die Datenquelle um die angegebene Größe.
        /// </summary>
        /// <param name="enlargeSize">Vergrößerung in Bytes.</param>
        private void EnlargeDataSource(long enlargeSize)
        {
            // The current header is read first so that its Size can be increased by the number of
            // bytes appended.
            TableHeader header = ReadHeader();

            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // New space is filled with 0xFF, the same filler CreateNewDataSource uses; only
                // positions below WritePosition hold written rows.
                byte[] buffer = new byte[enlargeSize];
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = 0xFF;
                }
                fs.Seek(0, SeekOrigin.End);
                fs.Write(buffer, 0, buffer.Length);
                fs.Flush();
                fs.Close();
            }

            // The tags are written again along with the new Size, so that the header passes
            // validation after the enlargement.
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Size += enlargeSize;
            WriteHeader(header);
        }

        /// <summary>
        /// Vergrößert die Datenquelle um einen vorgegebenen Blockwert.
        /// </summary>
        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }

        /// <summary>
        /// Erzeugt eine neue Datenquelle.
        /// </summary>
        private void CreateNewDataSource()
        {
            // Builds a new file of DefaultEnlargeSize 0xFF bytes and writes a header with no rows
            // over its start.
            TableHeader header;

            // FileMode.CreateNew throws an IOException when the file already exists, so this must
            // only run after File.Exists returned false.
            using (FileStream fs = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                fs.Seek(0, SeekOrigin.End);
                for (int i = 0; i < DefaultEnlargeSize; i++)
                {
                    fs.WriteByte(0xFF);
                }

                fs.Flush();
                fs.Close();
            }

            header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Version = TableHeader.DefaultVersion.ToBytes();
            header.Size = DefaultEnlargeSize;
            // The first row will be written directly after the header, and the first primary key
            // assigned will be 0.
            header.WritePosition = TableHeader.Length;
            header.NextPrimaryKey = 0;
            header.Count = 0;

            WriteHeader(header);
        }
        #endregion
    }
}
