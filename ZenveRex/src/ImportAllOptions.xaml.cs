/*
 * Dialog that lets the user pick an import source format and a rule for records that already
 * exist. The caller shows it, checks DialogResult and then reads SelectedImportDataType and
 * SelectedImportOptions. Both properties read the radio buttons directly, so they hold meaningful
 * values only while the window's controls exist.
 */
using System.Windows;

namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für ImportAllOptionsWindow.xaml
    /// </summary>
    public partial class ImportAllOptionsWindow : Window
    {
        public ImportAllOptionsWindow()
        {
            InitializeComponent();
        }

        #region Expose

        /// <summary>
        /// Radio buttons are checked in a fixed order, and the first one checked decides the
        /// result. If none of the three is checked, the result falls back to PRNFile. IsChecked is
        /// nullable, so a null state counts as unchecked.
        /// </summary>
        public ImportDataType SelectedImportDataType
        {
            get
            {
                if (RadioButton_Import_Xml.IsChecked.HasValue && RadioButton_Import_Xml.IsChecked.Value)
                    return ImportDataType.XmlSchema;
                if (RadioButton_Import_PreDatLog.IsChecked.HasValue && RadioButton_Import_PreDatLog.IsChecked.Value)
                    return ImportDataType.OldPreDatLog;
                if (RadioButton_Import_HyDatlog.IsChecked.HasValue && RadioButton_Import_HyDatlog.IsChecked.Value)
                    return ImportDataType.OldHyDatLog;

                return ImportDataType.PRNFile;
            }
        }

        /// <summary>
        /// If neither radio button is checked, the result falls back to ResetDatabase. That makes
        /// it the default when the UI leaves both unset.
        /// </summary>
        public ImportOptions SelectedImportOptions
        {
            get
            {
                if (RadioButton_Import_IgnoreExists.IsChecked.HasValue && RadioButton_Import_IgnoreExists.IsChecked.Value)
                    return ImportOptions.IngnoreExists;
                if (RadioButton_Import_OverrideExists.IsChecked.HasValue && RadioButton_Import_OverrideExists.IsChecked.Value)
                    return ImportOptions.OverrideExists;
                return ImportOptions.ResetDatabase;
            }
        }

        #endregion

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // In a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return this value.
            DialogResult = true;
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public enum ImportDataType
        {
            XmlSchema,
            OldPreDatLog,
            OldHyDatLog,
            PRNFile
        }


        public enum ImportOptions
        {
            IngnoreExists,
            OverrideExists,
            ResetDatabase
        }
    }
}
