/*
 * Stores DataLoggerInfoRow records in one binary file: a TableHeader at offset 0 holds format
 * tags, version, allocated size, write position, next primary key and row count, and fixed-length
 * rows follow it back to back. Source must be set and Initialize called before any other use;
 * Initialize creates a new file filled with 0xFF bytes if none exists. Each query opens the file
 * again, reads and checks the header, then walks the rows in order from the end of the header and
 * skips rows flagged as deleted. Inserts append at WritePosition and grow the file in 1 KB steps.
 * Removal only flags a row, and DataReorganization copies the live rows into a new file and swaps
 * it in, keeping a .bak copy.
 */
namespace TELTAVIO.Data.V3.Core
{
  using System;
  using System.IO;
  using System.Collections.Generic;
  using System.Linq;
  
  using PELBEZA.ProgressInterface;
  
  /// <summary>
  /// </summary>
  public class DataLoggerInfoTable : IDataTable
  {
    /// <summary>
    /// Both tags are written into new or grown files and compared case-insensitively by
    /// HeaderValidation on every header read.
    /// </summary>
    private const string FormatTagBegin = "TELTAVIO-DRT";
    private const string FormatTagEnd = "DLOG";
    
    // Grösse der Daten auf 1K setzen. 
    private const long DefaultSize = 1024;
    
    /// <summary>
    /// Set by Initialize and cleared by Deinitialize; IsInitializeValidation checks it before any
    /// file access.
    /// </summary>
    private bool pIsInitialize;
    private bool disposed = false;
    private string pSource = string.Empty;
    private TableVersion pVersion = null;
    
    /// <summary>
    /// </summary>
    public DataLoggerInfoTable()
    {
      this.IsInitialize = false;
      // Version stays the default until Initialize reads an existing header.
      this.pVersion = TableHeader.DefaultVersion;
    }
    
    /// <summary>
    /// </summary>
    ~DataLoggerInfoTable()
    {
      this.Dispose(false);
    }
    
    /// <summary>
    /// </summary>
    public string Source
    {
      get { return this.pSource; }
      set { this.pSource = value; }
    }
    
    /// <summary>
    /// </summary>
    public TableVersion Version
    {
      get { return this.pVersion; }
    }

    /// <summary>
    /// </summary>
    public int RowLength
    {
      // SelectRaw uses this as the step between row slots when it seeks to a cursor index.
      get { return DataLoggerInfoRow.Length; }
    }

    /// <summary>
    /// </summary>
    public bool Initialize()
    {
      if (string.IsNullOrEmpty(this.Source))
      {
        throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
      }

      if (this.IsInitialize)
      {
        throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
      }

      // The flag is set before the file is touched because ReadHeader and WriteHeader, called
      // below, check it.
      this.IsInitialize = true;

      // Validierung der Source.
      if (!File.Exists(this.Source))
      {
        /// Logfile existiert nicht, deshalb neues Logfile erstellen.
        this.CreateNewDataSource();
        // False tells the caller that a new, empty table was created; true means an existing file
        // was opened.
        return false;
      }
      else
      {
        TableHeader h = this.ReadHeader();
        // The version is built from the first four version bytes stored in the header.
        this.pVersion = new TableVersion(h.Version[0], h.Version[1], h.Version[2], h.Version[3]);
        return true;
      }
    }

    /// <summary>
    /// </summary>
    public void Deinitialize()
    {
      // Only the in-memory state is reset; the file is left as it is.
      this.IsInitialize = false;
      this.pVersion = TableHeader.DefaultVersion;
    }

    /// <summary>
    /// </summary>
    /// <param name="maximumCount"></param>
    /// <param name="currentPosition"></param>
    /// <returns></returns>
    public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
    {
      List<IDataRow> l = new List<IDataRow>();

      long offsetData = TableHeader.Length;
      long lengthData = this.RowLength;

      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        BinaryReader br = new BinaryReader(fs);

        // Wenn Position unbekannt, von Anfang an lesen.
        long position = 0;
        // With no cursor, reading starts at row 0 and no position is advanced.
        if (currentPosition != null)
        {
          // A position past the header count is reset to the start, so a stale cursor starts
          // over instead of reading beyond the rows; at the end it reads nothing.
          if (currentPosition.TotalIndex > Convert.ToInt64(h.Count))
          {
            currentPosition.Reset();
          }

          position = currentPosition.TotalIndex;
        }

        // Rows sit at fixed slots, so index n starts at header length + n × row length; for
        // example, index 3 starts three row lengths past the header.
        br.BaseStream.Seek(offsetData + position * lengthData, SeekOrigin.Begin);

        long i;
        // Stops at the header's row count or when maximumCount live rows are collected; deleted
        // rows are read but do not count toward the maximum.
        for (i = position; i < (long)h.Count && l.Count < maximumCount; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          if (!r.IsDeleted)
          {
            l.Add(r);
          }

          if (currentPosition != null)
          {
            // The cursor moves for every slot, deleted or not, so it keeps indexing physical rows
            // and the next call resumes right after this one.
            currentPosition.NextIndex();
          }
        }

        fs.Close();
      
      }

      return l.AsReadOnly();

    }

    /// <summary>
    /// Wie viele Daten Rows sind in der Tabelle.
    /// </summary>
    /// <returns></returns>
    public ulong SelectRawDataRowCount()
    {
      // Returns the physical row count, which includes rows flagged as deleted because Remove does
      // not lower it.
      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();
      return h.Count;
    }

    /// <summary>
    /// </summary>
    /// <returns></returns>
    public IList<DataLoggerInfoRow> Select()
    {
      long o = TableHeader.Length;

      this.IsInitializeValidation();

      List<DataLoggerInfoRow> rl = new List<DataLoggerInfoRow>();

      TableHeader h = this.ReadHeader();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        // Offset des Anfangs der Datenbestände
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(o, SeekOrigin.Begin);

        // Full scan of all header-counted slots; deleted rows are dropped from the result.
        for (ulong i = 0; i < h.Count; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          if (!r.IsDeleted)
          {
            rl.Add(r);
          }
        }
      }
      return rl;
    }

    /// <summary>
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public DataLoggerInfoRow SelectOne(ulong id)
    {
      long o = TableHeader.Length;

      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        // Offset des Anfangs der Datenbestände
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(o, SeekOrigin.Begin);

        for (ulong i = 0; i < h.Count; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          // Returns the first live row with this ID, or null after the scan; a deleted row with
          // the same ID is passed over.
          if ((!(r.IsDeleted)) && (r.ID == id))
          {
            return r;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Wie viele nicht gelöschte Einträge sind in der Tabelle.
    /// </summary>
    /// <returns></returns>
    public ulong SelectCount()
    {
      // Counts by scanning rather than from the header, because the header count includes deleted
      // rows.
      uint recordCount = 0;


      long o = TableHeader.Length;

      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        // Offset des Anfangs der Datenbestände
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(o, SeekOrigin.Begin);

        for (ulong i = 0; i < h.Count; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          if (!r.IsDeleted)
          {
            recordCount++;
          }
        }
      }
      return recordCount;
    }


    /// <summary>
    /// </summary>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    public IList<ulong> GetDataLoggerID(string serialNumber)
    {
      long o = TableHeader.Length;

      List<ulong> l = new List<ulong>();

      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        // Offset des Anfangs der Datenbestände
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(o, SeekOrigin.Begin);

        for (ulong i = 0; i < h.Count; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          // Stored strings are trimmed of '\0' padding and whitespace and compared
          // case-insensitively, so " ab12\0\0" matches "AB12". Several IDs can match; with no
          // match the list is empty.
          if ((!r.IsDeleted) && (string.Compare(r.SerialNumber.Trim('\0').Trim() , serialNumber.Trim(), true) == 0))
          {
            l.Add(r.ID);
          }
        }
      }
      return l.AsReadOnly();
    }


    /// <summary>
    /// </summary>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    public ulong? GetDataLoggerID(string serialNumber, string description,  string company, string street, string zipCode, string location, string phone, string deviceTyp, Version firmwareVersion)
    {
      long o = TableHeader.Length;

      this.IsInitializeValidation();
 

      TableHeader h = this.ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        // Offset des Anfangs der Datenbestände
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(o, SeekOrigin.Begin);

        // Returns the ID of the first live row whose text fields all match under the same trimmed,
        // case-insensitive comparison and whose firmware version is Equal; otherwise null.
        for (uint i = 0; i < h.Count; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          if (!r.IsDeleted)
          {
            if (string.Compare(r.SerialNumber.Trim('\0').Trim(), serialNumber.Trim(), true) == 0)
            {
              if (string.Compare(r.Description.Trim('\0').Trim(), description.Trim(), true) == 0)
              {
                if (string.Compare(r.Company.Trim('\0').Trim(), company.Trim(), true) == 0)
                {
                  if (string.Compare(r.Street.Trim('\0').Trim(), street.Trim(), true) == 0)
                  {
                    if (string.Compare(r.ZipCode.Trim('\0').Trim(), zipCode.Trim(), true) == 0)
                    {
                      if (string.Compare(r.Location.Trim('\0').Trim(), location.Trim(), true) == 0)
                      {
                        if (string.Compare(r.Phone.Trim('\0').Trim(), phone.Trim(), true) == 0)
                        {
                          if (string.Compare(r.DeviceTyp.Trim('\0').Trim(), deviceTyp.Trim(), true) == 0)
                          {
                            if (r.FirmwareVersion.Equals(firmwareVersion))
                            {
                              return r.ID;
                            }

                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// </summary>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    public ulong? GetDataLoggerID(string serialNumber, string deviceTyp)
    {
      long o = TableHeader.Length;

      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();
      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        // Offset des Anfangs der Datenbestände
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(o, SeekOrigin.Begin);

        for (ulong i = 0; i < h.Count; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          if (!r.IsDeleted)
          {
            // Both serial number and device type must match; the first live row that matches wins.
            if ((string.Compare(r.SerialNumber.Trim('\0').Trim(), serialNumber.Trim(), true) == 0)
               && (string.Compare(r.DeviceTyp.Trim('\0').Trim(), deviceTyp.Trim(), true) == 0))
            {
              return r.ID;
            }
          }
        }
      }
      return null;
    }


    /// <summary>
    /// </summary>
    /// <param name="row"></param>
    /// <returns></returns>
    public DataLoggerInfoRow Insert(DataLoggerInfoRow row)
    {
      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();

      // The caller's ID is always replaced by the next key from the header.
      row.ID = h.NextPrimaryKey;
      // The file grows once the space left after WritePosition is no longer more than four row
      // lengths; each growth adds 1024 bytes.
      if (h.WritePosition + 4 * DataLoggerInfoRow.Length >= h.Size)
      {
        this.EnlargeDataSource();
        // The header is read again because EnlargeDataSource wrote a larger Size.
        h = this.ReadHeader();
      }

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {       
        fs.Seek(h.WritePosition, SeekOrigin.Begin);
        row.Write(new BinaryWriter(fs));
        fs.Flush();
        fs.Close();
      }

      // The header is changed only after the row bytes are written and is stored last, so an
      // exception while writing leaves the old header in place.
      h.NextPrimaryKey++;
      h.WritePosition += DataLoggerInfoRow.Length;
      h.Count++;

      this.WriteHeader(h);
      // The same object is returned, now holding the ID it was stored under.
      return row;
    }

    public void Insert(IEnumerable<DataLoggerInfoRow> rows, int row_count)
    {

      // Takes at most row_count items from rows, keeping their IDs. A null
      // sequence or a zero count leaves the file untouched.
      if ((rows == null) || (row_count == 0))
      {
        return;
      }

      // Unlike the single-row Insert, this keeps each row's ID and leaves NextPrimaryKey
      // unchanged.
      long l = DataLoggerInfoRow.Length;

      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();
      // Free space is checked once before the batch, against the same four-row margin.
      if (h.WritePosition + 4 * l >= h.Size)
      {
        this.EnlargeDataSource();
        h = this.ReadHeader();
      }

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        fs.Seek(h.WritePosition, SeekOrigin.Begin);

        int rc = 0;
        foreach (DataLoggerInfoRow row in rows)
        {
          // Writes at most row_count rows; a negative count writes none, but the header is still
          // written again.
          if (rc >= row_count)
          {
            break;
          }

          row.Write(new BinaryWriter(fs));

          // WritePosition and Count grow per row, so they match the number of rows actually
          // written.
          h.WritePosition += l;
          h.Count++;
          rc++;
        }

        fs.Flush();
        fs.Close();
      }
      this.WriteHeader(h);
    }

    /// <summary>
    /// </summary>
    /// <param name="updateRow"></param>
    /// <returns></returns>
    public bool Update(DataLoggerInfoRow updateRow)
    {
      long o = TableHeader.Length;
      long l = DataLoggerInfoRow.Length;

      this.IsInitializeValidation();

      TableHeader h = this.ReadHeader();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        // Offset des Anfangs der Datenbestände
        BinaryReader br = new BinaryReader(fs);
        br.BaseStream.Seek(o, SeekOrigin.Begin);

        for (ulong i = 0; i < h.Count; i++)
        {
          DataLoggerInfoRow r = new DataLoggerInfoRow();
          r.Read(br);

          // Deleted rows never match, so a removed row cannot be updated.
          if ((!r.IsDeleted) && (r.ID == updateRow.ID))
          {
            BinaryWriter bw = new BinaryWriter(fs);
            // After Read the stream sits at the end of the matched row, so moving back one row
            // length lands on its start; for index 2 that is header + 3 rows back to header + 2
            // rows. The row is overwritten in place and the header is unchanged.
            bw.BaseStream.Seek(br.BaseStream.Seek(0, SeekOrigin.Current) - l, SeekOrigin.Begin);
            updateRow.Write(bw);
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// </summary>
    /// <param name="loggerID"></param>
    /// <returns></returns>
    public bool Remove(ulong loggerID)
    {
      bool rc = false;

      // A missing or already deleted ID gives false here, because SelectOne skips deleted rows.
      DataLoggerInfoRow r = this.SelectOne(loggerID);
      if (r == null)
      {
        return false;
      }

      // The row stays in the file with its delete bit set; it is written back through Update, and
      // Count is not lowered.
      r.Delete();

      rc = this.Update(r);

      return rc;
    }

    /// <summary>
    /// </summary>
    /// <param name="ProgressState"></param>
    public void DataReorganization(IProgressState ProgressState)
    {
      // Live rows are copied in batches of this size through the SelectRaw cursor.
      int maximumCount = 10000;
      RowPosition pos = new RowPosition();
      IList<IDataRow> rl;

      DataLoggerInfoTable t = new DataLoggerInfoTable();

      string originSource = this.Source;
      // For example, "loggers.dat" gives a temporary "loggers.tmp" and a backup "loggers.dat.bak".
      string compressSource = Path.ChangeExtension(originSource, ".tmp");
      string backupSource = this.Source + ".bak";

      // Neu erstellen...
      t.Source = compressSource;
      // A leftover temporary file is deleted first; otherwise Initialize would open it instead of
      // creating a new empty table.
      if (File.Exists(t.Source))
      {
        File.Delete(t.Source);
      }
      t.Initialize();
      TableHeader next = t.ReadHeader();
      // The key counter is carried over so that later single-row inserts do not reuse IDs of rows
      // that were dropped.
      next.NextPrimaryKey = this.ReadHeader().NextPrimaryKey;
      t.WriteHeader(next);
      // The progress maximum counts all slots, deleted ones included, while steps count only
      // copied rows; the top-up at the end covers the gap.
      ulong c = this.SelectRawDataRowCount();
      if (ProgressState != null)
      {
        ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(c));
      }

      do
      {
        rl = this.SelectRaw(maximumCount, pos);
        // Insert keeps the IDs, and the key counter was taken over above.
        t.Insert(rl.Cast<DataLoggerInfoRow>(), rl.Count);
        if (ProgressState != null) {
          ProgressState.ActualProgressStep.AddStep(Convert.ToDouble(rl.Count));
        }

      }
      while (rl.Count == maximumCount);

      // The old backup is removed because File.Move throws when the target file already exists.
      if (File.Exists(backupSource))
      {
        File.Delete(backupSource);
      }

      // The original becomes the backup and the compacted file takes its name; Source still names
      // the same path, so this instance now reads the new file.
      File.Move(originSource, backupSource);
      File.Move(compressSource, originSource);

      if (ProgressState != null && ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep) {
        ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
      }

    }

    /// <summary>
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Only the flag is set; the table keeps no open stream, since each operation opens and
      // closes the file itself.
      if (!this.disposed)
      {
        this.disposed = true;
      }
    }

    /// <summary>
    /// </summary>
    protected bool IsInitialize
    {
      get { return this.pIsInitialize; }
      // Only this class can change the flag, through Initialize and Deinitialize.
      private set { this.pIsInitialize = value; }
    }

    /// <summary>
    /// </summary>
    protected virtual void IsInitializeValidation()
    {
      // All file operations call this, so every use before Initialize throws here.
      if (!this.IsInitialize)
      {
        throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
      }
    }

    /// <summary>
    /// </summary>
    protected virtual void HeaderValidation(TableHeader h)
    {
      // Validierung des Headers
      if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
      {
        throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", this.Source));
      }

      if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
      {
        throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", this.Source));
      }
    }

    /// <summary>
    /// Schreibt den Tabellen Header in die Quelle.
    /// </summary>
    /// <param name="header">
    /// A <see cref="TableHeader"/>
    /// </param>
    protected void WriteHeader(TableHeader header)
    {
      this.IsInitializeValidation();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        // The header always goes at offset 0 and overwrites the previous one.
        fs.Seek(0, SeekOrigin.Begin);
        header.Write(new BinaryWriter(fs));
        fs.Flush();
        fs.Close();
      }
    }

    /// <summary>
    /// Liest den Tabellen Header aus der Quelle.
    /// </summary>
    /// <returns>
    /// A <see cref="TableHeader"/>
    /// </returns>
    protected TableHeader ReadHeader()
    {
      TableHeader h = new TableHeader();
      this.IsInitializeValidation();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.Read))
      {
        fs.Seek(0, SeekOrigin.Begin);
        h.Read(new BinaryReader(fs));
        fs.Close();
      }

      // Every caller of ReadHeader gets a checked header, so a file with wrong tags fails on first
      // use.
      this.HeaderValidation(h);
      return h;
    }

    private void EnlargeDataSource()
    {
      // Aktueller Header
      TableHeader h = this.ReadHeader();

      using (FileStream fs = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
      {
        byte[] d = new byte[DefaultSize];
        for (int i = 0; i < d.Length; i++)
        {
          // New space is filled with 0xFF bytes before any row is stored in it.
          d[i] = 0xFF;
        }

        // The block is appended at the current file end, and Size grows by the same 1024 bytes.
        fs.Seek(0, SeekOrigin.End);
        fs.Write(d, 0, d.Length);
        fs.Flush();
        fs.Close();
      }

      // Header neu schreiben
      h.FormatTagBegin = FormatTagBegin;
      h.FormatTagEnd = FormatTagEnd;
      h.Size += DefaultSize;

      this.WriteHeader(h);
    }
    
    private void CreateNewDataSource()
    {
      TableHeader h;
      // CreateNew throws if the file exists; Initialize calls this only after File.Exists returned
      // false.
      using (FileStream fs = new FileStream(this.Source, FileMode.CreateNew, FileAccess.Write))
      {
        byte[] d = new byte[DefaultSize];
        for (int i = 0; i < d.Length; i++)
        {
          d[i] = 0xFF;
        }

        // The whole 1024-byte block is written first; the header then overwrites its start, so
        // Size counts the header too.
        fs.Write(d, 0, d.Length);
        fs.Flush();
        fs.Close();
      }

      // Header neu schreiben
      h = new TableHeader();
      h.FormatTagBegin = FormatTagBegin;
      h.FormatTagEnd = FormatTagEnd;
      h.Version = TableHeader.DefaultVersion.ToBytes();
      h.Size = DefaultSize;
      // Rows start right after the header, and the first key given out is 0.
      h.WritePosition = TableHeader.Length;
      h.NextPrimaryKey = 0;
      h.Count = 0;

      this.WriteHeader(h);
    }

  }
}
