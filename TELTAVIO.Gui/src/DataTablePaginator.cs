/*
 * Splits the rows of a DataTable into printed pages for WPF, each page drawn by a
 * DataTablePageElement. InitPages prebuilds one FormattedText per header and cell, passing cells
 * through the optional per-column converters, and measures the widest text of each column. GetPage
 * then hands these shared arrays and its own row window to a new page element and lays it out at
 * the page size. Setting PageSize recomputes rows per page, which PageCount and GetPage depend on.
 * The row count given to the constructor, not the table's own count, drives paging.
 */
namespace TELTAVIO.Gui {
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Data;
    using System.Windows.Documents.Serialization;
    using System.Windows.Xps;
    using System.Windows.Markup;
    using System.Windows.Xps.Packaging;
    using System.Windows.Xps.Serialization;
    using System.Globalization;

    public class DataTablePaginator : DocumentPaginator {
        /// <summary>
        /// ColumnNames, ColumnHeaders and ColumnConverters are read with the same column index.
        /// InitPages sizes its tables by ColumnHeaders.Length but fills cells by
        /// ColumnNames.Length, so the three arrays need matching lengths.
        /// </summary>
        private string[] pColumnNames = new string[0];
        private string[] pColumnHeaders = new string[0];
        private IValueConverter[] pColumnConverters = new IValueConverter[0];
        
        DataTable pDataSource;
        /// <summary>
        /// Zero until PageSize is set, then derived from the page height.
        /// </summary>
        int pRowsPerPage;
        Size pPageSize;
        /// <summary>
        /// Total rows used for paging, set only by the three-argument constructor.
        /// </summary>
        int pRows;

        public DataTablePaginator() {
            
        }

        public DataTablePaginator(DataTable dt, Size pageSize, int rows) {
            pRows = rows;
            // Assigned through the property so that rows per page are computed at once.
            PageSize = pageSize;
            pDataSource = dt;
        }

        public override IDocumentPaginatorSource Source {
            get { return null; }
        }

        public override bool IsPageCountValid {
            get { return true; }
        }

        public override int PageCount {
            // Rounds up so a partial last page counts: 45 rows at 20 per page gives ceil(2.25) = 3
            // pages.
            get { return (int)Math.Ceiling((double)pRows / (double)pRowsPerPage); }
        }

        public DataTable DataSource {
            get { return pDataSource; }
            set { pDataSource = value; }
        }
        
        public override Size PageSize {
            get { return pPageSize; }
            set {
                pPageSize = value;
                // Uses DataTablePageElement's own height calculation, so the paginator and the
                // page element agree on how many rows fit.
                pRowsPerPage = DataTablePageElement.CalculateRowsPerPage(PageSize.Height);
                Debug.Assert(pRowsPerPage > 0);
            }

        }
        
        public string[] ColumnNames {
            get { return pColumnNames; }
            set { pColumnNames = value; }
        }

        public string[] ColumnHeaders {
            get { return pColumnHeaders; }
            set { pColumnHeaders = value; }
        }

        public IValueConverter[] ColumnConverters {
            get { return pColumnConverters; }
            set { pColumnConverters = value; }
        }
        
        /// <summary>
        /// Every header and cell uses this one font, and InitPages measures column widths with it.
        /// </summary>
        static FormattedText MakeText(string text) {
            return new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Tahoma"),
                14,
                Brushes.Black);
        }

        /// <summary>
        /// One text row for the headers plus one per data row.
        /// </summary>
        int textResources_RowCount = 0;
        /// <summary>
        /// Indexed [row, column]; row 0 holds the bold headers and data row y sits at row y + 1.
        /// </summary>
        FormattedText[,] textResources;
        double[] ColumnWidths;

        /// <summary>Init the needed Variables for the Tabel Pages. Have to be done before 'Document.Paginator.PageSize' is set.
        /// </summary>
        public void InitPages() {
            // Padding added to each column, so a widest text of 80 gives a column width of 100.
            double extra = 20;
            this.ColumnWidths = new double[ColumnHeaders.Length];
            int currentRow = 0;
            // Without a table the widths stay at zero and the text tables keep whatever they held
            // before.
            if (DataSource == null) {
                Debug.WriteLine("DataTablePageElement.OnRender(DrawingContext dc): DataSource==null");
                return;
            }
            
            this.textResources_RowCount = DataSource.Rows.Count + 1;

            this.textResources = new FormattedText[this.textResources_RowCount, ColumnHeaders.Length];
            for (int x = 0; x < ColumnHeaders.Length; x++) {
                textResources[currentRow, x] = MakeText(ColumnHeaders[x]);
                textResources[currentRow, x].SetFontWeight(FontWeights.Bold);
            }
            currentRow++;

            for (int y = 0; y < DataSource.Rows.Count; y++) {
                for (int x = 0; x < ColumnNames.Length; x++) {
                    string text;
                    // Without a converter the cell's ToString is used; otherwise the converter's
                    // result is cast to string, with target type, parameter and culture passed as
                    // null.
                    if (ColumnConverters[x] == null) {
                        text = DataSource.Rows[y][ColumnNames[x]].ToString();
                    }
                    else {
                        text = (string)ColumnConverters[x].Convert(DataSource.Rows[y][ColumnNames[x]], null, null, null);
                    }
                    textResources[currentRow, x] = MakeText(text);
                }
                currentRow++;

            }

            // Scans the header row as well, so a column is never narrower than its header.
            for (int c = 0; c < ColumnWidths.Length; c++) {
                ColumnWidths[c] = 0;
                for (int r = 0; r < textResources_RowCount; r++) {
                    if (ColumnWidths[c] < textResources[r, c].Width) {
                        ColumnWidths[c] = textResources[r, c].Width;
                    }
                }
                ColumnWidths[c] = ColumnWidths[c] + extra;
            }
        }

        public override DocumentPage GetPage(int pageNumber) {

            // pageNumber is zero-based: page 2 at 20 rows per page starts at data row 40.
            int nOffset = pRowsPerPage * pageNumber;
            // The last page gets only the remainder: with 45 rows, page 2 gets min(20, 5) = 5
            // rows.
            var page = new DataTablePageElement(nOffset,
                Math.Min(pRowsPerPage, pRows - nOffset));

            page.Width = PageSize.Width;
            page.Height = PageSize.Height;
            page.ColumnNames = ColumnNames;
            page.ColumnHeaders = ColumnHeaders;
            page.ColumnConverters = ColumnConverters;
            page.DataSource = DataSource;

            // The page reuses the prebuilt texts and widths instead of building its own, so
            // InitPages has to run before pages are requested.
            page.textResources = this.textResources;
            page.textResources_RowCount = this.textResources_RowCount;
            page.ColumnWidths = this.ColumnWidths;
            page.RowsPerPage = pRowsPerPage;
            // nOffset + 1 is the textResources row of this page's first data row, because row 0
            // there holds the headers.
            page.RowIndex = nOffset + 1; //remember start row

            // Lays the new element out at the full page size before it is wrapped in a
            // DocumentPage.
            page.Measure(PageSize);
            page.Arrange(new Rect(new Point(0, 0), PageSize));
            return new DocumentPage(page);
        }
    }
}
