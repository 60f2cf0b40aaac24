/*
 * Draws one page of a table whose cells are already laid out as FormattedText. The fields
 * ColumnWidths, textResources, textResources_RowCount, RowIndex and RowsPerPage must be filled
 * before rendering. OnRender draws row 0 of textResources as the header. It then draws up to
 * RowsPerPage rows, starting at RowIndex, and places columns left to right by adding up the
 * widths. CalculateRowsPerPage gives the number of text lines that fit into a page height after
 * the margins and the header are taken off.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using TELTAVIO.Data;


namespace TELTAVIO.Gui
{
    public class DataTablePageElement : UserControl
    {
        #region Constants
        /// <summary>
        /// Spacing around page
        /// </summary>
        private const int PageMargin = 75;

        /// <summary>
        /// Height of the header
        /// </summary>
        private const int HeaderHeight = 25;

        /// <summary>
        /// Height of a line
        /// </summary>
        private const int LineHeight = 20;

        /// <summary>
        /// Width of a column
        /// </summary>
        private const int ColumnWidth = 140;
        #endregion

        DataTablePaginator objParent = new DataTablePaginator();

        #region Member Variables
        int _CurrentRow;
        int _Rows;

        /// <summary>
        /// Number of rows in textResources that hold text; the render loop stops here even if
        /// RowsPerPage is not yet reached.
        /// </summary>
        internal int textResources_RowCount=0;

        string[] _ColumnNames;
        string[] _ColumnHeaders;

        IValueConverter[] _ColumnConverters;

        DataTable _DataSource;

        // these will be initalized each time pagination is called, and are used to
        // draw the actual report page
        internal double[] ColumnWidths = null;
        /// <summary>
        /// Indexed as [row, column]; row 0 is drawn as the header and must have at least
        /// ColumnWidths.Length columns.
        /// </summary>
        internal FormattedText[,] textResources;

        // Table render values
        internal int RowIndex = 0;
        /// <summary>
        /// Upper bound on data rows drawn below the header on this page.
        /// </summary>
        internal int RowsPerPage = 0;
        #endregion

        #region Constructor
        public DataTablePageElement()
        {

        }

        public DataTablePageElement(int currentRow, int rows)
        {
            // Uses the same 75 as PageMargin, which CalculateRowsPerPage subtracts once for each
            // side of the height.
            this.Margin = new Thickness(75);

            _CurrentRow = currentRow;
            _Rows = rows;
        }
        #endregion

        #region Public Members
        public string[] ColumnNames
        {
            get { return _ColumnNames; }
            set { _ColumnNames = value; }
        }

        public string[] ColumnHeaders
        {
            get { return _ColumnHeaders; }
            set { _ColumnHeaders = value; }
        }

        public IValueConverter[] ColumnConverters
        {
            get { return _ColumnConverters; }
            set { _ColumnConverters = value; }
        }

        public DataTable DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }
        #endregion

        // wrapper for converting our string to a formatted text object
        private static FormattedText MakeText(string text)
        {
            // Every cell is drawn in Tahoma at 14 units, in black, in the current culture, left to
            // right.
            return new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Tahoma"),
                14.0,
                Brushes.Black);
        }

        #region Math members for calculating sizes
        public static int CalculateRowsPerPage(double height)
        {
            // For example, a height of 1056 gives (1056 - 150 - 25) / 20 = 44.05, which is floored
            // to 44 rows.
            return (int)Math.Floor((height - (PageMargin * 2) - HeaderHeight) / LineHeight);
        }
        #endregion

        // render
        protected override void OnRender(DrawingContext dc)
        {
            Point ptText = new Point(0, 0);
            double y = 0;
            double x = 0;
            int renderedRows = 0;

            int col, row;

            // Without a data source nothing is drawn and only a debug line is written, even if the
            // text fields are filled.
            if (this.DataSource == null)
            {
                Debug.WriteLine("DataTablePageElement.OnRender(DrawingContext dc): DataSource==null");
            }
            else
            {
                // write out headers
                ptText.X = x;
                ptText.Y = y;

                // The column count comes from ColumnWidths, so both it and textResources must be
                // set whenever DataSource is not null.
                for (col = 0; col < ColumnWidths.Length; ++col)
                {
                    dc.DrawText(textResources[0, col], ptText);
                    // Column positions add up, so widths of 140 and 140 put the second column at x
                    // = 140 and the third at x = 280.
                    ptText.X += ColumnWidths[col];
                }

                // The header advances y by LineHeight (20), not by HeaderHeight (25), which is
                // only used in CalculateRowsPerPage.
                y += LineHeight;      // account for height of header

                // write out each row of this page
                for (row = RowIndex; row < textResources_RowCount && renderedRows < RowsPerPage; ++row)
                {
                    // Each row starts again at the left edge, one line below the previous row.
                    ptText.X = x;
                    ptText.Y = y;

                    for (col = 0; col < ColumnWidths.Length; ++col)
                    {
                        dc.DrawText(textResources[row, col], ptText);
                        ptText.X += ColumnWidths[col];
                    }

                    // advance y
                    y += LineHeight;
                    // The loop stops at whichever limit is hit first; with RowIndex 40,
                    // RowsPerPage 44 and 60 text rows, rows 40 to 59 are drawn (20 rows).
                    ++renderedRows;
                }
            }

        }
    }
}
