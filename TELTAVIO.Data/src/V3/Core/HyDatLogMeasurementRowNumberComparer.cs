/*
 * Orders HyDatLogMesurementRow objects by Number, ascending by default or descending when SortKind
 * is Descending; the table's Select methods use the default order. Two nulls compare as equal, and
 * a single null sorts first in ascending order and last in descending order.
 */
using System.Collections.Generic;


namespace TELTAVIO.Data.V3.Core
{
	public class HyDatLogMeasurementRowNumberComparer : IComparer<HyDatLogMesurementRow> 
	{	
		public enum SortKindType
		{
			Rise = 0,
			Descending
		}

		public HyDatLogMeasurementRowNumberComparer()
		{
			SortKind = SortKindType.Rise;
		}

		public HyDatLogMeasurementRowNumberComparer(SortKindType sortKind)
		{
			SortKind = sortKind;
		}

		private SortKindType pSortKind;
		public SortKindType SortKind {
			get { return pSortKind; }
			set { pSortKind = value; }
		}

		public int Compare(HyDatLogMesurementRow x, HyDatLogMesurementRow y)
		{
			if (x == null && y == null) return 0;
			switch (SortKind) {
			
				case SortKindType.Rise:
					
					if (x == null) return -1;
					if (y == null)	return 1;
					if (x.Number == y.Number) return 0;
					if (x.Number <= y.Number) return -1;
					return 1;
					
				case SortKindType.Descending:

					if (x == null) return 1;
					if (y == null) return -1;
					if (x.Number == y.Number) return 0;
					if (x.Number <= y.Number) return 1;
					return -1;
			}
			// A SortKind value outside both cases makes every pair compare as equal.
			return 0;
		}
	}
}
