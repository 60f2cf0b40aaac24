/*
 * Exercises the V3 data adapter directly, each test on a fresh temporary folder. The tests insert
 * loggers, records and samples and read them back through the Fill and Select calls. They also
 * edit and delete rows, correct times, store GPS fixes, record info and hydrant reports, and work
 * with security points, reorganization and reset. The Logger, Pdl and Hdl helpers always build
 * rows the same way: a logger row, then a record with fixed spacing and interval, samples numbered
 * from zero, and RestoreRecordMeasureCount after the samples. The Pdl and Hdl overloads that take
 * only a record ID read back the pressure or flow column for comparison.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using TELTAVIO.Data.NMEA;
using TELTAVIO.Data.V3;
using Xunit;

namespace LOGControl.Tests
{
    /// <summary>
    /// Data file jobs, called on the V3 adapter the way MainWindow and the Actions call it.
    /// Each test works on its own temporary data folder.
    /// </summary>
    public class DataTests : IDisposable
    {
        /// <summary>
        /// Fixed base time, so record windows and stamp offsets compare exactly.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2026, 3, 1, 8, 0, 0);
        /// <summary>
        /// Two GGA sentences: the first carries a DGPS reference station ID and the second leaves
        /// that field empty, the difference the GPS tests rely on.
        /// </summary>
        private const string GpsFix = "$GPGGA,081500.00,5130.1234,N,00712.5678,E,2,08,0.9,120.5,M,47.0,M,3.0,0012*00";
        private const string GpsNoRef = "$GPGGA,081530.00,5130.2234,N,00712.6678,E,1,07,1.1,121.0,M,47.0,M,,*00";
        /// <summary>
        /// Unique per test instance by a GUID in N format; Dispose deletes it recursively.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "logctl-" + Guid.NewGuid().ToString("N"));
        private readonly TELTAVIODataAdapter db = new TELTAVIODataAdapter();

        public DataTests()
        {
            Directory.CreateDirectory(dir);
            // Source is set before Open so the adapter opens on this folder.
            db.Source = dir;
            db.Open();
        }

        public void Dispose()
        {
            // The adapter is closed before the folder under it is deleted.
            db.Close();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Inserts a logger with fixed contact fields and firmware 2.0.10 and returns its new ID;
        /// the description is built from the serial.
        /// </summary>
        private ulong Logger(string serial, string type)
        {
            return db.InsertDataLoggerInfo(serial, "Netz " + serial, "Werke", "Weg 1", "12345", "Ort", "0123", type, new Version(2, 0, 10));
        }

        /// <summary>
        /// PreDatLog record of count samples ten seconds apart, with pressure first + i and
        /// temperature 20. E.g. count 3 and first 1 give pressures 1, 2, 3 stamped at +0, +10 and
        /// +20 s, with the stop time at +30 s.
        /// </summary>
        private ulong Pdl(ulong logger, string name, DateTime start, int count, float first)
        {
            // Interval 10000 ms, inputs 0x01 and no total flow.
            ulong rec = db.InsertRecord(logger, name, start, start.AddSeconds(10 * count), 10000, 0x01, null);
            for (int i = 0; i < count; i++)
                db.InsertPreDatLogMeasurement(rec, (ulong)i, start.AddSeconds(10 * i), first + i, 20f, null);
            // Called after the samples so the record's MeasureCount matches them, e.g. the 5
            // checked in BrowseFiltersByDateAndPages.
            db.RestoreRecordMeasureCount(rec);
            return rec;
        }

        /// <summary>
        /// HyDatLog record at T0 with five-second spacing, inputs 0x03 and total flow 12.5. Sample
        /// i gets pressure first + i and flow 2 * i, so flows read back as 0, 2, 4, ... whatever
        /// first is.
        /// </summary>
        private ulong Hdl(ulong logger, string name, int count, float first)
        {
            ulong rec = db.InsertRecord(logger, name, T0, T0.AddSeconds(5 * count), 5000, 0x03, 12.5f);
            for (int i = 0; i < count; i++)
                db.InsertHyDatLogMeasurement(rec, (ulong)i, T0.AddSeconds(5 * i), first + i, 2f * i, null, null);
            db.RestoreRecordMeasureCount(rec);
            return rec;
        }

        private float[] Pdl(ulong rec)
        {
            // Reads up to 100 samples from offset 0 and keeps only the pressure column.
            DataTable dt = Fill(t => db.FillPreDatLogMeasurements(t, rec, 0, 100));
            return dt.Rows.Cast<DataRow>().Select(r => (float)r[TELTAVIODataAdapter.ColumnName_Measure_Preasure]).ToArray();
        }

        private float[] Hdl(ulong rec)
        {
            DataTable dt = Fill(t => db.FillHyDatLogMeasurements(t, rec));
            return dt.Rows.Cast<DataRow>().Select(r => (float)r[TELTAVIODataAdapter.ColumnName_Measure_Flow]).ToArray();
        }

        private static DataTable Fill(Action<DataTable> fill)
        {
            DataTable dt = new DataTable();
            fill(dt);
            return dt;
        }

        /// <summary>
        /// Each cell as text, so IDs and names compare as strings.
        /// </summary>
        private static string[] Col(DataTable dt, string column)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        /// <summary>
        /// A's records inside the window come back newest start first, and paging with an offset
        /// and a count slices that order.
        /// </summary>
        [Fact]
        public void BrowseFiltersByDateAndPages()
        {
            ulong a = Logger("111111", "PDL"), b = Logger("222222", "PDL");
            // alt starts 30 days before T0, outside the window.
            Pdl(a, "alt", T0.AddDays(-30), 1, 1f);
            ulong first = Pdl(a, "eins", T0, 5, 1f);
            // fremd belongs to logger b and is also outside the window, so b has no record in
            // range and the dated FillDataLoggerInfo lists only a.
            Pdl(b, "fremd", T0.AddDays(-30), 1, 1f);
            Pdl(a, "zwei", T0.AddDays(1), 1, 1f);
            Pdl(a, "drei", T0.AddDays(2), 1, 1f);
            DateTime from = T0.AddDays(-1), to = T0.AddDays(3);

            DataTable dt = Fill(t => db.FillDataLoggerInfo(t, from, to));
            Assert.Equal(new[] { "111111" }, Col(dt, TELTAVIODataAdapter.ColumnName_DataLoggerInfo_SerialNumber));
            dt = Fill(t => db.FillRecords(t, a, from, to));
            Assert.Equal(new[] { "drei", "zwei", "eins" }, Col(dt, TELTAVIODataAdapter.ColumnName_Record_MesurementName));
            // Offset 0 with count 2 gives the two newest records; offset 2 gives the one left.
            dt = Fill(t => db.FillRecords(t, a, 0, 2, from, to));
            Assert.Equal(new[] { "drei", "zwei" }, Col(dt, TELTAVIODataAdapter.ColumnName_Record_MesurementName));
            dt = Fill(t => db.FillRecords(t, a, 2, 2, from, to));
            Assert.Equal(new[] { "eins" }, Col(dt, TELTAVIODataAdapter.ColumnName_Record_MesurementName));
            Assert.Equal(5UL, (ulong)dt.Rows[0][TELTAVIODataAdapter.ColumnName_Record_MeasureCount]);
            // Over the full range all four of a's records count, alt included.
            Assert.Equal(4UL, db.GetRecordCount(a, DateTime.MinValue, DateTime.MaxValue));

            // The sample fill takes offset 2 and count 2, giving sample numbers 2 and 3 of the
            // five.
            dt = Fill(t => db.FillPreDatLogMeasurements(t, first, 2, 2));
            Assert.Equal(new[] { "2", "3" }, Col(dt, TELTAVIODataAdapter.ColumnName_Measure_Number));
            Assert.Equal(5UL, db.GetPreMeasureCount(first));
        }

        [Fact]
        public void FilteredRecordCountMatchesFilteredList()
        {
            ulong a = Logger("111111", "PDL");
            Pdl(a, "alt", T0.AddDays(-30), 1, 1f);
            Pdl(a, "eins", T0, 1, 1f);
            DateTime from = T0.AddDays(-1), to = T0.AddDays(1);
            DataTable dt = Fill(t => db.FillRecords(t, a, from, to));
            // The filtered count must agree with the filtered list; here both hold only eins.
            Assert.Equal((ulong)dt.Rows.Count, db.GetRecordCount(a, from, to));
        }

        [Fact]
        public void EditAndDeleteLoggerAndRecord()
        {
            ulong a = Logger("111111", "PDL"), h = Logger("333333", "HyDatLog");
            ulong r1 = Pdl(a, "eins", T0, 3, 1f), r2 = Pdl(a, "zwei", T0.AddHours(1), 3, 1f), hr = Hdl(h, "hyd", 3, 1f);
            // Record info on r1, so that its removal can be checked.
            db.InsertRecordInfo(r1, 1, T0, new Version(2, 1));

            DataTable dt = Fill(t => db.FillDataLoggerInfo(t));
            // The undated FillDataLoggerInfo lists every logger; a's row is edited in place and
            // written back with UpdateDataLoggerInfo.
            DataRow logger = dt.Rows.Cast<DataRow>().Single(r => (ulong)r[TELTAVIODataAdapter.ColumnName_DataLoggerInfo_ID] == a);
            logger[TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Description] = "Netz Süd";
            Assert.True(db.UpdateDataLoggerInfo(logger));
            Assert.Equal("Netz Süd", db.SelectOneDataLoggerInfo(a)[TELTAVIODataAdapter.ColumnName_DataLoggerInfo_Description]);

            // h has a single record, so row 0 is hr.
            dt = Fill(t => db.FillRecords(t, h, 0, 10, DateTime.MinValue, DateTime.MaxValue));
            dt.Rows[0][TELTAVIODataAdapter.ColumnName_Record_MesurementName] = "Hydrant 7";
            Assert.True(db.UpdateRecord(dt.Rows[0]));
            Assert.Equal("Hydrant 7", db.SelectOneRecord(hr)[TELTAVIODataAdapter.ColumnName_Record_MesurementName]);
            // Renaming the record keeps its TotalFlow of 12.5 from Hdl.
            Assert.Equal(12.5f, db.SelectOneRecord(hr)[TELTAVIODataAdapter.ColumnName_Record_TotalFlow]);
            Assert.Equal(3UL, db.GetHyMeasureCount(hr));

            bool p, tp, pu, f, tu, c;
            // Removing r1 takes its record row, record info and samples with it and leaves r2's
            // samples as they were.
            db.RemoveRecords(new[] { r1 });
            Assert.Null(db.SelectOneRecord(r1));
            Assert.False(db.ExistsRecordInfo(r1));
            db.HasMeasurements(r1, out p, out tp, out pu, out f, out tu, out c);
            Assert.False(p || tp);
            Assert.Equal(new[] { 1f, 2f, 3f }, Pdl(r2));

            // Removing logger a removes its records too: r2's samples are gone, while hr under the
            // other logger keeps pressure and flow.
            Assert.True(db.RemoveDataLoggerInfo(a));
            dt = Fill(t => db.FillDataLoggerInfo(t));
            Assert.Equal(new[] { "333333" }, Col(dt, TELTAVIODataAdapter.ColumnName_DataLoggerInfo_SerialNumber));
            Assert.Equal(0UL, db.GetRecordCount(a, DateTime.MinValue, DateTime.MaxValue));
            db.HasMeasurements(r2, out p, out tp, out pu, out f, out tu, out c);
            Assert.False(p || tp);
            db.HasMeasurements(hr, out p, out tp, out pu, out f, out tu, out c);
            Assert.True(p && f);
        }

        [Fact]
        public void CorrectTimeMovesStampsAndRecord()
        {
            ulong rec = Pdl(Logger("111111", "PDL"), "eins", T0, 3, 1f);
            // Shifts every stamp and the record start by 1500 ms: stamps at +0, +10 and +20 s move
            // to +1.5, +11.5 and +21.5 s.
            db.CorrectTimeMeasurements(rec, 1500);

            DataTable dt = Fill(t => db.FillPreDatLogMeasurements(t, rec, 0, 10));
            Assert.Equal(new[] { 0, 10, 20 }.Select(s => T0.AddSeconds(s).AddMilliseconds(1500)),
                dt.Rows.Cast<DataRow>().Select(r => (DateTime)r[TELTAVIODataAdapter.ColumnName_Measure_Stamp]));
            Assert.Equal(T0.AddMilliseconds(1500), db.SelectOneRecord(rec)[TELTAVIODataAdapter.ColumnName_Record_StartTime]);
            // NaN is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => db.CorrectTimeMeasurements(rec, double.NaN));
        }

        [Fact]
        public void GpsWithAndWithoutDgpsRefRoundTrips()
        {
            ulong h = Logger("333333", "HyDatLog");
            ulong rec = Hdl(h, "hyd", 1, 1f), copy = Hdl(h, "kopie", 1, 1f);
            // Start fix GpsFix, stop fix GpsNoRef.
            db.InsertGPSData(rec, new GPGGAData(GpsFix), new GPGGAData(GpsNoRef));
            // A second insert for the same record throws InvalidOperationException, so a record
            // holds at most one GPS row.
            Assert.Throws<InvalidOperationException>(() => db.InsertGPSData(rec, new GPGGAData(GpsFix), new GPGGAData(GpsFix)));

            GPGGAData start, stop;
            db.SelectGPGGAData(rec, out start, out stop);
            Assert.Equal((ushort?)12, start.DGPSRef);
            Assert.Null(stop.DGPSRef);
            Assert.Equal(5130.2234f, stop.Latitude);
            // Field 4 of the rebuilt sentence is the longitude, written back with its leading
            // zeros and four decimals.
            Assert.Equal("00712.5678", start.ToString().Split(',')[4]);

            // export all, then import the row onto another record
            DataTable dt = Fill(t => db.FillGPGGAData(t));
            DataRow row = dt.Rows[0];
            // In the filled table a present DGPS reference is a ushort and a missing one is
            // DBNull.
            Assert.Equal((ushort)12, row[TELTAVIODataAdapter.ColumnName_HyDatLogGPS_Start_DGPSRef]);
            Assert.Equal(DBNull.Value, row[TELTAVIODataAdapter.ColumnName_HyDatLogGPS_Stop_DGPSRef]);
            // Pointing the exported row at another record and inserting it copies both fixes onto
            // that record.
            row[TELTAVIODataAdapter.ColumnName_HyDatLogGPS_RecordID] = copy;
            db.InsertGPSData(row);

            dt = Fill(t => db.FillGPGGAData(t, copy));
            Assert.Single(dt.Rows);
            db.SelectGPGGAData(copy, out start, out stop);
            Assert.Equal(5130.1234f, start.Latitude);
            Assert.Equal((ushort?)12, start.DGPSRef);
            Assert.Null(stop.DGPSRef);
        }

        [Fact]
        public void RecordInfoAndHydrantReport()
        {
            ulong rec = Hdl(Logger("333333", "HyDatLog"), "hyd", 1, 1f);
            Assert.False(db.ExistsRecordInfo(rec));
            db.InsertRecordInfo(rec, 3, T0, new Version(2, 1, 0, 0));
            byte stopInfo;
            DateTime loaded;
            Version version;
            Assert.True(db.SelectRecordInfo(rec, out stopInfo, out loaded, out version));
            Assert.Equal((byte)3, stopInfo);
            Assert.Equal(T0, loaded);
            Assert.Equal(new Version(2, 1, 0, 0), version);

            Assert.False(db.ExistsHydrantReport(rec));
            // DateDecommissioning is passed as null and reads back as DBNull.
            db.InsertHydrantReport(rec, "Nord", "Hauptstr. 5", "Hinweis", "S-17", 40, 1, 2, 16, 80, 500, 100, 1, "E1", "F1",
                T0.AddYears(-9), null, "2027", 1, 0, 0, 12, "M-1", "S-2", 0, T0, "Meier", "MK", "Dichtung", "");
            Assert.True(db.ExistsHydrantReport(rec));
            DataRow report = db.SelectHydrantReport(rec);
            Assert.Equal("Hauptstr. 5", report[TELTAVIODataAdapter.ColumnName_HydrantReport_Street]);
            // DN comes back boxed as short.
            Assert.Equal((short)80, report[TELTAVIODataAdapter.ColumnName_HydrantReport_DN]);
            Assert.Equal(DBNull.Value, report[TELTAVIODataAdapter.ColumnName_HydrantReport_DateDecommissioning]);
            Assert.True(db.DeleteHydrantReport(rec));
            Assert.False(db.ExistsHydrantReport(rec));

            // A new online record for rec; both update calls must report success.
            ulong online = db.InsertRunningOnlineRecord(rec);
            Assert.True(db.UpdateOnlineRecord(online, 5) && db.UpdateOnlineRecordStatusToComplete(online));
        }

        [Fact]
        public void V2HyDatLogRowIsFoundByItsKey()
        {
            using (TELTAVIO.Data.V2.Core.HyDatLogMesurementTable table = new TELTAVIO.Data.V2.Core.HyDatLogMesurementTable())
            {
                table.Source = Path.Combine(dir, "v2.db");
                table.Initialize();
                for (uint i = 0; i < 2; i++)
                    table.Insert(new TELTAVIO.Data.V2.Core.HyDatLogMesurementRow { RecordID = 7, Number = i });
                // Two rows with Number 0 and 1 under RecordID 7; the second ID from SelectIDs must
                // fetch the row numbered 1.
                Assert.Equal(1u, table.SelectOne(table.SelectIDs()[1]).Number);
            }
        }

        [Fact]
        public void RestoredSecurityPointGivesBackPdlAndHyDatLogData()
        {
            ulong a = Logger("111111", "PDL"), h = Logger("333333", "HyDatLog");
            ulong r1 = Pdl(a, "eins", T0, 3, 1f), hr = Hdl(h, "hyd", 3, 1f);
            // Everything after this point is undone by the restore: the new record r2, the extra
            // samples on r1 and hr, the second HyDatLog record and the removal of hr.
            db.CreateSecurityPoint();

            ulong r2 = Pdl(a, "zwei", T0.AddHours(1), 4, 9f);
            db.InsertPreDatLogMeasurement(r1, 3, T0.AddSeconds(30), 7f, null, null);
            Hdl(h, "hyd2", 4, 9f);
            db.InsertHyDatLogMeasurement(hr, 3, T0.AddSeconds(15), 7f, 7f, null, null);
            db.RemoveRecords(new[] { hr });

            // Restoring uses up the security point, leaving none, and leaves one restore point
            // behind.
            db.RestoreSecurityPoint(db.GetSecurityPoints()[0]);
            Assert.Empty(db.GetSecurityPoints());
            Assert.Single(db.GetRestorePoints());
            Assert.Equal(new[] { 1f, 2f, 3f }, Pdl(r1));
            Assert.Equal(new[] { 0f, 2f, 4f }, Hdl(hr));
            // hr is back with its three samples and its count of 3.
            Assert.Equal(3UL, db.GetHyMeasureCount(hr));
            Assert.Null(db.SelectOneRecord(r2));
            Assert.Equal(1UL, db.GetRecordCount(a, DateTime.MinValue, DateTime.MaxValue));
        }

        [Fact]
        public void RestoredSecurityPointLeavesANewRecordNoOtherRecordsData()
        {
            ulong h = Logger("333333", "HyDatLog");
            Hdl(h, "hyd", 1, 1f);
            db.CreateSecurityPoint();
            ulong gone = Hdl(h, "weg", 1, 1f);
            db.InsertGPSData(gone, new GPGGAData(GpsFix), new GPGGAData(GpsNoRef));
            db.InsertRecordInfo(gone, 3, T0, new Version(2, 1));
            db.InsertHydrantReport(gone, "Nord", "Hauptstr. 5", "Hinweis", "S-17", 40, 1, 2, 16, 80, 500, 100, 1, "E1", "F1",
                T0.AddYears(-9), null, "2027", 1, 0, 0, 12, "M-1", "S-2", 0, T0, "Meier", "MK", "Dichtung", "");

            // Whatever ID the new record gets after the restore, it must not pick up the GPS,
            // record info or hydrant report rows of the discarded record gone.
            db.RestoreSecurityPoint(db.GetSecurityPoints()[0]);
            ulong rec = Hdl(h, "neu", 1, 1f);
            Assert.False(db.ExistsGPGGAData(rec) || db.ExistsRecordInfo(rec) || db.ExistsHydrantReport(rec));
        }

        [Fact]
        public void RestoreOfExactlyOneFullBatchEnds()
        {
            // The index rebuild reads the measurements in batches of 10000; a last full batch must end it.
            ulong r = Pdl(Logger("111111", "PDL"), "voll", T0, 10000, 0f);
            db.CreateSecurityPoint();
            // Run on a task so that a rebuild that never ends fails after 60 seconds instead of
            // hanging the test run.
            System.Threading.Tasks.Task restore = System.Threading.Tasks.Task.Run(() => db.RestoreSecurityPoint(db.GetSecurityPoints()[0]));
            Assert.True(restore.Wait(TimeSpan.FromSeconds(60)), "the index rebuild does not end");
            Assert.Equal(10000UL, db.GetPreMeasureCount(r));
        }

        [Fact]
        public void SecurityPointCountTrimsTheOldest()
        {
            Pdl(Logger("111111", "PDL"), "eins", T0, 1, 1f);
            // With a limit of 2, three creations keep only the two newest, whose names end in
            // -2.zip and -3.zip; they are sorted for a stable comparison.
            db.SecurityPointCount = 2;
            for (int i = 0; i < 3; i++)
            {
                db.CreateSecurityPoint();
                Thread.Sleep(20);
            }
            Assert.Equal(new[] { "-2.zip", "-3.zip" }, db.GetSecurityPoints().Select(s => s.Substring(s.Length - 6)).OrderBy(s => s));
        }

        [Fact]
        public void ReorganizeKeepsRecordsWithTheirMeasurements()
        {
            ulong gone = Logger("111111", "PDL"), a = Logger("222222", "PDL");
            Pdl(gone, "weg", T0, 2, 50f);
            ulong r0 = Pdl(a, "null", T0, 3, 1f), r1 = Pdl(a, "eins", T0.AddHours(1), 3, 10f);
            // Removing a logger with its record and one of the kept logger's records leaves gaps
            // for the reorganization to close.
            db.RemoveDataLoggerInfo(gone);
            db.RemoveRecords(new[] { r0 });

            ManualResetEvent done = new ManualResetEvent(false);
            // Subscribed before the start so the end cannot be missed; the wait is bounded at 20
            // seconds.
            db.EndDatabaseReorganize += (s, e) => done.Set();
            db.StartDataReorganization();
            Assert.True(done.WaitOne(20000));

            DataTable dt = Fill(t => db.FillRecords(t, a, DateTime.MinValue, DateTime.MaxValue));
            // Only r1 is left for a; it keeps its ID and samples, a new record still takes
            // samples, and the logger keeps its ID.
            Assert.Equal(new[] { r1.ToString() }, Col(dt, TELTAVIODataAdapter.ColumnName_Record_ID));
            Assert.Equal(new[] { 10f, 11f, 12f }, Pdl(r1));
            Assert.Equal(new[] { 7f }, Pdl(Pdl(a, "neu", T0, 1, 7f)));
            Assert.Equal(a, db.GetDataLoggerID("222222", "PDL"));
        }

        [Fact]
        public void ResetLeavesAnEmptyFolderThatTakesNewRecords()
        {
            ulong h = Logger("333333", "HyDatLog"), a = Logger("111111", "PDL");
            ulong hr = Hdl(h, "hyd", 5, 1f);
            Pdl(a, "eins", T0, 5, 1f);
            db.InsertGPSData(hr, new GPGGAData(GpsFix), new GPGGAData(GpsNoRef));
            db.InsertRecordInfo(hr, 3, T0, new Version(2, 1));

            // After the reset, closing and reopening must show no loggers, GPS rows or record
            // info.
            db.ResetDatabase();
            db.Close();
            db.Open();
            DataTable dt = Fill(t => db.FillDataLoggerInfo(t));
            Assert.Empty(dt.Rows);
            dt = Fill(t => db.FillGPGGAData(t));
            Assert.Empty(dt.Rows);
            dt = Fill(t => db.FillRecordInfo(t, true));
            Assert.Empty(dt.Rows);

            // The emptied folder takes new loggers, records and samples, with no leftover GPS or
            // record info on the new records.
            ulong n = Logger("444444", "HyDatLog"), p = Logger("555555", "PDL");
            ulong nr = Hdl(n, "neu", 2, 5f), pr = Pdl(p, "neu", T0, 2, 5f);
            Assert.False(db.ExistsGPGGAData(nr) || db.ExistsRecordInfo(nr));
            Assert.Equal(new[] { 0f, 2f }, Hdl(nr));
            Assert.Equal(new[] { 5f, 6f }, Pdl(pr));
            Assert.Equal(2UL, db.GetHyMeasureCount(nr));
        }
    }
}
