/*
 * Edits the program options in a WPF dialog. Assigning OptionData copies the stored settings into
 * the controls. Pressing OK runs InputValidation and then UseChangings, which writes the control
 * values back into the settings. UseChangings also pushes units and decimal places to the pressure
 * and flow converters, switches the language if needed, saves the options file and reopens
 * DataAdapter on the chosen database directory. The Loaded handler fills the culture list from the
 * main language manager and preselects the active culture. The other handlers pick a logo file or
 * database folder, create or restore security points through a separate short-lived adapter, and
 * start data reorganization on DataAdapter. UseChangings uses both OptionData and DataAdapter, so
 * callers must set them before OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Collections.ObjectModel;
using System.IO;

using Microsoft.Win32;

using TELTAVIO.Data.V3;
using TELTAVIO.Gui;
using SK.UserMessage;


namespace ZenveRex
{
    /// <summary>
    /// The class this is interaction logic for ProgramOptions.xaml
    /// </summary>
    public partial class ProgramOptionsDialog : Window
    {

        #region Members


        /// <summary>
        /// Backing field for OptionData. It stays null until a caller assigns it, and UseChangings
        /// writes into it.
        /// </summary>
        private ProgramOptions optionData;

        #endregion


        #region Ctor/Dtor

        /// <summary>
        /// Initializes an new instance of ProgramOptionDialog class.
        /// </summary>
        public ProgramOptionsDialog()
        {
            optionData = null;

            // Filled by the Loaded handler; each item pairs a culture key with its display text.
            AviableCultures = new ObservableCollection<CultureItem>();

            DataAdapter = null;

            // call the designer generated init function.
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the window is loaded and builds the culture choices from the language
        /// manager's dictionary.
        /// </summary>
        private void ProgramOptionsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                CultureItem item;
                // Each dictionary entry becomes one CultureItem, with the key as ISO and the value
                // as Text.
                foreach (KeyValuePair<string, string> p in MainWindow.MainLanguageManager.CultureDictionary)
                {
                    item = new CultureItem();
                    item.ISO = p.Key;
                    item.Text = p.Value;

                    AviableCultures.Add(item);

                    // check if selected culture is available
                    if (String.Compare(MainWindow.MainLanguageManager.SelectedCulture, item.ISO, true) == 0)
                    {
                        // The comparison ignores case, so "de-DE" matches "de-de". If several
                        // entries match, the last one wins; if none matches, SelectedCulture stays
                        // unset.
                        SelectedCulture = item;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure stops the loop, but items added before it stay in the list.
                UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Uses default metadata, so the value starts as null and has no change callback. Unlike
        /// SelectedCulture_Property, it is registered as private.
        /// </summary>
        private static readonly DependencyProperty LogoPath_Property
            = DependencyProperty.Register("LogoPath", typeof(Uri), typeof(ProgramOptionsDialog),
                                            new FrameworkPropertyMetadata());

        /// <summary>
        /// UseChangings reads this value to store the chosen culture and to switch the active
        /// language.
        /// </summary>
        public static readonly DependencyProperty SelectedCulture_Property
            = DependencyProperty.Register("SelectedCulture", typeof(CultureItem), typeof(ProgramOptionsDialog),
                                            new FrameworkPropertyMetadata());

        /// <summary>
        /// Returns or sets the selected culture
        /// </summary>
        public CultureItem SelectedCulture
        {
            get { return (CultureItem)GetValue(SelectedCulture_Property); }
            set { SetValue(SelectedCulture_Property, value); }
        }


        /// <summary>
        /// Returns or sets the path to the logo which is displayed on printouts.
        /// </summary>
        public Uri LogoPath
        {
            get { return (Uri)GetValue(LogoPath_Property); }
            set { SetValue(LogoPath_Property, value); }
        }

        /// <summary>
        /// Returns or sets the configuration collection.
        /// </summary>
        public ProgramOptions OptionData
        {
            get { return optionData; }
            set
            {
                // A non-null value is copied into the controls at once, so assign it after
                // construction and before showing the dialog. Null only clears the field and
                // leaves the controls as they were.
                optionData = value;

                if (optionData != null)
                {
                    // 1. update page general options
                    NumericTextBox_RecordCountPerPage.Value = Convert.ToDouble(optionData.Settings
                        .RecordCountPerPage);

                    NumericTextBox_MeasurementCountPerPage.Value = Convert.ToDouble(optionData.Settings
                        .MeasurementCountPerPage);

                    NumericTextBox_DataFilterDayCount.Value = Convert.ToDouble(optionData.Settings
                        .RecordFilter_DisplayedDays);

                    // The logo goes into the LogoPath dependency property rather than a control,
                    // and UseChangings reads it back from there.
                    LogoPath = optionData.Settings.DefaultLogo;
                    NumericTextBox_LogoWidth.Value = Convert.ToDouble(optionData.Settings.DefaultlogoSize.Width);
                    NumericTextBox_LogoHeight.Value = Convert.ToDouble(optionData.Settings.DefaultlogoSize.Height);

                    NumericTextBox_TimeAxisStepCount.Value = Convert.ToDouble(optionData
                        .Settings.XAxisStepCount);

                    // The stored decimal-place count is used directly as the item index, so 2
                    // selects the third entry. UseChangings reads the index back as the count.
                    ComboBox_PreasureDecimalPlaces.SelectedIndex = optionData.Settings.PreasureDecimalPlaces;
                    ComboBox_FlowDecimalPlaces.SelectedIndex = optionData.Settings.FlowDecimalPlaces;

                    // Combo index order must match the XAML items: 0 bar, 1 mbar. An unknown unit
                    // leaves the previous selection untouched.
                    switch (optionData.Settings.PreasureUnit)
                    {
                        case TELTAVIO.Gui.PreasureUnit.Bar:
                            ComboBox_PreasureUnit.SelectedIndex = 0;
                            break;
                        case TELTAVIO.Gui.PreasureUnit.MilliBar:
                            ComboBox_PreasureUnit.SelectedIndex = 1;
                            break;
                    }

                    // Combo index order must match the XAML items: 0 l/min, 1 l/s, 2 m³/h.
                    switch (optionData.Settings.FlowUnit)
                    { 
                        case TELTAVIO.Gui.FlowUnit.LiterPerMinute:
                            ComboBox_FlowUnit.SelectedIndex = 0;
                            break;
                        case TELTAVIO.Gui.FlowUnit.LiterPerSecond:
                            ComboBox_FlowUnit.SelectedIndex = 1;
                            break;
                        case TELTAVIO.Gui.FlowUnit.CubicMeterPerHour:
                            ComboBox_FlowUnit.SelectedIndex = 2;
                            break;
                    }

                    // The folder text and the security point count are also read by the security
                    // point buttons, before any change is saved.
                    TextBox_DBDir.Text = optionData.Settings.DatabaseDirectory;
                    // Assigned without Convert, unlike the other numeric boxes.
                    NumericTextBox_SecurityPointCount.Value = optionData.Settings.MaximumSecurityPoitCount;


                    // reports

                    TextBox_Reports_Address1.Text = optionData.Settings.DefaultReportAddress1;
                    TextBox_Reports_Address2.Text = optionData.Settings.DefaultReportAddress2;
                }
            }
        }

        #endregion

        #region Properties


        /// <summary>
        /// Returns or sets the data adapter.
        /// </summary>
        public TELTAVIODataAdapter DataAdapter { get; set; }

        /// <summary>
        /// The setter is private, so bindings always see the one collection created in the
        /// constructor.
        /// </summary>
        public ObservableCollection<CultureItem> AviableCultures { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Input Validation (virtual)
        /// </summary>
        protected virtual void InputValidation()
        {

        }

        /// <summary>
        /// Use changings in code.
        /// </summary>
        protected virtual void UseChangings()
        {
            // 1. update page general options
            optionData.Settings.RecordCountPerPage = Convert.ToUInt32(NumericTextBox_RecordCountPerPage.Value.Value);

            // These calls pass the nullable box value through Convert. An empty box becomes 0, and
            // values are rounded half to even, so 2.5 becomes 2.
            optionData.Settings.MeasurementCountPerPage = Convert.ToInt32(NumericTextBox_MeasurementCountPerPage.Value);
            optionData.Settings.RecordFilter_DisplayedDays = Convert.ToInt32(NumericTextBox_DataFilterDayCount.Value);

            optionData.Settings.DefaultLogo = LogoPath;

            // Width and height come from two separate boxes and are stored together as one Size.
            optionData.Settings.DefaultlogoSize = new Size(Convert.ToDouble(NumericTextBox_LogoWidth.Value),
                                                           Convert.ToDouble(NumericTextBox_LogoHeight.Value));

            // A negative value makes Convert.ToUInt32 throw OverflowException. This stops
            // UseChangings, leaves the settings written so far already changed in optionData, and
            // the OK handler reports it.
            optionData.Settings.XAxisStepCount = Convert.ToUInt32(NumericTextBox_TimeAxisStepCount.Value);

            // The selected index is stored as the decimal-place count; with no selection it is -1.
            optionData.Settings.PreasureDecimalPlaces = ComboBox_PreasureDecimalPlaces.SelectedIndex;
            optionData.Settings.FlowDecimalPlaces = ComboBox_FlowDecimalPlaces.SelectedIndex;


            // These converter properties are static, so the new values apply immediately, before
            // the options are saved.
            TELTAVIO.Gui.PreasureValueConverter.DefaultDecimalPlaces = optionData.Settings.PreasureDecimalPlaces;
            TELTAVIO.Gui.FlowValueConverter.DefaultDecimalPlaces = optionData.Settings.FlowDecimalPlaces;


            // This index-to-unit mapping mirrors the switch in the OptionData setter. With no
            // selection (-1), the stored unit is kept.
            switch (ComboBox_PreasureUnit.SelectedIndex)
            {
                case 0:
                    optionData.Settings.PreasureUnit = TELTAVIO.Gui.PreasureUnit.Bar;
                    break;
                case 1:
                    optionData.Settings.PreasureUnit = TELTAVIO.Gui.PreasureUnit.MilliBar;
                    break;
            }

            // Read from the settings after the switch, so the converter gets the previous unit
            // when no index matched.
            TELTAVIO.Gui.PreasureValueConverter.Unit = optionData.Settings.PreasureUnit;




            // Index order is 0 l/min, 1 l/s, 2 m³/h, as in the OptionData setter. Any other index
            // keeps the stored unit.
            switch (ComboBox_FlowUnit.SelectedIndex)
            {
                case 0:
                    optionData.Settings.FlowUnit = TELTAVIO.Gui.FlowUnit.LiterPerMinute;
                    break;
                case 1:
                    optionData.Settings.FlowUnit = TELTAVIO.Gui.FlowUnit.LiterPerSecond;
                    break;
                case 2:
                    optionData.Settings.FlowUnit = TELTAVIO.Gui.FlowUnit.CubicMeterPerHour;
                    break;
            }

            TELTAVIO.Gui.FlowValueConverter.Unit = optionData.Settings.FlowUnit;

            optionData.Settings.DatabaseDirectory = TextBox_DBDir.Text;
            // Stored here and also handed to DataAdapter below when it is reopened.
            optionData.Settings.MaximumSecurityPoitCount = Convert.ToUInt32(NumericTextBox_SecurityPointCount.Value);


            // Without a selected culture, both the stored culture and the active language stay
            // unchanged.
            if (SelectedCulture != null)
            {
                optionData.Settings.SelectedCulture = SelectedCulture.ISO;
            }

            // check if language has to be changed.
            if (SelectedCulture != null)
            {
                // The case-insensitive compare means the language manager is only reassigned when
                // the culture really differs.
                if (String.Compare(MainWindow.MainLanguageManager.SelectedCulture, SelectedCulture.ISO, true) != 0)
                {
                    MainWindow.MainLanguageManager.SelectedCulture = SelectedCulture.ISO;
                }
            }


            // reports
            optionData.Settings.DefaultReportAddress1 = TextBox_Reports_Address1.Text;
            optionData.Settings.DefaultReportAddress2 = TextBox_Reports_Address2.Text;


            // finally save the options
            optionData.Save(ProgramInfo.UserProgramOptionPath);

            // The options file is saved before this point, so it already holds the new directory
            // even if reopening fails. The adapter is closed before Source and SecurityPointCount
            // change, then opened again on the new values.
            if (DataAdapter.IsOpen)
            {
                DataAdapter.Close();
            }

            DataAdapter.Source = optionData.Settings.DatabaseDirectory;
            DataAdapter.SecurityPointCount = optionData.Settings.MaximumSecurityPoitCount;

            // prepare the database
            DataAdapter.Open();

        }

        #endregion

        #region Overrides

        /// <summary>
        /// Is called to show an system error.
        /// </summary>
        /// <param name="message">Is an user message.</param>
        /// <param name="ex">Is an exception or null.</param>
        protected virtual void ShowSystemError(string message, Exception ex)
        {
            // Passes both the message and the exception on to the system error display.
            UserMessages.ShowSystemError(message, ex);
        }

        /// <summary>
        /// Is called to show an user error.
        /// </summary>
        /// <param name="message">Is an user message.</param>
        /// <param name="ex">Is an exception or null.</param>
        protected virtual void ShowUserError(string message, Exception ex)
        {
            // Only the message is shown; the exception argument is not passed on.
            UserMessages.ShowInputError(message);
        }

        #endregion

        #region Control event handler

        /// <summary>
        /// Each tree item's Tag names a TabItem declared in XAML; FindName looks it up and the tab
        /// control switches to it. Items without a string Tag are ignored. A Tag naming an element
        /// that is not a TabItem makes the cast throw, which is shown as a system error.
        /// </summary>
        private void treeViewCategories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (e.NewValue is TreeViewItem)
                {
                    TreeViewItem item = (TreeViewItem)e.NewValue;

                    if (item.Tag is string)
                    {
                        TabItem tab = (TabItem)this.FindName((string)item.Tag);

                        tabControlPages.SelectedItem = tab;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowSystemError("Es ist ein Fehler bein ändern der Kategorie aufgetreten.", ex);
            }
        }

        /// <summary>
        /// Validation runs before any setting is written. An exception from either step keeps the
        /// dialog open and shows its message as a user error. Setting DialogResult to true closes
        /// the modal dialog.
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                InputValidation();

                UseChangings();

                DialogResult = true;
            }
            catch (Exception ex)
            {
                ShowUserError(ex.Message, ex);
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written back here, because only UseChangings copies control values into
            // optionData.
            this.DialogResult = false;
        }

        private void Button_SelectLogo_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = null;

            try
            {
                dlg = new OpenFileDialog();

                dlg.Filter = "PNG|*.png|JPEG|*.jpg|Bitmap|*.bmp|Alle Dateien|*.*";
                // FilterIndex is 1-based, so 4 preselects the fourth pair, the all-files filter.
                dlg.FilterIndex = 4;

                dlg.Title = "";

                if (LogoPath != null)
                {
                    // The dialog starts in the current logo's folder with its file name only when
                    // that file exists.
                    if (File.Exists(LogoPath.AbsolutePath))
                    {
                        dlg.InitialDirectory = Path.GetDirectoryName(LogoPath.AbsolutePath);
                        dlg.FileName = Path.GetFileName(LogoPath.AbsolutePath);
                    }
                }

                Nullable<bool> result = dlg.ShowDialog();

                if (result.HasValue && result.Value == true)
                {
                    // The chosen file becomes an absolute URI. It reaches the settings only when
                    // OK runs UseChangings.
                    LogoPath = new Uri(dlg.FileName, UriKind.Absolute);
                }
                
            }
            catch (UserException uex)
            {
                // UserException is shown as an input error; any other failure is shown as a system
                // error.
                UserMessages.ShowInputError(uex.Message);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
            finally
            {
                dlg = null;
            }
        }

        private void MenuItem_ResetLogo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the logo; UseChangings stores null in the settings on OK.
                LogoPath = null;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_SelectDBDir_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = null;

            try
            {
                dialog = new System.Windows.Forms.FolderBrowserDialog();

                // Only an existing folder seeds the browser. The chosen path goes to the text box
                // and reaches the settings only on OK.
                if (!string.IsNullOrEmpty(TextBox_DBDir.Text) && System.IO.Directory.Exists(TextBox_DBDir.Text))
                {
                    dialog.SelectedPath = TextBox_DBDir.Text;
                }

                System.Windows.Forms.DialogResult result = dialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    TextBox_DBDir.Text = dialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
            finally
            {
                if (dialog != null)
                {
                    // The WinForms dialog is disposed in finally, so this also happens when
                    // showing it fails.
                    dialog.Dispose();
                    dialog = null;
                }
            }
        }

        /// <summary>
        /// Uses a new adapter built from the current text box values, not DataAdapter, so unsaved
        /// folder and count changes apply here. The adapter is opened, asked for a new point, and
        /// closed in finally.
        /// </summary>
        private void Button_CreateSecurityPoint_Click(object sender, RoutedEventArgs args)
        {
            TELTAVIODataAdapter adapter = null;

            try
            {
                adapter = new TELTAVIODataAdapter();

                adapter.SecurityPointCount = Convert.ToUInt32(NumericTextBox_SecurityPointCount.Value);
                adapter.Source = TextBox_DBDir.Text;

                adapter.Open();

                // create new sec point


                adapter.CreateSecurityPoint();


                // The confirmation text is looked up by key in the language manager.
                UserMessages.ShowInfo(MainWindow.MainLanguageManager["Info_FinishCreateSecurityPoint"]);

            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
            finally
            {
                if (adapter.IsOpen)
                {
                    adapter.Close();
                }

                adapter = null;
            }
        }

        /// <summary>
        /// Opens a fresh adapter on the folder in the text box and hands it to
        /// RestoreSecurityPointWindow. The chosen point is restored only when that window returns
        /// true. The inner finally closes the adapter. Anything that escapes the inner block,
        /// including from its finally, reaches the outer catch and gets a fixed message.
        /// </summary>
        private void Button_RestoreSecurityPoint_Click(object sender, RoutedEventArgs args)
        {

            try
            {
                TELTAVIODataAdapter adapter = null;
                RestoreSecurityPointWindow dlg = null;

                try
                {
                    dlg = new RestoreSecurityPointWindow();

                    adapter = new TELTAVIODataAdapter();

                    adapter.SecurityPointCount = Convert.ToUInt32(NumericTextBox_SecurityPointCount.Value);
                    adapter.Source = TextBox_DBDir.Text;

                    adapter.Open();

                    // Must be set before ShowDialog, because the window reads its points in its
                    // Loaded handler.
                    dlg.DataAdapter = adapter;

                    Nullable<bool> result = dlg.ShowDialog();

                    // SelectedSecurityPoint is non-empty here, since the window returns true only
                    // after a point was chosen.
                    if (result.HasValue && result.Value == true)
                    {
                        // restore the old database
                        adapter.RestoreSecurityPoint(dlg.SelectedSecurityPoint);
                     
                        UserMessages.ShowInfo(MainWindow.MainLanguageManager["Info_FinishRestoreSecurityPoint"]);
                    }

                }
                catch (Exception ex)
                {
                    UserMessages.ShowSystemError(ex);
                }
                finally
                {
                    if (adapter.IsOpen)
                    {
                        adapter.Close();
                    }

                    adapter = null;
                }

            }
            catch
            { 
                // This bare catch drops the exception and shows only the fixed text.
                UserMessages.ShowSystemError("Unerwarteter Fehler beim laden der Sicherungspunkte.");
            }
        }

        private void Button_DataReorganization_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any answer other than Yes leaves everything untouched.
                UserMessageResult result = UserMessages.ShowQuestion(MainWindow.MainLanguageManager["Question_DBReorganize"]);
                if (result != UserMessageResult.Yes)
                    return;

                // start reorganization
                DataAdapter.StartDataReorganization();

                // Closing without setting DialogResult makes the caller's ShowDialog return false.
                this.Close();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
            finally
            {

            }
        }

        #endregion

        #region Nested Class

        /// <summary>
        /// Represents a Culture which is supported by this application.
        /// </summary>
        public class CultureItem 
        {
            /// <summary>
            /// A new item starts with empty ISO and Text, not null.
            /// </summary>
            public CultureItem()
            {
                this.ISO = string.Empty;
                this.Text = string.Empty;
            }

            public string ISO { get; set; }

            public string Text { get; set; }
        }
    }

    #endregion
}
