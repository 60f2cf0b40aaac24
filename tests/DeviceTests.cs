/*
 * Tests the device classes over a serial line built from a socat pty pair: LoggerLine creates the
 * pair and, given a state file, runs the LoggerStandIn process on end B, while each test opens end
 * A with a device class and checks its answers against values held in that file. Each LoggerLine
 * sits in a using block, since Dispose closes the device, kills both processes and deletes the
 * temporary link directory. StoredRecord reads the record and sample lines of a state file.
 */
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
        /// <summary>
        /// Three levels up from tests/bin/&lt;configuration&gt;/net10.0/ is the tests directory
        /// itself.
        /// </summary>
        public static readonly string TestsDir = Path.GetFullPath(Path.Combine(Bin, "..", "..", ".."));
        /// <summary>
        /// A fresh directory per line keeps the A and B links of parallel tests apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "logline-" + Guid.NewGuid().ToString("N"));
        readonly Process socat;
        Process standIn;
        public readonly string Port;
        /// <summary>
        /// Set by Open before the port opens, so Dispose can close it even if a test fails midway.
        /// </summary>
        public DataLoggerDevice Device;

        /// <param name="stateFile">state file under tests/DeviceData, or null for a line nobody answers on</param>
        public LoggerLine(string stateFile)
        {
            Directory.CreateDirectory(dir);
            Port = Path.Combine(dir, "A");
            string b = Path.Combine(dir, "B");
            try
            {
                // Each pty endpoint gets a symbolic link, A or B, in the temporary directory; raw
                // and echo=0 keep the bytes unaltered.
                ProcessStartInfo si = new ProcessStartInfo("socat", string.Format("-d -d pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", Port, b));
                si.RedirectStandardError = true;
                socat = Process.Start(si);
                // The empty handler and BeginErrorReadLine drain the verbose stderr output that
                // "-d -d" produces.
                socat.ErrorDataReceived += delegate { };
                socat.BeginErrorReadLine();
                // Waits at most 200 × 25 ms = 5 s for both links; a test that starts sooner would
                // fail on a missing port.
                for (int i = 0; i < 200 && !(File.Exists(Port) && File.Exists(b)); i++)
                    Thread.Sleep(25);
                // With no state file nothing listens on B, so a device on A gets no answer.
                if (stateFile == null)
                    return;

                // Uses the dotnet host that runs the tests when DOTNET_HOST_PATH is set.
                si = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
                // The parent of the net10.0 directory is the build configuration, so the
                // LoggerStandIn build matching the tests' own is started.
                si.ArgumentList.Add(Path.Combine(TestsDir, "..", "stubs", "LoggerStandIn", "bin", new DirectoryInfo(Bin).Parent.Name, "net10.0", "LoggerStandIn.dll"));
                si.ArgumentList.Add(b);
                si.ArgumentList.Add(Path.Combine(TestsDir, "DeviceData", stateFile));
                si.RedirectStandardOutput = true;
                standIn = Process.Start(si);
                // Blocks until the process writes "ready", so no command is sent to end B before
                // anyone reads it.
                Assert.Equal("ready", standIn.StandardOutput.ReadLine());
            }
            catch
            {
                // Releases whatever was started before the failure, then rethrows it.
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
            // Closes the device before socat ends, so the port is released while its pty still
            // exists.
            if (Device != null && Device.IsOpen)
                Device.Close();
            Stop(standIn);
            Stop(socat);
            // The recursive delete also removes the A and B links.
            Directory.Delete(dir, true);
        }

        static void Stop(Process p)
        {
            if (p == null)
                return;
            if (!p.HasExited)
            {
                // Kill, then wait up to 5 s so the process has ended before its resources are
                // freed.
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

        /// <summary>
        /// Interval counts milliseconds: with Interval 2000, sample 3 lies 6 s after Start.
        /// </summary>
        public DateTime SampleTime(int index) { return Start.AddMilliseconds((double)Interval * index); }

        public static List<StoredRecord> Read(string stateFile)
        {
            List<StoredRecord> result = new List<StoredRecord>();
            foreach (string line in File.ReadAllLines(Path.Combine(LoggerLine.TestsDir, "DeviceData", stateFile)))
            {
                // A record line is split into at most five parts, so a name with spaces such as
                // "Hydrant 12" stays whole in p[4]; sample lines split at every space.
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

        [Fact]
        public void PdlClockWrittenReadsBack()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                DateTime set = new DateTime(2030, 6, 15, 13, 45, 10);
                // After 1.2 s a clock that runs on from the written time reads at least 1 s ahead;
                // the upper bound of 5 s leaves room for slow replies.
                pdl.WriteDateTime(T(set));
                Thread.Sleep(1200);
                double ahead = (TELTAVIODateTime.ConvertToDateTime(pdl.ReadDateTime()) - set).TotalSeconds;
                Assert.InRange(ahead, 1, 5);
            }
        }

        [Fact]
        public void PdlDeleteLastRecordAndClearAll()
        {
            using (LoggerLine line = new LoggerLine("pdl.txt"))
            {
                PreDatLog pdl = line.Open<PreDatLog>();
                pdl.DeleteLastRecord();
                // The state file holds three records, so one is left after the other two fewer
                // than at the start.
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
                // A second read straight after the first comes before the 2000 interval has
                // passed.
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
                // A refused command leaves the line usable: the next command is answered normally.
                Assert.Equal(3u, pdl.ReadRecordCount());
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
                // Keeps the failed opening short, since nobody will ever answer.
                hdl.SendCommandTimeout = 300;
                // Registered so Dispose closes the port should an Open succeed.
                line.Device = hdl;
                Assert.Throws<DataLoggerCmdException>(() => hdl.Open());
                Assert.False(hdl.IsOpen);
                // a retry on the same instance meets the same silence, not a port left open
                Assert.Throws<DataLoggerCmdException>(() => hdl.Open());
            }
        }
    }
}
