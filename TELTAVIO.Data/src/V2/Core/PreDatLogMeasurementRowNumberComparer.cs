using System.Collections.Generic;

namespace TELTAVIO.Data.V2.Core
{
    public class PreDatLogMeasurementRowNumberComparer : IComparer<PreDatLogMesurementRow>
    {
        /// <summary>
        /// Wobei die beiden Werte X nd Y nach eiach in der Liste so aufsteigen.
        /// </summary>
        public enum SortKindType
        {
            Rise,
            Descending
        }
        SortKindType pSortKind = SortKindType.Rise;
        public SortKindType SortKind
        {
            get { return pSortKind; }
            set { pSortKind = value; }
        }
        public PreDatLogMeasurementRowNumberComparer()
        {
            SortKind = SortKindType.Rise;
        }
        public PreDatLogMeasurementRowNumberComparer(SortKindType sortKind)
        {
            SortKind = sortKind;
        }
        public int Compare(PreDatLogMesurementRow x, PreDatLogMesurementRow y)
        {
            if (x == null && y == null) return 0;
            switch (this.SortKind)
            {
                case SortKindType.Rise:

                    // In ascending order a null entry sorts first, and in descending order it
                    // sorts last. Two null entries are equal.
                    if (x == null) return -1;
                    if (y == null) return 1;
                    if (x.Number == y.Number) return 0;
                    if (x.Number > y.Number) return 1;
                    return -1;
                case SortKindType.Descending:

                    if (x == null) return 1;
                    if (y == null) return -1;
                    if (x.Number == y.Number) return 0;
                    if (x.Number > y.Number) return -1;
                    return 1;
            }
            // This is reached only for a SortKind value outside the enum, and then every pair
            // counts as equal.
            return 0;
        }
    }
}
