/*
 * Orders HyDatLogMesurementRow instances by their Number, ascending or descending according to
 * SortKind, for use in sorting.
 */
using System.Collections.Generic;

namespace TELTAVIO.Data.V1.Core
{
    public class HyDatLogMeasurementRowNumberComparer : IComparer<HyDatLogMesurementRow>
    {
        public enum SortKindType
        {
            /// <summary>
            /// Aufsteigend.
            /// </summary>
            Rise = 0,
            /// <summary>
            /// Absteigend.
            /// </summary>
            Descending = 1
        }

        public HyDatLogMeasurementRowNumberComparer()
        {
            this.SortKind = SortKindType.Rise;
        }

        public HyDatLogMeasurementRowNumberComparer(SortKindType sortKind)
        {
            this.SortKind = sortKind;
        }

        public SortKindType SortKind
        {
            get { return this.pSortKind; }
            set { this.pSortKind = value; }
        }
        private SortKindType pSortKind = SortKindType.Rise;

        /// <summary>
        /// Two nulls are equal in both modes; otherwise a null sorts before any row in Rise and
        /// after any row in Descending. Example: Numbers 3 and 5 give -1 in Rise and 1 in
        /// Descending.
        /// </summary>
        public int Compare(HyDatLogMesurementRow x, HyDatLogMesurementRow y)
        {
            if (x == null && y == null) return 0;
            switch (this.SortKind)
            {
                case SortKindType.Rise: // Aufsteigend (Gestartet)
                    if (x == null) return -1;
                    if (y == null) return 1;
                    if (x.Number == y.Number)
                    {
                        return 0;
                    }
                    else if (x.Number > y.Number)
                    {
                        return 1;
                    }
                    return -1;
                // Descending mirrors Rise by swapping the sign of every non-zero result, including
                // the null cases.
                case SortKindType.Descending: // Absteigend (Beendet)
                    if (x == null) return 1;
                    if (y == null) return -1;
                    if (x.Number == y.Number)
                    {
                        return 0;
                    }
                    else if (x.Number > y.Number)
                    {
                        return -1;
                    }
                    return 1;
            }
            // Reached only for SortKind values outside the two defined members, which then treat
            // every pair as equal.
            return 0;
        }
    }
}
