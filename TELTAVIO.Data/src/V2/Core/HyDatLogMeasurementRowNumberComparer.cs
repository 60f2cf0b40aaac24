/*
 * Orders HyDatLogMesurementRow objects by their Number for sorting, ascending or descending as set
 * by SortKind.
 */
using System;
using System.Collections.Generic;

namespace TELTAVIO.Data.V2.Core
{
    public class HyDatLogMeasurementRowNumberComparer : IComparer<HyDatLogMesurementRow>
    {
        /// <summary>
        /// Rise puts the smaller Number first, and Descending puts the larger Number first.
        /// </summary>
        public enum SortKindType : int
        {
            Rise = 0,
            Descending = 1,
        }

        /// <summary>
        /// Ascending order is the default.
        /// </summary>
        public HyDatLogMeasurementRowNumberComparer()
        {
            SortKind = SortKindType.Rise;
        }

        public HyDatLogMeasurementRowNumberComparer(SortKindType sortKind)
        {
            SortKind = sortKind;
        }

        private SortKindType sortKind;

        /// <summary>
        /// Read on every Compare call, so changing it while a sort runs mixes both orders and gives
        /// no consistent result.
        /// </summary>
        public SortKindType SortKind
        {
            get 
            { 
                return sortKind; 
            }
            set 
            { 
                sortKind = value; 
            }
        }

        #region IComparer<HyDatLogMesurementRow> Member

        /// <summary>
        /// Orders rows by Number. A null argument x sorts first in Rise mode and last in Descending
        /// mode. Two nulls are equal. An unknown SortKind treats every pair as equal.
        /// </summary>
        public  Int32 Compare(HyDatLogMesurementRow x, HyDatLogMesurementRow y)
        {
            if (x == null && y == null) { return 0; }
            switch (SortKind)
            {
                case SortKindType.Rise:
                    if (x == null) { return -1; }
                    if (y == null) { return 1; }
                    // Non-null rows compare only by Number. Rows with equal Numbers therefore have
                    // no defined relative order under an unstable sort such as List.Sort.
                    if (x.Number == y.Number) { return 0; }
                    if (x.Number > y.Number) { return 1; }
                    return -1;
                case SortKindType.Descending:
                    if (x == null) { return 1; }
                    if (y == null) { return -1; }
                    if (x.Number == y.Number) { return 0; }
                    if (x.Number > y.Number) { return -1; }
                    return 1;
                default:
                    return 0;
            }
        }

        #endregion

    }

}
