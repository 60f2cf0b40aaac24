/*
 * A dialog holding the editable header fields of a chart printout as dependency properties, so
 * they can take part in WPF binding. The logo button opens a file picker, starting at the current
 * logo's folder when that file still exists, and stores the chosen file as an absolute Uri; a menu
 * item clears it. OK and Cancel set DialogResult, which tells the caller whether to take over the
 * edited values. Errors in the logo handlers are reported through the shared user-message helpers
 * instead of propagating.
 */
namespace TELTAVIO.Gui {
    using System;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Window to edit the header information of the chart print
    /// </summary>
    public partial class EditHeaderInfoWindow : System.Windows.Window {

        #region Dependency-Properties

        /// <summary>Der Title des Charts (gleicher Wert wie in LineChart)
        /// </summary>
        public string ChartTitle {
            get {
                return (string)GetValue(ChartTitle_Property);
            }
            set {
                SetValue(ChartTitle_Property, value);
            }
        }

        /// <summary>Logo -> URL to Image-File
        /// </summary>
        public Uri LogoPath {
            get {
                return (Uri)GetValue(LogoPath_Property);
            }
            set {
                SetValue(LogoPath_Property, value);
            }
        }

        /// <summary>String, wo die Messung aufgenonnem wurde + Unterschrift
        /// </summary>
        public string MesurementName {
            get {
                return (string)GetValue(MesurementName_Property);
            }
            set
            {
                SetValue(MesurementName_Property, value);
            }
        }

        /// <summary>String, wann die Messung geratet wurde + Unterschrift
        /// </summary>
        public string ExecuteFrom {
            get {
                return (string)GetValue(ExecuteFrom_Property);
            }
            set
            {
                SetValue(ExecuteFrom_Property, value);
            }
        }

        /// <summary>String, wie lange die Messung gedauert hat + Unterschrift
        /// </summary>
        public string ExecuteFor {
            get {
                return (string)GetValue(ExecuteFor_Property);
            }
            set
            {
                SetValue(ExecuteFor_Property, value);
            }
        }

        

        #endregion


        #region DependencyProperty-Bindings

        /// <summary>
        /// Text fields default to string.Empty, so an untouched field reads as empty rather than
        /// null.
        /// </summary>
        private static readonly DependencyProperty ChartTitle_Property = DependencyProperty.Register("ChartTitle", typeof(string), typeof(TELTAVIO.Gui.EditHeaderInfoWindow), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Null means no logo, which is also the default.
        /// </summary>
        private static readonly DependencyProperty LogoPath_Property = DependencyProperty.Register("LogoPath", typeof(Uri), typeof(TELTAVIO.Gui.EditHeaderInfoWindow), new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty MesurementName_Property = DependencyProperty.Register("MesurementName", typeof(string), typeof(TELTAVIO.Gui.EditHeaderInfoWindow), new FrameworkPropertyMetadata(string.Empty));

        private static readonly DependencyProperty ExecuteFrom_Property = DependencyProperty.Register("ExecuteFrom", typeof(string), typeof(TELTAVIO.Gui.EditHeaderInfoWindow), new FrameworkPropertyMetadata(string.Empty));

        private static readonly DependencyProperty ExecuteFor_Property = DependencyProperty.Register("ExecuteFor", typeof(string), typeof(TELTAVIO.Gui.EditHeaderInfoWindow), new FrameworkPropertyMetadata(string.Empty));

        #endregion

        public EditHeaderInfoWindow() {
            // Loads the window's markup; the named elements and click handlers exist only after
            // this call.
            this.InitializeComponent();
        }


        private void Button_SelectLogo_Click(object sender, RoutedEventArgs e) {
            // Declared outside the try block so the finally block can reach it.
            Microsoft.Win32.OpenFileDialog openDlg = null;
            try {
                openDlg = new Microsoft.Win32.OpenFileDialog();
                // Each label|pattern pair is one choice in the type list; the last choice shows
                // all files.
                openDlg.Filter = "PNG|*.png|JPEG|*.jpg|Bitmap|*.bmp|Alle Dateien|*.*";
                openDlg.Title = "";

                // Preselects the current logo only if it still exists on disk; otherwise the
                // dialog opens at its default folder.
                if (LogoPath != null) {
                    // AbsolutePath gives the path part of the file Uri, which is checked on disk
                    // and split into folder and file name.
                    if (File.Exists(LogoPath.AbsolutePath)) {
                        openDlg.InitialDirectory = System.IO.Path.GetDirectoryName(LogoPath.AbsolutePath);
                        openDlg.FileName = System.IO.Path.GetFileName(LogoPath.AbsolutePath); 
                    }
                }
                // ShowDialog returns bool?, and only an explicit true replaces the logo;
                // cancelling keeps the old one.
                if (openDlg.ShowDialog() == true) {
                    LogoPath = new Uri(openDlg.FileName, UriKind.Absolute);
                }
            }
            catch (UserException uex) {
                // A UserException is shown to the user as an input error with its message; any
                // other exception is shown as a system error.
                SK.UserMessage.UserMessages.ShowInputError(uex.Message);
            }
            catch (Exception ex) {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
            finally {
                openDlg = null;
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e) {
            // Makes ShowDialog return false, so the caller can discard the edits.
            this.DialogResult = false;
        }

        private void MenuItem_ResetLogo_Click(object sender, RoutedEventArgs e) {
            try {
                // Clears the logo back to the registered default.
                LogoPath = null;
            }
            catch (Exception ex) {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }

    }
}
