/*
 * A print preview window that places up to three LineChart controls on one fixed page and prints
 * it in landscape. The chart properties have to be set before the window loads, because the Loaded
 * handler reads them once. That handler adds each non-null chart to a uniform grid and narrows it
 * to 90% of the width inside the page border. It also hides the logo and any empty flow fields,
 * and for two or three charts it splits the remaining page height between them. OnPrint lets the
 * user pick a printer, sizes the document to the printable area, prints and closes the window.
 */
namespace TELTAVIO.Gui {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    
    
    /// <summary>
    /// LineChartPrintPreviewWindow
    /// </summary>
    public partial class LineChartPrintPreviewWindow : System.Windows.Window {
        
        #region #Properties

        /// <summary>Stellt den Seitenrand des Drucks dar (byDefault left=80, top=30, right and bottom=20)
        /// </summary>
        public Thickness PageBorder {
            get {
                return ((Thickness)(GetValue(PageBorder_Property)));
            }
            set {
                SetValue(PageBorder_Property, value);
            }
        }

        public LineChart ChartPageMain {
            get {
                return ((LineChart)(GetValue(ChartPageMain_Property)));
            }
            set {
                SetValue(ChartPageMain_Property, value);
            }
        }

        public LineChart ChartPageSecondary1 {
            get {
                return ((LineChart)(GetValue(ChartPageSecondary1_Property)));
            }
            set {
                SetValue(ChartPageSecondary1_Property, value);
            }
        }

        public LineChart ChartPageSecondary2 {
            get {
                return ((LineChart)(GetValue(ChartPageSecondary2_Property)));
            }
            set {
                SetValue(ChartPageSecondary2_Property, value);
            }
        }

        #endregion

        #region #DependencyProperties

        /// <summary>
        /// Loaded subtracts Left and Right from the page width and Top and Bottom from the page
        /// height.
        /// </summary>
        private static readonly System.Windows.DependencyProperty PageBorder_Property = DependencyProperty.Register("PageBorder", typeof(System.Windows.Thickness), typeof(TELTAVIO.Gui.LineChartPrintPreviewWindow), new System.Windows.FrameworkPropertyMetadata(new Thickness(80, 30, 20, 20)));

        /// <summary>
        /// A null chart is skipped by the Loaded handler and takes no grid row.
        /// </summary>
        private static readonly DependencyProperty ChartPageMain_Property = DependencyProperty.Register("ChartPageMain", typeof(LineChart), typeof(LineChartPrintPreviewWindow), new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty ChartPageSecondary1_Property = DependencyProperty.Register("ChartPageSecondary1", typeof(LineChart), typeof(LineChartPrintPreviewWindow), new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty ChartPageSecondary2_Property = DependencyProperty.Register("ChartPageSecondary2", typeof(LineChart), typeof(LineChartPrintPreviewWindow), new FrameworkPropertyMetadata(null));

        #endregion

        public LineChartPrintPreviewWindow() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Layout happens here once; charts assigned after loading are not added to the page.
        /// </summary>
        private void LineChartPrintPreviewWindow1_Loaded(object sender, RoutedEventArgs e) {
            try {

                int addedCharts = 0;
                // The fixed page's own size, against which the header parts are measured.
                Size pageSize= new Size(this.FixedPage_PrintDoc.Width, this.FixedPage_PrintDoc.Height);
                
                // Without a logo the image is collapsed and the title panel shrinks to the title's
                // height, leaving more room for the charts.
                if (Image_Logo.Source == null) {
                    Image_Logo.Visibility = System.Windows.Visibility.Collapsed;
                    TextBlockTitle.Measure(pageSize);
                    StackPanel_HeaderTitle.Height = TextBlockTitle.DesiredSize.Height;
                }

                if (ChartPageMain != null) {

                    ChartPageMain.Margin = new Thickness(0);
                    // Width inside the border, then 10% less: a 1122-wide page with borders 80 and
                    // 20 gives 1022, then 919.8.
                    ChartPageMain.Width = this.FixedPage_PrintDoc.Width - PageBorder.Left - PageBorder.Right;
                    ChartPageMain.Width = ChartPageMain.Width - ((ChartPageMain.Width / 100) * 10.0);
                    UniformGrid_Charts.Children.Add(ChartPageMain);
                    addedCharts++;

                    // A flow minimum that is empty or only dashes with spaces between them counts
                    // as missing, so -- or - - hides both its header and its value.
                    if (string.IsNullOrEmpty(ChartPageMain.FlowMinimum.Trim('-').Trim())) {
                        TextBlock_MinFlowHeader.Visibility = System.Windows.Visibility.Collapsed;
                        TextBlock_MinFlowValue.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (string.IsNullOrEmpty(ChartPageMain.FlowMaximum.Trim('-').Trim())) {
                        TextBlock_MaxFlowHeader.Visibility = System.Windows.Visibility.Collapsed;
                        TextBlock_MaxFlowValue.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    
                }
                if (ChartPageSecondary1 != null) {
                    ChartPageSecondary1.Margin = new Thickness(0);
                    ChartPageSecondary1.Width = this.FixedPage_PrintDoc.Width - PageBorder.Left - PageBorder.Right;
                    ChartPageSecondary1.Width = ChartPageSecondary1.Width - ((ChartPageSecondary1.Width / 100) * 10.0);
                    // Each secondary chart adds one grid row for itself.
                    this.UniformGrid_Charts.Rows += 1;
                    UniformGrid_Charts.Children.Add(ChartPageSecondary1);
                    addedCharts++;
                }
                if (ChartPageSecondary2 != null) {
                    ChartPageSecondary2.Margin = new Thickness(0);
                    ChartPageSecondary2.Width = this.FixedPage_PrintDoc.Width - PageBorder.Left - PageBorder.Right;
                    ChartPageSecondary2.Width = ChartPageSecondary2.Width - ((ChartPageSecondary2.Width / 100) * 10.0);
                    this.UniformGrid_Charts.Rows += 1;
                    UniformGrid_Charts.Children.Add(ChartPageSecondary2);
                    addedCharts++;
                }

                // A single chart keeps its own height; two or three share what is left after
                // header, border and legends.
                if (addedCharts == 2) {
                    this.StackPanel_HeaderTitle.Measure(pageSize);
                    this.Grid_HeaderInfo.Measure(pageSize);

                    // Page height minus title panel, header info, top and bottom border, both
                    // legends and 10 more units.
                    double heigtAvailable = (FixedPage_PrintDoc.Height
                                        - this.StackPanel_HeaderTitle.DesiredSize.Height
                                        - this.Grid_HeaderInfo.DesiredSize.Height
                                        - this.PageBorder.Top - this.PageBorder.Bottom
                                        - this.ChartPageMain.GetLegendSize().Height
                                        - this.ChartPageSecondary1.GetLegendSize().Height
                            - 10);//10 for other stuff

                    // Split equally, then 10% off: 600 units left over gives 300, then 270 per
                    // chart.
                    heigtAvailable = (heigtAvailable / 2.0);
                    heigtAvailable -= ((heigtAvailable / 100) * 10.0);

                    // Uses the full width inside the border, not the 90% set on Width earlier.
                    var size = new Size(this.FixedPage_PrintDoc.Width - PageBorder.Left - PageBorder.Right, heigtAvailable);
                    this.ChartPageMain.SetManuallyScreenSize(size);
                    this.ChartPageSecondary1.SetManuallyScreenSize(size);
                }
                else if (addedCharts==3) {
                    this.StackPanel_HeaderTitle.Measure(pageSize);
                    this.Grid_HeaderInfo.Measure(pageSize);

                    double heigtAvailable = (FixedPage_PrintDoc.Height
                                        - this.StackPanel_HeaderTitle.DesiredSize.Height
                                        - this.Grid_HeaderInfo.DesiredSize.Height
                                        - this.PageBorder.Top - this.PageBorder.Bottom
                                        - this.ChartPageMain.GetLegendSize().Height
                                        - this.ChartPageSecondary1.GetLegendSize().Height
                                        - this.ChartPageSecondary2.GetLegendSize().Height
                            - 15);//15 for other stuff

                    // Same as above for three charts: 600 units left over gives 200, then 180 per
                    // chart.
                    heigtAvailable = (heigtAvailable / 3.0);
                    heigtAvailable -= ((heigtAvailable / 100) * 10.0);

                    var size = new Size(this.FixedPage_PrintDoc.Width - PageBorder.Left - PageBorder.Right, heigtAvailable);
                    this.ChartPageMain.SetManuallyScreenSize(size);
                    this.ChartPageSecondary1.SetManuallyScreenSize(size);
                    this.ChartPageSecondary2.SetManuallyScreenSize(size);
                }
                
            }
            catch (Exception ex) {
                // Any failure during layout is logged and the preview closes instead of showing a
                // half-built page.
                Debug.WriteLine(String.Format("{0}", ex.ToString()));
                this.Close();
            }
        }

        /// <summary>
        /// OnPrint
        /// </summary>
        /// <param name="sender">Objekt.</param>
        /// <param name="e">Eventargs.</param>
        protected void OnPrint(object sender, EventArgs e) {

            // Starts from the default local printer and its default ticket set to landscape, so
            // the dialog opens with these chosen.
            var printDialog = new PrintDialog();
            printDialog.PrintQueue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();
            printDialog.PrintTicket = printDialog.PrintQueue.DefaultPrintTicket;
            printDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;

            var dialog = printDialog.ShowDialog();
            // A cancelled or dismissed dialog gives false or null; nothing prints and the window
            // stays open.
            if ((dialog.HasValue == false) || (dialog.Value == false)) {
                return;
            }
            
            // Attaches the ticket as chosen in the dialog, including any change of orientation.
            this.FixedPage_PrintDoc.PrintTicket = printDialog.PrintTicket as System.Printing.PrintTicket;

            // Resizes the document's pages to the chosen printer's printable area before printing.
            this.documentViewerPrintPreview.Document.DocumentPaginator.PageSize = new System.Windows.Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            // The main chart's title becomes the print job's description.
            printDialog.PrintDocument(this.documentViewerPrintPreview.Document.DocumentPaginator, ChartPageMain.ChartTitle);

            // The preview closes once the document has been sent to the printer.
            this.Close();
        }

    }
}
