using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Data.V3.Core
{
    public class RecordTable
        : IDataTable
    {
        private const String FormatTagBegin = "TELTAVIO-RRT";
        private const String FormatTagEnd = "RECT";
        private const long DefaultEnlargeSize = 10240;  // Vergrößerung um Wert

        private bool pIsInitialize;
        private bool disposed = false;
        private String pSource = String.Empty;
        private TableVersion pVersion = null;

        public RecordTable()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }
        ~RecordTable()
        {
            Dispose(false);
        }

        /// <summary>
        ///     Gibt die Datenquelle an.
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
        ///     Version der aktuellen Tabelle
        /// </summary>
        public TableVersion Version
        {
            get
            {
                return pVersion;
            }
        }

        public int RowLength
        {
            get
            {
                return RecordRow.Length;
            }
        }

        /// <summary>
        ///     Bereitet die Tabelle für einen Zugriff vor.
        /// </summary>
        /// <returns>True wenn die Initialisation erfolgreich war ist</returns>
        /// <remarks>Dies muss vorher gemacht werden (eigene Tabelle)</remarks>
        public bool Initialize()
        {
            TableHeader header;


            if (String.IsNullOrEmpty(Source))
            {
                throw new InvalidOperationException("Source muß vor den Aufruf von" +
                    " Initialize definiert sein.");
            }
            if (IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            }
            // The flag is set before the file is created, because WriteHeader and ReadHeader
            // refuse to run while it is false.
            IsInitialize = true;

            if (!File.Exists(Source))
            {
                // A missing file is created empty and false is returned. The table is still
                // initialized and usable afterwards.
                CreateNewDataSource();
                return false;
            }
            else
            {
                // ReadHeader already checks both format tags through HeaderValidation.
                header = ReadHeader();
                if (String.Compare(header.FormatTagBegin, FormatTagBegin, true) != 0)
                {
                    throw new Exception(String.Format("Die Quelle \"{0}\"" +
                                                      " hat ein ungültiges Format.", Source));
                }

                // The version is taken from the four version bytes stored in the file header.
                pVersion = new TableVersion(header.Version[0], header.Version[1],
                                            header.Version[2], header.Version[3]);
                return true;
            }
        }

        /// <summary>
        ///     Wird verwendet wenn die Tabelle nicht mehr gebraucht wird.
        /// </summary>
        public void Deinitialize()
        {
            // The table can be initialized again after this; the Source stays set.
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        /// <summary>
        ///     Vergrößert den Speicher und reserviert entsprechende Datenzellen.
        /// </summary>
        /// <param name="count">Anzahl an Datensätze die gespeichert werden können</param>
        /// <remarks>Diese Methode bereitet die Tabelle auf eine bestimmte Anzahl Zeilen vor. Um bei
        ///          der Nutzung schneller Daten einfügen zu können muss die Datenstruktur für n
        ///          Datensätze im voraus gebildet werden.</remarks>
        public void EnlargeMemory(long count)
        {
            // The size is in bytes, e.g. 1000 rows need 1000 * RecordRow.Length bytes. Note that
            // Insert writes at WritePosition, not at the end of the file.
            long size = count * RecordRow.Length;    // Größe in Byte

            EnlargeDataSource(size);

        }

        /// <summary>
        ///     Selektiert die Datenzeilen vom Anfang aus (ohne Rücksicht auf den Anwendungsfall).
        /// </summary>
        /// <param name="maximumCount">maximale Anzahl an Datenzeilen die übergeben werden sollen</param>
        /// <param name="currentPosition">aktuelle Verweismarke des Selektionsbereiches</param>
        /// <returns>Datenzeilen deren Anzahl maximale Anzahl nicht überschreitet</returns>
        /// <remarks>Selektiert von vorn beginnend die angegebene Anzahl an Datenzeilen. Gelöschte Datenzeilen
        ///          werden dabei nicht ausgegeben.</remarks>
        public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
        {
            List<IDataRow> rows = new List<IDataRow>();
            TableHeader header;
            long headerlength = TableHeader.Length;
            long rowlength = RowLength;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);
                long position = 0;
                if (currentPosition != null)
                {
                    // A saved position beyond the current header count starts the scan again
                    // from the first record. This also happens after the table has been compacted.
                    if (currentPosition.TotalIndex > Convert.ToInt64(header.Count))
                    {
                        currentPosition.Reset();            // Antidote bei Fehlern
                    }
                    position = currentPosition.TotalIndex;
                }
                

                // Unlike the filtered Select overloads, the raw scan reads forwards in file order.
                // Position is a row index counted from the first record.
                reader.BaseStream.Seek(headerlength + position * rowlength, SeekOrigin.Begin);
                // beginnt von vorn
                for (long i = position; i < Convert.ToInt64(header.Count) && rows.Count < maximumCount; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    record.Read(reader);

                    // Deleted rows are skipped but still advance currentPosition, so the position
                    // always stays a physical row index.
                    if (!record.IsDeleted)
                    {
                        rows.Add(record);
                    }

                    // soll der Datensatz der Verweismarke abtasten?
                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                }

                sourcestream.Close();
            }

            return rows.AsReadOnly();
        }

        /// <summary>
        ///     Selektiert aus der Datenquelle Zeilen bis zur maximalen Anzahl oder bis alle Zeilen eingelesen sind.
        /// </summary>
        /// <param name="dataLoggerInfoID">Filter nach der Datalogger-ID</param>
        /// <param name="maxCount">maximale Anzahl der einzulesenen Daten</param>
        /// <param name="currentPosition">die Variable wird zurückgesetzt wenn alle Zeilen eingelesen sind</param>
        /// <returns>Liste mit den Daten zur DataLogger ID</returns>
        /// <remarks>Die Methode selektiert Datenzeilen bis zur Anzahl des Parameters maxCount. Die Kontrolle
        /// erfolgt über die Verweismarke RowPosition currentPosition. Wenn die Anzahl der Daten größer ist
        /// wird die Variable currentPosition zurückgesetzt. Gelöschte Datenzeilen werden dabei nicht ausgegeben.</remarks>
        public IList<IDataRow> SelectRaw(ulong dataLoggerInfoID, uint maxCount, RowPosition currentPosition)
        {
            List<IDataRow> rows = new List<IDataRow>();
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);
                long position = 0;
                long datacount = Convert.ToInt64(header.Count);
                if (currentPosition != null)
                {
                    if (currentPosition.TotalIndex > datacount)
                    {
                        currentPosition.Reset();            // Antidote bei Fehlern
                    }
                    position = currentPosition.TotalIndex;
                }

                reader.BaseStream.Seek(headerlength + position * recordlength, SeekOrigin.Begin);
                // beginnt von vorn
                for (long i = position; i < datacount && rows.Count < maxCount; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    record.Read(reader);

                    // Only rows of this logger are returned, but every row read advances the
                    // position, matching or not.
                    if (!record.IsDeleted && record.DataLoggerInfoID == dataLoggerInfoID)
                    {
                        rows.Add(record);
                    }
                 
                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                }

                sourcestream.Close();
            }

            return rows.AsReadOnly();
        }

        /// <summary>
        ///     Anzahl der Datenzeilen in der Quelle.
        /// </summary>
        /// <returns></returns>
        /// <remarks>Diese Anzahl wird aus den Quelldaten ausgelesen (hat nichts mit Cache zu tun).</remarks>
        public ulong SelectRawDataRowCount()
        {
            // Returns the header count, which includes records marked deleted.
            IsInitializeValidation();
            TableHeader header = ReadHeader();

            return header.Count;
        }

        /// <summary>
        ///     Selektiert aus der Datenquelle einen bestimmten Datensatz.
        /// </summary>
        /// <param name="id">Identifizierer des Datensatzes</param>
        /// <returns></returns>
        public RecordRow SelectOneRecord(ulong id)
        {
            List<RecordRow> rows = new List<RecordRow>();
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);
               
                // beginnt von hinten
                for (ulong i = 0; i < header.Count; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    // The search runs from the newest record backwards, so the last live record
                    // with this ID is returned.
                    reader.BaseStream.Seek(headerlength + Convert.ToInt64(header.Count) * recordlength - (Convert.ToInt64(i) + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    if (!record.IsDeleted && record.ID == id)
                    {
                        return record;
                    }

                }

                sourcestream.Close();
            }

            return null;
        }

        /// <summary>
        ///     Selektiert die Datenzeilen von hinten aus nach der DataLoggerInfo ID.
        /// </summary>
        /// <param name="dataLoggerInfoID">DataLogger-ID</param>
        /// <param name="offset">Offset in den Datenzeilen</param>
        /// <param name="maxCount">maximale Anzahl an Datenzeilen die übergeben werden sollen</param>
        /// <param name="currentPosition">aktuelle Verweismarke des Selektionsbereiches</param>
        /// <returns>Datenzeilen deren Anzahl maximale Anzahl nicht überschreitet</returns>
        public IList<IDataRow> Select(ulong dataLoggerInfoID, uint offset, uint maxCount, RowPosition currentPosition)
        {
            List<IDataRow> rows = new List<IDataRow>();
            ulong idx = 0;
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RowLength;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);
                long position = 0;
                long count = Convert.ToInt64(header.Count);
                if (currentPosition != null)
                {
                    // currentPosition.Count holds how many matching rows earlier calls already
                    // passed. Subtracting it turns the caller's absolute offset into one relative
                    // to where this call resumes. For example, offset 50 after 30 earlier matches
                    // leaves 20 to skip here. An offset smaller than what was already passed, or a
                    // position at or past the end, restarts from the newest record.
                    if (currentPosition.Count <= offset && currentPosition.TotalIndex < count)
                    {
                        offset -= Convert.ToUInt32(currentPosition.Count);      // offset anpassen
                    }
                    else
                    {
                        currentPosition.Reset();            // Antidote bei Fehlern
                    }
                    position = currentPosition.TotalIndex;
                }

                reader.BaseStream.Seek(headerlength + position * recordlength, SeekOrigin.Begin);
                // beginnt von hinten
                for (long i = position; i < count && maxCount != 0; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    // i counts from the end of the file, so i = 0 is the newest record. With 5
                    // rows, i = 0 seeks to header + 4 rows and i = 4 seeks to header + 0.
                    reader.BaseStream.Seek(headerlength + count * recordlength - (i + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    if (!record.IsDeleted && record.DataLoggerInfoID == dataLoggerInfoID)
                    {
                        // Matching rows before the offset are skipped but still counted in idx and
                        // in currentPosition.Count, so the next call can subtract them.
                        if (idx >= offset)
                        {
                            rows.Add(record);
                            maxCount--;
                        }
                        idx++;
                        if (currentPosition != null)
                        {
                            currentPosition.Add();
                        }
                    }
                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();    // zum nächsten Datensatz weiter schiften
                    }
                }

                sourcestream.Close();
            }

            return rows.AsReadOnly();
        }

        /// <summary>
        ///     Selektiert alle Datenzeilen im Zeitbereich (Abhängigkeit zu DataLoggerInfo ID).
        /// </summary>
        /// <param name="dataLoggerInfoID">DataLogger-ID</param>
        /// <param name="dateFrom">Startdatum</param>
        /// <param name="dateTo">Enddatum</param>
        /// <returns>Datenzeilen deren Zeitstempel im Zeitbereich liegen</returns>
        public IList<RecordRow> Select(ulong dataLoggerInfoID, DateTime dateFrom, DateTime dateTo)
        {
            List<RecordRow> rows = new List<RecordRow>();
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);

                // beginnt von hinten
                for (ulong i = 0; i < header.Count; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    reader.BaseStream.Seek(headerlength + Convert.ToInt64(header.Count) * recordlength -
                        (Convert.ToInt64(i) + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    if (!record.IsDeleted && record.DataLoggerInfoID == dataLoggerInfoID && record.StartTime >= dateFrom &&
                        record.StartTime <= dateTo)
                    {
                        rows.Add(record);
                    }
                }

                sourcestream.Close();
            }

            return rows;
        }

        /// <summary>
        ///     Selektiert andere Datenzeilen im Zeitbereich (Abhängigkeit zu DataLoggerInfo ID).
        /// </summary>
        /// <param name="dataLoggerInfoID">DataLogger-ID</param>
        /// <param name="dateFrom">Startdatum</param>
        /// <param name="dateTo">Enddatum</param>
        /// <returns>Datenzeilen deren Zeitstempel im Zeitbereich liegen</returns>
        /// <param name="offset">Offset in den Datenzeilen</param>
        /// <param name="maxCount">maximale Anzahl an Datenzeilen die übergeben werden sollen</param>
        /// <param name="currentPosition">aktuelle Verweismarke des Selektionsbereiches</param>
        public IList<RecordRow> Select(ulong dataLoggerInfoID, uint offset, uint maxCount, RowPosition currentPosition, DateTime dateFrom,
                                       DateTime dateTo)
        {
            List<RecordRow> rows = new List<RecordRow>();
            ulong idx = 0;
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);
                long position = 0;
                long count = Convert.ToInt64(header.Count);
                if (currentPosition != null)
                {
                    // This works the same as the logger-only Select: the offset is reduced by
                    // matches already passed, and a position at or past the end resets it.
                    if (currentPosition.Count <= offset && currentPosition.TotalIndex < count)
                    {
                        offset -= Convert.ToUInt32(currentPosition.Count);      // offset anpassen
                    }
                    else
                    {
                        currentPosition.Reset();            // Antidote bei Fehlern
                    }
                    position = currentPosition.TotalIndex;
                }


                // beginnt von hinten
                for (long i = position; i < count && maxCount != 0; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    // Reads backwards: i = 0 is the last stored row.
                    reader.BaseStream.Seek(headerlength + count * recordlength - (i + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    if (!record.IsDeleted && record.DataLoggerInfoID == dataLoggerInfoID && record.StartTime >= dateFrom &&
                        record.StartTime <= dateTo)
                    {
                        if (idx >= offset)
                        {
                            rows.Add(record);
                            maxCount--;
                        }
                        idx++;
                        if (currentPosition != null)
                        {
                            currentPosition.Add();
                        }
                    }
                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();    // zum nächsten Datensatz weiter schiften
                    }
                }

                sourcestream.Close();
            }

            return rows.AsReadOnly();
        }

        /// <summary>
        ///     Selektiert die erste Datenzeile im Zeitbereich.
        /// </summary>
        /// <param name="dataLoggerInfoID">DataLogger-ID</param>
        /// <param name="dateFrom">Startdatum</param>
        /// <param name="dateTo">Enddatum</param>
        /// <returns>Datenzeile deren Zeitstempel im Zeitbereich liegt</returns>
        public RecordRow SelectFirst(ulong dataLoggerInfoID, DateTime dateFrom, DateTime dateTo)
        {
            RecordRow firstrecord = null;
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);

                // beginnt von hinten
                for (ulong i = 0; i < header.Count; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    reader.BaseStream.Seek(headerlength + Convert.ToInt64(header.Count) * recordlength - (Convert.ToInt64(i) + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    if (!record.IsDeleted && record.DataLoggerInfoID == dataLoggerInfoID && record.StartTime >= dateFrom &&
                        record.StartTime <= dateTo)
                    {
                        firstrecord = record;
                        break;
                    }
                }

                sourcestream.Close();
            }

            return firstrecord;
        }

        /// <summary>
        ///     Gibt eine eindeutige ID des Datensatzes zurück (ist auch das Nullable Object).
        /// </summary>
        /// <remarks>Wenn kein Datensatz mit den Kriterien gefunden wird ist der Rückgabewert des Nullable Objektes false.</remarks>
        /// <returns>RecordID</returns>
        public ulong? GetRecordID(ulong dataLoggerInfoId, String measurementName, DateTime startTime, DateTime stopTime)
        {
            List<RecordRow> rows = new List<RecordRow>();
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);

                // beginnt von hinten
                for (ulong i = 0; i < header.Count; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    reader.BaseStream.Seek(headerlength + Convert.ToInt64(header.Count) *
                        recordlength - (Convert.ToInt64(i) + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    DateTime dbTime = record.StartTime;
                    DateTime dbTimeTo = record.StopTime;

                    // Stored names may be padded with NUL characters, which are trimmed before a
                    // case-insensitive comparison. Start and stop times must match exactly.
                    if (!record.IsDeleted && record.DataLoggerInfoID == dataLoggerInfoId && String.Compare
                        (record.MesurementName.Trim(new char[] {(char)0}), measurementName, true) == 0 &&
                        dbTime.Equals(startTime) && dbTimeTo.Equals(stopTime))
                    {
                        return record.ID;
                    }

                }

                sourcestream.Close();
            }

            return null;

        }

        /// <summary>
        ///     Selektiert die Anzahl der Datenzeilen abhängig von DataLogger-ID.
        /// </summary>
        /// <param name="dataLoggerInfoID">DataLogger-ID</param>
        /// <returns>Anzahl der Datenzeilen</returns>
        /// <remarks>Die Anzahl wird aus den Quelldaten ausgelesen (hat nichts mit Cache zu tun).</remarks>
        public ulong SelectCount(ulong dataLoggerInfoID)
        {
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;
            ulong result = 0;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourcestream);

                // beginnt von hinten
                for (ulong i = 0; i < header.Count; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    reader.BaseStream.Seek(headerlength + Convert.ToInt64(header.Count) *
                        recordlength - (Convert.ToInt64(i) + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    // Counts live records of one logger by reading every row in the file.
                    if (!record.IsDeleted && record.DataLoggerInfoID == dataLoggerInfoID)
                    {
                        result++;
                    }
                }

                sourcestream.Close();
            }

            return result;
        }

        /// <summary>
        ///     Fügt eine neue Datenzeile hinzu.
        /// </summary>
        /// <param name="row">Datenzeile</param>
        public RecordRow Insert(RecordRow row)
        {
            IsInitializeValidation();
            TableHeader header = ReadHeader();

            row.ID = header.NextPrimaryKey;

            // Inserting always needs room for more than four rows after the write position;
            // otherwise the file grows by DefaultEnlargeSize bytes first. The header is read again
            // because enlarging rewrites Size on disk.
            if (!(header.WritePosition + 4 * RecordRow.Length < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            using (FileStream dest = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                dest.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(dest));
                dest.Flush();
                dest.Close();
            }

            // The header is written only after the row data is on disk. If writing the row throws,
            // Count, WritePosition and the key counter stay as they were.
            header.NextPrimaryKey++;
            header.WritePosition += RecordRow.Length;
            header.Count++;
            WriteHeader(header);

            return row;
        }

        /// <summary>
        ///     Fügt Datenzeilen hinzu.
        /// </summary>
        /// <param name="rows">Datenzeilen</param>
        /// <param name="row_count">Anzahl an Datenzeilen die eingefügt werden sollen</param>
        public void Insert(IEnumerable<RecordRow> rows, int row_count)
        {
            TableHeader header;
            long rowLength = RecordRow.Length;


            if (rows == null || row_count == 0)
            {
                return;
            }

            IsInitializeValidation();
            header = ReadHeader();

            // This room check runs only once for the whole batch, before any row is written.
            if (!(header.WritePosition + 4 * rowLength < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            using (FileStream dest = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                int counter;


                dest.Seek(header.WritePosition, SeekOrigin.Begin);  // Schreibposition
                counter = 0;
                foreach (RecordRow row in rows)
                {
                    if (counter >= row_count)
                    {
                        break;
                    }
                    // The ID the row brings is kept, so rows of other tables still refer to it.

                    row.Write(new BinaryWriter(dest));

                    // Ablegenlegung
                    header.WritePosition += rowLength;
                    header.Count++;  // Zähler für Datenzeilen

                    counter++;
                }
                dest.Flush();
                dest.Close();
            }

            // A single header write records all rows of the batch at once.
            WriteHeader(header);

        }

        /// <summary>
        ///     Update einer existierenden Datenzeile.
        /// </summary>
        /// <param name="updateRow">Datenzeile</param>
        /// <returns>True wenn die Operation fehlerfrei durchgeführt wurde</returns>
        public bool Update(RecordRow updateRow)
        {
            TableHeader header;
            long headerlength = TableHeader.Length;
            long recordlength = RecordRow.Length;
            bool returnvalue = false;


            IsInitializeValidation();
            header = ReadHeader();

            using (FileStream sourcestream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(sourcestream);

                // beginnt von hinten
                for (ulong i = 0; i < header.Count; i++)
                {
                    // Datensatz
                    RecordRow record = new RecordRow();

                    reader.BaseStream.Seek(headerlength + Convert.ToInt64(header.Count) *
                        recordlength - (Convert.ToInt64(i) + 1) * recordlength, SeekOrigin.Begin);
                    record.Read(reader);

                    // Only live records are matched. Remove relies on this: it reads the record
                    // while it is still live and only then marks it deleted.
                    if (!record.IsDeleted && record.ID == updateRow.ID)
                    {
                        // Datensatz wird überschrieben
                        BinaryWriter writer = new BinaryWriter(sourcestream);
                        // The writer shares the reader's stream, so it seeks back to the start of
                        // the record just read and overwrites it in place. The file length and
                        // header stay unchanged.
                        writer.BaseStream.Seek(headerlength + Convert.ToInt64(header.Count) *
                            recordlength - (Convert.ToInt64(i) + 1) * recordlength, SeekOrigin.Begin);
                        updateRow.Write(writer);
                        returnvalue = true;
                        break;
                    }

                }

                sourcestream.Close();
            }

            return returnvalue;
        }

        /// <summary>
        ///     Löscht die Datenzeile aus der Quelle.
        /// </summary>
        /// <param name="recordID">Identifizierer der Datenzeile</param>
        /// <returns></returns>
        public bool Remove(ulong recordID)
        {
            bool result = false;
            RecordRow row = SelectOneRecord(recordID);
            if (row == null)
            {
                return false;
            }

            // A removal only sets the deleted mark through Update. The header count is not
            // lowered, and the space is reclaimed only by DataReorganization.
            row.Delete();
            result = Update(row);

            return result;
        }

        /// <summary>
        ///     Löscht Datensatz(-gruppe)
        /// </summary>
        /// <param name="recordIDs">Identifizierer der Datensätze</param>
        public void Remove(ulong[] recordIDs)
        {
            // Each ID is handled on its own; IDs that are unknown or already deleted are passed
            // over without an error.
            foreach (ulong id in recordIDs)
            {
                Remove(id);
            }
        }

        /// <summary>
        /// Copies every record that is not marked deleted into a fresh file beside the source, then
        /// swaps the files and keeps the old one as ".bak". The copied records keep their IDs and
        /// the new table keeps the key counter, so no ID is handed out twice. The source must not
        /// be written to while this runs.
        /// </summary>
        public void DataReorganization(IProgressState ProgressState)
        {
            const int defaultCount = 10000;     // soviele Datensätze in einem Zyklus einlesen
            RowPosition position = new RowPosition();
            IList<IDataRow> rows;
            RecordTable table = new RecordTable();
            String source = Source;
            String tempDest = Path.ChangeExtension(source, ".tmp");
            String backup = Source + ".bak";


            // A leftover temporary file from an earlier run is deleted so that Initialize creates
            // a new, empty table rather than opening the old one.
            table.Source = tempDest;
            // Tabellenstruktur erstellen
            if (File.Exists(table.Source))
            {
                File.Delete(table.Source);
            }
            table.Initialize();
            TableHeader next = table.ReadHeader();
            next.NextPrimaryKey = ReadHeader().NextPrimaryKey;
            table.WriteHeader(next);

            ulong max_rows = SelectRawDataRowCount();


            // Fortschritt vorbereiten
            if (ProgressState != null)
            {
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(max_rows));
            }

            // Each pass reads at most defaultCount live rows from the front; position carries on
            // from where the previous pass stopped. The loop ends on the first pass that returns
            // fewer than defaultCount rows.
            do                  // Schleife (defaultCount Datensätze bearbeiten bis Ende)
            {
                rows = SelectRaw(defaultCount, position);
                table.Insert(rows.Cast<RecordRow>(), rows.Count);
                // Fortschritt aktuallisieren
                if (ProgressState != null)
                {
                    ProgressState.ActualProgressStep.AddStep(Convert.ToDouble(rows.Count));
                }




            } while (rows.Count == defaultCount);



            // The old source is renamed to the backup, and only then does the temporary file take
            // its name. An older backup is removed first because File.Move will not overwrite an
            // existing file.
            if (File.Exists(backup))
            {
                File.Delete(backup);
            }
            File.Move(source, backup);
            File.Move(tempDest, source);


            // The maximum was set from the header count, which still includes deleted records,
            // while steps were added only for copied rows. This tops the step up so the progress
            // always reaches its maximum.
            if (ProgressState != null && ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep)
            {
                ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
            }
        }

        /// <summary>
        ///     Freigabe der benutzenten Ressourcen
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Unterklasse überschreibt die Methode um Unterfunktionen frei zu geben.
        /// </summary>
        /// <param name="disposing">true falls die Operation aufgerufen wurden ist</param>
        protected virtual void Dispose(bool disposing)
        {
            // Files are opened and closed within each call, so no handle is held between calls and
            // there is nothing further to release here.
            if (!disposed)
            {
                disposed = true;
            }
        }

        /// <summary>
        /// Gibt an ob die Tabelle initialisiert ist.
        /// </summary>
        protected bool IsInitialize
        {
            get { return pIsInitialize; }
            private set { pIsInitialize = value; }
        }

        /// <summary>
        ///     Unterklasse überschreibt die Methode um Operationen auf dem Zustand zu kontrollieren.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            // Every read or write path calls this first, so no file access happens before
            // Initialize.
            if (!IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
            }
        }

        /// <summary>
        ///     Überprüft den Header auf Gültigkeit.
        /// </summary>
        /// <param name="h">Header Information</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            if (String.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
            {
                throw new Exception(String.Format("Die Quelle \"{0}\"" +
                                                  " hat ein ungültiges Format (A).", Source));
            }
            if (String.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
            {
                throw new Exception(String.Format("Die Quelle \"{0}\"" +
                                                  " hat ein ungültiges Format (B).", Source));
            }
        }

        protected void WriteHeader(TableHeader header)
        {

            IsInitializeValidation();

            using (FileStream dest = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                dest.Seek(0, SeekOrigin.Begin);
                header.Write(new BinaryWriter(dest));
                dest.Flush();
                dest.Close();
            }
        }

        protected TableHeader ReadHeader()
        {
            TableHeader header = new TableHeader();

            IsInitializeValidation();

            // A new stream is opened for each header read, so the header always reflects what is
            // on disk rather than a cached copy.
            using (FileStream source = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                source.Seek(0, SeekOrigin.Begin);
                header.Read(new BinaryReader(source));
                source.Close();
            }
            HeaderValidation(header);


            return header;
        }

        private void EnlargeDataSource(long enlargeSize)
        {
            TableHeader header = ReadHeader();

            using (FileStream dest = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // New space is filled with 0xFF bytes and appended at the end of the file; Size is
                // then raised by the same amount so it keeps matching the file length.
                byte[] enlarge = new byte[enlargeSize];
                for (int i = 0; i < enlarge.Length; enlarge[i++] = Byte.MaxValue)
                {
                }
                dest.Seek(0, SeekOrigin.End);
                dest.Write(enlarge, 0, enlarge.Length);
                dest.Flush();
                dest.Close();
            }

            // The format tags are written again so the header stays valid even if the read header
            // held other tags.
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Size += enlargeSize;

            WriteHeader(header);
        }

        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }

        private void CreateNewDataSource()
        {
            TableHeader header;

            // CreateNewDataSource fails if the file already exists. The first block covers the
            // header too: the header is written over its start, and WritePosition begins right
            // after it.
            using (FileStream dest = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                byte[] enlarge = new byte[DefaultEnlargeSize];
                for (int i = 0; i < enlarge.Length; enlarge[i++] = Byte.MaxValue)
                {
                }
                dest.Write(enlarge, 0, enlarge.Length);
                dest.Flush();
                dest.Close();
            }
            header = new TableHeader();
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;
            header.Version = TableHeader.DefaultVersion.ToBytes();
            // Size counts the whole file including the header, not only the data area.
            header.Size = DefaultEnlargeSize;
            header.WritePosition = TableHeader.Length;
            header.NextPrimaryKey = 0;
            header.Count = 0;
            WriteHeader(header);
        }
    }
}
