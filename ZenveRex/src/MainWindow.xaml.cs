/*
 * Main application window: the constructor configures the user-message error log and then runs
 * language setup, InitializeComponent, general initialization, the data adapter and the line
 * charts, in that order. On load the window fills its date pickers, refreshes the data logger info
 * and restores saved UI state from ProgramOptions. It also requires a valid serial ID in the
 * settings and closes the window if none is entered. On close it stops the progress viewer thread,
 * disconnects, copies UI values and selections back into ProgramOptions, saves them to the user
 * option path and finally closes the database adapter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Data;
using System.Printing;
using System.Windows.Threading;

using SK.Controls;
using SK.UserMessage;
using PELBEZA.ColorPicker;


using TELTAVIO.Data;
using TELTAVIO.Devices;
using TELTAVIO.Data.V3;

using ZenveRex.NormTests.G469;
using ZenveRex.NormTests.W400_2;





using System.Windows.Markup;



using ZenveRex.Actions;

using SK.Controls.TextBox.DNF4;


using TELTAVIO.Gui.Chart;

using TELTAVIO.Gui;



namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {


        #region Statics

        /// <summary>
        /// Read-only access to the options instance created with the window; Window_Loaded reads
        /// its Settings and Window_Closed writes them back before saving.
        /// </summary>
        public ProgramOptions ProgramOptions
        {
            get {
                return programOptions;
            }
        }


        #endregion


        #region Local Fields

        // Flag für OnLoaded erfodlert für
        private bool isWindowInited = false;

        // Lokale Daten
        private ProgramOptions programOptions = new ProgramOptions(); 
        
        // Daten der Datenbank
        private DataTable dataTable_DataLoggerInfo = null;
        private DataTable dataTable_Records = null;
        private DataTable dataTable_Measurements = null;

        // Diagnose zeit 
        DateTime Debug_DownloadStartTime = DateTime.Now;
        
        // Der TELTAVIOData Adapter
        TELTAVIODataAdapter pDataAdapter = null;
        
        // MRCC Data Logger
        DataLoggerDevice pDataLogger = null;
        DataLoggerInfo pDataLoggerInfo = null;
        public const ulong ChartMeasurementCountThreshold = 50000;

        // Actions
        DownloadRecordInfo action_DownloadRecordInfo = null;
        DownloadOptions action_DownloadOptions = null;
        UploadOptions action_UploadOptions = null;
        DownloadMeasurements action_DownloadMeasurements = null;
        DownloadSelectedMeasurements action_DownloadSelectedMeasurements = null;
        
        ExportRecordToCSV action_ExportRecordToCSV = null;
        
        ExportAllToXml action_ExportAllToXml = null;
        ExportSelectedToXml action_ExportSelectedToXml = null;
        ImportAllFromXml action_ImportAllFromXml = null;


        RealTimeMeasurement action_RealTimeMeasurement = null;
        RunningMeasurement action_RunningMeasurement = null;
        TimeControledMeasure action_TimeControledMeasure = null;
        ConnectionPing action_ConnectionPing = null;

        /// <summary>
        /// Window_Closed stops this thread only while it reports IsRunning, and clears the
        /// reference only in that case.
        /// </summary>
        ProgressStateViewerThread pProgressStateViewerThread = null;



        #region G400 fields


        /// <summary>
        /// The reference is readonly, so one dictionary lives for the whole window and only its
        /// entries change.
        /// </summary>
        readonly Dictionary<ulong, G469Test> BufferedG469Test = new Dictionary<ulong, G469Test>();
        #endregion



        #region W400 fields

        System.Windows.Media.ImageSource W400_FormerImageSource = null;

        readonly Dictionary<ulong, W400_2Test> BufferedW400Test = new Dictionary<ulong, W400_2Test>();

        private System.Windows.Controls.TabItem formerTabItem = null;

        private LineChartPage W400_2_PressurePage = null;
        private bool wasPopupWindowInitilized =false;
        W400_2Test W400_PressureResult;
        #endregion


        #endregion

        /// <summary>
        /// isWindowInited is set only after every initializer has returned, so code that checks it
        /// sees true only on a fully built window.
        /// </summary>
        public MainWindow()
        {
            // Message and error-log options are set before any initialization step, so errors
            // raised during startup go through the configured log, capped at 200 entries.
            SK.UserMessage.UserMessages.ShowWindowTopmost = true;
            SK.UserMessage.UserMessages.EnabledErrorLog = true;
            SK.UserMessage.UserMessages.ErrorLogFilename = ProgramInfo.UserLogfilePath;
            SK.UserMessage.UserMessages.MaximumLogs = 200; // More then 200 logs are badly
            SK.UserMessage.UserMessages.WriteSystemErrorsToErrorLog = true;
            SK.UserMessage.UserMessages.WriteDebugOutput = true;

            // Store all available languages, us this befor initilizing the components
            InitializeLanguages();


            // Initialize the components of the Mainwindow
            InitializeComponent();


            // Initialize all plcaes, fields, thread etc.
            Initialize();

            
            // MRCC Data Adapter
            InitializeDataAdapter();


            InitializeLineCharts();


            // All initialized
            isWindowInited = true;

        }
        #region EventMethods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the manual date and time pickers cannot be set, the error is shown and Close
                // is requested.
                DatePicker_Manually_Date.SelectedDate = DateTime.Now;
                TimePicker_Manually_Time.SelectedTime = DateTime.Now;

                Button_RealTimeMeasure_RunningMeasure.Visibility = Visibility.Hidden;

            }
            catch (System.Exception ex)
            {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
                this.Close();
            }


            try
            {
                // With RecordFilter_DisplayedDays = 30, the filter runs from 30 days before now up
                // to today. Failures here are swallowed, so a bad setting leaves the filter unset
                // but loading goes on.
                DatePicker_Filter_From.SelectedDate = DateTime.Now.AddDays(-this.ProgramOptions.Settings.RecordFilter_DisplayedDays);
                DatePicker_Filter_To.SelectedDate = DateTime.Now;
            }
            catch (System.Exception ex)
            {

            }

            // Logger info is refreshed before the serial check, so the data is loaded even if the
            // window is about to close.
            RefreshDataLoggerInfo();
            

            // Save als letzten status
            Expander_Main.IsExpanded = this.ProgramOptions.Settings.PropertyPages_IsExpanded;


            // Eingabe zugriffsschlüssel -> muss vorhanden sein sonst wird das Programm geschlossen
            if (!SerialNumberInputWindow.IsValidSerial(this.ProgramOptions.Settings.ID))
            {
                // The dialog receives the shared ProgramOptions so it can store the entered ID in
                // Settings. The check below reads that same object once the dialog has closed.
                try
                {
                    SerialNumberInputWindow winD = new SerialNumberInputWindow()
                    {
                        ProgramOptions = this.ProgramOptions
                    };


                    winD.ShowDialog();

                }
                catch (System.Exception ex)
                {
                    SK.UserMessage.UserMessages.ShowSystemError(ex);
                    this.Close();
                }

                // Abfrage nach auf den wert -> gibt windo mit ok zurück
                if (!SerialNumberInputWindow.IsValidSerial(this.ProgramOptions.Settings.ID))
                {
                    // Programm wird geschlossen wnen kein gültige 
                    this.Close();
                }
            }


            Label_LCD_Options_Contrast.Visibility = System.Windows.Visibility.Hidden;
            Grid_LCD_Options_Contrast.Visibility = System.Windows.Visibility.Hidden;


            // Without CompanyData the text boxes keep their XAML defaults. Company2 goes into
            // TextBox_DeviceName; this mapping must stay identical to the one in Window_Closed, or
            // values shift fields on every restart.
            if (programOptions.Settings.CompanyData != null)
            {
                this.TextBox_Company.Text = programOptions.Settings.CompanyData.Company1;
                this.TextBox_DeviceName.Text = programOptions.Settings.CompanyData.Company2;
                this.TextBox_Street.Text = programOptions.Settings.CompanyData.Street;
                this.TextBox_ZipCode.Text = programOptions.Settings.CompanyData.ZipCode;
                this.TextBox_Location.Text = programOptions.Settings.CompanyData.Location;
                this.TextBox_Phone.Text = programOptions.Settings.CompanyData.Phone;

            }



            Refresh_RTMC_Enabled();




        }
        /// <summary>
        /// The order matters: stop the thread, disconnect, copy the UI into the settings, save,
        /// then close the database. Each stage has its own try, so a failure in one does not skip
        /// the others.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // thread löschen
            try
            {
                if (pProgressStateViewerThread != null)
                {
                    if (pProgressStateViewerThread.IsRunning)
                    {
                        pProgressStateViewerThread.Stop();
                        pProgressStateViewerThread = null;
                    }
                }
            }
            catch
            {

            }
            // Daten speichern
           try
            {
               // The click handler is reused with null event args, so it must not depend on e.
               Button_Disconnect_Click(sender, null);
                #region Speichere Daten 

               // Speichern der Daten
                if (programOptions.Settings.CompanyData != null)
                {
                    // This mirrors the load-time mapping exactly, so each text box writes back the
                    // property it was filled from.
                    programOptions.Settings.CompanyData.Company1 = this.TextBox_Company.Text;
                    programOptions.Settings.CompanyData.Company2 = this.TextBox_DeviceName.Text;
                    programOptions.Settings.CompanyData.Street = this.TextBox_Street.Text;
                    programOptions.Settings.CompanyData.ZipCode = this.TextBox_ZipCode.Text;
                    programOptions.Settings.CompanyData.Location = this.TextBox_Location.Text;
                    programOptions.Settings.CompanyData.Phone = this.TextBox_Phone.Text;
                }


                // The W400 and G496 settings are updated before Save, so their values are in the
                // written file.
                W400_UpdateProgramSettings();

                G496_UpdateProgramSettings();



               // Selektierten Logger speichern
               this.ProgramOptions.Settings.Selected_DataLoggerInfo_ID = this.GetSelectedDataLoggerInfoID();

                // Selekierten Record speicher
               this.ProgramOptions.Settings.Selected_Record_ID = this.GetSelectedRecordID();


               #endregion


               // Fentster Informationen speichern
               this.ProgramOptions.Settings.WriteMainWindowState(this);


               // Save  status propertie Pages      
               this.ProgramOptions.Settings.PropertyPages_IsExpanded = this.Expander_Main.IsExpanded;



               // Optionsdaten speicher
               this.ProgramOptions.Save(ProgramInfo.UserProgramOptionPath);
           }
            catch (System.Exception ex)
           {
               SK.UserMessage.UserMessages.ShowSystemError(ex);
           }    

            // Datenbank trennen
           try
           {
               // The adapter is closed after the settings are saved and only when it is open. Its
               // separate try lets it close even if saving failed.
               if (this.DataAdapter != null && this.DataAdapter.IsOpen)
               {
                   this.DataAdapter.Close();
               }
           }
           catch (System.Exception ex)
           {
               SK.UserMessage.UserMessages.ShowSystemError(ex);
           }          
        }
        #endregion
    }
}
