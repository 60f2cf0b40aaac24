using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using TELTAVIO.Devices;
using Xunit;

namespace LOGControl.Tests
{
    /// <summary>
    /// A socat pty pair: the logger stand-in (stubs/LoggerStandIn) plays the logger on end B, the
    /// tests open end A with the project's device classes. Dispose stops both processes by id.
    /// </summary>
    sealed class LoggerLine : IDisposable
    {
        static readonly string Bin = AppContext.BaseDirectory;   // tests/bin/<configuration>/net10.0/
        public static readonly string TestsDir = Path.GetFullPath(Path.Combine(Bin, "..", "..", ".."));
        readonly string dir = Path.Combine(Path.GetTempPath(), "logline-" + Guid.NewGuid().ToString("N"));
        readonly Process socat;
        Process standIn;
        public readonly string Port;
        public DataLoggerDevice Device;

        /// <param name="stateFile">state file under tests/DeviceData, or null for a line nobody answers on</param>
        public LoggerLine(string stateFile)
        {
            Directory.CreateDirectory(dir);
            Port = Path.Combine(dir, "A");
            string b = Path.Combine(dir, "B");
            try
            {
                ProcessStartInfo si = new ProcessStartInfo("socat", string.Format("-d -d pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", Port, b));
                si.RedirectStandardError = true;
                socat = Process.Start(si);
                socat.ErrorDataReceived += delegate { };
                socat.BeginErrorReadLine();
                for (int i = 0; i < 200 && !(File.Exists(Port) && File.Exists(b)); i++)
                    Thread.Sleep(25);
                if (stateFile == null)
                    return;

                si = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
                si.ArgumentList.Add(Path.Combine(TestsDir, "..", "stubs", "LoggerStandIn", "bin", new DirectoryInfo(Bin).Parent.Name, "net10.0", "LoggerStandIn.dll"));
                si.ArgumentList.Add(b);
                si.ArgumentList.Add(Path.Combine(TestsDir, "DeviceData", stateFile));
                si.RedirectStandardOutput = true;
                standIn = Process.Start(si);
                Assert.Equal("ready", standIn.StandardOutput.ReadLine());
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>Opens end A as the program does: PortName, then Open.</summary>
        public T Open<T>() where T : DataLoggerDevice, new()
        {
            T device = new T();
            device.PortName = Port;
            Device = device;
            device.Open();
            return device;
        }

        /// <summary>Stops the stand-in only: the line stays, nobody answers on it any more.</summary>
        public void StopStandIn()
        {
            Stop(standIn);
            standIn = null;
        }

        public void Dispose()
        {
            if (Device != null && Device.IsOpen)
                Device.Close();
            Stop(standIn);
            Stop(socat);
            Directory.Delete(dir, true);
        }

        static void Stop(Process p)
        {
            if (p == null)
                return;
            if (!p.HasExited)
            {
                p.Kill();
                p.WaitForExit(5000);
            }
            p.Dispose();
        }
    }

    /// <summary>A stored record as the stand-in's state file gives it.</summary>
    class StoredRecord
    {
        public string Name;
        public byte Inputs;
        public uint Interval;
        public DateTime Start;
        public List<float[]> Samples = new List<float[]>();

        public DateTime SampleTime(int index) { return Start.AddMilliseconds((double)Interval * index); }

        public static List<StoredRecord> Read(string stateFile)
        {
            List<StoredRecord> result = new List<StoredRecord>();
            foreach (string line in File.ReadAllLines(Path.Combine(LoggerLine.TestsDir, "DeviceData", stateFile)))
            {
                string[] p = line.Split(new char[] { ' ' }, line.StartsWith("record ") ? 5 : int.MaxValue);
                if (p[0] == "record")
                    result.Add(new StoredRecord { Start = DateTime.ParseExact(p[1], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), Inputs = byte.Parse(p[2]), Interval = uint.Parse(p[3]), Name = p[4] });
                else if (p[0] == "sample")
                    result[result.Count - 1].Samples.Add(Array.ConvertAll(p[1..], s => float.Parse(s, CultureInfo.InvariantCulture)));
            }
            return result;
        }
    }

    public class DeviceTests
    {
        static TELTAVIODateTime T(DateTime t) { return TELTAVIODateTime.ConvertToTELTAVIODateTime(t); }

        /// <summary>Downloads a record and compares every time stamp and value with the state file.</summary>
        static void AssertDownload(DataLoggerDevice logger, uint index, StoredRecord expected)
        {
            DataLoggerMeasurement[] ms = logger.ReadMeasurements(index, null);
            Assert.Equal(expected.Samples.Count, ms.Length);
            for (int i = 0; i < ms.Length; i++)
            {
                Assert.Equal(T(expected.SampleTime(i)), ms[i].Stamp);
                List<float> values = new List<float>();
                for (int k = 0; k < ms[i].ValueCount; k++)
                    if (ms[i][k] != null)
                        values.Add(Convert.ToSingle(ms[i][k]));
                Assert.Equal(expected.Samples[i], values.ToArray());
            }
        }

        [Fact]
        public void PdlOpenReadsIdentity()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                Assert.True(pdl.IsOpen);
                Assert.Equal("004711", pdl.SerialNumber);
                Assert.Equal("Netz Nord 7", pdl.ReadDeviceName());
                Assert.Equal(new Version(2, 0, 20), pdl.FirmwareVersion);
            }
        }

        [Fact]
        public void PdlClockWrittenReadsBack()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                DateTime set = new DateTime(2030, 6, 15, 13, 45, 10);
                pdl.WriteDateTime(T(set));
                Thread.Sleep(1200);
                double ahead = (TELTAVIODateTime.ConvertToDateTime(pdl.ReadDateTime()) - set).TotalSeconds;
                Assert.InRange(ahead, 1, 5);
            }
        }

        [Fact]
        public void PdlOptionsWrittenReadBack()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                Assert.Equal("Stadtwerke", pdl.ReadCompany());
                pdl.WriteDeviceName("Netz West 2");
                pdl.WriteCompany("Wasserverband");
                pdl.WriteStreet("Am Turm 3");
                pdl.WriteZipCode("98765");
                pdl.WriteLocation("Talheim");
                pdl.WritePhone("0555-1");
                pdl.WriteBrightness(80);
                pdl.WriteContrast(20);
                pdl.WriteLightingTime(4);
                pdl.WriteStandbyTime(9);
                Assert.Equal(new object[] { "Netz West 2", "Wasserverband", "Am Turm 3", "98765", "Talheim", "0555-1", (byte)80, (byte)20, (byte)4, (byte)9 },
                    new object[] { pdl.ReadDeviceName(), pdl.ReadCompany(), pdl.ReadStreet(), pdl.ReadZipCode(), pdl.ReadLocation(), pdl.ReadPhone(),
                        pdl.ReadBrightness(), pdl.ReadContrast(), pdl.ReadLightingTime(), pdl.ReadStandbyTime() });
            }
        }

        [Fact]
        public void PdlRecordList()
        {
            List<StoredRecord> expected = StoredRecord.Read("pdl.txt");
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                Assert.Equal((uint)expected.Count, pdl.ReadRecordCount());
                for (int i = 0; i < expected.Count; i++)
                {
                    StoredRecord r = expected[i];
                    Assert.Equal(r.Name, pdl.ReadRecordName((uint)i));
                    Assert.Equal(r.Interval, pdl.ReadRecordInterval((uint)i));
                    Assert.Equal(T(r.Start), pdl.ReadRecordStartTime((uint)i));
                    Assert.Equal(T(r.SampleTime(r.Samples.Count - 1)), pdl.ReadRecordStopTime((uint)i));
                    Assert.Equal((uint)r.Samples.Count, pdl.ReadRecordMeasureCount((uint)i));
                    Assert.Equal(r.Inputs, pdl.ReadMeasureInputs((uint)i));
                }
            }
        }

        [Fact]
        public void PdlDownloadsAllSamplesOfTwoRecords()
        {
            List<StoredRecord> expected = StoredRecord.Read("pdl.txt");
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                AssertDownload(pdl, 0, expected[0]);   // pressure, two packages
                AssertDownload(pdl, 1, expected[1]);   // pressure, temperature, pulse
            }
        }

        [Fact]
        public void PdlDeleteLastRecordAndClearAll()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                pdl.DeleteLastRecord();
                Assert.Equal(2u, pdl.ReadRecordCount());
                Assert.Equal("Hydrant 12", pdl.ReadRecordName(1));
                pdl.ClearRecords();
                Assert.Equal(0u, pdl.ReadRecordCount());
            }
        }

        [Fact]
        public void PdlRealTimeValue()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                pdl.StartRealTimeMeasure(false, "Echtzeit", 6, 2000);
                PreDatLogMeasurement m = (PreDatLogMeasurement)pdl.RTM_ReadMeasure();
                Assert.Equal(4.25f, m.Preasure);
                Assert.Equal(21.5f, m.Temperature);
                Assert.Equal(17u, m.Pulse);
                Assert.Throws<RealTimeMeasureQueryTooFastException>(() => pdl.RTM_ReadMeasure());
                pdl.StopRealTimeMeasure();
            }
        }

        [Fact]
        public void PdlRefusedCommandThrowsDataLoggerCmdException()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                DataLoggerCmdException ex = Assert.Throws<DataLoggerCmdException>(() => pdl.ReadRecordStartTime(99));
                Assert.Equal(DataLoggerCmdException.CommandErrorKind.CommandError, ex.ErrorKind);
                Assert.Throws<DataLoggerCmdException>(() => pdl.ReadI2CAddressPS());
                Assert.Equal(3u, pdl.ReadRecordCount());
            }
        }

        [Fact]
        public void HyDatLogV2DownloadWithFlow()
        {
            List<StoredRecord> expected = StoredRecord.Read("hdl.txt");
            using (LoggerLine line = new LoggerLine("hdl.txt"))
            {
                HyDatLogV2 hdl = line.Open<HyDatLogV2>();
                Assert.Equal("2201", hdl.SerialNumber);
                Assert.Equal(new Version(2, 0, 5), hdl.FirmwareVersion);
                Assert.Equal(2u, hdl.ReadRecordCount());
                Assert.Equal(HyDatLog.ChannelSet_PF, hdl.ReadMeasureInputs(0));
                Assert.Equal(1234.5f, hdl.ReadRecordTotalFlow(0));
                Assert.Equal((byte)2, hdl.ReadRecordStopInfo(0));
                Assert.StartsWith("$GPGGA,120040.00,5230.1240,N", hdl.ReadStopGPGGA(0));
                AssertDownload(hdl, 0, expected[0]);   // pressure and flow, two packages
                AssertDownload(hdl, 1, expected[1]);
                Assert.Equal(6.75f, ((HyDatLogMeasurement)hdl.ReadMeasurements(1, null)[2]).Flow);
            }
        }

        [Fact]
        public void HyDatLogV2RealTimeValue()
        {
            using (LoggerLine line = new LoggerLine("hdl.txt"))
            {
                HyDatLogV2 hdl = line.Open<HyDatLogV2>();
                hdl.StartRealTimeMeasure(false, "Echtzeit", HyDatLog.ChannelSet_PF, 2000);
                HyDatLogV2Measurement m = (HyDatLogV2Measurement)hdl.RTM_ReadMeasure();
                Assert.Equal(3.5f, m.Preasure);
                Assert.Equal(12.25f, m.Flow);
                hdl.StopRealTimeMeasure();
            }
        }

        [Fact]
        public void HyDatLogOpenWithoutAnswerLeavesPortClosed()
        {
            using (LoggerLine line = new LoggerLine(null))
            {
                HyDatLog hdl = new HyDatLog();
                hdl.PortName = line.Port;
                hdl.SendCommandTimeout = 300;
                line.Device = hdl;
                Assert.Throws<DataLoggerCmdException>(() => hdl.Open());
                Assert.False(hdl.IsOpen);
                // a retry on the same instance meets the same silence, not a port left open
                Assert.Throws<DataLoggerCmdException>(() => hdl.Open());
            }
        }
    }
}
