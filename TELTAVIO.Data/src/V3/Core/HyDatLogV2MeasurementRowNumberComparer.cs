using System;
using System.Collections.Generic;


namespace TELTAVIO.Data.V3.Core
{
    /// <summary>
    /// Compare old hydatlog dat V2 detail data class.
    /// </summary>
    public class HyDatLogV2MeasurementRowNumberComparer : IComparer<HyDatLogV2MesurementRow>
    {
        /// <summary>
        /// Type of sorting.
        /// </summary>
        public enum SortKindType
        {
            /// <summary>
            /// Ascending
            /// </summary>
            Rise = 0,
            /// <summary>
            /// Descending
            /// </summary>
            Descending = 1
        }

        private SortKindType pSortKind;

        /// <summary>
        /// Constructor object.
        /// </summary>
        public HyDatLogV2MeasurementRowNumberComparer()
        {
            SortKind = SortKindType.Rise;
        }

        /// <summary>
        /// Constructor object.
        /// </summary>
        public HyDatLogV2MeasurementRowNumberComparer(SortKindType sortKind)
        {
            SortKind = sortKind;
        }

        /// <summary>
        /// Sortierung enstprechend der Resourcennummer (Number).
        /// </summary>
        public SortKindType SortKind
        {
            get { return pSortKind; }
            set { pSortKind = value; }
        }

        #region IComparer<HyDatLogV2MesurementRow> Members

        /// <summary>
        /// Compare two items.
        /// </summary>
        /// <param name="x">Item 1.</param>
        /// <param name="y">Item 2.</param>
        /// <returns></returns>
        public int Compare(HyDatLogV2MesurementRow x, HyDatLogV2MesurementRow y)
        {
            if (x == null && y == null) { return 0; }
            switch (this.SortKind)
            {
                case SortKindType.Rise:
                    if (x == null) { return -1; }
                    if (y == null) { return 1; }
                    if (x.Number == y.Number) { return 0; }
                    return x.Number > y.Number ? 1 : -1;

                case SortKindType.Descending:
                    if (x == null) { return 1; }
                    if (y == null) { return -1; }
                    if (x.Number == y.Number) { return 0; }
                    return x.Number > y.Number ? -1 : 1;
            }

            return 0;
        }

        #endregion
    }
}
