namespace TELTAVIO.Gui {
    using System.Globalization;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Wraps another paginator: its pages are laid out inside the page less the margin on every
    /// side, and the bottom margin of each page shows the page number as "page / count".
    /// </summary>
    public class HeaderFooterPaginator : DocumentPaginator {
        private DocumentPaginator pPaginator;
        private Size pPageSize;
        private Size pMargin;

        /// <summary>
        /// margin.Width is kept free left and right, margin.Height top and bottom.
        /// </summary>
        public HeaderFooterPaginator(DocumentPaginator paginator, Size pageSize, Size margin) {
            pPaginator = paginator;
            pMargin = margin;
            PageSize = pageSize;
        }

        public override bool IsPageCountValid {
            get { return pPaginator.IsPageCountValid; }
        }

        public override int PageCount {
            get { return pPaginator.PageCount; }
        }

        public override IDocumentPaginatorSource Source {
            get { return pPaginator.Source; }
        }

        /// <summary>
        /// The wrapped paginator gets the page size less the margins, so its pages fit inside them.
        /// </summary>
        public override Size PageSize {
            get { return pPageSize; }
            set {
                pPageSize = value;
                pPaginator.PageSize = new Size(value.Width - 2 * pMargin.Width, value.Height - 2 * pMargin.Height);
            }
        }

        public override DocumentPage GetPage(int pageNumber) {
            DocumentPage page = pPaginator.GetPage(pageNumber);

            ContainerVisual content = new ContainerVisual();
            content.Children.Add(page.Visual);
            content.Transform = new TranslateTransform(pMargin.Width, pMargin.Height);

            DrawingVisual footer = new DrawingVisual();
            using (DrawingContext dc = footer.RenderOpen()) {
                FormattedText text = new FormattedText(
                    string.Format("{0} / {1}", pageNumber + 1, PageCount),
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface("Tahoma"),
                    12,
                    Brushes.Black,
                    1.0);
                dc.DrawText(text, new Point((pPageSize.Width - text.Width) / 2, pPageSize.Height - pMargin.Height));
            }

            ContainerVisual pageVisual = new ContainerVisual();
            pageVisual.Children.Add(content);
            pageVisual.Children.Add(footer);

            return new DocumentPage(pageVisual, pPageSize, new Rect(pPageSize),
                new Rect(pMargin.Width, pMargin.Height, pPageSize.Width - 2 * pMargin.Width, pPageSize.Height - 2 * pMargin.Height));
        }
    }
}
