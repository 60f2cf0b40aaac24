/*
 * Row contract that adds the owning record's ID, a number, a timestamp and an optional address.
 */
using System;


namespace TELTAVIO.Data.V3.Core
{
    public interface IMeasurementDataRow : IDataRow
    {
        UInt64 RecordID { get; set; }

        UInt64 Number { get; set; }

        DateTime Stamp { get; set; }

        Int64? Address { get; }
    }
}
