using System;

namespace TELTAVIO.Devices
{
  /// <summary>
  /// Enthält alle Konstanten für das Pre-DatLog  
  /// </summary>
  public static class PreDatlogConst
  {
    /// <summary>
    /// Builds a new array on every call, so callers that look codes up often pay for the allocation
    /// each time. The list includes the two Nack codes, so a reply carrying one of those byte pairs
    /// resolves like any other code.
    /// </summary>
    public static OperationCodeID[] GetOperationCodeIDs()
    {
      // Order matters for GetOPCID: the first entry with a matching byte pair wins.
      // SetHardwareConfig and NackOperationCode.InvalidHardwareConfig both use 0x24/3, so the pair
      // (0x24, 3) always resolves to SetHardwareConfig, which comes earlier.
      return new OperationCodeID[]
      {
        OperationCode.GetDateTime, OperationCode.SetDateTime,
        OperationCode.GetDescription, OperationCode.SetDescription,
        OperationCode.GetCompany, OperationCode.SetCompany,
        OperationCode.GetStreet, OperationCode.SetStreet,
        OperationCode.GetZipCode, OperationCode.SetZipCode,
        OperationCode.GetLocation, OperationCode.SetLocation,
        OperationCode.GetPhone, OperationCode.SetPhone,

        OperationCode.GetMeasureInputs, OperationCode.SetMeasureInputs,
        OperationCode.GetLighting, OperationCode.SetLighting,
        OperationCode.GetStandbyTime, OperationCode.SetStandbyTime,
        OperationCode.GetDisplayBrightness, OperationCode.SetDisplayBrightness,
        OperationCode.GetDisplayContrast, OperationCode.SetDisplayContrast,
        OperationCode.GetSerialNumber,
        OperationCode.GetMeasureInterval, OperationCode.SetMeasureInterval,
        OperationCode.GetTCMName, OperationCode.SetTCMName,
        OperationCode.GetTCMStartTime, OperationCode.SetTCMStartTime,
        OperationCode.GetTCMStopTime, OperationCode.SetTCMStopTime,
        OperationCode.GetFirmwareVersion, 
        OperationCode.GetRecordCount,
        OperationCode.GetRecordName, 
        OperationCode.GetMeasureCount, 
        OperationCode.GetRecordInterval, 
        OperationCode.GetRecordStartTime, 
        OperationCode.GetRecordStopTime, 
        OperationCode.GetRecordMeasureInputs, 
        OperationCode.GetOnlineMeasurement,
        OperationCode.GetFirst_Record_MeasurePackage, 
        OperationCode.GetNext_Record_MeasurePackage, 
        OperationCode.Download_MeasurementsAtRecording,
      
        OperationCode.CmdStartMeasureWithoutStore,
        OperationCode.CmdStartMeasureAndStore, 
        OperationCode.CmdStopMeasureAndTimer, 
        OperationCode.CmdDelete_Last_Record, 
        OperationCode.CmdClear_Records, 
        OperationCode.CmdStartTimer,
      
        OperationCode.CmdInitLoadSplineData, 
        OperationCode.GetSplineDataItem,

        OperationCode.CmdButtonSimulation, 
        OperationCode.CmdRestoreFactorySettings, 
        OperationCode.SetHardwareConfig,
        OperationCode.GetHardwareConfig,
        OperationCode.GetZeroThreshold,
        OperationCode.SetZeroThreshold,
        OperationCode.SetPCVItems,
        OperationCode.GetPCVItems,
        NackOperationCode.InvalidPassword,
        NackOperationCode.InvalidHardwareConfig,
        OperationCode.GetCurrentRecordID,
        OperationCode.GetCurrentRecordInterval,
        OperationCode.GetCurrentRecordStartTime,
        OperationCode.GetCurrentRecordMeasurementCount,
        OperationCode.GetCurrentRecordFirstMeasurementData,
        OperationCode.GetCurrentRecordNextMeasurementData,
        OperationCode.GetCurrentMeasureInputs,
        OperationCode.GetMemoryRecordPosition,
        OperationCode.GetMeasureMemoryData,
        OperationCode.GetMemoryInfo,
        OperationCode.SetMemoryUnlock,
        OperationCode.SetMemoryLock,
        OperationCode.GetMemoryRecordTableAddress,
        OperationCode.GetMemoryMaximumBlockSize,
        OperationCode.CmdResetBuffers,
        OperationCode.GetI2CAddressPS,
        OperationCode.SetI2CAddressPS,
        OperationCode.GetI2CAddressADC,
        OperationCode.SetI2CAddressADC,
        OperationCode.GetActualAbsoluteSensorOffset,
        OperationCode.GetRecordAbsoluteSensorOffset
      };
    }
  
    /// <summary>
    /// Finds the code definition for a received two-byte operation code by a linear search over
    /// GetOperationCodeIDs. Returns null when no entry matches, so callers must handle unknown
    /// codes.
    /// </summary>
    public static OperationCodeID GetOPCID(byte opc1, byte opc2)
    {
      // A fresh array each call; nothing is cached between lookups.
      var ids = PreDatlogConst.GetOperationCodeIDs();
      foreach (OperationCodeID id in ids)
      {
        // Both bytes must match; a shared first byte such as 4 or 0x24 alone identifies nothing.
        if ((id.OPC1 == opc1) && (id.OPC2 == opc2))
          return id;
      }
      // Reached for any byte pair not in the list, including codes defined in OperationCode but
      // left out of the list.
      return null;
    }

    /// <summary>
    /// Versionsnummern für Unterstützung
    /// </summary>
    public static class SupportVersion
    {
      /// <summary>
      /// Ab dieser Version wird der Zeitstempel für die Messwerte beim Auslesen des Aufzeichnungs-Speichers unterstützt
      /// </summary>
      public static Version DirectMemorySupportVersion = new Version(2, 0, 32, 0);

      /// <summary>
      /// Ab dieser Version wird das Lesen und Schreiben der I2C-Adressen (PS und AD) unterstützt.
      /// </summary>
      public static Version MinimumVersion_I2CAddress = new Version("2.1.1.0");

      /// <summary>
      /// Absoluter Sensor-Offset wird unterstützt
      /// </summary>
      public static Version AbsolutOffset = new Version(2, 0, 39, 0);
    }

    /// <summary>
    /// Konstanten, die für die Version PreDatLog=2.1
    /// </summary>
    public static class PreDatLogVersion
    {
      public static bool IsPreDatLog(Version value)
      {
        // A 2.2 device fails this test, so use PreDatLogExVersion.IsPreDatLogEx for that family.
        return (value.Major == 2) && (value.Minor == 1);
      }

      /// <summary>
      /// Mindestversion, die Zero-Threashold Sensoreigenschaften und Hardwarekonfigurationseigenschaften unterstützt
      /// </summary>
      public static readonly Version SupportZeroThreashold = new Version("2.1.24.0"); 
    }

    /// <summary>
    /// Konstanten, die für die Version PreDatLogEx=2.2
    /// </summary>
    public static class PreDatLogExVersion
    {
      /// <summary>
      /// True only for major 2 and minor 2, so it never overlaps with IsPreDatLog. Throws on a null
      /// value.
      /// </summary>
      public static bool IsPreDatLogEx(Version value)
      {
        return (value.Major == 2) && (value.Minor == 2);
      }

      /// <summary>
      /// Mindestversion, die Zero-Threashold Sensoreigenschaften und Hardwarekonfigurationseigenschaften unterstützt
      /// </summary>
      public static readonly Version SupportZeroThreashold = new Version("2.2.24.0");
    }

    /// <summary>
    /// Operationscode. (Get-,Set-,Cmd-Methoden)
    /// </summary>
    public static class OperationCode
    {
      /// <summary>
      /// Lesen des aktuellen Zeitstempels aus dem Basisgerät.
      /// </summary>
      public static readonly OperationCodeID GetDateTime
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 14, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Setzt den internen Zeitstempel des Basisgeräts.
      /// </summary>
      public static readonly OperationCodeID SetDateTime
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 13, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Liest die Beschriftung aus (aktuelle Seite).
      /// </summary>
      public static readonly OperationCodeID GetDescription
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 16, typeof(String), 0, 255 );

      /// <summary>
      /// stetzt eine Beschriftung 
      /// </summary>
      public static readonly OperationCodeID SetDescription
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 15, typeof(String), 0, 255 );

      /// <summary>
      /// Liest die Beschriftung aus (aktuelle Seite)
      /// </summary>
      public static readonly OperationCodeID GetCompany
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 18, typeof(String), 0, 255 );

      /// <summary>
      /// Setzt eine Beschriftung 
      /// </summary>
      public static readonly OperationCodeID SetCompany
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 17, typeof(String), 0, 255 );

      /// <summary>
      /// Liest die Beschriftung (aktuelle Seite)
      /// </summary>
      public static readonly OperationCodeID GetStreet
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 20, typeof(String), 0, 255 );

      /// <summary>
      /// Setzt eine Beschriftung 
      /// </summary>
      public static readonly OperationCodeID SetStreet
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 19, typeof(String), 0, 255 );

      /// <summary>
      /// Liest die Beschriftung (aktuelle Seite)
      /// </summary>
      public static readonly OperationCodeID GetZipCode
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 22, typeof(String), 0, 255 );

      /// <summary>
      /// Setzt eine Beschriftung 
      /// </summary>
      public static readonly OperationCodeID SetZipCode
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 21, typeof(String), 0, 255 );

      /// <summary>
      /// Liest die Beschriftung (aktuelle Seite)
      /// </summary>
      public static readonly OperationCodeID GetLocation
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 24, typeof(String), 0, 255 );

      /// <summary>
      /// Setzt eine Beschriftung 
      /// </summary>
      public static readonly OperationCodeID SetLocation
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 23, typeof(String), 0, 255 );

      /// <summary>
      /// Liest die Beschriftung (aktuelle Seite)
      /// </summary>
      public static readonly OperationCodeID GetPhone
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 26, typeof(String), 0, 255 );

      /// <summary>
      /// Setzt eine Beschriftung 
      /// </summary>
      public static readonly OperationCodeID SetPhone
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 25, typeof(String), 0, 255 );

      /// <summary>
      /// Liest Mess-Eingänge (aktuelle Seite)
      /// </summary>
      public static readonly OperationCodeID GetMeasureInputs
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 32, typeof(byte), 1, 1 );

      /// <summary>
      /// Setzt Mess-Eingänge 
      /// </summary>
      public static readonly OperationCodeID SetMeasureInputs
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 31, typeof(byte), 1, 1 );

      /// <summary>
      /// GET-Befehl für Beleuchtung
      /// </summary>
      public static readonly OperationCodeID GetLighting
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 35, typeof(byte), 1, 1 );

      /// <summary>
      /// SET-Befehl für Beleuchtung 
      /// </summary>
      public static readonly OperationCodeID SetLighting
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 34, typeof(byte), 1, 1 );

      /// <summary>
      /// GET-Befehl für StandbyTime 
      /// </summary>
      public static readonly OperationCodeID GetStandbyTime
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 8, typeof(byte), 1, 1 );

      /// <summary>
      /// SET-Befehl für StandbyTime
      /// </summary>
      public static readonly OperationCodeID SetStandbyTime
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 0x24, 7, typeof(byte), 1, 1 );

      /// <summary>
      /// GET-Befehl für Display Helligkeit
      /// </summary>
      public static readonly OperationCodeID GetDisplayBrightness
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 80, typeof(byte), 1, 1 );

      /// <summary>
      /// SET-Befehl für Display-Helligkeit
      /// </summary>
      public static readonly OperationCodeID SetDisplayBrightness
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 79, typeof(byte), 1, 1 );

      /// <summary>
      /// GET-Befehl für Display-Kontrast
      /// </summary>
      public static readonly OperationCodeID GetDisplayContrast
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 82, typeof(byte), 1, 1 );

      /// <summary>
      /// SET-Befehl für Display-Kontrast
      /// </summary>
      public static readonly OperationCodeID SetDisplayContrast
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 81, typeof(byte), 1, 1 );

      /// <summary>
      /// Liest die Seriennummer aus
      /// </summary>
      public static readonly OperationCodeID GetSerialNumber
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 1, 80, typeof(String), 1, 7 );

      /// <summary>
      /// Liest das Messintervall aus
      /// </summary>
      public static readonly OperationCodeID GetMeasureInterval
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 29, typeof(uint), 1, 4 );

      /// <summary>
      /// Schreibt das Messintervall
      /// </summary>
      public static readonly OperationCodeID SetMeasureInterval
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 28, typeof(uint), 1, 4 );

      /// <summary>
      /// Liest die den Bezeichner für die Mess-Aufzeichnung aus (MMC-Text)
      /// </summary>
      public static readonly OperationCodeID GetTCMName
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 37, typeof(String), 0, 255 );

      /// <summary>
      /// Setzt den Bezeichner für die Mess-Aufzeichnung(MMC-Text)
      /// </summary>
      public static readonly OperationCodeID SetTCMName
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 36, typeof(String), 0, 255 );

      /// <summary>
      /// Liest den Startzeitpunkt für MMC-Ereignis
      /// </summary>
      public static readonly OperationCodeID GetTCMStartTime
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 58, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Setzt den Startzeitpunkt für MMC-Ereignis
      /// </summary>
      public static readonly OperationCodeID SetTCMStartTime
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 57, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Liest den Endzeitpunkt für MMC-Ereignis
      /// </summary>
      public static readonly OperationCodeID GetTCMStopTime
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 60, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Setzt den Endzeitpunkt für MMC-Ereignis
      /// </summary>
      public static readonly OperationCodeID SetTCMStopTime
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 4, 59, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Liest den Firmware-Datensatz aus
      /// </summary>
      public static readonly OperationCodeID GetFirmwareVersion
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 65, typeof(String), 0, 255 );

      /// <summary>
      /// Liest die Anzahl der gespeicherten Datensätze (Aufzeichnungen) aus
      /// </summary>
      public static readonly OperationCodeID GetRecordCount
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 27, typeof(UInt32), 1, 4 );

      /// <summary>
      /// Liest den Namen einer Aufzeichnung aus
      /// </summary>
      public static readonly OperationCodeID GetRecordName
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 38, typeof(String), 1, 255 );

      /// <summary>
      /// Liest die Anzahl der gespeicherten Messwerte aus
      /// </summary>
      public static readonly OperationCodeID GetMeasureCount
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 40, typeof(UInt32), 1, 4 );

      /// <summary>
      /// Liest das Messintervall der Aufzeichnung aus
      /// </summary>
      public static readonly OperationCodeID GetRecordInterval
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 30, typeof(UInt32), 1, 4 );

      /// <summary>
      /// Liest den Startzeitpunkt der Aufzeichnung aus
      /// </summary>
      public static readonly OperationCodeID GetRecordStartTime
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 39, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Liest den Endzeitpunkt der Aufzeichnung aus
      /// </summary>
      public static readonly OperationCodeID GetRecordStopTime
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 42, typeof(TELTAVIODateTime), 6, 6 );

      /// <summary>
      /// Liest die Messeingänge einer Aufzeichnung aus
      /// </summary>
      public static readonly OperationCodeID GetRecordMeasureInputs
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 33, typeof(byte), 1, 1 );

      /// <summary>
      /// Liest die Online-Messwerte aus
      /// </summary>
      public static readonly OperationCodeID GetOnlineMeasurement
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 62, typeof(Byte[]), 0, 255 );

      /// <summary>
      /// Liest die Messwerte und das Zeitstempel des ersten Eintrages aus (Ab Pre-DatLog-Version 20.32)
      /// </summary>
      public static readonly OperationCodeID GetFirst_Record_MeasurePackage
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 7, 0, typeof(Byte[]),
                               0, // Nack ist möglich
                               255 );

      /// <summary>
      /// Liest die Messwerte und das Zeitstempel des nächsten Eintrages aus (Ab Pre-DatLog-Version 20.32)
      /// </summary>
      public static readonly OperationCodeID GetNext_Record_MeasurePackage
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 7, 1, typeof(Byte[]),
                               0, // Nack ist möglich
                               255 );

      /// <summary>
      /// Liest die Messwerte einer Aufzeichnung aus
      /// </summary>
      public static readonly OperationCodeID Download_MeasurementsAtRecording
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 7, 4, typeof(Byte[]), 0, 255 );

      
      /// <summary>
      /// Startet eine Messung ohne Speichern.
      /// </summary>
      public static readonly OperationCodeID CmdStartMeasureWithoutStore
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 4, 66 );

      /// <summary>
      /// Startet eine Messung mit Speichern.
      /// </summary>
      public static readonly OperationCodeID CmdStartMeasureAndStore
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 4, 77 );

      /// <summary>
      /// Stop Messung und Timer
      /// </summary>
      public static readonly OperationCodeID CmdStopMeasureAndTimer
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 4, 67 );

      /// <summary>
      /// Löscht die letzte Aufzeichnung
      /// </summary>
      public static readonly OperationCodeID CmdDelete_Last_Record
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 4, 76 );

      /// <summary>
      /// Löscht alle aufgezeichneten Daten
      /// </summary>
      public static readonly OperationCodeID CmdClear_Records
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 4, 75 );

      /// <summary>
      /// Startet Timer für eine Messung
      /// </summary>
      public static readonly OperationCodeID CmdStartTimer
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 4, 78 );

      /// <summary>
      /// Bereitet das Basisgerät auf den Download von Spline-Daten vor.
      /// </summary>
      public static readonly OperationCodeID CmdInitLoadSplineData
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 1, 66 );

      /// <summary>
      /// Liest 64 Byte-Daten aus dem Spline-Speicherbereich des Basisgerätes aus.
      /// </summary>
      public static readonly OperationCodeID GetSplineDataItem
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 1, 67, typeof(Byte[]), 0, 255 );

      /// <summary>
      /// Aktiviert des Basisgerätes aus.
      /// </summary>
      public static readonly OperationCodeID CmdButtonSimulation
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 1, typeof(Byte), 1, 1 );

      /// <summary>
      /// Command with no payload; as a Command it is built without a value type or length range.
      /// </summary>
      public static readonly OperationCodeID CmdRestoreFactorySettings
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 0x24, 2 );

      /// <summary>
      /// The write payload must be exactly 39 bytes, while the matching read returns exactly 30, so
      /// a read result cannot be written back unchanged.
      /// </summary>
      public static readonly OperationCodeID SetHardwareConfig
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 0x24, 3, typeof(Byte[]), 39, 39 );

      /// <summary>
      /// The reply must be exactly 30 bytes. A shorter Nack reply arrives under 0x24/3, not under
      /// this code.
      /// </summary>
      public static readonly OperationCodeID GetHardwareConfig
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 4, typeof(Byte[]), 30, 30 );

      /// <summary>
      /// Uses the same 8-byte layout as SetZeroThreshold. The support thresholds are
      /// SupportZeroThreashold in PreDatLogVersion and PreDatLogExVersion.
      /// </summary>
      public static readonly OperationCodeID GetZeroThreshold
            = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 0x10, typeof (Byte[]), 8, 8 );

      /// <summary>
      /// Exactly 8 bytes, the same layout as GetZeroThreshold, so a read value can be written back.
      /// </summary>
      public static readonly OperationCodeID SetZeroThreshold
            = new OperationCodeID( OperationCodeID.OperationKind.Write, 0x24, 0x11, typeof (Byte[]), 8, 8 );

      /// <summary>
      /// A Write code created without a value type or length range, unlike the other Write codes.
      /// </summary>
      public static readonly OperationCodeID SetPCVItems
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 0x24, 5 );

      /// <summary>
      /// The reply is variable length, from at least 14 bytes up to 255.
      /// </summary>
      public static readonly OperationCodeID GetPCVItems
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 6, typeof(Byte[]), 14, 255 );

      /// <summary>
      /// Read uses 10 and write uses 9 here, and the ADC pair uses 12 and 11, following the pattern
      /// where the read code is the write code plus one. Supported only from
      /// SupportVersion.MinimumVersion_I2CAddress.
      /// </summary>
      public static readonly OperationCodeID GetI2CAddressPS
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 10, typeof(Byte), 1, 1 );

      public static readonly OperationCodeID SetI2CAddressPS
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 0x24, 9, typeof(Byte), 1, 1 );


      /// <summary>
      /// Same one-byte read/write pattern as the PS address, with its own code pair.
      /// </summary>
      public static readonly OperationCodeID GetI2CAddressADC
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 12, typeof(Byte), 1, 1 );

      public static readonly OperationCodeID SetI2CAddressADC
        = new OperationCodeID( OperationCodeID.OperationKind.Write, 0x24, 11, typeof(Byte), 1, 1 );


      /// <summary>
      /// The codes for the current record use second bytes from 101 upward under group 4, separate
      /// from the stored-record codes such as 27 to 42.
      /// </summary>
      public static readonly OperationCodeID GetCurrentRecordID
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 117, typeof(UInt32), 1, 4 );

      public static readonly OperationCodeID GetCurrentRecordInterval
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 101, typeof(UInt32), 1, 4 );

      public static readonly OperationCodeID GetCurrentRecordStartTime
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 104, typeof(TELTAVIODateTime), 6, 6 );

      public static readonly OperationCodeID GetCurrentRecordMeasurementCount
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 105, typeof(UInt32), 1, 4 );

      /// <summary>
      /// The first and next pair is used the same way as GetFirst/GetNext_Record_MeasurePackage:
      /// call first once, then next repeatedly. A 0 minimum length allows an empty reply.
      /// </summary>
      public static readonly OperationCodeID GetCurrentRecordFirstMeasurementData
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 114, typeof(Byte[]), 0, 255 );

      public static readonly OperationCodeID GetCurrentRecordNextMeasurementData
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 115, typeof(Byte[]), 0, 255 );

      public static readonly OperationCodeID GetCurrentMeasureInputs
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 4, 102, typeof(byte), 1, 1 );

      /// <summary>
      /// Group 36 is written as 36 in decimal here and as 0x24 elsewhere; both are the same first
      /// byte.
      /// </summary>
      public static readonly OperationCodeID GetMemoryRecordPosition
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 48, typeof(byte[]), 7, 7 );

      /// <summary>
      /// Needs at least 1 byte, unlike the other Byte[] reads that accept 0.
      /// </summary>
      public static readonly OperationCodeID GetMeasureMemoryData
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 49, typeof(Byte[]), 1, 255 );

      public static readonly OperationCodeID GetMemoryInfo
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 50, typeof(Byte[]), 7, 7 );

      /// <summary>
      /// Declared as Read but created without a type or length range, so it carries no payload in
      /// either direction.
      /// </summary>
      public static readonly OperationCodeID SetMemoryUnlock
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 51 );

      public static readonly OperationCodeID SetMemoryLock
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 52 );

      public static readonly OperationCodeID GetMemoryRecordTableAddress
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 53, typeof(Byte[]), 8, 8 );

      /// <summary>
      /// A UInt32 with a fixed 4-byte length, whereas other UInt32 codes accept 1 to 4 bytes.
      /// </summary>
      public static readonly OperationCodeID GetMemoryMaximumBlockSize
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 54, typeof(UInt32), 4, 4 );

      public static readonly OperationCodeID CmdResetBuffers
        = new OperationCodeID( OperationCodeID.OperationKind.Command, 36, 65 );

      /// <summary>
      /// ReadOperation - Absoluter Sensor-Offset (aktuell).
      /// </summary>
      public static readonly OperationCodeID GetActualAbsoluteSensorOffset
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 80, typeof(float), 4, 4 );

      /// <summary>
      /// ReadOperation - Absoluter Sensor-Offset (persistenter Speicher der Aufzeichnung).
      /// </summary>
      public static readonly OperationCodeID GetRecordAbsoluteSensorOffset
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 36, 81, typeof(float), 4, 4 );


    }

    /// <summary>
    /// Konstanten für NAK Operations
    /// </summary>
    public static class NackOperationCode
    {
      /// <summary>
      /// Unproccessable Package. Invalid Password
      /// </summary>
      public static readonly OperationCodeID InvalidPassword
        = new OperationCodeID( OperationCodeID.OperationKind.Nack, 52, 7 );

      /// <summary>
      /// Nack bei Read-HWConfig
      /// </summary>
      public static readonly OperationCodeID InvalidHardwareConfig
        = new OperationCodeID( OperationCodeID.OperationKind.Read, 0x24, 3, typeof(Byte[]), 0, 5 );
    }

    public static class MeasureKind
    {
      /// <summary>
      /// Value 0 is a valid kind (temperature only), so 0 cannot mean "not set".
      /// </summary>
      public const byte SetT = 0x00;
      public const byte SetP = 0x01; // Druck
      public const byte SetI = 0x02; // Impuls
      public const byte SetPT = 0x03;
      public const byte SetTI = 0x04;
      public const byte SetPI = 0x05; // Druck + Impuls
      public const byte SetPTI = 0x06;
    }

    /// <summary>
    /// Leading byte values that mark the kind of a package.
    /// </summary>
    public static class PackageType
    {
      public const byte Query = 0x16;
      /// <summary>
      /// Two different acknowledge markers, 0x06 and 0x60; a receiver has to accept both.
      /// </summary>
      public const byte AnswerAck = 0x06;
      public const byte AnswerAck16 = 0x60;
      public const byte AnswerNack = 0x15;

    }

  }
}
