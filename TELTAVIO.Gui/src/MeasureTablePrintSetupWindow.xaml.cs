/*
 * Lets the user pick a time span, a thinning interval and the measured quantities for one
 * recording, then loads those measurements and prints them as a paginated table. The caller
 * assigns DataAdapter, RecordRow and LoggerRow before the window loads. Window_Loaded then copies
 * the recording's interval, count, start and stop into the dependency properties and shows the
 * checkboxes that fit the logger's device type. A new MeasureInterval is coerced to a multiple of
 * the recording interval and recomputes ResultMeasureCount. On OK the date and time parts are
 * joined, the adapter fills a table, and the boxes decide the printed columns.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;

using SK.UserMessage;

using TELTAVIO.Data.V3;
using TELTAVIO.Devices;

namespace TELTAVIO.Gui
{
    public partial class MeasureTablePrintSetupWindow : Window
    {
        /// <summary>
        /// Date and time are kept apart: BeginDate and EndDate supply only the calendar day,
        /// BeginTime and EndTime only the clock time, and Button_OK_Click joins them. The
        /// DateTime.Now defaults are read once, when the static fields are initialised.
        /// </summary>
        public static readonly DependencyProperty BeginDate_Property = DependencyProperty.Register("BeginDate", typeof(DateTime), typeof(MeasureTablePrintSetupWindow), new FrameworkPropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty BeginTime_Property = DependencyProperty.Register("BeginTime", typeof(DateTime?), typeof(MeasureTablePrintSetupWindow), new FrameworkPropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty EndDate_Property = DependencyProperty.Register("EndDate", typeof(DateTime), typeof(MeasureTablePrintSetupWindow), new FrameworkPropertyMetadata(DateTime.Now));
        /// <summary>
        /// EndTime starts as null; Window_Loaded fills it from the recording's stop time, and
        /// Button_OK_Click reads EndTime.Value, which throws while it is still null.
        /// </summary>
        public static readonly DependencyProperty EndTime_Property = DependencyProperty.Register("EndTime", typeof(DateTime?), typeof(MeasureTablePrintSetupWindow), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Default 1000; a new value is checked by OnMeasureIntervalValidate, then passed through
        /// OnCoerceMeasureInterval before OnMeasureIntervalChanged sees it. The coerce and change
        /// callbacks read RecordRow, so it must be set before any value is assigned.
        /// </summary>
        public static readonly DependencyProperty MeasureInterval_Property = DependencyProperty.Register("MeasureInterval", typeof(uint), typeof(MeasureTablePrintSetupWindow), new PropertyMetadata((uint)1000, OnMeasureIntervalChanged, OnCoerceMeasureInterval), OnMeasureIntervalValidate);
        /// <summary>
        /// Set only from inside this class, through the private setter, by Window_Loaded and
        /// OnMeasureIntervalChanged.
        /// </summary>
        public static readonly DependencyProperty ResultMeasureCount_Property = DependencyProperty.Register("ResultMeasureCount", typeof(Double), typeof(MeasureTablePrintSetupWindow), new FrameworkPropertyMetadata(0.0));


        public DateTime BeginDate
        {
            get { return (DateTime)GetValue(BeginDate_Property); }
            set { SetValue(BeginDate_Property, value); }
        }

        public DateTime? BeginTime
        {
            get { return (DateTime?)GetValue(BeginTime_Property); }
            set { SetValue(BeginTime_Property, value); }
        }

        public DateTime EndDate
        {
            get { return (DateTime)GetValue(EndDate_Property); }
            set { SetValue(EndDate_Property, value); }
        }

        public DateTime? EndTime
        {
            get { return (DateTime?)GetValue(EndTime_Property); }
            set { SetValue(EndTime_Property, value); }
        }

        public UInt32 MeasureInterval
        {
            get { return (UInt32)GetValue(MeasureInterval_Property); }
            set { SetValue(MeasureInterval_Property, value); }
        }

        public double ResultMeasureCount
        {
            get { return (double)GetValue(ResultMeasureCount_Property); }
            private set { SetValue(ResultMeasureCount_Property, value); }
        }

        private static void OnMeasureIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeasureTablePrintSetupWindow window = (MeasureTablePrintSetupWindow)d;

            // NewValue is the coerced value, so it is already a whole multiple of Record_Interval.
            UInt32 interval = (UInt32)e.NewValue;

            window.ResultMeasureCount = CalculateResultMeasureCount(window.Record_Interval, interval, window.Record_MeasureCount);
        }

        /// <summary>
        /// Raises the interval to at least Record_Interval and rounds it down to a multiple of it.
        /// With a recording interval of 1000, 400 becomes 1000 and 2500 becomes floor(2.5) * 1000 =
        /// 2000. Record_Interval must be non-zero, because the modulo below would otherwise divide
        /// by zero.
        /// </summary>
        private static object OnCoerceMeasureInterval(DependencyObject d, object value)
        {
            MeasureTablePrintSetupWindow window = (MeasureTablePrintSetupWindow)d;

            UInt32 interval = (UInt32)value;

            if (interval < window.Record_Interval)
            {
                interval = window.Record_Interval;
            }

            if (interval % window.Record_Interval != 0)
            {
                interval = Convert.ToUInt32(Math.Floor(((double)interval) / window.Record_Interval) * window.Record_Interval);
            }

            return interval;
        }

        /// <summary>
        /// Accepts only a non-null value that unboxes to UInt32. A boxed int or any other type
        /// fails the cast and is rejected, and SetValue then throws ArgumentException.
        /// </summary>
        private static bool OnMeasureIntervalValidate(object value)
        {
            if (value == null) return false;

            try
            {
                UInt32 interval = (UInt32)value;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Divides the recorded count by the thinning factor and floors the result. With
        /// recordInterval 1000, inputInterval 3000 and measureCount 1000 this gives 1000 / 3 =
        /// 333.33, so 333. Convert.ToUInt32 throws OverflowException if the quotient exceeds the
        /// UInt32 range.
        /// </summary>
        private static uint CalculateResultMeasureCount(double recordInterval, double inputInterval, double measureCount)
        {
            return Convert.ToUInt32(Math.Floor(measureCount / (inputInterval / recordInterval)));
        }


        /// <summary>
        /// These back the DataAdapter, RecordRow and LoggerRow properties; the caller assigns them
        /// between construction and showing the window.
        /// </summary>
        private TELTAVIODataAdapter pDataAdapter = null;
        private DataRow pRecordRow = null;
        private DataRow pLoggerRow = null;

        private DateTime pDateFrom = DateTime.MinValue;
        private DateTime pDateTo = DateTime.MaxValue;

        public MeasureTablePrintSetupWindow()
        {
            DataAdapter = null;

            InitializeComponent();
        }

        /// <summary>
        /// Throws if DataAdapter or RecordRow has not been assigned. LoggerRow is read through
        /// Logger_DeviceType further down, so it must be set as well.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataAdapter == null)
            {
                throw new InvalidOperationException("Die Eigenschaft MeasureTablePrintSetupWindow.DataAdapter wurde nicht definiert.");
            }

            if (RecordRow == null)
            {
                throw new InvalidOperationException("Die Eigenschaft MeasureTablePrintSetupWindow.RecordRow wurde nicht definiert.");
            }

            // Setting MeasureInterval runs coercion and, if the value differs from the default
            // 1000, recomputes ResultMeasureCount.
            MeasureInterval = Record_Interval;

            // Assigned explicitly because when Record_Interval is 1000 the assignment above
            // changes nothing, the change callback does not run, and ResultMeasureCount would stay
            // 0.
            ResultMeasureCount = Record_MeasureCount;

            // Both properties of each pair take the same DateTime; only its date half or its time
            // half is used when Button_OK_Click recombines them.
            BeginTime = Record_StartTime;
            BeginDate = Record_StartTime;

            EndTime = Record_StopTime;
            EndDate = Record_StopTime;

            // The comparison ignores case. Each box is enabled only when the recording's
            // MeasureInputs byte reports that quantity, and it starts checked exactly when it is
            // enabled.
            if (string.Compare(Logger_DeviceType, "PDL", true) == 0)
            {
                CheckBox_Preasure.Visibility = System.Windows.Visibility.Visible;
                CheckBox_Temperature.Visibility = System.Windows.Visibility.Visible;
                CheckBox_Pulse.Visibility = System.Windows.Visibility.Visible;

                CheckBox_Flow.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Turbidity.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Conductivity.Visibility = System.Windows.Visibility.Collapsed;

                CheckBox_Preasure.IsEnabled = PreDatLog.HasPreasureMeasureInputs(Record_MeasureInputs);
                CheckBox_Temperature.IsEnabled = PreDatLog.HasTemperaureMeasureInputs(Record_MeasureInputs);
                CheckBox_Pulse.IsEnabled = PreDatLog.HasPulseMeasureInputs(Record_MeasureInputs);

                CheckBox_Preasure.IsChecked = CheckBox_Preasure.IsEnabled;
                CheckBox_Temperature.IsChecked = CheckBox_Temperature.IsEnabled;
                CheckBox_Pulse.IsChecked = CheckBox_Pulse.IsEnabled;
            }
            else if (string.Compare(Logger_DeviceType, "HyDatLog", true) == 0)
            {
                CheckBox_Preasure.Visibility = System.Windows.Visibility.Visible;
                // Temperature stays collapsed here, although its enabled and checked state is
                // still set below; Button_OK_Click skips it because it also requires IsVisible.
                CheckBox_Temperature.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Pulse.Visibility = System.Windows.Visibility.Collapsed;

                CheckBox_Flow.Visibility = System.Windows.Visibility.Visible;
                CheckBox_Turbidity.Visibility = System.Windows.Visibility.Visible;
                CheckBox_Conductivity.Visibility = System.Windows.Visibility.Visible;

                CheckBox_Preasure.IsEnabled = HyDatLog.HasPreasureMeasureInputs(Record_MeasureInputs);
                CheckBox_Temperature.IsEnabled = HyDatLog.HasTemperaureMeasureInputs(Record_MeasureInputs);
                CheckBox_Flow.IsEnabled = HyDatLog.HasFlowMeasureInputs(Record_MeasureInputs);
                CheckBox_Turbidity.IsEnabled = HyDatLog.HasTurbidityMeasureInputs(Record_MeasureInputs);
                CheckBox_Conductivity.IsEnabled = HyDatLog.HasConductivityMeasureInputs(Record_MeasureInputs);

                CheckBox_Preasure.IsChecked = CheckBox_Preasure.IsEnabled;
                CheckBox_Temperature.IsChecked = CheckBox_Temperature.IsEnabled;
                CheckBox_Flow.IsChecked = CheckBox_Flow.IsEnabled;
                CheckBox_Turbidity.IsChecked = CheckBox_Turbidity.IsEnabled;
                CheckBox_Conductivity.IsChecked = CheckBox_Conductivity.IsEnabled;
            }
            else
            {
                // For any other device type every box is hidden, so only the number and time
                // columns can be printed.
                CheckBox_Preasure.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Temperature.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Pulse.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Flow.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Turbidity.Visibility = System.Windows.Visibility.Collapsed;
                CheckBox_Conductivity.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

		public TELTAVIODataAdapter DataAdapter
		{
			get { return pDataAdapter; }
			set { pDataAdapter = value; }
		}

        public DataRow RecordRow
        {
            get { return pRecordRow; }
            set { pRecordRow = value; }
        }

        public DataRow LoggerRow
        {
            get { return pLoggerRow; }
            set { pLoggerRow = value; }
        }

        public DateTime DateFrom
        {
            get { return pDateFrom; }
            set { pDateFrom = value; }
        }

        public DateTime DateTo
        {
            get { return pDateTo; }
            set { pDateTo = value; }
        }

        /// <summary>
        /// These getters unbox DataRow fields, so each column must hold exactly the type cast to
        /// (string, uint, ulong, DateTime, byte); a different stored type or DBNull throws
        /// InvalidCastException.
        /// </summary>
        protected string Logger_DeviceType
        {
            get { return (string)LoggerRow["DeviceType"]; }
        }

        protected UInt32 Record_Interval
        {
            get { return (uint)RecordRow["Interval"]; }
        }

        protected UInt64 Record_MeasureCount
        {
            get { return (ulong)RecordRow["MeasureCount"]; }
        }

        protected DateTime Record_StartTime
        {
            get { return (DateTime)RecordRow["StartTime"]; }
        }

        protected DateTime Record_StopTime
        {
            get { return (DateTime)RecordRow["StopTime"]; }
        }

        protected byte Record_MeasureInputs
        {
            get { return (byte)RecordRow["MeasureInputs"]; }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            DataTable measurements = null;

            try
            {
                string deviceType = (string)LoggerRow["DeviceType"];
                UInt64 recordID = (UInt64)RecordRow["Record_ID"];
                // The day comes from BeginDate and the clock time from BeginTime, cut to whole
                // seconds; the end is built the same way.
                DateTime from = new DateTime(BeginDate.Year, BeginDate.Month, BeginDate.Day, BeginTime.Value.Hour, BeginTime.Value.Minute, BeginTime.Value.Second);
                DateTime to = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndTime.Value.Hour, EndTime.Value.Minute, EndTime.Value.Second);

				// For a device type other than PDL or HyDatLog neither fill call runs, and the
				// table stays empty.
				measurements = new DataTable("Measurements");

				if (string.Compare(deviceType, "PDL", true) == 0)
				{
					DataAdapter.FillPreDatLogMeasurements(measurements, recordID, from, to, MeasureInterval);
				}
				else if (string.Compare(deviceType, "HyDatLog", true) == 0)
				{
					DataAdapter.FillHyDatLogMeasurements(measurements, recordID, from, to, MeasureInterval);
				}

                PrintDialog printDialog = new PrintDialog();

                // If the user cancels the print dialog, nothing is printed and this setup window
                // stays open.
                if (printDialog.ShowDialog() == true)
                {
                    // These are three parallel lists: each column adds its name, header and
                    // converter at the same index. The number and time columns use null, because
                    // they need no conversion.
                    List<string> columnNames = new List<string>();
                    List<string> columnHeaders = new List<string>();
                    List<IValueConverter> columnConverters = new List<IValueConverter>();
                  
                    DataTablePaginator dataTablePaginator = new DataTablePaginator(measurements, new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight), measurements.Rows.Count);

                    columnNames.Add("Number");
                    columnHeaders.Add(Utils.LanguageManager["Column_Measurement_Number"]);
                    columnConverters.Add(null);

                    columnNames.Add("Stamp");
                    columnHeaders.Add(Utils.LanguageManager["Column_Measurement_Time"]);
                    columnConverters.Add(null);

                    if (string.Compare(deviceType, "PDL", true) == 0)
                    {
                        // A quantity is printed only if its box is enabled, visible and checked,
                        // so a box collapsed for this device type never adds a column.
                        if (CheckBox_Preasure.IsEnabled && CheckBox_Preasure.IsVisible && (CheckBox_Preasure.IsChecked == true))
                        {
                            columnNames.Add("Preasure");
                            columnHeaders.Add(Utils.LanguageManager["Header_Preasure"]);
                            columnConverters.Add(new PreasureValueConverter());
                        }

                        if (CheckBox_Temperature.IsEnabled && CheckBox_Temperature.IsVisible && (CheckBox_Temperature.IsChecked == true))
                        {
                            columnNames.Add("Temperature");
                            columnHeaders.Add(Utils.LanguageManager["Header_Temperature"]);
                            columnConverters.Add(new TemperatureValueConverter());
                        }

                        if (CheckBox_Pulse.IsEnabled && CheckBox_Pulse.IsVisible && (CheckBox_Pulse.IsChecked == true))
                        {
                            columnNames.Add("Pulse");
                            columnHeaders.Add(Utils.LanguageManager["Header_Pulse"]);
                            columnConverters.Add(new PulseValueConverter());
                        }
                    }
                    else if (string.Compare(deviceType, "HyDatLog", true) == 0)
                    {
                        if (CheckBox_Preasure.IsEnabled && CheckBox_Preasure.IsVisible && (CheckBox_Preasure.IsChecked == true))
                        {
                            columnNames.Add("Preasure");
                            columnHeaders.Add(Utils.LanguageManager["Header_Preasure"]);
                            columnConverters.Add(new PreasureValueConverter());
                        }

                        if (CheckBox_Flow.IsEnabled && CheckBox_Flow.IsVisible && (CheckBox_Flow.IsChecked == true))
                        {
                            columnNames.Add("Flow");
                            columnHeaders.Add(Utils.LanguageManager["Header_Flow"]);
                            columnConverters.Add(new FlowValueConverter());
                        }

                        if (CheckBox_Turbidity.IsEnabled && CheckBox_Turbidity.IsVisible && (CheckBox_Turbidity.IsChecked == true))
                        {
                            columnNames.Add("Turbidity");
                            columnHeaders.Add(Utils.LanguageManager["Header_Turbidity"]);
                            columnConverters.Add(new TurbidityValueConverter());
                        }

                        if (CheckBox_Conductivity.IsEnabled && CheckBox_Conductivity.IsVisible && (CheckBox_Conductivity.IsChecked == true))
                        {
                            columnNames.Add("Conductivity");
                            columnHeaders.Add(Utils.LanguageManager["Header_Conductivity"]);
                            columnConverters.Add(new ConductivityValueConverter());
                        }
                    }

                    // InitPages is called only after the column names, headers, converters and
                    // data source have all been assigned.
                    dataTablePaginator.ColumnNames = columnNames.ToArray();
                    dataTablePaginator.ColumnHeaders = columnHeaders.ToArray();
                    dataTablePaginator.ColumnConverters = columnConverters.ToArray();
                    dataTablePaginator.DataSource = measurements;
                    dataTablePaginator.InitPages();

                    // The table paginator is wrapped in a HeaderFooterPaginator with the same
                    // printable size and a Size of 30 by 20. The print job is named from the
                    // language resources.
                    printDialog.PrintDocument(new HeaderFooterPaginator(dataTablePaginator, new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight), new Size(30, 20)), Utils.LanguageManager["PrintDocName_MeasurementTable"]);

                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure above, such as a null EndTime or a failed fill, is passed to
                // UserMessages.ShowSystemError, and the window stays open.
                UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter only moves focus to the OK button; it does not press it.
            if (e.Key == Key.Enter)
            {
                Button_OK.Focus();
            }
        }
    }
}
