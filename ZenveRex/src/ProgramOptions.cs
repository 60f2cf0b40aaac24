using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace ZenveRex
{
    /// <summary>
    /// Programmeinstellungen des Benutzers; werden als XML-Datei gespeichert und geladen.
    /// </summary>
    public class ProgramOptions
    {
        private ProgramSettings settings = new ProgramSettings();

        /// <summary>
        /// Liefert die aktuellen Einstellungen.
        /// </summary>
        public ProgramSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Lädt die Einstellungen aus der Datei. Fehlt die Datei, bleiben die Vorgabewerte
        /// erhalten (erster Programmstart).
        /// </summary>
        public void Load(string path)
        {
            if (!File.Exists(path))
                return;

            XmlSerializer serializer = new XmlSerializer(typeof(ProgramSettings));
            using (FileStream stream = File.OpenRead(path))
            {
                settings = (ProgramSettings)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Speichert die Einstellungen in die Datei.
        /// </summary>
        public void Save(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProgramSettings));
            using (FileStream stream = File.Create(path))
            {
                serializer.Serialize(stream, settings);
            }
        }
    }

    /// <summary>
    /// Die einzelnen Programmeinstellungen mit ihren Vorgabewerten.
    /// </summary>
    public class ProgramSettings
    {
        // Allgemein
        public string ID = string.Empty;
        public string SelectedCulture = string.Empty;
        public string DatabaseDirectory = ProgramInfo.DatabaseDir;
        public uint MaximumSecurityPoitCount = 10;
        public uint RecordCountPerPage = 50;
        public int MeasurementCountPerPage = 500;
        public int RecordFilter_DisplayedDays = 30;
        public uint XAxisStepCount = 10;
        public float CurrentTotalFlowSum = 0;

        // Einheiten und Nachkommastellen
        public TELTAVIO.Gui.PreasureUnit PreasureUnit = TELTAVIO.Gui.PreasureUnit.Bar;
        public int PreasureDecimalPlaces = 2;
        public TELTAVIO.Gui.FlowUnit FlowUnit = TELTAVIO.Gui.FlowUnit.LiterPerMinute;
        public int FlowDecimalPlaces = 1;

        // Auswahl und Fensterzustand beim Beenden
        public UInt64? Selected_DataLoggerInfo_ID = null;
        public UInt64? Selected_Record_ID = null;
        public bool PropertyPages_IsExpanded = true;
        public double MainWindow_Left = double.NaN;
        public double MainWindow_Top = double.NaN;
        public double MainWindow_Width = double.NaN;
        public double MainWindow_Height = double.NaN;
        public WindowState MainWindow_State = WindowState.Normal;

        // Berichte
        public string DefaultLogoPath = string.Empty;
        public Size DefaultlogoSize = new Size(100, 50);
        public string DefaultReportAddress1 = string.Empty;
        public string DefaultReportAddress2 = string.Empty;
        public CompanySettings CompanyData = new CompanySettings();
        public TestReportSettings G469 = new TestReportSettings();
        public TestReportSettings W4002 = new TestReportSettings();
        public HydrantReportSettings HydrantReport = new HydrantReportSettings();

        /// <summary>
        /// Das Logo der Ausdrucke als Uri; gespeichert wird DefaultLogoPath.
        /// </summary>
        [XmlIgnore]
        public Uri DefaultLogo
        {
            get { return string.IsNullOrEmpty(DefaultLogoPath) ? null : new Uri(DefaultLogoPath, UriKind.Absolute); }
            set { DefaultLogoPath = (value == null) ? string.Empty : value.LocalPath; }
        }

        /// <summary>
        /// Stellt Position, Größe und Zustand des Fensters wie beim letzten Beenden her.
        /// </summary>
        public void ReadMainWindowState(Window window)
        {
            if (!double.IsNaN(MainWindow_Width) && !double.IsNaN(MainWindow_Height))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = MainWindow_Left;
                window.Top = MainWindow_Top;
                window.Width = MainWindow_Width;
                window.Height = MainWindow_Height;
            }
            window.WindowState = (MainWindow_State == WindowState.Minimized) ? WindowState.Normal : MainWindow_State;
        }

        /// <summary>
        /// Merkt sich Position, Größe und Zustand des Fensters.
        /// </summary>
        public void WriteMainWindowState(Window window)
        {
            Rect bounds = (window.WindowState == WindowState.Normal) ? new Rect(window.Left, window.Top, window.Width, window.Height) : window.RestoreBounds;
            MainWindow_Left = bounds.Left;
            MainWindow_Top = bounds.Top;
            MainWindow_Width = bounds.Width;
            MainWindow_Height = bounds.Height;
            MainWindow_State = window.WindowState;
        }
    }

    /// <summary>
    /// Firmenangaben der Hauptseite.
    /// </summary>
    public class CompanySettings
    {
        public string Company1 = string.Empty;
        public string Company2 = string.Empty;
        public string Street = string.Empty;
        public string ZipCode = string.Empty;
        public string Location = string.Empty;
        public string Phone = string.Empty;
    }

    /// <summary>
    /// Zuletzt verwendete Kopfdaten der Prüfberichte G469 und W400-2.
    /// </summary>
    public class TestReportSettings
    {
        public string Location = string.Empty;
        public string Street = string.Empty;
        public string Company = string.Empty;
        public string Executer = string.Empty;
        public string OrderNumber = string.Empty;
        public string Address1 = string.Empty;
        public string Address2 = string.Empty;
        public string LogoPath = string.Empty;
        public Size LogoSize = new Size(100, 50);
    }

    /// <summary>
    /// Zuletzt verwendete Angaben des Hydrantenformulars.
    /// </summary>
    public class HydrantReportSettings
    {
        public string Company = string.Empty;
        public string Info1 = string.Empty;
        public string Info2 = string.Empty;
        public string LogoPath = string.Empty;
        public Size LogoSize = new Size(100, 50);
    }
}
