/*
 * Dialog that lists the serial port names reported by ComInfo when it loads. It returns the chosen
 * name through SelectedPortName. The name is set only when OK is pressed with a non-empty combo
 * box text; DialogResult then becomes true, and the caller reads the name.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SK.UserMessage;
using TELTAVIO.Devices;

namespace TELTAVIO.Gui
{
    /// <summary>
    /// Interaction logic for PortSelectionWindow.xaml
    /// </summary>
    public partial class PortSelectionWindow : Window
    {
        public PortSelectionWindow()
        {
            // Remains empty if the dialog is cancelled or closed without a valid OK.
            this.SelectedPortName = string.Empty;

            this.CurrentPortNames = new ObservableCollection<string>();

            this.InitializeComponent();
        }

        #region Window Callbacks
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string[] com_port_names= TELTAVIO.Devices.ComInfo.GetPortNames();

            // Cleared first, so the list holds only the names found at this load.
            this.CurrentPortNames.Clear();

            foreach (var portname in com_port_names)
            {
                this.CurrentPortNames.Add(portname);
            }
        }

        public ObservableCollection<string> CurrentPortNames
        {
            get;
            private set;
        }

        public string SelectedPortName
        {
            get;
            private set;
        }
        #endregion

        #region Dialog Callbacks
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty text raises a localized InvalidOperationException, which the first
                // catch shows as an input error. DialogResult is not set, so the dialog stays
                // open.
                if (string.IsNullOrEmpty(ComboBox_PortName.Text))
                {
                    throw new InvalidOperationException(Utils.LanguageManager["Error_Msg_NoPortNameSel"]);
                }

                this.SelectedPortName = ComboBox_PortName.Text;

                // Setting DialogResult to true closes a dialog that was opened with ShowDialog.
                this.DialogResult = true;
            }
            catch(InvalidOperationException exc)
            {
                UserMessages.ShowInputError(exc.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is reported as a system error and also leaves the dialog open.
                UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion
    }
}
