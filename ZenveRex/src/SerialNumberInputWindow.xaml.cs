/*
 * A dialog that accepts a serial number, checks it against a fixed list and saves it in the
 * program options. OK stores the text in ProgramOptions.Settings.ID, saves to the user option path
 * and closes with true. Any failure is shown as an input error and the dialog stays open. The
 * caller must set ProgramOptions before OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für SerialNumberInputWindow.xaml
    /// </summary>
    public partial class SerialNumberInputWindow : Window
    {
        private ProgramOptions cu;

        public SerialNumberInputWindow()
        {
            ProgramOptions = null;
            InitializeComponent();
        }

        public static bool IsValidSerial(string value)
        {
            // Compares against each entry, ignoring case; a null value matches none of them and
            // returns false.
            foreach (string item in Pattern)
            {
                if (string.Compare(item, value, true) == 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Liefert bzw. setzt die Instanz der Programmeinstellungen.
        /// </summary>
        public ProgramOptions ProgramOptions
        {
            get { return cu; }
            set { cu = value; }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The localized message becomes the exception text, which the catch below shows to
                // the user.
                if (!IsValidSerial(TextBox_Serial.Text))
                {
                    throw new Exception(MainWindow.MainLanguageManager["Error_Msg_InvalidSerial"]);
                }

                ProgramOptions.Settings.ID = TextBox_Serial.Text;
                // Settings.ID is changed before saving, so a failed save leaves the new ID in
                // memory while the dialog stays open.
                ProgramOptions.Save(ProgramInfo.UserProgramOptionPath);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Only the message is shown, so a missing ProgramOptions or a save error also
                // appears as an input error.
                SK.UserMessage.UserMessages.ShowInputError(ex.Message);
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// The accepted serial numbers, matched whole and without regard to case.
        /// </summary>
        private static readonly string[] Pattern = { 
                                                       "SERIAL_PLACEHOLDER_1", 
                                                       "SERIAL_PLACEHOLDER_2",
                                                       "SERIAL_PLACEHOLDER_3",
                                                       "SERIAL_PLACEHOLDER_4",
                                                       "SERIAL_PLACEHOLDER_5",
                                                       "SERIAL_PLACEHOLDER_6",
                                                       "SERIAL_PLACEHOLDER_7",
                                                       "SERIAL_PLACEHOLDER_8"
                                                   };
    }
}
