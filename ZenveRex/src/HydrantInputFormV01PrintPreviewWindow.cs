/*
 * A print preview window that builds one fixed page holding a HydrantInputFormV01PrintContent grid
 * and prints it. The constructor creates the content and sets a default page border. On Loaded,
 * Initialize sizes a FixedPage to the default printer's printable area, puts the content in it and
 * appends the page to G469ReportPrintDocument. After that, the content width and the border are
 * applied. OnPrint lets the user pick a printer, resizes the paginator to the chosen printable
 * area, prints the document and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für HydrantInputFormV01PrintPreviewWindow.xaml
    /// </summary>
    public partial class HydrantInputFormV01PrintPreviewWindow : Window
    {
        /// <summary>
        /// Copied into the content only when the window loads, so it must be set before the window
        /// is shown.
        /// </summary>
        private System.Windows.Thickness _PageBorder;      
        
        #region Privater Konstruktor

        /// <summary>
        /// Konstruktor für die <see cref="HydrantInputFormV01PrintPreviewWindow"/>-Klasse.
        /// </summary>
        public HydrantInputFormV01PrintPreviewWindow()
        {
            InitializeComponent();
            DocumentContent1 = new HydrantInputFormV01PrintContent();
            // Thickness takes left, top, right, bottom, so the default margins are 80 on the left,
            // 40 on the top and right, and 20 at the bottom, in device-independent units.
            PageBorder = new System.Windows.Thickness(80, 40, 40, 20);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Liefert oder setzt den Seitenabstand.
        /// </summary>
        public System.Windows.Thickness PageBorder
        {
            get { return _PageBorder; }
            set { _PageBorder = value; }
        }

        /// <summary>
        /// Liefert den Printcontent.
        /// </summary>
        public HydrantInputFormV01PrintContent PrintContent
        {
            get
            {
                if(DocumentContent1 == null)
                {
                    return null;
                }
                else
                {
                    return (HydrantInputFormV01PrintContent)DocumentContent1;
                }
            }
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Tritt ein, wenn <see cref="HydrantInputFormV01PrintPreviewWindow1"/> geladen wurde.
        /// </summary>
        private void LineChartPrintPreviewWindow1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Must run first, because FixedPage1 is created there; without it, the next line
                // would throw and the catch would close the window.
                Initialize();

                // Only the page width is passed to the content; its height is left to layout.
                Size s = new Size(FixedPage1.Width, FixedPage1.Height);
                DocumentContent1.Width = s.Width;

                if(DocumentContent1 is HydrantInputFormV01PrintContent)
                {
                    HydrantInputFormV01PrintContent pContent = (HydrantInputFormV01PrintContent)DocumentContent1;

                    // Copied once here, so later changes to PageBorder do not reach the content.
                    pContent.PageBorder = this.PageBorder; 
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
            // orientation; the user may change all three.
            lDialog.PrintQueue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();
            lDialog.PrintTicket = lDialog.PrintQueue.DefaultPrintTicket;
            lDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;

            // Öffne den Benutzendialog. Warte auf die Info vom Benutzer, ob er auch Drucken will oder nicht.
            if (lDialog.ShowDialog() == true)
            {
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

            FixedPage1 = new System.Windows.Documents.FixedPage();
            FixedPage1.Width = pDialog.PrintableAreaWidth;
            FixedPage1.Height = pDialog.PrintableAreaHeight;

            // The grid gets the FixedPage as its parent; calling Initialize a second time would
            // throw because the grid already has a parent.
            FixedPage1.Children.Add(DocumentContent1);

            PageContent1 = new System.Windows.Documents.PageContent();          
            PageContent1.Child = FixedPage1;
            
            // Each call appends one more page to the document.
            G469ReportPrintDocument.Pages.Add(PageContent1);
        }
        #endregion
    }
}
