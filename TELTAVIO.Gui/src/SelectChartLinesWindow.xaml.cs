/*
 * Code-behind for a dialog where the user picks which measurement lines to chart and how to lay
 * them out. Assigning DeviceType shows only the rows that apply to that kind of device and checks
 * a default set. SetEnabledChartLine can then grey out and uncheck individual lines. The
 * IsXSelected properties and the two layout flags report the resulting choices, and OK and Cancel
 * set DialogResult. The radio button handler keeps the sync checkbox visible only when lines go
 * into separate charts, and it runs once more on load.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Interaction logic for SelectChartLinesWindow.xaml
    /// </summary>
    public partial class SelectChartLinesWindow : Window
    {
        /// <summary>
        /// Starts as an empty string, which the getter returns until the setter runs. No rows are
        /// shown or hidden until a value is assigned.
        /// </summary>
        private String pDeviceType = String.Empty;
        public SelectChartLinesWindow()
        {
            InitializeComponent();
        }
        public string DeviceType
        {
            get
            {
                return pDeviceType;
            }
            set
            {
                pDeviceType = value;
                // The comparison ignores case, so "pdl" also matches. Each branch sets the
                // visibility and default check state of all six rows, so a later assignment fully
                // replaces the earlier layout. A null or unrecognized value falls through to the
                // last branch.
                if(String.Compare(pDeviceType, @"PDL", true) == 0)
                {
                    // Collapsed removes a row from the layout so the visible rows close up, unlike
                    // the Hidden used for the sync checkbox.
                    StackPanel_Preasure.Visibility = Visibility.Visible;
                    StackPanel_Temperature.Visibility = Visibility.Visible;
                    StackPanel_Pulse.Visibility = Visibility.Visible;
                    StackPanel_Flow.Visibility = Visibility.Collapsed;
                    StackPanel_Turbidity.Visibility = Visibility.Collapsed;
                    StackPanel_Conductivity.Visibility = Visibility.Collapsed;

                    CheckBox_Preasure.IsChecked = true;
                    CheckBox_Temperature.IsChecked = true;
                    CheckBox_Pulse.IsChecked = true;
                    CheckBox_Flow.IsChecked = false;
                    CheckBox_Turbidity.IsChecked = false;
                    CheckBox_Conductivity.IsChecked = false;

                }
                else if (String.Compare(pDeviceType, @"HyDatLog", true) == 0)
                {
                    StackPanel_Preasure.Visibility = Visibility.Visible;
                    StackPanel_Temperature.Visibility = Visibility.Collapsed;
                    StackPanel_Pulse.Visibility = Visibility.Collapsed;
                    StackPanel_Flow.Visibility = Visibility.Visible;
                    StackPanel_Turbidity.Visibility = Visibility.Visible;
                    StackPanel_Conductivity.Visibility = Visibility.Visible;

                    CheckBox_Preasure.IsChecked = true;
                    CheckBox_Temperature.IsChecked = false;
                    CheckBox_Pulse.IsChecked = false;
                    CheckBox_Flow.IsChecked = true;
                    CheckBox_Turbidity.IsChecked = true;
                    CheckBox_Conductivity.IsChecked = true;
                }
                else
                {
                    // Any other device type shows all six rows but checks only pressure and
                    // temperature by default.
                    StackPanel_Preasure.Visibility = Visibility.Visible;
                    StackPanel_Temperature.Visibility = Visibility.Visible;
                    StackPanel_Pulse.Visibility = Visibility.Visible;
                    StackPanel_Flow.Visibility = Visibility.Visible;
                    StackPanel_Turbidity.Visibility = Visibility.Visible;
                    StackPanel_Conductivity.Visibility = Visibility.Visible;


                    CheckBox_Preasure.IsChecked = true;
                    CheckBox_Temperature.IsChecked = true;
                    CheckBox_Pulse.IsChecked = false;
                    CheckBox_Flow.IsChecked = false;
                    CheckBox_Turbidity.IsChecked = false;
                    CheckBox_Conductivity.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// A line counts as selected only when its checkbox is enabled, its row is visible and it
        /// is definitely checked; an indeterminate (null) IsChecked gives false. So a row hidden by
        /// DeviceType or disabled by SetEnabledChartLine reports false even if its box still shows
        /// a tick. The five properties below follow the same rule.
        /// </summary>
        public bool IsPreasureSelected
        {
            get
            {
                if (CheckBox_Preasure.IsEnabled
                    && StackPanel_Preasure.Visibility == Visibility.Visible
                    && CheckBox_Preasure.IsChecked.HasValue)
                    return CheckBox_Preasure.IsChecked.Value;
                return false;
            }
        }
        public bool IsTemperatureSelected
        {
            get
            {
                if (CheckBox_Temperature.IsEnabled
                    && StackPanel_Temperature.Visibility == Visibility.Visible
                    && CheckBox_Temperature.IsChecked.HasValue)
                    return CheckBox_Temperature.IsChecked.Value;
                return false;
            }
        }

        public bool IsPulseSelected
        {
            get
            {
                if (CheckBox_Pulse.IsEnabled
                    && StackPanel_Pulse.Visibility == Visibility.Visible
                    && CheckBox_Pulse.IsChecked.HasValue)
                    return CheckBox_Pulse.IsChecked.Value;
                return false;
            }
        }

        public bool IsFlowSelected
        {
            get
            {
                if (CheckBox_Flow.IsEnabled
                    && StackPanel_Flow.Visibility == Visibility.Visible
                    && CheckBox_Flow.IsChecked.HasValue)
                    return CheckBox_Flow.IsChecked.Value;
                return false;
            }
        }


        public bool IsTurbiditySelected
        {
            get
            {
                if (CheckBox_Turbidity.IsEnabled
                    && StackPanel_Turbidity.Visibility == Visibility.Visible
                    && CheckBox_Turbidity.IsChecked.HasValue)
                    return CheckBox_Turbidity.IsChecked.Value;
                return false;
            }
        }

        public bool IsConductivitySelected
        {
            get
            {
                if (CheckBox_Conductivity.IsEnabled
                    && StackPanel_Conductivity.Visibility == Visibility.Visible
                    && CheckBox_Conductivity.IsChecked.HasValue)
                    return CheckBox_Conductivity.IsChecked.Value;
                return false;
            }
        }

        /// <summary>
        /// True only when the one-chart radio button is checked, and a null state counts as not
        /// checked.
        /// </summary>
        public bool IsEnabledAllLineinOneChart
        {
            get
            {
                return (RadioButton_LinesInOneChart.IsChecked.HasValue
                    && RadioButton_LinesInOneChart.IsChecked.Value);
            }
        }

        /// <summary>
        /// Reads only the check state, not the visibility set by the radio handler, so it can be
        /// true while the box is hidden. It returns false while the field is not yet connected.
        /// </summary>
        public bool IsSynchronizedChart
        {
            get
            {
                if(CheckBox_SyncChart == null)
                {
                    return false;
                }
                return (CheckBox_SyncChart.IsChecked.HasValue
                   && CheckBox_SyncChart.IsChecked.Value);
            }
        }
        /// <summary>
        /// Passing false disables the matching checkbox and also clears it, so the user cannot turn
        /// that line on. Passing true only re-enables the box and leaves its check state unchanged.
        /// Example: after SetEnabledChartLine(true, false, ...), IsTemperatureSelected is false
        /// whatever DeviceType chose.
        /// </summary>
        public void SetEnabledChartLine(Boolean enabledPreasure,
            Boolean enabledTemperature,
            Boolean enabledPulse,
            Boolean enabledFlow,
            Boolean enabledTurbidity,
            Boolean enabledConductivity)
        {
            if(enabledPreasure)
            {
                CheckBox_Preasure.IsEnabled = true;
            }
            else
            {
                CheckBox_Preasure.IsEnabled = false;
                CheckBox_Preasure.IsChecked = false;
            }

            if(enabledTemperature)
            {
                CheckBox_Temperature.IsEnabled = true;
            }
            else
            {
                CheckBox_Temperature.IsEnabled = false;
                CheckBox_Temperature.IsChecked = false;
            }

            if(enabledPulse)
            {
                CheckBox_Pulse.IsEnabled = true;
            }
            else
            {
                CheckBox_Pulse.IsEnabled = false;
                CheckBox_Pulse.IsChecked = false;
            }

            if(enabledFlow)
            {
                CheckBox_Flow.IsEnabled = true;
            }
            else
            {
                CheckBox_Flow.IsEnabled = false;
                CheckBox_Flow.IsChecked = false;
            }

            if (enabledTurbidity)
            {
                CheckBox_Turbidity.IsEnabled = true;
            }
            else
            {
                CheckBox_Turbidity.IsEnabled = false;
                CheckBox_Turbidity.IsChecked = false;
            }
            if (enabledConductivity)
            {
                CheckBox_Conductivity.IsEnabled = true;
            }
            else
            {
                CheckBox_Conductivity.IsEnabled = false;
                CheckBox_Conductivity.IsChecked = false;
            }
        }

        /// <summary>
        /// Reruns the radio handler once all named controls exist, so the sync checkbox visibility
        /// matches the radio button even if the handler first ran while CheckBox_SyncChart was
        /// still null. The handler does not use the null sender and args.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RadioButton_LinesInOneChart_Checked(null, null);
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was shown with ShowDialog and makes
            // ShowDialog return this value.
            this.DialogResult = true;
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RadioButton_LinesInOneChart_Checked(object sender, RoutedEventArgs e)
        {
            // The empty branch skips all work while CheckBox_SyncChart is still null, which can
            // happen if this Checked event fires while InitializeComponent is still building the
            // window.
            if(CheckBox_SyncChart == null)
            {
            }
            else if(RadioButton_LinesInOneChart.IsChecked.HasValue
                && RadioButton_LinesInOneChart.IsChecked.Value)
            {
                // Hidden rather than Collapsed keeps the checkbox's space in the layout, so the
                // dialog does not shift when the choice flips.
                CheckBox_SyncChart.Visibility = Visibility.Hidden;
            }
            else
            {
                CheckBox_SyncChart.Visibility = Visibility.Visible;
            }
        }
    }
}
