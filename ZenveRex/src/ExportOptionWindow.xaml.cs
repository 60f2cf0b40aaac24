/*
 * A dialog where the user chooses, with two radio buttons, whether to export all data or only a
 * selection. Before showing it, the caller can preset ExportKind and disable the selection option
 * through AllowExportSelected. After the dialog closes, the caller reads ExportKind: OK sets
 * DialogResult to true and Cancel sets it to false.
 */
using System;
using System.Windows;

namespace ZenveRex {
    /// <summary>
    /// ExportOptionWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ExportOptionWindow : Window {
        public ExportOptionWindow() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                // The title comes from the shared language table; a failed lookup is swallowed and
                // leaves the title unchanged.
                this.Title = MainWindow.MainLanguageManager["Header_Export"];
            } catch (Exception) {
            }
        }

        public DataExportKind ExportKind {
            get {
                // IsChecked is nullable, so only an explicit true counts; when neither button is
                // checked the result is None.
                if (this.RadioButton_ExportAll.IsChecked.HasValue && (this.RadioButton_ExportAll.IsChecked.Value == true)) return DataExportKind.ExportAll;
                else if (this.RadioButton_ExportSelected.IsChecked.HasValue && (this.RadioButton_ExportSelected.IsChecked.Value == true)) return DataExportKind.ExportSelected;
                else return DataExportKind.None;
            }
            set {
                // None, or any other value, leaves both buttons as they are.
                switch (value) {
                    case DataExportKind.ExportAll:
                        this.RadioButton_ExportAll.IsChecked = true;
                        break;
                    case DataExportKind.ExportSelected:
                        this.RadioButton_ExportSelected.IsChecked = true;
                        break;
                    default: break;
                }
            }
        }

        public bool AllowExportSelected {
            get => this.RadioButton_ExportSelected.IsEnabled;
            set {
                // Disabling first checks ExportAll, and because the getter tests ExportAll first,
                // ExportKind then reads ExportAll.
                if (false == value) this.RadioButton_ExportAll.IsChecked = true;
                this.RadioButton_ExportSelected.IsEnabled = value;
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e) {
            try {
                this.DialogResult = true;
            } catch (Exception ex1) {
                System.Diagnostics.Debug.WriteLine(ex1.ToString());
            }
        }

        private void Button_Abbrechen_Click(object sender, RoutedEventArgs e) {
            try {
                this.DialogResult = false;
            } catch (Exception ex1) {
                System.Diagnostics.Debug.WriteLine(ex1.ToString());
            }
        }

        public enum DataExportKind {
            None
            , ExportAll
            , ExportSelected
        }

    }
}
