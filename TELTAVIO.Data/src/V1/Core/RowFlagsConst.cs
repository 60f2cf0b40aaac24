/*
 * Bit masks for a row's flag byte; the deleted bit and the DB-null bit are separate and can be
 * combined.
 */
using System;

namespace TELTAVIO.Data.V1.Core
{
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
}
