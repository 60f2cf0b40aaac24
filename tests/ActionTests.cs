/*
 * Drives the program's actions end to end against a logger opened through a LoggerLine from a
 * state file and a data adapter rooted in a fresh temporary folder. Each test opens the logger
 * through Connect, which also builds the DataLoggerInfo the actions need. It then sets an action's
 * properties and hands the action to Run, which starts it and blocks until EndProcessing fires and
 * IsRunning drops. Results are checked on the action itself or by reading the data folder back
 * through the adapter and comparing it with StoredRecord.Read of the same state file. Several
 * tests call StopStandIn and rerun the same action object to check that it keeps nothing from the
 * run before.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using TELTAVIO.Data.NMEA;
using TELTAVIO.Data.V3;
using TELTAVIO.Devices;
using Xunit;
using ZenveRex.Actions;

namespace LOGControl.Tests
{
    /// <summary>
    /// The program's actions (ZenveRex/src/Actions, compiled by link) driven as MainWindow drives
    /// them: properties set, Start, wait for EndProcessing, then IsSuccess/LastException/results,
    /// against the logger stand-in and a V3 data folder in a temp directory.
    /// </summary>
    public class ActionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, made unique
        /// by a GUID in N format (32 hex digits, no dashes); Dispose deletes it recursively.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "logact-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Opened in the constructor on the data subfolder and closed in Dispose; every action in a
        /// test writes through this one adapter.
        /// </summary>
        readonly TELTAVIODataAdapter adapter = new TELTAVIODataAdapter();
        /// <summary>
        /// Set by Connect, which disposes any earlier line before replacing it; Dispose releases
        /// the last one.
        /// </summary>
        LoggerLine line;
        /// <summary>
        /// The device and the info Connect built for it; the helpers and the tests hand both to
        /// each action.
        /// </summary>
        DataLoggerDevice logger;
        DataLoggerInfo info;

        public ActionTests()
        {
            // Data lives in a subfolder so the temp folder root is free for other files, such as
            // the XML export file.
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            // Source is set before Open so the adapter opens on this folder.
            adapter.Source = Path.Combine(dir, "data");
            adapter.Open();
        }

        public void Dispose()
        {
            // line stays null when a test never connects, hence the check.
            if (line != null)
                line.Dispose();
            // The adapter is closed before the folder under it is deleted.
            adapter.Close();
            Directory.Delete(dir, true);
        }

        /// <summary>Opens the logger as MainWindow.OpenDataLogger does, with the info the find window hands it.</summary>
        T Connect<T>(string stateFile) where T : DataLoggerDevice, new()
        {
            // Connecting again, as ExportAllToXmlHoldsTheDataFolder does, disposes the old line
            // before the new one takes its place.
            if (line != null)
                line.Dispose();
            line = new LoggerLine(stateFile);
            T device = line.Open<T>();
            logger = device;
            // PreDatLog and subclasses such as PingProbe get PreDatLog's type name; everything
            // else, HyDatLogV2 included, gets HyDatLog's. Name, serial and firmware come from the
            // device just opened.
            info = new DataLoggerInfo(device is PreDatLog ? PreDatLog.DeviceTypeName : HyDatLog.DeviceTypeName,
                line.Port, device.ReadDeviceName(), device.SerialNumber, device.FirmwareVersion);
            return device;
        }

        /// <summary>Starts the action and waits for its EndProcessing; whileRunning runs in between.</summary>
        static void Run(BaseAction action, Action whileRunning = null)
        {
            // The event is set from whatever thread raises EndProcessing, so the test thread can
            // block on it without polling.
            using (ManualResetEventSlim ended = new ManualResetEventSlim())
            {
                EventHandler handler = delegate { ended.Set(); };
                // Subscribed before Start so an action that ends at once cannot raise
                // EndProcessing unseen.
                action.EndProcessing += handler;
                action.Start();
                // whileRunning runs on the test thread after Start, for actions such as
                // RunningMeasurement that end only when told to stop.
                if (whileRunning != null)
                    whileRunning();
                // 90 seconds bounds a hung action; the failed assert ends the test instead of
                // leaving it blocked.
                Assert.True(ended.Wait(TimeSpan.FromSeconds(90)), "EndProcessing");
                // Unsubscribed so a later Run of the same action does not set this event after the
                // using block has disposed it.
                action.EndProcessing -= handler;
            }
            // Makes sure IsRunning is false before the caller reads results or starts the same
            // action again.
            Wait(() => !action.IsRunning, 5);
        }

        /// <summary>
        /// Polls done every 20 ms and fails with "timeout" once the deadline passes. done is
        /// checked before each sleep, so a condition that is already true returns without sleeping.
        /// The deadline is checked only after a false result, so a condition that turns true right
        /// at the deadline still passes.
        /// </summary>
        static void Wait(Func<bool> done, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(20))
                Assert.True(DateTime.Now < end, "timeout");
        }

        /// <summary>
        /// Runs DownloadMeasurements for the connected logger into the adapter; the assert message
        /// is the action's LastException, and "" + turns a null exception into an empty message.
        /// </summary>
        DownloadMeasurements Download()
        {
            DownloadMeasurements download = new DownloadMeasurements();
            download.DataLogger = logger;
            download.DataLoggerInfo = info;
            download.DataAdapter = adapter;
            Run(download);
            Assert.True(download.IsSuccess, "" + download.LastException);
            return download;
        }

        /// <summary>
        /// Same pattern as Download for DownloadRecordInfo, whose RecordsTable holds the preview
        /// list of the logger's records.
        /// </summary>
        DownloadRecordInfo RecordInfo()
        {
            DownloadRecordInfo records = new DownloadRecordInfo();
            records.DataLogger = logger;
            records.DataAdapter = adapter;
            records.DataLoggerInfo = info;
            Run(records);
            Assert.True(records.IsSuccess, "" + records.LastException);
            return records;
        }

        /// <summary>Each stored record in the data folder against the state file: head and every sample.</summary>
        void AssertStored(ulong[] ids, List<StoredRecord> expected)
        {
            // Stored IDs and expected records are matched by position, so the action must store
            // records in state-file order.
            Assert.Equal(expected.Count, ids.Length);
            for (int i = 0; i < ids.Length; i++)
            {
                StoredRecord e = expected[i];
                DataRow r = adapter.SelectOneRecord(ids[i]);
                // The stored stop time is expected to equal the time of the last sample, not a
                // separate stop value.
                Assert.Equal(new object[] { e.Name, e.Interval, e.Start, e.SampleTime(e.Samples.Count - 1), e.Inputs },
                    new object[] { r["MesurementName"], r["Interval"], r["StartTime"], r["StopTime"], r["MeasureInputs"] });

                DataTable values = new DataTable();
                string[] channels;
                // PreDatLog readings are filled from offset 0 with int.MaxValue as the count, so
                // every row comes back; the HyDatLog fill takes no range.
                if (logger is PreDatLog)
                {
                    adapter.FillPreDatLogMeasurements(values, ids[i], 0, int.MaxValue);
                    channels = new string[] { "Preasure", "Temperature", "Pulse" };
                }
                else
                {
                    adapter.FillHyDatLogMeasurements(values, ids[i]);
                    channels = new string[] { "Preasure", "Flow", "Turbidity", "Conductivity" };
                }
                // The row count must equal the number of samples the state file holds for this
                // record.
                Assert.Equal(e.Samples.Count, values.Rows.Count);
                for (int k = 0; k < values.Rows.Count; k++)
                {
                    List<float> got = new List<float>();
                    // DBNull channels are skipped, so each array holds only the inputs the record
                    // measured, in the channel order above; e.Samples must use the same order.
                    foreach (string c in channels)
                        if (!(values.Rows[k][c] is DBNull))
                            got.Add(Convert.ToSingle(values.Rows[k][c]));
                    Assert.Equal(e.Samples[k], got.ToArray());
                    // Only PreDatLog rows are checked for Stamp against the sample time.
                    if (logger is PreDatLog)
                        Assert.Equal(e.SampleTime(k), values.Rows[k]["Stamp"]);
                }
            }
        }

        /// <summary>
        /// The logger row must be written once, although DownloadRecordInfo runs twice after
        /// DownloadDataLoggerInfo, and the record list must match the state file on each run.
        /// </summary>
        [Fact]
        public void LoggerInfoLandsOnceAndRecordListMatches()
        {
            Connect<PreDatLog>("pdl.txt");
            List<StoredRecord> expected = StoredRecord.Read("pdl.txt");

            // run as DownloadRecordInfo and the downloads run it
            DownloadDataLoggerInfo loggerInfo = new DownloadDataLoggerInfo();
            loggerInfo.DataAdapter = adapter;
            loggerInfo.DataLogger = logger;
            loggerInfo.DataLoggerInfo = info;
            // IsSuccess is read straight after StartWaitFinish with no EndProcessing wait, so this
            // test needs that call to return only after the action has finished.
            loggerInfo.StartWaitFinish();
            Assert.True(loggerInfo.IsSuccess, "" + loggerInfo.LastException);

            Assert.Equal(new Version(2, 0, 20), logger.FirmwareVersion);
            // On the second pass the existing logger row must be found again: the count stays 1
            // and the ID stays the one DownloadDataLoggerInfo returned.
            for (int run = 0; run < 2; run++)
            {
                DataTable records = RecordInfo().RecordsTable;
                DataTable loggers = new DataTable();
                adapter.FillDataLoggerInfo(loggers);
                Assert.Equal(1, loggers.Rows.Count);
                DataRow l = loggers.Rows[0];
                Assert.Equal(new object[] { loggerInfo.Result_DataLoggerInfoID.Value, "004711", "Netz Nord 7", "Stadtwerke", "Hauptstr. 1", "PDL" },
                    new object[] { l["DataLoggerInfo_ID"], l["SerialNumber"], l["Description"], l["Company"], l["Street"], l["DeviceType"] });

                Assert.Equal(expected.Count, records.Rows.Count);
                for (int i = 0; i < expected.Count; i++)
                {
                    StoredRecord e = expected[i];
                    // MeasureCount is boxed as ulong on both sides; element comparison of object
                    // arrays needs matching types, so an int count would fail here.
                    Assert.Equal(new object[] { loggerInfo.Result_DataLoggerInfoID.Value, e.Name, e.Interval, e.Start, e.SampleTime(e.Samples.Count - 1), (ulong)e.Samples.Count, e.Inputs },
                        new object[] { records.Rows[i]["DataLoggerInfoID"], records.Rows[i]["MesurementName"], records.Rows[i]["Interval"], records.Rows[i]["StartTime"],
                            records.Rows[i]["StopTime"], records.Rows[i]["MeasureCount"], records.Rows[i]["MeasureInputs"] });
                }
            }
        }

        [Fact]
        public void DownloadMeasurementsOfPdl()
        {
            Connect<PreDatLog>("pdl.txt");
            DownloadMeasurements download = Download();
            AssertStored(download.StoredRecordIDs, StoredRecord.Read("pdl.txt"));

            // started again, as MainWindow keeps its action, with the logger silent: nothing of the run before
            line.StopStandIn();
            // The same action object is rerun; StoredRecordIDs has to be emptied for the new run,
            // or the first run's IDs would survive the failed one.
            Run(download);
            Assert.False(download.IsSuccess);
            Assert.Empty(download.StoredRecordIDs);
        }

        [Fact]
        public void DownloadMeasurementsOfHyDatLogV2()
        {
            Connect<HyDatLogV2>("hdl.txt");
            ulong[] ids = Download().StoredRecordIDs;
            AssertStored(ids, StoredRecord.Read("hdl.txt"));

            // TotalFlow comes back as a boxed float, so 1234.5f must match in type as well as
            // value.
            Assert.Equal(1234.5f, adapter.SelectOneRecord(ids[0])["TotalFlow"]);
            // SelectRecordInfo returns true when record info exists; the discard drops the load
            // time.
            Assert.True(adapter.SelectRecordInfo(ids[0], out byte stopInfo, out DateTime _, out Version version));
            Assert.Equal((byte)2, stopInfo);
            // ToString(3) formats major.minor.build only, so no revision part is compared.
            Assert.Equal("2.0.5", version.ToString(3));
            // Only the stop fix is compared; the second record must have no GPS row at all.
            adapter.SelectGPGGAData(ids[0], out GPGGAData _, out GPGGAData gpsStop);
            Assert.Equal(new float[] { 120040f, 5230.124f }, new float[] { gpsStop.UTCTimeData, gpsStop.Latitude });
            Assert.False(adapter.ExistsGPGGAData(ids[1]));
        }

        [Fact]
        public void DownloadSelectedMeasurementsTakesOnlyTheChosen()
        {
            Connect<PreDatLog>("pdl.txt");
            List<StoredRecord> expected = StoredRecord.Read("pdl.txt");
            DownloadRecordInfo records = RecordInfo();
            DataTable preview = records.RecordsTable;

            DownloadSelectedMeasurements download = new DownloadSelectedMeasurements();
            download.DataLogger = logger;
            // Rows 0 and 2 of the preview pick the first and third records; AssertStored then
            // expects exactly those two, in that order.
            download.SelectedRecords = new DataRow[] { preview.Rows[0], preview.Rows[2] };
            download.DataLoggerInfo = info;
            download.DataAdapter = adapter;
            Run(download);
            Assert.True(download.IsSuccess, "" + download.LastException);
            AssertStored(download.StoredRecordIDs, new List<StoredRecord> { expected[0], expected[2] });

            DataTable stored = new DataTable();
            // Over a wide date window the logger has only the two chosen records, so nothing else
            // was written.
            adapter.FillRecords(stored, adapter.GetDataLoggerID("004711", "PDL").Value, new DateTime(2020, 1, 1), new DateTime(2030, 1, 1));
            Assert.Equal(2, stored.Rows.Count);

            // both started again with the logger silent: no old rows, no old IDs
            line.StopStandIn();
            Run(records);
            Assert.False(records.IsSuccess);
            // A failed DownloadRecordInfo leaves RecordsTable null rather than the table from the
            // run before.
            Assert.Null(records.RecordsTable);
            Run(download);
            Assert.False(download.IsSuccess);
            Assert.Empty(download.StoredRecordIDs);
        }

        [Fact]
        public void OptionsDownloadedThenUploaded()
        {
            Connect<PreDatLog>("pdl.txt");
            DownloadOptions download = new DownloadOptions();
            download.DataLogger = logger;
            Run(download);
            // For the option actions the failure text comes from ErrorOptionStep, not
            // LastException.
            Assert.True(download.IsSuccess, download.ErrorOptionStep);
            // Brightness and Contrast come back as double and LightingTime as decimal, so the
            // expected array boxes 6.0, 4.0 and 2m to match by type.
            Assert.Equal(new object[] { "Netz Nord 7", "Stadtwerke", "Hauptstr. 1", "Musterstadt", "12345", "0123-4567", 6.0, 4.0, 2m },
                Array.ConvertAll(new string[] { "DeviceName", "Company", "Street", "Location", "Executer", "Phone", "Brightness", "Contrast", "LightingTime" }, k => download.Results[k]));
            // DateTime is only required to be present; its value is not compared.
            Assert.True(download.Results.ContainsKey("DateTime"));

            // as MainWindow.StorePropertiesToDataLogger hands over the form: text boxes, sliders, NumericTextBox (double?)
            UploadOptions upload = new UploadOptions();
            upload.DataLogger = logger;
            // Cleared first so only the keys added below are in OptionValues.
            upload.OptionValues.Clear();
            upload.OptionValues.Add("DeviceName", "Netz West 2");
            upload.OptionValues.Add("Company", "Wasserverband");
            upload.OptionValues.Add("Street", "Am Turm 3");
            upload.OptionValues.Add("Location", "Talheim");
            upload.OptionValues.Add("Executer", "98765");
            upload.OptionValues.Add("Phone", "0555-1");
            upload.OptionValues.Add("Brightness", 8.0);
            upload.OptionValues.Add("Contrast", 4.0);
            // LightingTime goes in as a double?, the way the NumericTextBox hands it over, and the
            // next download reads it back as decimal 5.
            upload.OptionValues.Add("LightingTime", (double?)5);
            Run(upload);
            Assert.True(upload.IsSuccess, upload.ErrorOptionStep);

            // The same DownloadOptions object is rerun; its Results must now show the uploaded
            // values, not the first read.
            Run(download);
            Assert.True(download.IsSuccess, download.ErrorOptionStep);
            Assert.Equal(new object[] { "Netz West 2", "Wasserverband", "Am Turm 3", "Talheim", "98765", "0555-1", 8.0, 4.0, 5m },
                Array.ConvertAll(new string[] { "DeviceName", "Company", "Street", "Location", "Executer", "Phone", "Brightness", "Contrast", "LightingTime" }, k => download.Results[k]));

            // the keys are read whole while the results change (as another thread may change them)
            foreach (string key in download.Results.Keys)
                download.Results[key + "_alt"] = download.Results[key];
        }

        [Fact]
        public void TimeControledMeasureThenRunningMeasurement()
        {
            PreDatLog pdl = Connect<PreDatLog>("pdl.txt");
            DateTime now = DateTime.Now;
            // Start is the current time cut to whole seconds, so the stamps checked later (start
            // plus 0, 1 and 2 s) carry no milliseconds.
            DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

            TimeControledMeasure tcm = new TimeControledMeasure();
            tcm.MeasureName = "Zeitgesteuert";
            // 1000 ms gives the one-second spacing the stamp check expects.
            tcm.Interval = 1000;
            tcm.StartTime = start;
            tcm.StopTime = start.AddMinutes(10);
            tcm.EnabledTimer = true;
            // Only the pressure input is on, which the logger later reports as MeasureInputs 1.
            tcm.EnabledPreasureInput = true;
            tcm.DataLogger = logger;
            Run(tcm);
            Assert.True(tcm.IsSuccess, "" + tcm.LastException);

            RunningMeasurement running = new RunningMeasurement();
            List<DataLoggerMeasurement> read = new List<DataLoggerMeasurement>();
            // The handler locks the list because MeasurementReaded may fire on another thread
            // while Wait polls the count.
            running.MeasurementReaded += delegate (object sender, ZenveRex.MeasurementEventArgs e) { lock (read) read.Add(e.Measure); };
            running.DataAdapter = adapter;
            running.DataLogger = logger;
            running.DataLoggerInfo = info;
            // The delegate waits for three readings and then stops the measurement; without the
            // stop EndProcessing would not fire.
            Run(running, delegate
            {
                Wait(() => { lock (read) return read.Count >= 3; }, 20);
                running.StopMeasurement();
            });
            Assert.True(running.IsSuccess);
            Assert.Null(running.LastException);
            for (int i = 0; i < 3; i++)
            {
                // Each of the first three readings holds pressure 4.25 and is stamped start plus i
                // seconds, e.g. the third at start + 2 s.
                PreDatLogMeasurement m = (PreDatLogMeasurement)read[i];
                Assert.Equal(4.25f, m.Preasure);
                Assert.Equal(start.AddSeconds(i), TELTAVIODateTime.ConvertToDateTime(m.Stamp));
            }

            // the timer's record stays in the logger; the stop ended it
            Assert.Equal(4u, pdl.ReadRecordCount());
            Assert.Equal("Zeitgesteuert", pdl.ReadRecordName(3));
            Assert.Equal((byte)1, pdl.ReadMeasureInputs(3));
            // Once StopMeasurement has ended the record, asking for the current record ID throws a
            // command exception.
            Assert.Throws<DataLoggerCmdException>(() => pdl.GetCurrentRecordID());

            // the same action started again for the next record: the stop of the run before does not end it
            Run(tcm);
            Run(running, delegate
            {
                // read still holds the first run's three readings, so more than three means at
                // least one new reading arrived.
                Wait(() => { lock (read) return read.Count > 3; }, 20);
                running.CloseMeasurement();
            });
            // Record 4 is current after CloseMeasurement; the first run's stop did not end the new
            // record.
            Assert.Equal(4u, pdl.GetCurrentRecordID());
        }

        /// <summary>A PreDatLog that counts the pings: ReadFirmwareVersion gives 1.0.0.0 when the logger does not answer.</summary>
        class PingProbe : PreDatLog
        {
            /// <summary>
            /// volatile because the ping thread writes these while the test thread polls them.
            /// </summary>
            public volatile int Alive, Dead;
            public volatile bool Busy;

            public override Version ReadFirmwareVersion()
            {
                // Busy spans the base read so the test can wait until no ping is in flight before
                // tearing down.
                Busy = true;
                Version v = base.ReadFirmwareVersion();
                if (v.Major > 1) Alive++; else Dead++;
                Busy = false;
                return v;
            }
        }

        [Fact]
        public void ConnectionPingAliveThenNotAlive()
        {
            PingProbe probe = Connect<PingProbe>("pdl.txt");
            // Reset after Connect, since the firmware read during connecting may already have
            // counted.
            probe.Alive = 0;
            ConnectionPing ping = new ConnectionPing();
            ping.DataLogger = logger;
            ping.Start();
            try
            {
                // Two answered pings show that the ping repeats on its own.
                Wait(() => probe.Alive >= 2, 10);
                Assert.Equal(0, probe.Dead);
                // A second Start while the ping runs must throw InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => ping.Start());
                line.StopStandIn();
                int alive = probe.Alive;
                Wait(() => probe.Dead >= 1, 20);
                Assert.InRange(probe.Alive, alive, alive + 1);   // one ping may have been under way
            }
            finally
            {
                // as MainWindow.Action_ConnectionPing_Stop
                ping.IsEnabled = false;
                ping.Stop();
                // Waits for any ping in progress to leave ReadFirmwareVersion, then gives the ping
                // thread 200 ms before Dispose disposes the line.
                Wait(() => !probe.Busy, 20);
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void ExportAllToXmlHoldsTheDataFolder()
        {
            Connect<PreDatLog>("pdl.txt");
            // Both loggers are downloaded into the same data folder; the second Connect disposes
            // the PreDatLog line before opening the HyDatLogV2 one.
            Download();
            Connect<HyDatLogV2>("hdl.txt");
            Download();

            ExportAllToXml export = new ExportAllToXml();
            export.DataLogger = logger;
            export.DataAdapter = adapter;
            export.ExportFileName = Path.Combine(dir, "LOG-Control.xml");
            export.DateFrom = new DateTime(2026, 1, 1);
            export.DateTo = new DateTime(2026, 12, 31);
            Run(export);
            Assert.True(export.IsSuccess, "" + export.LastException);

            DataSet ds = new DataSet();
            ds.ReadXml(export.ExportFileName);
            // Select with an empty filter and a sort column returns rows in sorted order, so the
            // checks do not depend on export order.
            Assert.Equal(new object[] { "004711", "2201" }, Array.ConvertAll(ds.Tables["DataLoggers"].Select("", "SerialNumber"), r => r["SerialNumber"]));
            Assert.Equal(new object[] { "Hydrant 12", "Probe", "Spuelung 1", "Spuelung 2", "Strang A" },
                Array.ConvertAll(ds.Tables["Records"].Select("", "MesurementName"), r => r["MesurementName"]));
            Assert.Equal(30 + 4 + 2, ds.Tables["PreDatLogMeasurements"].Rows.Count);
            Assert.Equal(40 + 3, ds.Tables["HyDatMeasurements"].Rows.Count);
            Assert.Equal(2, ds.Tables["RecordInfo"].Rows.Count);
            // One GPS row, matching the HyDatLogV2 test, where only the first record has GPS data.
            Assert.Equal(1, ds.Tables["HyDatLogGPS"].Rows.Count);
        }

        /// <summary>
        /// With the logger silent before Start, RunningMeasurement must end on its own, report
        /// failure and keep the command exception as LastException.
        /// </summary>
        [Fact]
        public void ActionWithStandInStoppedFailsAndKeepsException()
        {
            Connect<PreDatLog>("pdl.txt");
            line.StopStandIn();
            RunningMeasurement running = new RunningMeasurement();
            running.DataAdapter = adapter;
            running.DataLogger = logger;
            running.DataLoggerInfo = info;
            Run(running);
            Assert.False(running.IsSuccess);
            Assert.IsType<DataLoggerCmdException>(running.LastException);
        }
    }
}
