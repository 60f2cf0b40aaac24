using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO.Ports;

using PELBEZA.ProgressInterface;

namespace TELTAVIO.Devices
{
    /// <summary>
    /// Datenloggergrundklasse, von der alle konkreten Devicetypen ableiten
    /// </summary>
    public abstract class DataLoggerDevice
    {
        /// <summary>
        /// Der Geräte interne CRC Speicherung benötigt werden mindestens 6 Byte
        /// </summary>
        private const int MinimumCmdBytes = 6; 
        

        #region SerialPort

        private SerialPort p_SerialPort = new SerialPort();

        #endregion //SerialPort

        /// <summary>
        /// ConfigureSerialPort is abstract and is called from this base constructor, so it runs
        /// before the subclass constructor body. The override must not rely on fields that subclass
        /// initializes.
        /// </summary>
        public DataLoggerDevice()
        {
            // The timeout is measured in milliseconds and is also used as the limit of the polling
            // loop in SendCommand.
            SendCommandTimeout = 4000;

            p_SerialPort.DataReceived += new SerialDataReceivedEventHandler(p_SerialPort_DataReceived);
            p_SerialPort.ErrorReceived += new SerialErrorReceivedEventHandler(p_SerialPort_ErrorReceived);

            ConfigureSerialPort(p_SerialPort);
        }

        #region Ereignis: Opened/Closed

        private EventHandler p_Opened;
        private EventHandler p_Closed;

        /// <summary>
        /// Handlers are added with a compare-and-swap loop: the combined delegate is stored only if
        /// the field still holds the value read. On a race the loop retries, so concurrent
        /// subscribers are not lost.
        /// </summary>
        private event EventHandler evh_Opened
        {
            add
            {
                EventHandler handler = p_Opened;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_Opened, newHandler, assumed);
                }
                while (handler != assumed);
            }

            // The same retry loop is used for removal; removing a handler that is not subscribed
            // leaves the list unchanged.
            remove
            {
                EventHandler handler = p_Opened;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_Opened, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }

        private event EventHandler evh_Closed
        {
            add
            {
                EventHandler handler = p_Closed;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_Closed, newHandler, assumed);
                }
                while (handler != assumed);
            }

            remove
            {
                EventHandler handler = p_Closed;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_Closed, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }

        public bool IsOpen
        {
            get { return p_SerialPort.IsOpen; }
        }

        public string PortName
        {
            get { return p_SerialPort.PortName; }
            set { p_SerialPort.PortName = value; }        
        }

        /// <summary>
        /// If opening the port, starting processing, or an Opened handler throws, Close is called
        /// and its own exception ignored, so the original exception propagates with the port shut.
        /// </summary>
        public virtual void Open()
        {
            bool doClose = false;

            try
            {
                p_SerialPort.Open();

                Start_DataProcessing();
                OnOpened(EventArgs.Empty);

                // This line is reached only after every step succeeded; any exception before it
                // leaves the flag false and triggers the cleanup in finally.
                doClose = true;
            }
            finally
            {
                if (!doClose)
                {
                    try
                    {
                        Close();
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Buffers are cleared before the port closes, and Closed handlers run while the port is
        /// still open. Errors from SerialPort.Close are ignored, so Close can be called on a port
        /// that is already closed.
        /// </summary>
        public virtual void Close()
        {
            Debug.WriteLine("DataLogger Closing");

            ResetBuffers();

            Stop_DataProcessing();
            OnClosed(EventArgs.Empty);

            try
            {
                p_SerialPort.Close();               
            }
            catch (Exception) { }

            Debug.WriteLine("DataLogger Closed");
        }

        /// <summary>
        /// Discard throws when the port is closed, which is the case during a failed Open. That
        /// exception is only logged, so the managed buffers are still cleared.
        /// </summary>
        public virtual void ResetBuffers()
        {
            try
            {
                p_SerialPort.DiscardInBuffer();
                p_SerialPort.DiscardOutBuffer();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("PreDatLog.ResetBuffers()\r\n{0}", ex));
            }

            ReceivedBuffer.Clear();
            SendAndReceiveBuffer.Clear();
        }

        public event EventHandler Opened
        {
            add { evh_Opened += value; }
            remove { evh_Opened -= value; }
        }

        public event EventHandler Closed
        {
            add { evh_Closed += value; }
            remove { evh_Closed -= value; }
        }

        protected virtual void OnOpened(EventArgs args)
        {
            // The delegate is copied to a local so that a concurrent unsubscribe cannot set it to
            // null between the check and the call.
            EventHandler handler = p_Opened;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnClosed(EventArgs args)
        {
            EventHandler handler = p_Closed;
            if (handler != null)
                handler(this, args);
        }

        #endregion //Ereignis: Opened/Closed

        #region Ereignis: FindDevice/BeginFindDevice

        private FindDeviceEventHandler p_FindDevice;
        private ProcessStateEventHandler p_FindDeviceProcessing;
        private EventHandler p_BeginFindDevice;
        private EventHandler p_EndFindDevice;

        private event FindDeviceEventHandler evh_FindDevice
        {
            add
            {
                FindDeviceEventHandler handler = p_FindDevice;
                FindDeviceEventHandler assumed;

                do
                {
                    assumed = handler;
                    FindDeviceEventHandler newHandler = (FindDeviceEventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_FindDevice, newHandler, assumed);
                }
                while (handler != assumed);
            }

            remove
            {
                FindDeviceEventHandler handler = p_FindDevice;
                FindDeviceEventHandler assumed;

                do
                {
                    assumed = handler;
                    FindDeviceEventHandler newHandler = (FindDeviceEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_FindDevice, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }

        private event ProcessStateEventHandler evh_FindDeviceProcessing
        {
            add
            {
                ProcessStateEventHandler handler = p_FindDeviceProcessing;
                ProcessStateEventHandler assumed;

                do
                {
                    assumed = handler;
                    ProcessStateEventHandler newHandler = (ProcessStateEventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_FindDeviceProcessing, newHandler, assumed);
                }
                while (handler != assumed);
            }

            remove
            {
                ProcessStateEventHandler handler = p_FindDeviceProcessing;
                ProcessStateEventHandler assumed;

                do
                {
                    assumed = handler;
                    ProcessStateEventHandler newHandler = (ProcessStateEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_FindDeviceProcessing, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }

        private event EventHandler evh_BeginFindDevice
        {
            add
            {
                EventHandler handler = p_BeginFindDevice;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_BeginFindDevice, newHandler, assumed);
                }
                while (handler != assumed);
            }

            remove
            {
                EventHandler handler = p_BeginFindDevice;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_BeginFindDevice, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }

        private event EventHandler evh_EndFindDevice
        {
            add
            {
                EventHandler handler = p_EndFindDevice;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_EndFindDevice, newHandler, assumed);
                }
                while (handler != assumed);
            }

            remove
            {
                EventHandler handler = p_EndFindDevice;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref p_EndFindDevice, newHandler, assumed);
                }
                while (handler != assumed);
            }
        }

        public event FindDeviceEventHandler FindDevice
        {
            add { evh_FindDevice += value; }
            remove { evh_FindDevice -= value; }
        }

        public event EventHandler BeginFindDevice
        {
            add { evh_BeginFindDevice += value; }
            remove { evh_BeginFindDevice -= value; }
        }

        public event EventHandler EndFindDevice
        {
            add { evh_EndFindDevice += value; }
            remove { evh_EndFindDevice -= value; }
        }

        public event ProcessStateEventHandler FindDeviceProcessing
        {
            add { evh_FindDeviceProcessing += value; }
            remove { evh_FindDeviceProcessing -= value; }
        }

        protected virtual void OnFindDevice(FindDeviceEventArgs args)
        {
            FindDeviceEventHandler handler = p_FindDevice;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnFindDeviceProcessing(ProcessStateEventArgs args)
        {
            ProcessStateEventHandler handler = p_FindDeviceProcessing;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnBeginFindDevice(EventArgs args)
        {
            EventHandler handler = p_BeginFindDevice;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnEndFindDevice(EventArgs args)
        {
            EventHandler handler = p_EndFindDevice;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Sucht nach der Datenloggerhardware an allen möglichen SerialPorts
        /// </summary>
        public abstract void StartFindDevice();

        /// <summary>
        /// Bricht die Suche nach dem Datenlogger ab, die Suche muss aber über das Ereigniss FindDevice 
        /// noch beendet und gemeldet werden.
        /// </summary>
        public abstract void StopFindDevice();

        /// <summary>
        /// Ermitteln ob die Suche nach dem Device gerade läuft
        /// </summary>
        public abstract bool IsFindDeviceRunning
        {
            get;
        }


        #endregion //Ereignis: FindDevice

        #region COMMAND

        /// <summary>
        /// Der Kommando für das Datenloggertype wird definiert.
        /// </summary>
        protected abstract byte CommandDeviceType { get; }

        /// <summary>
        /// Die Zeit in Millisekunden die maximal für eine Kommandoübertragung
        /// vorgesehen ist.
        /// </summary>
        private long v_SendCommandTimeout = 4000;

        /// <summary>
        /// Die Zeit in Millisekunden die maximal für eine Kommandoübertragung
        /// vorgesehen ist.
        /// </summary>
        public long SendCommandTimeout
        {
            get { return v_SendCommandTimeout; }
            set { v_SendCommandTimeout = value; }
        }

        #endregion //Command

        #region Kommunikation

        private readonly ByteBuffer ReceivedBuffer = new ByteBuffer(); //Das ist der Empfangspuffer, in dem der Input des SerialPorts abgelegt wird

        /// <summary>
        /// The flag is volatile because the serial event thread reads it while the caller's thread
        /// writes it.
        /// </summary>
        private volatile bool pWaitOfAnswer = false; //Wenn true, wird nicht versucht ein Kommando nach einer CommandID zu parsen, da ja nur auf eine Antwort gewartet wird

        /// <summary>
        /// Holds parsed frames while SendCommand waits for a reply. The data thread fills it and
        /// the caller's thread reads it.
        /// </summary>
        private readonly CommandBuffer SendAndReceiveBuffer = new CommandBuffer(4096);

        /// <summary>
        /// This scratch buffer is used only by the DataReceived handler. It is shared across
        /// events, so reads must not overlap.
        /// </summary>
        private byte[] buffer = new byte[8192]; //Empfangsbuffer

        /// <summary>
        /// Sendet ein Kommando zum Datenlogger und wartet, bis ein Kommando aus dem Datenlogger zurück kommt.
        /// </summary>
        /// <param name="cmd">Der Kommanbdotext der dem Datenlogger gesendet werden soll.</param>
        /// <returns>Der Kommandotext der vom Datenlogger kommt.</returns>
        protected virtual DataLoggerCommand SendCommand(DataLoggerCommand cmd)
        {
            byte[] sendbytes = new byte[0];
            

            StopWatch rt = new StopWatch();

            try
            {
                sendbytes = cmd.ToArray();

                #region Debug - Ausgabe

                // Frames addressed to TELTAVIO with byte 0x41 at offset 2 are left out of the debug
                // trace. Every other frame is written out in hex.
                if ((sendbytes != null) && (sendbytes.Length >= 3) && (sendbytes[1] == (byte)DataLoggerCommand.Address.TELTAVIO) && (sendbytes[2] == 0x41))
                { }
                else
                {
                    System.Diagnostics.Debug.Write("[Befehl gesendet] ");
                    foreach (byte b in sendbytes)
                        System.Diagnostics.Debug.Write(string.Format("{0:X2} ", b));
                    System.Diagnostics.Debug.WriteLine("");
                }

                #endregion //Debug - Ausgabe

                #region Kommandosendeblock

                // Clears replies left over from an earlier exchange before sending, so that a
                // stale frame cannot be matched as this reply.
                SendAndReceiveBuffer.Clear();

                // This flag must be set before Write. Otherwise the reply could reach
                // OnCommandReceived before SendCommand starts watching for it.
                pWaitOfAnswer = true;

                // If the port was closed since Open, it is reopened before sending.
                if (!p_SerialPort.IsOpen)
                {
                    System.Diagnostics.Debug.WriteLine("SerialPort unerwartet geschlossen");
                    p_SerialPort.Open();
                }

                p_SerialPort.Write(sendbytes, 0, sendbytes.Length);
                System.Threading.Thread.Sleep(5);

                rt.Reset();

                // The whole buffer is rescanned on every pass, so frames that arrive early still
                // count. Exceptions inside a pass are logged and polling continues until the
                // timeout.
                while (rt.RunTimeMillisecondLong < SendCommandTimeout)
                {
                    try
                    {
                        DataLoggerCommand[] received = SendAndReceiveBuffer.ToArray();

                        for (int i = 0; i < received.Length; i++)
                        {
                            DataLoggerCommand cmdCode = received[i];
                            byte[] data = cmdCode.ToArray();

                            if ((data != null) && (data.Length >= 3) && (data[1] == (byte)DataLoggerCommand.Address.TELTAVIO) && (data[2] == 0x41))
                            { }
                            else
                            {
                                System.Diagnostics.Debug.Write("[Antwort empfangen] ");
                                foreach (byte b in data)
                                    System.Diagnostics.Debug.Write(string.Format("{0:X2} ", b));
                                System.Diagnostics.Debug.WriteLine("");
                            }
                            // A NACK anywhere in the received frames ends the wait at once, even
                            // if it comes before the matching reply.
                            if (this.IsNackCmd(cmdCode))
                            {
                                return cmdCode;//NACK Meldung wird je nach Konstelation zurückgegeben
                            }
                            else if (cmdCode.OperationCode.OPC2 == cmd.OperationCode.OPC2)
                            {
                                // If a NACK arrived directly before the matching reply, the NACK
                                // is returned so that the caller sees the rejection.
                                if ((i > 0) && this.IsNackCmd(received[i - 1]))
                                {
                                    return received[i - 1];//Wenn vor einem OperationCode ein NACK gesendet wurde, die NACK Meldung wird je nach Konstelation zurückgegeben
                                }
                                else
                                {
                                    return cmdCode;
                                }
                            }
                        }

                        System.Threading.Thread.Sleep(5);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine("[SendCommand] " + ex.ToString());
                    }
                }

                #endregion //Kommandosendeblock
            }
            finally
            {
                // The flag is reset on every exit path, including timeout and exceptions, so later
                // frames go to OnCommandReceived again.
                pWaitOfAnswer = false;
            }
            // Reached only when the timeout expires; callers pass this null to CommandValidation,
            // which reports NoAnswerReceived.
            return null;
        }

        /// <summary>
        /// Data is assigned only when it is non-null, so a null argument leaves whatever default
        /// DataLoggerCommand has.
        /// </summary>
        protected virtual DataLoggerCommand SendQuery(OperationCodeID operationCode, object data)
        {
            DataLoggerCommand cmd = new DataLoggerCommand(CommandDeviceType);

            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            if (data != null)
                cmd.Data = data;

            return SendCommand(cmd);
        }

        /// <summary>
        /// Checks run in this order: missing reply, then negative answer, then OPC1, then OPC2,
        /// then CRC. Each failure throws a DataLoggerCmdException or an InvalidCheckSumException
        /// that carries the requested operation code.
        /// </summary>
        protected virtual void CommandValidation(DataLoggerCommand cmd, OperationCodeID operationCode)
        {
            if (cmd == null)
                throw new DataLoggerCmdException(
                    "Es wurde keine Antwort vom Datenlogger empfangen.",
                    DataLoggerCmdException.CommandErrorKind.NoAnswerReceived,
                    operationCode);

            // A NACK is logged with its payload and then rejected as CommandError before any
            // opcode check, because its opcodes need not match the request.
            if (cmd.PackageType == (byte)DataLoggerCommand.Package.NegAnswer)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("NACK OPC={0:X4} ", cmd.OperationCode.OPC));

                if (cmd.Data != null)
                {
                    if (cmd.Data is byte[])
                    {
                        byte[] data = (byte[])cmd.Data;
                        System.Diagnostics.Debug.Write("Data = ");
                        foreach (byte b in data)
                            System.Diagnostics.Debug.Write(string.Format("{0:X2} ", b));
                        System.Diagnostics.Debug.WriteLine("");
                    }
                    else if (cmd.Data is string)
                    {
                        System.Diagnostics.Debug.Write("Data = " + (string)cmd.Data);
                    }
                }

                throw new DataLoggerCmdException(
                    "Unzulässige Anfrage an den Datenlogger.",
                    DataLoggerCmdException.CommandErrorKind.CommandError,
                    operationCode,
                    cmd);
            }

            if (cmd.OperationCode.OPC1 != operationCode.OPC1)
                throw new DataLoggerCmdException(
                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen. Der OPC1 ist ungültig.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    cmd);

            if (cmd.OperationCode.OPC2 != operationCode.OPC2)
                throw new DataLoggerCmdException(
                    "Es wurde eine ungültige Antwort vom Datenlogger empfangen. Der OPC2 ist ungültig.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    cmd);

            // The CRC is compared only when the frame supplied one; frames without a read CRC pass
            // unchecked.
            if (cmd.RededCRC.HasValue)
            {
                ushort rededCheckSum = cmd.RededCRC.Value;
                ushort calcCheckSum = cmd.CanculateTargetCRC();
                if (rededCheckSum != calcCheckSum)
                    throw new InvalidCheckSumException(calcCheckSum, rededCheckSum, operationCode, cmd);
            }
        }

        /// <summary>
        /// Sends a query without data and returns the raw reply payload after validation.
        /// Communication failures are wrapped as DataLoggerCmdException with kind Unknown.
        /// </summary>
        protected virtual object WriteCommand(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;

            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            return rcmd.Data;
        }

        /// <summary>
        /// Unlike its siblings, this overload validates inside the try. The catch rewraps
        /// InvalidCheckSumException so it keeps its type; any other validation exception is wrapped
        /// as Unknown.
        /// </summary>
        protected virtual string ReadString(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;

            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
                CommandValidation(rcmd, operationCode);
            }
            catch (InvalidCheckSumException ex)
            {
                throw new InvalidCheckSumException(ex);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }

            // A reply that is not a string yields an empty string instead of an exception.
            if (!(rcmd.Data is string))
                return string.Empty;

            return (string)rcmd.Data;
        }

        protected virtual string ReadString(OperationCodeID operationCode, UInt32 data)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = data;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            // A byte-array payload is decoded as ASCII, so this overload accepts either form of
            // reply.
            if (rcmd.Data is byte[])
                return Encoding.ASCII.GetString((byte[])rcmd.Data);

            if (!(rcmd.Data is string))
                return string.Empty;

            return (string)rcmd.Data;
        }

        protected virtual object WriteString(OperationCodeID operationCode, string value)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = value;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            return rcmd.Data;
        }

        protected virtual byte ReadByte(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            // A payload of any type other than byte is treated as an error and is not converted.
            if (!(rcmd.Data is byte))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines Byte Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return (byte)rcmd.Data;
        }

        protected virtual byte ReadByte(OperationCodeID operationCode, object data)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = data;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            if (!(rcmd.Data is byte))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines Byte Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return (byte)rcmd.Data;
        }

        protected virtual object WriteByte(OperationCodeID operationCode, byte value)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = value;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            return rcmd.Data;
        }

        protected virtual UInt32 ReadUInt32(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            // UInt16 and byte payloads are accepted and widened, because the device can answer
            // with a shorter type.
            if (!((rcmd.Data is UInt32) || (rcmd.Data is UInt16) || (rcmd.Data is byte)))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines UInt32 Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return Convert.ToUInt32(rcmd.Data);
        }

        protected virtual UInt32 ReadUInt32(OperationCodeID operationCode, UInt32 data)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;  
            cmd.Data = data;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            if (!((rcmd.Data is UInt32) || (rcmd.Data is UInt16) || (rcmd.Data is byte)))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines UInt32 Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return Convert.ToUInt32(rcmd.Data);
        }

        protected virtual object WriteUInt32(OperationCodeID operationCode, UInt32 value)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = value;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            return rcmd.Data;
        }

        protected virtual TELTAVIODateTime ReadDateTime(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            if (!(rcmd.Data is TELTAVIODateTime))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines TELTAVIODateTime Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return (TELTAVIODateTime)rcmd.Data;
        }

        protected virtual TELTAVIODateTime ReadDateTime(OperationCodeID operationCode, UInt32 data)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = data;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            if (!(rcmd.Data is TELTAVIODateTime))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines TELTAVIODateTime Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return (TELTAVIODateTime)rcmd.Data;
        }

        protected virtual object WriteDateTime(OperationCodeID operationCode, TELTAVIODateTime value)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = value;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            return rcmd.Data;
        }

        /// <summary>
        /// Sendet ein Kommando ohne Daten
        /// </summary>
        /// <param name="operationCode">Der OperationCode des Kommandos</param>
        /// <returns>Bei Erfolg true</returns>
        protected virtual bool SendCmd(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            return true;
        }

        protected virtual bool SendCmd(OperationCodeID operationCode, object data)
        {
            DataLoggerCommand cmd =
                new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = data;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            return true;
        }

        protected virtual byte[] ReadBytes(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd = new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            // Returns null, not an empty array, when the payload is not a byte array.
            if (!(rcmd.Data is byte[]))
                return null;

            return (byte[])rcmd.Data;
        }

        protected virtual float ReadSingle(OperationCodeID operationCode)
        {
            DataLoggerCommand cmd = new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            // Only a boxed float passes; a double or an integer payload is rejected.
            if (!(rcmd.Data is float))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines Singel Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return (float)rcmd.Data;
        }

        protected virtual float ReadSingle(OperationCodeID operationCode, object data)
        {
            DataLoggerCommand cmd = new DataLoggerCommand(CommandDeviceType);
            cmd.PackageType = (byte)DataLoggerCommand.Package.Query;
            cmd.OperationCode = operationCode;
            cmd.Data = data;
            DataLoggerCommand rcmd = null;

            try
            {
                rcmd = SendCommand(cmd);
            }
            catch (Exception ex)
            {
                throw new DataLoggerCmdException(
                    ex,
                    "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode);
            }
            CommandValidation(rcmd, operationCode);

            if (!(rcmd.Data is float))
                throw new DataLoggerCmdException(
                    "Fehler beim laden eines Singel Parameters.",
                    DataLoggerCmdException.CommandErrorKind.Unknown,
                    operationCode,
                    rcmd);

            return (float)rcmd.Data;
        }

        protected int SerialPortReadTimeout
        {
            get { return p_SerialPort.ReadTimeout; }
            set { p_SerialPort.ReadTimeout = value; }
        }

        protected int SerialPortWriteTimeout
        {
            get { return p_SerialPort.WriteTimeout; }
            set { p_SerialPort.WriteTimeout = value; }
        }

        private void p_SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs args)
        {
            OnSerialPortErrorReceived(args);
        }

        private void p_SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs args)
        {
            try
            {
                // Only character data is processed; SerialData.Eof events are ignored.
                if (args.EventType == SerialData.Chars)
                {
                    int toread = 0;
                    int readcount = 0;
                    // The read loop stops after about 261 bytes even if more are pending. The rest
                    // is read on the next DataReceived event, and the check happens after whole
                    // chunks, so one pass can read somewhat more than 261 bytes.
                    int maxread = 261;//Hilfsgrösse zur Sicherheit, falls z.B. der Stop-Schalter zur ungelegenen Zeit kommt

                    //Es wird  auf die Datenrückgabe gewartet
                    System.Threading.Thread.Sleep(1);

                    toread = p_SerialPort.BytesToRead;

                    while (toread > 0 && readcount < maxread)//Daten werden gelesen und in den ReceivedBuffer geschrieben
                    {
                        int readbyte = 0;
                        // A read never exceeds the 8192-byte scratch buffer; any surplus is picked
                        // up on the next pass through the loop.
                        if (toread > buffer.Length)
                            readbyte = buffer.Length;
                        else
                            readbyte = toread;
                        readbyte = p_SerialPort.Read(buffer, 0, readbyte);
                        toread -= readbyte;
                        ReceivedBuffer.AddRange(buffer, 0, readbyte);
                        readcount += readbyte;

                        System.Diagnostics.Debug.Write("[DataLoggerDevice.p_SerialPort_DataReceived] ");
                        for (int by = 0; by < readbyte; by++)
                            System.Diagnostics.Debug.Write(string.Format("{0:X2} ", buffer[by]));
                        System.Diagnostics.Debug.WriteLine("");

                        // BytesToRead is sampled again because bytes may have arrived during the
                        // read.
                        toread = p_SerialPort.BytesToRead;
                    }
                    Run_DataProcessing(this);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not allowed out of the serial port event thread; the subclass
                // gets them through OnSerialPortErrorReceived.
                OnSerialPortErrorReceived(ex);
            }
        }

        protected bool IsRunning
        {
            get
            {
                bool result = pIsRunning;
                return result;
            }
        }

        private volatile bool pIsRunning = false;

        /// <summary>
        /// Parses one frame and then calls itself again for the rest of the buffer, so every
        /// complete frame that arrived in one chunk is processed in the same call.
        /// </summary>
        private static void Run_DataProcessing(object args)
        {

            DataLoggerDevice device = null;

            device = (DataLoggerDevice)args;

            // pIsRunning is set to true here and never reset in this class.
            device.pIsRunning = true;

            try
            {
                // Leading bytes that cannot start a frame are dropped one at a time, so parsing
                // always begins on a byte that IsValidCmdSTX accepts. If every byte is rejected,
                // the buffer ends up empty.
                while ((device.ReceivedBuffer.Count > 0) && (!device.IsValidCmdSTX(device.ReceivedBuffer[0])))
                {
                    //Es muss ein gültiger Kommandostart vorhanden sein
                    if(device.ReceivedBuffer[0]>=32&&device.ReceivedBuffer[0]<=127)
                    {
                      char c = (char)device.ReceivedBuffer[0];
                      System.Diagnostics.Debug.WriteLine(string.Format("[DataLoggerDevice.Run_DataProcessing] Das Byte \"${0:X2}\" \"{1}\" ist als STX unzulässig und wurde verworfen.", device.ReceivedBuffer[0], c));
                    }
                    else
                    {
                      System.Diagnostics.Debug.WriteLine(string.Format("[DataLoggerDevice.Run_DataProcessing] Das Byte \"${0:X2}\" ist als STX unzulässig und wurde verworfen.", device.ReceivedBuffer[0]));
                    }

                    device.ReceivedBuffer.RemoveAt(0);//erstes Byte löschen
                }

                // With fewer than 6 bytes the length field cannot be read yet, so nothing is
                // parsed and the bytes stay buffered.
                if (device.ReceivedBuffer.Count >= MinimumCmdBytes)//Mindestens 6 Byte sollte der Kommandotext haben
                {
                    // The length byte at offset 3 counts only the payload; the frame adds a fixed
                    // 6 bytes around it. Example: a length byte of 4 gives a frame of 10 bytes.
                    int length = device.ReceivedBuffer[3];//das längenfeld der Antworttelegramme beinhaltet die Anzahl der Bytes ohne STX ADR LNG der CRC

                    int cmdcodesize = 6 + length;//das ganze Kommando besteht aus 6 Bytes plus die angegebene Datenlänge

                    // Frames that start with the Indoor byte carry a two-byte length at offsets 3
                    // and 4 (high byte first) and one more header byte. Example: bytes 0x01 0x02
                    // give length 258 and a frame of 265 bytes.
                    if (device.ReceivedBuffer[0] == (byte)DataLoggerCommand.Address.Indoor)// Indoor
                    {
                        // This check always holds here, because at least MinimumCmdBytes bytes are
                        // present, so offset 4 can be read.
                        if (device.ReceivedBuffer.Count >= 4)
                        {
                            length = (device.ReceivedBuffer[3] * 256) + device.ReceivedBuffer[4];

                            cmdcodesize = 7 + length;
                        }
                    }

                    // An incomplete frame stays in ReceivedBuffer untouched. The next DataReceived
                    // event calls this method again with more bytes appended.
                    if (device.ReceivedBuffer.Count >= cmdcodesize)//muss also auch verarbeitet werden können , sonst warten auf mehr Daten
                    {
                        try
                        {
                            DataLoggerCommand cmd = new DataLoggerCommand(device.CommandDeviceType);
                            cmd.AssignCmdCode(device.ReceivedBuffer, 0);
                                      
                            byte[] data = cmd.ToArray();
                            if ((data != null) && (data.Length >= 3) && (data[1] == (byte)DataLoggerCommand.Address.TELTAVIO) && (data[2] == 0x41))
                            { }
                            else
                            {
                                System.Diagnostics.Debug.Write("[Antwort verarbeitet] ");
                                foreach(byte b in data)
                                  System.Diagnostics.Debug.Write(string.Format("{0:X2} ",b));
                                System.Diagnostics.Debug.WriteLine("");
                            }

                            // While SendCommand waits, every parsed frame, including unsolicited
                            // ones, goes to SendAndReceiveBuffer and not to OnCommandReceived.
                            // Outside a wait, frames go to the subclass.
                            if (device.pWaitOfAnswer)
                            {
                                device.SendAndReceiveBuffer.Add(cmd);
                            }
                            else
                            {
                                device.OnCommandReceived(cmd);
                            }
                        }
                        catch (Exception inex)
                        {
                            System.Diagnostics.Debug.WriteLine(inex.ToString());

                            // The raw bytes are copied before RemoveAt so that
                            // OnInvalidCommandReceived gets exactly the frame that failed,
                            // cmdcodesize bytes long.
                            byte[] invaliData = new byte[cmdcodesize];
                            device.ReceivedBuffer.CopyTo(invaliData, 0, 0, cmdcodesize);

                            device.OnInvalidCommandReceived(invaliData, inex);
                        }

                        // The frame is removed whether parsing succeeded or failed. A corrupt
                        // frame is therefore dropped once and cannot block the buffer.
                        device.ReceivedBuffer.RemoveAt(0, cmdcodesize);
                        Run_DataProcessing(device);
                    }//Ende if (device.ReceivedBuffer.Count >= cmdcodesize)
                }//Ende if (device.ReceivedBuffer.Count >= MinimumCmdBytes)
            }
            catch (Exception ex)
            {
                device.OnProcessingError(ex);
            }
        }

        private void Start_DataProcessing()
        {

        }

        private void Stop_DataProcessing()
        {

        }

        #endregion //Kommunikation

        #region Ereignis:  ProcessingError

        protected abstract void OnSerialPortErrorReceived(SerialErrorReceivedEventArgs args);

        protected abstract void OnSerialPortErrorReceived(Exception ex);

        protected abstract void ConfigureSerialPort(SerialPort serialPort);

        /// <summary>
        /// Wird aufgerufen wenn in der Datenverarbeitung ein Kommando zur Verarbeitung
        /// an den Dispatcher gesendet wird, der Dispatcher das Kommando verarbeiten wird.
        /// </summary>
        /// <param name="cmd">Das Kommandos, welches verarbeitet wird</param>
        protected abstract void OnCommandReceived(DataLoggerCommand cmd);

        /// <summary>
        /// Wird aufgerufen wenn ein ungültiges Kommando über den SerialPort empfangen wurde.
        /// </summary>
        /// <param name="data">Die bytes des Ungültigen Kommando</param>
        /// <param name="ex">Ein Ausnahmeobjeckt mit den Informationen was der Fehler ist.</param>
        protected abstract void OnInvalidCommandReceived(byte[] data, Exception ex);

        /// <summary>
        /// Wird aufgerufen wenn bei der Datenverarbeitung ein Fehler auftritt. 
        /// </summary>
        /// <param name="ex">Ausnahmeobjeckt das den Fehler beschreibt</param>
        protected abstract void OnProcessingError(Exception ex);

        /// <summary>
        /// Ermittelt ob das Byte ein gültiges Steiuerbyte für den Anfang eines Kommandos ist.
        /// </summary>
        /// <param name="d">Das zu testende Byte</param>
        protected abstract bool IsValidCmdSTX(byte d);

        /// <summary>
        /// A NACK is recognized by this check. SendCommand uses it to stop waiting, while
        /// CommandValidation checks the package type.
        /// </summary>
        protected abstract bool IsNackCmd(DataLoggerCommand cmd);



        #endregion //Ereignis:  ProcessingError

        #region DataLogger Funktion

        /// <summary>
        /// Die Funktion stellt eine Hilfestellung zur Verfügung, sie hilft dabei fest zu stellen
        /// ob das angeschlossene Gerät auch wirklich von dieser Spezialisirung der DataLoggerDevice Klasse verstanden wird.
        /// </summary>
        /// <returns>Ist das Device erkannt wurde wird True zurückgegeben, ansonsten False.</returns>
        public abstract bool DeviceValidation();    
    
        /// <summary>
        /// Ermittelt die Seriennummer des Datenloggers
        /// </summary>
        public abstract string ReadSerialNumber();

        /// <summary>
        /// Ermittelt die Bezeichnung des Datenloggers
        /// </summary>
        public abstract string ReadDeviceName();

        /// <summary>
        /// Schreibt eine neue Bezeichnung für den Datenlogger   
        /// </summary>
        /// <param name="value">Der neue Name für den Datenlogger</param>
        public abstract void WriteDeviceName(string value);

        /// <summary>
        /// Ermittelt die Firmwareversion des Loggers
        /// </summary>
        public abstract Version ReadFirmwareVersion();

        /// <summary>
        /// Ermittelt die Bezeichnung der Firma
        /// </summary>
        public abstract string ReadCompany();

        /// <summary>
        /// Schreibt eine neue Bezeichnung einer Firma
        /// </summary>
        public abstract void WriteCompany(string value);

        /// <summary>
        /// Ermittelt die Firmenstrasse
        /// </summary>
        public abstract string ReadStreet();

        /// <summary>
        /// Schreibt eine neue Firmenstrasse
        /// </summary>
        public abstract void WriteStreet(string value);

        /// <summary>
        /// Ermittelt den Firmenstandpunkt
        /// </summary>
        public abstract string ReadLocation();

        /// <summary>
        /// Schreibt einen neuen Firmenstandort
        /// </summary>
        public abstract void WriteLocation(string value);

        /// <summary>
        /// Ermittelt die Postleitzahl der Firmenadresse
        /// </summary>
        public abstract string ReadZipCode();

        /// <summary>
        /// Schreibt eine neue Postleitzahl der Firmenadresse
        /// </summary>
        public abstract void WriteZipCode(string value);

        /// <summary>
        /// Ermittelt die Firmentelefonnummer
        /// </summary>
        public abstract string ReadPhone();

        /// <summary>
        /// Schreibt eine neue Firmentelefonnummer
        /// </summary>
        public abstract void WritePhone(string value);


        /// <summary>
        /// Ermittelt den Dispayhellgkeitswert
        /// </summary>
        public abstract byte ReadBrightness();

        /// <summary>
        /// Schreibt einen neuen Wert für die Helligkeit
        /// </summary>
        public abstract void WriteBrightness(byte value);

        /// <summary>
        /// Ermittelt den Displaykontrastwert
        /// </summary>
        public abstract byte ReadContrast();

        /// <summary>
        /// Schreibt den neuen Kontrastwert
        /// </summary>
        public abstract void WriteContrast(byte value);


        /// <summary>
        /// Ermittelt die Displaybeleuchtungszeit
        /// </summary>
        /// <returns>0 = immer an,
        /// 1 = immer aus,
        /// 2>;  10 Sekunden
        /// 3>;  20 Sekunden
        /// 4 > 30 Sekunden
        /// </returns>
        public abstract byte ReadLightingTime();

        /// <summary>
        /// Schraibt eine neue Zeit für die Displaybeleuchtung 
        /// </summary>
        /// <param name="value">0 = immer an,
        /// 1 = immer aus,
        /// 2 >: 10 Sekunden
        /// 3 >: 20 Sekunden
        /// 4 >: 30 Sekunden
        /// </param>
        public abstract void WriteLightingTime(byte value);


        /// <summary>
        /// Ermittelt das aktuele Datum und die Uhrzeit
        /// </summary>
        public abstract TELTAVIODateTime ReadDateTime();

        /// <summary>
        /// Schreibt eine neues Datum und Uhrzeit
        /// </summary>
        public abstract void WriteDateTime(TELTAVIODateTime value);

        /// <summary>
        /// Konfiguriert welche Kanäle aktiviert sind.
        /// </summary>
        /// <param name="enabledInputs">Mit Maske welche Kanäle aktiv sein sollen.</param>
        public abstract void WriteMeasureInputs(byte enabledInputs);

        /// <summary>
        /// Konfiguriert das Messintervall
        /// </summary>
        /// <param name="interval">Der Wert für das Messintervall in Sekunden</param>
        public abstract void WriteDeviceInterval(UInt32 interval);

        /// <summary>
        /// Konfiguriert den Messnamen
        /// </summary>
        /// <param name="measurementName">String mit den Texteinträgen für die Messung</param>
        public abstract void WriteMeasurementName(string measurementName);

        /// <summary>
        /// Funktion für das Ermittlung der Aufzeichungsanzahl
        /// </summary>
        public abstract UInt32 ReadRecordCount();

        /// <summary>
        /// Liest die Einstellungen der im Datenlogger gespeicherten Messkanäle
        /// </summary>
        /// <param name="recordIndex">Index der Aufzeichnung</param>
        public abstract byte ReadMeasureInputs(UInt32 recordIndex);

        /// <summary>
        /// Liest der Bezeichnung einer Aufzeichnung aus dem Datenlogger
        /// </summary>
        /// <param name="recordIndex">Index der Aufzeichnung</param>
        public abstract string ReadRecordName(UInt32 recordIndex);

        /// <summary>
        /// Ermittlung des gemessenen Intervalls einer in der Liste enthaltenen Aufzeichnung
        /// </summary>
        /// <param name="recordIndex">Index der Aufzeichnung</param>
        public abstract UInt32 ReadRecordInterval(UInt32 recordIndex);

        /// <summary>
        /// Ermittlung des gemessenen Startzeitpunktes einer in der Liste gelisteten Aufzeichnung
        /// </summary>
        /// <param name="recordIndex">Index der Aufzeichnung</param>
        public abstract TELTAVIODateTime ReadRecordStartTime(UInt32 recordIndex);

        /// <summary>
        /// Ermittlung des gemessenen Stopzeitpunktes einer in der Liste gelisteten Aufzeichnung
        /// </summary>
        /// <param name="recordIndex">Index der Aufzeichnung</param>
        public abstract TELTAVIODateTime ReadRecordStopTime(UInt32 recordIndex);

        /// <summary>
        /// Löscht den Datenblock der zuletzt gemessenen Aufzeichnung
        /// </summary>
        public abstract void DeleteLastRecord();

        /// <summary>
        /// Löscht alle bisher gemessenen Aufzeichnungen
        /// </summary>
        public abstract void ClearRecords();

        /// <summary>
        /// Start der manuellen Messung
        /// </summary>
        /// <param name="recordData">
        /// Ist recordData == true, werden die Messungen im Datenlogger gespeichert
        /// ist eclordData == false werden die Messungen im Datenlogger nicht gespeichert (nur RealTimeMeasure)
        /// 
        /// </param> 
        public abstract bool StartMeasure(bool recordData);

        /// <summary>
        /// Start der manuellen Messung
        /// </summary>
        /// <param name="recordData">
        /// Ist recordData == true, werden die Messungen im Datenlogger gespeichert
        /// ist eclordData == false werden die Messungen im Datenlogger nicht gespeichert (nur RealTimeMeasure)
        /// </param> 
        /// <param name="enabledCalibration">
        /// Ist enabledCalibration == true, ist ein Funktionstest mit Kalibierwerten aktiviert. 
        /// In diesem Fall sind aber gemessenten Werte nicht verwendbar
        /// </param>
        /// <returns>wenn der Beginn der Messung gestartet wurde</returns>
        public abstract bool StartMeasure(bool recordData, bool enabledCalibration);

        /// <summary>
        /// Stop der manuellen Messung
        /// </summary>
        public abstract bool StopMeasure();

        /// <summary>
        /// Ermittlung der Messwertanzahl vom Datenblock einer Aufzeichnung
        /// </summary>
        /// <param name="recordIndex">Index der Aufzeichnung</param>
        public abstract UInt32 ReadRecordMeasureCount(UInt32 recordIndex);

        /// <summary>
        /// Ermittelt die im Datenlogger hinterlegten Messwerte zu einer Aufzeichnung
        /// </summary>
        /// <param name="recordIndex">Index der Aufzeichnung</param>
        /// <param name="progressState">
        /// Abfragemöglichkeit des Abfragestatus. 
        /// Wenn diese Funktion nach einander mehrfach aufgerufen wird kann der Trend des Ladevorgangs berechnet werden.
        /// </param>
        /// <returns>Ein Array mit den Messungen</returns>
        public abstract DataLoggerMeasurement[] ReadMeasurements(UInt32 recordIndex, IProgressState progressState);

        #endregion //DataLogger Funktion

        #region Auslesen der im Datenlogger gespeicherten Messwerten

        /// <summary>
        /// Die Seriennummer des Geräts
        /// </summary>
        public abstract string SerialNumber { get; }

        /// <summary>
        /// Die Geräte Firmware-Version
        /// </summary>
        public abstract System.Version FirmwareVersion { get; }

        /// <summary>
        /// Ermittlung der RecordID der aktuell laufenden Aufzeichnung.
        /// </summary>
        public abstract UInt32 GetCurrentRecordID();

        /// <summary>
        /// Ermittlung des Messintervalls in Sekunden der aktuell laufenden Aufzeichnung.
        /// </summary>
        public abstract UInt32 GetCurrentRecordInterval();

        /// <summary>
        /// Ermittlung des Startzeitpunktes der aktuell laufenden Aufzeichnung.
        /// </summary>
        public abstract DateTime GetCurrentRecordStartTime();

        /// <summary>
        /// Ermittlung der bisher gebildeten Messwertprozesse zur aktuell laufenden Aufzeichnung.
        /// </summary>
        /// <remarks>Anzahl der bisher gebildeten Rohmesswerte</remarks>
        public abstract UInt32 GetCurrentRecordMeasurementCount();

        /// <summary>
        /// Ermittlung welche Messeingänge bei der aktuell laufenden Aufzeichnung genutzt werden.
        /// </summary>
        /// <remarks>Konfiguriert den EnableRegister der aktuell laufenden Aufzeichnung</remarks>
        public abstract byte GetCurrentRecordMeasureInputs();

        /// <summary>
        /// Funktion zum periodischen Abruf der Messwerte von der aktuell laufenden Aufzeichnung
        /// beim Laden des Datenblocks aus dem Datenlogger wird geprüft ob neue Messewrte vorhanden sind
        /// </summary>
        /// <param name="startTime">Startzeitpunkt der laufenden Aufzeichnung</param>
        /// <param name="measurementInterval">Messwertintervall der laufenden Aufzeichnung</param>
        /// <param name="enabledInputs">Zeigt welche Kanäle aktiv sind</param>
        /// <param name="currentMeasureCount">Zeigt die Anzahl der bisher gespeicherten Messrohwerte an</param>
        public abstract DataLoggerMeasurement[] ReadCurrentMeasurements(DateTime startTime,
                                                            UInt32 measurementInterval,
                                                            byte enabledInputs,
                                                            UInt32 currentMeasureCount);

        #endregion //Auslesen der im Datenlogger gespeicherten Messwerten

        #region Real Time Measure

        /// <summary>
        /// Der RealTimeModus wird ohne Aufzeichnung gestartet
        /// </summary>
        public abstract void StartReadOnlyRealTimeMeasure(DateTime startTime, UInt32 measurementInterval, byte enabledInputs, UInt32 currentMeasureCount);

        /// <summary>
        /// Der Datenlogger mit Aufzeichnung gestartet, auf dem Device wird eine Realtimemessung mit der angegebenen Aufzeichnung gestartet
        /// </summary>
        public abstract void StartRealTimeMeasure(bool recordInLogger, String measurementName, byte enabledInputs, UInt32 interval);

        /// <summary>
        /// Der RealTimeModus wird ausgewertet.
        /// </summary>
        /// <remarks>Return null, wenn der RealTimeModus zurzeit nicht ausgewertet werden kann</remarks>
        public abstract DataLoggerMeasurement RTM_ReadMeasure();

        /// <summary>
        /// Der RealTimeModus wird mit/ohne Aufzeichnung beendet
        /// </summary>
        public abstract void StopRealTimeMeasure();

        /// <summary>
        /// Ist die Realtimemessung gestartet. Hier wird auch bei der Datenbearbeitung mitgeprüft ob der Pollingvorgang aktiviert bzw. noch aktiv ist.
        /// </summary>
        public bool Is_RealTimemeasureRunning
        {
            get { return v_Is_RealTimemeasureRunning; }
            protected set { v_Is_RealTimemeasureRunning = value; }
        }
        private bool v_Is_RealTimemeasureRunning = false;

        /// <summary>
        /// Der Startzeitpunkt der realtimemessung.
        /// </summary>
        public DateTime RTM_StartTime
        {
            get { return v_RTM_StartTime; }
            protected set { v_RTM_StartTime = value; }
        }
        private DateTime v_RTM_StartTime;

        /// <summary>
        /// Anzahl der realtimeMessungen.
        /// </summary>
        public UInt32 RTM_MeasureCounter
        {
            get { return v_RTM_MeasureCounter; }
            protected set { v_RTM_MeasureCounter = value; }
        }
        private UInt32 v_RTM_MeasureCounter;

        /// <summary>
        /// Bestimmung ob die realtime gemessenenen Werte auch von Datenlogger gespeichert werden.
        /// </summary>
        public bool RTM_RecordInLogger
        {
            get { return v_RTM_RecordInLogger; }
            protected set { v_RTM_RecordInLogger = value; }
        }
        private bool v_RTM_RecordInLogger = false;

        /// <summary>
        /// Bezeichnung der Messung im Datenlogger.
        /// </summary>
        public string RTM_MeasurementName
        {
            get { return v_RTM_MeasurementName; }
            protected set { v_RTM_MeasurementName = value; }
        }
        private string v_RTM_MeasurementName;

        /// <summary>
        /// Zeigt welche Messeingänge bei der Realtimemessung genutzt werden.
        /// </summary>
        public byte RTM_EnabledInputs
        {
            get { return v_RTM_EnabledInputs; }
            protected set { v_RTM_EnabledInputs = value; }
        }
        private byte v_RTM_EnabledInputs;

        /// <summary>
        /// Wert des Realtimemessintervall in Sekunden.
        /// </summary>
        public UInt32 RTM_Interval
        {
            get { return v_RTM_Interval; }
            protected set { v_RTM_Interval = value; }
        }
        private UInt32 v_RTM_Interval;

        #endregion //Real Time Measure

        #region Time Controlled Measure

        /// <summary>
        /// Schreibt den Startzeitpunkt für die zeitgesteuerte Messung 
        /// </summary>
        public abstract void Write_TCM_StartTime(TELTAVIODateTime value);

        /// <summary>
        /// Schreibt den Stopzeitpunkt für die zeitgesteuerte Messung 
        /// </summary>
        public abstract void Write_TCM_StopTime(TELTAVIODateTime value);

        /// <summary>
        /// Liest den Startzeitpunkt für die zeitgesteuerte Messung 
        /// </summary>
        public abstract TELTAVIODateTime Read_TCM_StartTime();

        /// <summary>
        /// Liest den Stopzeitpunkt für die zeitgesteuerte Messung 
        /// </summary>
        public abstract TELTAVIODateTime Read_TCM_StopTime();

        /// <summary>
        /// Startet die zeitgesteuerte Messung
        /// </summary>
        public abstract void StartTimeControlledMeasure(string measureName, UInt32 interval, DateTime start, DateTime stop, bool enabledTimer, byte measureInputs);

        /// <summary>
        /// Der zeitgesteuerten Messung wird gestartet
        /// </summary>
        public abstract bool StartTimer();
        /// <summary>
        /// Der zeitgesteuerten Messung wird beendet
        /// </summary>
        public abstract bool StopTimer();

        #endregion //Time Controlled Measure

    }
}
