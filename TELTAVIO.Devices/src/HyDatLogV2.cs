/*
 * Reads recorded measurements, raw memory pages and live values from a HyDatLog V2 data logger,
 * using the request/reply calls inherited from HyDatLog. Each request goes through SendQuery, and
 * each reply is checked the same way. A null reply, a Nack package or an operation code other than
 * the one requested ends in a DataLoggerCmdException. ReadMeasurements first reads the record's
 * interval, start time, value count and input bit mask, then asks for measurement packages until
 * the count is reached. DownloadMemoryPage fetches one page in 96-byte segments, and
 * RTM_ReadMeasure polls one live value per interval, paced by the inherited RTM_StartTime,
 * RTM_Interval and RTM_MeasureCounter.
 */
namespace TELTAVIO.Devices {
    using System;
   using System.Collections.Generic;
   using System.Diagnostics;
   using TELTAVIO.Devices;
   using PELBEZA.ProgressInterface;

   /// <summary> HyDatLog V2 device class. </summary>
   public class HyDatLogV2 : HyDatLog {

        /// <summary> Default Constructor</summary>
        public HyDatLogV2() : base() {
        }

        /// <summary> Liest die Messeingänge des angegebenen Logger aus.</summary>
        /// <param name="recordIndex">Index des zu lesenden Aufzeichnungsblockes.</param>
        /// <returns>Bitcodierung siehe Definition von OperationCode.GetRecordMeasureInputs</returns>
        /// <exception cref="DataLoggerException">Es ist ein fehler bei der Kommunikation aufgetreten.</exception>
        public override byte ReadMeasureInputs(uint recordIndex) {
            // The returned byte is the input bit mask that ReadMeasurements switches on; its case
            // labels show the bits: 0x01 input 1, 0x04 input 2, 0x10 input 3, 0x20 input 4.
            return ReadByte(TELTAVIO.Devices.HyDatlogConst.OperationCode.GetRecordMeasureInputs, recordIndex);
        }

        /// <summary> Liest die den Grund des Meßende des angegebenen Logger aus.</summary>
        /// <param name="recordIndex">Index des zu lesenden Aufzeichnungsblockes.</param>
        /// <returns>Bitcodierung siehe Definition von OperationCode.GetRecordStopInfo</returns>
        /// <exception cref="DataLoggerException">Es ist ein fehler bei der Kommunikation aufgetreten.</exception>
        public virtual byte ReadRecordStopInfo(uint recordIndex) {
            // Same single-byte query as ReadMeasureInputs, here for the stop-reason code of the
            // given record.
            return ReadByte(TELTAVIO.Devices.HyDatlogConst.OperationCode.GetRecordStopInfo, recordIndex);
        }

        /// <summary> Liest die Meßwertefolge vom Datenlogger.</summary>
        /// <param name="recordIndex">Index des zu lesenden Aufzeichnungsblockes.</param>
        /// <param name="progressState"> Objekt das den den momentanen Verarbeitungsstad beschreibt.</param>
        /// <returns> Die Meßwertomgebung des Datenloggers</returns>
        override public DataLoggerMeasurement[] ReadMeasurements(uint recordIndex, IProgressState progressState) {
         LinkedList<DataLoggerMeasurement> lResult = new LinkedList<DataLoggerMeasurement>();

         byte[] lDataCmdData = new byte[4];
         UInt32 lMeasureCount;
         UInt32 lMeasureIndex = 0;
            UInt32 lInterval;
         OperationCodeID lOperationCode;
         // Budget of empty replies for the whole download; a non-empty package never resets it, so
         // the fourth empty reply in total ends the download, not the fourth in a row.
         byte lErrorCounter = 4;

            // Used as milliseconds below: each value's timestamp is the start time plus its
            // position times this interval.
            lInterval = ReadRecordInterval(recordIndex);

         TELTAVIODateTime lRecStartTime;
         try {
            lRecStartTime = ReadRecordStartTime(recordIndex);
                lRecStartTime.AddMillisecond(10);
         }
         catch (Exception ) {
            // If the start time cannot be read, a fixed fallback date is used so the values can
            // still be downloaded, with timestamps relative to it.
            lRecStartTime = new TELTAVIODateTime(1, 1, 15, 1, 0, 0);
         }

         // The loop below runs until at least this many values are collected, so a count of 0
         // returns an empty array without requesting any package.
         lMeasureCount = this.ReadRecordMeasureCount(recordIndex);
            byte lMeasureInputs = this.ReadMeasureInputs(recordIndex);

         // Firmware below major version 2 uses the older package operation codes; the first
         // request uses the GetFirst code and every later request uses the GetNext code.
         if (FirmwareVersion.Major < 2) {
            lOperationCode = HyDatlogConst.OperationCode.GetFirst_Record_MeasurePackage;
         }
         else {
            lOperationCode = HyDatlogConst.OperationCode.GetFirst_Record_V2_MeasurePackage;
         }

         // Each pass sends one request and appends every complete record in the reply, so one
         // package can bring several values.
         while (lResult.Count < lMeasureCount) {
            DataLoggerCommand lLogCmd = null;
            for (int i = 0; i < 4; i++) {
               // Encodes recordIndex big-endian into the 4-byte payload, most significant byte
               // first: recordIndex 0x0102 gives {0x00, 0x00, 0x01, 0x02}. The first request and
               // all following ones send the same payload.
               lDataCmdData[3 - i] = (byte)((recordIndex >> (i * 8)) & 0xFF);
            }

            try {
               lLogCmd = SendQuery(lOperationCode, lDataCmdData);
            }
            catch (Exception lEx) {
               throw new DataLoggerCmdException(lEx, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, lOperationCode);
            }

            if (lLogCmd == null) {
               throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, lOperationCode);
            }

            // A Nack package means the logger refused the request.
            if (lLogCmd.PackageType == HyDatlogConst.PackageType.AnswerNack) {
               throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.ErrorPackage, lOperationCode, lLogCmd);
            }
            // The reply must carry the operation code of the request; otherwise it answers some
            // other query.
            if (lLogCmd.OperationCode.OPC != lOperationCode.OPC) {
               throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, lOperationCode, lLogCmd);
            };

            // The switch to the GetNext code happens before the data is inspected, so even an
            // empty first reply moves on to GetNext requests.
            if (FirmwareVersion.Major < 2) {
               lOperationCode = HyDatlogConst.OperationCode.GetNext_Record_MeasurePackage;
            }
            else {
               lOperationCode = HyDatlogConst.OperationCode.GetNext_Record_V2_MeasurePackage;
            }

            byte[] lDataBuffer = (byte[])lLogCmd.Data;
            // An empty package delivers no values; it only uses up the error budget, and the loop
            // asks again.
            if (lDataBuffer.Length == 0) {
               lErrorCounter--;
               if (lErrorCounter <= 0) {
                  // If some values were already collected, they are passed in the
                  // IncompleateDownloadException with the record index, the count reached and the
                  // expected count, so a caller can keep them; with none, a plain
                  // DownloadMeasurementException is thrown.
                  if (lResult.Count > 0) {
                     DataLoggerMeasurement[] lDlMs = new DataLoggerMeasurement[lResult.Count];
                     lResult.CopyTo(lDlMs, 0);
                     throw new IncompleateDownloadException(DeviceTypeName, this.FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.", recordIndex, (UInt32)lResult.Count, lMeasureCount, lDlMs);
                  }
                  else {
                     throw new DownloadMeasurementException(DeviceTypeName, this.FirmwareVersion, "Die Messungen konnten nicht komplet heruntergeladen werden.");
                  }
               }
            }
            else {
               // This length check only writes a debug line and never stops the download; the
               // record loops below ignore trailing bytes that do not fill a whole record.
               if (((lDataBuffer.Length - 6) % 8) != 0) {
                  Debug.WriteLine("[HyDatLog.ReadMeasurements] Die Paketlänge ist nicht gerade. Länge=" + lDataBuffer.Length);
               }
               // The record layout follows the input mask, with 4 bytes per enabled input in input
               // order: 0x05 gives 8-byte records, 0x15 and 0x25 give 12-byte records, and 0x35
               // gives 16-byte records.
               switch (lMeasureInputs) {
                  case 0x05: {	// Measure Input1 & Input2
                        Debug.WriteLine("[HyDatLog.ReadMeasurements] ");
                        foreach (byte lByte in lDataBuffer) Debug.Write(String.Format(" {0:X2}", lByte));
                        Debug.WriteLine("");

                        // Walks whole 8-byte records only: a 38-byte reply yields records at
                        // offsets 0, 8, 16 and 24, and the remaining 6 bytes are skipped.
                        for (int i = 0; (i + 8) <= lDataBuffer.Length; i += 8) {
                           float lInput1 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i);
                           float lInput2 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 4);
                           TELTAVIODateTime lCurrRecTime;
                           try {
                              // The offset comes from the number of values already collected: with
                              // an interval of 1000, the fourth value (Count 3) gets start time
                              // plus 3000 ms. Count times lInterval is computed as a long, and
                              // Convert.ToUInt32 throws OverflowException for results above
                              // UInt32.MaxValue.
                              lCurrRecTime = lRecStartTime.AddMillisecond(Convert.ToUInt32(lResult.Count * lInterval));
                           }
                           catch (Exception lEx) {
                              // If adding the offset fails, a fixed base date is used with the
                              // same offset instead.
                              lCurrRecTime = new TELTAVIODateTime(1, 1, 15, 12, 0, 0);
                              lCurrRecTime = lCurrRecTime.AddMillisecond(Convert.ToUInt32(lResult.Count * lInterval));
                           }

                           HyDatLogMeasurement lCurrMeasure = new HyDatLogMeasurement(lMeasureIndex, lCurrRecTime, lInput1, lInput2);
                           lMeasureIndex++;
                           lResult.AddLast(lCurrMeasure);
                           // Progress advances one step per decoded value; a null progress state
                           // or step is simply skipped.
                           if ((progressState != null) && (progressState.ActualProgressStep != null)) {
                              progressState.ActualProgressStep.NextStep();
                           }
                        }
                     }
                     break;
                  case 0x35: {	// Measure Input1 & Input2 & Input3 & Input4
                        Debug.WriteLine("[HyDatLog.ReadMeasurements V2] ");
                        foreach (byte lByte in lDataBuffer) Debug.Write(String.Format(" {0:X2}", lByte));
                        Debug.WriteLine("");

                        for (int i = 0; (i + 16) <= lDataBuffer.Length; i += 16) {
                           float lInput1 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i);
                           float lInput2 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 4);
                           float lInput3 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 8);
                           float lInput4 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 12);
                           // Unlike the 0x05 case, no fallback date is used here, so a failing
                           // time calculation propagates out of ReadMeasurements.
                           HyDatLogV2Measurement lCurrMeasure = new HyDatLogV2Measurement(lMeasureIndex, lRecStartTime.AddMillisecond(Convert.ToUInt32(lResult.Count * lInterval)), lInput1, lInput2, lInput3, lInput4);
                           lMeasureIndex++;
                           lResult.AddLast(lCurrMeasure);
                           if ((progressState != null) && (progressState.ActualProgressStep != null)) {
                              progressState.ActualProgressStep.NextStep();
                           }
                        }
                     }
                     break;
                  case 0x25: {	// Measure Input1 & Input2 & Input4
                        Debug.WriteLine("[HyDatLog.ReadMeasurements V2] ");
                        foreach (byte lByte in lDataBuffer) Debug.Write(String.Format(" {0:X2}", lByte));
                        Debug.WriteLine("");

                        for (int i = 0; (i + 12) <= lDataBuffer.Length; i += 12) {
                           float lInput1 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i);
                           float lInput2 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 4);
                           float lInput4 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 8);
                           // Input 3 is not recorded in this mode, so it is passed as null, and
                           // the third float of each 12-byte record is input 4.
                           HyDatLogV2Measurement lCurrMeasure = new HyDatLogV2Measurement(lMeasureIndex, lRecStartTime.AddMillisecond(Convert.ToUInt32(lResult.Count * lInterval)), lInput1, lInput2, null, lInput4);
                           lMeasureIndex++;
                           lResult.AddLast(lCurrMeasure);
                           if ((progressState != null) && (progressState.ActualProgressStep != null)) {
                              progressState.ActualProgressStep.NextStep();
                           }
                        }
                     }
                     break;
                  case 0x15: {	// Measure Input1 & Input2 & Input3
                        Debug.WriteLine("[HyDatLog.ReadMeasurements V2] ");
                        foreach (byte lByte in lDataBuffer) Debug.Write(String.Format(" {0:X2}", lByte));
                        Debug.WriteLine("");

                        for (int i = 0; (i + 12) <= lDataBuffer.Length; i += 12) {
                           float lInput1 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i);
                           float lInput2 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 4);
                           float lInput3 = TELTAVIOConverter.DecodeHyDatLogSingle(lDataBuffer, i + 8);
                           // Here input 4 is absent and passed as null; the 12-byte record holds
                           // inputs 1, 2 and 3.
                           HyDatLogV2Measurement lCurrMeasure = new HyDatLogV2Measurement(lMeasureIndex, lRecStartTime.AddMillisecond(Convert.ToUInt32(lResult.Count * lInterval)), lInput1, lInput2, lInput3, null);
                           lMeasureIndex++;
                           lResult.AddLast(lCurrMeasure);
                           if ((progressState != null) && (progressState.ActualProgressStep != null)) {
                              progressState.ActualProgressStep.NextStep();
                           }
                        }
                     }
                     break;
                  default:
                     // Any other mask is rejected, but only once a non-empty package arrives; by
                     // then lOperationCode already holds the GetNext code, and that is the code
                     // the exception reports.
                     throw new DataLoggerCmdException(String.Format("Die Messungsart {0:X2} wird nicht unterstützt.", lMeasureInputs), DataLoggerCmdException.CommandErrorKind.NotSupported, lOperationCode, lLogCmd);
               }
            }
         }

         // The values are returned in the order they arrived.
         DataLoggerMeasurement[] lResultMeasurments = new DataLoggerMeasurement[lResult.Count];
         lResult.CopyTo(lResultMeasurments, 0);
         return lResultMeasurments;
      }

      /// <summary>Lädt die angegebene page in den angegeben Datenpuffer.</summary>
      /// <param name="pageNumber">Page-Nummer die gelesen werden soll (entspricht der URB).</param>
      /// <param name="pageData">Puffer für die Daten (mind. 1056 Bytes).</param>
      public void DownloadMemoryPage(UInt16 pageNumber, byte[] pageData) {
            // A page is 2 × 528 = 1056 bytes, exactly 11 segments of 96 bytes, so a larger buffer
            // gets only its first 1056 bytes written.
            if ((pageData == null) || (pageData.Length < 2 * 528)) {
                throw new ArgumentException("Der Puffer für die Page muss min. 1056 Byte groß sein.", "pageData");
            }
            byte[] lDataCmdData = new byte[4];
            // The byte address is the page number times the page size: page 3 starts at 3 × 1056 =
            // 3168. The UInt16 page number is promoted to int, and 65535 × 1056 still fits.
            UInt32 lPageAddress = Convert.ToUInt32(pageNumber * 2 * 528);

            // Eleven requests of 96 bytes each; for page 3 the addresses are 3168, 3264 and so on
            // up to 4128.
            for (int lPageSegment = 0; lPageSegment < 11; lPageSegment++) {
                DataLoggerCommand lLogCmd = null;
                for (int i = 0; i < 4; i++) {
                    // Same big-endian 4-byte encoding as in ReadMeasurements, here applied to the
                    // memory address.
                    lDataCmdData[3 - i] = (byte)((lPageAddress >> (i * 8)) & 0xFF);
                }
                try {
                    lLogCmd = SendQuery(HyDatlogConst.OperationCode.DownloadMemoryBlock, lDataCmdData);
                } catch (Exception lEx) {
                    throw new DataLoggerCmdException(lEx, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, HyDatlogConst.OperationCode.DownloadMemoryBlock);
                }

                if (lLogCmd == null) {
                    throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, HyDatlogConst.OperationCode.DownloadMemoryBlock);
                }

                if (lLogCmd.PackageType == HyDatlogConst.PackageType.AnswerNack) {
                    throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.ErrorPackage, HyDatlogConst.OperationCode.DownloadMemoryBlock, lLogCmd);
                } else if (lLogCmd.OperationCode.OPC != HyDatlogConst.OperationCode.DownloadMemoryBlock.OPC) {
                    throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, HyDatlogConst.OperationCode.DownloadMemoryBlock, lLogCmd);
                } else {
                    byte[] lDataBuffer = (byte[])lLogCmd.Data;

                    // Each reply must hold exactly 96 bytes; any other length throws and leaves in
                    // pageData only the segments copied so far.
                    if (lDataBuffer == null || lDataBuffer.Length != 96) {
                        throw new DataLoggerCmdException("Es wurde eine ungültige Daten vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, HyDatlogConst.OperationCode.DownloadMemoryBlock, lLogCmd);
                    }

                    for (int lMemIndex = 0; lMemIndex < 96; ++lMemIndex) {
                        // Segment n lands at offset n × 96, so segment 10 fills bytes 960 to 1055.
                        pageData[(lPageSegment * 96) + lMemIndex] = lDataBuffer[lMemIndex];
                    }
                    lPageAddress = Convert.ToUInt32(lPageAddress + 96);
                }
            }
        }

      /// <summary> Liest eine Messung im RealTimeModus. </summary>
        /// <returns> Die Messung.</returns>
        /// <exception cref="RealTimeMeasureQueryException">Es ist ein allgemeiner Fehler im Ablauf aufgetreten.</exception>
        /// <exception cref="RealTimeMeasureQueryTooFastException">Die Meßdaten wurden vom Datenlogger nicht geliefert. Es wurde schon nach der nächsten Messung gefragt.</exception>
        public override DataLoggerMeasurement RTM_ReadMeasure() {
          DataLoggerCommand lQueryCmd;
          // The slot time of the next live value is the start time plus counter × interval. With
          // interval 500 and counter 4 it lies 2 s after RTM_StartTime, and a call before that
          // throws RealTimeMeasureQueryTooFastException.
          DateTime lRTM_CurrentQueryTime = RTM_StartTime.AddMilliseconds(RTM_MeasureCounter * RTM_Interval);

          if (lRTM_CurrentQueryTime > DateTime.Now) {
            throw new RealTimeMeasureQueryTooFastException();
          }
            try {
                // The live query sends no payload.
                lQueryCmd = SendQuery(HyDatlogConst.OperationCode.GetOnlineMeasurement, null);
            }
            catch (Exception lEx) {
                throw new DataLoggerCmdException(lEx, "Es ist ein Fehler bei der Kommunikation mit den Datenlogger aufgetreten.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.Unknown, HyDatlogConst.OperationCode.GetOnlineMeasurement);
            }

            if (lQueryCmd == null) {
                throw new DataLoggerCmdException("Es wurde keine Antwort vom Datenlogger empfangen.\r\nEine Messung konnte nicht heruntergeladen werden.", DataLoggerCmdException.CommandErrorKind.NoAnswerReceived, HyDatlogConst.OperationCode.GetOnlineMeasurement);
            }

            if (lQueryCmd.PackageType == HyDatlogConst.PackageType.AnswerNack) {
                throw new DataLoggerCmdException("Unzulässige Anfrage an den Datenlogger.", DataLoggerCmdException.CommandErrorKind.ErrorPackage, HyDatlogConst.OperationCode.GetOnlineMeasurement, lQueryCmd);
            }

            if (lQueryCmd.OperationCode.OPC != HyDatlogConst.OperationCode.GetOnlineMeasurement.OPC) {
                throw new DataLoggerCmdException("Es wurde eine ungültige Antwort vom Datenlogger empfangen.", DataLoggerCmdException.CommandErrorKind.Unknown, HyDatlogConst.OperationCode.GetOnlineMeasurement, lQueryCmd);
            };

            // A reply without a byte array, or with fewer than 4 bytes, returns null without
            // advancing RTM_MeasureCounter, so the next call asks for the same slot again.
            if (lQueryCmd.Data is byte[]) {
                byte[] lData = (byte[])lQueryCmd.Data;
             float? lInput1ChannelCurrRealTimeResult = null;
                float? lInput2ChannelCurrRealTimeResult = null;
                float? lInput3ChannelCurrRealTimeResult = null;
                float? lInput4ChannelCurrRealTimeResult = null;

                int lIndex = 0;

                if (lData.Length < 4) {
                    return null;
                }

                // The live reply packs only the enabled channels, 4 bytes each in channel order,
                // so lIndex moves only past channels that are present: with mask 0x25, channel 1
                // is at offset 0, channel 2 at 4 and channel 4 at 8.
                byte lInputEnabled = RTM_EnabledInputs;

                if ((lInputEnabled & 0x01) != 0) {	// Messkanal 1
                   // Live values are decoded with DecodeHyDatLogSingleNormal, whereas stored
                   // records use DecodeHyDatLogSingle.
                   lInput1ChannelCurrRealTimeResult = TELTAVIOConverter.DecodeHyDatLogSingleNormal(lData, lIndex);
                    lIndex += 4;
                }

                if ((lInputEnabled & 0x04) != 0) {	// Input Channel 2
                   lInput2ChannelCurrRealTimeResult = TELTAVIOConverter.DecodeHyDatLogSingleNormal(lData, lIndex);
                    lIndex += 4;
                }
                if ((lInputEnabled & 0x10) != 0) {	// Messkanal 3
                   lInput3ChannelCurrRealTimeResult = TELTAVIOConverter.DecodeHyDatLogSingleNormal(lData, lIndex);
                    lIndex += 4;
                }
                if ((lInputEnabled & 0x20) != 0) {	// Input Channel 4
                   lInput4ChannelCurrRealTimeResult = TELTAVIOConverter.DecodeHyDatLogSingleNormal(lData, lIndex);
                    lIndex += 4;
                }

                // Only a negative channel-1 value is clamped to 0; the other channels keep their
                // sign.
                if (lInput1ChannelCurrRealTimeResult.HasValue && lInput1ChannelCurrRealTimeResult.Value < 0) {
                    lInput1ChannelCurrRealTimeResult = 0;
                }

                // The value is stamped with its slot time, not the arrival time of the reply, and
                // the counter advances only after a value has been built.
                HyDatLogV2Measurement lCurrMeasure = new HyDatLogV2Measurement(RTM_MeasureCounter, TELTAVIODateTime.ConvertToTELTAVIODateTime(lRTM_CurrentQueryTime),
                    lInput1ChannelCurrRealTimeResult, lInput2ChannelCurrRealTimeResult, lInput3ChannelCurrRealTimeResult, lInput4ChannelCurrRealTimeResult);
                RTM_MeasureCounter++;
                return lCurrMeasure;
            } else {
                return null;
            }
        }
   }
}
