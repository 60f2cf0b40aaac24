using System;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Bit masks for a row's flag byte; test with &amp;.
    /// </summary>
    public static class RowFlagsConst
    {
        #region BitMask
        /// <summary>
        /// Löschen.
        /// </summary>
        public const Byte IsDelete = 0x01;
        /// <summary>
        /// InsertDBNull
        /// </summary>
        public const Byte FieldDBNull = 0x02;
        #endregion
    }

    /// <summary>
    /// Flag bits of a row as written to disk.
    /// </summary>
    [Flags]
    public enum DataRowFlags : byte
    {
        IsDeleted = RowFlagsConst.IsDelete,
        TotalFlow_IsEmpty = 0x02,
    }
}
