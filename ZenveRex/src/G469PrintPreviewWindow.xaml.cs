/*
 * Builds a one-page print preview for a G469 test and prints it on request. The caller sets
 * G469Test before the window loads. On load, Initialize chooses a main-pipe or house-connection
 * content grid by test type. It places the grid on a FixedPage sized to the default printable area
 * and adds that page to G469ReportPrintDocument. The handler then passes the test and page border
 * to the content. OnPrint shows a printer dialog, resizes the paginator to the chosen printable
 * area, prints and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZenveRex.NormTests.G469;
using System.Windows.Documents;
using System.Printing;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for G469PrintPreviewWindow.xaml
    /// </summary>
    public partial class G469PrintPreviewWindow : System.Windows.Window
    {
        private G469Test m_G469Test = null;
        private System.Windows.Thickness pageBorder = default(System.Windows.Thickness);
        private PageContent m_pageContent1= null;
        private FixedPage m_fixedPage1 = null;
        private Grid m_documentContent1 = null;

        #region Constructor

        public G469PrintPreviewWindow()
        {
            this.InitializeComponent();
            // Thickness order is left, top, right, bottom, in device-independent units (1/96
            // inch): 80 left, 40 top, 40 right, 20 bottom.
            this.PageBorder = new Thickness(80,40,40, 20);
        }

        #endregion


        #region Properties

        public G469Test G469Test
        {
            get { return m_G469Test; }
            set { m_G469Test = value; }
        }

        //*********************************************************
        // Property: PageBorder
        //*********************************************************
        public System.Windows.Thickness PageBorder
        {
            get { return pageBorder; }
            set { pageBorder = value; }
        }

        #endregion

        #region Event-Handling

        /// <summary>
        /// Initialize must run first, since DocumentContent1 and FixedPage1 are null until it
        /// creates them; any failure, such as an unset G469Test, closes the window after debug
        /// output.
        /// </summary>
        private void LineChartPrintPreviewWindow1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Initialize();

                // Only the width is applied; the content's height is left to its layout.
                Size pageSize = new Size(this.FixedPage1.Width, this.FixedPage1.Height);

                DocumentContent1.Width = pageSize.Width;
                if (this.DocumentContent1 is G469MainPipePrintContent)
                {
                    G469MainPipePrintContent content = (G469MainPipePrintContent)this.DocumentContent1;
                    content.G469Test = this.G469Test;
                    content.PageBorder = this.PageBorder;
                }
                else
                {
                    // Initialize creates only the two content types, so this cast holds whenever
                    // the first test fails.
                    G469HouseConnPrintContent content = (G469HouseConnPrintContent)this.DocumentContent1;
                    content.G469Test = this.G469Test;
                    content.PageBorder = this.PageBorder;
                }


            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(String.Format("{0}", ex.ToString()));
                this.Close();
            }
        }

        protected PageContent PageContent1
        {
            get { return m_pageContent1; }
            private set { m_pageContent1 = value; }
        }

        protected FixedPage FixedPage1
        {
            get { return m_fixedPage1; }
            private set { m_fixedPage1 = value; }
        }

        protected Grid DocumentContent1
        {
            get { return m_documentContent1; }
            private set { m_documentContent1 = value; }
        }

        protected void OnPrint(object sender, EventArgs e)
        {
            PrintDialog dialog = new PrintDialog();
            // The dialog starts on the local default queue with its default ticket forced to
            // portrait; the user may still change printer or settings.
            dialog.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();
            dialog.PrintTicket = dialog.PrintQueue.DefaultPrintTicket;
            dialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
            bool? doPrint = dialog.ShowDialog();
            // ShowDialog returns false or null on cancel; only an explicit true prints and closes.
            if (doPrint.HasValue && doPrint.Value)
            {
                this.FixedPage1.PrintTicket = dialog.PrintTicket;

                // The paginator is resized to the printable area of the printer actually chosen,
                // which can differ from the default-printer size used when the page was built.
                this.documentViewerPrintPreview.Document.DocumentPaginator.PageSize = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
                dialog.PrintDocument(this.documentViewerPrintPreview.Document.DocumentPaginator, MainWindow.MainLanguageManager["Report_G469_Title"]);
                // Close the window when we're done.
                this.Close();
            }
        }

        #endregion
        #region Methods

        private void Initialize()
        {
            // A fresh PrintDialog reports the printable area of its default settings; it is used
            // here only to size the page.
            PrintDialog dialog = new PrintDialog();
            if ((this.G469Test.SelectedTestType == G469TestType.MainPipe))
            {
                this.DocumentContent1 = new G469MainPipePrintContent();
            }
            else
            {
                this.DocumentContent1 = new G469HouseConnPrintContent();
            }
            this.FixedPage1 = new FixedPage();
            this.FixedPage1.Width = dialog.PrintableAreaWidth;
            this.FixedPage1.Height = dialog.PrintableAreaHeight;
            this.FixedPage1.Children.Add(this.DocumentContent1);
            this.PageContent1 = new PageContent();
            ((System.Windows.Markup.IAddChild)(this.PageContent1)).AddChild(this.FixedPage1);
            // Each call appends another page, so Initialize must run only once per window.
            this.G469ReportPrintDocument.Pages.Add(PageContent1);
        }

        #endregion
    }
}
