using System.Collections.Generic;

namespace TELTAVIO.Data.V1.Core
{
    /// <summary>
    /// Hilfklasse zum Sortieren von Instanzen der Klasse <see cref="PreDatLogMesurementRow"/>.
    /// </summary>
    /// <remarks>
    /// Mit dieser Klasse kann anhand der Eigenschaft <b>SortKind</b> entschieden werden, ob eine Instanz 
    /// der Klasse <see cref="PreDatLogMesurementRow"/> nach Aufsteigen der Messung-Nummer, welche die Eigenschaft
    /// <see cref="PreDatLogMesurementRow.Number"/> liefert oder absteigend.<br />
    /// Der Einfachheit halber wird nur die Messung-Nummer selbst sortiert.
    /// </remarks>
    public class PreDatLogMeasurementRowNumberComparer : IComparer<PreDatLogMesurementRow>
    {
        #region Definition: SortKindType

        /// <summary>
        /// Art der Sortierung.
        /// </summary>
        public enum SortKindType
        {
            /// <summary>
            /// Sortiert wird von kleinen zu Großen Messung-Nummern.
            /// </summary>
            Rise = 0,
            /// <summary>
            /// Sortiert wird von großen zu kleinen Messung-Nummern.
            /// </summary>
            Descending,
        }

        #endregion

        #region Membervariablen, Konstruktoren und Eigenschaften

        private PreDatLogMeasurementRowNumberComparer.SortKindType sortKind;
        /// <summary>
        /// Erzeugt einen Vergleicher mit aufsteigender Sortierung.
        /// </summary>
        public PreDatLogMeasurementRowNumberComparer()
        {
            SortKind = SortKindType.Rise;
        }
        /// <summary>
        /// Erzeugt einen Vergleicher mit der gewünschten Sortierung.
        /// </summary>
        /// <param name="sortKind">Die gewünschte Sortierung.</param>
        public PreDatLogMeasurementRowNumberComparer(PreDatLogMeasurementRowNumberComparer.SortKindType sortKind)
        {
            SortKind = sortKind;
        }

        /// <summary>
        /// Die gewünschte Sortierung.
        /// </summary>
        public PreDatLogMeasurementRowNumberComparer.SortKindType SortKind
        {
            get { return sortKind; }
            set { sortKind = value; }
        }

        #endregion

        /// <summary>
        /// Sortierungshilfsfunktion, basierend auf den Messung-Nummern.
        /// </summary>
        /// <param name="x">Erstes Objekt.</param>
        /// <param name="y">Zweites Objekt.</param>
        /// <returns>Wenn <b>gerichtet</b>: - 0 = x liegt vor y, 0 = x liegt an gleicher Stelle wie y oder x liegt hinter y.</returns>
        public int Compare(PreDatLogMesurementRow x, PreDatLogMesurementRow y)
        {
            // Null rows sort before all others when ascending and after all others when
            // descending; two nulls are equal.
            if (x == null && y == null)
                return 0;
            switch (SortKind)
            {
                case SortKindType.Rise:
                    {
                        if (x == null)
                            return -1;
                        if (y == null)
                            return 1;
                        if (x.Number == y.Number)
                            return 0;
                        // Equality was handled above, so here "<=" only ever sees "<".
                        if (x.Number <= y.Number)
                            return -1;
                        return +1;
                    }
                case SortKindType.Descending:
                    {
                        if (x == null)
                            return 1;
                        if (y == null)
                            return -1;
                        if (x.Number == y.Number)
                            return 0;
                        if (x.Number <= y.Number)
                            return +1;
                        return -1;
                    }
                // Any unknown SortKind value treats all rows as equal, so the sort leaves no
                // defined order.
                default:
                    {
                        return 0;
                    }
            }
        }
    }
}
