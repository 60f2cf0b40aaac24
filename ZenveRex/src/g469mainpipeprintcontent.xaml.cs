/*
 * A printable page, built as a WPF Grid, that lays out the results of a G469 pipe test. When the
 * G469Test dependency property is set, the static change callback forwards to OnG469TestChanged.
 * That method sets the data contexts of the named XAML parts and copies begin times and target
 * durations for the strength, contraction and leak phases into the page's own time properties. It
 * then adds a print-preview copy of the test chart and sets the pass/fail text from the test's
 * Check result. The time properties exist so XAML can bind to them, through Grid_TestTimes having
 * this page as its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELTAVIO.Gui;
using ZenveRex.NormTests.G469;

namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für G469MainPipePrintContent.xaml
    /// </summary>
    public partial class G469MainPipePrintContent : Grid
    {
        #region DependencyProperties
        /// <summary>
        /// Registered under the name "Chart" with a null default. The chart that is printed is
        /// taken from G469Test.Chart in OnG469TestChanged, not from this property.
        /// </summary>
        private static readonly DependencyProperty Chart_Property = DependencyProperty.Register("Chart", 
        typeof(LineChart), typeof(G469MainPipePrintContent), new FrameworkPropertyMetadata(null));
        public LineChart Chart
        {
            get { return (LineChart)GetValue(Chart_Property); }
            set { SetValue(Chart_Property, value); }
        }

        #region G469 Test

        /// <summary>
        /// DependencyProperty, die die Messdaten notspeichert
        /// </summary>
        public static readonly DependencyProperty G469Test_Property =
            DependencyProperty.Register("G469Test", typeof(G469Test), typeof(G469MainPipePrintContent),
            new PropertyMetadata(null, OnG469TestPropertyChanged));
        /// <summary>
        /// WPF calls this for every change of G469Test, including a change to null. It hands the
        /// change to the instance method so that subclasses can override the handling.
        /// </summary>
        private static void OnG469TestPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with this class as owner type.
            G469MainPipePrintContent t = (G469MainPipePrintContent)d;
            t.OnG469TestChanged(t, e);
        }

        /// <summary>
        /// Thickness takes left, top, right, bottom, so the default margin is 80 left, 40 top, 40
        /// right and 20 bottom.
        /// </summary>
        private static readonly DependencyProperty PageBorder_Property =
            DependencyProperty.Register("PageBorder", typeof(Thickness), typeof(G469MainPipePrintContent),
            new PropertyMetadata(new Thickness(80, 40, 40, 20)));
        public Thickness PageBorder
        {
            get { return (Thickness)GetValue(PageBorder_Property); }
            set { SetValue(PageBorder_Property, value); }
        }

        /// <summary>
        /// das Objekt welches die Materialdaten hält
        /// </summary>
        public G469Test G469Test
        {
            get { return (G469Test)GetValue(G469Test_Property); }
            set { SetValue(G469Test_Property, value); }
        }
        #endregion

        #region StrengthTest
        /// <summary>
        /// DependencyProperty, die Startzeit der Festigkeitsprüfung
        /// </summary>
        private static readonly DependencyProperty StrengthTestTime_Begin_Property =
            DependencyProperty.Register("StrengthTestTime_Begin", typeof(DateTime), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata(DateTime.Now));

        /// <summary>
        /// DependencyProperty, die Endzeit der Festigkeitsprüfung
        /// </summary>
        private static readonly DependencyProperty StrengthTestTime_End_Property =
            DependencyProperty.Register("StrengthTestTime_End", typeof(DateTime), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata(DateTime.Now));

        /// <summary>
        /// DependencyProperty, die tatsächliche Zeit welche für den Test benötigt wurde
        /// </summary>
        private static readonly DependencyProperty StrengthTestTime_Duration_Property =
            DependencyProperty.Register("StrengthTestTime_Duration", typeof(float), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata((float)0));

        /// <summary>
        /// DependencyProperty, die Minimaldauer des Tests laut Anforderung
        /// </summary>
        private static readonly DependencyProperty StrengthTestTime_TargetDuration_Property =
            DependencyProperty.Register("StrengthTestTime_TargetDuration", typeof(float), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata((float)0));
        #endregion

        #region ContractionTest
        /// <summary>
        /// DependencyProperty, die Startzeit der Kontraktionstestzeit
        /// </summary>
        private static readonly DependencyProperty ContractionTime_Begin_Property =
            DependencyProperty.Register("ContractionTime_Begin", typeof(DateTime), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata(DateTime.Now));

        /// <summary>
        /// DependencyProperty, die Endzeit der Kontraktionstestzeit
        /// </summary>
        private static readonly DependencyProperty ContractionTime_End_Property =
            DependencyProperty.Register("ContractionTime_End", typeof(DateTime), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata(DateTime.Now));

        /// <summary>
        /// DependencyProperty, die tatsächliche Zeit welche für den Test benötigt wurde
        /// </summary>
        private static readonly DependencyProperty ContractionTime_Duration_Property =
            DependencyProperty.Register("ContractionTime_Duration", typeof(float), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata((float)0));

        /// <summary>
        /// DependencyProperty, die Minimaldauer des Tests laut Anforderung
        /// </summary>
        private static readonly DependencyProperty ContractionTime_TargetDuration_Property =
            DependencyProperty.Register("ContractionTime_TargetDuration", typeof(float), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata((float)0));
        #endregion

        #region LeakTesting
        /// <summary>
        /// DependencyProperty, die Startzeit des Dichtigkeitstest
        /// </summary>
        private static readonly DependencyProperty LeakTestingTime_Begin_Property =
            DependencyProperty.Register("LeakTestingTime_Begin", typeof(DateTime), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata(DateTime.Now));

        /// <summary>
        /// DependencyProperty, die Endzeit des Dichtigkeitstest
        /// </summary>
        private static readonly DependencyProperty LeakTestingTime_End_Property =
            DependencyProperty.Register("LeakTestingTime_End", typeof(DateTime), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata(DateTime.Now));

        /// <summary>
        /// DependencyProperty, die tatsächliche Zeit welche für den Test benötigt wurde
        /// </summary>
        private static readonly DependencyProperty LeakTestingTime_Duration_Property =
            DependencyProperty.Register("LeakTestingTime_Duration", typeof(float), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata((float)0));

        /// <summary>
        /// DependencyProperty, die Minimaldauer des Tests laut Anforderung
        /// </summary>
        private static readonly DependencyProperty LeakTestingTime_TargetDuration_Property =
            DependencyProperty.Register("LeakTestingTime_TargetDuration", typeof(float), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata((float)0));
        #endregion

        #region Testzeiten
        /// <summary>
        /// Startzeit der Festigkeitsprüfung
        /// </summary>
        public DateTime StrengthTestTime_Begin
        {
            // The DateTime.Now defaults of the begin and end properties are taken once, when the
            // static registrations run. Until OnG469TestChanged overwrites them, every page shows
            // that same moment.
            get { return (DateTime)GetValue(StrengthTestTime_Begin_Property); }
            set { SetValue(StrengthTestTime_Begin_Property, value); }
        }
        /// <summary>
        /// Endzeit der Festigkeitsprüfung
        /// </summary>
        public DateTime StrengthTestTime_End
        {
            get { return (DateTime)GetValue(StrengthTestTime_End_Property); }
            set { SetValue(StrengthTestTime_End_Property, value); }
        }
        /// <summary>
        /// Minimaldauer des Tests laut Anforderung
        /// </summary>
        public float StrengthTestTime_TargetDuration
        {
            // The target durations are minutes, because OnG469TestChanged adds them with
            // AddMinutes to get the end times.
            get { return (float)GetValue(StrengthTestTime_TargetDuration_Property); }
            set { SetValue(StrengthTestTime_TargetDuration_Property, value); }
        }

        /// <summary>
        /// Startzeit der Kontraktionstestzeit
        /// </summary>
        public DateTime ContractionTime_Begin
        {
            get { return (DateTime)GetValue(ContractionTime_Begin_Property); }
            set { SetValue(ContractionTime_Begin_Property, value); }
        }
        /// <summary>
        /// Endzeit der Kontraktionstestzeit
        /// </summary>
        public DateTime ContractionTime_End
        {
            get { return (DateTime)GetValue(ContractionTime_End_Property); }
            set { SetValue(ContractionTime_End_Property, value); }
        }
        /// <summary>
        /// Minimaldauer des Tests laut Anforderung
        /// </summary>
        public float ContractionTime_TargetDuration
        {
            get { return (float)GetValue(ContractionTime_TargetDuration_Property); }
            set { SetValue(ContractionTime_TargetDuration_Property, value); }
        }

        /// <summary>
        /// Startzeit des Dichtigkeitstest 
        /// </summary>
        public DateTime LeakTestingTime_Begin
        {
            get { return (DateTime)GetValue(LeakTestingTime_Begin_Property); }
            set { SetValue(LeakTestingTime_Begin_Property, value); }
        }
        /// <summary>
        /// Endzeit des Dichtigkeitstest 
        /// </summary>
        public DateTime LeakTestingTime_End
        {
            get { return (DateTime)GetValue(LeakTestingTime_End_Property); }
            set { SetValue(LeakTestingTime_End_Property, value); }
        }
        /// <summary>
        /// Minimaldauer des Tests laut Anforderung
        /// </summary>
        public float LeakTestingTime_TargetDuration
        {
            get { return (float)GetValue(LeakTestingTime_TargetDuration_Property); }
            set { SetValue(LeakTestingTime_TargetDuration_Property, value); }
        }
        #endregion

        #region Testergebnis
        /// <summary>
        /// DependencyProperty, die Testergebnis notspeichert
        /// </summary>
        private static readonly DependencyProperty TestResultText_Property =
            DependencyProperty.Register("TestResultText", typeof(string), typeof(G469MainPipePrintContent),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Liefert oder übernimmt das Testergebnis
        /// </summary>
        public string TestResultText
        {
            get { return (string)GetValue(TestResultText_Property); }
            set { SetValue(TestResultText_Property, value); }
        }
        #endregion
        #endregion

        #region Initialisierung
        public G469MainPipePrintContent()
        {
            // Creates the named elements Grid_GeneralData, Grid_TestTimes, StackPanel_HeaderTitle
            // and UniformGrid_Charts, which OnG469TestChanged relies on.
            InitializeComponent();
        }
        #endregion

        #region Event handling

        /// <summary>
        /// Protected and virtual, so a derived page can replace or extend how a new test is shown.
        /// The sender is the page itself, passed by the static callback.
        /// </summary>
        protected virtual void OnG469TestChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // ViewBox, TextBox etc. Werte zuweisen
            Grid_GeneralData.DataContext = G469Test;
            // The time fields bind to this page's own dependency properties rather than to the
            // test object, because end times are derived here.
            Grid_TestTimes.DataContext = this;
            StackPanel_HeaderTitle.DataContext = G469Test;

            // If the test is cleared, the time properties, the result text and any chart already
            // added keep their previous values.
            if (G469Test != null)
            {
                float strengthTestTargetDuration, contractionTimeTargetDuration, leakTestTargetDuration;
                // GetTestTimes supplies only the three required durations through out parameters.
                // The begin times are read separately from the test object.
                G469Test.GetTestTimes(out strengthTestTargetDuration, out contractionTimeTargetDuration, out leakTestTargetDuration);
                StrengthTestTime_Begin = G469Test.StrengthTestBegin;
                // The end time is the begin plus the required duration, not a measured end. A
                // begin of 10:00 with a target of 30 gives 10:30, and a target of 1.5 gives
                // 10:01:30.
                StrengthTestTime_End = G469Test.StrengthTestBegin.AddMinutes(strengthTestTargetDuration);
                StrengthTestTime_TargetDuration = strengthTestTargetDuration;

                ContractionTime_Begin = G469Test.ContractionTimeBegin;
                // Same derivation for the contraction phase: begin plus its target duration in
                // minutes.
                ContractionTime_End = G469Test.ContractionTimeBegin.AddMinutes(contractionTimeTargetDuration);
                ContractionTime_TargetDuration = contractionTimeTargetDuration;

                LeakTestingTime_Begin = G469Test.LeakTestingTimeBegin;
                // Same derivation for the leak test phase.
                LeakTestingTime_End = G469Test.LeakTestingTimeBegin.AddMinutes(leakTestTargetDuration);
                LeakTestingTime_TargetDuration = leakTestTargetDuration;

                if (G469Test.Chart != null)
                {
                    // The copy, not G469Test.Chart itself, is switched to print preview and placed
                    // on the page. This leaves the test's chart object unchanged by
                    // MakePrintPreview.
                    var chart = G469Test.Chart.CloneChart();
                    chart.MakePrintPreview();
                    // Nothing here removes charts added earlier, so the grid gains one chart for
                    // each assignment of a non-null test that has a chart.
                    UniformGrid_Charts.Children.Add(chart);
                }

                // Only Check's boolean result is used; the recommendations it returns are
                // discarded. The text is looked up by key in MainWindow.MainLanguageManager, so it
                // follows the current language.
                if (G469Test.Check(out string[] recommendations))
                    TestResultText = MainWindow.MainLanguageManager["Header_G469_Result_Success"];
                else
                    TestResultText = MainWindow.MainLanguageManager["Header_G469_Result_Mistake"];
            }
        }
        #endregion
    }
}
