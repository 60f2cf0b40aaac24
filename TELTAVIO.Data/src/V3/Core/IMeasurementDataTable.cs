/*
 * Measurement table contract: raw row batches for one record from a RowPosition, plus a raw row
 * count.
 */
using System;
using System.Collections.Generic;

namespace TELTAVIO.Data.V3.Core
{
    public interface IMeasurementDataTable : IDataTable
    {
        IList<IMeasurementDataRow> SelectRaw(UInt64 RecordID, UInt32 maxCount, RowPosition currentPosition);

        UInt64 SelectRawDataRowCount();
    }
}
