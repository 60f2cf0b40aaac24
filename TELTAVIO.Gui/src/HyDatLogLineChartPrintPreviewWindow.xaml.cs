/*
 * Shows a print preview of one to three LineChart controls on a fixed page, and prints it. The
 * chart properties must be set before the window loads, because the Loaded handler reads them only
 * once. That handler moves each chart into UniformGrid_Charts and gives it the page width minus
 * the side borders. With two or three charts it also splits the height left after the header,
 * borders and legends equally between them. OnPrint lets the user pick printer settings, with
 * landscape preselected, then prints the preview document's paginator and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Printing;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Interaction logic for HyDatLogLineChartPrintPreviewWindow.xaml
    /// </summary>
    public partial class HyDatLogLineChartPrintPreviewWindow : Window
    {
        public HyDatLogLineChartPrintPreviewWindow()
        {
            this.InitializeComponent();
        }

        #region Dependency Properties
        /// <summary>
        /// Defaults to left 80, top 30, right 20, bottom 10; here it is only read and subtracted
        /// from the page size.
        /// </summary>
        private static readonly DependencyProperty PageBorder_Property =
            DependencyProperty.Register(
            "PageBorder",
            typeof(Thickness),
            typeof(HyDatLogLineChartPrintPreviewWindow),
            new FrameworkPropertyMetadata(new Thickness(80.0, 30.0, 20.0, 10.0)));

        public Thickness PageBorder
        {
            get { return (Thickness)GetValue(PageBorder_Property); }
            set { SetValue(PageBorder_Property, value); }
        }

        /// <summary>
        /// Has no change callback, so assigning a chart after the window has loaded does not add it
        /// to the page. OnPrint also reads its ChartTitle.
        /// </summary>
        private static readonly DependencyProperty ChartPageMain_Property =
            DependencyProperty.Register(
            "ChartPageMain",
            typeof(LineChart),
            typeof(HyDatLogLineChartPrintPreviewWindow),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public LineChart ChartPageMain
        {
            get { return (LineChart) GetValue(ChartPageMain_Property); }
            set { SetValue(ChartPageMain_Property, value); }
        }


        /// <summary>
        /// Each secondary chart that is set adds one row to the chart grid.
        /// </summary>
        private static readonly DependencyProperty ChartPageSecondary1_Property =
            DependencyProperty.Register(
            "ChartPageSecondary1",
            typeof(LineChart),
            typeof(HyDatLogLineChartPrintPreviewWindow),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public LineChart ChartPageSecondary1
        {
            get { return (LineChart)GetValue(ChartPageSecondary1_Property); }
            set { SetValue(ChartPageSecondary1_Property, value); }
        }

        private static readonly DependencyProperty ChartPageSecondary2_Property =
            DependencyProperty.Register(
            "ChartPageSecondary2",
            typeof(LineChart),
            typeof(HyDatLogLineChartPrintPreviewWindow),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public LineChart ChartPageSecondary2
        {
            get { return (LineChart)GetValue(ChartPageSecondary2_Property); }

            set { SetValue(ChartPageSecondary2_Property, value); }
        }
        #endregion

        /// <summary>
        /// Any exception during layout is written to debug output and the window is closed; an
        /// exception from closing is ignored.
        /// </summary>
        private void LineChartPrintPreviewWindow1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                int num_of_charts = 0;
                // The fixed page's size serves as the measuring constraint for the header parts
                // below.
                Size print_doc_size = new Size(this.FixedPage_PrintDoc.Width, this.FixedPage_PrintDoc.Height);


                // Without a logo, the image is hidden and the header band is shrunk to the title's
                // measured height.
                if (this.Image_Logo.Source == null)
                {
                    this.Image_Logo.Visibility = Visibility.Hidden;

                    // Measure must run first, so that DesiredSize holds a value for this
                    // constraint.
                    this.TextBlockTitle.Measure(print_doc_size);

                    this.StackPanel_HeaderTitle.Height = this.TextBlockTitle.DesiredSize.Height;
                }

                if (this.ChartPageMain != null)
                {
                    this.ChartPageMain.Margin = new Thickness(0);

                    // For example, a page width of 1056 with the default borders gives 1056 - 80 -
                    // 20 = 956.
                    this.ChartPageMain.Width = this.FixedPage_PrintDoc.Width - this.PageBorder.Left - this.PageBorder.Right;

                    this.UniformGrid_Charts.Children.Add(this.ChartPageMain);

                    ++num_of_charts;
                }

                if (this.ChartPageSecondary1 != null)
                {
                    this.ChartPageSecondary1.Margin = new Thickness(0);

                    this.ChartPageSecondary1.Width = this.FixedPage_PrintDoc.Width - this.PageBorder.Left - this.PageBorder.Right;

                    // Grows the grid by one row, so that the extra chart gets its own row.
                    this.UniformGrid_Charts.Rows +=1;

                    this.UniformGrid_Charts.Children.Add(this.ChartPageSecondary1);

                    ++num_of_charts;
                }

                if (this.ChartPageSecondary2 != null)
                {
                    this.ChartPageSecondary2.Margin = new Thickness(0);

                    this.ChartPageSecondary2.Width = this.FixedPage_PrintDoc.Width - this.PageBorder.Left - this.PageBorder.Right;

                    this.UniformGrid_Charts.Rows += 1;

                    this.UniformGrid_Charts.Children.Add(this.ChartPageSecondary2);

                    ++num_of_charts;
                }


                // calculate available height for chart
                if (num_of_charts == 2)
                {
                    // The two-chart case reads ChartPageMain and ChartPageSecondary1. Header parts
                    // are measured so their DesiredSize can be subtracted.
                    this.StackPanel_HeaderTitle.Measure(print_doc_size);
                    this.Grid_HeaderInfo.Measure(print_doc_size);

                    // Example: a height of 816, header 60, info 40, borders 30 and 10, legends 20
                    // and 20, and 10 spare give 626, so each chart gets 313.
                    double height = (this.FixedPage_PrintDoc.Height
                        - this.StackPanel_HeaderTitle.DesiredSize.Height
                        - this.Grid_HeaderInfo.DesiredSize.Height
                        - this.PageBorder.Top
                        - this.PageBorder.Bottom

                        - this.ChartPageMain.GetLegendSize().Height
                        - this.ChartPageSecondary1.GetLegendSize().Height

                        -10)/2;

                    Size available_chart_size = new Size(
                                this.FixedPage_PrintDoc.Width - this.PageBorder.Left - this.PageBorder.Right,
                                height);

                    // Both charts get the same size, so they fill their halves of the space
                    // evenly.
                    this.ChartPageMain.SetManuallyScreenSize(available_chart_size);
                    this.ChartPageSecondary1.SetManuallyScreenSize(available_chart_size);
                }
                else if (num_of_charts == 3)
                {
                    this.StackPanel_HeaderTitle.Measure(print_doc_size);
                    this.Grid_HeaderInfo.Measure(print_doc_size);

                    // Same calculation as for two charts, but with a third legend and 15 spare,
                    // and the result is split three ways.
                    double height = (this.FixedPage_PrintDoc.Height
                        - this.StackPanel_HeaderTitle.DesiredSize.Height
                        - this.Grid_HeaderInfo.DesiredSize.Height
                        - this.PageBorder.Top
                        - this.PageBorder.Bottom

                        - this.ChartPageMain.GetLegendSize().Height
                        - this.ChartPageSecondary1.GetLegendSize().Height
                        - this.ChartPageSecondary2.GetLegendSize().Height

                        - 15) / 3;

                    Size available_chart_size = new Size(
                                this.FixedPage_PrintDoc.Width - this.PageBorder.Left - this.PageBorder.Right,
                                height);

                    this.ChartPageMain.SetManuallyScreenSize(available_chart_size);
                    this.ChartPageSecondary1.SetManuallyScreenSize(available_chart_size);
                    this.ChartPageSecondary2.SetManuallyScreenSize(available_chart_size);
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("{0}", ex.ToString()));


                try
                {
                    this.Close();
                }
                catch (Exception)
                {

                }
                
            }
        }

        protected void OnPrint(object sender, EventArgs e)
        {
            // The default local queue and its default ticket, switched to landscape, are what the
            // dialog opens with.
            PrintDialog print_dialog = new PrintDialog();

            print_dialog.PrintQueue= LocalPrintServer.GetDefaultPrintQueue();

            print_dialog.PrintTicket = print_dialog.PrintQueue.DefaultPrintTicket;

            print_dialog.PrintTicket.PageOrientation = PageOrientation.Landscape;

            //Show the dialog to allow user to select print options.
            bool? result = print_dialog.ShowDialog();

            // Only OK gives true; cancelling yields false or null, so nothing is printed and the
            // preview stays open.
            if (result.HasValue == true && result.Value == true)
            {
                // The chosen ticket is stored on the fixed page, so the page carries the user's
                // settings.
                this.FixedPage_PrintDoc.PrintTicket = print_dialog.PrintTicket;

                // The paginator's page size is set to the printer's printable area before
                // printing.
                this.documentViewerPrintPreview.Document.DocumentPaginator.PageSize = new Size(print_dialog.PrintableAreaWidth, print_dialog.PrintableAreaHeight);


                // The main chart's title becomes the print job description, so ChartPageMain must
                // be set for printing to succeed.
                print_dialog.PrintDocument(this.documentViewerPrintPreview.Document.DocumentPaginator, ChartPageMain.ChartTitle);

                this.Close();
            }
        }
    }
}
