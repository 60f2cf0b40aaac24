/*
 * Stores measurement rows in a single binary file made of a fixed-length header followed by
 * fixed-size rows written one after another from TableHeader.Length. Callers set Source and call
 * Initialize, which creates the file if needed; every other public method checks that flag, reads
 * the header from disk, and opens and closes the file itself, so no file handle is kept between
 * calls. Inserts write rows at the header's WritePosition and then rewrite the header with the new
 * count, next key and write position. Deleted rows stay in the file and are still counted in the
 * header; every scan skips them through IsDeleted. SelectNative keeps a small resume cursor in
 * fields, which writes and re-initialization clear.
 */
using System.IO;
using System;
using System.Collections.Generic;
using TELTAVIO.Devices;

namespace TELTAVIO.Data.V2.Core
{
  public class HyDatLogMesurementTable : IDisposable
  {
    /// <summary>
    /// Both tags are compared case-insensitively in HeaderValidation and written back into the
    /// header whenever the file is enlarged.
    /// </summary>
    private const string FormatTagBegin = "TELTAVIO-HDL";
    private const string FormatTagEnd = "MEVT";
    /// <summary>
    /// 10 * 1024 = 10240 bytes, used both as the size of a new file (header included) and as the
    /// default growth step.
    /// </summary>
    private const long DefaultEnlargeSize = 10 * 1024;
    private bool pIsInitialize;
    private string pSource = string.Empty;
    private TableVersion pVersion = null;
    /// <summary>
    /// Resume cursor for SelectNative: the stream position after the last returned row, the offset
    /// a follow-up call must pass to reuse it, and the next row index; -1 in all three means no
    /// cursor.
    /// </summary>
    private long SelectNative_LastStart = -1;
    private int SelectNative_LastOffset = -1;
    private int SelectNative_Lastindex = -1;

    public HyDatLogMesurementTable()
    {
      IsInitialize = false;

      // Stays the default until Initialize replaces it with the version bytes read from the file.
      this.pVersion = TableHeader.DefaultVersion;
    }

    ~HyDatLogMesurementTable()
    {
      Dispose(false);
    }


    public string Source
    {
      get { return this.pSource; }
      set { this.pSource = value; }
    }
    public TableVersion Version
    {
      get { return this.pVersion; }
    }

    #region IDisposable Members

    private bool disposed = false;

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only sets the flag; the class holds no open streams, because each method disposes its own
    /// FileStream.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (! this.disposed)
      {
        this.disposed = true;
      }
    }

    #endregion
    protected bool IsInitialize
    {
      get { return this.pIsInitialize; }
      private set { this.pIsInitialize = value; }
    }
    /// <summary>
    /// Called first by every method that touches the file, so Initialize must have run before any
    /// read or write.
    /// </summary>
    protected virtual void IsInitializeValidation()
    {
      if (! IsInitialize)
        throw new System.InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
    }
    /// <summary>
    /// Rejects a file whose stored begin or end tag differs from the constants, ignoring case; the
    /// message includes Source.
    /// </summary>
    protected virtual void HeaderValidation(TableHeader h)
    {
      if (string.Compare(h.FormatTagBegin, HyDatLogMesurementTable.FormatTagBegin, true) != 0)
        throw new System.Exception(
          string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", this.Source));
      if (string.Compare(h.FormatTagEnd, HyDatLogMesurementTable.FormatTagEnd, true) != 0)
        throw new System.Exception(
          string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", this.Source));
    }
    /// <summary>
    /// Overwrites the header bytes at offset 0 in place; FileMode.Open means the file must already
    /// exist.
    /// </summary>
    protected void WriteHeader(TableHeader header)
    {
      IsInitializeValidation();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        fs.Seek(0, SeekOrigin.Begin);
        header.Write(new BinaryWriter(fs));
        fs.Flush();
        fs.Close();
      }
    }
    /// <summary>
    /// Reads the header from offset 0 and validates its tags before returning it, so every caller
    /// works with a checked header.
    /// </summary>
    protected TableHeader ReadHeader()
    {
      TableHeader header = new TableHeader();

      IsInitializeValidation();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        fs.Seek(0, SeekOrigin.Begin);
        header.Read(new BinaryReader(fs));
        fs.Close();
      }
      HeaderValidation(header);

      return header;
    }

    /// <summary>
    /// Grows the file by appending enlargeSize bytes and then records the larger Size in the
    /// header.
    /// </summary>
    private void EnlargeDataSource(long enlargeSize)
    {
      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        byte[] contents = new byte[enlargeSize];
        // New free space is filled with 0xff bytes, the same filler CreateNewDataSource writes.
        for (int i = 0; i < contents.Length; i++)
          contents[i] = 0xff;
        fs.Seek(0, SeekOrigin.End);
        fs.Write(contents, 0, contents.Length);
        fs.Flush();
        fs.Close();
      }

      header.FormatTagBegin = HyDatLogMesurementTable.FormatTagBegin;
      header.FormatTagEnd = HyDatLogMesurementTable.FormatTagEnd;
      header.Size = header.Size + enlargeSize;
      WriteHeader(header);
      // The cursor is cleared after any change to the file.
      this.SelectNative_LastStart = -1;
      this.SelectNative_LastOffset = -1;
      this.SelectNative_Lastindex = -1;
    }
    private void EnlargeDataSource()
    {
      EnlargeDataSource(HyDatLogMesurementTable.DefaultEnlargeSize);
    }




    /// <summary>
    /// Writes a 10240-byte file of 0xff bytes and then overwrites its start with a fresh header: no
    /// rows, first key 0, and the first row position right after the header.
    /// </summary>
    private void CreateNewDataSource()
    {
      using (FileStream fs = new FileStream(this.Source, FileMode.CreateNew, FileAccess.Write))
      {
        fs.Seek(0, SeekOrigin.End);
        for (int i = 0; i < HyDatLogMesurementTable.DefaultEnlargeSize; i++)
          fs.WriteByte(0xff);
        fs.Flush();
        fs.Close();
      }

      TableHeader header = new TableHeader();
      header.FormatTagBegin = HyDatLogMesurementTable.FormatTagBegin;
      header.FormatTagEnd = HyDatLogMesurementTable.FormatTagEnd;
      header.Version = TableHeader.DefaultVersion.ToBytes();
      // Size counts the whole file, header included, so free space is Size minus WritePosition.
      header.Size = HyDatLogMesurementTable.DefaultEnlargeSize;
      header.WritePosition = TableHeader.Length;
      header.NextPrimaryKey = 0;
      header.Count = 0;

      WriteHeader(header);
    }

    #region Methodes
    /// <summary>
    /// Requires Source; throws if called twice without Deinitialize.
    /// </summary>
    public void Initialize()
    {
      if (string.IsNullOrEmpty(this.Source))
      {
        throw new System.InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
      }
      if (IsInitialize)
        throw new System.InvalidOperationException("Die Tabelle wurde bereits initialisiert.");

      // Set before creating the file because CreateNewDataSource and ReadHeader go through
      // WriteHeader and IsInitializeValidation, which would throw otherwise.
      IsInitialize = true;

      if (! File.Exists(this.Source))
      {
        CreateNewDataSource();
      }

      TableHeader header = ReadHeader();

      // The four stored version bytes become the four parts of Version.
      this.pVersion = new TableVersion(header.Version[0],
        header.Version[1], header.Version[2], header.Version[3]);

      this.SelectNative_LastStart = -1;
      this.SelectNative_LastOffset = -1;
      this.SelectNative_Lastindex = -1;
    }
    /// <summary>
    /// Only clears in-memory state; the file is left untouched and Initialize may be called again.
    /// </summary>
    public void Deinitialize()
    {
      IsInitialize = false;
      this.pVersion = TableHeader.DefaultVersion;
      this.SelectNative_LastStart = -1;
      this.SelectNative_LastOffset = -1;
      this.SelectNative_Lastindex = -1;
    }

    /// <summary>
    /// Counts rows not marked deleted by reading all header.Count rows from the first row position.
    /// </summary>
    public uint SelectNativeCount()
    {
      long startPos = TableHeader.Length;
      uint j = 0;
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          row.Read(br);
          if (! row.IsDeleted) j++;
        }
      }

      return j;
    }
    /// <summary>
    /// Fills result with up to count live rows after skipping offset live rows and returns how many
    /// were written; result must have room for count entries. Example: a call with offset 0 and
    /// count 10 that finds 10 rows stores LastOffset 10, so a next call with offset 10 resumes at
    /// the saved stream position and row index instead of skipping 10 rows again.
    /// </summary>
    public uint SelectNative(int count, int offset, HyDatLogMesurementRow[] result)
    {
      long startPos = TableHeader.Length;
      uint j = 0;
      int r_offset = offset;
      uint start_i = 0;
      IsInitializeValidation();

      TableHeader header = ReadHeader();

      if (offset == this.SelectNative_LastOffset)
      {
        startPos = this.SelectNative_LastStart;
        start_i = (uint)this.SelectNative_Lastindex;
        // The saved position already lies past the skipped rows, so nothing more is skipped.
        offset = 0;
      }

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = start_i; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          try
          {
            row.Read(br);
          }
          catch (Exception ex)
          {
            throw new Exception(string.Format("Fehler beim laden eines HyDatLog-Datensatzes. Nummer {0} Anzahl={1}", i, header.Count), ex);
          }
          if (! row.IsDeleted)
          {
            if (offset == 0)
            {
              result[j] = row;
              j++;
              if (j >= count)
              {
                // The current stream position is the start of the next unread row, because rows
                // are read one after another.
                this.SelectNative_LastStart = br.BaseStream.Seek(0, SeekOrigin.Current);
                this.SelectNative_LastOffset = r_offset + count;
                this.SelectNative_Lastindex = (int)(i + 1);
                return j;
              }
            }
            else
            {
              offset--;
            }
          }
        }
      }
      // Reaching the end of the rows before count is filled clears the cursor, so the next call
      // scans from the start.
      this.SelectNative_LastStart = -1;
      this.SelectNative_LastOffset = -1;
      this.SelectNative_Lastindex = -1;

      return j;
    }

    /// <summary>
    /// Returns the IDs of all live rows in file order.
    /// </summary>
    public uint[] SelectIDs()
    {
      long startPos = TableHeader.Length;
      List<HyDatLogMesurementRow> rows = new List<HyDatLogMesurementRow>();
      List<uint> ids = new List<uint>();
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          row.Read(br);
          if (! row.IsDeleted)
          {
            ids.Add(row.ID);
          }
        }
      }

      return ids.ToArray();
    }
    /// <summary>
    /// Scans from the first row and returns as soon as it finds a match.
    /// </summary>
    public HyDatLogMesurementRow SelectOne(uint id)
    {
      long startPos = TableHeader.Length;
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          row.Read(br);
          if (! row.IsDeleted)
          {
            // Matches on the key ID, and returns the first live row found in file order, or null.
            if (row.ID == id)
              return row;
          }
        }
      }

      return null;
    }
    /// <summary>
    /// Looks at live rows of recordID and reports whether any has a non-null Preasure or Flow
    /// value.
    /// </summary>
    public void HasMeasurements(uint recordID, out bool hasPreasure, out bool hasTemperature, out bool hasFlow)
    {
      long startPos = TableHeader.Length;
      hasPreasure = false;
      hasTemperature = false;
      hasFlow = false;
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          row.Read(br);
          if (!row.IsDeleted && (row.RecordID == recordID))
          {
            if (row.Preasure != null)
              hasPreasure = true;
            if (row.Flow != null)
              hasFlow = true;
          }
          // Stops reading once both flags are set, because no later row can change them.
          if (hasPreasure && hasFlow)
            break;
        }
      }
    }
    /// <summary>
    /// Returns every live row of RecordID, sorted with HyDatLogMeasurementRowNumberComparer.
    /// </summary>
    public IList<HyDatLogMesurementRow> Select(uint RecordID)
    {
      long startPos = TableHeader.Length;
      List<HyDatLogMesurementRow> rows = new List<HyDatLogMesurementRow>();
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          row.Read(br);
          if (! row.IsDeleted)
          {
            if (row.RecordID == RecordID)
            {
              rows.Add(row);
            }
          }
        }
      }
      rows.Sort(new HyDatLogMeasurementRowNumberComparer());

      return rows;
    }
    /// <summary>
    /// Pages over the live rows of RecordID in file order, and sorts only the page that is
    /// returned. Example: offset 2 and maxCount 3 skip the first two matching rows and return the
    /// next three; maxCount 0 returns an empty list without reading rows.
    /// </summary>
    public IList<HyDatLogMesurementRow> Select(uint RecordID, uint offset, uint maxCount)
    {
      long startPos = TableHeader.Length;
      long rowSize = PreDatLogMesurementRow.Length;
      List<HyDatLogMesurementRow> rows = new List<HyDatLogMesurementRow>();
      ulong c = 0;
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; (i < header.Count) && (maxCount != 0); i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();

          row.Read(br);
          if (! row.IsDeleted)
          {
            if (row.RecordID == RecordID)
            {
              // c counts matching rows seen so far, including the skipped ones.
              if (c >= offset)
              {
                rows.Add(row);
                maxCount--;
              }
              c++;
            }
          }
        }
      }

      rows.Sort(new HyDatLogMeasurementRowNumberComparer());

      return rows;
    }
    /// <summary>
    /// Returns live rows of RecordID whose Stamp lies in the inclusive range startTime to stopTime,
    /// sorted, and thinned out when filterInterval differs from recordInterval.
    /// </summary>
    public IList<HyDatLogMesurementRow> Select(uint RecordID, DateTime startTime, DateTime stopTime, uint recordInterval, uint filterInterval)
    {
      long startPos = TableHeader.Length;
      long rowSize = HyDatLogMesurementRow.Length;
      List<HyDatLogMesurementRow> rows = new List<HyDatLogMesurementRow>();
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          row.Read(br);
          if (! row.IsDeleted)
          {
            if (row.RecordID == RecordID)
            {
              if ((row.Stamp >= startTime) && (row.Stamp <= stopTime))
              {
                rows.Add(row);
              }
            }
          }
        }
      }
      rows.Sort(new HyDatLogMeasurementRowNumberComparer());

      if (recordInterval != filterInterval)
      {
        // Example: recordInterval 10 and filterInterval 60 give factor 6, so the loop keeps the
        // sorted rows at positions 0, 6, 12 and so on.
        int factor = Convert.ToInt32(Math.Floor((double)filterInterval / (double)recordInterval));
        List<HyDatLogMesurementRow> filterRows = new List<HyDatLogMesurementRow>();

        int c = 0;
        foreach (HyDatLogMesurementRow row in rows)
        {
          // c starts at 0, so the first row is always kept; after each kept row, c runs down from
          // factor to 0 before the next one is kept.
          if (c <= 0)
          {
            filterRows.Add(row);
            c = factor;
          }
          c--;
        }
        rows.Clear();
        rows = filterRows;
      }
      rows.Sort(new HyDatLogMeasurementRowNumberComparer());

      return rows;
    }
    /// <summary>
    /// Counts live rows of RecordID with the same full scan as Select, without keeping them.
    /// </summary>
    public uint SelectCount(uint RecordID)
    {
      long startPos = TableHeader.Length;
      List<HyDatLogMesurementRow> rows = new List<HyDatLogMesurementRow>();
      uint j = 0;
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          row.Read(br);
          if (! row.IsDeleted)
          {
            if (row.RecordID == RecordID)
            {
              j++;
            }
          }
        }
      }

      return j;
    }

    /// <summary>
    /// Grows the file by room for count rows, for example 100 rows add 100 ×
    /// HyDatLogMesurementRow.Length bytes.
    /// </summary>
    public void EnlargeMemory(uint count)
    {
      long size = count * HyDatLogMesurementRow.Length;
      EnlargeDataSource(size);
    }

    /// <summary>
    /// Appends one row at WritePosition, gives it the next primary key and returns the same row
    /// object with its ID set.
    /// </summary>
    public HyDatLogMesurementRow Insert(HyDatLogMesurementRow row)
    {
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      row.ID = header.NextPrimaryKey;

      // Grows the file by the default step when fewer than four rows of space would remain; the
      // header is read again because EnlargeDataSource rewrote it with a larger Size.
      if (header.WritePosition + (4 * HyDatLogMesurementRow.Length) >= header.Size)
      {
        EnlargeDataSource();
        header = ReadHeader();
      }

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        fs.Seek(header.WritePosition, SeekOrigin.Begin);
        row.Write(new BinaryWriter(fs));
        fs.Flush();
        fs.Close();
      }

      // The header is written only after the row data, so a row is counted once its bytes are in
      // the file.
      header.NextPrimaryKey = header.NextPrimaryKey + 1;
      header.WritePosition = header.WritePosition + HyDatLogMesurementRow.Length;
      header.Count = header.Count + 1;
      WriteHeader(header);
      this.SelectNative_LastStart = -1;
      this.SelectNative_LastOffset = -1;
      this.SelectNative_Lastindex = -1;

      return row;
    }
    /// <summary>
    /// Converts logger measurements into rows of recordID and appends them through one writer; does
    /// nothing for null or empty input.
    /// </summary>
    public void Insert(uint recordID, uint interval, DataLoggerMeasurement[] measurements)
    {
      IsInitializeValidation();

      if ((measurements == null) || (measurements.Length == 0))
        return;
      TableHeader header = ReadHeader();
      // Grows the file by the default step when the free space is less than the new rows plus ten
      // rows.
      if (header.WritePosition + ((10 + measurements.Length) * HyDatLogMesurementRow.Length) >= header.Size)
      {
        EnlargeDataSource();
        header = ReadHeader();
      }

      // One row object is reused for each measurement; only its fields change between writes.
      HyDatLogMesurementRow row = new HyDatLogMesurementRow();
      row.RecordID = recordID;

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        using (BinaryWriter bw = new BinaryWriter(fs))
        {
          fs.Seek(header.WritePosition, SeekOrigin.Begin);
          for (int i = 0; i < measurements.Length; i++)
          {
            // Each element must be a HyDatLogMeasurement, or the cast throws.
            HyDatLogMeasurement m = (HyDatLogMeasurement)measurements[i];

            row.ID = header.NextPrimaryKey;
            row.Number = m.Number;
            row.Stamp = TELTAVIODateTime.ConvertToDateTime(m.Stamp);
            row.Preasure = m.Preasure;
            row.Flow = m.Flow;
            // When interval is not a multiple of 1000, the sub-second part of Number × interval is
            // added as milliseconds: interval 500 and Number 3 give 1500 % 1000 = 500 ms.
            if (interval % 1000 != 0)
            {
              uint add_ms = (row.Number * interval) % 1000;
              row.Stamp = row.Stamp.AddMilliseconds(add_ms);
            }
            row.Write(bw);
            header.NextPrimaryKey = header.NextPrimaryKey + 1;
          }

          bw.Flush();
          bw.Close();
        }

      }
      // Position and count move by the number of rows written in the loop.
      header.WritePosition = header.WritePosition + (measurements.Length * HyDatLogMesurementRow.Length);
      header.Count = Convert.ToUInt32(header.Count + measurements.Length);
      WriteHeader(header);
      this.SelectNative_LastStart = -1;
      this.SelectNative_LastOffset = -1;
      this.SelectNative_Lastindex = -1;
    }

    /// <summary>
    /// Appends the first row_count rows of the array, giving each the next primary key before it is
    /// written.
    /// </summary>
    public void Insert(HyDatLogMesurementRow[] rows, int row_count)
    {
      IsInitializeValidation();

      TableHeader header = ReadHeader();
      if (header.WritePosition + (4 * HyDatLogMesurementRow.Length) >= header.Size)
      {
        EnlargeDataSource();
        header = ReadHeader();
      }

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        fs.Seek(header.WritePosition, SeekOrigin.Begin);
        for (int i = 0; i < row_count; i++)
        {
          rows[i].ID = header.NextPrimaryKey;
          header.NextPrimaryKey = header.NextPrimaryKey + 1;
          rows[i].Write(new BinaryWriter(fs));

          header.WritePosition = header.WritePosition + HyDatLogMesurementRow.Length;
          header.Count = header.Count + 1;
        }

        fs.Flush();
        fs.Close();
      }
      WriteHeader(header);
    }

    /// <summary>
    /// Marks as deleted every live row of recordID whose Stamp lies outside the inclusive range
    /// begin to end, and returns how many rows of recordID lie inside it.
    /// </summary>
    public uint DeleteUnselect(uint recordID, DateTime begin, DateTime end)
    {
      uint count = 0;
      long startPos = TableHeader.Length;
      long pos;
      List<HyDatLogMesurementRow> rows = new List<HyDatLogMesurementRow>();
      long rowSize = HyDatLogMesurementRow.Length;

      IsInitializeValidation();

      TableHeader header = ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        BinaryReader br = new BinaryReader(fs);
        BinaryWriter bw = new BinaryWriter(fs);

        br.BaseStream.Seek(startPos, SeekOrigin.Begin);
        for (uint i = 0; i < header.Count; i++)
        {
          HyDatLogMesurementRow row = new HyDatLogMesurementRow();
          // Rows are visited from last to first: with Count 3, i = 0 reads the row at startPos + 2
          // × rowSize, and i = 2 reads the first row.
          pos = startPos + (header.Count * rowSize) - ((i + 1) * rowSize);
          br.BaseStream.Seek(pos, SeekOrigin.Begin);
          row.Read(br);

          if (!row.IsDeleted && (row.RecordID == recordID))
          {
            if ((row.Stamp >= begin) && (row.Stamp <= end))
            {
              count ++;
            }
            else
            {
              row.Delete();
              // The reader and writer share one stream, so the writer must seek back to the row's
              // start before overwriting it in place.
              bw.BaseStream.Seek(pos, SeekOrigin.Begin);
              row.Write(bw);
            }
          }
        }
      }

      return count;
    }
    #endregion

  }
}
