using System;

namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Wird zum lesen aus HyDatLog V2 Tabellen verwendet.
    /// </summary>
    public class RowPosition
    {
        /// <summary>
        /// Constructor object.
        /// </summary>
        public RowPosition()
        {
            // Both counters start at zero through the same path that Reset uses.
            Reset();
        }

        /// <summary>
        /// Gesamter Index, gibt die aktuelle Index Position an.
        /// </summary>
        public long TotalIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Gibt die Anzahl der gelesenen Datentupel
        /// </summary>
        public long Count
        {
            get;
            private set;
        }

        /// <summary>
        /// Erhöhe den Index um eins.
        /// </summary>
        public void NextIndex()
        {
            // TotalIndex and Count are advanced separately by the caller, so Count can fall behind
            // TotalIndex.
            TotalIndex++;
        }

        /// <summary>
        /// Erhöht den gelesenen Count
        /// </summary>
        public void Add()
        {
            Count++;
        }

        /// <summary>
        /// Setze die Counter wieder auf null.
        /// </summary>
        public void Reset()
        {
            TotalIndex = 0;
            Count = 0;
        }
    }
}
