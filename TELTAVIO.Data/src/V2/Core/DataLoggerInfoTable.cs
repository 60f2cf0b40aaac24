/*
 * Keeps data logger info rows in a flat binary file. A header at offset zero holds the format
 * tags, the version, the file size, the next write position, the next primary key and the record
 * count, and fixed-length rows follow it back to back. Initialize must run after Source is set and
 * before any other call; it creates a new 1024-byte file when none exists and loads the version
 * from the header. Every query and write reopens the file, reads the header to learn how many row
 * slots to scan, and walks them in order from just past the header. Removal only flags a row as
 * deleted and rewrites it in place, so deleted slots stay in the file and in the header count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TELTAVIO.Data.V2.Core
{
    public class DataLoggerInfoTable
    {
        //***************************************************************
        // Constants
        //***************************************************************
        private const string FormatTagBegin = "TELTAVIO-DRT";
        /// <summary>
        /// ReadHeader compares the file's end tag with this value ignoring case, just as it does
        /// for the begin tag, and new or enlarged files are stamped with both.
        /// </summary>
        private const string FormatTagEnd = "DLOG";
        /// <summary>
        /// Number of bytes written, all set to 0xFF, when a file is created and again each time it
        /// is enlarged; the header's Size field grows by this amount each time.
        /// </summary>
        private const Int64 DefaultSize = 1024;

        /// <summary>
        /// Path of the table file; no stream is kept open, so every method opens the file again by
        /// this path, and Initialize rejects a null or empty value.
        /// </summary>
        private String pSource = String.Empty;
        /// <summary>
        /// Holds TableHeader.DefaultVersion until Initialize replaces it with the four version
        /// bytes read from the file header.
        /// </summary>
        private TableVersion pVersion = null;

        /// <summary>
        /// Holt oder setzt die Quelle.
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

        /// <summary>
        /// Gibt die Version der Tabelle zurück.
        /// </summary>
        public TableVersion Version
        {
            get
            {
                return pVersion;
            }
        }

        /// <summary>
        /// Guards all file access: ReadHeader, WriteHeader and the public queries throw
        /// InvalidOperationException while this is false.
        /// </summary>
        private Boolean pIsInitialize;

        /// <summary>
        /// Holt oder setzt den Wert für die Initialisierung.
        /// </summary>
        protected Boolean IsInitialize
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
        /// Details siehe AbstractDataSourceSAMP.
        /// </summary>
        public DataLoggerInfoTable()
        {
            IsInitialize = false;
            // Before Initialize runs, the reported version is the default, not the one stored in
            // any file.
            pVersion = TableHeader.DefaultVersion;
        }

        #region IDisposable-Implementierung

        /// <summary>
        /// Set once by Dispose; nothing else in the class reads it, and file handles are opened and
        /// closed within each method.
        /// </summary>
        private Boolean disposed = false;

        /// <summary>
        /// Details siehe AbstractDataSourceSAMP.
        /// </summary>
        ~DataLoggerInfoTable()
        {
            Dispose(false);
        }

        /// <summary>
        /// Details siehe AbstractDataSourceSAMP.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Details siehe AbstractDataSourceSAMP.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            // Only records that disposal happened; calling it twice, or from the finalizer, does
            // nothing more.
            if (!this.disposed)
            {
                disposed = true;
            }
        }

        #endregion IDisposable-Implementierung

        #region Validation

        /// <summary>
        /// Prüfung auf Initialisierung.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            // Initialize sets the flag before it creates or reads the file, so its own header
            // calls pass this check.
            if (!IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
            }
        }

        /// <summary>
        /// Prüfung des Headers.
        /// </summary>
        /// <param name="h">Header</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Tags are compared ignoring case; a mismatched begin tag raises a general Exception
            // marked (A), and a mismatched end tag raises one marked (B), both naming the source
            // path.
            if (String.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
            {
                throw new Exception(
                    String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            }
            if (String.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
            {
                throw new Exception(
                    String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
            }
        }

        #endregion Validation

        /// <summary>
        /// Schreibt den Header.
        /// </summary>
        /// <param name="header">Header</param>
        protected void WriteHeader(TableHeader header)
        {
            IsInitializeValidation();
            // The file must already exist, because FileMode.Open throws otherwise;
            // CreateNewDataSource runs the header write only after it has made the file.
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                fs.Seek(0, SeekOrigin.Begin);
                // The header overwrites the first bytes of the file, which the row area never uses
                // because rows start at TableHeader.Length.
                header.Write(new BinaryWriter(fs));
                fs.Flush();
                fs.Close();
            }
        }

        /// <summary>
        /// Liest den Header.
        /// </summary>
        /// <returns>Header</returns>
        protected TableHeader ReadHeader()
        {
            TableHeader result = new TableHeader();
            IsInitializeValidation();
            // The header is read before the tags are checked, so a file with wrong tags fails only
            // after the whole header has been read.
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                fs.Seek(0, SeekOrigin.Begin);
                result.Read(new BinaryReader(fs));
                fs.Close();
            }
            // Every caller goes through this check, so each read or write of rows fails on a file
            // whose tags do not match.
            HeaderValidation(result);
            return result;
        }

        /// <summary>
        /// Vergrößert die Datenquelle.
        /// </summary>
        private void EnlargeDataSource()
        {
            // Reading first both validates the file and keeps the current WritePosition,
            // NextPrimaryKey and Count, which the header rewrite below carries over.
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                Byte[] b = new Byte[DefaultSize];
                for (Int32 i = 0; i < b.Length; i++)
                { b[i] = 0xFF; }
                // Appending at the end leaves existing rows in place; the new bytes are 0xFF like
                // the padding of a new file.
                fs.Seek(0, SeekOrigin.End);
                fs.Write(b, 0, b.Length);
                fs.Flush();
                fs.Close();
            }
            // Header aktualisieren
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            // Size follows the file length by whole blocks: a new file has Size 1024, and after
            // one enlargement it is 2048.
            header.Size += DefaultSize;
            WriteHeader(header);
            return;
        }

        /// <summary>
        /// Erstellt eine neue Datenquelle.
        /// </summary>
        private void CreateNewDataSource()
        {
            // CreateNew throws if the file exists; Initialize calls this only after File.Exists
            // has returned false.
            using (FileStream fs = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                Byte[] b = new Byte[DefaultSize];
                for (Int32 i = 0; i < b.Length; i++)
                { b[i] = 0xFF; }
                fs.Write(b, 0, b.Length);
                fs.Flush();
                fs.Close();
            }
            // The header is written over the start of the padding just written, so the file stays
            // 1024 bytes long.
            TableHeader header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Version = TableHeader.DefaultVersion.ToBytes();
            header.Size = DefaultSize;
            // The first row goes directly after the header, which is also where every scan starts.
            header.WritePosition = TableHeader.Length;
            // Primary keys start at zero and are handed out by Insert.
            header.NextPrimaryKey = 0;
            header.Count = 0;
            WriteHeader(header);
            return;
        }
        #region Interface-IDatabase

        /// <summary>
        /// Initialisiert die Datenquelle.
        /// </summary>
        public void Initialize()
        {
            // A missing Source is rejected before the flag is set, so a later call with a valid
            // Source can still initialize.
            if (String.IsNullOrEmpty(Source))
            {
                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            }
            // A second call without Deinitialize in between is refused.
            if (IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            }
            // This must happen before CreateNewDataSource and ReadHeader, because both go through
            // IsInitializeValidation.
            IsInitialize = true;
            if (!File.Exists(Source))
            {
                // Neue Datenquelle erstellen
                CreateNewDataSource();
            }
            // Header auslesen
            TableHeader header = ReadHeader();
            // The first four header version bytes become the version's four parts, in the same
            // order that TableVersion.ToBytes produced them at creation.
            pVersion = new TableVersion(
                header.Version[0],
                header.Version[1],
                header.Version[2],
                header.Version[3]);
            return;
        }

        /// <summary>
        /// Beendet den Status der Anwendung.
        /// </summary>
        public void Deinitialize()
        {
            // After this every data method throws again until Initialize is called; the file
            // itself is left as it is.
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Gibt alle Datensätze zurück.
        /// </summary>
        /// <returns></returns>
        public IList<DataLoggerInfoRow> Select()
        {
            // Rows are read back to back from here, one slot per counted record.
            Int64 offset = TableHeader.Length;

            IsInitializeValidation();
            List<DataLoggerInfoRow> result = new List<DataLoggerInfoRow>();
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                // header.Count includes deleted rows, so every written slot is read to keep the
                // reader aligned, even those that are not returned.
                for (UInt32 iCount = 0; iCount < header.Count; iCount++)
                {
                    DataLoggerInfoRow row = new DataLoggerInfoRow();
                    row.Read(reader);
                    // Rows flagged as deleted are skipped, so the result holds only live rows in
                    // file order.
                    if (!row.IsDeleted) result.Add(row);
                }
            }
            return result;
        }

        /// <summary>
        /// Liest einen Datensatz.
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>Datensatz</returns>
        public DataLoggerInfoRow SelectOne(UInt32 id)
        {
            Int64 offset = TableHeader.Length;

            IsInitializeValidation();
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                for (UInt32 iCount = 0; iCount < header.Count; iCount++)
                {
                    DataLoggerInfoRow row = new DataLoggerInfoRow();
                    row.Read(reader);
                    // The first live row with the ID wins; a deleted row with the same ID is
                    // passed over.
                    if (!row.IsDeleted && row.ID == id)
                    {
                        return row;
                    }
                }
            }
            // Null means no live row has this ID, whether it never existed or was removed.
            return null;
        }

        /// <summary>
        /// Gibt die Anzahl an Datensätzen zurück.
        /// </summary>
        /// <returns>Anzahl</returns>
        public UInt32 SelectCount()
        {
            UInt32 result = 0;
            Int64 offset = TableHeader.Length;

            IsInitializeValidation();
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                for (UInt32 iCount = 0; iCount < header.Count; iCount++)
                {
                    DataLoggerInfoRow row = new DataLoggerInfoRow();
                    row.Read(reader);
                    // Counts only live rows, so this can be lower than header.Count, for example 2
                    // after three inserts and one removal.
                    if (!row.IsDeleted) result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Fügt einen Datensatz ein.
        /// </summary>
        /// <param name="row">Datensatz</param>
        /// <returns>Datensatz</returns>
        public DataLoggerInfoRow Insert(DataLoggerInfoRow row)
        {
            IsInitializeValidation();
            TableHeader header = ReadHeader();            
            // The caller's row object is changed in place, and its ID comes from the header
            // counter, not from the caller.
            row.ID = header.NextPrimaryKey;
            // Space counts as full as soon as the write position plus four row lengths reaches
            // Size; for example, with a write position of 600, a row length of 100 and a Size of
            // 1024, 600 + 400 = 1000 stays below 1024, so no growth happens, while a write
            // position of 700 gives 1100 and enlarges the file.
            if ((header.WritePosition + 4 * DataLoggerInfoRow.Length) >= header.Size)
            {
                EnlargeDataSource();
                // EnlargeDataSource rewrote the header with a larger Size, so the local copy is
                // refreshed before it is written back below.
                header = ReadHeader();
            }
            // Daten schreiben
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // The row goes to the slot after the last one written; deleted slots are never
                // reused.
                fs.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(fs));
                fs.Flush();
                fs.Close();
            }
            // Header aktualisieren
            header.NextPrimaryKey++;
            header.WritePosition += DataLoggerInfoRow.Length;
            header.Count++;
            WriteHeader(header);
            return row;
        }

        /// <summary>
        /// Gibt den Wert der LoggerID zurück.
        /// </summary>
        /// <param name="serialNumber">Seriennummer</param>
        /// <returns></returns>
        public UInt32[] GetDataLoggerID(String serialNumber)
        {
            Int64 offset = TableHeader.Length;

            List<UInt32> result = new List<UInt32>();
            IsInitializeValidation();
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                for (UInt32 iCount = 0; iCount < header.Count; iCount++)
                {
                    DataLoggerInfoRow row = new DataLoggerInfoRow();
                    row.Read(reader);
                    // Stored strings are padded with NUL characters, so those are stripped first,
                    // then whitespace; the argument is trimmed too, and the comparison ignores
                    // case.
                    if ((row.IsDeleted != true) &&
                        (String.Compare(row.SerialNumber.Trim(new Char[] { '\0' }).Trim(), serialNumber.Trim(), true) == 0))
                    {
                        result.Add(row.ID);
                    }
                }
            }
            // All live rows with this serial number are returned; the array is empty if none
            // match.
            return result.ToArray();
        }

        /// <summary>
        /// Gibt den Wert der LoggerID zurück.
        /// </summary>
        /// <param name="serialNumber">Seriennummer</param>
        /// <param name="description">Standort</param>
        /// <param name="company">Firma</param>
        /// <param name="street">Straße</param>
        /// <param name="zipCode">Postleitzahl</param>
        /// <param name="location">Ort</param>
        /// <param name="phone">Telefon</param>
        /// <param name="deviceTyp">Gerätetyp</param>
        /// <param name="firmwareVersion">Firmwareversion</param>
        /// <returns></returns>
        public UInt32? GetDataLoggerID(
            String serialNumber, String description, String company, String street, String zipCode,
            String location, String phone, String deviceTyp, Version firmwareVersion)
        {
            Int64 offset = TableHeader.Length;

            IsInitializeValidation();
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                for (UInt32 iCount = 0; iCount < header.Count; iCount++)
                {
                    DataLoggerInfoRow row = new DataLoggerInfoRow();
                    row.Read(reader);
                    // Every text field must match after the same NUL and whitespace trimming and a
                    // case-insensitive compare, and the firmware version must be equal; a null
                    // string argument makes Trim throw.
                    if ((row.IsDeleted != true) &&
                        (String.Compare(row.SerialNumber.Trim(new Char[] { '\0' }).Trim(), serialNumber.Trim(), true) == 0) &&
                        (String.Compare(row.Description.Trim(new Char[] { '\0' }).Trim(), description.Trim(), true) == 0) &&
                        (String.Compare(row.Company.Trim(new Char[] { '\0' }).Trim(), company.Trim(), true) == 0) &&
                        (String.Compare(row.Street.Trim(new Char[] { '\0' }).Trim(), street.Trim(), true) == 0) &&
                        (String.Compare(row.ZipCode.Trim(new Char[] { '\0' }).Trim(), zipCode.Trim(), true) == 0) &&
                        (String.Compare(row.Location.Trim(new Char[] { '\0' }).Trim(), location.Trim(), true) == 0) &&
                        (String.Compare(row.Phone.Trim(new Char[] { '\0' }).Trim(), phone.Trim(), true) == 0) &&
                        (String.Compare(row.DeviceTyp.Trim(new Char[] { '\0' }).Trim(), deviceTyp.Trim(), true) == 0) &&
                        (row.FirmwareVersion.Equals(firmwareVersion)))
                    {
                        // Only the first live row matching every field is returned, even if later
                        // rows match too.
                        return row.ID;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gibt den Wert der LoggerID zurück.
        /// </summary>
        /// <param name="serialNumber">Seriennummer</param>
        /// <param name="deviceTyp">Gerätetyp</param>
        /// <returns></returns>
        public UInt32? GetDataLoggerID(String serialNumber, String deviceTyp)
        {
            Int64 offset = TableHeader.Length;

            IsInitializeValidation();
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                for (UInt32 iCount = 0; iCount < header.Count; iCount++)
                {
                    DataLoggerInfoRow row = new DataLoggerInfoRow();
                    row.Read(reader);
                    // Matches on serial number and device type only, with the same trimming and
                    // case-insensitive comparison as the other overloads.
                    if ((row.IsDeleted != true) &&
                        (String.Compare(row.SerialNumber.Trim(new Char[] { '\0' }).Trim(), serialNumber.Trim(), true) == 0) &&
                        (String.Compare(row.DeviceTyp.Trim(new Char[] { '\0' }).Trim(), deviceTyp.Trim(), true) == 0))
                    {
                        return row.ID;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Aktualisiert einen Datensatz.
        /// </summary>
        /// <param name="updateRow">Datensatz</param>
        public Boolean Update(DataLoggerInfoRow updateRow)
        {
            Int64 offset = TableHeader.Length;
            // After a row is read, the stream sits just past it, and this length steps back to its
            // start.
            Int64 offsetIncrement = DataLoggerInfoRow.Length;

            IsInitializeValidation();
            TableHeader header = ReadHeader();
            using (FileStream fs = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                for (UInt32 iCount = 0; iCount < header.Count; iCount++)
                {
                    DataLoggerInfoRow row = new DataLoggerInfoRow();
                    row.Read(reader);
                    // Only a live row can be updated; because of this, Remove must flag the row it
                    // loaded, not the stored one, before handing it over.
                    if (!row.IsDeleted && row.ID == updateRow.ID)
                    {
                        BinaryWriter writer = new BinaryWriter(fs);
                        // Example: if the match is the third row, the reader stands at
                        // TableHeader.Length plus three row lengths, and subtracting one length
                        // puts the writer at the start of that row, so it is overwritten in place.
                        writer.BaseStream.Seek(reader.BaseStream.Seek(0, SeekOrigin.Current) - offsetIncrement, SeekOrigin.Begin);
                        updateRow.Write(writer);
                        // Only the first live row with the matching ID is rewritten; the header is
                        // not touched, so the count and positions stay as they are.
                        return true;
                    }
                }
            }
            // False means no live row with that ID was found and nothing was written.
            return false;
        }

        /// <summary>
        /// Entfernt einen Datensatz.
        /// </summary>
        /// <param name="loggerID">LoggerId</param>
        public Boolean Remove(UInt32 loggerID)
        {
            Boolean result = false;
            // A row that is missing or already deleted gives null here, so Remove returns false
            // without writing.
            DataLoggerInfoRow row = SelectOne(loggerID);
            if (row == null) return false;
            // The row is only flagged in memory; Update finds the stored copy, which is still
            // live, by its ID and overwrites it with the flagged version.
            row.Delete();
            result = Update(row);
            return result;
        }

        #endregion Interface-IDatabase
    }
}
