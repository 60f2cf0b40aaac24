/*
 * Imports data loggers, measurement records and their measurements into the database on a worker
 * thread, from one of four sources: an XML file that carries its own schema, two older XML
 * layouts, or a tab-separated PRN text file. Run reads the settings once, loads the file into a
 * DataSet (the PRN path parses the text itself), and hands it to the routine chosen by
 * SelectedImportDataType, recording IsSuccess or LastException. Each routine maps loggers first,
 * then records, and remembers old-to-new IDs so that dependent rows can be re-pointed to database
 * IDs. A record that was not inserted in this run gets no mapping, so its measurements are
 * dropped. The import option decides whether a matching record is kept, removed and imported
 * again, or whether the database is reset after a safe point.
 */
using System;
using System.Xml;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using TELTAVIO.Data.V3;
using TELTAVIO.Data.V3.Core;
using TELTAVIO.Gui;
using TELTAVIO.Devices;
using ZenveRex.ProgressStates;

namespace ZenveRex.Actions
{
	/// <summary>
	/// Importiert Datenlogger, Messreihen und Messwerte aus einer ausgewählten Datei
	/// </summary>
	public class ImportAllFromXml : BaseAction
	{

		#region internal consts

		/// <summary>
		/// Table names of the older XML layouts. Logger, RecordHeader and Record are the three that
		/// ImportOldPreDatLogXml and ImportOldHyDatLogXml require; either routine returns false
		/// before touching the database if any of them is missing.
		/// </summary>
		private const string OCC_TableName_Parameter = "Parameter";
		private const string OCC_TableName_TubeParameters = "Rohrparameter";
		private const string OCC_TableName_Logger = "Logger";
		private const string OCC_TableName_RecordHeader = "RecordHeader";
		private const string OCC_TableName_Record = "Record";
		private const string OCC_TableName_PreasureTest = "Druckprüfung";
		private const string OCC_TableName_PreTest = "Vorprüfung";
		private const string OCC_TableName_WaterVolumeVk = "WasservolumenVk";
		private const string OCC_TableName_PressureLowering = "Druckabsenkung";
		private const string OCC_TableName_SDR = "SDR";
		private const string OCC_TableName_Diameter = "Durchmesser";
		private const string OCC_TableName_TestKind = "Prüfungsart";
		private const string OCC_TableName_WeatherData = "Wetterdaten";
		private const string OCC_TableName_PressureCurve = "Drucklinienverlauf";
		private const string OCC_TableName_MainTest = "Hauptprüfung";
		private const string OCC_TableName_STP = "STP";
		private const string OCC_TableName_RecordVersion = "RecordVersion";

		/// <summary>
		/// Columns of the Logger table. Each one is read as a string only when it is not DBNull,
		/// otherwise an empty string is used, and the serial number also goes through
		/// DataConverter.ParseSerialNumber.
		/// </summary>
		private const string OCC_Filds_Logger_SerialNumber = "SerialNumber";
		private const string OCC_Filds_Logger_Description = "Description";
		private const string OCC_Filds_Logger_Company = "Company";
		private const string OCC_Filds_Logger_Street = "Street";
		private const string OCC_Filds_Logger_ZIP = "ZIP";
		private const string OCC_Filds_Logger_City = "City";
		private const string OCC_Filds_Logger_Phone = "Phone";

		/// <summary>
		/// Columns of the RecordHeader table. Description, start, stop and interval are read; a
		/// missing start or stop falls back to DateTime.Now at the time the row is read.
		/// </summary>
		private const string OCC_Filds_RecH_HeaderNumberInLogger = "HeaderNumberInLogger";
		private const string OCC_Filds_RecH_Description = "Beschreibung";
		private const string OCC_Filds_RecH_Start = "Startzeit";
		private const string OCC_Filds_RecH_Stop = "Stoppzeit";
		private const string OCC_Filds_RecH_ID_RecordHeader = "ID_RecordHeader";
		private const string OCC_Filds_RecH_Interval = "Intervall";
		private const string OCC_Filds_RecH_PreasureLimitBottom = "GrenzeDruckUnten";
		private const string OCC_Filds_RecH_PreasureLimitTop = "GrenzeDruckOben";
		private const string OCC_Filds_RecH_Rotate = "Rotieren";
		private const string OCC_Filds_RecH_Download = "Download";
		private const string OCC_Filds_RecH_MeasureKind = "ArtDerMessung";
		private const string OCC_Filds_RecH_FK_SerialNumber = "FK_SerialNumber";

		/// <summary>
		/// Columns of the Record table, which holds one measurement per row. ID_RecordHeader links
		/// a row to its header. RecordSequence and MeasureTime are read only by the HyDatLog
		/// variant, which takes number and time from the file instead of computing them.
		/// </summary>
		private const string OCC_Filds_RecPreDatLog_ID_RecordHeader = "ID_RecordHeader";
		private const string OCC_Filds_RecPreDatLog_ID_Preasure = "Druck";
		private const string OCC_Filds_RecPreDatLog_ID_Temperature = "Temperatur";
		private const string OCC_Filds_RecPreDatLog_ID_Pulse = "Puls";
		private const string OCC_Filds_RecPreDatLog_ID_RecordSequence = "RecordSequence";
		private const string OCC_Filds_RecPreDatLog_ID_MeasureTime = "MeasureTime";
		#endregion

		#region private Structs

		/// <summary>
		/// Per-header state for the old formats: database record ID, start time, interval in
		/// milliseconds and a running measurement counter. Because this is a class, raising MessNr
		/// on the instance held in the dictionary keeps numbering per record, even when rows of
		/// several records are interleaved.
		/// </summary>
		private class RecordInfo
		{
			public UInt64 ID;
			public DateTime StartTime;
			public UInt32 Interval;
			public UInt32 MessNr;
		}
		#endregion

		#region contructors
		/// <summary>
		/// Initialisiert ein neues Objekt der <see cref="ImportAllFromXml"/> Klasse
		/// </summary>
		public ImportAllFromXml()
			: base()
		{ }
		#endregion

		#region public properties

		/// <summary>
		/// All import routines reach the database through parent.DataAdapter, so it has to be set
		/// before the thread starts. Unlike the settings below, it is not guarded by syncRoot.
		/// </summary>
		TELTAVIO.Data.V3.TELTAVIODataAdapter pDataAdapter;

		public TELTAVIO.Data.V3.TELTAVIODataAdapter DataAdapter
		{
			get { return this.pDataAdapter; }
			set { this.pDataAdapter = value; }
		}

		bool pCreateSecurityPoitBeforeImport = true;

		public Boolean CreateSecurityPoitBeforeImport
		{
			get
			{
				lock (syncRoot)
				{
					return pCreateSecurityPoitBeforeImport;
				}
			}
			set
			{
				lock (syncRoot)
				{
					pCreateSecurityPoitBeforeImport = value;
				}
			}
		}

		/// <summary>
		/// Path of the file to import. Every Run branch opens it, and ParsePRNFile reads it again
		/// by name. The empty default makes FileStream throw, and Run stores that exception in
		/// LastException.
		/// </summary>
		string pImportFileName = String.Empty;

		public string ImportFileName
		{
			get
			{
				lock (syncRoot)
				{
					return pImportFileName;
				}
			}
			set
			{
				lock (syncRoot)
				{
					pImportFileName = value;
				}
			}
		}

		/// <summary>
		/// Selects the branch of Run. A value outside its four cases reads nothing, and IsSuccess
		/// stays false.
		/// </summary>
		ImportAllOptionsWindow.ImportDataType pSelectedImportDataType = ImportAllOptionsWindow.ImportDataType.XmlSchema;

		public ImportAllOptionsWindow.ImportDataType SelectedImportDataType
		{
			get
			{
				lock (syncRoot)
				{
					return pSelectedImportDataType;
				}
			}
			set
			{
				lock (syncRoot)
				{
					pSelectedImportDataType = value;
				}
			}
		}

		/// <summary>
		/// IngnoreExists keeps an existing matching record and skips its data, and OverrideExists
		/// removes it through RemoveOverriddenRecord so it is imported again. ResetDatabase
		/// triggers a safe point and reset only in ImportAllFromXmlFile; the old-format routines
		/// handle it like IngnoreExists. A value matching none of these cases inserts nothing.
		/// </summary>
		ImportAllOptionsWindow.ImportOptions pSelectedImportOptions = ImportAllOptionsWindow.ImportOptions.IngnoreExists;

		public ImportAllOptionsWindow.ImportOptions SelectedImportOptions
		{
			get
			{
				lock (syncRoot)
				{
					return pSelectedImportOptions;
				}
			}
			set
			{
				lock (syncRoot)
				{
					pSelectedImportOptions = value;
				}
			}
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Run is static and expects this action as its start argument, since it casts args to
		/// ImportAllFromXml.
		/// </summary>
		protected override System.Threading.Thread CreateThread()
		{
			return new System.Threading.Thread(Run);
		}
		#endregion

		#region private methods
		/// <summary>
		/// Thread entry for one import. It reads type and options through the locked properties
		/// once, so changing them later does not affect a running import. It then loads the file
		/// and calls the matching routine, whose return value becomes IsSuccess.
		/// </summary>
		private static void Run(object args)
		{
			ImportAllFromXml action = null;
			TELTAVIODataAdapter parentDataAdapter = null;

			Debug.WriteLine("[ImportAllFromXml.Run] Begin");
			try
			{

				// Weighted progress steps: loading and safe point weigh 2, the rest 1. Only the
				// XmlSchema path advances these steps; the old-format routines report through
				// OnProcessing instead.
				DefaultProgrssState progrssState
				= new DefaultProgrssState();
				action = (ImportAllFromXml)args;
				action.IsRunning = true;
				action.IsSuccess = false;
				action.LastException = null;

				parentDataAdapter = action.DataAdapter;
				ImportAllOptionsWindow.ImportDataType impDataType = action.SelectedImportDataType;
				ImportAllOptionsWindow.ImportOptions impOptions = action.SelectedImportOptions;

				progrssState.Init(
					new KeyValuePair<string, double>("ProgressState_LoadFromFile", 2), new KeyValuePair<string, double>("ProgressState_StoreSafePoint", 2),
					new KeyValuePair<string, double>("ProgressState_ImportLoggers", 1), new KeyValuePair<string, double>("ProgressState_ImportRecords", 1),
					new KeyValuePair<string, double>("ProgressState_ImportPreDatLogMeasures", 1), new KeyValuePair<string, double>("ProgressState_ImportHyDatLogMeasures", 1),
						new KeyValuePair<string, double>("ProgressState_ImportHyDatLogGPS", 1),
					new KeyValuePair<string, double>("ProgressState_Finish", 1)
				);

				action.OnBeginProcessingEx(new BeginProcessEventArgs(progrssState));

				// The DataSet lives only for this run. ImportAllFromXmlFile rewrites ID columns in
				// its rows in place, which is harmless because it is discarded afterwards. The PRN
				// branch leaves it empty.
				using (DataSet ds = new DataSet("Data"))
				{
					switch (impDataType)
					{
						case ImportAllOptionsWindow.ImportDataType.XmlSchema:
							// The load step is advanced once before and once after the file is
							// read.
							progrssState.ActualProgressStep.NextStep();

							using (FileStream fileStream = new FileStream(action.ImportFileName, FileMode.Open, FileAccess.Read))
							{
								using (XmlReader reader = XmlReader.Create(fileStream))
								{
									// ReadSchema applies the schema stored in the file, so the
									// tables DataLoggers, Records and the measurement tables
									// arrive with the column types defined there.
									ds.ReadXml(reader, XmlReadMode.ReadSchema);
								}
								fileStream.Close();
							}
							progrssState.ActualProgressStep.NextStep();

							action.IsSuccess = ImportAllFromXmlFile(action, ds, impOptions, progrssState);

							break;

						case ImportAllOptionsWindow.ImportDataType.OldPreDatLog:
							using (FileStream fileStream = new FileStream(action.ImportFileName, FileMode.Open, FileAccess.Read))
							{
								using (XmlReader reader = XmlReader.Create(fileStream))
								{
									// Auto uses an inline schema if the file has one, otherwise it
									// infers one. The old-format routines cast header columns
									// straight to DateTime and TimeSpan, which only works when the
									// columns are typed that way.
									ds.ReadXml(reader, XmlReadMode.Auto);
								}
								fileStream.Close();
							}

							action.IsSuccess = ImportOldPreDatLogXml(action, ds, impOptions);
							break;

						case ImportAllOptionsWindow.ImportDataType.OldHyDatLog:
							using (FileStream fileStream = new FileStream(action.ImportFileName, FileMode.Open, FileAccess.Read))
							{
								using (XmlReader reader = XmlReader.Create(fileStream))
								{
									ds.ReadXml(reader, XmlReadMode.Auto);
								}
								fileStream.Close();
							}
							action.IsSuccess = ImportOldHyDatLogXml(action, ds, impOptions);

							break;

						// For PRN the DataSet stays unused; ImportPRNFile reads and parses
						// ImportFileName itself.
						case ImportAllOptionsWindow.ImportDataType.PRNFile:
							action.IsSuccess = ImportPRNFile(action, ds, impOptions);
							break;
					}

				}
			}
			catch (Exception ex)
			{
				// Every failure ends here, including file errors, XML errors, PRN format
				// exceptions and database exceptions, and the exception is kept in LastException.
				// IsSuccess keeps the false set at the start unless a routine had already
				// returned.
				Debug.WriteLine(ex.ToString());
				if (action != null) { action.LastException = ex; }
			}
			finally
			{
				// The end event fires on success and on failure. IsRunning is cleared only
				// afterwards, so OnEndProcessing handlers still see the action as running.
				if (action != null)
				{
					action.OnEndProcessing(EventArgs.Empty);
					action.IsRunning = false;
				}

			}
			Debug.WriteLine("[ImportAllFromXml.Run] Ende");
		}

		/// <summary>
		/// Entfernt mit "vorhandene überschreiben" die vorhandene Messreihe, damit sie neu importiert wird.
		/// </summary>
		/// <returns>Die ID einer vorhandenen Messreihe, die bleibt, sonst null.</returns>
		private static UInt64? RemoveOverriddenRecord(ImportAllFromXml parent, ImportAllOptionsWindow.ImportOptions importOptions, UInt64? dbRecordID)
		{
			// An existing record under OverrideExists is deleted and null is returned, so the
			// caller inserts it again and maps its data. Under the other options the existing ID
			// is returned unchanged, and callers then skip the insert. Example: ID 42 with
			// OverrideExists calls RemoveRecord(42) and returns null, while ID 42 with
			// IngnoreExists returns 42.
			if (dbRecordID.HasValue && importOptions == ImportAllOptionsWindow.ImportOptions.OverrideExists)
			{
				parent.DataAdapter.RemoveRecord(dbRecordID.Value);
				return null;
			}
			return dbRecordID;
		}

		/// <summary>
		/// Führt den Import aus einem DataSet durch
		/// </summary>
		/// <param name="ds">Ausgewähltes Dataset.</param>
		private static Boolean ImportAllFromXmlFile(ImportAllFromXml parent, DataSet ds, ImportAllOptionsWindow.ImportOptions importOptions, DefaultProgrssState progrssState)
		{
			// Daten initialisieren
			DataTable dataLoggerTable = null;
			DataTable recordsTable = null;
			DataTable recordInfoTable = null;
			DataTable preDatLogMeasTable = null;
			DataTable hyDatLogMeasTable = null;
			DataTable hyDatLogGPSTable = null;
			// Maps from IDs in the file to database IDs. Loggers are mapped first so record rows
			// can be re-pointed, and records are mapped so measurement, GPS and record info rows
			// can follow. Any row whose record is missing from dictRecordKeys is not imported.
			Dictionary<UInt64, UInt64> dictLoggerKeys = new Dictionary<ulong, ulong>();
			Dictionary<UInt64, UInt64> dictRecordKeys = new Dictionary<ulong, ulong>();

			try
			{
				// The safe point step is advanced twice whatever the option; a safe point is only
				// created below for ResetDatabase.
				progrssState.SetProgressStep("ProgressState_StoreSafePoint");
				progrssState.ActualProgressStep.NextStep();
				progrssState.ActualProgressStep.NextStep();
				// Testen ob alle nötigen Daten vorliegen...
				if (ds.Tables.Contains("DataLoggers"))
					dataLoggerTable = ds.Tables["DataLoggers"];
				else
					return false;
				// DataLoggers and Records are required. A missing one returns false before any
				// database change, and the finally block still moves progress to finished.
				// RecordInfo and HyDatLogGPS are optional.
				if (ds.Tables.Contains("Records"))
					recordsTable = ds.Tables["Records"];
				else
					return false;
				if (ds.Tables.Contains("RecordInfo"))
					recordInfoTable = ds.Tables["RecordInfo"];

				if (ds.Tables.Contains("PreDatLogMeasurements"))
					preDatLogMeasTable = ds.Tables["PreDatLogMeasurements"];

				if (ds.Tables.Contains("HyDatMeasurements"))
					hyDatLogMeasTable = ds.Tables["HyDatMeasurements"];

				if (ds.Tables.Contains("HyDatLogGPS"))
					hyDatLogGPSTable = ds.Tables["HyDatLogGPS"];

				// At least one of the two measurement tables must be present, or nothing is
				// imported.
				if (preDatLogMeasTable == null && hyDatLogMeasTable == null)
					return false;

				// The safe point is always made before the reset, so the reset can be undone.
				// Neither happens for the ignore-existing option.
				// Sicherungspunkt erzeugen
				if (importOptions == ImportAllOptionsWindow.ImportOptions.ResetDatabase)
				{
					parent.DataAdapter.CreateSecurityPoint();
					parent.DataAdapter.ResetDatabase();
				}

				// albzeitdaten importieren...
				progrssState.SetProgressStep("ProgressState_ImportLoggers");
				progrssState.SetMaximumStep("ProgressState_ImportLoggers", Convert.ToSingle(dataLoggerTable.Rows.Count));
				foreach (DataRow row in dataLoggerTable.Rows)
				{
					UInt64 newID = UInt32.MaxValue;
					progrssState.ActualProgressStep.NextStep();
					UInt64 oldID = Convert.ToUInt64(row["DataLoggerInfo_ID"]);
					switch (importOptions)
					{
						case ImportAllOptionsWindow.ImportOptions.IngnoreExists:
						case ImportAllOptionsWindow.ImportOptions.OverrideExists:
						case ImportAllOptionsWindow.ImportOptions.ResetDatabase:
							// A matching logger in the database is reused, otherwise one is
							// inserted. Under all three options every logger row therefore gets a
							// mapping, and an existing logger never blocks its records.
							UInt64? dbLoggerID = parent.DataAdapter.GetDataLoggerID(row);
							if (dbLoggerID.HasValue)
							{
								newID = dbLoggerID.Value;
							}
							else
							{
								newID = parent.DataAdapter.InsertDataLoggerInfo(row);
							}
							break;
					}
					if (newID != UInt64.MaxValue)
					{
						// Dictionary.Add throws on a DataLoggerInfo_ID that appears twice in the
						// file. The exception leaves the routine after earlier rows were already
						// written.
						dictLoggerKeys.Add(oldID, newID);
					}
				}
				progrssState.SetProgressStep("ProgressState_ImportRecords");
				progrssState.SetMaximumStep("ProgressState_ImportRecords", Convert.ToSingle(recordsTable.Rows.Count));
				// Messreihentypen importieren...
				foreach (DataRow row in recordsTable.Rows)
				{
					UInt64 newID = UInt64.MaxValue;
					progrssState.ActualProgressStep.NextStep();
					UInt64 oldID = Convert.ToUInt64(row["Record_ID"]);
					switch (importOptions)
					{
						case ImportAllOptionsWindow.ImportOptions.IngnoreExists:
						case ImportAllOptionsWindow.ImportOptions.OverrideExists:
						case ImportAllOptionsWindow.ImportOptions.ResetDatabase:
							// A record whose DataLoggerInfoID has no mapping is skipped, and with
							// it all of its dependent rows.
							UInt64 loggerInfoID = Convert.ToUInt64(row["DataLoggerInfoID"]);
							if (dictLoggerKeys.ContainsKey(loggerInfoID))
							{
								// The row is rewritten to the database logger ID before the lookup
								// and the insert, because both read the logger reference from the
								// row.
								row["DataLoggerInfoID"] = dictLoggerKeys[loggerInfoID];
								// The record lookup uses the full time range. If the record
								// already exists, it gets no mapping, so its measurements, GPS
								// data and infos below are all skipped; with override existing
								// it is removed and imported again.
								UInt64? dbRecordID = RemoveOverriddenRecord(parent, importOptions, parent.DataAdapter.GetRecordID(row, DateTime.MinValue, DateTime.MaxValue));
								if (!dbRecordID.HasValue)
								{
									newID = parent.DataAdapter.InsertRecord(row);
								}
							}
							break;
					}
					if (newID != UInt64.MaxValue)
					{
						// As with loggers, a duplicate Record_ID in the file makes Add throw.
						dictRecordKeys.Add(oldID, newID);
					}
				}
				if (preDatLogMeasTable != null)
				{
					if (importOptions == ImportAllOptionsWindow.ImportOptions.IngnoreExists || importOptions == ImportAllOptionsWindow.ImportOptions.OverrideExists || importOptions == ImportAllOptionsWindow.ImportOptions.ResetDatabase)
					{
						List<UInt64> listReRecordsDone = new List<UInt64>();
						progrssState.SetProgressStep("ProgressState_ImportPreDatLogMeasures");
						progrssState.SetMaximumStep("ProgressState_ImportPreDatLogMeasures", Convert.ToSingle(preDatLogMeasTable.Rows.Count));
						foreach (DataRow row in preDatLogMeasTable.Rows)
						{
							progrssState.ActualProgressStep.NextStep();
							// Rows whose RecordID has no mapping are skipped without a message.
							// These are rows of existing kept records and of records that were
							// never imported.
							UInt64 oldID = Convert.ToUInt64(row["RecordID"]);
							if (dictRecordKeys.ContainsKey(oldID))
							{
								row["RecordID"] = dictRecordKeys[oldID];
								parent.DataAdapter.InsertPreDatLogMeasurement(row);
							}
							// This collects the record ID after remapping, only for records imported
							// in this run.
							if (dictRecordKeys.ContainsKey(oldID) && listReRecordsDone.IndexOf(Convert.ToUInt64(row["RecordID"])) < 0)
							{
								listReRecordsDone.Add(Convert.ToUInt64(row["RecordID"]));
							}
						}
						// The measure count is restored once per distinct record, after all of its
						// measurements are inserted, rather than once per row.
						foreach (UInt64 rcID in listReRecordsDone)
						{
							UInt64 ID = rcID;
							parent.DataAdapter.RestoreRecordMeasureCount(ID);
						}
					}
				}
				// Same pattern as the PreDatLog table: remap, insert, then restore the count once
				// per record that received rows.
				if (hyDatLogMeasTable != null)
				{
					if (importOptions == ImportAllOptionsWindow.ImportOptions.IngnoreExists || importOptions == ImportAllOptionsWindow.ImportOptions.OverrideExists || importOptions == ImportAllOptionsWindow.ImportOptions.ResetDatabase)
					{
						List<UInt64> listReRecordsDone = new List<UInt64>();
						progrssState.SetProgressStep("ProgressState_ImportHyDatLogMeasures");
						progrssState.SetMaximumStep("ProgressState_ImportHyDatLogMeasures", Convert.ToSingle(hyDatLogMeasTable.Rows.Count));
						foreach (DataRow row in hyDatLogMeasTable.Rows)
						{
							progrssState.ActualProgressStep.NextStep();
							UInt64 oldID = Convert.ToUInt64(row["RecordID"]);
							if (dictRecordKeys.ContainsKey(oldID))
							{
								row["RecordID"] = dictRecordKeys[oldID];
								parent.DataAdapter.InsertHyDatLogMeasurement(row);
							}
							if (dictRecordKeys.ContainsKey(oldID) && listReRecordsDone.IndexOf(Convert.ToUInt64(row["RecordID"])) < 0)
							{
								listReRecordsDone.Add(Convert.ToUInt64(row["RecordID"]));
							}
						}
						foreach (UInt64 rcID in listReRecordsDone)
						{
							UInt64 ID = rcID;
							parent.DataAdapter.RestoreRecordMeasureCount(ID);
						}
					}
				}
				// GPS rows are remapped the same way but restore no measure count. Dropped rows
				// are only logged to the debug output.
				if (hyDatLogGPSTable != null)
				{
					if (importOptions == ImportAllOptionsWindow.ImportOptions.IngnoreExists || importOptions == ImportAllOptionsWindow.ImportOptions.OverrideExists || importOptions == ImportAllOptionsWindow.ImportOptions.ResetDatabase)
					{
						progrssState.SetProgressStep("ProgressState_ImportHyDatLogGPS");
						progrssState.SetMaximumStep("ProgressState_ImportHyDatLogGPS", Convert.ToSingle(hyDatLogGPSTable.Rows.Count));
						foreach (DataRow row in hyDatLogGPSTable.Rows)
						{
							progrssState.ActualProgressStep.NextStep();
							UInt64 oldID = Convert.ToUInt64(row["RecordID"]);
							if (dictRecordKeys.ContainsKey(oldID))
							{
								Debug.WriteLine(String.Format("GPS Datensatz Record ID(Alt)={0} ID(Neu)={1}", row["RecordID"], dictRecordKeys[oldID]));
								row["RecordID"] = dictRecordKeys[oldID];
								parent.DataAdapter.InsertGPSData(row);
							}
							else
							{
								Debug.WriteLine(String.Format("GPS koordinate verworfen. RecordID={0}", oldID));
							}
						}
					}
				}
				// Record infos are handled last, after the records exist, and they have no
				// progress step of their own. Rows of unmapped records are dropped.
				if (recordInfoTable != null)
				{
					foreach (DataRow row in recordInfoTable.Rows)
					{
						UInt64 oldID = Convert.ToUInt64(row["RecInfo_RecordID"]);
						if (dictRecordKeys.ContainsKey(oldID))
						{
							Debug.WriteLine(String.Format("Record Info Datensatz Record ID(Alt)={0} ID(Neu)={1}", row["RecInfo_RecordID"], dictRecordKeys[oldID]));
							row["RecInfo_RecordID"] = dictRecordKeys[oldID];
							parent.DataAdapter.InsertRecordInfo(row);
						}
						else
						{
							Debug.WriteLine(String.Format("Messreihen Info verworfen. RecordID={0}", oldID));
						}
					}
				}
			}
			finally
			{
				// Runs on every exit, including the early returns of false and exceptions, so
				// progress always reaches its finish step here.
				progrssState.SetProgressStep("ProgressState_Finish");
				progrssState.SetFinishActualProgressStep("ProgressState_Finish");
			}

			// True only means the required tables were present; it also results when every record
			// already existed and nothing was inserted.
			return true;
		}

		private static Boolean ImportOldPreDatLogXml(ImportAllFromXml parent, DataSet ds, ImportAllOptionsWindow.ImportOptions importOptions)
		{
			// Daten initialisieren
			DataTable dataLoggerTable = null;
			DataTable recordHeaderTable = null;
			DataTable recordTable = null;
			// Keyed by the file's ID_RecordHeader. It only holds headers that were inserted in
			// this run, which is what filters the measurements below.
			Dictionary<UInt64, RecordInfo> dictRecords = new Dictionary<UInt64, RecordInfo>();

			// Holds the database logger ID returned by the lookup or insert. Each logger row
			// overwrites it, so every header is attached to the last logger row. With an empty
			// Logger table it stays UInt64.MaxValue and is passed on as the logger ID.
			UInt64 serialNumber = UInt64.MaxValue;
			// actualStep stays 7, while maxStep grows after each report. A full run reports
			// maxStep 2, 3, 4, 5 and 6, and a missing table stops after the first report.
			double actualStep = 7;
			double maxStep = 2;

			List<UInt64> listReRecordsDone = new List<UInt64>();


			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			// Testen ob alle nötigen Daten vorliegen...
			if (ds.Tables.Contains(OCC_TableName_Logger))
				dataLoggerTable = ds.Tables[OCC_TableName_Logger];
			else
				return false;
			if (ds.Tables.Contains(OCC_TableName_RecordHeader))
				recordHeaderTable = ds.Tables[OCC_TableName_RecordHeader];
			else
				return false;
			if (ds.Tables.Contains(OCC_TableName_Record))
				recordTable = ds.Tables[OCC_TableName_Record];
			else
				return false;

			// albzeitdaten importieren...
			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;
			for (uint i = 0; i < dataLoggerTable.Rows.Count; i++)
			{
				DataRow logInfo = dataLoggerTable.Rows[(int)i];
				String sn = String.Empty;
				String des = String.Empty;
				String company = String.Empty;
				String street = String.Empty;
				String zip = String.Empty;
				String city = String.Empty;
				String phone = String.Empty;

				if (!(logInfo[OCC_Filds_Logger_SerialNumber] is DBNull))
					sn = DataConverter.ParseSerialNumber((String)logInfo[OCC_Filds_Logger_SerialNumber]);
				if (!(logInfo[OCC_Filds_Logger_Description] is DBNull))
					des = (String)logInfo[OCC_Filds_Logger_Description];
				if (!(logInfo[OCC_Filds_Logger_Company] is DBNull))
					company = (String)logInfo[OCC_Filds_Logger_Company];
				if (!(logInfo[OCC_Filds_Logger_Street] is DBNull))
					street = (String)logInfo[OCC_Filds_Logger_Street];
				if (!(logInfo[OCC_Filds_Logger_ZIP] is DBNull))
					zip = (String)logInfo[OCC_Filds_Logger_ZIP];
				if (!(logInfo[OCC_Filds_Logger_City] is DBNull))
					city = (String)logInfo[OCC_Filds_Logger_City];
				if (!(logInfo[OCC_Filds_Logger_Phone] is DBNull))
					phone = (String)logInfo[OCC_Filds_Logger_Phone];

				switch (importOptions)
				{
					case ImportAllOptionsWindow.ImportOptions.IngnoreExists:
					case ImportAllOptionsWindow.ImportOptions.OverrideExists:
					case ImportAllOptionsWindow.ImportOptions.ResetDatabase:
						{
							var dbLoggerID = parent.DataAdapter.GetDataLoggerID(sn, des, company, street, zip, city, phone, "PDL", new Version(1, 0, 0, 0));
							if (dbLoggerID.HasValue)
							{
								serialNumber = dbLoggerID.Value;
							}
							else
							{
								serialNumber = parent.DataAdapter.InsertDataLoggerInfo(sn, des, company, street, zip, city, phone, "PDL", new Version(1, 0, 0, 0));
							}
							break;
						}
				}

			}
			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			// Messreihentypen importieren...
			for (int j = 0; j < recordHeaderTable.Rows.Count; j++)
			{
				DataRow recordInfo = recordHeaderTable.Rows[j];
				UInt64 oldID = UInt64.MaxValue;
				UInt64 newID = UInt64.MaxValue;
				String description = String.Empty;
				DateTime startTime = DateTime.Now;
				DateTime stopTime = DateTime.Now;
				UInt32 intervall = 0;
				// Every header from this format is inserted with measure kind 6, and with null as
				// the last InsertRecord argument.
				Byte measureKind = 6;

				if (!(recordInfo[OCC_Filds_RecH_Description] is DBNull))
					description = (String)recordInfo[OCC_Filds_RecH_Description];
				if (!(recordInfo[OCC_Filds_RecH_Start] is DBNull))
					startTime = (DateTime)recordInfo[OCC_Filds_RecH_Start];
				if (!(recordInfo[OCC_Filds_RecH_Stop] is DBNull))
					stopTime = (DateTime)recordInfo[OCC_Filds_RecH_Stop];
				if (!(recordInfo[OCC_Filds_RecH_Stop] is DBNull))
					stopTime = (DateTime)recordInfo[OCC_Filds_RecH_Stop];
				if (!(recordInfo[OCC_Filds_RecH_Interval] is DBNull))
				{
					// The interval is converted from TimeSpan to whole milliseconds, so 00:01:00
					// becomes 60000. Convert.ToUInt32 rounds the double, and an interval beyond
					// UInt32.MaxValue milliseconds throws OverflowException.
					TimeSpan test = (TimeSpan)recordInfo[OCC_Filds_RecH_Interval];
					intervall = Convert.ToUInt32(test.TotalMilliseconds);
				}
				switch (importOptions)
				{
					case ImportAllOptionsWindow.ImportOptions.IngnoreExists:
					case ImportAllOptionsWindow.ImportOptions.OverrideExists:
					case ImportAllOptionsWindow.ImportOptions.ResetDatabase:
						// The old key is the header's ID_RecordHeader. Measurement rows refer to
						// it through the column of the same name.
						oldID = Convert.ToUInt32(recordInfo["ID_RecordHeader"]);
						// An existing record with the same logger, description and times is not
						// imported again, and neither are its measurements; with override
						// existing it is removed and imported again.
						var dbRecordID = RemoveOverriddenRecord(parent, importOptions, parent.DataAdapter.GetRecordID(serialNumber, description, startTime, stopTime));
						if (!dbRecordID.HasValue)
						{
							newID = parent.DataAdapter.InsertRecord(serialNumber, description, startTime, stopTime, intervall, measureKind, null);
						}
						break;
				}
				// Only records inserted in this run get an entry and a later count restore.
				if (newID != UInt64.MaxValue)
				{
					RecordInfo recInfo = new RecordInfo();
					recInfo.ID = newID;
					recInfo.StartTime = startTime;
					recInfo.Interval = intervall;
					dictRecords.Add(oldID, recInfo);
					listReRecordsDone.Add(newID);
				}
			}
			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			// messNr counts per record and is kept in each RecordInfo. Each stamp is start
			// + messNr × interval, e.g. start 08:00, interval 60000, messNr 3 gives 08:03.
			UInt32 messNr = 0;
			foreach (DataRow messData in recordTable.Rows)
			{
				Single? preasure = null;
				Single? temperature = null;
				UInt32? pulse = null;

				// The UInt32 key widens to UInt64 for the dictionary lookup, so header and
				// measurement IDs compare by value.
				UInt32 oldID = Convert.ToUInt32(messData["ID_RecordHeader"]);
				if (!(messData[OCC_Filds_RecPreDatLog_ID_Preasure] is DBNull))
				{
					Single val = Convert.ToSingle(messData[OCC_Filds_RecPreDatLog_ID_Preasure]);
					// The pressure goes through PreasureValueConverter.ConvertMilliBarToBar before
					// it is stored. Temperature and pulse are stored as read.
					preasure = (Single)PreasureValueConverter.ConvertMilliBarToBar(val);
				}
				if (!(messData[OCC_Filds_RecPreDatLog_ID_Temperature] is DBNull))
					temperature = Convert.ToSingle(messData[OCC_Filds_RecPreDatLog_ID_Temperature]);
				if (!(messData[OCC_Filds_RecPreDatLog_ID_Pulse] is DBNull))
					pulse = Convert.ToUInt32(messData[OCC_Filds_RecPreDatLog_ID_Pulse]);

				if (dictRecords.ContainsKey(oldID))
				{
					RecordInfo recInfo = dictRecords[oldID];
					messNr = recInfo.MessNr;
					// The timestamp is computed, not read. A counter value of 0 stamps the
					// measurement at the header's start time.
					DateTime stamp = recInfo.StartTime.AddMilliseconds(messNr * recInfo.Interval);
					parent.DataAdapter.InsertPreDatLogMeasurement(recInfo.ID, messNr, stamp, preasure, temperature, pulse);
					messNr++;
					recInfo.MessNr = messNr;
				}

			}
			// After all measurements, the count of each inserted record is restored. The ID is
			// cast to UInt32 for this call.
			foreach (UInt64 id in listReRecordsDone)
			{
				UInt32 rcID = (UInt32)id;
				parent.DataAdapter.RestoreRecordMeasureCount(rcID);
			}

			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			return true;
		}

		private static Boolean ImportOldHyDatLogXml(ImportAllFromXml parent, DataSet ds, ImportAllOptionsWindow.ImportOptions importOptions)
		{
			// Daten initialisieren
			DataTable dataLoggerTable = null;
			DataTable recordHeaderTable = null;
			DataTable recordTable = null;
			Dictionary<UInt64, RecordInfo> dictRecords = new Dictionary<UInt64, RecordInfo>();

			// As in the PreDatLog routine, this holds the database ID of the last logger row, and
			// every header below is attached to it.
			UInt64 serialNumber = UInt64.MaxValue;
			double actualStep = 7;
			double maxStep = 2;

			List<UInt64> listReRecordsDone = new List<UInt64>();


			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			// Testen ob alle nötigen Daten vorliegen...
			if (ds.Tables.Contains(OCC_TableName_Logger))
				dataLoggerTable = ds.Tables[OCC_TableName_Logger];
			else
				return false;
			if (ds.Tables.Contains(OCC_TableName_RecordHeader))
				recordHeaderTable = ds.Tables[OCC_TableName_RecordHeader];
			else
				return false;
			if (ds.Tables.Contains(OCC_TableName_Record))
				recordTable = ds.Tables[OCC_TableName_Record];
			else
				return false;

			// albzeitdaten importieren...
			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;
			for (uint i = 0; i < dataLoggerTable.Rows.Count; i++)
			{
				DataRow logInfo = dataLoggerTable.Rows[(int)i];
				String sn = String.Empty;
				String des = String.Empty;
				String company = String.Empty;
				String street = String.Empty;
				String zip = String.Empty;
				String city = String.Empty;
				String phone = String.Empty;

				if (!(logInfo[OCC_Filds_Logger_SerialNumber] is DBNull))
					sn = DataConverter.ParseSerialNumber((String)logInfo[OCC_Filds_Logger_SerialNumber]);
				if (!(logInfo[OCC_Filds_Logger_Description] is DBNull))
					des = (String)logInfo[OCC_Filds_Logger_Description];
				if (!(logInfo[OCC_Filds_Logger_Company] is DBNull))
					company = (String)logInfo[OCC_Filds_Logger_Company];
				if (!(logInfo[OCC_Filds_Logger_Street] is DBNull))
					street = (String)logInfo[OCC_Filds_Logger_Street];
				if (!(logInfo[OCC_Filds_Logger_ZIP] is DBNull))
					zip = (String)logInfo[OCC_Filds_Logger_ZIP];
				if (!(logInfo[OCC_Filds_Logger_City] is DBNull))
					city = (String)logInfo[OCC_Filds_Logger_City];
				if (!(logInfo[OCC_Filds_Logger_Phone] is DBNull))
					phone = (String)logInfo[OCC_Filds_Logger_Phone];

				switch (importOptions)
				{
					case ImportAllOptionsWindow.ImportOptions.IngnoreExists:
					case ImportAllOptionsWindow.ImportOptions.OverrideExists:
					case ImportAllOptionsWindow.ImportOptions.ResetDatabase:
						{
							// Same matching as the PreDatLog path, but with the type name
							// "HyDatLog".
							var dbLoggerID = parent.DataAdapter.GetDataLoggerID(sn, des, company, street, zip, city, phone, "HyDatLog", new Version(1, 0, 0, 0));
							if (dbLoggerID.HasValue)
							{
								serialNumber = dbLoggerID.Value;
							}
							else
							{
								serialNumber = parent.DataAdapter.InsertDataLoggerInfo(sn, des, company, street, zip, city, phone, "HyDatLog", new Version(1, 0, 0, 0));
							}
							break;
						}
				}

			}
			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			// Messreihentypen importieren...
			for (int j = 0; j < recordHeaderTable.Rows.Count; j++)
			{
				DataRow recordInfo = recordHeaderTable.Rows[j];
				UInt64 oldID = UInt64.MaxValue;
				UInt64 newID = UInt64.MaxValue;
				String description = String.Empty;
				DateTime startTime = DateTime.Now;
				DateTime stopTime = DateTime.Now;
				UInt32 intervall = 0;
				Byte measureKind = 6;

				if (!(recordInfo[OCC_Filds_RecH_Description] is DBNull))
					description = (String)recordInfo[OCC_Filds_RecH_Description];
				if (!(recordInfo[OCC_Filds_RecH_Start] is DBNull))
					startTime = (DateTime)recordInfo[OCC_Filds_RecH_Start];
				if (!(recordInfo[OCC_Filds_RecH_Stop] is DBNull))
					stopTime = (DateTime)recordInfo[OCC_Filds_RecH_Stop];
				if (!(recordInfo[OCC_Filds_RecH_Stop] is DBNull))
					stopTime = (DateTime)recordInfo[OCC_Filds_RecH_Stop];
				// Unlike the PreDatLog layout, the interval here is read as a plain number, not as
				// a TimeSpan.
				if (!(recordInfo[OCC_Filds_RecH_Interval] is DBNull))
					intervall = Convert.ToUInt32(recordInfo[OCC_Filds_RecH_Interval]);

				switch (importOptions)
				{
					case ImportAllOptionsWindow.ImportOptions.IngnoreExists:
					case ImportAllOptionsWindow.ImportOptions.OverrideExists:
					case ImportAllOptionsWindow.ImportOptions.ResetDatabase:
						// Headers of this layout are keyed by their OID column. Measurement rows
						// still link through ID_RecordHeader, so those values must match OID.
						oldID = Convert.ToUInt32(recordInfo["OID"]);
						var dbRecordID = RemoveOverriddenRecord(parent, importOptions, parent.DataAdapter.GetRecordID(serialNumber, description, startTime, stopTime));
						if (!dbRecordID.HasValue)
						{
							newID = parent.DataAdapter.InsertRecord(serialNumber, description, startTime, stopTime, intervall, measureKind, null);
						}
						break;
				}
				if (newID != UInt64.MaxValue)
				{
					RecordInfo recInfo = new RecordInfo();
					recInfo.ID = newID;
					recInfo.StartTime = startTime;
					recInfo.Interval = intervall;
					dictRecords.Add(oldID, recInfo);
					listReRecordsDone.Add(newID);
				}
			}
			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			foreach (DataRow messData in recordTable.Rows)
			{
				Single? preasure = null;
				Single? pulse = null;
				// The number is always overwritten from RecordSequence below. The initial value is
				// never stored.
				UInt32 messNr = UInt32.MaxValue;

				UInt32 oldID = Convert.ToUInt32(messData["ID_RecordHeader"]);
				if (!(messData[OCC_Filds_RecPreDatLog_ID_Preasure] is DBNull))
				{
					Single val = Convert.ToSingle(messData[OCC_Filds_RecPreDatLog_ID_Preasure]);
					preasure = (Single)PreasureValueConverter.ConvertMilliBarToBar(val);
				}
				if (!(messData[OCC_Filds_RecPreDatLog_ID_Pulse] is DBNull))
				{
					// The pulse column goes through
					// FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour and is passed as
					// the second value of the measurement.
					Single val = Convert.ToSingle(messData[OCC_Filds_RecPreDatLog_ID_Pulse]);
					pulse = (Single)FlowValueConverter.ConvertLiterPerMinuteToCubicMeterPerHour(val);
				}

				// Sequence number and timestamp come from the file. Both are read before the
				// record check, so a DBNull MeasureTime throws InvalidCastException even for a row
				// whose record is skipped, and that ends the whole import.
				messNr = Convert.ToUInt32(messData[OCC_Filds_RecPreDatLog_ID_RecordSequence]);
				DateTime stamp = (DateTime)messData[OCC_Filds_RecPreDatLog_ID_MeasureTime];

				if (dictRecords.ContainsKey(oldID))
				{
					RecordInfo recInfo = dictRecords[oldID];
					parent.DataAdapter.InsertHyDatLogMeasurement(recInfo.ID, messNr, stamp, preasure, pulse, null, null);
				}

			}
			foreach (UInt64 id in listReRecordsDone)
			{
				UInt32 rcID = (UInt32)id;
				parent.DataAdapter.RestoreRecordMeasureCount(rcID);
			}

			parent.OnProcessing(new ProcessStateEventArgs(maxStep, actualStep));
			maxStep++;

			return true;
		}

		private static Boolean ImportPRNFile(ImportAllFromXml parent, DataSet ds, ImportAllOptionsWindow.ImportOptions importOptions)
		{
			// Parsing throws on any format error, before anything is written to the database.
			// Every call then inserts a fresh record; no existing record is looked up here.
			PRNData prnData = null;

			prnData = ParsePRNFile(parent.ImportFileName);

			String serialNumber;
			String typeName = "HyDatLog";

			// Only the last six characters of the serial number identify the logger, so
			// "0012345678" becomes "345678". The full serial number is stored as the logger's
			// description when a new logger is inserted.
			if (prnData.SerialNumber.Length > 6)
				serialNumber = prnData.SerialNumber.Substring(prnData.SerialNumber.Length - 6);
			else
				serialNumber = prnData.SerialNumber;

			var dbLoggerID = parent.DataAdapter.GetDataLoggerID(serialNumber, typeName);
			if (!dbLoggerID.HasValue)
			{
				dbLoggerID = parent.DataAdapter.InsertDataLoggerInfo(serialNumber, prnData.SerialNumber, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, typeName, new Version(1, 0, 0, 0));
			}

			// The record takes its times, interval, measure inputs and total flow from the parsed
			// file, and all measurements are attached to the returned ID.
			UInt64 recordHeaderInDB = parent.DataAdapter.InsertRecord(dbLoggerID.Value, prnData.Description, prnData.StartTime, prnData.StopTime, prnData.MeasureInterval, prnData.MeasureInputs, prnData.TotalFlow);

			foreach (PRNDataMeasure measurment in prnData.Measurements)
			{
				parent.DataAdapter.InsertHyDatLogMeasurement(recordHeaderInDB, measurment.Number, measurment.Stamp, measurment.Preassure, measurment.Flow, null, null);
			}
			// The count is restored once, after all measurements of the single record are
			// inserted.
			parent.DataAdapter.RestoreRecordMeasureCount(recordHeaderInDB);

			return true;
		}

		/// <summary>
		/// One data row of the PRN table: its running number, its timestamp, and pressure and flow,
		/// each null when its column is absent.
		/// </summary>
		private class PRNDataMeasure
		{

			public UInt64 Number;
			public DateTime Stamp;
			public Single? Preassure;
			public Single? Flow;
		}
		/// <summary>
		/// Header values and measurements of one PRN file, as filled by ParsePRNFile.
		/// </summary>
		private class PRNData
		{
			public String SerialNumber;
			public DateTime StartTime;
			public DateTime StopTime;
			public String Description;
			public UInt32 MeasureInterval;
			public Byte MeasureInputs;
			public Single? TotalFlow;
			public PRNDataMeasure[] Measurements;

		}

		/// <summary>
		/// Parst die PRN-Datei
		/// </summary>
		private static PRNData ParsePRNFile(String fileName)
		{
			// Header values are found by regular expressions over the whole text. The table starts
			// at the "Nr" header line, and its rows are split on line breaks and tabs.
			PRNData result = new PRNData();

			List<PRNDataMeasure> measure = new List<PRNDataMeasure>();

			String content = String.Empty;
			String sub;
			String[] rowSplits;

			List<String[]> row_Splits = new List<String[]>();
			Match match_Handler;

			Int32 colNummer = -1;
			Int32 colDatum = -1;
			Int32 colZeit = -1;
			Int32 colPreasure = -1;
			Int32 colFlow = -1;

			NumberFormatInfo fi;
			Single totalFlow = 0;

			// Pressure and flow fields use a comma as decimal separator. With this format "1,25"
			// parses as 1.25 whatever the current culture is.
			fi = new NumberFormatInfo();
			fi.NumberDecimalSeparator = ",";
			fi.CurrencyGroupSeparator = String.Empty;

			// The whole file is read into memory because the header regexes search the complete
			// text.
			using (StreamReader sr = new StreamReader(fileName, Encoding.UTF7))
			{
				content = sr.ReadToEnd();
				sr.Close();
			}

			// Serial Number
			match_Handler = Regex.Match(content, @"^\s*\""(Serien\sNr\.)\""\s*\""([0-9]+)\""\s*$",
				RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
			// A header line must consist only of quoted fields, for example "Serien Nr." followed
			// by a quoted digit string. Multiline anchors ^ and $ to lines, and the trailing \s*
			// also absorbs the \r of CRLF line breaks. A missing serial number aborts the parse.
			if (!match_Handler.Success)
				throw new Exception("Unzulässiges PRN-Format. Die Seriennummer konnte nicht gefunden werden.");
			else
				result.SerialNumber = match_Handler.Groups[2].Value;


			// Start Zeit
			match_Handler = Regex.Match(content, @"^\s*\""(vom)\""\s*\""([0-9]{2}\.[0-9]{2}\.[0-9]{4})\""\s*\""([0-9]{2}\:[0-9]{2}\:[0-9]{2})\""\s*$",
				RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
			// The start line is "vom" followed by a quoted date and a quoted time. Both are joined
			// and parsed exactly as dd.MM.yyyy HH:mm:ss, so one-digit days or hours do not match.
			if (!match_Handler.Success)
				throw new Exception("Unzulässiges PRN-Format. Die Startzeit konnte nicht gefunden werden.");
			else
				result.StartTime = DateTime.ParseExact(match_Handler.Groups[2].Value + " " + match_Handler.Groups[3].Value, "dd.MM.yyyy HH:mm:ss", null);


			// Stop Zeit
			match_Handler = Regex.Match(content, @"^\s*\""(bis)\""\s*\""([0-9]{2}\.[0-9]{2}\.[0-9]{4})\""\s*\""([0-9]{2}\:[0-9]{2}\:[0-9]{2})\""\s*$",
				RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
			// The stop line has the same shape as the start line, under "bis", and is also
			// required.
			if (!match_Handler.Success)
				throw new Exception("Unzulässiges PRN-Format. Die Stopzeit konnte nicht gefunden werden.");
			else
				result.StopTime = DateTime.ParseExact(match_Handler.Groups[2].Value + " " + match_Handler.Groups[3].Value, "dd.MM.yyyy HH:mm:ss", null);

			// Description
			match_Handler = Regex.Match(content, "^\\s*\\\"(Bezeichnung)\\\"\\s*\\\"([a-zA-ZäöüÄÖÜß]+)\\\"\\s*$",
				 RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
			// The description is optional and matches only letters, including umlauts and ß. A
			// description containing spaces or digits does not match and becomes empty.
			if (match_Handler.Success)
				result.Description = match_Handler.Groups[2].Value;
			else
				result.Description = String.Empty;

			// Find measure table
			match_Handler = Regex.Match(content, "^\\s*\\\"Nr\\\"\\s*.*$",
				RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
			// The measure table begins at the first line starting with a quoted "Nr". Everything
			// from there to the end of the file is treated as the table.
			if (!match_Handler.Success)
				throw new Exception("Unzulässiges PRN-Format. Es konnten keine Meßdaten gefunden werden.");
			else
				sub = content.Substring(match_Handler.Index);

			// Splitting on both \r and \n while removing empty entries means CRLF line breaks and
			// blank lines leave no empty rows.
			rowSplits = sub.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (String row in rowSplits)
			{
				// Fields are tab-separated. None keeps empty fields, so column indexes stay
				// aligned with the header.
				String[] colSplits = row.Split(new char[] { '\t' }, StringSplitOptions.None);
				row_Splits.Add(colSplits);
			}

			// With more than two rows, every row after the header must have the header's column
			// count. Otherwise the offending line is put into the exception text.
			if (row_Splits.Count > 2 || row_Splits[0] == null || row_Splits[0].Length == 0)
			{
				for (int i = 1; i < row_Splits.Count; i++)
				{
					if (row_Splits[i] == null || row_Splits[i].Length != row_Splits[0].Length)
						throw new Exception("Unzulässiges PRN-Format. Die Meßdaten müssen immer mit der gleichen Spaltenanzahl angegeben werden.\r\n" + rowSplits[i]);
				}
			}

			// Header names match case-insensitively, with or without quotes. If a name appears
			// twice, the later column wins.
			for (int i = 0; i < row_Splits[0].Length; i++)
			{
				System.Diagnostics.Debug.WriteLine(row_Splits[0][i]);
				if (String.Compare("\"Nr\"", row_Splits[0][i], true) == 0 || String.Compare("Nr", row_Splits[0][i], true) == 0)
					colNummer = i;
				else if (String.Compare("\"Datum\"", row_Splits[0][i], true) == 0 || String.Compare("Datum", row_Splits[0][i], true) == 0)
					colDatum = i;
				else if (String.Compare("\"Zeit\"", row_Splits[0][i], true) == 0 || String.Compare("Zeit", row_Splits[0][i], true) == 0)
					colZeit = i;
				else if (String.Compare("\"Druck\"", row_Splits[0][i], true) == 0 || String.Compare("Druck", row_Splits[0][i], true) == 0)
					colPreasure = i;
				else if (String.Compare("\"Durchfluß\"", row_Splits[0][i], true) == 0 || String.Compare("Durchfluß", row_Splits[0][i], true) == 0)
					colFlow = i;
			}
			// Number, date and time columns are required.
			if (colNummer == -1)
				throw new Exception("Unzulässiges PRN-Format. Es konnte keine \"Nr\"-Spalte gefunden werden.");
			if (colDatum == -1)
				throw new Exception("Unzulässiges PRN-Format. Es konnte keine \"Datum\"-Spalte gefunden werden.");
			if (colZeit == -1)
				throw new Exception("Unzulässiges PRN-Format. Es konnte keine \"Zeit\"-Spalte gefunden werden.");

			// At least one value column, pressure or flow, is required.
			if (colPreasure == -1 && colFlow == -1)
				throw new Exception("Unzulässiges PRN-Format. Es konnte keine Spalte mit Meßdaten gefunden werden.");

			// Row 0 is the header and row 1 is not read as data, so measurements start at index 2.
			// A table with only a header yields no measurements.
			for (int i = 2; i < row_Splits.Count; i++)
			{
				PRNDataMeasure data = new PRNDataMeasure();
				// Only the date and time fields have their quotes trimmed. A quoted or empty
				// number field makes Convert.ToUInt32 throw FormatException.
				data.Number = Convert.ToUInt32(row_Splits[i][colNummer]);
				String dateString = row_Splits[i][colDatum].Trim(new char[] { '\"' }) + " " + row_Splits[i][colZeit].Trim(new char[] { '\"' });

				data.Stamp = DateTime.ParseExact(dateString, "dd.MM.yyyy HH:mm:ss", null);

				// An empty value field makes Convert.ToSingle throw, which aborts the whole parse.
				if (colPreasure != -1)
					data.Preassure = Convert.ToSingle(row_Splits[i][colPreasure], fi);

				if (colFlow != -1)
				{
					Single f = Convert.ToSingle(row_Splits[i][colFlow], fi);
					data.Flow = f;
					totalFlow += f;
				}

				measure.Add(data);
			}

			// The measure inputs value depends on which columns exist: both gives 5, pressure only
			// gives 1, and flow only gives 2. The case with neither column was rejected above.
			if (colFlow != -1 && colPreasure != -1)
				result.MeasureInputs = 5;
			else if (colFlow == -1 && colPreasure != -1)
				result.MeasureInputs = 1;
			else
				result.MeasureInputs = 2;

			// The interval comes from the first two timestamps, so 08:00:00 and 08:00:30 give
			// 30000 ms. With fewer than two measurements the whole span from start to stop is used
			// instead.
			if (measure.Count >= 2)
			{
				TimeSpan ts = measure[1].Stamp - measure[0].Stamp;
				result.MeasureInterval = (UInt32)ts.TotalMilliseconds;
			}
			else
			{
				TimeSpan ts = result.StopTime - result.StartTime;
				result.MeasureInterval = (UInt32)ts.TotalMilliseconds;
			}

			if (result.MeasureInterval == 0)
				result.MeasureInterval = 1000; // default 1 sek.

			// Measurements keep file order. The number column is stored as read, not renumbered.
			result.Measurements = measure.ToArray();


			return result;
		}
		#endregion




	}
}
