using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.IO.Packaging;
using System.Data;
using TELTAVIO.Data.V1.Core;
using TELTAVIO.Devices;

namespace TELTAVIO.Data.V1
{
    public class TELTAVIODataAdapter
    {
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "ID" des Types <see cref="uint"/> kann null sein. Max Länge "6". Unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_ID = "DataLoggerInfo_ID";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "SerialNumber" des Types <see cref="string"/> kann null sein. Max Länge "6". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_SerialNumber = "SerialNumber";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "Description" des Types <see cref="string"/> kann null sein. Max Länge "50". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Description = "Description";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "Company" des Types <see cref="string"/> kann null sein. Max Länge "50". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Company = "Company";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "Street" des Types <see cref="string"/> kann null sein. Max Länge "50". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Street = "Street";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "ZipCode" des Types <see cref="string"/> kann null sein. Max Länge "15". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_ZipCode = "ZipCode";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "Location" des Types <see cref="string"/> kann null sein. Max Länge "50". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Location = "Location";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "Phone" des Types <see cref="string"/> kann null sein. Max Länge "30". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_Phone = "Phone";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "DeviceType" des Types <see cref="string"/> kann null sein. Max Länge "20". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_DeviceType = "DeviceType";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "DataLoggerInfo". 
        /// Spaltenname "FirmwareVersion" des Types <see cref="string"/> kann null sein. Max Länge "50". Nicht unique.
        /// </summary>
        public const string ColumnName_DataLoggerInfo_FirmwareVersion = "FirmwareVersion";

        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "ID" des Types <see cref="uint"/> kann null sein. Unique.
        /// </summary>
        public const string ColumnName_Record_ID = "Record_ID";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "RecIDFromDevice" des Types <see cref="uint"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_RecIDFromDevice = "RecordID_From_Device";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "DataLoggerInfoID" des Types <see cref="uint"/> kann nicht null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_DataLoggerInfoID = "DataLoggerInfoID";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "MesurementName" des Types <see cref="string"/> kann null sein. Max Länge "50". Nicht unique.
        /// </summary>
        public const string ColumnName_Record_MesurementName = "MesurementName";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "StartTime" des Types <see cref="string"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_StartTime = "StartTime";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "StopTime" des Types <see cref="string"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_StopTime = "StopTime";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "Interval" des Types <see cref="uint"/> kann nicht null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_Interval = "Interval";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "MeasureCount" des Types <see cref="uint"/> kann nicht null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_MeasureCount = "MeasureCount";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "MeasureInputs" des Types <see cref="byte"/> kann nicht null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_MeasureInputs = "MeasureInputs";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Record". 
        /// Spaltenname "TotalFlow" des Types <see cref="float"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Record_TotalFlow = "TotalFlow";

        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "ID" des Types <see cref="uint"/> kann null sein. Unique.
        /// </summary>
        public const string ColumnName_Measure_ID = "Measure_ID";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "RecordID" des Types <see cref="uint"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Measure_RecordID = "RecordID";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "Number" des Types <see cref="uint"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Measure_Number = "Number";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "Stamp" des Types <see cref="DateTime"/> kann nicht null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Measure_Stamp = "Stamp";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "Preasure" des Types <see cref="float"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Measure_Preasure = "Preasure";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "Temperature" des Types <see cref="float"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Measure_Temperature = "Temperature";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "Pulse" des Types <see cref="uint"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Measure_Pulse = "Pulse";
        /// <summary>
        /// Tabellen- und Spaltenname des bspw. DataTable. Name = "Measure". 
        /// Spaltenname "Flow" des Types <see cref="float"/> kann null sein. Nicht unique.
        /// </summary>
        public const string ColumnName_Measure_Flow = "Flow";

        /// <summary>
        /// Namenspräfix der Sicherheitspunkt-Dateien.
        /// </summary>
        public const string SecurityPointNamePrefix = "SP-";
        /// <summary>
        /// Namenspräfix der Wiederherstellungspunkt-Dateien.
        /// </summary>
        public const string ResoreSecurityPointNamePrefix = "RP-";

        #region fields
            string source;
            private DataLoggerInfoTable dataLoggerInfoTable;
            private RecordTable recordTable;
            private PreDatLogMesurementTable preMeasurementTable;
            private HyDatLogMesurementTable hyMeasurementTable;
            private bool isOpen;
            private readonly List<uint> StoredRecordIDs = new List<uint>();
            private uint securityPointCount;
        #endregion
        #region Constructors
            /// <summary>
            /// Instanziiert einen neuen <see cref="TELTAVIODataAdapter"/> mit den 
            /// <see cref="Source"/> == "", <see cref="RecordTable"/> == null, 
            /// <see cref="PreDatLogMesurementTable"/> == null, <see cref="IsOpen"/> == false und <see cref="SecurityPointCount"/> == 5.
            /// </summary>
            public TELTAVIODataAdapter()
            {
                //Fremde Differenzdaten auf null.
               this.RecordTable = null;
               this.PreDatLogMesurementTable = null;

                //Öffnungstatus
               this.IsOpen = false;

                //Datenbankordner.
               this.Source = string.Empty;

                //Anzahl der Sicherheitspunkte.
               SecurityPointCount = 5;          
            }
        #endregion

        #region Properties
            /// <summary>
            /// Legt den Datenbankordner fest. 
            /// </summary>
            /// <remarks>
            ///Der Datenbankordner ist der Ordner mit den Dateien der Datenbank als auch mit dern dazugehörigen Sicherheitspunkte.
            /// </remarks>
            public string Source
            {
                get { return this.source; }
                set { this.source = value; }
            }
            /// <summary>
            /// Gibt die bzw. legt die interne Tabelle mit den <see cref="DataLoggerInfo"/> Daten fest.
            /// </summary>
            protected DataLoggerInfoTable DataLoggerInfoTable
            {
                get { return this.dataLoggerInfoTable; }
                private set { this.dataLoggerInfoTable = value; }
            }
            /// <summary>
            /// Gibt die bzw. legt die interne Tabelle mit den Meßreiheninformationen fest.
            /// </summary>
            protected RecordTable RecordTable
            {
                get { return this.recordTable; }
                private set { this.recordTable = value; }
            }
            /// <summary>
            ///  Gibt die bzw. legt die interne Tabelle mit den PreDatLog Messungen fest.
            /// </summary>
            protected PreDatLogMesurementTable PreDatLogMesurementTable
            {
                get { return this.preMeasurementTable; }
                private set { this.preMeasurementTable = value; }
            }
            /// <summary>
            /// Gibt die bzw. legt die interne Tabelle mit den HyDatLog Messungen fest.
            /// </summary>
            protected HyDatLogMesurementTable HyDatLogMesurementTable
            {
                get { return this.hyMeasurementTable; }
                private set { this.hyMeasurementTable = value; }
            }
            /// <summary>
            /// Gibt einen Wert an, ob eine Verbindung geöffnet ist.
            /// </summary>
            public bool IsOpen
            {
                get { return this.isOpen; }
                private set { this.isOpen = value; }
            }
        #endregion

        #region Connection
            /// <summary>
            /// Öffnet eine Verbindung zu den Datenbankdateien unter <see cref="Source"/>.
            /// </summary>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung bereits geöffnet ist (<see cref="IsOpen"/> == true), 
            /// wenn der Quellordner <see cref="Source"/> nicht definiert wurde bzw.
            /// wenn der Datenbankordner <see cref="Source"/> nicht gefunden wurde.
            /// </exception>
            public void Open()
            {
                // The checks run in this order, so calling Open twice fails before Source is
                // looked at.
                if (IsOpen)
                {
                    throw new InvalidOperationException("Die Verbindung ist bereits geöffnet.");
                }
                if (string.IsNullOrEmpty(this.Source))
	            {
                    throw new InvalidOperationException("Quellorder wurde nicht definiert.");
                }
                // The folder must already exist; Open never creates it.
                if (!Directory.Exists(this.Source))
                {
                    throw new InvalidOperationException(string.Format("Der Quellorder \"{0}\" konnte nicht gefunden werden.", this.Source));
                }
 
                //Versuch zu öffnen.
                try
                {
                    //Datalogger öffnen.
                    this.DataLoggerInfoTable = new DataLoggerInfoTable();
                    // The four file names are fixed. The backup and restore code relies on them as
                    // part names inside the ZIP.
                    this.DataLoggerInfoTable.Source = Path.Combine(this.Source, "DataLogger.db");
                    this.DataLoggerInfoTable.Initialize();

                    //Records öffnen.
                    this.RecordTable = new RecordTable();
                    this.RecordTable.Source = Path.Combine(this.Source, "Records.db");
                    this.RecordTable.Initialize();

                    //PreDatlog Messungen öffnen.
                    this.PreDatLogMesurementTable = new PreDatLogMesurementTable();
                    this.PreDatLogMesurementTable.Source = Path.Combine(this.Source, "PDLMeasurements.db");
                    this.PreDatLogMesurementTable.Initialize();

                    //HyDatlog Messungen öffnen.
                    this.HyDatLogMesurementTable = new HyDatLogMesurementTable();
                    this.HyDatLogMesurementTable.Source = Path.Combine(this.Source, "HDLMeasurements.db");
                    this.HyDatLogMesurementTable.Initialize();

                    // IsOpen becomes true only after all four tables have initialized.
                    this.IsOpen = true;
                }
                catch (Exception exce)
                {
                    // A failure in any Initialize disposes whatever tables were already created
                    // and sets them back to null. A failed Open therefore leaves the same state as
                    // a fresh adapter, and Open can be called again.
                    if (this.DataLoggerInfoTable != null)
                    {
                        //Verbindung zu DataLoggerInfo trennen.
                        this.DataLoggerInfoTable.Dispose();
                        this.DataLoggerInfoTable = null;
                    }

                    if (this.RecordTable != null)
                    {
                        //Verbindung zu Records trennen.
                        this.RecordTable.Dispose();
                        this.RecordTable = null;
                    }

                    if (this.PreDatLogMesurementTable != null)
                    {
                        //Verbindung zu PreDatLog-Messungen trennen.
                        this.PreDatLogMesurementTable.Dispose();
                        this.PreDatLogMesurementTable = null;
                    }

                    if (this.HyDatLogMesurementTable != null)
                    {
                        //Verbindung zu HyDatLog-Messungen trennen.
                        this.HyDatLogMesurementTable.Dispose();
                        this.HyDatLogMesurementTable = null;
                    }

                    this.IsOpen = false;
                    // The original error is kept as the inner exception, and the caller always
                    // sees an InvalidOperationException.
                    throw new InvalidOperationException("Es ist ein Fehler beim öffnen der Verbindung aufgetreten.", exce);
                }
            }

            /// <summary>
            /// Schließt die Verbindung zu den Datenbankdateien die sich unter <see cref="Source"/> befinden.
            /// </summary>
            public void Close()
            {
                // Closing an adapter that is not open does nothing.
                if (IsOpen)
                {
                    if (this.DataLoggerInfoTable != null)
                    {
                        //Verbindung zu DataLoggerInfo  trennen.
                        this.DataLoggerInfoTable.Dispose();
                        this.DataLoggerInfoTable = null;
                    }

                    if (this.RecordTable != null)
                    {
                        //Verbindung zu Records trennen.
                        this.RecordTable.Dispose();
                        this.RecordTable = null;
                    }

                    if (this.PreDatLogMesurementTable != null)
                    {
                        //Verbindung zu PreDatLog-Messungen trennen.
                        this.PreDatLogMesurementTable.Dispose();
                        this.PreDatLogMesurementTable = null;
                    }

                    if (this.HyDatLogMesurementTable != null)
                    {
                        //Verbindung zu HyDatLog-Messungen trennen.
                        this.HyDatLogMesurementTable.Dispose();
                        this.HyDatLogMesurementTable = null;
                    }

                    this.IsOpen = false;
                }
            }
        #endregion

        #region Measurements 
            /// <summary>
            /// Gibt einen Wert an, welche Meßwerte aufgezeichnet wurden.
            /// </summary>
            /// <param name="recordID">Aufzeichnungsporimärschlüssel.</param>
            /// <param name="hasPreasure">Gibt die bzw. legt die Druckmessungen fest.</param>
            /// <param name="hasTemperature">Gibt die bzw. legt die Temperaturmessungen fest.</param>
            /// <param name="hasPulse">Gibt die bzw. legt die Pulsmessungen fest (PDL).</param>
            /// <param name="hasFlow">Gibt die bzw. legt die Flussmessungen fest (HDL).</param>
            /// <remarks>
            /// Zuerst wird überprüft ob die Druckmessungen durchgeführt wurden. Wenn in dieser Tabelle ein 
            /// nicht-null-Wert gefunden wird, wird True zurückgegeben. Nun wird das gleiche für Temperature festgestellt.
            /// </remarks>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public void HasMeasurements(uint recordID, out bool hasPreasure, out bool hasTemperature, out bool hasPulse, out bool hasFlow)
            {
                hasPreasure = false;
                hasTemperature = false;
                hasPulse = false;
                hasFlow = false;

                //Meßreihe laden,
                DataRow recRow = SelectOneRecord(recordID);
                // An unknown record returns all flags as false instead of throwing.
                if (recRow == null)
                {
                    return;
                }

                //DataLoggerInfo laden.
                DataRow infoRow = SelectOneDataLoggerInfo((uint)recRow[ColumnName_Record_DataLoggerInfoID]);
                // A missing device entry also leaves all flags false.
                if (infoRow == null)
                {
                    return;
                }

                string deviceTyp = (string)infoRow[ColumnName_DataLoggerInfo_DeviceType];

                // The device type is compared case-insensitively but must match the whole string.
                // A value such as "HyDatLog V1" matches neither branch, and all four flags then
                // stay false.
                if (string.Compare(deviceTyp, "PDL", true) == 0)
                {
                    //PreDatLog.
                    this.PreDatLogMesurementTable.HasMeasurements(recordID, out hasPreasure, out hasTemperature, out hasPulse);
                }
                else if (string.Compare(deviceTyp, "HyDatLog", true) == 0)
                {
                    //HyDatLog.
                    this.HyDatLogMesurementTable.HasMeasurements(recordID, out hasPreasure, out hasTemperature, out hasFlow);
                }
            }

            /// <summary>
            /// Fügt eine neue Meßreihe mit den dazugehörigen Messungen in die Datenbank ein.
            /// </summary>
            /// <param name="recordIDFromDevice">Aufzeichnungsporimärschlüssel.</param>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLogers.</param>
            /// <param name="mesurementName">Bezeichnung der Meßreihe.</param>
            /// <param name="startTime">Startzeit.</param>
            /// <param name="stopTime">Stopzeit.</param>
            /// <param name="interval">Sample Intervall in Sekunden.</param>
            /// <param name="measureInputs">Meßmethoden die bei der Aufnahme verwendet wurden Preasure (%1), Temperature (%10), Pulse (%100).</param>
            /// <param name="totalFlow">Summe des Wasserverbrauch in m³.</param>
            /// <param name="measurements">Meßwerte.</param>
            /// <returns>Primärschlüssel der Meßreihe.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <remarks>
            /// Wenn <paramref name="measurements"/> null ist oder keine Einträge enthält, wird nur die Meßreihe eingefügt.
            /// </remarks>
            public uint Insert(uint recordIDFromDevice, uint dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, uint interval, byte measureInputs, float? totalFlow, DataLoggerMeasurement[] measurements)
            {
                // The series row is inserted first because its new ID becomes the foreign key of
                // every measurement below.
                uint recordId = InsertRecord(recordIDFromDevice, dataLoggerInfoID, mesurementName, startTime, stopTime, interval, measureInputs, totalFlow);

                // With a null or empty array, only the series row is written, and its ID is still
                // returned.
                if (measurements == null || measurements.Length == 0)
                {
                    return recordId;
                }
              
                // The runtime type of the first element decides which table receives the whole
                // array. The table is then given every element.
                if (measurements[0] is HyDatLogMeasurement)
                {
                    //Handelt es sich um HyDatLog Meßwerte.
                    this.HyDatLogMesurementTable.Insert(recordId, measurements);
                }
                else if (measurements[0] is PreDatLogMeasurement)
                {
                    //Handelt es sich um PreDatLog Meßwerte.
                    this.PreDatLogMesurementTable.Insert(recordId, measurements);
                    
                }
                
                return recordId;
            }
        #endregion

        #region DataLoggerInfo
            /// <summary>
            /// Fügt neue Geräteinformationen in die Datenbank ein.
            /// </summary>
            /// <param name="serialNumber">Seriennummer.</param>
            /// <param name="description">Beschreibung.</param>
            /// <param name="company">Firma.</param>
            /// <param name="street">Strasse.</param>
            /// <param name="zipCode">Postleitzahl.</param>
            /// <param name="location">bzw. Ort.</param>
            /// <param name="phone">Telephonnummer.</param>
            /// <param name="deviceTyp">Bezeichung/Art des Messgerätes (zB.: PDL, HyDatLog V1, HyDatLog V2, usw.).</param>
            /// <param name="firmwareVersion">Firmwareversion des DataLoggers/Device.</param>
            /// <returns>Primärschlüssel im DataLogger.</returns>
            /// <exception cref="ArgumentException">
            /// Wenn der <paramref name="serialNumber"/>-Parameter, der <paramref name="description"/>-Parameter, 
            /// der <paramref name="company"/>-Parameter, der <paramref name="zipCode"/>-Parameter, der 
            /// <paramref name="location"/>-Parameter, der <paramref name="phone"/>-Parameter, der 
            /// <paramref name="deviceTyp"/>-Parameter oder der <paramref name="firmwareVersion"/>-Parameter null, 
            /// ein leerer String ("") oder nur Leerzeichen enthält.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public uint InsertDataLoggerInfo(string serialNumber, string description, string company, string street, string zipCode, string location, string phone, string deviceTyp, Version firmwareVersion)
            {
                IsOpenValidation();

                DataLoggerInfoRow row = new DataLoggerInfoRow();
                row.SerialNumber = serialNumber;
                row.Description = description;
                row.Company = company;
                row.Street = street;
                row.Location = location;
                row.ZipCode = zipCode;
                row.Phone = phone;
                row.DeviceTyp = deviceTyp;
                row.FirmwareVersion = firmwareVersion;

                //Validierung der Einfügedaten.
                DataLoggerInfoRowValidation(row);

                //Einfügung laut Parameter.
                row = this.DataLoggerInfoTable.Insert(row);

                return row.ID;
            }
            /// <summary>
            /// Fügt neue Geräteinformationen in die Datenbank ein.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>Primärschlüssel im DataLogger.</returns>
            /// <remarks>
            /// Es wird automatisch der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// Wenn der <paramref name="serialNumber"/>-Parameter, der <paramref name="description"/>-Parameter, 
            /// der <paramref name="company"/>-Parameter, der <paramref name="zipCode"/>-Parameter, der 
            /// <paramref name="location"/>-Parameter, der <paramref name="phone"/>-Parameter, der 
            /// <paramref name="deviceTyp"/>-Parameter oder der <paramref name="firmwareVersion"/>-Parameter null, 
            /// ein leerer String ("") oder nur Leerzeichen enthält.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public uint InsertDataLoggerInfo(DataRow row)
            {
                // The firmware text must be parseable by new Version, for example "1.2.3".
                // Otherwise the Version constructor throws before any insert happens.
                return InsertDataLoggerInfo((string)row[ColumnName_DataLoggerInfo_SerialNumber], (string)row[ColumnName_DataLoggerInfo_Description], (string)row[ColumnName_DataLoggerInfo_Company], (string)row[ColumnName_DataLoggerInfo_Street], (string)row[ColumnName_DataLoggerInfo_ZipCode], (string)row[ColumnName_DataLoggerInfo_Location], (string)row[ColumnName_DataLoggerInfo_Phone], (string)row[ColumnName_DataLoggerInfo_DeviceType], new Version((string)row[ColumnName_DataLoggerInfo_FirmwareVersion]));
            }

            /// <summary>
            /// Ändert die Geräteinformationen in der Datenbank.
            /// </summary>
            /// <param name="dataLoggerInfoID">Primärschlüssel der geänderten Hardware.</param>
            /// <param name="serialNumber">Seriennummer.</param>
            /// <param name="description">Beschreibung.</param>
            /// <param name="company">Firma.</param>
            /// <param name="street">Companystraße.</param>
            /// <param name="zipCode">Postleitzahl.</param>
            /// <param name="location">bzw. Ort.</param>
            /// <param name="phone">Telephonnummer.</param>
            /// <param name="deviceTyp">Bezeichung/Art des Messgerätes (zB.: PDL, HyDatLog V1, HyDatLog V2, usw.).</param>
            /// <param name="firmwareVersion">Firmwareversion des DataLoggers/Device.</param>
            /// <returns>True, wenn der Vorgang erfolgreich war.</returns>
            /// <exception cref="ArgumentException">
            /// Wenn der <paramref name="serialNumber"/>-Parameter, der <paramref name="description"/>-Parameter, 
            /// der <paramref name="company"/>-Parameter, der <paramref name="zipCode"/>-Parameter, der 
            /// <paramref name="location"/>-Parameter, der <paramref name="phone"/>-Parameter, der 
            /// <paramref name="deviceTyp"/>-Parameter oder der <paramref name="firmwareVersion"/>-Parameter null, 
            /// ein leerer String ("") oder nur Leerzeichen enthält.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public bool UpdateDataLoggerInfo(uint dataLoggerInfoID, string serialNumber, string description, string company, string street, string zipCode, string location, string phone, string deviceTyp, Version firmwareVersion)
            {
                IsOpenValidation();

                DataLoggerInfoRow row = new DataLoggerInfoRow();
                row.ID = dataLoggerInfoID;
                row.SerialNumber = serialNumber;
                row.Description = description;
                row.Company = company;
                row.Street = street;
                row.Location = location;
                row.ZipCode = zipCode;
                row.Phone = phone;
                row.DeviceTyp = deviceTyp;
                row.FirmwareVersion = firmwareVersion;

                //Validierung der Einfügedaten.
                DataLoggerInfoRowValidation(row);

                bool result = this.DataLoggerInfoTable.Update(row);

                return result;
            }
            /// <summary>
            /// Ändert die Geräteinformationen in der Datenbank.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>True, wenn der Vorgang erfolgreich war.</returns>
            /// <remarks>
            /// Es wird automatisch der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// Wenn der <paramref name="serialNumber"/>-Parameter, der <paramref name="description"/>-Parameter, 
            /// der <paramref name="company"/>-Parameter, der <paramref name="zipCode"/>-Parameter, der 
            /// <paramref name="location"/>-Parameter, der <paramref name="phone"/>-Parameter, der 
            /// <paramref name="deviceTyp"/>-Parameter oder der <paramref name="firmwareVersion"/>-Parameter null, 
            /// ein leerer String ("") oder nur Leerzeichen enthält.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public bool UpdateDataLoggerInfo(DataRow row)
            {
                // The ID is read from the row, so this updates the entry that the row came from.
                return UpdateDataLoggerInfo((uint)row[ColumnName_DataLoggerInfo_ID], (string)row[ColumnName_DataLoggerInfo_SerialNumber], (string)row[ColumnName_DataLoggerInfo_Description], (string)row[ColumnName_DataLoggerInfo_Company], (string)row[ColumnName_DataLoggerInfo_Street], (string)row[ColumnName_DataLoggerInfo_ZipCode], (string)row[ColumnName_DataLoggerInfo_Location], (string)row[ColumnName_DataLoggerInfo_Phone], (string)row[ColumnName_DataLoggerInfo_DeviceType], new Version((string)row[ColumnName_DataLoggerInfo_FirmwareVersion]));
            }

            /// <summary>
            /// Entfernt ein DataLogger und die dazugehörigen Meßreihen.
            /// </summary>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLogger.</param>
            /// <returns>true, wenn der Vorgang erfolgreich war, false wenn kein solcher Datensatz entfernt wurde.</returns>
            /// <remarks>
            /// wenn eine Datenzeile entfernt wurde wird True zurückgegeben.
            /// </remarks>
            /// <exception cref="InvalidProgramException">
            ///     Der Primärschlüssel war nicht gefunden worden, jedoch konnte das Löschen
            ///     in der Datenbank durchgeführt werden. Dieser Fehler tritt nur auf, wenn
            ///     während der Ausführung diese Routine, die Datenbank von einer weiteren 
            ///     Klasse überarbeitet wird.
            /// </exception>
            public bool RemoveDataLoggerInfo(uint dataLoggerInfoID)
            {
                //Nach DataLoggerInformationIDs gefiltert.
                using (DataTable dtRecords = new DataTable())
                {
                    // The series are removed before the device entry. Measurements go with each
                    // series through the foreign key, as noted in RemoveRecord.
                    FillRecords(dtRecords, dataLoggerInfoID);

                    //Alle Meßreihen des Records entfernen.
                    foreach (DataRow dr in dtRecords.Rows)
                    {
                        //Schlüssel der Meßreihe lesen.
                        uint recId = (uint)dr[ColumnName_Record_ID];

                        //Meßreihe entfernen. 
                        RemoveRecord(recId);
                    }
                }

                //Versionen entfernen.
                bool result = this.DataLoggerInfoTable.Remove(dataLoggerInfoID);
                return result;
            }

            /// <summary>
            /// Gibt die Anzahl des <see cref="DataLoggerInfo"/> Einträge zurück.
            /// </summary>
            /// <returns>Anzahl gefundene Einträge.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public uint GetDataLoggerInfoCount()
            {
                return this.DataLoggerInfoTable.SelectCount();
            }

            /// <summary>
            /// Füllt die gesamte Tabelle mit Geräteinformationen.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <remarks>
            /// <para>
            ///     In diese Überladung werden alle Informationen in die Tabelle eingefügt.
            /// </para>
            /// </remarks>
            /// <exception cref="InvalidOperationException">
            ///     Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public void FillDataLoggerInfo(DataTable dt)
            {
                IsOpenValidation();

                //Columns zum übergebene Table hinzufügen.
                InitDataLoggerInfoColums(dt);

                //Info selektieren.
                IList<DataLoggerInfoRow> list = this.DataLoggerInfoTable.Select();

                foreach (DataLoggerInfoRow info in list)
                {
                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_DataLoggerInfo_ID] = info.ID;
                    // NUL characters are trimmed from both ends of every text field before the
                    // value is put into a column that has a MaxLength.
                    row[ColumnName_DataLoggerInfo_SerialNumber] = info.SerialNumber.Trim('\0');
                    row[ColumnName_DataLoggerInfo_Description] = info.Description.Trim('\0');
                    row[ColumnName_DataLoggerInfo_Company] = info.Company.Trim('\0');
                    row[ColumnName_DataLoggerInfo_Street] = info.Street.Trim('\0');
                    row[ColumnName_DataLoggerInfo_ZipCode] = info.ZipCode.Trim('\0');
                    row[ColumnName_DataLoggerInfo_Location] = info.Location.Trim('\0');
                    row[ColumnName_DataLoggerInfo_Phone] = info.Phone.Trim('\0');
                    row[ColumnName_DataLoggerInfo_DeviceType] = info.DeviceTyp.Trim('\0');
                    row[ColumnName_DataLoggerInfo_FirmwareVersion] = info.FirmwareVersion.ToString();

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }

            /// <summary>
            /// gibt ein DataRow mit den Informationen einer Geräteversion zurück.
            /// </summary>
            /// <param name="id">Primärschlüssel.</param>
            /// <returns>DataRow mit den Geräteinformationen.</returns>
            public DataRow SelectOneDataLoggerInfo(uint id)
            {
                DataRow result = null;

                //Tabelle zur Info selektion.
                DataLoggerInfoRow info = this.DataLoggerInfoTable.SelectOne(id);
                using (DataTable dt = new DataTable())
                {
                    //Columns zum übergebene Table hinzufügen.
                    InitDataLoggerInfoColums(dt);

                    //Zeilen erzeugen.
                    result = dt.NewRow();

                    result[ColumnName_DataLoggerInfo_ID] = info.ID;
                    // Same NUL trimming as in FillDataLoggerInfo.
                    result[ColumnName_DataLoggerInfo_SerialNumber] = info.SerialNumber.Trim('\0');
                    result[ColumnName_DataLoggerInfo_Description] = info.Description.Trim('\0');
                    result[ColumnName_DataLoggerInfo_Company] = info.Company.Trim('\0');
                    result[ColumnName_DataLoggerInfo_Street] = info.Street.Trim('\0');
                    result[ColumnName_DataLoggerInfo_ZipCode] = info.ZipCode.Trim('\0');
                    result[ColumnName_DataLoggerInfo_Location] = info.Location.Trim('\0');
                    result[ColumnName_DataLoggerInfo_Phone] = info.Phone.Trim('\0');
                    result[ColumnName_DataLoggerInfo_DeviceType] = info.DeviceTyp.Trim('\0');
                    result[ColumnName_DataLoggerInfo_FirmwareVersion] = info.FirmwareVersion.ToString();

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(result);
                }
             
                return result;
            }

            /// <summary>
            /// Gibt den Primärschlüssel des DataLoggers anhand der Seriennummer zurück.
            /// </summary>
            ///<param name="serialNumber">Seriennummer.</param>
            /// <returns>Primärschlüssel im DataLogger.</returns>
            /// <remarks>
            ///  <para>Wenn keine solche 
            ///     Hardware Version vorhanden ist oder kein solcher Eintrag gefunden wurde,
            ///     wird einen leeres Array zurückgegeben.</para>
            /// </remarks>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// Wenn die Seriennummer null, ein leerer String ("") oder nur ein Leerzeichen enthält.
            /// </exception>
            public uint[] GetDataLoggerID(string serialNumber)
            {
                return DataLoggerInfoTable.GetDataLoggerID(serialNumber);
            }

            /// <summary>
            /// Gibt den Primärschlüssel vom DataLogger anhand der Seriennummer und der sonstigen Bezeichung zurück.
            /// </summary>
            /// <param name="serialNumber">Seriennummer.</param>
            /// <param name="description">Beschreibung.</param>
            /// <param name="company">Firma.</param>
            /// <param name="street">Strasse.</param>
            /// <param name="zipCode">Postleitzahl.</param>
            /// <param name="location">bzw. Ort.</param>
            /// <param name="phone">Telephonnummer.</param>
            /// <param name="deviceTyp">Bezeichung/Art des Messgerätes (zB.: PDL, HyDatLog V1, HyDatLog V2, usw.).</param>
            /// <param name="firmwareVersion">Firmwareversion des DataLoggers/Device.</param>
            /// <returns>Primärschlüssel im DataLogger.</returns>
            /// <remarks>
            /// Wenn zumindest ein Parameter unzulässig ist, wird einfach null zurückgegeben.
            /// </remarks>
            public uint? GetDataLoggerID(string serialNumber, string description, string company, string street, string zipCode, string location, string phone, string deviceTyp, Version firmwareVersion)
            {
                return DataLoggerInfoTable.GetDataLoggerID(serialNumber, description, company, street, zipCode, location, phone, deviceTyp, firmwareVersion);
            }

            /// <summary>
            /// Gibt den Primärschlüssel des DataLoggers anhand der Seriennummer und des Device-Types zurück.
            /// </summary>
            /// <param name="serialNumber">Seriennummer.</param>
            /// <param name="deviceTyp">Bezeichung/Art des Messgerätes (zB.: PDL, HyDatLog V1, HyDatLog V2, usw.).</param>
            /// <returns>Primärschlüssel im DataLogger.</returns>
            /// <remarks>
            /// Wenn zumindest ein Parameter unzulässig ist, wird einfach null zurückgegeben.
            /// </remarks>
            public uint? GetDataLoggerID(string serialNumber, string deviceTyp)
            {
                return DataLoggerInfoTable.GetDataLoggerID(serialNumber, deviceTyp);
            }

            /// <summary>
            /// Gibt den Primärschlüssel des DataLoggers anhand des <see cref="DataRow"/> zurück.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>Primärschlüssel im DataLogger.</returns>
            /// <remarks>
            /// Es wird automatisch der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            public uint? GetDataLoggerID(DataRow row)
            {
                return GetDataLoggerID((string)row[ColumnName_DataLoggerInfo_SerialNumber], (string)row[ColumnName_DataLoggerInfo_DeviceType]);
            }

            /// <summary>
            /// Gibt einen Wert an ob dieser DataLogger-Datensatz bereits in der Datenbank vorhanden ist.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>True, wenn dieser DataLogger bereits in der Datenbank vorhanden ist.</returns>
            /// <remarks>
            /// Es wird automatsich der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            public bool ExistsDataLoggerInfo(DataRow row)
            {
                return GetDataLoggerID(row).HasValue;
            }
        #endregion

        #region Record
            /// <summary>
            /// Fügt eine neue Meßreihe ein.
            /// </summary>
            /// <param name="recordIDFromDevice">Aufzeichnungsporimärschlüssel.</param>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLogers.</param>
            /// <param name="mesurementName">Bezeichnung der Meßreihe.</param>
            /// <param name="startTime">Startzeit.</param>
            /// <param name="stopTime">Stopzeit.</param>
            /// <param name="interval">Sample Intervall in Sekunden.</param>
            /// <param name="measureInputs">Meßmethoden die bei der Aufnahme verwendet wurden Preasure (%1), Temperature (%10), Pulse (%100).</param>
            /// <param name="totalFlow">Summe des Wasserverbrauch in m³.</param>
            /// <returns>Primärschlüssel der Meßreihe.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public uint InsertRecord(uint recordIDFromDevice, uint dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, uint interval, byte measureInputs, float? totalFlow)
            {
                //Verbindung wird verwendet?
                IsOpenValidation();

                RecordRow row = new RecordRow();
                row.RecordIDFromDevice = recordIDFromDevice;
                row.DataLoggerInfoID = dataLoggerInfoID;
                row.MesurementName = mesurementName;
                // Start and stop times are stored in the TELTAVIODateTime format. The Select and
                // Fill methods convert them back.
                row.StartTime = TELTAVIODateTime.ConvertToTELTAVIODateTime(startTime);
                row.StopTime = TELTAVIODateTime.ConvertToTELTAVIODateTime(stopTime);
                row.Interval = interval;
                // The stored count always starts at 0. The fill methods report the count by
                // querying the measurement table for the device type instead of reading this
                // field.
                row.MesureCount = 0;
                row.MesureInputs = measureInputs;
                row.TotalFlow = totalFlow;

                //Validierung der Einfügedaten.
                RecordRowValidation(row);

                //Einfügung laut Parameter.
                row = this.RecordTable.Insert(row);

                //Record public.
                StoredRecordIDs.Add(row.ID);

                return row.ID;
            }

            /// <summary>
            /// Fügt eine neue Meßreihe ein.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>Primärschlüssel der Meßreihe.</returns>
            /// <remarks>
            /// Es wird automatisch der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public uint InsertRecord(DataRow row)
            {
                float? flow;

                // A DBNull TotalFlow is passed on as null, and any other value must be a boxed
                // float for the cast.
                if (row[ColumnName_Record_TotalFlow] is DBNull)
                {
                    flow = null;
                }
                else
                {
                    flow = (float)row[ColumnName_Record_TotalFlow];
                }

                return InsertRecord((uint)row[ColumnName_Record_RecIDFromDevice], (uint)row[ColumnName_Record_DataLoggerInfoID], (string)row[ColumnName_Record_MesurementName], (DateTime)row[ColumnName_Record_StartTime], (DateTime)row[ColumnName_Record_StopTime], (uint)row[ColumnName_Record_Interval], (byte)row[ColumnName_Record_MeasureInputs], flow);
            }

            /// <summary>
            /// Gibt den Primärschlüssel der Meßreihe zurück.
            /// </summary>
            /// <param name="dataLoggerInfoId">Die ID des Messgerätes woher die Meßreihe stammt.</param>
            /// <param name="measurementName">Der Messungsname.</param>
            /// <param name="startTime">Startzeit.</param>
            /// <param name="stopTime">Stopzeit.</param>
            /// <returns>Primärschlüssel der Meßreihe.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Meßreihe nicht vorhanden ist. 
            /// </exception>
            /// <remarks>
            /// Wenn der Datensatz nicht gefunden wurde, wird null zurückgegeben.
            /// </remarks>
            public uint? GetRecordID(uint dataLoggerInfoId, string measurementName, DateTime startTime, DateTime stopTime)
            {
                return this.RecordTable.GetRecordID(dataLoggerInfoId, measurementName, startTime, stopTime);
            }

            /// <summary>
            /// Gibt den Primärschlüssel der Meßreihe zurück.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>Primärschlüssel der Meßreihe.</returns>
            /// <remarks>
            /// Es wird automatsich der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            public uint? GetRecordID(DataRow row)
            {
                return GetRecordID((uint)row[ColumnName_Record_DataLoggerInfoID], (string)row[ColumnName_Record_MesurementName], (DateTime)row[ColumnName_Record_StartTime], (DateTime)row[ColumnName_Record_StopTime]);
            }

            /// <summary>
            /// Gibt die Anzahl der Meßreihen.
            /// </summary>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLoggers anhand dessen Records abgefragt werden.</param>
            /// <returns>Anzahl Meßreihen.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public uint GetRecordCount(uint dataLoggerInfoID)
            {
                return this.RecordTable.SelectCount(dataLoggerInfoID);
            }
             
            /// <summary>
            /// Gibt einen einzelnen Record zurück.
            /// </summary>
            /// <param name="id">Primärschlüssel der Meßreihe.</param>
            /// <returns>
            /// DataRow die gefunden wurde, wenn <paramref name="id"/>kein 
            /// gültiger Primärschlüssel ist, wird null zurückgegeben.
            /// </returns>
            public DataRow SelectOneRecord(uint id)
            {
                DataRow row = null;

                //RecordRow der Datenbank holen.
                RecordRow recRow = this.RecordTable.SelectOneRecord(id);
                if (recRow == null)
                {
                    return null;
                }
                using (DataTable dt = new DataTable())
                {
                    //Spalteninformation in die Tabelle eintragen.
                    InitRecordColums(dt);

                    //zusätzliche Informationen zum Host holen.
                    DataRow infoRow = SelectOneDataLoggerInfo(recRow.DataLoggerInfoID);

                    //Zeilen erzeugen.
                    row = dt.NewRow();

                    row[ColumnName_Record_ID] = recRow.ID;
                    row[ColumnName_Record_RecIDFromDevice] = recRow.RecordIDFromDevice;
                    row[ColumnName_Record_DataLoggerInfoID] = recRow.DataLoggerInfoID;
                    // NUL characters are trimmed from the name before it goes into the column,
                    // which is limited to 50 characters.
                    row[ColumnName_Record_MesurementName] = recRow.MesurementName.Trim('\0');
                    row[ColumnName_Record_StartTime] = TELTAVIODateTime.ConvertToDateTime(recRow.StartTime);
                    row[ColumnName_Record_StopTime] = TELTAVIODateTime.ConvertToDateTime(recRow.StopTime);
                    row[ColumnName_Record_Interval] = recRow.Interval;
                    // This first sets the PreDatLog count. The device-type branch below replaces
                    // it with the HyDatLog count for "HyDatLog" loggers, and for any other type
                    // the PreDatLog count stays.
                    row[ColumnName_Record_MeasureCount] = GetPreMeasureCount(recRow.ID);
                    row[ColumnName_Record_MeasureInputs] = recRow.MesureInputs;

                    //Abhängig vom DeviceTyp.
                    if (string.Compare((string)infoRow[ColumnName_DataLoggerInfo_DeviceType], "PDL", true) == 0)
                    {
                        //PreDatLog.
                        row[ColumnName_Record_MeasureCount] = GetPreMeasureCount(recRow.ID);
                    }
                    else if (string.Compare((string)infoRow[ColumnName_DataLoggerInfo_DeviceType], "HyDatLog", true) == 0)
                    {
                        //HyDatLog.
                        row[ColumnName_Record_MeasureCount] = GetHyMeasureCount(recRow.ID);
                    }

                    // A null TotalFlow is written as DBNull because the column allows nulls.
                    if (recRow.TotalFlow.HasValue)
                    {
                        row[ColumnName_Record_TotalFlow] = recRow.TotalFlow.Value;
                    }
                    else
                    {
                        row[ColumnName_Record_TotalFlow] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
                return row;
            }
            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle <see cref="Record"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLoggers anhand dessen Records abgefragt werden.</param>
            /// <exception cref="InvalidOperationException">
            ///     Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public void FillRecords(DataTable dt, uint dataLoggerInfoID)
            {
                FillRecords(dt, dataLoggerInfoID, true);
            }

            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle <see cref="Record"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLoggers anhand dessen Records abgefragt werden.</param>
            /// <param name="initTable">Gibt den an ob bzw. legt fest ob die Tabelle initialisiert werden soll.</param>
            public void FillRecords(DataTable dt, uint dataLoggerInfoID, bool initTable)
            {
                IsOpenValidation();

                // With initTable set to false, the caller must supply a table that already has the
                // Record columns, and rows are appended to it.
                if (initTable)
                {
                    //Spalteninformation in die Tabelle eintragen.
                    InitRecordColums(dt);
                }

                //Nach DataLoggerInformationIDs gefiltert.
                IList<RecordRow> dtRecords = this.RecordTable.Select(dataLoggerInfoID);

                foreach (RecordRow recRow in dtRecords)
                {
                    //zusätzliche Informationen zum Host holen.
                    DataRow infoRow = SelectOneDataLoggerInfo(recRow.DataLoggerInfoID);

                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Record_ID] = recRow.ID;
                    row[ColumnName_Record_RecIDFromDevice] = recRow.RecordIDFromDevice;
                    row[ColumnName_Record_DataLoggerInfoID] = recRow.DataLoggerInfoID;
                    row[ColumnName_Record_MesurementName] = recRow.MesurementName.Trim('\0');
                    row[ColumnName_Record_StartTime] = TELTAVIODateTime.ConvertToDateTime(recRow.StartTime);
                    row[ColumnName_Record_StopTime] = TELTAVIODateTime.ConvertToDateTime(recRow.StopTime);
                    row[ColumnName_Record_Interval] = recRow.Interval;
                    row[ColumnName_Record_MeasureCount] = GetPreMeasureCount(recRow.ID);
                    row[ColumnName_Record_MeasureInputs] = recRow.MesureInputs;

                    //Abhängig vom DeviceTyp.
                    if (string.Compare((string)infoRow[ColumnName_DataLoggerInfo_DeviceType], "PDL", true) == 0)
                    {
                        //PreDatLog.
                        row[ColumnName_Record_MeasureCount] = GetPreMeasureCount(recRow.ID);
                    }
                    else if (string.Compare((string)infoRow[ColumnName_DataLoggerInfo_DeviceType], "HyDatLog", true) == 0)
                    {
                        //HyDatLog.
                        row[ColumnName_Record_MeasureCount] = GetHyMeasureCount(recRow.ID);
                    }
                    
                    if (recRow.TotalFlow.HasValue)
                    {
                        row[ColumnName_Record_TotalFlow] = recRow.TotalFlow.Value;
                    }
                    else
                    {
                        row[ColumnName_Record_TotalFlow] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }

            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle <see cref="Record"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLoggers anhand dessen Records abgefragt werden.</param>
            /// <param name="offset">Ab welchem Datensatz Daten gesucht werden.</param>
            /// <param name="maxCount">Anzahl der Datensätze die zurückgegeben werden.</param>
            /// <exception cref="InvalidOperationException">
            ///     Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            ///     Wenn <paramref name="maxCount"/> 0 enthält.
            /// </exception>
            public void FillRecords(DataTable dt, uint dataLoggerInfoID, uint offset, uint maxCount)
            {
                IsOpenValidation();

                //Spalteninformation in die Tabelle eintragen.
                InitRecordColums(dt);

                //Nach DataLoggerInformationIDs gefiltert.
                IList<RecordRow> dtRecords = this.RecordTable.Select(dataLoggerInfoID, offset, maxCount);

                foreach (RecordRow recRow in dtRecords)
                {
                    //zusätzliche Informationen zum Host holen.
                    DataRow infoRow = SelectOneDataLoggerInfo(recRow.DataLoggerInfoID);

                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Record_ID] = recRow.ID;
                    row[ColumnName_Record_RecIDFromDevice] = recRow.RecordIDFromDevice;
                    row[ColumnName_Record_DataLoggerInfoID] = recRow.DataLoggerInfoID;
                    row[ColumnName_Record_MesurementName] = recRow.MesurementName.Trim('\0');
                    row[ColumnName_Record_StartTime] = TELTAVIODateTime.ConvertToDateTime(recRow.StartTime);
                    row[ColumnName_Record_StopTime] = TELTAVIODateTime.ConvertToDateTime(recRow.StopTime);
                    row[ColumnName_Record_Interval] = recRow.Interval;
                    // Same default as in SelectOneRecord: the PreDatLog count stays unless the
                    // device type is "HyDatLog".
                    row[ColumnName_Record_MeasureCount] = GetPreMeasureCount(recRow.ID);
                    row[ColumnName_Record_MeasureInputs] = recRow.MesureInputs;
                    
                    //Abhängig vom DeviceTyp.
                    if (string.Compare((string)infoRow[ColumnName_DataLoggerInfo_DeviceType], "PDL", true) == 0)
                    {
                        //PreDatLog.
                        row[ColumnName_Record_MeasureCount] = GetPreMeasureCount(recRow.ID);
                    }
                    else if (string.Compare((string)infoRow[ColumnName_DataLoggerInfo_DeviceType], "HyDatLog", true) == 0)
                    {
                        //HyDatLog.
                        row[ColumnName_Record_MeasureCount] = GetHyMeasureCount(recRow.ID);
                    }

                    if (recRow.TotalFlow.HasValue)
                    {
                        row[ColumnName_Record_TotalFlow] = recRow.TotalFlow.Value;
                    }
                    else
                    {
                        row[ColumnName_Record_TotalFlow] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }

            /// <summary>
            /// Ändert einen Eintrag in der Tabelle <see cref="Record"/>.
            /// </summary>
            /// <param name="recordID">Primärschlüssel der Meßreihe.</param>
            /// <param name="recordIDFromDevice">Aufzeichnungsporimärschlüssel.</param>
            /// <param name="dataLoggerInfoID">Primärschlüssel des DataLogers.</param>
            /// <param name="mesurementName">Bezeichnung der Meßreihe.</param>
            /// <param name="startTime">Startzeit.</param>
            /// <param name="stopTime">Stopzeit.</param>
            /// <param name="interval">Sample Intervall in Sekunden.</param>
            /// <param name="measureInputs">Meßmethoden die bei der Aufnahme verwendet wurden Preasure (%1), Temperature (%10), Pulse (%100).</param>
            /// <param name="totalFlow">Summe des Wasserverbrauch in m³.</param>
            /// <returns>True, wenn der Vorgang erfolgreich war.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public bool UpdateRecord(uint recordID, uint recordIDFromDevice, uint dataLoggerInfoID, string mesurementName, DateTime startTime, DateTime stopTime, uint interval, byte measureInputs, float? totalFlow)
            {
                RecordRow row = new RecordRow();

                //Verbindung wird verwendet?
                IsOpenValidation();

                row.ID = recordID;
                row.RecordIDFromDevice = recordIDFromDevice;
                row.DataLoggerInfoID = dataLoggerInfoID;
                row.MesurementName = mesurementName;
                row.StartTime = TELTAVIODateTime.ConvertToTELTAVIODateTime(startTime);
                row.StopTime = TELTAVIODateTime.ConvertToTELTAVIODateTime(stopTime);
                row.Interval = interval;
                row.MesureInputs = measureInputs;
                row.TotalFlow = totalFlow;

                //Validierung der Einfügedaten.
                RecordRowValidation(row);

                bool result = RecordTable.Update(row);
                // The ID is cached only when the update actually changed a row.
                if (result)
                {
                    //publizieren.
                    StoredRecordIDs.Add(row.ID);
                }

                return result;
            }

            /// <summary>
            /// Ändert einen Eintrag in der Tabelle <see cref="Record"/>.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <remarks>
            /// Es wird automatisch der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <returns>True, wenn der Vorgang erfolgreich war.</returns>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            public bool UpdateRecord(DataRow row)
            {
                float? flow;

                // A DBNull TotalFlow becomes null; otherwise the value must be a boxed float.
                if (row[ColumnName_Record_TotalFlow] is DBNull)
                {
                    flow = null;
                }
                else
                {
                    flow = (float)row[ColumnName_Record_TotalFlow];
                }

                return UpdateRecord((uint)row[ColumnName_Record_ID], (uint)row[ColumnName_Record_RecIDFromDevice], (uint)row[ColumnName_Record_DataLoggerInfoID], (string)row[ColumnName_Record_MesurementName], (DateTime)row[ColumnName_Record_StartTime], (DateTime)row[ColumnName_Record_StopTime], (uint)row[ColumnName_Record_Interval], (byte)row[ColumnName_Record_MeasureInputs], flow);
            }

            /// <summary>
            /// Löscht eine Meßreihe aus der Datenbank.
            /// </summary>
            /// <param name="recordID">Primärschlüssel der Meßreihe.</param>
            /// <returns>True, wenn der Vorgang erfolgreich war.</returns>
            /// <remarks>
            /// Wird kein Datensatz entfernt wird False zurückgegeben.
            /// </remarks>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public bool RemoveRecord(uint recordID)
            {
                //Messungen löschen.
                //Wird über Fremdschlüssel zwischen PreMeasurement  und Record gemacht.


                return RecordTable.Remove(recordID);
            }       
        #endregion

        #region PreDatLog-Measurements 
            /// <summary>
            /// Fügt eine neue PreDatLog Messung ein.
            /// </summary>
            /// <param name="recordID">Primärschlüssel der Meßreihe die dieser Messung angehört.</param>
            /// <param name="number">Messungsnummer in der Meßreihe.</param>
            /// <param name="stamp">Zeitpunkt der Messung.</param>
            /// <param name="preasure">Woltmann Druck oder null.</param>
            /// <param name="temperature">Temperatur oder null.</param>
            /// <param name="pulse">Anzahl der Pulse oder null.</param>
            /// <returns>Primärschlüssel der Messung.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn der Datensatz referenziert in <paramref name="recordID"/> nicht gefunden wurde.
            /// </exception>
            public uint InsertPreDatLogMeasurement(uint recordID, uint number, DateTime stamp, float? preasure, float? temperature, uint? pulse)
            {
                IsOpenValidation();

                // The series must exist before a measurement is written. A missing ID throws
                // before the insert.
                RecordExisValidation(recordID);

                PreDatLogMesurementRow row = new PreDatLogMesurementRow();
                row.RecordID = recordID;
                row.Number = number;
                // The timestamp is converted to the stored format. The fill methods convert it
                // back with TELTAVIODateTime.ConvertToDateTime.
                row.Stamp = TELTAVIODateTime.ConvertToTELTAVIODateTime(stamp);
                row.Preasure = preasure;
                row.Temperature = temperature;
                row.Pulse = pulse;

                //Einfügung laut Parameter.
                row = this.PreDatLogMesurementTable.Insert(row);

                return row.ID;
            }
            
            /// <summary>
            /// Fügt eine neue PreDatLog Messung ein.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>Primärschlüssel der Messung.</returns>
            /// <remarks>
            /// Es wird automatisch der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn der Datensatz referenziert in <paramref name="row"/> nicht gefunden wurde.
            /// </exception>
            public uint InsertPreDatLogMeasurement(DataRow row)
            {
                float? preasure = null;
                float? temperature = null;
                uint? pulse = null;

                //preasure.
                if (!(row[ColumnName_Measure_Preasure] is DBNull))
                {
                    preasure = (float)row[ColumnName_Measure_Preasure];
                }

                //temperature.
                if (!(row[ColumnName_Measure_Temperature] is DBNull))
                {
                    temperature = (float)row[ColumnName_Measure_Temperature];
                }

                //pulse.
                if (!(row[ColumnName_Measure_Pulse] is DBNull))
                {
                    pulse = (uint)row[ColumnName_Measure_Pulse];
                }

                return InsertPreDatLogMeasurement((uint)row[ColumnName_Measure_RecordID], (uint)row[ColumnName_Measure_Number], (DateTime)row[ColumnName_Measure_Stamp], preasure, temperature, pulse);
            }

            /// <summary>
            /// Gibt die Anzahl der Messungen eines Datensatzes zurück.
            /// </summary>
            /// <param name="recordID">Primärschlüssel der Meßreihe</param>
            /// <returns>Anzahl gefundene Messungen.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public uint GetPreMeasureCount(uint recordID)
            {
                  return this.PreDatLogMesurementTable.SelectCount(recordID);
            }

            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle  <see cref="PreDatLogMesurement"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public void FillPreDatLogMeasurements(DataTable dt, uint recordID)
            {
                FillPreDatLogMeasurements(dt, recordID, true);
            }
            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle  <see cref="PreDatLogMesurement"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <param name="initTable">Gibt den an ob bzw. legt fest ob die Tabelle initialisiert werden soll.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public void FillPreDatLogMeasurements(DataTable dt, uint recordID, bool initTable)
            {
                IsOpenValidation();

                // With initTable set to false, rows are appended to a table that already has the
                // PreDatLog columns.
                if (initTable)
                {
                    //Spalteninformation in die Tabelle eintragen.
                    InitPreDatLogMeasurementsColums(dt);
                }

                //Nach DataLoggerInformationIDs gefiltert.
                IList<PreDatLogMesurementRow> dtResult = this.PreDatLogMesurementTable.Select(recordID);

                foreach (PreDatLogMesurementRow result in dtResult)
                {
                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Measure_ID] = result.ID;
                    row[ColumnName_Measure_RecordID] = result.RecordID;
                    row[ColumnName_Measure_Number] = result.Number;
                    row[ColumnName_Measure_Stamp] = TELTAVIODateTime.ConvertToDateTime(result.Stamp);

                    //preasure.
                    if (result.Preasure.HasValue)
                    {
                        row[ColumnName_Measure_Preasure] = result.Preasure;
                    }
                    else
                    {
                        row[ColumnName_Measure_Preasure] = DBNull.Value;
                    }

                    //temperature.
                    if (result.Temperature.HasValue)
                    {
                        row[ColumnName_Measure_Temperature] = result.Temperature;
                    }
                    else
                    {
                        row[ColumnName_Measure_Temperature] = DBNull.Value;
                    }

                    //pulse.
                    if (result.Pulse.HasValue)
                    {
                        row[ColumnName_Measure_Pulse] = result.Pulse;
                    }
                    else
                    {
                        row[ColumnName_Measure_Pulse] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }
            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle  <see cref="PreDatLogMesurement"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <param name="offset">Ab welchem Datensatz Daten gesucht werden.</param>
            /// <param name="maxCount">Anzahl der Datensätze die zurückgegeben werden.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            ///     Wenn <paramref name="maxCount"/> 0 enthält.
            /// </exception>
            public void FillPreDatLogMeasurements(DataTable dt, uint recordID, uint offset, uint maxCount)
            {
                IsOpenValidation();

                //Spalteninformation in die Tabelle eintragen.
                InitPreDatLogMeasurementsColums(dt);

                //Nach DataLoggerInformationIDs gefiltert.
                IList<PreDatLogMesurementRow> dtResult = this.PreDatLogMesurementTable.Select(recordID, offset, maxCount);

                foreach (PreDatLogMesurementRow result in dtResult)
                {
                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Measure_ID] = result.ID;
                    row[ColumnName_Measure_RecordID] = result.RecordID;
                    row[ColumnName_Measure_Number] = result.Number;
                    row[ColumnName_Measure_Stamp] = TELTAVIODateTime.ConvertToDateTime(result.Stamp);

                    //preasure.
                    if (result.Preasure.HasValue)
                    {
                        row[ColumnName_Measure_Preasure] = result.Preasure;
                    }
                    else
                    {
                        row[ColumnName_Measure_Preasure] = DBNull.Value;
                    }

                    //temperature.
                    if (result.Temperature.HasValue)
                    {
                        row[ColumnName_Measure_Temperature] = result.Temperature;
                    }
                    else
                    {
                        row[ColumnName_Measure_Temperature] = DBNull.Value;
                    }

                    //pulse.
                    if (result.Pulse.HasValue)
                    {
                        row[ColumnName_Measure_Pulse] = result.Pulse;
                    }
                    else
                    {
                        row[ColumnName_Measure_Pulse] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }

            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle <see cref="PreDatLogMesurement"/> zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <param name="startTime">Messungen ab diese Zeit.</param>
            /// <param name="stopTime">Messungen bis diese Zeit.</param>
            /// <param name="interval">Speicherintervall des Records.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// Wenn <paramref name="startTime"/> größer oder gleich <paramref name="stopTime"/> ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            ///     Wenn <paramref name="interval"/> 0 enthält.
            /// </exception>
            public void FillPreDatLogMeasurements(DataTable dt, uint recordID, DateTime startTime, DateTime stopTime, uint interval)
            {
                IsOpenValidation();

                //Spalteninformation in die Tabelle eintragen.
                InitPreDatLogMeasurementsColums(dt);

                //RecordID in den Datumgrenzen.
                IList<PreDatLogMesurementRow> dtResult;

                //Intervall Verändert?
                DataRow selRow = SelectOneRecord(recordID);

                //Gefiltert.
                dtResult = this.PreDatLogMesurementTable.Select(recordID, startTime, stopTime, (uint)selRow[ColumnName_Record_Interval], interval);

                foreach (PreDatLogMesurementRow result in dtResult)
                {
                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Measure_ID] = result.ID;
                    row[ColumnName_Measure_RecordID] = result.RecordID;
                    row[ColumnName_Measure_Number] = result.Number;
                    row[ColumnName_Measure_Stamp] = TELTAVIODateTime.ConvertToDateTime(result.Stamp);

                    //preasure.
                    if (result.Preasure.HasValue)
                    {
                        row[ColumnName_Measure_Preasure] = result.Preasure;
                    }
                    else
                    {
                        row[ColumnName_Measure_Preasure] = DBNull.Value;
                    }

                    //temperature.
                    if (result.Temperature.HasValue)
                    {
                        row[ColumnName_Measure_Temperature] = result.Temperature;
                    }
                    else
                    {
                        row[ColumnName_Measure_Temperature] = DBNull.Value;
                    }

                    //pulse.
                    if (result.Pulse.HasValue)
                    {
                        row[ColumnName_Measure_Pulse] = result.Pulse;
                    }
                    else
                    {
                        row[ColumnName_Measure_Pulse] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }
        #endregion

        #region HyDatLog-Measurements 
            /// <summary>
            /// Fügt eine neue HyDatLog Messung ein.
            /// </summary>
            /// <param name="recordID">Primärschlüssel der Meßreihe die dieser Messung angehört.</param>
            /// <param name="number">Messungsnummer in der Meßreihe.</param>
            /// <param name="stamp">Zeitpunkt der Messung.</param>
            /// <param name="preasure">Woltmann Druck oder null.</param>
            /// <param name="flow">Wasserfluss in Liter/min.</param>
            /// <returns>Primärschlüssel der Messung.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn der Datensatz referenziert in <paramref name="recordID"/> nicht gefunden wurde.
            /// </exception>
            public uint InsertHyDatLogMeasurement(uint recordID, uint number, DateTime stamp, float? preasure, float? flow)
            {
                IsOpenValidation();

                // The series must exist before the insert; a missing ID throws.
                RecordExisValidation(recordID);

                HyDatLogMesurementRow row = new HyDatLogMesurementRow();
                row.RecordID = recordID;
                row.Number = number;
                row.Stamp = TELTAVIODateTime.ConvertToTELTAVIODateTime(stamp);
                row.Preasure = preasure;
                row.Flow = flow;

                //Einfügung laut Parameter.
                row = this.HyDatLogMesurementTable.Insert(row);

                return row.ID;
            }

            /// <summary>
            /// Fügt eine neue HyDatLog Messung ein.
            /// </summary>
            /// <param name="row">DataRow die als Vorlage verwendet werden soll.</param>
            /// <returns>Primärschlüssel der Messung.</returns>
            /// <remarks>
            /// Es wird automatisch der Parameter vom gleichnamigen Typ übergeben.
            /// </remarks>
            /// <exception cref="KeyNotFoundException">
            /// Wenn eine Spalte nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidCastException">
            ///  Wenn der Cast des Wertes in dem entsprechendem Typ nicht möglich ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn der Datensatz referenziert in <paramref name="row"/> nicht gefunden wurde.
            /// </exception>
            public uint InsertHyDatLogMeasurement(DataRow row)
            {
                float? preasure = null;
                float? flow = null;

                //preasure.
                if (!(row[ColumnName_Measure_Preasure] is DBNull))
                {
                    preasure = (float)row[ColumnName_Measure_Preasure];
                }

                //flow!
                if (!(row[ColumnName_Measure_Flow] is DBNull))
                {
                    flow = (float)row[ColumnName_Measure_Flow];
                }

                return InsertHyDatLogMeasurement((uint)row[ColumnName_Measure_RecordID], (uint)row[ColumnName_Measure_Number], (DateTime)row[ColumnName_Measure_Stamp], preasure, flow);
            }

            /// <summary>
            /// Gibt die Anzahl der Messungen eines Datensatzes zurück.
            /// </summary>
            /// <param name="recordID">Primärschlüssel der Meßreihe</param>
            /// <returns>Anzahl gefundene Messungen von einer Meßreihe.</returns>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public uint GetHyMeasureCount(uint recordID)
            {
                  return this.HyDatLogMesurementTable.SelectCount(recordID);
            }

            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle  <see cref="HyDatLogMesurement"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public void FillHyDatLogMeasurements(DataTable dt, uint recordID)
            {
                FillHyDatLogMeasurements(dt, recordID, true);
            }
            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle <see cref="HyDatLogMesurement"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <param name="initTable">Gibt den an ob bzw. legt fest ob die Tabelle initialisiert werden soll.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            public void FillHyDatLogMeasurements(DataTable dt, uint recordID, bool initTable)
            {
                IsOpenValidation();

                // With initTable set to false, rows are appended to a table that already has the
                // HyDatLog columns.
                if (initTable)
                {
                    //Spalteninformation in die Tabelle eintragen.
                    InitHyDatLogMeasurementsColums(dt);
                }

                //Nach DataLoggerInformationIDs gefiltert.
                IList<HyDatLogMesurementRow> dtResult = this.HyDatLogMesurementTable.Select(recordID);

                foreach (HyDatLogMesurementRow result in dtResult)
                {
                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Measure_ID] = result.ID;
                    row[ColumnName_Measure_RecordID] = result.RecordID;
                    row[ColumnName_Measure_Number] = result.Number;
                    row[ColumnName_Measure_Stamp] = TELTAVIODateTime.ConvertToDateTime(result.Stamp);

                    //preasure.
                    if (result.Preasure.HasValue)
                    {
                        row[ColumnName_Measure_Preasure] = result.Preasure;
                    }
                    else
                    {
                        row[ColumnName_Measure_Preasure] = DBNull.Value;
                    }

                    //flow.
                    if (result.Flow.HasValue)
                    {
                        row[ColumnName_Measure_Flow] = result.Flow;
                    }
                    else
                    {
                        row[ColumnName_Measure_Flow] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }
            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle  <see cref="HyDatLogMesurement"/> zurück zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <param name="offset">Ab welchem Datensatz Daten gesucht werden.</param>
            /// <param name="maxCount">Anzahl der Datensätze die zurückgegeben werden.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            ///     Wenn <paramref name="maxCount"/> 0 enthält.
            /// </exception>
            public void FillHyDatLogMeasurements(DataTable dt, uint recordID, uint offset, uint maxCount)
            {
                IsOpenValidation();

                //Spalteninformation in die Tabelle eintragen.
                InitHyDatLogMeasurementsColums(dt);

                //Nach DataLoggerInformationIDs gefiltert.
                IList<HyDatLogMesurementRow> dtResult = this.HyDatLogMesurementTable.Select(recordID, offset, maxCount);

                foreach (HyDatLogMesurementRow result in dtResult)
                {
                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Measure_ID] = result.ID;
                    row[ColumnName_Measure_RecordID] = result.RecordID;
                    row[ColumnName_Measure_Number] = result.Number;
                    row[ColumnName_Measure_Stamp] = TELTAVIODateTime.ConvertToDateTime(result.Stamp);

                    //preasure.
                    if (result.Preasure.HasValue)
                    {
                        row[ColumnName_Measure_Preasure] = result.Preasure;
                    }
                    else
                    {
                        row[ColumnName_Measure_Preasure] = DBNull.Value;
                    }

                    //flow.
                    if (result.Flow.HasValue)
                    {
                        row[ColumnName_Measure_Flow] = result.Flow;
                    }
                    else
                    {
                        row[ColumnName_Measure_Flow] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }
            }
            /// <summary>
            /// Gibt die gesuchte untermenge der Tabelle <see cref="HyDatLogMesurement"/> zurück.
            /// </summary>
            /// <param name="dt">Tabelle die gefüllt werden soll.</param>
            /// <param name="recordID">Primärschlüssel des Datensatzes der abgefragt werden soll.</param>
            /// <param name="startTime">Messungen ab diese Zeit.</param>
            /// <param name="stopTime">Messungen bis diese Zeit.</param>
            /// <param name="interval">Speicherintervall des Records.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// Wenn <paramref name="startTime"/> größer oder gleich <paramref name="stopTime"/> ist.
            /// </exception>
            /// <exception cref="ArgumentOutOfRangeException">
            ///     Wenn <paramref name="interval"/> 0 enthält.
            /// </exception>
            public void FillHyDatLogMeasurements(DataTable dt, uint recordID, DateTime startTime, DateTime stopTime, uint interval)
            {               
                IsOpenValidation();

                //Spalteninformation in die Tabelle eintragen.
                InitHyDatLogMeasurementsColums(dt);

                //RecordID in den Datumgrenzen.
                IList<HyDatLogMesurementRow> dtResult;

                //Intervall Verändert?
                DataRow selRow = SelectOneRecord(recordID);

                //Gefiltert.
                dtResult = this.HyDatLogMesurementTable.Select(recordID, startTime, stopTime, (uint)selRow[ColumnName_Record_Interval], interval);

                foreach (HyDatLogMesurementRow result in dtResult)
                {
                    //Zeilen erzeugen.
                    DataRow row = dt.NewRow();

                    row[ColumnName_Measure_ID] = result.ID;
                    row[ColumnName_Measure_RecordID] = result.RecordID;
                    row[ColumnName_Measure_Number] = result.Number;
                    row[ColumnName_Measure_Stamp] = TELTAVIODateTime.ConvertToDateTime(result.Stamp);                    

                    //preasure.
                    if (result.Preasure.HasValue)
                    {
                        row[ColumnName_Measure_Preasure] = result.Preasure;
                    }
                    else
                    {
                        row[ColumnName_Measure_Preasure] = DBNull.Value;
                    }

                    //flow.
                    if (result.Flow.HasValue)
                    {
                        row[ColumnName_Measure_Flow] = result.Flow;
                    }
                    else
                    {
                        row[ColumnName_Measure_Flow] = DBNull.Value;
                    }

                    //Hinzufügen der Datenzeile.
                    dt.Rows.Add(row);
                }

            }
        #endregion

        #region Backup/Restore
            /// <summary>
            /// Gibt bzw. legt die anzahl der Datenbanksicherheitspunkte fest.
            /// </summary>
            public uint SecurityPointCount
            {
                get { return this.securityPointCount; }
                set { this.securityPointCount = value; }
            }

            /// <summary>
            /// Gibt den nächst gültigen Sicherheitspunkt zurück.
            /// </summary>
            /// <returns>Sicherheitspunkt-Datei.</returns>
            private string GetNextSecurityPointFilename()
            {
                //Zielverzeichnis festlegen.
                string backDir = Path.Combine(Source, "Bakeup");

                DateTime now = System.DateTime.Now;
                string result;

                // The counter starts at 2 because suffix "-1" is already tried before the loop.
                int i = 2;

                //Wenn der Backup-Ordner nicht vorhanden ist,
                //wird ein neuer erstellt.
                if (!Directory.Exists(backDir))
                {
                    // The backup folder is created on demand inside Source.
                    Directory.CreateDirectory(backDir);
                }

                // The first candidate of the day is "SP-" + yyyyMMdd + "-1.zip". If that exists,
                // the loop tries "-2", then "-3", and so on until a free name is found. Local time
                // sets the date part.
                result = Path.Combine(backDir, SecurityPointNamePrefix + now.ToString("yyyyMMdd")) + "-1.zip";

                while (File.Exists(result))
                {
                    result = Path.Combine(backDir, SecurityPointNamePrefix + now.ToString("yyyyMMdd") + "-" + i + ".zip");
                    i++;
                }
                return result;
            }
            /// <summary>
            /// Gibt den nächst gültigen Wiederherstellungspunkt zurück.
            /// </summary>
            /// <returns>Wiederherstellungspunkt-Datei.</returns>
            private string GetNextRestorePointFilename()
            {
                //Zielverzeichnis festlegen.
                string backDir = Path.Combine(Source, "Bakeup");

                DateTime now = System.DateTime.Now;
                string result;

                int i = 2;

                //Wenn der Backup-Ordner nicht vorhanden ist,
                //wird ein neuer erstellt.
                if (!Directory.Exists(backDir))
                {
                    Directory.CreateDirectory(backDir);
                }

                // Same scheme as security points, but with the "RP-" prefix, so GetRestorePoints
                // and GetSecurityPoints never match each other's files.
                result = Path.Combine(backDir, ResoreSecurityPointNamePrefix + now.ToString("yyyyMMdd")) + "-1.zip";

                while (File.Exists(result))
                {
                    result = Path.Combine(backDir, ResoreSecurityPointNamePrefix + now.ToString("yyyyMMdd") + "-" + i + ".zip");
                    i++;
                }
                return result;
            }

            /// <summary>
            /// Erstellt ein Datenbanksicherheitspunkt im ZIP-Format (enthält alle aktuellen Datenbanktabellen).
            /// </summary>
            ///<exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            ///<exception cref="InvalidOperationException">
            /// Wenn es Probleme beim Erstellen des Backups gab.
            /// </exception>
            public void CreateSecurityPoint()
            {
                CreateSecurityPoint(GetNextSecurityPointFilename());
                // Pruning runs even when SecurityPointCount is 0. In that case no new file is
                // written, but the loop deletes every existing "SP-*.zip" file.
                CheckSecurityPointCount();
            }

            /// <summary>
            /// Erstellt ein Datenbanksicherheitspunkt im ZIP-Format (enthält alle aktuellen Datenbanktabellen).
            /// </summary>
            /// <param name="targetFilename">Pfad zum Sicherheitspunkt der erstellt werden soll.</param>
            ///<exception cref="InvalidOperationException">
            /// Wenn die Verbindung nicht geöffnet ist.
            /// </exception>
            ///<exception cref="InvalidOperationException">
            /// Wenn es Probleme beim Erstellen des Backups gab.
            /// </exception>
            private void CreateSecurityPoint(string targetFilename)
            {
                //Kein Backup zwischenspeichern.
                if (SecurityPointCount == 0)
                {
                    //Keine Forderung.
                    return;
                }

                // FileMode.CreateNew throws if the target file already exists. The name from
                // GetNextSecurityPointFilename or GetNextRestorePointFilename is always one that
                // did not exist when it was chosen, which is what keeps this open from failing.
                using (Package zip = Package.Open(targetFilename, FileMode.CreateNew,FileAccess.ReadWrite))
                {
                    //In die Packe einfügen.
                    Uri dlireturi = new Uri("/" + Path.GetFileName(DataLoggerInfoTable.Source), UriKind.Relative);
                    // Each database file becomes one maximally compressed part named after the
                    // file, for example "/Records.db".
                    PackagePart dlireturi_part = zip.CreatePart(dlireturi, "text/plain", CompressionOption.Maximum);
                    using (FileStream fileStream = new FileStream(DataLoggerInfoTable.Source, FileMode.Open, FileAccess.Read))
                    {
                        // The part stream is filled from the live database file while the
                        // connection is open.
                        CopyStream(fileStream, dlireturi_part.GetStream());
                        fileStream.Close();
                    }

                    //In die Packe einfügen.
                    Uri recoruri = new Uri("/" + Path.GetFileName(RecordTable.Source), UriKind.Relative);
                    PackagePart record_part = zip.CreatePart(recoruri, "text/plain", CompressionOption.Maximum);
                    using (FileStream fileStream = new FileStream(RecordTable.Source, FileMode.Open, FileAccess.Read))
                    {
                        CopyStream(fileStream, record_part.GetStream());
                        fileStream.Close();
                    }

                    //In die Packe einfügen.
                    Uri premeasuri = new Uri("/" + Path.GetFileName(PreDatLogMesurementTable.Source), UriKind.Relative);
                    PackagePart premeas_part = zip.CreatePart(premeasuri, "text/plain", CompressionOption.Maximum);
                    using (FileStream fileStream = new FileStream(PreDatLogMesurementTable.Source, FileMode.Open, FileAccess.Read))
                    {
                        CopyStream(fileStream, premeas_part.GetStream());
                        fileStream.Close();
                    }

                    //In die Packe einfügen.
                    Uri hymeasuri = new Uri("/" + Path.GetFileName(HyDatLogMesurementTable.Source), UriKind.Relative);
                    PackagePart hymeas_part = zip.CreatePart(hymeasuri, "text/plain", CompressionOption.Maximum);
                    using (FileStream fileStream = new FileStream(HyDatLogMesurementTable.Source, FileMode.Open, FileAccess.Read))
                    {
                        CopyStream(fileStream, hymeas_part.GetStream());
                        fileStream.Close();
                    }

                    //Beenden der Archivierung.
                    zip.Flush();
                    zip.Close();
                }

            }
            /// <summary>
            /// Stellt die Datenbank mit den Einstellungen des Sicherheitspunktes wieder her.
            /// </summary>
            /// <param name="path">Pfad zum Sicherheitspunkt der geladen werden soll.</param>
            /// <remarks>
            /// Bevor die Datenbank wiederhergestellt wird, wird automatisch ein Wiederherstellungspunkt erstellt.
            /// </remarks>
            /// <exception cref="FileNotFoundException">
            /// Wenn der Sicherheitspunkt nicht gefunden wurde.
            /// </exception>
            /// <exception cref="InvalidOperationException">
            /// Wenn es Probleme bei der Erstellung des Wiederherstellungspunktes gab.
            /// </exception>
            public void RestoreSecurityPoint(string path)
            {
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("Der Sicherungspunkt konnte nicht gefunden werden.",path);
                }

                //Backup erstellen vor dem Überschreiben.
                CreateSecurityPoint(GetNextRestorePointFilename());

                // A restore point of the current files is written before anything is deleted, so
                // the state being overwritten can still be recovered. The deletes must come before
                // the extraction below, because each file there is opened with FileMode.CreateNew.
                if (File.Exists(DataLoggerInfoTable.Source))
                {
                    File.Delete(DataLoggerInfoTable.Source);
                }
                if (File.Exists(RecordTable.Source))
                {
                    File.Delete(RecordTable.Source);
                }
                if (File.Exists(PreDatLogMesurementTable.Source))
                {
                    File.Delete(PreDatLogMesurementTable.Source);
                }
                if (File.Exists(HyDatLogMesurementTable.Source))
                {
                    File.Delete(HyDatLogMesurementTable.Source);
                }

                using (Package zip = Package.Open(path, FileMode.Open, FileAccess.Read))
                {
                    //Informationen lesen.
                    Uri dlireturi = new Uri("/" + Path.GetFileName(DataLoggerInfoTable.Source), UriKind.Relative);
                    PackagePart dlireturi_part = zip.GetPart(dlireturi);
                    // FileMode.CreateNew needs the target to be absent, which the deletes above
                    // guarantee. Each part is looked up by the same "/" + file name used when the
                    // archive was created.
                    using (FileStream fileStream = new FileStream(DataLoggerInfoTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                    {
                        CopyStream(dlireturi_part.GetStream(), fileStream);
                        fileStream.Flush();
                        fileStream.Close();
                    }

                    //Meßreihe lesen.
                    Uri recoruri = new Uri("/" + Path.GetFileName(RecordTable.Source), UriKind.Relative);
                    PackagePart record_part = zip.GetPart(recoruri);
                    using (FileStream fileStream = new FileStream(RecordTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                    {
                        CopyStream(record_part.GetStream(), fileStream);
                        fileStream.Flush();
                        fileStream.Close();
                    }

                    //PreDatLog-Messungen lesen.
                    Uri premeasuri = new Uri("/" + Path.GetFileName(PreDatLogMesurementTable.Source), UriKind.Relative);
                    PackagePart premeas_part = zip.GetPart(premeasuri);
                    using (FileStream fileStream = new FileStream(PreDatLogMesurementTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                    {
                        CopyStream(premeas_part.GetStream(), fileStream);
                        fileStream.Flush();
                        fileStream.Close();
                    }


                    //HyDatLog-Messungen lesen.
                    Uri hymeasuri = new Uri("/" + Path.GetFileName(HyDatLogMesurementTable.Source), UriKind.Relative);
                    PackagePart hymeas_part = zip.GetPart(hymeasuri);
                    using (FileStream fileStream = new FileStream(HyDatLogMesurementTable.Source, FileMode.CreateNew, FileAccess.ReadWrite))
                    {
                        CopyStream(hymeas_part.GetStream(), fileStream);
                        fileStream.Flush();
                        fileStream.Close();
                    }

                    //Beenden der De-Archivierung.
                    zip.Close();
                }

                //RestorePoint auf Grenze Prüfen.
                CheckRestorePointCount();

                //Wenn erfolgreich.
                File.Delete(path);

                //Verbindung neuinitialisieren.
                Close();
                // Close followed by Open rebuilds all four tables on the restored files, so no
                // table keeps working on the state from before the restore.
                Open();
            }


            /// <summary>
            /// Gibt die vorhandenen Datenbanksicherheitspunkten zurück.
            /// </summary>
            /// <returns>Liste der Pfade ohne solcher Punkte ein leeres Array.</returns>
            public string[] GetSecurityPoints()
            {
                //Zielverzeichnis festlegen.
                string backDir = Path.Combine(Source, "Bakeup");

                //Ohne Backup-Ordner gibt es keine Sicherheitspunkte.
                if (!Directory.Exists(backDir))
                {
                    // A missing backup folder yields an empty array instead of an exception.
                    return new string[0];
                }

                //BackUp-Dateien suchen.
                string[] dumpfiles = Directory.GetFiles(backDir, SecurityPointNamePrefix + "*.zip");

                //Gefundene Pfaden zurückgeben, wenn nichts gefunden wurde, wird einen leeres Array zurückgeliefert.
                return dumpfiles;
            }        
            /// <summary>
            /// Gibt die vorhandenen Datenbankwiederherstellungspunkten zurück.
            /// </summary>
            /// <returns>Liste der Pfade ohne solcher Punkte ein leeres Array.</returns>
            public string[] GetRestorePoints()
            {
                //Zielverzeichnis festlegen.
                string backDir = Path.Combine(Source, "Bakeup");

                //Ohne Backup-Ordner gibt es keine Wiederherstellungspunkte.
                if (!Directory.Exists(backDir))
                {
                    return new string[0];
                }

                //BackUp-Dateien suchen.
                string[] dumpfiles = Directory.GetFiles(backDir, ResoreSecurityPointNamePrefix + "*.zip");

                //Gefundene Pfaden zurückgeben, wenn nichts gefunden wurde, wird einen leeres Array zurückgeliefert.
                return dumpfiles;
            }

            /// <summary>
            /// Überprüft die Anzahl der Sicherheitspunkte und entfernt die ältesten bis die definierte Anzahl erreicht wird.
            /// </summary>
            private void CheckSecurityPointCount()
            {
                //BackUp-Dateien suchen.
                string[] backup = GetSecurityPoints();
                // Only the oldest file is removed per pass and the list is read again each time,
                // until at most SecurityPointCount files are left. For example, 7 files with a
                // limit of 5 take two passes.
                while (backup != null && backup.Length > SecurityPointCount)
                {
                    RemoveOldestSecurityPoint();
                    backup = GetSecurityPoints();
                }
            }
            /// <summary>
            /// Überprüft die Anzahl der Wiederherstellungspunkte und entfernt die ältesten bis die definierte Anzahl erreicht wird.
            /// </summary>
            private void CheckRestorePointCount()
            {
                //BackUp-Dateien suchen.
                string[] backup = GetRestorePoints();
                // This uses the same limit as security points. The list is re-read after every
                // deletion, so the count always reflects what is on disk.
                while (backup != null && backup.Length > SecurityPointCount)
                {
                    RemoveOldestRestorePoint();
                    backup = GetRestorePoints();
                }
            }

            /// <summary>
            /// Löscht den ältesten Sicherheitspunkt.
            /// </summary>
            private void RemoveOldestSecurityPoint()
            {
                //BackUp-Dateien suchen.
                string[] backup = GetSecurityPoints();
                if (backup != null)
                {
                    DateTime[] span = new DateTime[backup.Length];

                    for (int i = 0; i < span.Length; i++)
                    {
                        // File.GetCreationTime is read once per file before comparing, so each
                        // comparison uses a fixed value.
                        span[i] = File.GetCreationTime(backup[i]);
                    }

                    int oldest = -1;
                    for (int i = 0; i < span.Length; i++)
                    {
                        // The oldest file is chosen by file creation time, not by the date in its
                        // name. On equal times the first file in the list wins.
                        if (oldest == -1 || span[i] < span[oldest])
                        {
                            oldest = i;
                        }
                    }

                    // oldest stays -1 only when the folder holds no matching files, and then
                    // nothing is deleted.
                    if (oldest != -1)
                    {
                        File.Delete(backup[oldest]);
                        Debug.WriteLine(string.Format("Sicherheitspunkt gelöscht: {0}", backup[oldest]));
                    }
                }
            }
            /// <summary>
            /// Löscht den ältesten Wiederherstellungspunkt.
            /// </summary>
            private void RemoveOldestRestorePoint()
            {
                //BackUp-Dateien suchen.
                string[] backup = GetRestorePoints();
                if (backup != null)
                {
                    DateTime[] span = new DateTime[backup.Length];

                    for (int i = 0; i < span.Length; i++)
                    {
                        span[i] = File.GetCreationTime(backup[i]);
                    }

                    int oldest = -1;
                    for (int i = 0; i < span.Length; i++)
                    {
                        if (oldest == -1 || span[i] < span[oldest])
                        {
                            oldest = i;
                        }
                    }

                    // oldest stays -1 only when there are no restore points, and then nothing is
                    // deleted.
                    if (oldest != -1)
                    {
                        File.Delete(backup[oldest]);
                        Debug.WriteLine(string.Format("Wiederherstellungspunkt gelöscht: {0}", backup[oldest]));
                    }
                }
            }

            /// <summary>
            /// Kopiert einen Stream in anderen.
            /// </summary>
            /// <param name="source">Stream von dem kopiert wird.</param>
            /// <param name="target">Stream in den kopiert wird.</param>
            private static void CopyStream(Stream source, Stream target)
            {
                // Data is copied in 4096-byte blocks. A read of 0 bytes ends the loop.
                const int bufSize = 0x1000;
                byte[] buf = new byte[bufSize];
                int bytesRead = 0;
                while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                {
                    target.Write(buf, 0, bytesRead);
                }
            }
            ///<summary> 
            ///     Resetet die Datenbank die aus den Files DataLogger.db, Records.db, PDLMeasurements.db und 
            ///     HDLMeasurements.db besteht, in die Defaultwerte zurück.     
            ///</summary> 
            public void ResetDatabase()
            {
                // The files are deleted while the tables still hold them. Close and Open then set
                // up the tables again on the folder, now without the old files.
                if (File.Exists(DataLoggerInfoTable.Source))
                {
                    File.Delete(DataLoggerInfoTable.Source);
                }
                if (File.Exists(RecordTable.Source))
                {
                    File.Delete(RecordTable.Source);
                }
                if (File.Exists(PreDatLogMesurementTable.Source))
                {
                    File.Delete(PreDatLogMesurementTable.Source);
                }
                if (File.Exists(HyDatLogMesurementTable.Source))
                {
                    File.Delete(HyDatLogMesurementTable.Source);
                }

                Close();
                Open();
                Debug.WriteLine("Die Datenbank wurde zurückgesetzt.");
            }
        #endregion

        #region Helpers 
            /// <summary>
            /// Überprüft ob eine Verbindung mit geöffnet ist.
            /// </summary>
            /// <exception cref="InvalidOperationException">
            /// Wenn keine Verbindung Open bzw. nicht geöffnet ist.
            /// </exception>
            protected virtual void IsOpenValidation()
            {
                if (!IsOpen)
                {
                    throw new InvalidOperationException("Es ist keine Verbindung geöffnet.");
                }
            }

            /// <summary>
            /// Überprüft das von der Datenbank eine korrekte Bezeichnung zurück kommt.
            /// </summary>
            /// <param name="row">Datenbankeintrag der überprüft werden soll.</param>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            protected virtual void DataLoggerInfoRowValidation(DataLoggerInfoRow row)
            {
                //SerialNumber
                if (row.SerialNumber.Length > 6)
                {
                    throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_SerialNumber, row.SerialNumber, string.Format("Die Seriennummer darf maximal aus {0} Nummern bestehen.", 6));
                }

                //Description
                if (row.Description.Length >= 50)
                {
                    throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Description, row.Description, string.Format("Die Beschreibung darf maximal aus {0} Zeichen bestehen.", 49));
                }

                //Company
                if (row.Company.Length >= 50)
                {
                    throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Company, row.Company, string.Format("Die Company darf maximal aus {0} Zeichen bestehen.", 49));
                }

                //Street
                if (row.Street.Length >= 50)
                {
                    throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Street, row.Street, string.Format("Die Street darf maximal aus {0} Zeichen bestehen.", 49));
                }

                //Location
                if (row.Location.Length >= 50)
                {
                    throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Location, row.Location, string.Format("Die Street darf maximal aus {0} Zeichen bestehen.", 49));
                }

                //ZipCode
                if (row.ZipCode.Length >= 15)
                {
                    throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_ZipCode, row.ZipCode, string.Format("Die ZipCode darf maximal aus {0} Zeichen bestehen.", 14));
                }

                //Phone
                if (row.Phone.Length >= 30)
                {
                    throw new ArgumentOutOfRangeException(ColumnName_DataLoggerInfo_Phone, row.Phone, string.Format("Die Phone darf maximal aus {0} Zeichen bestehen.", 29));
                }       
            }
            /// <summary>
            /// Holt die gewünschte Meßreihe falls nicht im Cache vorhanden.
            /// und überprüft diese.
            /// </summary>
            /// <param name="recordID">Schlüssel der Meßreihe.</param>
            /// <exception cref="InvalidOperationException">
            /// Wenn der Primärschlüssel mit dem <paramref name="recordID"/> Parameter nicht gefunden wurde.
            /// </exception>
            protected virtual void RecordExisValidation(uint recordID)
            {
                // IDs already in the cache are accepted without querying the database. IDs not in
                // the cache are looked up once and cached if found.
                if (!StoredRecordIDs.Contains(recordID))
                {
                    //Holt sich die letzte Meßreihe aus der Datenbank.
                    if (SelectOneRecord(recordID) == null)
                    {
                        //Wirft einen Fehler aus, wenn nicht gefunden wurde.
                        throw new InvalidOperationException(string.Format("Es existiert keine Meßreihe mit den Primärschlüssel {0}.", recordID));
                    }
                    else
                    {
                        //Letzte Meßreihe in Cache speichern.
                        StoredRecordIDs.Add(recordID);
                    }
                }
            }

            /// <summary>
            /// Überprüft das von der Datenbank eine korrekte Bezeichnung zurück kommt.
            /// </summary>
            /// <param name="row">Datenbankeintrag der überprüft werden soll.</param>
            /// <exception cref="ArgumentOutOfRangeException">
            /// Wenn eine maximale Länge einer Spalte überschritten wurde. (zB.: "SerialNumber", "Description", ...)
            /// </exception>
            protected virtual void RecordRowValidation(RecordRow row)
            {
                // The measurement name may have up to 50 characters, equal to the column
                // MaxLength. A 51-character name is rejected.
                if (row.MesurementName.Length > 50)
                {
                    // The value reported with the error is the name's length, not the name itself.
                    throw new ArgumentOutOfRangeException(ColumnName_Record_MesurementName, row.MesurementName.Length, "Maximale Länge für den Messungnamen überschritten.");
                }
            }
        #endregion

        #region Columns
            /// <summary>
            /// Initialisiert die <see cref="DataLoggerInfo"/> Columns
            /// </summary>
            /// <param name="dt">Tabelle die bearbeitet/initialisiert werden soll.</param>
            public static void InitDataLoggerInfoColums(DataTable dt)
            {
                //Löschen der Daten und Spalten.
                dt.Rows.Clear();
                // All rows and columns of the table passed in are removed first, so any earlier
                // schema or data is lost.
                dt.Clear();
                dt.Columns.Clear();

                //Spalteninformation in die Tabelle eintragen.
                DataColumn dc;

                //Geräte ID
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_DataLoggerInfo_ID;
                dc.Unique = true;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Seriennummer
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_SerialNumber;
                dc.MaxLength = 6;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Beschreibung
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_Description;
                dc.MaxLength = 50;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Firma
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_Company;
                dc.MaxLength = 50;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Strasse
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_Street;
                dc.MaxLength = 50;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Postleitzahl
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_ZipCode;
                dc.MaxLength = 15;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Ort
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_Location;
                dc.MaxLength = 50;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Telefonnummer
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_Phone;
                dc.MaxLength = 30;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //GeräteTyp
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_DeviceType;
                dc.MaxLength = 20;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Firmware-Version
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_DataLoggerInfo_FirmwareVersion;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dc.MaxLength = 50;
                dt.Columns.Add(dc);
            }

            /// <summary>
            /// Initialisiert die <see cref="Record"/> Columns
            /// </summary>
            /// <param name="dt">Tabelle die bearbeitet/initialisiert werden soll.</param>
            public static void InitRecordColums(DataTable dt)
            {
                //Löschen der Daten und Spalten.
                dt.Rows.Clear();
                // Clears the table passed in completely before the Record schema is built.
                dt.Clear();
                dt.Columns.Clear();

                //Spalteninformation in die Tabelle eintragen.
                DataColumn dc;

                //Record ID
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Record_ID;
                dc.Unique = true;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Record ID vom Device
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Record_RecIDFromDevice;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //DataLogInfoID
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Record_DataLoggerInfoID;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Messungsname
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = ColumnName_Record_MesurementName;
                dc.MaxLength = 50;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Startzeit
                dc = new DataColumn();
                dc.DataType = typeof(DateTime);
                dc.ColumnName = ColumnName_Record_StartTime;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Stopzeit
                dc = new DataColumn();
                dc.DataType = typeof(DateTime);
                dc.ColumnName = ColumnName_Record_StopTime;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Aufnahmeintervall
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Record_Interval;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Anzahl der Messungen in der Meßreihe
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Record_MeasureCount;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Messeingänge die bei der Aufzeichnung verwendet wurden.
                dc = new DataColumn();
                dc.DataType = typeof(byte);
                dc.ColumnName = ColumnName_Record_MeasureInputs;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //TotalFlow (wenn vorhanden).
                dc = new DataColumn();
                dc.DataType = typeof(float);
                dc.ColumnName = ColumnName_Record_TotalFlow;
                dc.Unique = false;
                // TotalFlow is the only Record column that accepts DBNull.
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);
            }

            /// <summary>
            /// Initialisiert die <see cref="PreDatLogMesurement"/> Columns
            /// </summary>
            /// <param name="dt">Tabelle die bearbeitet/initialisiert werden soll.</param>
            public static void InitPreDatLogMeasurementsColums(DataTable dt)
            {
                //Löschen der Daten und Spalten.
                dt.Rows.Clear();
                // Clears the table passed in completely before the PreDatLog schema is built.
                dt.Clear();
                dt.Columns.Clear();

                //Spalteninformation in die Tabelle eintragen.
                DataColumn dc;

                //Mesurement ID
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Measure_ID;
                dc.Unique = true;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //RecordID Fremdschlüssel
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Measure_RecordID;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Measurementnummer in der Meßreihe
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Measure_Number;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Zeitpunkt
                dc = new DataColumn();
                dc.DataType = typeof(DateTime);
                dc.ColumnName = ColumnName_Measure_Stamp;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Wasserdruck laut PreDatLog
                dc = new DataColumn();
                dc.DataType = typeof(float);
                dc.ColumnName = ColumnName_Measure_Preasure;
                dc.Unique = false;
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);

                //Temperatur laut PreDatLog
                dc = new DataColumn();
                dc.DataType = typeof(float);
                dc.ColumnName = ColumnName_Measure_Temperature;
                dc.Unique = false;
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);

                //Pulsanzahl
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Measure_Pulse;
                dc.Unique = false;
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);
            }

            /// <summary>
            /// Initialisiert die <see cref="HyDatLogMesurement"/> Columns
            /// </summary>
            /// <param name="dt">Tabelle die bearbeitet/initialisiert werden soll.</param>
            public static void InitHyDatLogMeasurementsColums(DataTable dt)
            {
                //Löschen der Daten und Spalten.
                dt.Rows.Clear();
                // Clears the table passed in completely before the HyDatLog schema is built.
                dt.Clear();
                dt.Columns.Clear();

                //Spalteninformation in die Tabelle eintragen.
                DataColumn dc;

                //Mesurement ID
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Measure_ID;
                dc.Unique = true;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //RecordID Fremdschlüssel
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Measure_RecordID;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Measurementnummer in der Meßreihe
                dc = new DataColumn();
                dc.DataType = typeof(uint);
                dc.ColumnName = ColumnName_Measure_Number;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Zeitpunkt
                dc = new DataColumn();
                dc.DataType = typeof(DateTime);
                dc.ColumnName = ColumnName_Measure_Stamp;
                dc.Unique = false;
                dc.AllowDBNull = false;
                dt.Columns.Add(dc);

                //Wasserdruck laut HyDatLog
                dc = new DataColumn();
                dc.DataType = typeof(float);
                dc.ColumnName = ColumnName_Measure_Preasure;
                dc.Unique = false;
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);

                //Durchfluss laut HyDatLog
                dc = new DataColumn();
                dc.DataType = typeof(float);
                dc.ColumnName = ColumnName_Measure_Flow;
                dc.Unique = false;
                dc.AllowDBNull = true;
                dt.Columns.Add(dc);
            }
        #endregion
    }
}
