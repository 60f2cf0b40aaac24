using System;
using System.IO;
using System.Data;
using PELBEZA.ProgressInterface;
using System.Linq;
using System.Collections.Generic;
using TELTAVIO.Devices;
 
namespace TELTAVIO.Data.V3.Core 
{
    /// <summary>
    /// Implementiert einen TELTAVIO-MRT Messwerte Zugriff.
    /// </summary>
    public class PreDatLogMesurementTable : IDisposable, IMeasurementDataTable, IDataTable
    {
        #region Konstante

        private const string FormatTagBegin = "TELTAVIO-MRT";
        private const string FormatTagEnd = "MEVT";
        private const long DefaultEnlargeSize = 1024 * 10;

        #endregion

        #region Datenmember

        private MeasurementIndex pIndexTable;
        private bool pIsInitialize;

        #endregion

        #region Konstruktor

        public PreDatLogMesurementTable()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
            IndexTable = null;
        }

        ~PreDatLogMesurementTable()
        {
            Dispose(false);
        }

        #endregion

        #region Eigenschaften

        /// <summary>
        /// Quelle der Daten.
        /// </summary>
        public String Source
        {
            get { return pSource; }
            set { pSource = value; }
        }
        private String pSource = String.Empty;

        /// <summary>
        /// Version der Daten.
        /// </summary>
        public TableVersion Version
        {
            get { return pVersion; }
        }
        private TableVersion pVersion = null;

        /// <summary>
        /// Länge einer Zeile.
        /// </summary>
        public int RowLength
        {
            get { return PreDatLogMesurementRow.Length; }
        }

        #endregion

        #region IMeasurementDataTable Members

        public MeasurementIndex IndexTable
        {
            get { return pIndexTable; }
            set { pIndexTable = value; }
        }

        public bool Initialize()
        {
            TableHeader header;

            if (!(!String.IsNullOrEmpty(Source)))
            {

                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            }

            if (!(!IsInitialize))
            {

                throw new InvalidOperationException("Die Tabelle wurde bereits initialisiert.");
            }

            // The flag is set before the file is created or read, because CreateNewDataSource and
            // ReadHeader both go through IsInitializeValidation.
            IsInitialize = true;

            if (!File.Exists(Source))
            {

                // A missing file is created with a blank header and returns false; an existing one
                // must pass the format tag check in ReadHeader, or Initialize throws while the
                // table stays marked initialized.
                CreateNewDataSource();

                // Noch nicht existent.
                return false;
            }
            else
            {
                header = ReadHeader();
                pVersion = new TableVersion(header.Version[0], header.Version[1], header.Version[2], header.Version[3]);

                // Existiert bereits.
                return true;
            }
        }

        public void Deinitialize()
        {
            IsInitialize = false;
            pVersion = TableHeader.DefaultVersion;
        }

        public void EnlargeMemory(long count)
        {
            long enlargeSize;

            // count is a number of rows; the file grows by count * row length bytes, filled with
            // 0xFF.
            enlargeSize = count * PreDatLogMesurementRow.Length;
            EnlargeDataSource(enlargeSize);
        }

        /// <summary>
        /// Liest Daten ohne Ordnung.
        /// </summary>
        /// <param name="maximumCount">Maximale Anzahl, bei 0 werden alle Daten gelesen.</param>
        /// <param name="currentPosition">Referenz auf die aktuelle Position, null bei keiner Positions.</param>
        /// <returns>Die Datenzeilen.</returns>
        public IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition)
        {
            List<IDataRow> rows = new List<IDataRow>();
            long headerOffset = TableHeader.Length;
            long rowLength = RowLength;
            TableHeader header;
            FileStream stream;
            BinaryReader reader;
            long rowIndex;
            long indexOffset, i;

            // Validierung
            IsInitializeValidation();

            // Header einlesen.
            header = ReadHeader();

            // Alle Werte einlesen.
            using (stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                reader = new BinaryReader(stream);
                rowIndex = 0;

                if (currentPosition != null)
                {
                    // A position past Count is reset to the first slot; at Count nothing is read,
                    // so a paging loop ends.
                    if (currentPosition.TotalIndex > Convert.ToInt64(header.Count))
                    {
                        currentPosition.Reset();
                    }

                    rowIndex = currentPosition.TotalIndex;
                }

                reader.BaseStream.Seek(headerOffset + rowIndex * rowLength, SeekOrigin.Begin);

                i = rowIndex;

                // The loop also ends when maximumCount is 0, so a value of 0 returns no rows,
                // although the parameter description says it returns all rows.
                while ((i < Convert.ToInt64(header.Count)) && (rows.Count < maximumCount))
                {
                    PreDatLogMesurementRow row;

                    row = new PreDatLogMesurementRow();

                    row.Read(reader);

                    // Gelöschte Zeilen filtern.
                    if (!row.IsDeleted)
                    {
                        rows.Add((IDataRow)row);
                    }

                    if (currentPosition != null)
                    {
                        // The position advances once per slot read, deleted or not, so it always
                        // stays a slot index into the file.
                        currentPosition.NextIndex();
                    }

                    i++;
                }

                stream.Close();
            }

            return rows.AsReadOnly();
        }

        /// <summary>
        /// Liest Datensätze ohne Anordnung.
        /// </summary>
        /// <param name="RecordID">Aufzeichnungsnummer.</param>
        /// <param name="maxCount">Maximale Anzahl für die Abfrage.</param>
        /// <param name="currentPosition">Positions index. 0 bis zum größten Datensatz.</param>
        /// <returns>Liste der Datensätze sortiert nach der Index Position.</returns>
        public IList<IMeasurementDataRow> SelectRaw(ulong RecordID, uint maxCount, RowPosition currentPosition)
        {
            List<IMeasurementDataRow> rows = new List<IMeasurementDataRow>();
            long headerOffset = TableHeader.Length;
            long rowLength = RowLength;
            TableHeader header;
            FileStream stream;
            BinaryReader reader;
            long rowIndex, rowCount, i;

            // Validierung
            IsInitializeValidation();

            // Header einlesen.
            header = ReadHeader();

            // Alle Werte einlesen.
            using (stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                reader = new BinaryReader(stream);
                rowIndex = 0;
                rowCount = Convert.ToInt64(header.Count);

                if (currentPosition != null)
                {
                    if (currentPosition.TotalIndex > Convert.ToInt64(header.Count))
                    {
                        currentPosition.Reset();
                    }

                    rowIndex = currentPosition.TotalIndex;
                }

                reader.BaseStream.Seek(headerOffset + rowIndex * rowLength, SeekOrigin.Begin);

                i = rowIndex;

                while ((i < rowCount) && (rows.Count < maxCount))
                {
                    PreDatLogMesurementRow row;

                    row = new PreDatLogMesurementRow();

                    row.Read(reader);

                    // Gelöschte Zeilen filtern.
                    if (!(row.IsDeleted || row.RecordID != RecordID))
                    {
                        rows.Add((IMeasurementDataRow)row);
                    }

                    // Position bestimmen.
                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }

                    i++;
                }

                stream.Close();
            }

            return rows.AsReadOnly();
        }

        /// <summary>
        /// Liefert die Anzahl aller vorhandenen Datensätze.
        /// </summary>
        /// <returns>Anzahl Datensätze.</returns>
        public ulong SelectRawDataRowCount()
        {
            TableHeader header;

            // Validierung
            IsInitializeValidation();

            // Header einlesen.
            header = ReadHeader();

            // Count includes rows marked deleted, because deletion only sets a flag and
            // reorganisation alone removes them.
            return header.Count;
        }

        /// <summary>
        /// Überprüft, ob Messwerte (Luftdruck, Temperatur, Impulse) vorhanden sind.
        /// </summary>
        /// <param name="recordID">Die gewünschte Aufzeichnungsnummer.</param>
        /// <param name="hasPreasure">Gibt an, ob Luftdruck vorhanden ist.</param>
        /// <param name="hasTemperature">Gibt an, ob Temperatur vorhanden ist.</param>
        /// <param name="hasPulse">Gibt an, ob Impulse vorhanden sind.</param>
        public void HasMeasurements(ulong recordID, out bool hasPreasure, out bool hasTemperature, out bool hasPulse)
        {
            // Default false.
            hasPreasure = false;
            hasTemperature = false;
            hasPulse = false;

            // Validierung
            IsInitializeValidation();

            // Man kann bei einer großen Anzahl von Messdaten ohne Index keine bessere Geschwindigkeit erreichen. Und bei einem Index gibt es keine bessere Zugriffsmöglichkeit als mit dem Index. Diese Funktion kann nur mit Index verbessert werden. Daher wird ohne Index eine Iterierende Suche genommen. Natürlich könnte die Rückgabe auch aus einem Bitfeld in der Header Tabelle erfolgen. Aber die Überprüfung, ob die Messung vorhanden sind und das setzten würde mehr Zeit in Anspruch nehmen. Da dies nur einmal notwendig ist. Sozusagen ein Update, wäre eine Suche beim Lesen schneller. Und das ist nicht gewünscht. Daher zugunsten des Lesen der nachfolgende sehr langsame Code.
            if (IndexTable == null)
            {
                long headerOffset = TableHeader.Length;
                ulong i;
                ulong rowCount;
                TableHeader header;
                FileStream stream;
                BinaryReader reader;

                rowCount = 0;

                // Header einlesen.
                header = ReadHeader();
                rowCount = header.Count;

                // Alle Werte einlesen.
                using (stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    reader = new BinaryReader(stream);
                    reader.BaseStream.Seek(headerOffset, SeekOrigin.Begin);

                    for (i = 0; i < rowCount; i++)
                    {
                        PreDatLogMesurementRow row;

                        row = new PreDatLogMesurementRow();

                        row.Read(reader);

                        // Gelöschte Zeilen filtern.
                        if (!(row.IsDeleted || row.RecordID != recordID))
                        {
                            if (row.Preasure != null)
                            {
                                hasPreasure = true;
                            }

                            if (row.Temperature != null)
                            {
                                hasTemperature = true;
                            }

                            if (row.Pulse != null)
                            {
                                hasPulse = true;
                            }
                        }

                        // Wenn dieses alle vorhanden ist, kann die Suche abgebrochen werden.
                        if (hasPreasure && hasTemperature && hasPulse)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                IList<MeasurementIndexRow> indexRows;

                indexRows = IndexTable.Select(recordID);

                using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader reader = new BinaryReader(stream);

                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        PreDatLogMesurementRow mesrow;
                        mesrow = new PreDatLogMesurementRow();
                        reader.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        mesrow.Read(reader);

                        // Gelöschte Zeilen filtern.
                        if (!mesrow.IsDeleted)
                        {
                            if (mesrow.Preasure != null)
                                hasPreasure = true;

                            if (mesrow.Temperature != null)
                                hasTemperature = true;

                            if (mesrow.Pulse != null)
                                hasPulse = true;

                            // Im Falle, dass die Kennzeichnungsnummer vorher sortiert ist, kann auch allein nach dem ersten Datensatz abgebrochen werden.
                            return;
                        }
                    }
                }
            }
        }

        public IList<PreDatLogMesurementRow> Select(ulong RecordID, ulong offset, int maxCount)
        {
            List<PreDatLogMesurementRow> rows = new List<PreDatLogMesurementRow>();

            if (IndexTable == null)
            {
                long headerOffset, rowLength;
                uint countoffset = 0;
                TableHeader header;

                // Default Werte.
                headerOffset = TableHeader.Length;
                rowLength = PreDatLogMesurementRow.Length;
                countoffset = 0;

                // Validierung
                IsInitializeValidation();

                // Header einlesen.
                header = ReadHeader();

                // Alle Werte einlesen.
                using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader reader = new BinaryReader(stream);
                    reader.BaseStream.Seek(headerOffset, SeekOrigin.Begin);

                    for (ulong i = 0; i < header.Count; i++)
                    {
                        PreDatLogMesurementRow row = new PreDatLogMesurementRow();

                        row.Read(reader);

                        // Gelöschte Zeilen filtern.
                        if (!(row.IsDeleted || row.RecordID != RecordID))
                        {
                            // Offset counts matching, non-deleted rows in file order and is
                            // applied before sorting; with an index it follows the order in which
                            // the index returns its segments.
                            if (countoffset >= offset)
                            {
                                rows.Add(row);
                            }
                            countoffset++;
                        }

                        if (rows.Count >= maxCount)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                uint countoffset = 0;
                IList<MeasurementIndexRow> indexRows;
                long readedRows;

                // Default Werte.
                countoffset = 0;
                readedRows = 0;

                indexRows = IndexTable.Select(RecordID);

                using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader reader = new BinaryReader(stream);

                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        reader.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        readedRows = 0;

                        while (rows.Count < maxCount && readedRows < indexRow.MeasureCount)
                        {
                            PreDatLogMesurementRow row = new PreDatLogMesurementRow();
                            readedRows++;

                            row.Read(reader);

                            // Gelöschte Zeilen filtern.
                            if (!(row.IsDeleted || row.RecordID != RecordID))
                            {
                                if (countoffset >= offset)
                                {
                                    rows.Add(row);
                                }
                                countoffset++;
                            }
                        }

                        if (rows.Count >= maxCount)
                            break;
                    }
                }
            }

            // The result is sorted by measurement number only after the offset and limit have been
            // applied, so the rows are taken by file position, not by number.
            rows.Sort(new PreDatLogMeasurementRowNumberComparer());

            return rows.AsReadOnly();
        }

        /// <summary>
        /// Liest Datensätze.
        /// </summary>
        /// <param name="RecordID">Aufzeichnungsnummer.</param>
        /// <param name="startTime">Startzeit</param>
        /// <param name="stopTime">Stoppzeit.</param>
        /// <returns></returns>
        public IList<PreDatLogMesurementRow> Select(ulong RecordID, DateTime startTime, DateTime stopTime, uint recordInterval, uint filterInterval)
        {
            List<PreDatLogMesurementRow> rows = new List<PreDatLogMesurementRow>();

            // Validierung
            IsInitializeValidation();

            // Prüfung, ob es einen Index gibt.
            if (IndexTable == null)
            {
                //Suche ohne Index über alle Zeilen
                #region

                long headerOffset = TableHeader.Length;
                long rowLength = PreDatLogMesurementRow.Length;
                TableHeader header;

                // Header einlesen.
                header = ReadHeader();

                // Alle Werte einlesen.
                using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader reader = new BinaryReader(stream);
                    reader.BaseStream.Seek(headerOffset, SeekOrigin.Begin);

                    for (ulong i = 0; i < header.Count; i++)
                    {
                        PreDatLogMesurementRow row = new PreDatLogMesurementRow();

                        row.Read(reader);

                        // Gelöschte Zeilen filtern.
                        if (!(row.IsDeleted || row.RecordID != RecordID))
                        {
                            if (row.Stamp >= startTime && row.Stamp <= stopTime)
                            {
                                rows.Add(row);
                            }
                        }
                    }
                }
                #endregion
            }
            else
            {
                //IndexSuche
                #region
                long readedRows = 0;
                IList<MeasurementIndexRow> indexRows = IndexTable.Select(RecordID);

                using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader reader = new BinaryReader(stream);

                    foreach (MeasurementIndexRow indexRow in indexRows)
                    {
                        reader.BaseStream.Seek(indexRow.StartAddress, SeekOrigin.Begin);
                        readedRows = 0;

                        while (readedRows < indexRow.MeasureCount)
                        {
                            PreDatLogMesurementRow row = new PreDatLogMesurementRow();
                            readedRows++;
                            
                            row.Read(reader);

                            // Gelöschte Zeilen filtern.
                            if (!(row.IsDeleted || row.RecordID != RecordID))
                            {
                                if (row.Stamp >= startTime && row.Stamp <= stopTime)
                                {
                                    rows.Add(row);
                                }
                            }
                        }
                    }
                }
                #endregion
            }

            //Sortierung nach der Messungsnummer
            rows.Sort(new PreDatLogMeasurementRowNumberComparer());

            //Anpassung der Rows an das Filter-Intervall
            if (filterInterval > recordInterval)
            {
                // Thinning keeps every factor-th row, where factor is the quotient rounded down.
                // For example, a filter of 2500 over a record interval of 1000 gives factor 2, so
                // rows 0, 2, 4 and so on are kept. If recordInterval is 0 and filterInterval is
                // larger, the quotient is infinite and the conversion to int throws.
                int factor = Convert.ToInt32(Math.Floor((double)filterInterval / (double)recordInterval));
                List<PreDatLogMesurementRow> filteredRows = new List<PreDatLogMesurementRow>();
                int count = 0;

                foreach (PreDatLogMesurementRow row in rows)
                {
                    if (count == 0)
                    {
                        filteredRows.Add(row);
                        count = factor;
                    }
                    count--;
                }
                rows.Clear();
                rows = filteredRows;
            }

            return rows;
        }

        /// <summary>
        /// Liest die Anzahl Datensätze.
        /// </summary>
        /// <param name="RecordID">Aufzeichnungsnummer.</param>
        /// <returns>Die Anzahl Datensätze.</returns>
        public ulong SelectCount(ulong RecordID)
        {
            ulong countoffset = 0;

            // Validierung
            IsInitializeValidation();

            if (IndexTable == null)
            {
                long headerOffset = TableHeader.Length;
                List<PreDatLogMesurementRow> rows = new List<PreDatLogMesurementRow>();
                TableHeader header;

                // Header einlesen.
                header = ReadHeader();

                // Alle Werte einlesen.
                using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader reader = new BinaryReader(stream);
                    reader.BaseStream.Seek(headerOffset, SeekOrigin.Begin);

                    for (ulong i = 0; i < header.Count; i++)
                    {
                        PreDatLogMesurementRow row = new PreDatLogMesurementRow();

                        row.Read(reader);

                        // Gelöschte Zeilen filtern.
                        if (!(row.IsDeleted || row.RecordID != RecordID))
                        {
                            countoffset++;
                        }
                    }
                }
            }
            else
            {
                IList<MeasurementIndexRow> indexRows;

                indexRows = IndexTable.Select(RecordID);

                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    // With an index the count is the sum of the segment counts and does not
                    // exclude rows later marked deleted, so it can differ from the scan without an
                    // index.
                    countoffset += Convert.ToUInt64(indexRow.MeasureCount);
                }
            }

            return countoffset;
        }

        /// <summary>
        /// Fügt einen neuen Wert ein und gibt die eingefügten Daten zurück.
        /// </summary>
        /// <param name="row">Die einzufügenden Daten.</param>
        /// <returns>Wert der eingefügten Daten.</returns>
        public PreDatLogMesurementRow Insert(PreDatLogMesurementRow row)
        {
            // Validierung
            IsInitializeValidation();

            TableHeader header = ReadHeader();

            // Primärschlüssel einstellen.
            row.ID = header.NextPrimaryKey;

            // Prüfung, ob auf dem Stream geschrieben werden kann. Wenn nicht muss die Datenquelle
            // erweitert werden.
            if (!((header.WritePosition + 4 * PreDatLogMesurementRow.Length) < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                stream.Seek(header.WritePosition, SeekOrigin.Begin);
                row.Write(new BinaryWriter(stream));

                stream.Flush();
                stream.Close();
            }

            // Skalare in Header schreiben.
            header.NextPrimaryKey++;
            header.WritePosition += PreDatLogMesurementRow.Length;
            header.Count++;
            WriteHeader(header);

            //Prüfen, ob ein Index vorhanden ist
            if (IndexTable != null)
            {
                IList<MeasurementIndexRow> indexRows;

                indexRows = IndexTable.Select(row.RecordID);
                bool updated = false;

                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    //prüft, ob die Messung in vorhandene Abschnitte passt
                    if (indexRow.StartAddress + indexRow.MeasureCount * row.RowLength == row.Address.Value)
                    {
                        indexRow.MeasureCount += 1;
                        IndexTable.Update(indexRow);
                        updated = true;
                        break;
                    }
                }
                //Falls kein passender Abschnitt existiert ein neuer Index-Eintrag erfolgen
                if (!updated)
                {
                    // SelectOneRecord must return a row with a StartTime value for this recording,
                    // because the cast to DateTime throws on a missing or DBNull value.
                    DataRow record = IndexTable.DataAdapter.SelectOneRecord(row.RecordID);
                    MeasurementIndexRow indexRow = new MeasurementIndexRow();

                    indexRow.StartAddress = row.Address.Value;
                    indexRow.RecordID = row.RecordID;
                    indexRow.MeasureCount = 1;
                    indexRow.RecordStartTime = (DateTime)record["StartTime"];
                    IndexTable.Insert(indexRow);
                }
            }

            return row;
        }

        /// <summary>
        /// Fügt Zeilen einer Datentabelle ein. Hierzu wird jede Zeile einzeln eingefügt. Es wird zuerst
        /// das Enlarge der Datenquelle geprüft. Anschließend dann das Einfügen.
        /// </summary>
        /// <param name="rows">Die einzufügenden Daten.</param>
        /// <param name="row_count">Anzahl der vollständigen Daten in rows.</param>
        private void InsertRaw(IEnumerable<PreDatLogMesurementRow> rows, int row_count)
        {
            TableHeader header;
            long last_address = 0L;
            long row_length = PreDatLogMesurementRow.Length;

            // Wenn keine Daten vorhanden sind.
            if (rows == null || row_count == 0)
            {
                return;
            }

            //Validierungen
            IsInitializeValidation();
            header = ReadHeader();

            // Prüfung, ob auf dem Stream geschrieben werden kann. Wenn nicht muss die Datenquelle
            // erweitert werden.
            if (!((header.WritePosition + 4 * row_length) < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            //Schreiben
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                stream.Seek(header.WritePosition, SeekOrigin.Begin);

                int count = 0;
                foreach (PreDatLogMesurementRow row in rows)
                {
                    // Prüfung, ob die Anzahl der Einfügungen die Anzahl in der Quelle loest.
                    if (!(count < row_count))
                    {
                        // Schleife beenden.
                        break;
                    }

                    row.ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;

                    // Einfügen.
                    row.Write(new BinaryWriter(stream));
                    header.WritePosition += row_length;
                    header.Count++;

                    // Bei der ersten Zeile wird die Adresse in der Datenquelle als letzte Adresse
                    // festgelgt. Wird benötigt, damit ein Index nachträglich korrigiert werden kann.
                    if (count == 0)
                    {
                        // last_address is recorded here but never read in this method, because
                        // InsertRaw does not maintain the index; the table it writes into during
                        // DataReorganization has none.
                        last_address = row.Address.Value;
                    }

                    count++;
                }

                stream.Flush();
                stream.Close();
            }

            // Schreiben.
            WriteHeader(header);
        }

        public void Insert(IEnumerable<PreDatLogMesurementRow> rows, int row_count)
        {
            TableHeader header;
            ulong ref_id;
            long last_address = 0L;
            long row_length = PreDatLogMesurementRow.Length;
            int count = 0;

            // Wenn keine Daten vorhanden sind.
            if (rows == null || row_count == 0)
            {
                return;
            }

            //Parameter Validierung
            IsInitializeValidation();
            header = ReadHeader();
            // First() is called on the sequence before the count loop, so a sequence that is not
            // null but empty throws here even though row_count is not zero.
            ref_id = rows.First().RecordID;
            count = 0;
            foreach (PreDatLogMesurementRow row in rows)
            {
                if (!(count < row_count))
                {
                    // Schleife beenden.
                    break;
                }

                if (row.RecordID != ref_id)
                {
                    // All rows must share one recording, because the index is then updated with a
                    // single segment for the whole batch.
                    throw new InvalidOperationException("Die Datensätze müssen die gleiche RecordID haben.");
                }
                count++;
            }

            // Prüfung, ob auf dem Stream geschrieben werden kann. Wenn nicht muss die Datenquelle
            // erweitert werden.
            if (!((header.WritePosition + 4 * row_length) < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            //Schreibt Messdaten in die Tabelle
            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                stream.Seek(header.WritePosition, SeekOrigin.Begin);

                count = 0;
                foreach (PreDatLogMesurementRow row in rows)
                {
                    // Prüfung, ob die Anzahl der Einfügungen die Anzahl in der Quelle loest.
                    if (!(count < row_count))
                    {
                        // Schleife beenden.
                        break;
                    }

                    row.ID = header.NextPrimaryKey;
                    header.NextPrimaryKey++;

                    // Einfügen.
                    row.Write(new BinaryWriter(stream));
                    header.WritePosition += row_length;
                    header.Count++;

                    // Bei der ersten Zeile wird die Adresse in der Datenquelle als letzte Adresse
                    // festgelgt. Wird benötigt, damit ein Index nachträglich korrigiert werden kann.
                    if (count == 0)
                    {
                        last_address = row.Address.Value;
                    }

                    count++;
                }

                stream.Flush();
                stream.Close();
            }

            // Schreiben.
            WriteHeader(header);

            //Prüfen, ob ein Index vorhanden ist
            if (IndexTable != null)
            {
                IList<MeasurementIndexRow> indexRows;

                indexRows = IndexTable.Select(ref_id);
                bool updated = false;

                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    //prüft, ob die Messung in vorhandene Abschnitte passt
                    if (indexRow.StartAddress + indexRow.MeasureCount * row_length == last_address)
                    {
                        // The segment grows by row_count, which assumes the sequence held at least
                        // row_count rows; if it held fewer, only those were written and the count
                        // is too high.
                        indexRow.MeasureCount += row_count;
                        IndexTable.Update(indexRow);
                        updated = true;
                        break;
                    }
                }
                //Falls kein passender Abschnitt existiert ein neuer Index-Eintrag erfolgen
                if (!updated)
                {
                    DataRow record = IndexTable.DataAdapter.SelectOneRecord(ref_id);
                    MeasurementIndexRow indexRow = new MeasurementIndexRow();

                    indexRow.StartAddress = last_address;
                    indexRow.RecordID = ref_id;
                    indexRow.MeasureCount = row_count;
                    indexRow.RecordStartTime = (DateTime)record["StartTime"];
                    IndexTable.Insert(indexRow);
                }
            }
        }

        /// <summary>
        /// Fügt einen Datensatz von TELTAVIO Loggerwerten in die Tabelle ein.
        /// </summary>
        /// <param name="recordID">Die Eindeutige Identifikationsnummer als Verknüpfung mit dem Ursprung.</param>
        /// <param name="interval">Intervallwert in Millisekunden.</param>
        /// <param name="measurements">Die geladenen Messwerte.</param>
        public void Insert(ulong recordID, uint interval, DataLoggerMeasurement[] measurements)
        {
            TableHeader header;
            PreDatLogMesurementRow row;
            long last_address = 0L;
            long row_length = PreDatLogMesurementRow.Length;

            //Parameter Validierung
            IsInitializeValidation();

            // Wenn keine Daten vorhanden sind.
            if (measurements == null || measurements.Length == 0)
            {
                return;
            }

            header = ReadHeader();

            // Prüfung, ob auf dem Stream geschrieben werden kann. Wenn nicht muss die Datenquelle
            // erweitert werden.
            if (!((header.WritePosition + (10 + measurements.Length) * PreDatLogMesurementRow.Length) < header.Size))
            {
                EnlargeDataSource();
                header = ReadHeader();
            }

            // One row object is reused for all measurements, and only the fields set in the loop
            // change between writes.
            row = new PreDatLogMesurementRow();
            row.RecordID = recordID;

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    stream.Seek(header.WritePosition, SeekOrigin.Begin);

                    int count = 0;
                    while (count < measurements.Length)
                    {
                        PreDatLogMeasurement measurement = (PreDatLogMeasurement)measurements[count];
                        row.ID = header.NextPrimaryKey;
                        row.Number = measurement.Number;
                        row.Stamp = TELTAVIODateTime.ConvertToDateTime(measurement.Stamp);
                        row.Preasure = measurement.Preasure;
                        row.Temperature = measurement.Temperature;
                        row.Pulse = measurement.Pulse;

                        // With an interval that is not a whole number of seconds, the stamp seems
                        // to resolve only whole seconds, so the lost fraction is rebuilt from the
                        // running number. For example, with interval 250 and Number 7, 7 * 250 =
                        // 1750, and 1750 % 1000 gives 750 ms.
                        if ((interval % 1000) != 0)
                        {
                            //Zeit richtig animieren
                            ulong ms_count = (row.Number * interval) % 1000;
                            row.Stamp = row.Stamp.AddMilliseconds(ms_count);
                        }

                        row.Write(writer);

                        if (count == 0)
                        {
                            last_address = row.Address.Value;
                        }
                        header.NextPrimaryKey++;
                        count++;
                    }

                    stream.Flush();
                    stream.Close();
                }
            }

            // Skalare in Header schreiben.
            header.WritePosition += measurements.Length * PreDatLogMesurementRow.Length;
            header.Count = Convert.ToUInt64(header.Count + (ulong)measurements.LongLength);
            WriteHeader(header);

            //Prüfen, ob ein Index vorhanden ist
            if (IndexTable != null)
            {
                IList<MeasurementIndexRow> indexRows;

                indexRows = IndexTable.Select(recordID);
                bool updated = false;

                foreach (MeasurementIndexRow indexRow in indexRows)
                {
                    //prüft, ob die Messung in vorhandene Abschnitte passt
                    if (indexRow.StartAddress + indexRow.MeasureCount * row_length == last_address)
                    {
                        indexRow.MeasureCount += measurements.LongLength;
                        IndexTable.Update(indexRow);
                        updated = true;
                        break;
                    }
                }
                //Falls kein passender Abschnitt existiert ein neuer Index-Eintrag erfolgen
                if (!updated)
                {
                    DataRow record = IndexTable.DataAdapter.SelectOneRecord(recordID);
                    MeasurementIndexRow indexRow = new MeasurementIndexRow();

                    indexRow.StartAddress = last_address;
                    indexRow.RecordID = recordID;
                    indexRow.MeasureCount = measurements.LongLength;
                    indexRow.RecordStartTime = (DateTime)record["StartTime"];
                    IndexTable.Insert(indexRow);
                }
            }
        }

        /// <summary>
        /// Löscht alle Datensätze, die nicht in einer bestimmten Zeitspanne liegen.
        /// </summary>
        /// <param name="recordID">Die Aufzeichnungsnummer.</param>
        /// <param name="begin">Der Anfang.</param>
        /// <param name="end">Das Ende.</param>
        public ulong DeleteUnselect(ulong recordID, DateTime begin, DateTime end)
        {
            ulong count = 0;
            TableHeader header;
            long headerOffset = TableHeader.Length;
            long offset;
            List<PreDatLogMesurementRow> rows = new List<PreDatLogMesurementRow>();
            long rowLength = PreDatLogMesurementRow.Length;

            // Validierung
            IsInitializeValidation();

            header = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(stream);
                BinaryWriter writer = new BinaryWriter(stream);

                reader.BaseStream.Seek(headerOffset, SeekOrigin.Begin);

                for (ulong i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow row = new PreDatLogMesurementRow();

                    // Unten rechts nach oben links gehen, da dieses zu der Verzeichnung der Datenelement
                    // passt und vorallem letztendlich zu einem physischen löschen führen würde, falls dieses
                    // mit einem Batch-Komando erfolgt.
                    offset = headerOffset + Convert.ToInt64(header.Count) * rowLength - (((Int64)i + 1) * rowLength);
                    reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                    row.Read(reader);

                    // Gelöschte und nicht zu löschende Datensätze skipen.
                    if (!(row.IsDeleted || row.RecordID != recordID))
                    {
                        // Prüfung, ob nicht gelöscht wird..
                        if ((row.Stamp >= begin) && (row.Stamp <= end))
                        {
                            // The return value counts the rows of this recording that are kept,
                            // not the rows that were deleted.
                            count++;
                        }
                        else
                        {
                            // Delete flag setzen.
                            row.Delete();
                            // The stream is shared by reader and writer, so it is repositioned
                            // onto the same slot before writing; the row is overwritten in place
                            // with only its delete flag changed, and the file never shrinks here.
                            writer.BaseStream.Seek(offset, SeekOrigin.Begin);
                            row.Write(writer);
                        }
                    }
                }
            }

            // Bei vorhanden Index alle Indexzeilen löschen. Da ein korrektes nachträgliches löschen sehr aufwendig ist.
            // Und eher unwahrscheinlich und nicht von der Anwendung gewünscht ist.
            if (IndexTable != null)
            {
                // Any existing index is rebuilt empty instead of being patched, so after this call
                // indexed reads and counts find nothing until the index is filled again.
                IndexTable.DataAdapter.CreateNewPreDatLogIndex();
            }

            return count;
        }

        /// <summary>
        /// Verändert die Messzeiten aller Zeilen einer Aufzeichnungsnummer.
        /// </summary>
        /// <param name="recordID">Die Aufzeichnungsnummer.</param>
        /// <param name="timeDiff">Die zu addierende relative Zeit.</param>
        /// <returns>true, wenn alles in Ordnung.</returns>
        public bool CorrectTime(ulong recordID, double timeDiff)
        {
            TableHeader header;
            long headerOffset = TableHeader.Length;
            long rowLength = PreDatLogMesurementRow.Length;

            // Schnell abbruch.
            if (timeDiff == 0.0d)
            {
                return true;
            }

            // Validierung.
            if (double.IsNaN(timeDiff))
            {
                return false;
            }

            // Validierung.
            IsInitializeValidation();

            header = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(stream);
                long offset;

                for (ulong i = 0; i < header.Count; i++)
                {
                    PreDatLogMesurementRow row = new PreDatLogMesurementRow();

                    // Unten rechts nach oben links gehen, da dieses zu der Verzeichnung der Datenelement
                    // passt und vorallem letztendlich zu einem physischen löschen führen würde, falls dieses
                    // mit einem Batch-Komando erfolgt.
                    offset = headerOffset + Convert.ToInt64(header.Count) * rowLength - (((Int64)i + 1) * rowLength);
                    reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                    row.Read(reader);
                    // The shift is applied to every row that is read, but only rows of this
                    // recording that are not deleted are written back, so the other rows on disk
                    // stay unchanged.
                    row.Stamp = row.Stamp.AddMilliseconds(timeDiff);

                    // Gelöschte und nicht zu löschende Datensätze skipen.
                    if (!(row.IsDeleted || row.RecordID != recordID))
                    {
                        BinaryWriter writer = new BinaryWriter(stream);
                        // This offset is the same slot the row was read from, recomputed from i.
                        writer.BaseStream.Seek(headerOffset + Convert.ToInt64(header.Count) * rowLength - (((Int64)i + 1) * rowLength), SeekOrigin.Begin);
                        row.Write(writer);
                    }
                }

                stream.Close();
            }

            return true;
        }

        /// <summary>
        /// Liest die Daten der Tabelle durch löschen, lesen, zurückschreiben. Dabei wird die Größe, so wie die
        /// interne Unordnung der Zeilen beseitigt. Beinhaltet eine derartige Tabelle einen Verzeichnis, wird
        /// dieser ebenso reorganisiert.
        /// </summary>
        public void DataReorganization(IProgressState ProgressState)
        {
            int maximal_count = 10000;

            RowPosition pos = new RowPosition();
            IList<IDataRow> rows;
            // Kopiert den Datensatz auf eine temporäre Datei und ordnet die Daten dort an.
            PreDatLogMesurementTable dest = new PreDatLogMesurementTable();
            // Rows are copied into a sibling ".tmp" table and only then swapped in, so the live
            // file is replaced only after a complete copy exists; any existing ".tmp" is deleted
            // first because Initialize would otherwise open it as an existing table instead of
            // creating an empty one.
            string Source_origin = Source;
            string Source_temp = Path.ChangeExtension(Source_origin, ".tmp");
            string Source_back = Source + ".bak";

            //Temporäre Quelle erstellen bzw. überschreiben
            dest.Source = Source_temp;
            if (File.Exists(dest.Source))
            {
                File.Delete(dest.Source);
            }

            //Zu kopierende Quelle erstellen.
            dest.Initialize();

            //Gesamtmenge der einzulesenden Messdaten ermitteln
            ulong count_total = SelectRawDataRowCount();
            if (ProgressState != null)
            {
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(count_total));
            }

            //Messdaten auslesen bis die Tabelle vollständig verarbeitet wurde
            do
            {
                // Each batch reads up to 10000 slots from the position held in pos, which advances
                // over deleted rows as well, so the copy drops deleted rows and packs the
                // survivors contiguously with fresh primary keys.
                rows = SelectRaw(maximal_count, pos);
                dest.InsertRaw(Enumerable.Cast<PreDatLogMesurementRow>(rows), rows.Count);
                if (ProgressState != null)
                {
                    ProgressState.ActualProgressStep.AddStep(Convert.ToDouble(rows.Count));
                }
            } while (rows.Count == maximal_count);

            // Löschen der Backup-Datei.
            if (File.Exists(Source_back))
            {
                File.Delete(Source_back);
            }

            //Quellen verschieben... Nun ist das Backup vorhanden.
            File.Move(Source_origin, Source_back);

            //Umkopieren.
            File.Move(Source_temp, Source_origin);

            //IndexTable neu Initialisieren
            if (IndexTable != null)
            {
                // The index file is deleted and created anew because every stored StartAddress
                // points into the old layout; after compaction none of them match.
                if (File.Exists(IndexTable.Source))
                {
                    File.Delete(IndexTable.Source);
                }
                IndexTable.Initialize();
            }

            //Fortschritt auf den Maximalwert setzen
            if (ProgressState != null && ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep)
            {
                // The progress is topped up to the maximum because count_total includes deleted
                // rows, which are never reported through AddStep.
                ProgressState.ActualProgressStep.AddStep(ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose Interface zur Bereinigung beim Stop der Anwendung.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only a flag is set; the table holds no open stream between calls, because every
            // operation opens and closes the file itself.
            if (!disposed)
            {
                disposed = true;
            }
        }

        private bool disposed = false;

        #endregion

        #region Status Daten

        /// <summary>
        /// Gibt an, ob die Tabelle initialisiert ist.
        /// </summary>
        protected bool IsInitialize
        {
            get { return pIsInitialize; }
            private set { pIsInitialize = value; }
        }

        #endregion

        #region Hilfsfunktionen

        /// <summary>
        /// Validiert den Initialize Zustand.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize)
            {
                throw new InvalidOperationException("Die Tabelle wurde noch nicht initialisiert.");
            }
        }

        /// <summary>
        /// Validiert den Header.
        /// </summary>
        /// <param name="h">Zu validierender Header.</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            // Both format tags are compared without regard to case.
            if (!(String.Compare(h.FormatTagBegin, FormatTagBegin, true) == 0))
            {
                throw new Exception(String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", 
                    Source));
            }

            if (!(String.Compare(h.FormatTagEnd, FormatTagEnd, true) == 0))
            {
                throw new Exception(String.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", 
                    Source));
            }
        }

        /// <summary>
        /// Schreibt den Header.
        /// </summary>
        /// <param name="header">Zu schreibender Header.</param>
        protected void WriteHeader(TableHeader header)
        {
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
        /// Liest den Header.
        /// </summary>
        /// <returns></returns>
        protected TableHeader ReadHeader()
        {
            TableHeader header = new TableHeader();

            IsInitializeValidation();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                stream.Seek(0, SeekOrigin.Begin);
                header.Read(new BinaryReader(stream));

                stream.Close();
            }

            HeaderValidation(header);

            return header;
        }

        /// <summary>
        /// Erweitert die Datenquelle um einen Bereich.
        /// </summary>
        /// <param name="enlargeSize">Größe der Erweiterung.</param>
        private void EnlargeDataSource(long enlargeSize)
        {
            TableHeader header = ReadHeader();

            using (FileStream stream = new FileStream(Source, FileMode.Open, FileAccess.ReadWrite))
            {
                // Am Ende der Datei.
                stream.Seek(0, SeekOrigin.End);

                // Verlaengung auf ungenutzte Werte.
                for (int i = 0; i < enlargeSize; i++)
                {
                    // New space is filled with 0xFF so that unwritten slots are distinguishable
                    // from written rows; Size is raised only after the bytes are on disk.
                    stream.WriteByte(0xFF);
                }

                stream.Flush();
                stream.Close();
            }

            // Max. Grösse erhöhen.
            header.FormatTagBegin = FormatTagBegin;
            header.FormatTagEnd = FormatTagEnd;

            // Write Head...
            header.Size += enlargeSize;
            WriteHeader(header);
        }

        /// <summary>
        /// Erweitert die Datenquelle um einen Default Bereich.
        /// </summary>
        private void EnlargeDataSource()
        {
            EnlargeDataSource(DefaultEnlargeSize);
        }

        /// <summary>
        /// Erstellt eine neue Datenquelle.
        /// </summary>
        private void CreateNewDataSource()
        {
            // CreateNew throws if the file already exists, so an existing table is never
            // overwritten here.
            using (FileStream stream = new FileStream(Source, FileMode.CreateNew, FileAccess.Write))
            {
                // Verlaengung auf ungenutzte Werte.
                byte[] bytes = new byte[DefaultEnlargeSize];

                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = 0xFF;
                }

                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                stream.Close();
            }

            // Header
            {
                TableHeader header = new TableHeader();

                header.FormatTagBegin = FormatTagBegin;
                header.FormatTagEnd = FormatTagEnd;
                header.Version = TableHeader.DefaultVersion.ToBytes();
                header.Size = DefaultEnlargeSize;
                // Rows start directly behind the header, and Size counts the whole file including
                // the header.
                header.WritePosition = TableHeader.Length;
                header.NextPrimaryKey = 0;
                header.Count = 0;

                WriteHeader(header);
            }
        }

        #endregion
    }
}
