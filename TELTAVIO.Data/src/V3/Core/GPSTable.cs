using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using TELTAVIO.Data.NMEA;
using TELTAVIO.Data.V3.Core;
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Ein Tabelle mit den GPS Daten.
    /// </summary>
    public class GPSTable : IDisposable, TELTAVIO.Data.V3.Core.IDataTable
    {
        private static readonly long DefaultEnlargeSize = GPSRow.Length * 50;

        #region Constructor und Destructor

        /// <summary>
        /// Ein Insatnz des GPSTable wird erzeugt.
        /// </summary>
        public GPSTable()
        {
            IsInitialize = false;
            pVersion = TELTAVIO.Data.V3.Core.TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Nicht mehr benötigten Speicher freigeben.
        /// </summary>
        ~GPSTable()
        {
            Dispose(false);
        }

        #endregion

        #region Propertys

        /// <summary>
        /// Ist true, wenn die Schnittstelle bereits initialisiert wurde, ansonsten false.
        /// </summary>
        protected bool IsInitialize
        {
            get;
            private set;
        }

        /// <summary>
        /// Lese oder schreibe die Quelle der Daten.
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
        /// Gebe die Version der Tabelle als Version Objekt zurück.
        /// </summary>
        public TELTAVIO.Data.V3.Core.TableVersion Version
        {
            get { return pVersion; }
        }

        /// <summary>
        /// Gebe die Länge eine Datenzeile in Byte zurück.
        /// </summary>
        public int RowLength
        {
            get { return RecordRow.Length; }
        }

        #endregion

        #region IVirtualDataTable Members

        /// <summary>
        /// Eine neue Datenquelle wird angelegt.
        /// </summary>
        public bool Initialize()
        {
            if (string.IsNullOrEmpty(this.Source))
            {
                throw new InvalidOperationException("Source muß vor den Aufruf von Initialize definiert sein.");
            }

            if (IsInitialize) { throw new System.InvalidOperationException("Die Tabelle wurde bereits initialisiert."); }

            IsInitialize = true;

            if (!System.IO.File.Exists(this.Source))
            {
                this.CreateNewDataSource();

                return false;
            }
            else
            {
                TableHeader h = this.ReadHeader();

                this.pVersion = new TableVersion(h.Version[0], h.Version[1], h.Version[2], h.Version[3]);

                return true;
            }
        }

        /// <summary>
        /// Die Schnittstelle wird deinitialisiert, danach steht die Tabelle nicht mehr zur Verfügung.
        /// </summary>
        public void Deinitialize()
        {
            IsInitialize = false;

            pVersion = TELTAVIO.Data.V3.Core.TableHeader.DefaultVersion;
        }

        /// <summary>
        /// Enlarge the data memory by count data rows.
        /// </summary>
        /// <param name="count">More memory for count data rows.</param>
        public void EnlargeMemory(UInt32 count)
        {
            long enlargeSize = count * GPSRow.Length;

            this.EnlargeDataSource(enlargeSize);
        }

        #endregion

        /// <summary>
        /// Liefert alle Row Objecte aus der GPS Tabelle.
        /// Wenn eine condition angegeben wird, dann wird diese abgearbeitet 
        /// und nur die Elemente zurückgegeben die der condition entsprechen.
        /// </summary>
        /// <param name="maximumCount">Maximale Menge von Ergebnissen</param>
        /// <param name="currentPosition">Aktuelle Leseposition</param>
        /// <returns>Gebe ein Collection zurück.</returns>
        public IList<IDataRow> SelectRaw(Int32 maximumCount, RowPosition currentPosition)
        {
            List<IDataRow> list = new List<IDataRow>();
            long headerLength = TableHeader.Length;
            long rowLength = this.RowLength;

            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();
            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                long startPos = 0;
                if (currentPosition != null)
                {
                    if (currentPosition.TotalIndex > (long)h.Count)
                    {
                        // Die aktuelle Position ist größer als die Anzahl der Datagrammsätze.
                        currentPosition.Reset();
                    }

                    startPos = currentPosition.TotalIndex;
                }

                reader.BaseStream.Seek(headerLength + (startPos * rowLength), SeekOrigin.Begin);

                for(long i = startPos; i < (long)h.Count && list.Count < maximumCount; i++)
                {
                    GPSRow row = new GPSRow();
                    row.Read(reader);

                    if (!row.IsDeleted)
                    {
                        list.Add(row);
                    }

                    if (currentPosition != null)
                    {
                        currentPosition.NextIndex();
                    }
                }

                s.Close();
            }

            return list.AsReadOnly();
        }

        /// <summary>
        /// Gebe die Anzahl der Rohdaten zurück. Die Menge der Daten ist nicht gleich der für den Anwendern verwendbaren Datensätze.
        /// Für das Zählen der tatsächlich verwendbaren Datensätze muß die SelectNativeCount Methode verwendet werden.
        /// </summary>
        /// <returns>Anzahl der Rohdaten.</returns>
        public UInt64 SelectRawDataRowCount()
        {
            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();

            return h.Count;
        }

        /// <summary>
        /// Gebe die Menge der verwendbaren Datensätze zurück.
        /// Diese Methode ließt alle vorhandenen Datensätze und überprüft ob diese gültig sind (IsDeleted = false)
        /// und summiert alle erkannten Datensätze.
        /// </summary>
        /// <returns>Menge der verwendbaren Datensätze.</returns>
        public uint SelectNativeCount()
        {
            long headerLength = TableHeader.Length;
            uint count = 0;

            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();
            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                reader.BaseStream.Seek(headerLength, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    GPSRow row = new GPSRow();
                    row.Read(reader);

                    if (!row.IsDeleted)
                    {
                        count++;
                    }
                }

                s.Close();
            }

            return count;
        }

        /// <summary>
        /// Gebe alle vorhandenen ID (Eindeutige Datensatz ID) vom aller vorhandenen GPS Satzen zurück.
        /// </summary>
        /// <returns>Alle vorhandenen ID.</returns>
        public IList<UInt64> SelectIDs()
        {
            long headerLength = TableHeader.Length;
            List<GPSRow> rowList = new List<GPSRow>();
            List<UInt64> IDs = new List<ulong>();

            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();
            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                reader.BaseStream.Seek(headerLength, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    GPSRow row = new GPSRow();
                    row.Read(reader);

                    if (!row.IsDeleted)
                    {
                        IDs.Add(row.ID);
                    }
                }
            }

            return IDs.AsReadOnly();
        }

        /// <summary>
        /// Gebe das GPSRow Object mit der ID recordID zurück.
        /// </summary>
        /// <param name="recordID">ID welche gesucht werden soll</param>
        /// <returns>Gebe das GPSRow Object zurück oder null wenn nicht gefunden.</returns>
        public GPSRow SelectOne(UInt64 recordID)
        {
            long headerLength = TableHeader.Length;

            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();
            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                reader.BaseStream.Seek(headerLength, SeekOrigin.Begin);

                for (ulong i = 0; i < h.Count; i++)
                {
                    GPSRow row = new GPSRow();
                    row.Read(reader);

                    if (!row.IsDeleted && row.RecordID == recordID)
                    {
                        return row;
                    }
                }

                s.Close();
            }

            return null;
        }

        /// <summary>
        /// Gebe das/die GPSRow Object(e) mit der ID recordID zurück.
        /// </summary>
        /// <param name="recordID">ID welche gesucht werden soll</param>
        /// <returns>Gebe die GPSRow Object(e) zurück.</returns>
        public IList<GPSRow> Select(UInt64 recordID)
        {
            long headerLength = TableHeader.Length;
            List<GPSRow> list = new List<GPSRow>();

            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();
            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                reader.BaseStream.Seek(headerLength, SeekOrigin.Begin);

                for (uint i = 0; i < h.Count; i++)
                {
                    GPSRow row = new GPSRow();
                    row.Read(reader);

                    if (!row.IsDeleted && row.RecordID == recordID)
                    {
                        list.Add(row);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Gebe das/die GPSRow Object(e) mit der ID recordID zurück.
        /// </summary>
        /// <param name="recordID">ID welche gesucht werden soll</param>
        /// <param name="offset">Erster vorhandener Datensatz welche zurückgegeben werden soll.</param>
        /// <param name="maxCount">Maximale Datenmenge welche zurückgegeben werden soll.</param>
        /// <returns>Gebe die GPSRow Object(e) zurück.</returns>
        public IList<GPSRow> Select(UInt64 recordID, UInt64 offset, UInt64 maxCount)
        {
            long headerLength = TableHeader.Length;
            long rowLength = PreDatLogMesurementRow.Length;
            List<GPSRow> list = new List<GPSRow>();
            UInt32 count = 0;


            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();
            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                reader.BaseStream.Seek(headerLength, SeekOrigin.Begin);

                for (ulong i = 0; i < h.Count && maxCount != 0; i++)
                {
                    GPSRow row = new GPSRow();
                    row.Read(reader);

                    if (!row.IsDeleted && row.RecordID == recordID)
                    {
                        if (count >= offset)
                        {
                            list.Add(row);
                            maxCount--;
                        }

                        count++;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Gebe alle vorhandenen GPS Daten zurück.
        /// </summary>
        /// <returns>Alle vorhandenen GPS Daten.</returns>
        public IList<GPSRow> Select()
        {
            long headerLength = TableHeader.Length;
            List<GPSRow> list = new List<GPSRow>();

            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();
            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(s);

                reader.BaseStream.Seek(headerLength, SeekOrigin.Begin);

                for (ulong i = 0; i < h.Count; i++)
                {
                    GPSRow row = new GPSRow();
                    row.Read(reader);

                    if (!row.IsDeleted)
                    {
                        list.Add(row);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Füge eine neue Datenzeile der Datenbank hinzu. Es kann auch bereits vorhandene Werte erneut
        /// abgelegt werden. In diesem Fall wird ein neuer Datensatz angelegt. Die RecordID muß eindeutig sein.
        /// Die Eindeutigkeit wird nicht überprüft!
        /// </summary>
        /// <param name="row">Gebe das GPSRow object an welches hinzugefügt werden soll.</param>
        /// <returns>Gebe das selbe GPSRow Object zurück wie als Eingabe angegeben wurde.</returns>
        public GPSRow Insert(GPSRow row)
        {
            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();

            row.ID = h.NextPrimaryKey;

            if (h.WritePosition + (4 * GPSRow.Length) >= h.Size)
            {
                this.EnlargeDataSource();

                h = this.ReadHeader();
            }

            using (FileStream s = new FileStream(this.Source, FileMode.Open, FileAccess.ReadWrite))
            {
                s.Seek(h.WritePosition, System.IO.SeekOrigin.Begin);
                row.Write(new System.IO.BinaryWriter(s));
                s.Flush();
                s.Close();
            }

            h.NextPrimaryKey++;
            h.WritePosition += GPSRow.Length;
            h.Count++;

            this.WriteHeader(h);

            return row;
        }

        /// <summary>
        /// Füge eine neue Datenzeile der Datenbank hinzu. Es kann auch bereits vorhandene Werte erneut
        /// abgelegt werden. In diesem Fall wird ein neuer Datensatz angelegt. Die RecordID muß eindeutig sein.
        /// Die Eindeutigkeit wird nicht überprüft!
        /// </summary>
        /// <param name="recordID">Quelldatensatzid, id des Datensatzes welcher als Grundlage der GPS-Daten dient.</param>
        /// <param name="startPosition">Start-Position der GPS-Daten.</param>
        /// <param name="stopPosition">End-Position der GPS-Daten.</param>
        /// <returns>Gebe die ID zurück, welche hierfür angelegt wurde.</returns>
        public UInt64 Insert(UInt64 recordID, GPGGAData startPosition, GPGGAData stopPosition)
        {
            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();

            if (h.WritePosition + GPSRow.Length >= h.Size)
            {
                this.EnlargeDataSource();

                h = this.ReadHeader();
            }

            GPSRow row = new GPSRow();
            row.RecordID = recordID;
            row.StartPosition = startPosition;
            row.StopPosition = stopPosition;

            using (FileStream s = new System.IO.FileStream(this.Source, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
            using (BinaryWriter writer = new System.IO.BinaryWriter(s))
            {
                row.ID = h.NextPrimaryKey;
                s.Seek(h.WritePosition, System.IO.SeekOrigin.Begin);
                row.Write(writer);
               
                // Schreibe Header Informationen.
                h.NextPrimaryKey++;
            
                writer.Flush();
                writer.Close();
            }

            h.WritePosition += GPSRow.Length;
            h.Count = Convert.ToUInt32(h.Count + 1);

            this.WriteHeader(h);

            return row.ID;
        }

        /// <summary>
        /// Füge mehrere Datenzeilen der Datenbank hinzu. Es kann auch bereits vorhandene Werte erneut
        /// abgelegt werden. In diesem Fall wird ein neuer Datensatz angelegt. Die RecordID muß eindeutig sein.
        /// Die Eindeutigkeit wird nicht überprüft!
        /// </summary>
        /// <param name="rows">Gebe das GPSRow object an welches hinzugefügt werden soll.</param>
        /// <param name="row_count">Menge der GPSRow's.</param>
        public void Insert(IEnumerable<GPSRow> rows, int row_count)
        {
            long rowLength = GPSRow.Length;

            if (rows == null || row_count == 0) { return; }

            this.IsInitializeValidation();

            TableHeader h = this.ReadHeader();

            if (h.WritePosition + (4 * rowLength) >= h.Size)
            {
                this.EnlargeDataSource();

                h = this.ReadHeader();
            }

            using (FileStream s = new FileStream(this.Source, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
            {
                s.Seek(h.WritePosition, System.IO.SeekOrigin.Begin);
                int i = 0;

                foreach(GPSRow row in rows)
                {
                    if (i >= row_count) { break; }

                    row.ID = h.NextPrimaryKey;

                    h.NextPrimaryKey++;

                    row.Write(new BinaryWriter(s));

                    h.WritePosition += rowLength;
                    h.Count++;

                    i++;
                }

                s.Flush();
                s.Close();
            }

            this.WriteHeader(h);
        }

        /// <summary>
        /// Data reorganization. One current memory usege can be defined in the table header.
        /// </summary>
        /// <param name="ProgressState">Progress state callback object.</param>
        public void DataReorganization(IProgressState ProgressState)
        {
            const int LOOP_STEP = 1000;
            RowPosition pos = new RowPosition();
            IList<IDataRow> list;

            GPSTable tDest = new GPSTable();

            string src = this.Source;
            string dest_tmp = System.IO.Path.ChangeExtension(src, ".tmp");
            string dest_bak = this.Source + ".bak";

            tDest.Source = dest_tmp;

            // Create empty table.
            if (System.IO.File.Exists(tDest.Source))
            {
                System.IO.File.Delete(tDest.Source);
            }

            tDest.Initialize();

            ulong count = this.SelectRawDataRowCount();

            if (ProgressState != null)
            {
                ProgressState.SetMaximumStep(ProgressState.ActualProgressStep.Name, Convert.ToDouble(count));
            }

            do
            {
                list = this.SelectRaw(LOOP_STEP, pos);
                tDest.Insert(list.Cast<GPSRow>(), list.Count);

                if (ProgressState != null)
                {
                    ProgressState.ActualProgressStep.AddStep(Convert.ToDouble(list.Count));
                }
            }
            while (list.Count == LOOP_STEP);

            if (System.IO.File.Exists(dest_bak))
            {
                System.IO.File.Delete(dest_bak);
            }

            System.IO.File.Move(src, dest_bak);
            System.IO.File.Move(dest_tmp, src);
            
            if (ProgressState != null && ProgressState.ActualProgressStep.ActualStep < ProgressState.ActualProgressStep.MaximumStep)
            {
                ProgressState.ActualProgressStep.AddStep((ProgressState.ActualProgressStep.MaximumStep - ProgressState.ActualProgressStep.ActualStep));
            }
        }

        #region Dispose

        /// <summary>
        /// Get ob die Basisklasse bereits freigegeben wurde.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Der Destrcutor wjrd aufgerufen. Der Garbage Collector muß das nicht mehr verwendete Objekt freigeben.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Die eigentliche Freigabe der Resourcen erfolgt hier.
        /// </summary>
        /// <param name="disposing">Kennzeichner ob Managed oder UnManaged Resourcen Freigegeben werden sollen.</param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }

        #endregion

        #region IFormatInfo Members

        private const string FormatTagBegin = "TELTAVIO-GPS";
        private const string FormatTagEnd = "MEVT";
        private string pSource = string.Empty;
        private TableVersion pVersion = null;

        /// <summary>
        /// Überprüft ob die Datenbank bereits initialisiert wurde.
        /// </summary>
        protected virtual void IsInitializeValidation()
        {
            if (!IsInitialize) { throw new System.InvalidOperationException("Die Tabelle wurde noch nicht initialisiert."); }
        }

        /// <summary>
        /// Validate the TableHeader for correctness.
        /// </summary>
        /// <param name="h">Gebe den Header als TableHeader Object an.</param>
        protected virtual void HeaderValidation(TableHeader h)
        {
            if (string.Compare(h.FormatTagBegin, FormatTagBegin, true) != 0)
            {
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (A).", Source));
            }

            if (string.Compare(h.FormatTagEnd, FormatTagEnd, true) != 0)
            {
                throw new Exception(string.Format("Die Quelle \"{0}\" hat ein ungültiges Format (B).", Source));
            }
        }

        /// <summary>
        /// Schreibe einen neuen TableHeader in die Datei.
        /// </summary>
        /// <param name="header">TableHeader Object welches geschrieben werden soll .</param>
        protected void WriteHeader(TableHeader header)
        {
            IsInitializeValidation();

            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
            {
                s.Seek(0, System.IO.SeekOrigin.Begin);
                header.Write(new System.IO.BinaryWriter(s));
                s.Flush();
                s.Close();
            }
        }

        /// <summary>
        /// Lese den TableHeader. Aus der Quelldatei.
        /// </summary>
        /// <returns></returns>
        protected TableHeader ReadHeader()
        {
            TableHeader h = new TableHeader();

            IsInitializeValidation();

            using (FileStream s = new FileStream(Source, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                s.Seek(0, System.IO.SeekOrigin.Begin);
                h.Read(new System.IO.BinaryReader(s));
                s.Close();
            }

            this.HeaderValidation(h);

            return h;
        }

        /// <summary>
        /// Die Datenbank wird um enlargeSize Bytes vergrößert.
        /// </summary>
        /// <param name="enlargeSize">Größe in Bytes um welche die Datenbank vergrößert werden soll.</param>
        private void EnlargeDataSource(long enlargeSize)
        {
            TableHeader h = this.ReadHeader();

            using (FileStream s = System.IO.File.Open(this.Source, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
            {
                byte[] bytes = new byte[enlargeSize];

                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = 0xFF;
                }

                s.Seek(0, System.IO.SeekOrigin.End);
                s.Write(bytes, 0, bytes.Length);
                s.Flush();
                s.Close();
            }

            h.FormatTagBegin = FormatTagBegin;
            h.FormatTagEnd = FormatTagEnd;
            h.Size += enlargeSize;

            this.WriteHeader(h);
        }

        /// <summary>
        /// Die Datenbank mit der vorhandenen Größe erweitern.
        /// </summary>
        private void EnlargeDataSource()
        {
            this.EnlargeDataSource(DefaultEnlargeSize);
        }

        /// <summary>
        /// Lege eine neue Datenqulle an.
        /// </summary>
        private void CreateNewDataSource()
        {
            using (FileStream s = new FileStream(Source, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write))
            {
                s.Seek(0, System.IO.SeekOrigin.End);

                for (int i = 0; i < DefaultEnlargeSize; i++)
                {
                    s.WriteByte(0xFF);
                }

                s.Flush();
                s.Close();
            }

            TableHeader h = new TableHeader();
            h.FormatTagBegin = FormatTagBegin;
            h.FormatTagEnd = FormatTagEnd;
            h.Version = TELTAVIO.Data.V3.Core.TableHeader.DefaultVersion.ToBytes();
            h.Size = DefaultEnlargeSize;
            h.WritePosition = TableHeader.Length;
            h.NextPrimaryKey = 0;
            h.Count = 0;

            this.WriteHeader(h);
        }

        #endregion
    }
}
