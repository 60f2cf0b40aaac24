using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Die Logtabelle
    /// </summary>
    public class RecordInfoTable : IDataTable
    {
        #region Constructors

        public RecordInfoTable()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }
        ~RecordInfoTable()
        {
            Dispose(false);
        }

        #endregion

        #region Const Filds

        /// <summary>
        /// The begin tag is compared case-insensitively on every header read; a file whose tag
        /// differs is rejected as an invalid format.
        /// </summary>
        private const string FormatTagBegin = "TELTAVIO-RIT"; //<-- wird geändert, wenn sich die interne Felddefinition ändert
        private const string FormatTagEnd = "RECT"; //<-- wird geändert, wenn sich die interne Felddefinition ändert

        #endregion

        #region Static Fields

        /// <summary>
        /// A file grows in steps of 1000 rows when it runs out of space.
        /// </summary>
        private static readonly long DefaultEnlargeSize =
            RecordInfoRow.Length * 1000;

        #endregion

        #region Fields

        private bool disposed = false;

        #endregion

        #region Properties

        private string pSource = string.Empty;
        /// <summary>
        /// Pfad und Dateiname der Datenquelle
        /// </summary>
        public string Source
        {
            get { return pSource; }
            set { pSource = value; }
        }
        private TableVersion pVersion = null;
        /// <summary>
        /// Versionsnummer der Tabelle
        /// </summary>
        public TableVersion Version
        {
            get { return pVersion; }
        }
        /// <summary>
        /// Zeilenlänge einer rohen Datenzeile
        /// </summary>
        public int RowLength
        {
            get { return RecordInfoRow.Length; }
        }
        private bool pIsInitialize;
        /// <summary>
        /// Zeigt an, ob die Tabelle zum zugriff initialisiert wurde
        /// </summary>
        protected bool IsInitialize
        {
            get { return pIsInitialize; }
            private set { pIsInitialize = value; }
        }

        #endregion

        #region IDataTable Member

        /// <summary>
        /// Die Quelle und die Tabelle auf den Zugriff vorbereiten
        /// </summary>
        public bool Initialize()
        {
            if (string.IsNullOrEmpty(Source))
                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            if (IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            // The flag is set before the file checks, because ReadHeader and WriteHeader refuse to
            // run while it is false.
            IsInitialize = true;

            // Datei vorhanden?
            if (!File.Exists(Source))
            {
                // A missing file is created with an empty header, and false tells the caller the
                // table is new rather than opened.
                CreateNewDataSource();
                return false;
            }

            // Header Informationen lesen
            TableHeader header = ReadHeader();
            // Formatüberprüfung
            if (String.Compare(header.FormatTagBegin, FormatTagBegin, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format.", Source));

            // Informationen exportieren
            pVersion = new TableVersion(header.Version[0], header.Version[1], header.Version[2], header.Version[3]);

            return true;
        }
        /// <summary>
        /// Tabelle abschließen
        /// </summary>
        public void Deinitialize()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Vergrößert den internen Speicher um xx Datenzeilen.
        /// </summary>
        /// <param name="count">Es werden xx Datenzeilen für das Schreiben vorbereitet.</param>
        public void EnlargeMemory(long count)
        {
            // Example: count 10 grows the file by 10 × RecordInfoRow.Length bytes.
            long size = count * RecordInfoRow.Length;
            EnlargeDataSource(size);
        }
        /// <summary>
        /// Liest die Rohdaten der Tabelle
        /// </summary>
        /// <param name="maximumCount">Maximale anzahl der zu empfangenen Datenzeilen</param>
        /// <param name="currentPosition">Leserposition</param>
        public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
        {
            // Liste für die Rückgabedaten
            List<IDataRow> data = new List<IDataRow>();
            // Header Wert
            long header = TableHeader.Length;
            // Zeilen Länge
            long rowLength = RowLength;

            // Zugriff auf Tabelle möglich?
            IsInitializeValidation();

            // Tabellenheader lesen
            TableHeader Header = ReadHeader();

            // Dateistream öffnen
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(stream);

                long start = 0;
                if (currentPosition != null)
                {
                    // Once the position has passed the stored row count, reading starts over from
                    // row 0.
                    if (currentPosition.TotalIndex > Convert.ToInt64(Header.Count))
                        currentPosition.Reset();
                    start = currentPosition.TotalIndex;
                }

                // Rows start directly after the header and are packed with no gaps, so row n sits
                // at TableHeader.Length + n × RowLength.
                reader.BaseStream.Seek(header + (start * rowLength), SeekOrigin.Begin);

                // The position advances for deleted rows as well, so it counts physical rows, not
                // returned ones.
                for (long i = start; i < (long)Header.Count && data.Count < maximumCount; i++)
                {
                    RecordInfoRow row = new RecordInfoRow();
                    // Daten aus Datenzeile lesen
                    row.Read(reader);
                    // Gelöschte Zeilen überspringen
                    if (!row.IsDeleted)
                        data.Add(row);

                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                }

                stream.Close();
            }

            // Liste Zurückgeben
            return data.AsReadOnly();
        }
        /// <summary>
        /// Gibt die Anzahl der nicht gelöschten Datensätze des Roh-Datenraums zurück.
        /// </summary>
        public ulong SelectRawDataRowCount()
        {
            // zugriff auf Tabelle möglich?
            IsInitializeValidation();

            // Tabellenheader lesen
            TableHeader header = ReadHeader();

            // Count includes rows marked deleted, because Remove only sets a flag and never
            // decrements it.
            return header.Count;
        }
        /// <summary>
        /// Gibt die erste Zeile zurück, die mit der ID übereinstimmt.
        /// </summary>
        /// <param name="id">Die ID ist die PrimaryKey</param>
        public RecordInfoRow SelectFromID(ulong id)
        {
            // Liste für die Rückgabedaten
            List<RecordInfoRow> data = new List<RecordInfoRow>();
            // Header Wert
            long header = TableHeader.Length;
            // Zeilen Länge
            long rowLength = RecordInfoRow.Length;

            // Zugriff auf Tabelle möglich?
            IsInitializeValidation();

            // Tabellenheader lesen
            TableHeader Header = ReadHeader();

            // Dateistream öffnen
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(stream);

                // Rows are scanned from the last one back to the first, so the newest matching row
                // wins. Example: with Count 3, i = 0 reads row 2.
                for (ulong i = 0; i < Header.Count; i++)
                {
                    RecordInfoRow row = new RecordInfoRow();

                    // Die Zeile mit dem Index i lesen
                    reader.BaseStream.Seek(header + (((long)Header.Count * rowLength) - (((long)i + 1) * rowLength)), SeekOrigin.Begin);
                    // Daten aus Datenzeile lesen
                    row.Read(reader);
                    // Stimmen die Daten mit der übergebenen ID überein?
                    if (!row.IsDeleted && row.ID == id)
                        return row;
                }

                stream.Close();
            }

            // Nichts gefunden
            return null;
        }
        /// <summary>
        /// Gibt die erste Zeile zurück, die mit der ID übereinstimmt.
        /// </summary>
        /// <param name="recordID">Die ID ist die PrimaryKey</param>
        public RecordInfoRow SelectFromRecordID(ulong recordID)
        {
            // Liste für die Rückgabedaten
            List<RecordInfoRow> data = new List<RecordInfoRow>();
            // Header Wert
            long header = TableHeader.Length;
            // Zeilen Länge
            long rowLength = RecordInfoRow.Length;

            // Zugriff auf Tabelle möglich?
            IsInitializeValidation();

            // Tabellenheader lesen
            TableHeader Header = ReadHeader();

            // Dateistream öffnen
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(stream);

                for (ulong i = 0; i < Header.Count; i++)
                {
                    RecordInfoRow row = new RecordInfoRow();

                    // Die Zeile mit dem Index i lesen
                    reader.BaseStream.Seek(header + (((long)Header.Count * rowLength) - (((long)i + 1) * rowLength)), SeekOrigin.Begin);
                    // Daten aus Datenzeile lesen
                    row.Read(reader);
                    // Stimmen die Daten mit der übergebenen ID überein?
                    if (!row.IsDeleted && row.RecordID == recordID)
                        return row;
                }

                stream.Close();
            }

            // Nichts gefunden
            return null;
        }
        /// <summary>
        /// Fügt eine Datenzeile in die Datenbank ein
        /// </summary>
        /// <param name="row">Einzufügende Zeile</param>
        public RecordInfoRow Insert(RecordInfoRow row)
        {
            // Zugriff auf Tabelle möglich?
            IsInitializeValidation();

            // Tabellenheader lesen
            TableHeader header = ReadHeader();

            // PrimaryKey
            row.ID = header.NextPrimaryKey;

            // Platz für 4 Zeilen?
            if ((header.WritePosition + 4 * RecordInfoRow.Length) >= header.Size)
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            // Daten schreiben
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // The row goes in at WritePosition; the header is updated only after the row data
                // has been flushed.
                stream.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(stream));

                stream.Flush();
                stream.Close();
            }

            // Header daten ändern
            header.NextPrimaryKey++;
            header.WritePosition += RecordInfoRow.Length;
            header.Count++;
            WriteHeader(header);

            return row;
        }
        /// <summary>
        /// Fügt einige Datenzeilen in die Datenbank ein
        /// </summary>
        /// <param name="rows">Einzufügende Zeilen</param>
        public void Insert(IEnumerable<RecordInfoRow> rows, int row_count)
        {
            // A null sequence or a zero count returns without touching the file.
            if (rows == null || row_count == 0)
                return;

            // Zugriff auf Tabelle möglich?
            IsInitializeValidation();

            // Tabellenheader lesen
            TableHeader header = ReadHeader();

            long rowzize = RecordInfoRow.Length;

            // Platz für 4 Zeilen?
            if ((header.WritePosition + 4 * rowzize) >= header.Size)
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            // Daten schreiben
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                stream.Seek(header.WritePosition, SeekOrigin.Begin);
                int i = 0;
                foreach (RecordInfoRow row in rows)
                {
                    // At most row_count rows are taken, even if the sequence yields more.
                    if (i >= row_count)
                        break;

                    // Each row is given the next key before it is written, so the keys stay
                    // consecutive in file order.
                    row.ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;
                    row.Write(new BinaryWriter(stream));
                    header.WritePosition += rowzize;
                    header.Count++;
                    i++;
                }
                stream.Flush();
                stream.Close();
            }

            // Header daten ändern
            WriteHeader(header);
        }
        /// <summary>
        /// Überschreibt die Werte anhand des Primary Keys [ID]. Die ID wird nicht übertragen.
        /// </summary>
        /// <param name="updateRow">Zu überschreibende Zeile</param>
        public bool Update(RecordInfoRow updateRow)
        {
            // Header Wert
            long header = TableHeader.Length;
            // Zeilen Länge
            long rowLength = RecordInfoRow.Length;
            // Datensatz wurde gefunden
            bool dataRowFind = false;

            // Zugriff auf Tabelle möglich?
            IsInitializeValidation();

            // Tabellenheader lesen
            TableHeader Header = ReadHeader();

            // Dateistream öffnen
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(stream);

                // alle Zeilen wiederholen
                for (ulong i = 0; i < Header.Count; i++)
                {
                    RecordInfoRow row = new RecordInfoRow();

                    // Die Zeile mit dem Index i lesen
                    reader.BaseStream.Seek(header + (((long)Header.Count * rowLength) - (((long)i + 1) * rowLength)), SeekOrigin.Begin);
                    // Daten aus Datenzeile lesen
                    row.Read(reader);
                    // Stimmen die Daten mit der übergebenen ID überein?
                    if (!row.IsDeleted && row.ID == updateRow.ID)
                    {
                        // Die Zeile mit dem Index i zum schreiben positionieren
                        BinaryWriter writer = new BinaryWriter(stream);
                        writer.BaseStream.Seek(header + (((long)Header.Count * rowLength) - (((long)i + 1) * rowLength)), SeekOrigin.Begin);
                        // The whole row is written from updateRow, including its flags; this is
                        // how Remove persists the deleted bit.
                        updateRow.Write(writer);
                        // Datensatz wurde gefunden
                        dataRowFind = true;
                        // Wiederholung abbrechen
                        break;
                    }
                }

                stream.Close();
            }

            return dataRowFind;
        }
        /// <summary>
        /// Eliminiert die Datensatz Zeile unwideruflich. 
        /// </summary>
        /// <returns>True wenn eine Datenzeile gelöscht wurde oder Flase wenn für die ID keine Datenzeile gefunden wurde</returns>
        public bool Remove(ulong recordID)
        {
            bool updated = false;
            RecordInfoRow data = SelectFromRecordID(recordID);
            if (data == null)
                return false;
            // Deletion is logical: the row stays in the file and only its deleted bit is written
            // back through Update.
            data.Delete();
            updated = Update(data);
            return updated;
        }
        /// <summary>
        /// Eliminiert alle übergeben Datensatz Zeilen
        /// </summary>
        public void Remove(ulong[] recordIDs)
        {
            foreach (ulong recordID in recordIDs)
            {
                Remove(recordID);
            }
        }
        /// <summary>
        /// Reorganisiert die Daten.
        /// </summary>
        public void DataReorganization(IProgressState ProgressState)
        {
            // Live rows are copied in blocks of 10000; a short block ends the loop.
            int blockSize = 10000;
            RowPosition currentPosition = new RowPosition();
            IList<IDataRow> readRows;
            RecordInfoTable datatable = new RecordInfoTable();
            string sourceName = this.Source;
            string tempName = Path.ChangeExtension(sourceName, ".tmp");
            // The old file is kept under the source name plus ".bak", which replaces any earlier
            // backup.
            string backupName = this.Source + ".bak";

            datatable.Source = tempName;
            // eventuell vorhandene Datei löschen
            if (File.Exists(datatable.Source))
                File.Delete(datatable.Source);

            // tabelle initialisieren
            datatable.Initialize();

            // The progress maximum comes from Count, which includes deleted rows, so the steps
            // actually added can fall short of it.
            ulong rowCount = this.SelectRawDataRowCount();
            if (ProgressState != null)
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(rowCount));

            do
            {
                // lies daten in den arbeitsspeicher
                readRows = this.SelectRaw(blockSize, currentPosition);

                // schreibe daten in anderer Datei
                datatable.Insert(readRows.Cast<RecordInfoRow>(), readRows.Count);

                if (ProgressState != null)
                    ProgressState.ActualProgressStep.AddStep(Convert.ToDouble(readRows.Count));
            } while (readRows.Count == blockSize);

            // alte Datei löschen
            if (File.Exists(backupName))
                File.Delete(backupName);

            // datei umbenennen
            File.Move(sourceName, backupName);
            File.Move(tempName, sourceName);

            // Any remaining progress is filled up, since deleted rows were never added as steps.
            if (ProgressState != null && ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep)
            {
                ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
            }
        }

        #endregion

        #region Base Members

        /// <summary>
        /// Dispose im Dispose Pattern 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose im Dispose Pattern 
        /// </summary>
        /// <param name="disposing">true - aufruf aus der Dispose Methode, false - Aufruf aus dem Destruktor</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        #endregion

        #region Private and Protected Members

        /// <summary>
        /// Überprüft ob der Zugriff auf die Tabelle möglich ist.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize)
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
        }
        /// <summary>
        /// Überpüft den Header
        /// </summary>
        /// <param name="h">Der Header der zu überprüfenden Tabelle.</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            if (String.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            // Unlike Initialize, this check also compares the end tag, again ignoring case.
            if (String.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
        }

        /// <summary>
        /// Header in Datenquelle schreiben
        /// </summary>
        /// <param name="header">Zu schreibender Header</param>
        protected void WriteHeader(TableHeader header)
        {
            // initialisieren muß erfolgt sein
            IsInitializeValidation();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                stream.Seek(0, SeekOrigin.Begin);
                header.Write(new BinaryWriter(stream));
                stream.Flush();
                stream.Close();
            }
        }
        /// <summary>
        /// Header aus Datenquelle lesen
        /// </summary>
        protected TableHeader ReadHeader()
        {
            TableHeader header = new TableHeader();

            // initialisieren muß erfolgt sein
            IsInitializeValidation();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                stream.Seek(0, SeekOrigin.Begin);
                header.Read(new BinaryReader(stream));
                stream.Close();
            }

            // Überprüfung durchführen
            HeaderValidation(header);

            return header;
        }

        #endregion

        #region ( private ) Methods

        /// <summary>
        /// Vergrößert den internen Speicher (Datenquelle)
        /// </summary>
        /// <param name="enlargeSize">Vergrößern um n Byte</param>
        private void EnlargeDataSource(long enlargeSize)
        {
            // Header Informationen lesen
            TableHeader header = ReadHeader();

            // Datenquelle vergrößern
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Initialisierungswert
                byte[] dummy = new byte[enlargeSize];
                for (int i = 0; i < dummy.Length; i++)
                {
                    dummy[i] = 0xFF; // Initialisierungswert = 0xFF
                }
                // Dateipzeiger auf die letzte Datei-Byte positionieren
                stream.Seek((long)0, SeekOrigin.End);
                // Zusätzlichen Speicher reservieren
                stream.Write(dummy, 0, dummy.Length);

                // Datenstrom schließen
                stream.Flush();
                stream.Close();
            }

            // Header Informationen schreiben
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            // Size grows only by the appended bytes; WritePosition, Count and the key stay
            // unchanged.
            header.Size += enlargeSize;
            WriteHeader(header);
        }
        /// <summary>
        /// Vergrößert den internen Speicher (Datenquelle)
        /// </summary>
        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }
        /// <summary>
        /// Die Quelle ist ungültig. Sie wird neu angelegt.
        /// </summary>
        private void CreateNewDataSource()
        {
            // Initialisieren... Datei neu erstellen...
            using (FileStream stream = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                // Initialisierungswert
                byte[] dummy = new byte[DefaultEnlargeSize];
                for (int i = 0; i < dummy.Length; i++)
                {
                    dummy[i] = 0xFF; // Initialisierungswert = 0xFF
                }
                // Zusätzlichen Speicher reservieren
                stream.Write(dummy, 0, dummy.Length);

                stream.Flush();
                stream.Close();
            }

            // Header Informationen schreiben
            TableHeader header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Version = TableHeader.DefaultVersion.ToBytes();
            header.Size = DefaultEnlargeSize;
            // The first row begins right after the header, and keys start at 0.
            header.WritePosition = TableHeader.Length;
            header.NextPrimaryKey = 0;
            header.Count = 0;
            WriteHeader(header);
        }

        #endregion

    }
}
