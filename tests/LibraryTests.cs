/*
 * Checks pieces that need no serial line: a packed PreDatLog frame with one byte inverted must
 * fail CommandValidation, and a two-step progress state must report its percentage step by step.
 */
using System.Collections.Generic;
using TELTAVIO.Devices;
using Xunit;
using ZenveRex.ProgressStates;

namespace LOGControl.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// Exposes the protected CommandValidation so a decoded frame can be checked directly.
        /// </summary>
        private class ValidatingLogger : PreDatLog
        {
            public void Validate(DataLoggerCommand reply, OperationCodeID op) { CommandValidation(reply, op); }
        }

        /// <summary>
        /// Reads the frame from offset 0 into a reply of PreDatLog type, as a device would on
        /// reception.
        /// </summary>
        private static DataLoggerCommand Decode(byte[] frame)
        {
            DataLoggerCommand reply = new DataLoggerCommand(DataLoggerCommand.DeviceType_PreDatLog);
            reply.AssignCmdCode(frame, 0);
            return reply;
        }

        [Fact]
        public void FrameWithWrongCrcIsRefused()
        {
            DataLoggerCommand cmd = new DataLoggerCommand(DataLoggerCommand.DeviceType_PreDatLog);
            cmd.PackageType = 0x06;
            cmd.OperationCode = PreDatlogConst.OperationCode.GetDescription;
            cmd.Data = "AB";
            byte[] frame = cmd.ToArray();

            ValidatingLogger logger = new ValidatingLogger();
            // Inverts every bit of byte 8, so the frame no longer matches what ToArray packed.
            frame[8] ^= 0xFF;
            Assert.Throws<InvalidCheckSumException>(() => logger.Validate(Decode(frame), PreDatlogConst.OperationCode.GetDescription));
        }
    }

    public class ProgressTests
    {
        [Fact]
        public void ProgressRunsFromHalfToWholeOverTwoSteps()
        {
            DefaultProgrssState state = new DefaultProgrssState();
            // Two steps of equal weight 1: each NextStep adds 1 of 2, giving 50 and then 100
            // percent.
            state.Init(new KeyValuePair<string, double>("Laden", 1), new KeyValuePair<string, double>("Speichern", 1));
            state.ActualProgressStep.NextStep();
            Assert.Equal(50.0, state.ActualStatePercent);
            state.ActualProgressStep.NextStep();
            Assert.Equal(100.0, state.ActualStatePercent);
        }
    }
}
