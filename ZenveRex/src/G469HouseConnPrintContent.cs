/*
 * A WPF Grid that lays out a G469 norm test for printing. Everything is driven by assigning the
 * G469Test property: its change callback fills the general-data and header bindings, works out the
 * begin and end time of the strength test, contraction time and leak testing time, adds a
 * print-preview copy of the test's chart, and sets a pass or mistake result text. Grid_TestTimes
 * binds to this control's own dependency properties, so the computed times must be stored here
 * rather than on the test. The named elements come from the XAML, so they exist only after
 * InitializeComponent has run in the constructor.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;
using ZenveRex.NormTests.G469;
using TELTAVIO.Data;
using TELTAVIO.Gui;
namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für G469HouseConnPrintContent.xaml
    /// </summary>
    public partial class G469HouseConnPrintContent : Grid
    {
        /// <summary>
        /// G469Test is the only property registered with a change callback, so every refresh of the
        /// printed content starts from setting it. WPF raises the callback only when the stored
        /// value changes, so assigning the same test instance again does not refresh.
        /// </summary>
        public static readonly DependencyProperty G469Test_Property = DependencyProperty.Register("G469Test", typeof(NormTests.G469.G469Test), typeof(G469HouseConnPrintContent), new PropertyMetadata(null, OnG469TestPropertyChanged));
        /// <summary>
        /// Thickness arguments are left, top, right, bottom, giving a wide left margin of 80 and a
        /// bottom margin of 20.
        /// </summary>
        private static readonly DependencyProperty PageBorder_Property = DependencyProperty.Register("PageBorder", typeof(Thickness), typeof(G469HouseConnPrintContent), new PropertyMetadata((object)new Thickness(80.0, 40.0, 40.0, 20.0)));
        /// <summary>
        /// DateTime.Now is read once, when the static field is initialized. Every instance
        /// therefore shares that same default until OnG469TestChanged overwrites it.
        /// </summary>
        private static readonly DependencyProperty StrengthTestTime_Begin_Property = DependencyProperty.Register("StrengthTestTime_Begin", typeof(DateTime), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)DateTime.Now));
        private static readonly DependencyProperty StrengthTestTime_End_Property = DependencyProperty.Register("StrengthTestTime_End", typeof(DateTime), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)DateTime.Now));
        private static readonly DependencyProperty StrengthTestTime_Duration_Property = DependencyProperty.Register("StrengthTestTime_Duration", typeof(float), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)0.0f));
        private static readonly DependencyProperty StrengthTestTime_TargetDuration_Property = DependencyProperty.Register("StrengthTestTime_TargetDuration", typeof(float), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)0.0f));
        private static readonly DependencyProperty ContractionTime_Begin_Property = DependencyProperty.Register("ContractionTime_Begin", typeof(DateTime), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)DateTime.Now));
        private static readonly DependencyProperty ContractionTime_End_Property = DependencyProperty.Register("ContractionTime_End", typeof(DateTime), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)DateTime.Now));
        private static readonly DependencyProperty ContractionTime_Duration_Property = DependencyProperty.Register("ContractionTime_Duration", typeof(float), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)0.0f));
        private static readonly DependencyProperty ContractionTime_TargetDuration_Property = DependencyProperty.Register("ContractionTime_TargetDuration", typeof(float), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)0.0f));
        private static readonly DependencyProperty LeakTestingTime_Begin_Property = DependencyProperty.Register("LeakTestingTime_Begin", typeof(DateTime), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)DateTime.Now));
        private static readonly DependencyProperty LeakTestingTime_End_Property = DependencyProperty.Register("LeakTestingTime_End", typeof(DateTime), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)DateTime.Now));
        private static readonly DependencyProperty LeakTestingTime_Duration_Property = DependencyProperty.Register("LeakTestingTime_Duration", typeof(float), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)0.0f));
        private static readonly DependencyProperty LeakTestingTime_TargetDuration_Property = DependencyProperty.Register("LeakTestingTime_TargetDuration", typeof(float), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)0.0f));
        private static readonly DependencyProperty Chart_Property = DependencyProperty.Register("Chart", typeof(LineChart), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)null));
        /// <summary>
        /// Stays empty until a non-null test is assigned. Assigning null afterwards leaves the
        /// previous result text in place, because the method returns before reaching the Check
        /// call.
        /// </summary>
        private static readonly DependencyProperty TestResultText_Property = DependencyProperty.Register("TestResultText", typeof(string), typeof(G469HouseConnPrintContent), new FrameworkPropertyMetadata((object)string.Empty));

        /// <summary>
        /// The cast holds because the property is registered with this class as owner. The callback
        /// forwards to the virtual instance method so that derived classes can override the
        /// refresh.
        /// </summary>
        private static void OnG469TestPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            G469HouseConnPrintContent content = (G469HouseConnPrintContent)d;
            content.OnG469TestChanged((object)content, e);
        }

        public Thickness PageBorder
        {
            get
            {
                return (Thickness)GetValue(G469HouseConnPrintContent.PageBorder_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.PageBorder_Property, (object)value);
            }
        }

        public LineChart Chart
        {
            get
            {
                return (LineChart)GetValue(G469HouseConnPrintContent.Chart_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.Chart_Property, (object)value);
            }
        }

        public NormTests.G469.G469Test G469Test
        {
            get
            {
                return (NormTests.G469.G469Test)GetValue(G469HouseConnPrintContent.G469Test_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.G469Test_Property, (object)value);
            }
        }

        public string TestResultText
        {
            get
            {
                return (string)GetValue(G469HouseConnPrintContent.TestResultText_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.TestResultText_Property, (object)value);
            }
        }

        public DateTime StrengthTestTime_Begin
        {
            get
            {
                return (DateTime)GetValue(G469HouseConnPrintContent.StrengthTestTime_Begin_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.StrengthTestTime_Begin_Property, (object)value);
            }
        }

        public DateTime StrengthTestTime_End
        {
            get
            {
                return (DateTime)GetValue(G469HouseConnPrintContent.StrengthTestTime_End_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.StrengthTestTime_End_Property, (object)value);
            }
        }

        public float StrengthTestTime_TargetDuration
        {
            get
            {
                return (float)GetValue(G469HouseConnPrintContent.StrengthTestTime_TargetDuration_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.StrengthTestTime_TargetDuration_Property, (object)value);
            }
        }

        public DateTime ContractionTime_Begin
        {
            get
            {
                return (DateTime)GetValue(G469HouseConnPrintContent.ContractionTime_Begin_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.ContractionTime_Begin_Property, (object)value);
            }
        }

        public DateTime ContractionTime_End
        {
            get
            {
                return (DateTime)GetValue(G469HouseConnPrintContent.ContractionTime_End_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.ContractionTime_End_Property, (object)value);
            }
        }

        public float ContractionTime_TargetDuration
        {
            get
            {
                return (float)GetValue(G469HouseConnPrintContent.ContractionTime_TargetDuration_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.ContractionTime_TargetDuration_Property, (object)value);
            }
        }

        public DateTime LeakTestingTime_Begin
        {
            get
            {
                return (DateTime)GetValue(G469HouseConnPrintContent.LeakTestingTime_Begin_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.LeakTestingTime_Begin_Property, (object)value);
            }
        }

        public DateTime LeakTestingTime_End
        {
            get
            {
                return (DateTime)GetValue(G469HouseConnPrintContent.LeakTestingTime_End_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.LeakTestingTime_End_Property, (object)value);
            }
        }

        public float LeakTestingTime_TargetDuration
        {
            get
            {
                return (float)GetValue(G469HouseConnPrintContent.LeakTestingTime_TargetDuration_Property);
            }
            set
            {
                SetValue(G469HouseConnPrintContent.LeakTestingTime_TargetDuration_Property, (object)value);
            }
        }

        /// <summary>
        /// InitializeComponent creates Grid_GeneralData, Grid_TestTimes, StackPanel_HeaderTitle and
        /// UniformGrid_Charts, which OnG469TestChanged writes to.
        /// </summary>
        public G469HouseConnPrintContent()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on every change of G469Test, including a change to null, and rebuilds the printed
        /// data from the new test.
        /// </summary>
        protected virtual void OnG469TestChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The data contexts are assigned before the null check, so clearing the test also
            // clears the general-data and header bindings.
            this.Grid_GeneralData.DataContext = (object)this.G469Test;
            this.Grid_TestTimes.DataContext = (object)this;
            this.StackPanel_HeaderTitle.DataContext = (object)this.G469Test;
            // With no test, the time properties keep their last values and no chart or result text
            // is produced.
            if (this.G469Test == null)
                return;
            float time1;
            float time2;
            float time3;
            // GetTestTimes yields durations in minutes. Main-pipe table values are hours
            // multiplied by 60; house-connection values are used as they are. All three stay 0
            // when no diameter is selected or no row matches the diameter and test length, and in
            // that case each End equals its Begin.
            this.G469Test.GetTestTimes(out time1, out time2, out time3);
            this.StrengthTestTime_Begin = this.G469Test.StrengthTestBegin;
            // Each end time is the scheduled begin plus the target duration from the table, not a
            // measured end. For example, a house-connection test whose matching row gives 15, 5
            // and 30, with a strength test beginning at 08:00, yields a strength-test end of
            // 08:15.
            this.StrengthTestTime_End = this.G469Test.StrengthTestBegin.AddMinutes((double)time1);
            // The target duration is kept as minutes, alongside the begin and end times, for the
            // Grid_TestTimes bindings.
            this.StrengthTestTime_TargetDuration = time1;
            this.ContractionTime_Begin = this.G469Test.ContractionTimeBegin;
            this.ContractionTime_End = this.G469Test.ContractionTimeBegin.AddMinutes((double)time2);
            this.ContractionTime_TargetDuration = time2;
            this.LeakTestingTime_Begin = this.G469Test.LeakTestingTimeBegin;
            this.LeakTestingTime_End = this.G469Test.LeakTestingTimeBegin.AddMinutes((double)time3);
            this.LeakTestingTime_TargetDuration = time3;
            // The chart is optional on the test, so no chart element is added when it is null.
            if (this.G469Test.Chart != null)
            {
                // The clone, not the test's own chart, is placed in UniformGrid_Charts, and
                // MakePrintPreview is applied only to that clone.
                LineChart clone = this.G469Test.Chart.CloneChart();
                clone.MakePrintPreview();
                this.UniformGrid_Charts.Children.Add((UIElement)clone);
            }
            string[] errorDescriptions;
            // Check stops at the first violated rule. In order, it tests whether the leak testing
            // window lies inside the measurement, whether contraction ends before leak testing
            // begins, whether the contraction window lies inside the measurement, whether the
            // strength test ends before contraction begins, and whether the strength test lies
            // inside the measurement. The error keys it returns are ignored here; only pass or
            // fail selects the localized header text.
            if (this.G469Test.Check(out errorDescriptions))
                this.TestResultText = MainWindow.MainLanguageManager["Header_G469_Result_Success"];
            else
                this.TestResultText = MainWindow.MainLanguageManager["Header_G469_Result_Mistake"];
        }
    }
}
