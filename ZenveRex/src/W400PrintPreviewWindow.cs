/*
 * A print preview window for a W400_2Test report that builds one fixed page and sends it to a
 * printer. When the window loads, Initialize creates a W400PrintContent grid, places it on a
 * FixedPage sized to the default printer's printable area and appends the page to
 * ReportPrintDocument. The grid then receives W400Test. OnPrint lets the user pick a printer, sets
 * the paginator page size to the chosen printable area, prints and closes the window. A failure
 * during loading closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using TELTAVIO.Gui;

namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für W400PrintPreviewWindow.xaml
    /// </summary>
    public partial class W400PrintPreviewWindow : Window
    {
        /// <summary>
        /// Handed to the content only when the window loads, so it must be set before the window is
        /// shown.
        /// </summary>
        private ZenveRex.NormTests.W400_2.W400_2Test _W400Test;        
        private TELTAVIO.Gui.LineChart _Chart;

        #region Privater Konstruktor

        /// <summary>
        /// Konstruktor für die <see cref="W400PrintPreviewWindow"/>-Klasse.
        /// </summary>
        public W400PrintPreviewWindow()
        {
            // The print content is not created here; it is created in Initialize once the window
            // has loaded.
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Liefert oder setzt den auszudruckenden Report.
        /// </summary>
        public ZenveRex.NormTests.W400_2.W400_2Test W400Test
        {
            get { return _W400Test; }
            set { _W400Test = value; }
        }
               
        /// <summary>
        /// Liefert oder Setzt den zu druckenden Diagrammen.
        /// </summary>
        public TELTAVIO.Gui.LineChart Chart
        {
            get { return _Chart; }
            set { _Chart = value; }
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Tritt ein, wenn <see cref="G469PrintPreviewWindow1"/> geladen wurde.
        /// </summary>
        private void LineChartPrintPreviewWindow1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Creates DocumentContent1, so the type check and the assignment below must come
                // after it.
                Initialize();
                if (DocumentContent1 is W400PrintContent)
                {
                    ((W400PrintContent)DocumentContent1).W400Test = W400Test;              
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("{0}", ex.ToString()));
                // A load failure closes the window without a message and only writes to the debug
                // output.
                Close();
            }
        }

        #endregion

        #region Protected Members

        protected System.Windows.Documents.PageContent PageContent1
        {
            get { return _PageContent1; }
            private set { _PageContent1 = value; }
        }
        private System.Windows.Documents.PageContent _PageContent1;

        protected System.Windows.Documents.FixedPage FixedPage1
        {
            get { return _FixedPage1; }
            private set { _FixedPage1 = value; }
        }
        private System.Windows.Documents.FixedPage _FixedPage1;

        protected System.Windows.Controls.Grid DocumentContent1
        {
            get { return _DocumentContent1; }
            private set { _DocumentContent1 = value; }
        }        
        private System.Windows.Controls.Grid _DocumentContent1;

        #endregion

        #region Commandhandler

        /// <summary>
        /// Kommandhandler für die Printpreviewbezogenen Kommandos.
        /// </summary>
        protected void OnPrint(object sender, System.EventArgs e)
        {
            // Lasse den Benutzer den zu verwendenden Drucker und die Seitenausrichtung wählen.
            // (Portrait oder Landscape).
            System.Windows.Controls.PrintDialog lDialog = new System.Windows.Controls.PrintDialog();
            // The dialog opens preset to the default queue, its default ticket and portrait
            // orientation; the user may change these before confirming.
            lDialog.PrintQueue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();
            lDialog.PrintTicket = lDialog.PrintQueue.DefaultPrintTicket;
            lDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;

            // Öffne den Benutzendialog. Warte auf die Info vom Benutzer, ob er auch Drucken will oder nicht.
            if (lDialog.ShowDialog() == true)
            {
                // Attaches the confirmed ticket to the page before the document is printed.
                FixedPage1.PrintTicket = lDialog.PrintTicket;
                
                // The chosen printer's printable area can differ from the default printer's area
                // used to size FixedPage1 in Initialize.
                documentViewerPrintPreview.Document.DocumentPaginator.PageSize = new System.Windows.Size(lDialog.PrintableAreaWidth, lDialog.PrintableAreaHeight);

                // Tue das Dokument an den Drucker senden.
                lDialog.PrintDocument(documentViewerPrintPreview.Document.DocumentPaginator, MainWindow.MainLanguageManager["Report_G469_Title"]);

                // Schliesse das Fenster.
                this.Close();
            }
        }
        #endregion

        #region Privates Methods

        /// <summary>
        /// Initialisiert die Printpreview.
        /// </summary>
        private void Initialize()
        {
            // A dialog that is created but not shown provides the default printer's printable
            // area.
            System.Windows.Controls.PrintDialog pDialog = new System.Windows.Controls.PrintDialog();
            // A new content grid is created on every call, so each page added to the document has
            // its own grid.
            DocumentContent1 = new ZenveRex.W400PrintContent();

            PageContent1 = new System.Windows.Documents.PageContent();

            FixedPage1 = new System.Windows.Documents.FixedPage();
            FixedPage1.Width = pDialog.PrintableAreaWidth;
            FixedPage1.Height = pDialog.PrintableAreaHeight;

            FixedPage1.Children.Add(DocumentContent1);       

            PageContent1.Child = FixedPage1;
            
            // Each call appends one more page to the document.
            ReportPrintDocument.Pages.Add(PageContent1);
        }
        #endregion
    }
}
