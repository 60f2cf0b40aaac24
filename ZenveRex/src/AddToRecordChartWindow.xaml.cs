/*
 * Dialog that adds one recording, given as a row of the record table, to a line chart page the
 * user picks from RecordChartItems. The user chooses which measured quantities to draw and in
 * which colours. DeviceType and SetEnabledChartLine limit the quantities that can be chosen; the
 * IsXSelected properties report a quantity only if its checkbox is enabled, visible and checked.
 * On OK the selections are packed into a RecordLineState and the record is either added as a
 * separate series or inserted into the chart. The dialog then closes with DialogResult true and
 * leaves the chosen page in SelectedChartItem. The caller sets DeviceType, SelectedRecordRow and
 * the chart list before showing the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;

using TELTAVIO.Gui;
using TELTAVIO.Data.V3;
using TELTAVIO.Devices;

using SK.UserMessage;
using PELBEZA.ColorPicker;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for AddToRecordChartWindow.xaml
    /// </summary>
    public partial class AddToRecordChartWindow : Window
    {
        #region Dependency Property

        #region SynchronizedChart

        /// <summary>
        /// Defaults to true; passed to LineChartPage.AddRecord only when the record is added as a
        /// separate series.
        /// </summary>
        private static readonly DependencyProperty SynchronizedChart_Property = DependencyProperty.Register(
            "SynchronizedChart",
            typeof(bool),
            typeof(AddToRecordChartWindow),
            new FrameworkPropertyMetadata(true));


        public bool SynchronizedChart
        {
            get
            {
                return (bool)GetValue(SynchronizedChart_Property);
            }

            set
            {
                SetValue(SynchronizedChart_Property, value);
            }
        }

        #endregion // SynchronizedChart

        #region ItemPreasureVisibility

        /// <summary>
        /// All four item visibilities default to Visible, so every quantity is offered until
        /// DeviceType is set. The selection grid's DataContext is the window itself, so it can bind
        /// to these properties.
        /// </summary>
        private static readonly DependencyProperty ItemPreasureVisibility_Property = DependencyProperty.Register(
            "ItemPreasureVisibility",
            typeof(Visibility),
            typeof(AddToRecordChartWindow),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility ItemPreasureVisibility
        {
            get
            {
                return (Visibility)GetValue(ItemPreasureVisibility_Property);
            }

            set
            {
                SetValue(ItemPreasureVisibility_Property, value);
            }
        }

        #endregion // ItemPreasureVisibility

        #region ItemTemperatureVisibility


        private static readonly DependencyProperty ItemTemperatureVisibility_Property = DependencyProperty.Register(
            "ItemTemperatureVisibility",
            typeof(Visibility),
            typeof(AddToRecordChartWindow),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility ItemTemperatureVisibility
        {
            get
            {
                return (Visibility)GetValue(ItemTemperatureVisibility_Property);
            }

            set
            {
                SetValue(ItemTemperatureVisibility_Property, value);
            }
        }

        #endregion // ItemTemperatureVisibility

        #region ItemPulseVisibility


        private static readonly DependencyProperty ItemPulseVisibility_Property = DependencyProperty.Register(
            "ItemPulseVisibility",
            typeof(Visibility),
            typeof(AddToRecordChartWindow),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility ItemPulseVisibility
        {
            get
            {
                return (Visibility)GetValue(ItemPulseVisibility_Property);
            }

            set
            {
                SetValue(ItemPulseVisibility_Property, value);
            }
        }

        #endregion // ItemPulseVisibility

        #region ItemFlowVisibility


        private static readonly DependencyProperty ItemFlowVisibility_Property = DependencyProperty.Register(
            "ItemFlowVisibility",
            typeof(Visibility),
            typeof(AddToRecordChartWindow),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility ItemFlowVisibility
        {
            get
            {
                return (Visibility)GetValue(ItemFlowVisibility_Property);
            }

            set
            {
                SetValue(ItemFlowVisibility_Property, value);
            }
        }

        #endregion // ItemFlowVisibility

        #endregion // Dependency Property

        #region Properties

        /// <summary>
        /// Setzt den Gerätetyp
        /// </summary>
        /// <remarks>
        /// Die verschiedenen Geräte haben verschiedene Messarten, dadurch können
        /// diese nicht gewählt werden.
        /// </remarks>
        private string pDeviceType;
        /// <summary>
        /// Compared case-insensitively: "PDL" hides flow, "HyDatLog" hides pulse, and any other
        /// value, including empty or null, shows all four. For example, "hydatlog" collapses pulse
        /// and shows flow.
        /// </summary>
        public string DeviceType
        {
            get
            {
                return pDeviceType;
            }

            set
            {
                pDeviceType = value;

                if (string.Compare(pDeviceType, "PDL", true) == 0)
                {
                    ItemPreasureVisibility = Visibility.Visible;
                    ItemTemperatureVisibility = Visibility.Visible;
                    ItemPulseVisibility = Visibility.Visible;
                    ItemFlowVisibility = Visibility.Collapsed;
                }
                else if (string.Compare(pDeviceType, "HyDatLog", true) == 0)
                {
                    ItemPreasureVisibility = Visibility.Visible;
                    ItemTemperatureVisibility = Visibility.Visible;
                    ItemPulseVisibility = Visibility.Collapsed;
                    ItemFlowVisibility = Visibility.Visible;
                }
                else
                {
                    ItemPreasureVisibility = Visibility.Visible;
                    ItemTemperatureVisibility = Visibility.Visible;
                    ItemPulseVisibility = Visibility.Visible;
                    ItemFlowVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Ruft ab, ob die Linie für den Druck gewählt wurde.
        /// </summary>
        public bool IsPreasureSelected
        {
            get
            {
                // A three-state checkbox with a null IsChecked counts as not selected, and so does
                // a box that is disabled or not Visible even if it is still checked.
                if (CheckBox_Preasure.IsEnabled
                    && CheckBox_Preasure.Visibility == Visibility.Visible
                    && CheckBox_Preasure.IsChecked.HasValue)
                    return CheckBox_Preasure.IsChecked.Value;
                else
                    return false;
            }
        }

        /// <summary>
        /// Ruft ab, ob die Linie für die Temperatur gewählt wurde.
        /// </summary>
        public bool IsTemperatureSelected
        {
            get
            {
                if (CheckBox_Temperature.IsEnabled
                    && CheckBox_Temperature.Visibility == Visibility.Visible
                    && CheckBox_Temperature.IsChecked.HasValue)
                    return CheckBox_Temperature.IsChecked.Value;
                else
                    return false;
            }
        }

        /// <summary>
        /// Ruft ab, ob die Linie für den Puls gewählt wurde.
        /// </summary>
        public bool IsPulseSelected
        {
            get
            {
                if (CheckBox_Pulse.IsEnabled
                    && CheckBox_Pulse.Visibility == Visibility.Visible
                    && CheckBox_Pulse.IsChecked.HasValue)
                    return CheckBox_Pulse.IsChecked.Value;
                else
                    return false;
            }
        }

        /// <summary>
        /// Ruft ab, ob die Linie für den Durchfluss gewählt wurde.
        /// </summary>
        public bool IsFlowSelected
        {
            get
            {
                if (CheckBox_Flow.IsEnabled
                    && CheckBox_Flow.Visibility == Visibility.Visible
                    && CheckBox_Flow.IsChecked.HasValue)
                    return CheckBox_Flow.IsChecked.Value;
                else
                    return false;
            }
        }

        /// <summary>
        /// Ruft ab, ob die Linie für die Trübung gewählt wurde
        /// (folgt der Auswahl des Durchflusses).
        /// </summary>
        public bool IsTurbiditySelected
        {
            get
            {
                // Reads the flow checkbox, so flow, turbidity and conductivity are always reported
                // as selected or not selected together.
                if (CheckBox_Flow.IsEnabled
                    && CheckBox_Flow.Visibility == Visibility.Visible
                    && CheckBox_Flow.IsChecked.HasValue)
                    return CheckBox_Flow.IsChecked.Value;
                else
                    return false;
            }
        }


        /// <summary>
        /// Ruft ab, ob die Linie für die Leitfähigkeit gewählt wurde
        /// (folgt der Auswahl des Durchflusses).
        /// </summary>
        public bool IsConductivitySelected
        {
            get
            {
                if (CheckBox_Flow.IsEnabled
                    && CheckBox_Flow.Visibility == Visibility.Visible
                    && CheckBox_Flow.IsChecked.HasValue)
                    return CheckBox_Flow.IsChecked.Value;
                else
                    return false;
            }
        }

        /// <summary>
        /// Ruft ab bzw. legt fest, ob der Bereich zum Wählen der
        /// Linien und der dazugehörenden Farben angezeigt wird.
        /// </summary>
        public bool ShowSelectChartLine
        {
            get
            {
                // Any state other than Visible, including Hidden, reads as not shown; setting
                // false collapses the panel so it takes no space.
                return StackPanel_ChartLines.Visibility == Visibility.Visible;
            }

            set
            {
                if (value)
                    StackPanel_ChartLines.Visibility = Visibility.Visible;
                else
                    StackPanel_ChartLines.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Ruft die Farbe für die Preasure (Druckanzeige im Mess-Diagramm) ab
        /// </summary>
        public Color PresureColor
        {
            get
            {
                // Red is only the fallback when the picker has no selection; Window_Loaded
                // preselects the same colour.
                if (ColorPicker_Preasure.SelectedItem == null)
                    return Colors.Red;
                else
                    return ColorPicker_Preasure.SelectedColor;
            }
        }

        /// <summary>
        /// Ruft die Farbe für die Temperature (Temperaturanzeige im Mess-Diagramm) ab
        /// </summary>
        public Color TemperatureColor
        {
            get
            {
                if (ColorPicker_Temperature.SelectedItem == null)
                    return Colors.Green;
                else
                    return ColorPicker_Temperature.SelectedColor;
            }
        }

        /// <summary>
        /// Ruft die Farbe für den Puls (Pulsanzeige im Mess-Diagramm) ab
        /// </summary>
        public Color PulseColor
        {
            get
            {
                if (ColorPicker_Pulse.SelectedItem == null)
                    return Colors.Black;
                else
                    return ColorPicker_Pulse.SelectedColor;
            }
        }

        /// <summary>
        /// Ruft die Farbe für die flow (Durchflussanzeige im Mess-Diagramm) ab
        /// </summary>
        public Color FlowColor
        {
            get
            {
                if (ColorPicker_Flow.SelectedItem == null)
                    return Colors.Blue;
                else
                    return ColorPicker_Flow.SelectedColor;
            }
        }

        /// <summary>
        /// Ruft die Farbe für die Trübung (Trübungsanzeige im Mess-Diagramm) ab
        /// </summary>
        public Color TurbidityColor
        {
            get
            {
                // Reads the flow picker. Since Window_Loaded preselects Blue there, this returns
                // Blue after loading, and DarkViolet only while the flow picker has no selection.
                if (ColorPicker_Flow.SelectedItem == null)
                    return Colors.DarkViolet;
                else
                    return ColorPicker_Flow.SelectedColor;
            }
        }


        /// <summary>
        /// Ruft die Farbe für die Leitfähigkeit (Leitfähigkeitsanzeige im Mess-Diagramm) ab
        /// </summary>
        public Color ConductivityColor
        {
            get
            {
                if (ColorPicker_Flow.SelectedItem == null)
                    return Colors.Orange;
                else
                    return ColorPicker_Flow.SelectedColor;
            }
        }

        /// <summary>
        /// Must be set before OK is pressed and must contain a Record_ID column, as produced by
        /// DownloadRecordInfo.
        /// </summary>
        private DataRow pSelectedRecordRow = null;
        /// <summary>
        /// Ruft die aktuelle Datenzeile des ausgewählten Aufzeichnungslauf
        /// ab bzw. legt diese fest.
        /// </summary>
        public DataRow SelectedRecordRow
        {
            get
            {
                return pSelectedRecordRow;
            }

            set
            {
                pSelectedRecordRow = value;
            }
        }

        /// <summary>
        /// Created empty in the constructor and never replaced from outside, so callers add their
        /// chart pages to this same collection.
        /// </summary>
        private
            System.Collections.ObjectModel.ObservableCollection<LineChartPage>
            pRecordChartItems = null;
        /// <summary>
        /// Ruft die Liste der vorhandenen Charts ab.
        /// </summary>
        public
            System.Collections.ObjectModel.ObservableCollection<LineChartPage>
            RecordChartItems
        {
            get
            {
                return pRecordChartItems;
            }

            private set
            {
                pRecordChartItems = value;
            }
        }

        /// <summary>
        /// Set only by a successful OK, so it stays null after Cancel and the caller can test it to
        /// see whether a chart was chosen.
        /// </summary>
        private LineChartPage pSelectedChartItem = null;
        /// <summary>
        /// Ruft bzw legt das aktuell ausgewählte Chart-Element fest
        /// </summary>
        public LineChartPage SelectedChartItem
        {
            get
            {
                return pSelectedChartItem;
            }

            private set
            {
                pSelectedChartItem = value;
            }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Erstellt eine neue Instanz von AddToRecordChartWindow.
        /// </summary>
        public AddToRecordChartWindow()
        {
            pDeviceType = string.Empty;
            this.pSelectedChartItem = null;
            this.pSelectedRecordRow = null;
            // The collection exists before InitializeComponent runs. The grid's DataContext can
            // only be set afterwards, because the named grid exists only then.
            this.RecordChartItems = new System.Collections.ObjectModel.ObservableCollection<LineChartPage>();

            InitializeComponent();

            Grid_SelectChartLine.DataContext = this;
        }

        #endregion // Constructor

        #region Methode

        /// <summary>
        /// Refills the combo with a fixed palette of 26 colours and selects the first entry equal
        /// to selected. For example, Blue selects index 5. A colour outside the palette leaves
        /// nothing selected, so the Color getters fall back to their defaults.
        /// </summary>
        private static void InitColorComboBox(ColorComboBox combo, Color selected)
        {

            Color[] colors = new Color[] {
                Colors.Red,
                Colors.DarkRed,
                Colors.Green,
                Colors.LightGreen,
                Colors.DarkGreen,
                Colors.Blue,
                Colors.LightBlue,
                Colors.DarkBlue,
                Colors.Orange,
                Colors.DarkOrange,
                Colors.Brown,
                Colors.Chocolate,
                Colors.Yellow,
                Colors.Gold,
                Colors.Goldenrod,
                Colors.DarkGoldenrod,
                Colors.Black,
                Colors.LightGray,
                Colors.DarkGray,
                Colors.Violet,
                Colors.DarkViolet,
                Colors.Magenta,
                Colors.Purple,
                Colors.Pink,
                Colors.Aqua,
                Colors.DarkTurquoise
            };

            int selectedIndex = -1;

            // Clearing first keeps repeated calls, such as a second Loaded event, from adding
            // duplicate entries.
            combo.Items.Clear();

            for (int i = 0; i < colors.Length; i++)
            {
                combo.Items.Add(new ColorComboBoxItem(string.Empty, colors[i]));

                if (selectedIndex < 0 && selected == colors[i])
                {
                    selectedIndex = i;
                }
            }

            if (selectedIndex >= 0)
                combo.SelectedItem = combo.Items[selectedIndex];
        }


        /// <summary>
        /// Legt fest, welche Messgrössen als Linie gewählt werden können.
        /// </summary>
        /// <param name="enabledPreasure">Flag für den Druck.</param>
        /// <param name="enabledTemperature">Flag für die Temperatur.</param>
        /// <param name="enabledPulse">Flag für den Puls.</param>
        /// <param name="enabledFlow">Flag für den Durchfluss.</param>
        /// <remarks>
        /// Da unterschiedliche Geräte unterschiedliche Meßgrössen liefern, ist hier eine 
        /// Vorauswahl möglich
        /// </remarks>

        public void SetEnabledChartLine(bool enabledPreasure, bool enabledTemperature, bool enabledPulse, bool enabledFlow)
        {
            // Disabling a quantity also unchecks it, so enabling it again later leaves it
            // unchecked. Enabling never checks a box.
            if (enabledPreasure)
            {
                CheckBox_Preasure.IsEnabled = true;
                ColorPicker_Preasure.IsEnabled = true;
            }
            else
            {
                CheckBox_Preasure.IsEnabled = false;
                CheckBox_Preasure.IsChecked = false;
                ColorPicker_Preasure.IsEnabled = false;
            }

            if (enabledTemperature)
            {
                CheckBox_Temperature.IsEnabled = true;
                ColorPicker_Temperature.IsEnabled = true;
            }
            else
            {
                CheckBox_Temperature.IsEnabled = false;
                CheckBox_Temperature.IsChecked = false;
                ColorPicker_Temperature.IsEnabled = false;
            }

            if (enabledPulse)
            {
                CheckBox_Pulse.IsEnabled = true;
                ColorPicker_Pulse.IsEnabled = true;
            }
            else
            {
                CheckBox_Pulse.IsEnabled = false;
                CheckBox_Pulse.IsChecked = false;
                ColorPicker_Pulse.IsEnabled = false;
            }

            if (enabledFlow)
            {
                CheckBox_Flow.IsEnabled = true;
                ColorPicker_Flow.IsEnabled = true;
            }
            else
            {
                CheckBox_Flow.IsEnabled = false;
                CheckBox_Flow.IsChecked = false;
                ColorPicker_Flow.IsEnabled = false;
            }
        }

        #endregion // Methode

        #region Event-Handler

        /// <summary>
        /// Behandelt den RoutedEvent Click für den Button
        /// Button_OK.
        /// </summary>
        /// <param name="sender">Objekt auslöste das Ereigniss.</param>
        /// <param name="e">Die Ereignisdaten</param>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                byte uID = 0;

                // The UserException is caught below and its localized text is shown. DialogResult
                // is not set, so the dialog stays open.
                if (this.ListBox_Charts.SelectedItem == null)
                {
                    throw new UserException(MainWindow.MainLanguageManager["Error_Msg_NoChartSelected"]);
                }

                LineChartPage chartPage = (LineChartPage)this.ListBox_Charts.SelectedItem;

                // The row's Record_ID is converted to ulong. If SelectedRecordRow is null, the
                // NullReferenceException is caught by the general handler and shown as a system
                // error.
                ulong recordID = Convert.ToUInt64(this.SelectedRecordRow["Record_ID"]);

                // The flags go into the line state first. Colours and descriptions are set below
                // only for the selected quantities, each using the chart title as the description.
                RecordLineState recordLine = new RecordLineState(
                    recordID,
                    this.IsPreasureSelected,
                    this.IsTemperatureSelected,
                    this.IsPulseSelected,
                    this.IsFlowSelected,
                    this.IsTurbiditySelected,
                    this.IsConductivitySelected);


                if (this.IsPreasureSelected)
                {
                    // Reads the picker directly rather than through PresureColor, so the fallback
                    // colour of that property is not used here.
                    recordLine.PressureLineColor = ColorPicker_Preasure.SelectedColor;
                    recordLine.PressureLineDescription = chartPage.ChartTitle;
                }

                if (this.IsTemperatureSelected)
                {
                    recordLine.TempertureLineColor = ColorPicker_Temperature.SelectedColor;
                    recordLine.TempertureLineDescription = chartPage.ChartTitle;
                }

                if (this.IsPulseSelected)
                {
                    recordLine.PulseLineColor = ColorPicker_Pulse.SelectedColor;
                    recordLine.PulseLineDescription = chartPage.ChartTitle;
                }

                if (this.IsFlowSelected)
                {
                    recordLine.FlowLineColor = ColorPicker_Flow.SelectedColor;
                    recordLine.FlowLineDescription = chartPage.ChartTitle;
                }

                if (this.IsTurbiditySelected)
                {
                    recordLine.TurbidityLineColor = this.TurbidityColor;
                    recordLine.TurbidityLineDescription = chartPage.ChartTitle;
                }

                if (this.IsConductivitySelected)
                {
                    recordLine.ConductivityLineColor = this.TurbidityColor;
                    recordLine.ConductivityLineDescription = chartPage.ChartTitle;
                }

                // Separate: AddRecord returns an id for the added record, and the line state is
                // applied to that id. Unite: the record is inserted with index 0 together with the
                // line state. If neither radio button is checked, nothing is added, but the dialog
                // still closes with true.
                if (RadioButton_AddSeparateChart.IsChecked.HasValue
                    && RadioButton_AddSeparateChart.IsChecked.Value)
                {
                    uID = chartPage.AddRecord(this.SelectedRecordRow, this.SynchronizedChart);
                    chartPage.SetLineEnabledState(uID, recordLine);
                }
                else if (RadioButton_UniteInAChart.IsChecked.HasValue
                      && RadioButton_UniteInAChart.IsChecked.Value)
                {
                    chartPage.InsertRecord(this.SelectedRecordRow, 0, recordLine);
                }

                this.SelectedChartItem = chartPage;
                // Setting DialogResult closes a window shown with ShowDialog and becomes its
                // return value.
                this.DialogResult = true;
            }
            catch (UserException ux)
            {
                UserMessages.ShowSystemError(ux.Message);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Behandelt den RoutedEvent Click für den Button
        /// Button_Cancel.
        /// </summary>
        /// <param name="sender">Objekt auslöste das Ereigniss.</param>
        /// <param name="e">Die Ereignisdaten</param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // WPF throws InvalidOperationException when DialogResult is set on a window not
                // shown as a dialog; the handler shows that error instead of crashing.
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Behandelt das Ereigniss MouseDoubleClick für das
        /// ListBox - Control ListBox_Charts.
        /// </summary>
        /// <param name="sender">Objekt auslöste das Ereigniss.</param>
        /// <param name="e">Die Ereignisdaten.</param>
        private void ListBox_Charts_MouseDoubleClick(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Reuses the OK logic, including its checks, so a double click without a selected
            // chart shows the same error.
            this.Button_OK_Click(sender, e);
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SelectedChartItem is set only by OK, so on a first load the first chart in the list
            // is preselected.
            if (this.SelectedChartItem == null)
            {
                this.ListBox_Charts.SelectedIndex = 0;
            }

            this.ListBox_Charts.Focus();

            // The pickers are filled on every load with the same default colours the Color getters
            // fall back to, which resets any earlier colour choice.
            InitColorComboBox(this.ColorPicker_Preasure, Colors.Red);

            InitColorComboBox(this.ColorPicker_Temperature, Colors.Green);

            InitColorComboBox(this.ColorPicker_Pulse, Colors.Black);

            InitColorComboBox(this.ColorPicker_Flow, Colors.Blue);


        }
    }
}
