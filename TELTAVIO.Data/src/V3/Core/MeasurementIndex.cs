using System;
using System.IO;
using System.Collections.Generic;

using T = TELTAVIO.Data.V3.Core.MeasurementIndex;

namespace TELTAVIO.Data.V3.Core
{
    ///////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Bietet den Zugriff auf den physikalischen Indestabellenspeicher.
    /// </summary>
    public class MeasurementIndex : IDataTable
    {
        /// <summary>
        /// Standartdefinition für die Erweiterungsgröße in Bytes.
        /// </summary>
        private static readonly long DefaultEnlargeSize = MeasurementIndexRow.Length * 50;

        /// <summary>
        /// Begintext des Formattag.
        /// </summary>
        private const string FormatTagBegin = "TELTAVIO-MIT";
        /// <summary>
        /// Endtext des Formattag.
        /// </summary>
        private const string FormatTagEnd = "EMIT";

        /// <summary>
        /// Gibt das Gerätecharakteristikum an.
        /// </summary>
        private string deviceTyp;

        /// <summary>
        /// True wenn das Element bereits desposed wurde.
        /// True when the object was disposed.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Variable für die Eigenschaft Source
        /// </summary>
        private string pSource = string.Empty;

        /// <summary>
        /// Variable für die Eigenschaft Version
        /// </summary>
        private TableVersion pVersion = null;

        /// <summary>
        /// Variable für die Eigenschaft MasurementTable
        /// </summary>
        private IMeasurementDataTable masurementTable;
        /// <summary>
        /// Variable für die Eigenschaft DataAdapter
        /// </summary>
        private TELTAVIODataAdapter dataAdapter;

        /// <summary>
        /// Variable für die Eigenschaft IsInitialize
        /// </summary>
        private bool isInitialize;

        /// <summary>
        /// Initialisiert eine neue Instanz vom Typ <see cref="MeasurementIndex" />.
        /// </summary>
        /// <param name="DataAdapter">Der DataAdapter der die gesamte Tabelle verwaltet.</param>
        /// <param name="measurementTable">Die Messtabelle.</param>
        public MeasurementIndex(TELTAVIODataAdapter DataAdapter, IMeasurementDataTable measurementTable)
        {
            // The table is unusable until Initialize has been called. Until then, every read or
            // write throws.
            IsInitialize = false;

            // Setzt den Standard
            pVersion = TableHeader.DefaultVersion;

            this.DataAdapter = DataAdapter;
            MasurementTable = measurementTable;
        }

        /// <summary>
        /// Finalisiert eine Instanz der <see cref="MeasurementIndex" />-Klasse.
        /// </summary>
        ~MeasurementIndex()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Gibt den Zugriff auf den Inhalt des physikalischen Speichers frei.
        /// </summary>
        public string Source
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
        /// Definiert die zugreifenden Gerätekonfigurationsdaten.
        /// </summary>
        public string DeviceTyp
        {
            get => deviceTyp;

            set => deviceTyp = value;
        }

        /// <summary>
        /// Gets the version. Die Tabellenversion.
        /// </summary>
        /// <value>Die Tabellenversion.</value>
        public TableVersion Version
        {
            get
            {
                return pVersion;
            }
        }

        /// <summary>
        /// Gibt die Länge einer Zeile in Bytes.
        /// </summary>
        public int RowLength
        {
            get { return MeasurementIndexRow.Length; }
        }

        /// <summary>
        /// Gibt die Messtabelle oder dessen Zählindex an.
        /// </summary>
        public IMeasurementDataTable MasurementTable
        {
            get => masurementTable;

            private set => masurementTable = value;
        }
        /// <summary>
        /// Gibt den Datenadapter für den Zugriff auf die gesamte Tabelle bestehend aus Einzeldateien.
        /// </summary>
        public TELTAVIODataAdapter DataAdapter
        {
            get => dataAdapter;

            private set => dataAdapter = value;
        }

        /// <summary>
        /// Initialisiert die Tabelle.
        /// Initialize the table.
        /// </summary>
        /// <returns><value>True</value> wenn kein Fehler aufgetreten ist.</returns>
        public bool Initialize()
        {
            // Der physikalische Quellname muß vor dem Initialisieren definiert sein.
            if (string.IsNullOrEmpty(Source)) throw new InvalidOperationException(
                "Source muß vor den Aufruf von Initialize definiert sein.");

            // Tabelle kann nur einmalig initialisiert werden.
            if ((IsInitialize) && (File.Exists(Source))) throw new InvalidOperationException(
                "Der TotalIndex wurde bereits initialisiert.");

            // Die Initialisierung erfolgt jetzt durchgängig.
            IsInitialize = true;

            // A missing file is created here with an empty header and the call returns false.
            // IsInitialize is already true at this point because WriteHeader and ReadHeader refuse
            // to run without it, so this flag must stay set before CreateNewDataSource.
            if (!File.Exists(Source))
            {
                CreateNewDataSource();
                return false;
            }
            else
            {
                // ReadHeader has already checked both format tags. The version is taken from the
                // first four header version bytes.
                TableHeader h = ReadHeader();

                // The tags are compared without regard to case.
                if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0) throw new Exception(
                    string.Format("Die Quelle \"{0}\" hat ein ungültiges Format.", Source));

                pVersion = new TableVersion(h.Version[0], h.Version[1], h.Version[2], h.Version[3]);
                return true;
            }
        }

        /// <summary>
        /// Setzt die Tabelle zurück, so als ob sie noch nie initialisiert worden ist.
        /// Deinitialize the table.
        /// </summary>
        public void Deinitialize()
        {
            // Only the in-memory state is reset. The file stays as it is, so a later Initialize
            // reads it again.
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Erweitert den physikalischen Speicher um die übergebend Anzahl der Datenzeilen.
        /// </summary>
        /// <param name="count">Die Anzahl an Datenzeilen.</param>
        public void EnlargeMemory(long count)
        {
            // The count is in rows and is turned into bytes. For example, 10 rows give 10 *
            // RowLength bytes.
            long maxSize = count * MeasurementIndexRow.Length;
            EnlargeDataSource(maxSize);
        }

        /// <summary>
        /// Gets all rows between the maximum count.
        /// </summary>
        /// <param name="maximumCount">The maximum count.</param>
        /// <returns>Gefilterter Inhalt der Tabelle.</returns>
        public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
        {
            List<IDataRow> L = new List<IDataRow>();
            long startPosition = TableHeader.Length;
            long rowLength = MeasurementIndexRow.Length;

            IsInitializeValidation();
            TableHeader h = ReadHeader();

            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                long baseRowIndex = 0;
                if (currentPosition != null)
                {
                    // A position past the end starts over; at the end nothing is read, so a paging
                    // loop ends.
                    if (currentPosition.TotalIndex > Convert.ToInt64(h.Count))
                    {
                        currentPosition.Reset();
                    }
                    baseRowIndex = currentPosition.TotalIndex;
                }

                reader.BaseStream.Seek(startPosition + baseRowIndex * rowLength, SeekOrigin.Begin);

                // Die Tabelle enthält alle Zeilen. Bis zum Tabelleneide oder bis zur maximalen Anzahl 
                // lesen.
                for (long i = baseRowIndex; i < (long)h.Count && L.Count < maximumCount; i++)
                {
                    // Eine neue Zeile erzeugen.
                    MeasurementIndexRow row = new MeasurementIndexRow();

                    // Die Zeile von der Festplatte lesen.
                    row.Read(reader);

                    // Die Zeile darf nicht als gelöscht markiert sein.
                    if (!row.IsDeleted) L.Add(row);

                    if (currentPosition != null)
                    {
                        // The position advances for deleted rows too, so the next call continues
                        // after the rows that were skipped. It does not continue after the last
                        // returned row.
                        currentPosition.NextIndex();
                    }
                }

                s.Close();
            }

            // The result is handed out read-only.
            return L.AsReadOnly();
        }
        /// <summary>
        /// Find a data set related to a primary key.
        /// </summary>
        /// <param name="recordID">The primary key.</param>
        /// <returns>Found data sets.</returns>
        public IList<MeasurementIndexRow> Select(ulong recordID)
        {
            List<MeasurementIndexRow> L = new List<MeasurementIndexRow>();
            long startPosition = TableHeader.Length;
            long rowLength = MeasurementIndexRow.Length;

            IsInitializeValidation();
            TableHeader h = ReadHeader();

            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                for (ulong i = 0; i < h.Count; i++)
                {
                    // Create a fresh row.
                    MeasurementIndexRow row = new MeasurementIndexRow();

                    // Set the position for reverse reading.
                    reader.BaseStream.Seek(startPosition + (long)h.Count * rowLength - ((long)i + 1) * rowLength, SeekOrigin.Begin);
                    // Read row from stream.
                    row.Read(reader);

                    // Compare rowID
                    if (!row.IsDeleted && row.RecordID == recordID)
                    {
                        L.Add(row);
                    }
                }

                s.Close();
            }

            return L;
        }
        /// <summary>
        /// Find a data set related to a date interval.
        /// </summary>
        /// <param name="dateFrom">Start date.</param>
        /// <param name="dateTo">End date.</param>
        /// <returns>Found data sets.</returns>
        public IList<MeasurementIndexRow> Select(DateTime dateFrom, DateTime dateTo)
        {
            List<MeasurementIndexRow> L = new List<MeasurementIndexRow>();
            long startPosition = TableHeader.Length;
            long rowLength = MeasurementIndexRow.Length;

            IsInitializeValidation();
            TableHeader h = ReadHeader();

            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                for (ulong i = 0; i < h.Count; i++)
                {
                    // Create a fresh row.
                    MeasurementIndexRow row = new MeasurementIndexRow();

                    // Set the position for reverse reading.
                    reader.BaseStream.Seek(startPosition + (long)h.Count * rowLength - ((long)i + 1) * rowLength, SeekOrigin.Begin);
                    // Read row from stream.
                    row.Read(reader);

                    // Compare record start time.
                    if (!row.IsDeleted &&
                        row.RecordStartTime >= dateFrom &&
                        row.RecordStartTime <= dateTo)
                    {
                        L.Add(row);
                    }
                }

                s.Close();
            }

            return L;
        }

        /// <summary>
        /// Inserts the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns>Einen Schlüssel der auf die eingefügte Zeile verweist.</returns>
        public MeasurementIndexRow Insert(MeasurementIndexRow row)
        {
            IsInitializeValidation();
            TableHeader h = ReadHeader();

            // Set primary key.
            row.ID = h.NextPrimaryKey;

            // Genügend Platz noch im bestehenden Speicher vorhanden?
            if (h.WritePosition + MeasurementIndexRow.Length * 4 >= h.Size)
            {
                // Speicher vergrößern.
                EnlargeDataSource();
                // Header aktualisieren.
                h = ReadHeader();
            }

            // Schreiben der Daten.
            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Setze den Zeiger auf das Ende.
                s.Seek(h.WritePosition, SeekOrigin.Begin);
                // The row is written before the header, so the new Count and WritePosition only
                // cover data that is already on disk.
                row.Write(new BinaryWriter(s));
                s.Flush();
                s.Close();
            }

            // Header aktualisieren.
            h.NextPrimaryKey++;
            // WritePosition and Count move together. Row i always lies at TableHeader.Length + i *
            // RowLength, and every reader relies on that layout.
            h.WritePosition += MeasurementIndexRow.Length;
            h.Count++;
            // Header schreiben.
            WriteHeader(h);

            return row;
        }
        /// <summary>
        /// Inserts the specified rows enumerable.
        /// </summary>
        /// <param name="rows">The rows.</param>
        public void Insert(IEnumerable<MeasurementIndexRow> rows)
        {
            // Rows are inserted one at a time. Each insert reads and writes the header, and each
            // row gets its own next primary key.
            foreach (var row in rows) Insert(row);
        }

        /// <summary>
        /// Update the specified row.
        /// </summary>
        /// <param name="updateRow">The row.</param>
        /// <returns>True wenn eine Zeile aktualisiert wurde.</returns>
        public bool Update(MeasurementIndexRow updateRow)
        {
            long startPosition = TableHeader.Length;
            long rowLength = MeasurementIndexRow.Length;
            bool retHasUpdate = false;

            IsInitializeValidation();
            TableHeader h = ReadHeader();

            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(s);

                // Überprüfung jeder Zeile
                for (ulong i = 0; i < h.Count; i++)
                {
                    // Create a fresh row.
                    MeasurementIndexRow row = new MeasurementIndexRow();

                    // Set the position for reverse reading.
                    reader.BaseStream.Seek(startPosition + (long)h.Count * rowLength - ((long)i + 1) * rowLength, SeekOrigin.Begin);
                    // Read row from stream.
                    row.Read(reader);

                    // Compare rowID
                    if (!row.IsDeleted && row.ID == updateRow.ID)
                    {
                        BinaryWriter writer = new BinaryWriter(s);
                        // The row is written back at the exact offset it was read from, so it
                        // replaces itself in place and the row count does not change.
                        writer.BaseStream.Seek(startPosition + (long)h.Count * rowLength - ((long)i + 1) * rowLength, SeekOrigin.Begin);
                        updateRow.Write(writer);

                        retHasUpdate = true;
                        break;
                    }
                }

                s.Close();
            }

            return retHasUpdate;
        }
        /// <summary>
        /// Remove all rows which primary ID equals the record ID.
        /// </summary>
        /// <param name="recordID">Record ID.</param>
        /// <returns>True if any row removed.</returns>
        public bool Remove(ulong recordID)
        {
            // Select matches on RecordID, but Update matches on the row's ID. Each found row is
            // therefore updated through its own primary key. The row is only flagged as deleted
            // and keeps its space in the file.
            IList<MeasurementIndexRow> indexRows = Select(recordID);
            if (indexRows == null || indexRows.Count == 0) return false;

            foreach (var indexRow in indexRows)
            {
                indexRow.Delete();
                Update(indexRow);
            }

            return true;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {

            // Do not change this code. Put cleanup code in Dispose(bool disposing).
            Dispose(true);
            // The finalizer is skipped once Dispose has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only the flag is set. This class holds no open stream between calls, because
                // every method opens and closes its own FileStream.
                disposed = true;
            }
        }

        protected bool IsInitialize { get => isInitialize; private set => isInitialize = value; }

        /// <summary>
        /// Validiert die Initialisierung und wirft eine ausformulierte Ausnahme wenn die Tabelle nicht initalisiert worden ist.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize) throw new InvalidOperationException(
                "Die Tabelle wurde noch nicht initialisiert.");
        }

        /// <summary>
        /// Validierung des formaltechnisch zulässigen Inhaltes.
        /// </summary>
        /// <param name="h">Der Header der Quelle.</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Both tags must match, and case is ignored. Every ReadHeader call runs this check, so
            // every operation rejects a file with a foreign header.
            if (string.Compare(h.FormatTagBegin, T.FormatTagBegin, true) != 0)
            {
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            }

            if (string.Compare(h.FormatTagEnd, T.FormatTagEnd, true) != 0)
            {
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
            }
        }

        /// <summary>
        /// Write the header to the serialized memory.
        /// </summary>
        /// <param name="header">Zu schreibender Header.</param>
        protected void WriteHeader(TableHeader header)
        {
            IsInitializeValidation();

            // The header always occupies the start of the file and is overwritten in place.
            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Setze den Zeiger auf den Anfang des Speichers.
                s.Seek(0, SeekOrigin.Begin);
                header.Write(new BinaryWriter(s));
                s.Flush();
                s.Close();
            }
        }
        /// <summary>
        /// Reads the header from the serialized memory.
        /// </summary>
        /// <returns>Gelesener Header.</returns>
        protected TableHeader ReadHeader()
        {
            TableHeader h = new TableHeader();

            IsInitializeValidation();
            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                // Setze den Zeiger auf den Anfang des Speichers.
                s.Seek(0, SeekOrigin.Begin);
                h.Read(new BinaryReader(s));
                s.Close();
            }

            HeaderValidation(h);
            return h;
        }

        /// <summary>
        /// Erweitert den physikalischen Speicher um die übergebene Größe.
        /// </summary>
        private void EnlargeDataSource(long enlargeSize)
        {
            TableHeader h = ReadHeader();

            using (FileStream s = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Der Größenvergrößerungsindikator ist weiß.
                byte[] enlarger = new byte[enlargeSize];
                // The new space is filled with 0xFF bytes. Space that has been reserved but not
                // yet used is therefore never zero.
                for (int i = 0; i < enlarger.Length; i++) enlarger[i] = byte.MaxValue;

                // Setze den Zeiger auf das Ende.
                s.Seek(0, SeekOrigin.End);
                s.Write(enlarger, 0, enlarger.Length);
                s.Flush();
                s.Close();
            }

            // The tags are set again so that the header written back always passes
            // HeaderValidation.
            h.FormatTagBegin = FormatTagBegin;
            h.FormatTagEnd = FormatTagEnd;
            h.Size += enlargeSize;
            WriteHeader(h);
        }
        /// <summary>
        /// Erweitert den physikalischen Speicher um eine Standardgröße.
        /// </summary>
        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }

        /// <summary>
        /// Erstellt den physikalischen Speicher.
        /// </summary>
        private void CreateNewDataSource()
        {
            // CreateNew makes this call fail if the file already exists, so an existing table is
            // never overwritten here.
            using (FileStream s = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                // Der Größenvergrößerungsindikator ist weiß.
                byte[] enlarger = new byte[DefaultEnlargeSize];
                for (int i = 0; i < enlarger.Length; i++) enlarger[i] = byte.MaxValue;

                s.Write(enlarger, 0, enlarger.Length);
                s.Flush();
                s.Close();
            }

            TableHeader h = new TableHeader();
            h.FormatTagBegin = FormatTagBegin;
            h.FormatTagEnd = FormatTagEnd;
            h.Version = TableHeader.DefaultVersion.ToBytes();
            // Size is the full fill of 50 row lengths, which includes the header area. The header
            // is then written over the start of the fill.
            h.Size = DefaultEnlargeSize;
            // The first row starts right after the header, and primary keys start at 0.
            h.WritePosition = TableHeader.Length;
            h.NextPrimaryKey = 0;
            h.Count = 0;
            WriteHeader(h);
        }
    }
}
