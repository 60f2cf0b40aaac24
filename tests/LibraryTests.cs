using System;
using System.Data;
using System.IO;
using TELTAVIO.Data.V3;
using TELTAVIO.Devices;
using Xunit;

namespace LOGControl.Tests
{
    public class DataFolderTests
    {
        [Fact]
        public void NewFolderTakesLoggerRecordAndMeasurements()
        {
            string dir = Path.Combine(Path.GetTempPath(), "logctl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            TELTAVIODataAdapter adapter = new TELTAVIODataAdapter();
            adapter.Source = dir;
            adapter.Open();
            try
            {
                ulong logger = adapter.InsertDataLoggerInfo("123456", "Netz Nord", "Werke", "Weg 1", "12345", "Ort", "0123", "PreDatLog", new Version(2, 0, 10));
                DateTime start = new DateTime(2026, 3, 1, 8, 0, 0);
                ulong record = adapter.InsertRecord(logger, "Strang A", start, start.AddSeconds(20), 10000, 0x01, null);
                for (uint i = 0; i < 3; i++)
                    adapter.InsertPreDatLogMeasurement(record, i, start.AddSeconds(10 * i), 4.5f + i, null, null);

                DataTable loggers = new DataTable();
                adapter.FillDataLoggerInfo(loggers);
                Assert.Equal("123456", loggers.Rows[0][TELTAVIODataAdapter.ColumnName_DataLoggerInfo_SerialNumber]);

                DataTable records = new DataTable();
                adapter.FillRecords(records, logger, start.AddDays(-1), start.AddDays(1));
                Assert.Equal("Strang A", records.Rows[0][TELTAVIODataAdapter.ColumnName_Record_MesurementName]);

                DataTable values = new DataTable();
                adapter.FillPreDatLogMeasurements(values, record, 0, 10);
                Assert.Equal(3, values.Rows.Count);
                Assert.Equal(6.5f, (float)values.Rows[2][TELTAVIODataAdapter.ColumnName_Measure_Preasure]);
            }
            finally
            {
                adapter.Close();
                Directory.Delete(dir, true);
            }
        }
    }

    public class FrameTests
    {
        private class ValidatingLogger : PreDatLog
        {
            public void Validate(DataLoggerCommand reply, OperationCodeID op) { CommandValidation(reply, op); }
        }

        private static DataLoggerCommand Decode(byte[] frame)
        {
            DataLoggerCommand reply = new DataLoggerCommand(DataLoggerCommand.DeviceType_PreDatLog);
            reply.AssignCmdCode(frame, 0);
            return reply;
        }

        [Fact]
        public void FrameCarriesCrcOfPayloadAndWrongCrcIsRefused()
        {
            DataLoggerCommand cmd = new DataLoggerCommand(DataLoggerCommand.DeviceType_PreDatLog);
            cmd.PackageType = 0x06;
            cmd.OperationCode = PreDatlogConst.OperationCode.GetDescription;
            cmd.Data = "AB";
            byte[] frame = cmd.ToArray();
            // CRC-16 CCITT (0x1021, start 0) of 41 42 00, worked out by hand: 0x4133
            Assert.Equal(new byte[] { 0x06, 0x04, 0x10, 0x03, 0x41, 0x42, 0x00, 0x41, 0x33 }, frame);

            ValidatingLogger logger = new ValidatingLogger();
            logger.Validate(Decode(frame), PreDatlogConst.OperationCode.GetDescription);
            frame[8] ^= 0xFF;
            Assert.Throws<InvalidCheckSumException>(() => logger.Validate(Decode(frame), PreDatlogConst.OperationCode.GetDescription));
        }
    }
}
