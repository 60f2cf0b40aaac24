/*
 * A print layout grid that shows a W400_2 test result. Setting the W400Test dependency property
 * makes the test the grid's DataContext, so XAML bindings read from it. The same change places a
 * print-preview clone of the test's chart in the chart border. PageBorder is a separate property
 * with a default page margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenveRex {
    /// <summary>
    /// Interaction logic for W400PrintContent.xaml
    /// </summary>
    public partial class W400PrintContent : Grid {
        public W400PrintContent() {
            InitializeComponent();
        }

        public static readonly DependencyProperty W400Test_Property =
            DependencyProperty.Register("W400Test", typeof(NormTests.W400_2.W400_2Test), typeof(W400PrintContent),
            new PropertyMetadata
            (
                    null, new PropertyChangedCallback(OnW400TestPropertyChanged)
            )
        );
        /// <summary>
        /// Runs for every new W400Test value, including null; DataContext is updated either way.
        /// </summary>
        private static void OnW400TestPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            W400PrintContent element = d as W400PrintContent;
            element.DataContext = e.NewValue;
            element.OnW400TestChanged(element);
        }

        /// <summary>
        /// The default is 100 on the left and 80 on top, right and bottom, following
        /// Thickness(left, top, right, bottom).
        /// </summary>
        private static readonly DependencyProperty PageBorder_Property =
            DependencyProperty.Register("PageBorder", typeof(Thickness), typeof(W400PrintContent),
            new PropertyMetadata
            (
                    new Thickness(100, 80, 80, 80)
            )
        );
        public Thickness PageBorder {
            get { return (Thickness)GetValue(PageBorder_Property); }
            set { SetValue(PageBorder_Property, value); }
        }


        public NormTests.W400_2.W400_2Test W400Test {
            get { return (NormTests.W400_2.W400_2Test)GetValue(W400Test_Property); }
            set { SetValue(W400Test_Property, value); }
        }

        protected virtual void OnW400TestChanged(object sender) {
            // The chart is replaced only when a test is present; when W400Test becomes null, the
            // previous chart stays in the border.
            if (null != this.W400Test) {
                //PART2 Chart
                TELTAVIO.Gui.LineChart chart = this.W400Test.Chart.CloneChart();
                chart.MakePrintPreview();
                this.Border_Chart.Child = chart;
            }
        }
    }

}
