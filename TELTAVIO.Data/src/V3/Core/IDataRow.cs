/*
 * Contract for a table row with a 64-bit ID, a deleted state, a length and binary read and write.
 */
using System;
using System.IO;

namespace TELTAVIO.Data.V3.Core
{
    public interface IDataRow
    {
        UInt64 ID { get; set; }

        Boolean IsDeleted { get; }

        int RowLength { get; }

        void Write(BinaryWriter s);

        void Read(BinaryReader s);
    }
}
