using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Diagnostics;


namespace TELTAVIO.Devices
{
    /// <summary>
    /// Basisklasse eines einzelnen Meßwerts vom Datenlogger.
    /// </summary>
    public abstract class DataLoggerMeasurement
    {
        //
        // Felder

        #region Felder

        // Die laufende Nummer des Meßwertes.
        private uint number;
        // Zeitstempel, wann der Meßung zu Stande kam.
        private TELTAVIODateTime stamp;

        #endregion
        //
        // Konstrukturen

        #region Konstrukturen

        ///
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="DataLoggerMeasurement"/> Klasse.
        /// </summary>
        /// <param name="number">Ordnungsnummer der Datenlogger-Meßung.</param>
        /// <param name="stamp">Zeitpunkt der Datenlogger-Meßung.</param>
        public DataLoggerMeasurement(uint number, TELTAVIODateTime stamp)
        {           
            // The base class only stores these two values; subclasses supply the measurement
            // values through the indexer and ValueCount.
            this.Number = number;
            this.Stamp = stamp;
        }

        #endregion
        //
        // Öffentliche Indexer

        #region Öffentliche Indexer

        /// <summary>
        /// Liefert den Meßwert an der Indexstelle.
        /// </summary>
        public abstract object this[int index] {get;}

        #endregion
        //
        // Öffentliche Eigenschaften

        #region Öffentliche Eigenschaften

        /// <summary>
        /// Gebe die Ordnungsnummer der Datenlogger-Meßung an bzw. liefert diese.
        /// </summary>
        public uint Number
        {
            get { return number; }
            private set { this.number = value; }
        }

        /// <summary>
        /// Gebe den Zeitpunkt der Datenlogger-Meßung an bzw. liefert diese.
        /// </summary>
        public TELTAVIODateTime Stamp
        {
            get { return stamp; }
            private set { this.stamp = value; }
        }

        /// <summary>
        /// Liefert die Anzahl alle zur Verfügung stehenden Meßwerte im Wertebereich.
        /// </summary>
        public abstract int ValueCount { get; }

        #endregion
    }


    //
    //

    /// <summary>
    /// Einzelne Datenlogger Meßung vom Datenlogger Modell HyDataLogV2
    /// </summary>
    public class HyDatLogV2Measurement : DataLoggerMeasurement
    {
        //
        // Felder

        #region Felder

        private float? preasure;
        private float? flow;
        private float? turbidity;
        private float? conductivity;

        /// <summary>
        /// Anzahl der aktiven Meßwerte
        /// </summary>
        private int pValueCount = 0;

        #endregion

        //
        // Konstrukturen

        #region Konstrukturen

        ///
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="HyDatLogV2Measurement"/> Klasse.
        /// </summary>
        /// <param name="number">Ordnungsnummer des Meßwertes.</param>
        /// <param name="stamp">Zeitpunkt des Meßwertes.</param>
        /// <param name="preasure">Druck</param>
        /// <param name="flow">Durchfluß</param>
        /// <param name="turbidity">Trübung</param>
        /// <param name="conductivity">Leitfähigkeit</param>
        public HyDatLogV2Measurement(uint number, TELTAVIODateTime stamp, float? preasure, float? flow, float? turbidity, float? conductivity)
            : base(number, stamp)
        {
            this.Preasure = preasure;
            this.Flow = flow;
            this.Turbidity = turbidity;
            this.Conductivity = conductivity;


            // ValueCount counts only the channels that carry a value, so a measurement with only
            // pressure and flow set reports 2, not 4.
            pValueCount = 0;           

            if (this.Preasure.HasValue == true)
                pValueCount++;

            if (this.Flow.HasValue == true)
                pValueCount++;

            if (this.Turbidity.HasValue == true)
                pValueCount++;

            if (this.Conductivity.HasValue == true)
                pValueCount++;
        }

        #endregion
        //
        // Öffentliche Eigenschaften

        #region Öffentliche Eigenschaften

        /// <summary>
        /// Liefert die Anzahl der aktiven Meßwerte.
        /// </summary>
        public override int ValueCount
        {
            get
            {
                return this.pValueCount;
            }
        }

        /// <summary>
        /// Liefert den Meßwert an der Indexstelle.
        /// </summary>
        public override object this[int index]
        {
            get
            {
                // The index counts only the channels that carry a value, in the order pressure,
                // flow, turbidity, conductivity; an index from ValueCount upwards throws.
                float?[] values = { this.Preasure, this.Flow, this.Turbidity, this.Conductivity };
                int position = -1;
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i].HasValue && ++position == index)
                        return values[i];
                }
                throw new ArgumentOutOfRangeException("HyDatLogMeasurement[index]", index, "Für Index muß ein Wert kleiner als ValueCount übergeben werden.");
            }
        }

        /// <summary>
        /// Gebe Berechnungsdaten des Druckes an bzw. liefert diese.
        /// </summary>
        public float? Preasure
        {
            get { return preasure; }
            private set { this.preasure = value; }
        }

        /// <summary>
        /// Gebe Berechnungsdaten für den Durchfluß an bzw. liefert diese.
        /// </summary>
        public float? Flow
        {
            get { return flow; }
            private set { this.flow = value; }
        }

        /// <summary>
        /// Gebe Berechnungsdaten für die Trübung an bzw. liefert diese.
        /// </summary>
        public float? Turbidity
        {
            get { return turbidity; }
            private set { this.turbidity = value; }
        }

        /// <summary>
        /// Gebe Berechnungsdaten für die Leitfähigkeit (Konduktivität) an bzw. liefert diese.
        /// </summary>
        public float? Conductivity
        {
            get { return conductivity; }
            private set { this.conductivity = value; }
        }

        #endregion
    }


    //
    //

    /// <summary>
    /// Allgemeine Datenlogger-Ausnahme
    /// </summary>
    public class DataLoggerException : Exception
    {
        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="DataLoggerException"/>.
        /// </summary>
        /// <param name="message">Nachricht</param>
        public DataLoggerException(string message) : base(message) { }

        ///
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="DataLoggerException"/> Klasse.
        /// </summary>
        /// <param name="innerException">Innere Ausnahme, wodurch die Ausnahmen verkettet wird.</param>
        /// <param name="message">Nachricht</param>
        public DataLoggerException(Exception innerException, string message) : base(message, innerException) { }
    }

    //
    //

    /// <summary>
    /// Meßeingangskonfiguration wird vom Datenlogger nicht unterstützt.
    /// </summary>
    public class MeasureInputsNotSupportedException : DataLoggerException
    {
        //
        // Felder

        #region Felder

        /// <summary>
        /// Die Languagekey der Datenloggerausnahme.
        /// </summary>
        private string languageKey;
        /// <summary>
        /// Liefert den verwendeten Wert.
        /// </summary>
        private byte measureInputs;

        #endregion
        //
        // Konstrukturen

        #region Konstrukturen

        public MeasureInputsNotSupportedException(string languageKey, byte measureInputs)
            : base(string.Format("Die Meßeingangskonfiguration {0:X2} wird vom Datenlogger nicht unterstützt.", measureInputs))
        {
            this.LanguageKey = languageKey;
            this.MeasureInputs = measureInputs;
        }
        public MeasureInputsNotSupportedException(Exception ex, string languageKey, byte measureInputs)
            : base(ex, string.Format("Die Meßeingangskonfiguration {0:X2} wird vom Datenlogger nicht unterstützt.", measureInputs))
        {
            this.LanguageKey = languageKey;
            this.MeasureInputs = measureInputs;
        }

        #endregion
        //
        // Öffentliche Eigenschaften

        #region Öffentliche Eigenschaften

        /// <summary>
        /// Gebe die Languagekey der Datenloggerausnahme an bzw. liefert diese.
        /// </summary>
        public string LanguageKey
        {
            get { return languageKey; }
            private set { this.languageKey = value; }
        }
        /// <summary>
        /// Liefert den verwendeten Wert.
        /// </summary>
        public byte MeasureInputs
        {
            get { return measureInputs; }
            private set { this.measureInputs = value; }
        }

        #endregion
    }


    //
    //

    /// <summary>
    /// Die Abfrage für den Echtzeit Messwert war schneller als der eingestellt Meßintervall.
    /// </summary>
    public class RealTimeMeasureQueryTooFastException : DataLoggerException
    {
        //
        // Konstrukturen

        #region Konstrukturen

        public RealTimeMeasureQueryTooFastException()
            : base("Die Abfrage für den Echtzeit Messwert war schneller als der eingestellt Meßintervall")
        {
        }
        public RealTimeMeasureQueryTooFastException(Exception ex)
            : base(ex, "Die Abfrage für den Echtzeit Messwert war schneller als der eingestellt Meßintervall")
        {
        }

        #endregion
    }



    /// <summary>
    /// Basisklasse für jedes Kommando, um mit einem Datenlogger zu kommunizieren.
    /// </summary>
    public class DataLoggerCommand
    {
        //
        // Konstanten

        #region Konstanten

        /// <summary>Konstante für DataLogger</summary>
        public const byte DeviceType_PreDatLog = 0x01;
        public const byte DeviceType_HyDatLog = 0x02;

        /// <summary>
        /// CCITT generator polynomial x^16 + x^12 + x^5 + 1, applied most significant bit first by
        /// Calculate_CRC_CCITT.
        /// </summary>
        public const UInt16 Crc_CCITT_Polynomal = 0x1021;
        /// <summary>
        /// With a start value of zero, an empty payload yields a checksum of 0.
        /// </summary>
        public const UInt16 Crc_CCITT_InitValue = 0x0000;

        /// <summary>Erstes Byte eines Pakets: Anfrage bzw. abgelehnte Antwort.</summary>
        public enum Package : byte { Query = 0x16, NegAnswer = 0x15 }

        /// <summary>Indoor: erstes Byte einer langen Antwort (2 Byte Länge); TELTAVIO: OPC1 des Basisgeräts.</summary>
        public enum Address : byte { TELTAVIO = 0x04, Indoor = 0x60 }

        #endregion
        //
        // Felder

        #region Felder

        /// <summary>Kodiert den Devicetyp um, das Protokoll des Datenloggers.z.B. DataLoggerCommand.DeviceType_HyDatLog</summary>
        private byte deviceType;
        private byte packageType;
        private OperationCodeID operationCode;
        private object data;
        private UInt16? rededCRC;

        #endregion
        //
        // Konstruktoren

        #region Konstruktoren

        public DataLoggerCommand(byte deviceType)
        {
            // A new command carries no operation code, so ToArray cannot be called until
            // OperationCode has been set.
            this.DeviceType = deviceType;
            this.PackageType = 0;
            this.OperationCode = null;
            this.Data = null;
            this.RededCRC = null;
        }

        #endregion
        //
        // Öffentliche Eigenschaften

        #region Öffentliche Eigenschaften

        /// <summary>
        /// Objekt-Klasse von Operation Code ID.
        /// </summary>
        public OperationCodeID OperationCode
        {
            get { return operationCode; }
            set { this.operationCode = value; }
        }

        /// <summary>
        /// Die Länge der Datenstruktur in Bytes, wenn diese in ein Kommando deserialisiert wird.
        /// </summary>
        public int Length
        {
            get
            {
                // Each size here must match the number of bytes CopyDataToArray writes for the
                // same type, because DataToArray and ToArray size their buffers from it.
                if (this.Data is uint)
                {
                    return 4;
                }
                else if (this.Data is ushort)
                {
                    return 2;
                }
                else if (this.Data is byte)
                {
                    return 1;
                }
                else if (this.Data is float)
                {
                    return 4;
                }
                else if (this.Data is string)
                {
                    // The extra byte holds the terminating zero. The cast keeps only the low byte,
                    // to match the single length byte that ToArray writes at position 3.
                    return (byte)(((string)this.Data).Length + 1); // +1 Für Stringendesymbol
                }
                else if (this.Data is TELTAVIODateTime)
                {
                    return 6;
                }
                else if (this.Data is byte[])
                {
                    byte[] data = (byte[])this.Data;
                    // PreDatLog packages of type 0x60 carry a two-byte length field, so their byte
                    // payload may exceed 255 bytes. For all other packages Convert.ToByte throws
                    // an OverflowException above 255.
                    if (this.DeviceType == DeviceType_PreDatLog && this.PackageType == 0x60)
                        // Operationen moistant 0x61 und moistat_msr
                        return data.Length;
                    else
                        return Convert.ToByte(data.Length);
                }
                else
                {
                    // Null or any other type gives an empty payload.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Liefert die Umleitung des Protokolls des Datenloggers.z.B. DataLoggerCommand.DeviceType_HyDatLog
        /// </summary>
        public byte DeviceType
        {
            get { return deviceType; }
            private set { this.deviceType = value; }
        }
        /// <summary>
        /// Bestimmt den PackageType, bzw. den Commando-Typ.
        /// </summary>
        public byte PackageType
        {
            get { return packageType; }
            set { this.packageType = value; }
        }
        /// <summary>
        /// Die Operation, die für die Anfrage des Datenloggers verwendet wird.
        /// </summary>
        public object Data
        {
            get { return data; }
            set { this.data = value; }
        }
        /// <summary>
        /// Die CRC-Prüfsumme.
        /// </summary>
        public UInt16? RededCRC
        {
            get { return rededCRC; }
            private set { this.rededCRC = value; }
        }

        #endregion
        //
        // Methoden

        #region Methoden

        /// <summary>
        /// Berechnet die CRC-Prüfsumme der Nutzdaten.
        /// </summary>
        public UInt16 CanculateTargetCRC()
        {
            // Erstelle ein an den Daten angepasstes Array und berechne die CRC-Prüfsumme.
            byte[] array = DataToArray();
            // The checksum covers only the payload bytes, not the package type, operation code or
            // length byte.
            return CalcullateChecksum(array, 0, this.Length);
        }

        /// <summary>
        /// Liefert die Nutzdaten deserialisiert in einem ByteArray zurück.
        /// </summary>
        /// <returns>Die Nutzdaten deserialisiert in einem ByteArray</returns>
        public byte[] DataToArray()
        {
            byte[] data = new byte[this.Length];
            CopyDataToArray(data, 0);
            return data;
        }

        /// <summary>
        /// Komplettiert die Nutzdaten ab Index 0 die im übergebenen Zielarry zurück.
        /// </summary>
        /// <param name="data">Das Zielarray mit den komplettierten Nutzdaten.</param>
        /// <param name="offset">Die Offsetposition in der ggf. gelesen wird.</param>
        public void CopyDataToArray(byte[] data, int offset)
        {
            if (this.Data is uint)
            {
                uint buffer = (uint)this.Data;
                for (int i = 0; i < 4; i++)
                {
                    // Big-endian: the most significant byte goes first, so 0x12345678 is written
                    // as 12 34 56 78.
                    data[offset + 4 - 1 - i] = (byte)((buffer >> (i * 8)) & 0xFF);
                }
            }
            else if (this.Data is ushort)
            {
                ushort buffer = (ushort)this.Data;
                for (int i = 0; i < 2; i++)
                {
                    // Big-endian, for example 0x1234 is written as 12 34.
                    data[offset + 2 - 1 - i] = (byte)((buffer >> (i * 8)) & 0xFF);
                }
            }
            else if (this.Data is byte)
            {
                data[offset] = (byte)this.Data;
            }
            else if (this.Data is float)
            {
                // HyDatLog und PreDataLog sind unterschiedlich serialisiert
                bool isHyDatLog = false;
                // The flag is fixed to false, so the PreDataLog word layout below is the one used
                // for every device.
                if (isHyDatLog == false)
                {
                    // PreDataLog

                    // GLEITKOMMAZAHLEN / PROZESSDOKU DATENLOGGER / SEITE 6
                    byte[] buffer = BitConverter.GetBytes((float)this.Data);
                    // high-Word
                    data[offset] = buffer[1];
                    data[offset + 1] = buffer[0];
                    // low-Word
                    data[offset + 2] = buffer[3];
                    data[offset + 3] = buffer[2];
                }
                else
                {
                    // HyDatLog

                    byte[] buffer = BitConverter.GetBytes((float)this.Data);
                    data[offset] = buffer[3];
                    data[offset + 1] = buffer[2];
                    data[offset + 2] = buffer[1];
                    data[offset + 3] = buffer[0];
                }
            }
            else if (this.Data is string)
            {
                string buffer = (string)this.Data;
                for (int i = 0; i < buffer.Length; i++)
                {
                    // Only the low 8 bits of each character are sent, so characters above 0xFF
                    // lose their high byte.
                    data[offset + i] = (byte)(buffer[i] & 0xFF);
                }
                // An empty string writes nothing. Its one reserved byte stays zero only if the
                // target array was zero at that position, as it is for the fresh arrays from
                // DataToArray and ToArray.
                if (buffer.Length > 0)
                    data[offset + buffer.Length] = 0;  // Abschlußsymbol des Strings.
            }
            else if (this.Data is TELTAVIODateTime)
            {
                TELTAVIODateTime buffer = (TELTAVIODateTime)this.Data;
                buffer.CopyToArray(data, offset);
            }
            else if (this.Data is byte[])
            {
                byte[] buffer = (byte[])this.Data;
                // The array is copied unchanged; the target must hold Length bytes from offset.
                buffer.CopyTo(data, offset);
            }
        }

        /// <summary>
        /// Kodiert alle Felder in ein Byte-Array zurück.
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            // PackageType 1 Byte + 2 Byte OperationCode + Länge 1 Byte (insge 4 Byte) 
            // und nachfolgender Datenstruktur in Fixlänge 
            // und 2 Byte RededCrc.
            byte[] b = new byte[6 + this.Length];

            // Berechne anhand der Nutzdaten des Commands die Checksumme.
            UInt16 crc = CalcullateChecksum(this);
            // Byte 0: Befehlscode
            b[0] = this.PackageType;
            // Byte 1 - 2: AA und BB, operationCode
            b[1] = this.OperationCode.OPC1;
            // OperationCode must be set, or these lines throw a NullReferenceException.
            b[2] = this.OperationCode.OPC2;
            // Byte 3: Länge des Block Nr.1 und 2 in Byte
            b[3] = (byte)this.Length;
            CopyDataToArray(b, 4);

            // The CRC is sent high byte first, directly after the payload.
            b[4 + this.Length] = (byte)((crc >> 8) & 0xFF);
            b[4 + this.Length + 1] = (byte)(crc & 0xFF);

            return b;
        }

        /// <summary>
        /// Dekodiert den CmdCode in die Eigenschaften des RX-Commandos.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="offset"></param>
        public void AssignCmdCode(IList<byte> d, int offset)
        {
            Type dataType = null;
            // Subclasses can reject a malformed reply here before any field is read.
            CmdCodeValidation(d, offset);
            // Reading the header: byte 0 is the type, bytes 1 and 2 are the operation code, and
            // byte 3 is the length.
            this.PackageType = d[offset + 0];
            if (DeviceType == DeviceType_PreDatLog)
                this.OperationCode = PreDatlogConst.GetOPCID(d[offset + 1], d[offset + 2]);
            else if (DeviceType == DeviceType_HyDatLog)
                this.OperationCode = HyDatlogConst.GetOPCID(d[offset + 1], d[offset + 2]);
            else
                this.OperationCode = null;

            // Länge
            int dataLength;
            // PreDatLog 0x60 replies use a big-endian two-byte length in bytes 3 and 4, so their
            // payload and CRC start one byte later than usual. A length of 01 02 means 258 payload
            // bytes.
            if (DeviceType == DeviceType_PreDatLog && d[offset] == 0x60)
                // Operationen moistant 0x61 und moistat_msr
                dataLength = (d[offset + 3] << 8) | d[offset + 4];
            else
                dataLength = d[offset + 3];

            // Daten
            if (d[offset] == 0x15)
            {
                // Ein nicht dekodierbares Anwort mit dem Befehlscode 0x15
                // ist vom Datenlogger angekommen.
                // Für zukünftige Interprettionen wird jedoch ein Byte-Array der Daten übergeben.
                if (dataLength > 0)
                    dataType = typeof(byte[]);
            }
            else
            {
                // GetDataTypeFom throws NotSupportedException for an unknown device or operation
                // code. For non-read operations it returns null, and then no payload is decoded.
                dataType = GetDataTypeFom(OperationCode.OPC1, OperationCode.OPC2);
            }

            // convert the data part 

            if (dataType == typeof(string))
            {
                // Zeichenkette
                StringBuilder buffer = new StringBuilder(dataLength);
                // The length counts the terminating zero, so at most dataLength - 1 characters are
                // read. Reading also stops at the first zero byte, and a length of 0 gives an
                // empty string.
                for (int i = 0; i < dataLength - 1; i++)
                {
                    int dataIndex = offset + 4 + i;
                    if (d[dataIndex] == 0x00)    // Prüfzeichen der Zeichenkette.
                        break;
                    else
                    {
                        buffer.Append(Convert.ToChar(d[dataIndex]));
                    }
                }
                this.Data = buffer.ToString();
            }
            else if (dataType == typeof(byte[]))
            {
                // Byte-Array
                byte[] buffer = new byte[dataLength];
                // The payload start must follow the same one-byte shift as the length field above.
                if (DeviceType == DeviceType_PreDatLog && d[offset] == 0x60)
                {
                    // Operationen moistant 0x61 und moistat_msr
                    for (int i = 0; i < dataLength; i++)
                    {
                        buffer[i] = d[offset + 5 + i];
                    }
                }
                else
                {
                    for (int i = 0; i < dataLength; i++)
                    {
                        buffer[i] = d[offset + 4 + i];
                    }
                }
                this.Data = buffer;

            }
            else if (dataType == typeof(int) || dataType == typeof(byte) || dataType == typeof(ushort) || dataType == typeof(uint))
            {
                // Integerzahl

                //HyDatlog : dataLength = 1, 2, 4
                //PreDatlog: dataLength = 1, 2, 4
                byte bn = d[offset + 3]; // dataLength
                // The width comes from the length byte itself. Values other than 1, 2 or 4 leave
                // Data as it was.
                switch (bn)
                {
                    case 1: { this.Data = d[offset + 4]; break; }
                    case 2:
                        {
                            ushort buffer = 0;
                            for (int i = 0; i < 2; i++)
                            {
                                // Big-endian: bytes 12 34 give 0x1234.
                                buffer |= (ushort)(d[offset + 4 + i] << ((bn - i - 1) * 8));
                       
                            }
                            this.Data = buffer; break;
                        }
                    case 4:
                        {
                            uint buffer = 0;
                            for (int i = 0; i < bn; i++)
                            {
                                // Bytes 12 34 56 78 give 0x12345678.
                                buffer |= (uint)(d[offset + 4 + i] << ((bn - i - 1) * 8));
                                
                            }
                            this.Data = buffer; break;
                        }
                }
            }
            else if (dataType == typeof(float))
            {
                // Gleitkommazahl

                bool isHyDatLog = false;
                // The flag is fixed to false, so replies are always read in the swapped-word
                // layout that CopyDataToArray writes.
                if (isHyDatLog == false)
                {
                    // PreDataLog
                    byte[] buffer = new byte[4];
                    // The 4 payload bytes are put back into little-endian order for BitConverter.
                    // The wire bytes 00 00 3F 80 become 00 00 80 3F, which is 1.0f.
                    buffer[0] = d[offset + 5];
                    buffer[1] = d[offset + 4];
                    buffer[2] = d[offset + 7];
                    buffer[3] = d[offset + 6];
                    this.Data = BitConverter.ToSingle(buffer, 0);
                }
                else
                {
                    // HyDatLog
                    byte[] buffer = new byte[4];
                    buffer[0] = d[7];
                    buffer[1] = d[6];
                    buffer[2] = d[5];
                    buffer[3] = d[4];
                    this.Data = BitConverter.ToSingle(buffer, 0);
                }
            }
            else if (dataType == typeof(TELTAVIODateTime))
            {
                // Zeitformat

                TELTAVIODateTime buffer = new TELTAVIODateTime();
                // Six bytes in the order day, month, year, hours, minutes, seconds, matching the 6
                // that Length reserves for this type.
                buffer.Day = d[offset + 4];
                buffer.Month = d[offset + 4 + 1];
                buffer.Year = d[offset + 4 + 2];
                buffer.Hours = d[offset + 4 + 3];
                buffer.Minutes = d[offset + 4 + 4];
                buffer.Seconds = d[offset + 4 + 5];
                this.Data = buffer;
            }

            // Prüfsumme. Die OperationCode sind bei jedem DataLogger unterschiedlich angeordnet.
            // Bitte hier ggf. beachten.
            if (DeviceType == DeviceType_PreDatLog && d[offset] == 0x60)
            {
                // Operationen moistant 0x61 und moistat_msr
                ushort crc = (ushort)((d[offset + 5 + dataLength] << 8) | (d[offset + 5 + dataLength + 1]));
                // The received CRC is only stored here; comparing it with CanculateTargetCRC is
                // left to the caller.
                this.RededCRC = crc;
            }
            else
            {
                ushort crc = (ushort)((d[offset + 4 + dataLength] << 8) | (d[offset + 4 + dataLength + 1]));
                this.RededCRC = crc;
            }

        }

        #endregion
        //
        // Statische Methoden

        #region Statische Methoden

        /// <summary>
        /// Berechnet die CRC-Prüfsumme unter Verwendung des Bytematrix-Verfahrens.
        /// </summary>
        /// <param name="data">Datenarray von denen die CRC-Prüfsumme berechnet wird</param>
        /// <param name="startIndex">Start im Datenarray, von dem aus die CRC-Prüfsumme berechnet wird.</param>
        /// <param name="length">Anzahl Elemente, die im Datenarray berechnet werden sollen.</param>
        /// <returns></returns>
        public static ushort CalcullateChecksum(IEnumerable<byte> data, int startIndex, int length)
        {
            // The bytes are counted while the sequence is enumerated, so any IEnumerable works,
            // not only indexed lists.
            int endIndex = startIndex + length;
            ushort crcX = 0;
            int currentIndex = 0;
            foreach (byte buffer in data)
            {
                if (currentIndex >= startIndex)
                {
                    crcX = Calculate_CRC_CCITT(crcX, buffer);
                    length--;
                }
                // The check comes after the byte is processed, so exactly length bytes from
                // startIndex enter the CRC.
                if (length == 0)
                {
                    // Berechnung ist beendet.
                    break;
                }
                currentIndex++;
            }

            // If the sequence ends before length bytes have been processed, the request is out of
            // range and an exception is thrown.
            if (length != 0)
            {
                throw new ArgumentOutOfRangeException("data", endIndex, "Überschreitung des Array-Bereichs bei der Berechnung der Prüfsumme.");
            }

            return crcX;
        }

        /// <summary>
        /// Berechnet die CRC-Prüfsumme aller Elemente in der Liste mit Hilfe des Bytematrix-Verfahrens.
        /// </summary>
        public static ushort CalcullateChecksum(DataLoggerCommand cmd)
        {
            ushort crc = Crc_CCITT_InitValue;

            // If serialisation fails, the empty array makes this method return the start value 0
            // instead of throwing.
            byte[] data = new byte[0];
            try
            {
                // prüfe ob genügend Bytes im empfangenen Datenfeld 
                // übergeben worden sind.
                data = cmd.DataToArray();

            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("[CalcullateChecksum] {0}", ex.Message));

            }

            for (int i = 0; i < data.Length; i++)
            {
                crc = Calculate_CRC_CCITT(crc, data[i]);
            }

            return crc;
        }

        #endregion

        public static ushort Calculate_CRC_CCITT(ushort crc, byte data)
        {

            // Bits are processed most significant first. When the incoming data bit differs from
            // the CRC's top bit, the shifted CRC is XORed with the polynomial.
            for (int i = 0; i <= 7; i++)
            {
                // erste Bitmaske für die Berechnung des Polynoms
                bool b1 = ((data >> (7 - i)) & 0x01) == 1;
                // zweite Bitmaske für die Berechnung
                bool b2 = (crc >> 15) == 1;
                //CRC neu einlesen
                crc = (UInt16)(crc << 1);

                // XOR berechnen
                bool b = (b2 && !b1) || (!b2 && b1);
                if (b) //{XOR-Matrix XOR CRC Byte}
                {
                    crc = (UInt16)(crc ^ Crc_CCITT_Polynomal);
                }
            }

            return crc;
        }

        /// <summary>
        /// Liefert den Datentyp des Operationscodes anhand der Dokumentation zurück.
        /// </summary>
        protected Type GetDataTypeFom(byte opc1, byte opc2)
        {
            OperationCodeID opc = null;

            if (this.DeviceType == DeviceType_HyDatLog)
            {
                opc = HyDatlogConst.GetOPCID(opc1, opc2);
            }
            else if (this.DeviceType == DeviceType_PreDatLog)
            {
                opc = PreDatlogConst.GetOPCID(opc1, opc2);
            }
            else
            {
                // Entwicklungsfehler
                throw new NotSupportedException(string.Format("Unbekannter Datenlogger {0}.", this.DeviceType));
            }

            if (opc == null)
            {
                throw new NotSupportedException(string.Format("Unbekannter Operation Code {0:X2}{1:X2}.", opc1, opc2));
            }
            // Only read operations have a payload type here; every other kind yields null.
            switch (opc.Kind)
            {
                case OperationCodeID.OperationKind.Read: return opc.OperationType;
            }

            return null;
        }

        /// <summary>
        /// Prüft, das Kommando übergeben worden ist.
        /// </summary>
        /// <param name="d">Empfangenes Datenarray.</param>
        /// <param name="offset">Der Start im Array des Kommandos.</param>
        protected virtual void CmdCodeValidation(IList<byte> d, int offset) { /* Basisklasse macht nichts */ }        
    }
}
