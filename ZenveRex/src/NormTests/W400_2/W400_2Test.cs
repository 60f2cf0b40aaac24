/*
 * Holds the inputs, readings and computed results of one pressure test run over a list of pipes,
 * and exposes them as change-notifying properties for data binding and report text. Initialize
 * opens a package file, reads three CSV parts into DataTables and then builds the selection lists:
 * weather, diameters, materials, test pressures and SDR values per material. The pre-test
 * properties derive a pass or fail from the hold pressure and the begin and end pressures, and
 * they raise notifications for those derived values whenever an input changes. InitializeMainTest
 * fills the allowed volume and the pressure sink from the loaded tables for the selected material,
 * SDR and pipes, and the main-test result texts compare against those stored values. Every
 * notification also reaches the object's own handler, which logs the value and recalculates pipe
 * wall thicknesses when the SDR changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;


using ZenveRex.Kern;
using TELTAVIO.Gui;

namespace ZenveRex.NormTests.W400_2
{
	/// <summary>
	/// Implements INotifyPropertyChanged with explicit event accessors over one private delegate,
	/// so external bindings and the object's own handler share the same invocation list.
	/// </summary>
	public class W400_2Test : INotifyPropertyChanged
    {
        #region public/privage Fields

        /// <summary>
        /// The four material names are the display items of MaterialItems and the keys of
        /// SDRCollections. FindVolumePerMeter compares them ignoring case, and Calculate_P_AB
        /// compares them case-sensitively against the CSV Material column, so changing one of them
        /// changes all these lookups.
        /// </summary>
        public const string Material_PE80 = "PE 80";
        public const string Material_PE100 = "PE 100";
        public const string Material_PEXa = "PE-Xa";
        public const string Material_PVCU = "PVC-U";

        #region INotifyPropertyChanged fields
        /// <summary>
        /// Backing delegate of the PropertyChanged event: the add and remove accessors combine into
        /// it, and OnPropertyChanged invokes it.
        /// </summary>
        private PropertyChangedEventHandler mPropertyChanged;
        #endregion

        #region Summary
        private Uri pLogoUri = null;
        private BitmapImage pLogoImage = null;
        private double pLogoWidth = 64.0;
        private double pLogoHeight = 64.0;
        /// <summary>
        /// Initialised to the local time at construction, so a new test defaults to the moment the
        /// object was created.
        /// </summary>
        private DateTime pTestDateTime = System.DateTime.Now;
        private string pTestLocation = string.Empty;
        private string pStreet = string.Empty;
        private string pCompany = string.Empty;
        private string pExecuter = string.Empty;
        private double pTemperature = 20.0;
        private int pPressureLevel = 0;

        /// <summary>
        /// -1 means no material is selected. In that state SDRItems returns null, SelectedMaterial
        /// returns an empty string and Calculate_P_AB skips its table search.
        /// CreatePipeInfoDataTable sets it to 0.
        /// </summary>
        private int pSelectedMaterialIndex = -1;
        private int pSelectedWeatherIndex = -1;
        /// <summary>
        /// NaN compares unequal to every number, so no exact SDR comparison in the lookups can
        /// match while this value is held.
        /// </summary>
        private double pSelectedSDR = double.NaN;

        private double pSelectedSTP = double.NaN;

        private string pHeader1 = string.Empty;
        private string pHeader2 = string.Empty;
        #endregion

        #region PreTest
        private DateTime pPT_RelaxePharseDateTime;

        private DateTime pPT_T_TestBegin;

        private double pPT_P_TestBegin;

        private DateTime pPT_T_HoldBegin;

        private double pPT_P_HoldBegin;

        private double pPT_P_Begin = 0.0;
        private DateTime pPT_T_Begin;

        private DateTime pPT_T_End;
        private double pPT_P_End;
        #endregion

        #region MainTest

        // Volume Taken
        private LineCourse pMT_LineCourse = LineCourse.LineRising;

        /// <summary>
        /// Set through MT_V_TakenAmount and compared against pMT_V_Allowed by the tightness result.
        /// </summary>
        private double pMT_V_TakenAmount = 0.0;

        // Time and Pressure at the end of cooling down
        private DateTime pMT_T_BK;
        private double pMT_P_BK = 0.0;

        // Time and Pressure after 30 min
        private DateTime pMT_T_EK;
        private double pMT_P_EK = 0.0;

        /// <summary>
        /// Starts as true, so the pressure sink result reads as passed until the flag is set
        /// otherwise.
        /// </summary>
        private bool pMT_IsPressureSink = true;

        /// <summary>
        /// Written only by Calculate_V_AB and exposed read-only through MT_V_Allowed; it stays 0.0
        /// until InitializeMainTest runs.
        /// </summary>
        private double pMT_V_Allowed = 0.0;

        // Pressure Sink after 90 min
        private double pMT_P_Sink = 0.0;
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// The three tables loaded from the package stay null until Initialize runs.
        /// FindWaterVolume and Calculate_P_AB read WaterVolume and PressureFallDowns without a null
        /// check, so Initialize must come first.
        /// </summary>
        public DataTable PressureDefinitions { get; private set; }

        public DataTable NormalTestSpecifications { get; private set; }

        public DataTable WaterVolume { get; private set; }

        public DataTable PressureFallDowns { get; private set; }

        public LineChart Chart { get; set; }

        public ulong? RecordID { get; set; }
        #endregion

        /// <summary>
        /// Leaves the tables and selection lists unset, so Initialize must run before any selection
        /// setter is used, because those setters dereference the lists. Subscribing the object's
        /// own handler here means every OnPropertyChanged call also reaches
        /// W400_2Test_PropertyChanged, even when no external listener is attached.
        /// </summary>
        public W400_2Test()
        {
            PressureDefinitions = null;
            NormalTestSpecifications = null;
            RecordID = null;
            Chart = null;

            // now we register our own PropertyChanged EventHandler
            PropertyChanged += new PropertyChangedEventHandler(W400_2Test_PropertyChanged);
        }

        #region INotifyPropertyChanged
        // here is our event
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { mPropertyChanged += value; }
            remove { mPropertyChanged -= value; }
        }

        // This method is called by the Set accessor of each property. 
        protected void OnPropertyChanged(String name)
        {
            // Skips raising when no handler is attached.
            if (mPropertyChanged != null)
            {
                mPropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Reads a public instance property by name through reflection, which runs that property's
        /// getter. GetProperty returns null for a name that is not a public property, so the
        /// GetValue call then fails.
        /// </summary>
        public static object GetPropValue(object src, string propName)
        {
            return src.GetType().GetProperty(propName).GetValue(src, null);
        }

        /// <summary>
        /// Runs for every notification this object raises and logs the value through GetPropValue.
        /// Because of that, each name passed to OnPropertyChanged must be a public property of this
        /// class. Computed properties such as PT_Result_Info are also evaluated here at
        /// notification time, so the language manager they read must already be available.
        /// </summary>
        private void W400_2Test_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            Debug.WriteLine(string.Format("PropertyChanged: {0} = {1}",
                e.PropertyName, GetPropValue(this, e.PropertyName)));

            // An SDR change recomputes the wall thickness of every pipe in the list. This loop
            // needs PipeInfoDataTable, so SelectedSDR must not be set before Initialize has built
            // it.
            if (string.Compare("SelectedSDR", e.PropertyName) == 0)
            {
                // SDR has changed
                //  => update Wallthicknesses
                foreach (PipeInfo i in PipeInfoDataTable)
                {
                    i.CalculateWallThickness(SelectedSDR);
                }
            }
        }
        #endregion

        

        #region Initialize
        /// <summary>
        /// Parse the CSV-Files of the package to read in all Pipe Information into Datatables
        /// </summary>
        /// <param name="path"></param>
        public void Initialize(string path)
        {
            // One parser instance is reused for all three parts. Each ToDataTable call follows the
            // Load of its own part, so each table is taken before the next part is loaded.
            CSVFile csvFile = new CSVFile();

            // The package is opened read-only and disposed at the end of the block. A missing file
            // makes Package.Open throw before any table is assigned.
            using (Package pkgIn = Package.Open(path, FileMode.Open, FileAccess.Read))
            {
                PackagePartCollection parts = pkgIn.GetParts();
                // The part listing is only written to debug output.
                foreach (PackagePart part in parts)
                {
                    Debug.WriteLine(string.Format("{0}", part.Uri));
                }

                Uri uri = new Uri("/Druckdefinitionen.csv", UriKind.Relative);
                // GetPart throws if the package has no part at this URI, so all three CSV parts
                // must be present for Initialize to complete.
                PackagePart p = pkgIn.GetPart(uri);
                using (StreamReader sr = new StreamReader(p.GetStream(FileMode.Open, FileAccess.Read)))
                {
                    csvFile.Load(sr.ReadToEnd());
                    sr.Close();
                }

                // Column names and types are fixed here, and later code addresses the table
                // columns by these names. This table is read with a first argument of 0, the other
                // two with 3.
                PressureDefinitions
                    = csvFile.ToDataTable(0, int.MaxValue,
                            new string[] { "Definition", "BeschreibungDE", "BeschreibungEN" },
                            new Type[] { typeof(string), typeof(string), typeof(string) });

                uri = new Uri("/WasserVolumen.csv", UriKind.Relative);
                p = pkgIn.GetPart(uri);
                using (StreamReader sr = new StreamReader(p.GetStream(FileMode.Open, FileAccess.Read)))
                {
                    csvFile.Load(sr.ReadToEnd());
                    sr.Close();
                }

                // Column 0 holds the outside diameter that FindWaterVolume matches against. The
                // remaining nullable columns hold one per-metre value for each material and SDR
                // pair, read by FindVolumePerMeter.
                WaterVolume
                    = csvFile.ToDataTable(3, int.MaxValue,
                            new string[] { "OD", "PE_80_SDR_11", "PE_80_SDR_7_4", "PE_100_SDR_17", "PE_100_SDR_11", "PE_Xa_SDR_11", "PE_Xa_SDR_7_4", "PVC_U_SDR_21", "PVC_U_SDR_13_6" },
                            new Type[] { typeof(double), typeof(double?), typeof(double?), typeof(double?), typeof(double?), typeof(double?), typeof(double?), typeof(double?), typeof(double?) });

                uri = new Uri("/Kontraktion.csv", UriKind.Relative);
                p = pkgIn.GetPart(uri);
                using (StreamReader sr = new StreamReader(p.GetStream(FileMode.Open, FileAccess.Read)))
                {
                    csvFile.Load(sr.ReadToEnd());
                    sr.Close();
                }

                // Each row gives a P_ab value for one Material and SDR pair. Calculate_P_AB takes
                // the first row whose Material and SDR match the current selection.
                PressureFallDowns
                    = csvFile.ToDataTable(3, int.MaxValue,
                            new string[] { "Material", "EModule", "SDR", "P_ab" },
                            new Type[] { typeof(string), typeof(double), typeof(double), typeof(double) });
            }

            // The selection lists are built only after all three tables have loaded, so an
            // exception during loading leaves them null.
            CreatePipeInfoDataTable();
        }
        #endregion

        /// <summary>
        /// Builds the collections the view binds to and sets the initial selections by writing
        /// backing fields directly, which raises no PropertyChanged for them. The CollectionChanged
        /// subscription is made before any pipe is added, so every later added PipeInfo gets its
        /// Diameter handler.
        /// </summary>
        private void CreatePipeInfoDataTable()
        {
            PipeInfoDataTable = new ObservableCollection<PipeInfo>();
            PipeInfoDataTable.CollectionChanged += PipeInfoDataTable_CollectionChanged;

            // create a list of weather information
            WeatherItems = new ObservableCollection<Weather>();

            // The order of these entries fixes the indices used by SelectedWeatherIndex: 0 None, 1
            // Sunny, 2 Cloudy, 3 Rain.
            Weather w;
            w = Weather.None;
            WeatherItems.Add(w);
            w = Weather.Sunny;
            WeatherItems.Add(w);
            w = Weather.Cloudy;
            WeatherItems.Add(w);
            w = Weather.Rain;
            WeatherItems.Add(w);

            // select on entry
            pSelectedWeatherIndex = 0;

            // create list of possible OD (Outside Diameters)
            DiameterItems = new ObservableCollection<double?>();
            // These diameters are offered for selection. FindWaterVolume matches a pipe diameter
            // against WaterVolume column 0 by exact equality, so a diameter missing from the CSV
            // yields no volume for that pipe.
            DiameterItems.Add(32.0);
            DiameterItems.Add(40.0);
            DiameterItems.Add(50.0);
            DiameterItems.Add(63.0);
            DiameterItems.Add(75.0);
            DiameterItems.Add(90.0);
            DiameterItems.Add(110.0);
            DiameterItems.Add(125.0);
            DiameterItems.Add(140.0);
            DiameterItems.Add(160.0);
            DiameterItems.Add(180.0);
            DiameterItems.Add(200.0);
            DiameterItems.Add(225.0);
            DiameterItems.Add(280.0);
            DiameterItems.Add(315.0);
            DiameterItems.Add(355.0);
            DiameterItems.Add(400.0);

            // create a list of material types
            MaterialItems = new ObservableCollection<string>();
            // Indices 0 to 3 follow the order of these additions, and SDRCollections below is
            // keyed through MaterialItems[0] to MaterialItems[3] in the same order.
            MaterialItems.Add(Material_PE80);
            MaterialItems.Add(Material_PE100);
            MaterialItems.Add(Material_PEXa);
            MaterialItems.Add(Material_PVCU);

            // select on entry
            pSelectedMaterialIndex = 0;

            // create List of possible STP
            STPItems = new ObservableCollection<double>();
            // Only 15 and 21 are offered in the list; the SelectedSTP setter itself accepts any
            // value.
            STPItems.Add(15.0);
            STPItems.Add(21.0);

            // Default: 15 bar
            pSelectedSTP = 15.0;

            // Each material key maps to its own list of two SDR values. SDRItems returns the list
            // for the selected material, so changing the material swaps the SDR values on offer.
            SDRCollections = new Dictionary<string, ObservableCollection<double>>();

            ObservableCollection<double> l;
            l = new ObservableCollection<double>();
            l.Add(7.4);
            l.Add(11.0);
            SDRCollections.Add(MaterialItems[0], l);

            l = new ObservableCollection<double>();
            l.Add(11.0);
            l.Add(17.0);
            SDRCollections.Add(MaterialItems[1], l);

            l = new ObservableCollection<double>();
            l.Add(7.4);
            l.Add(11.0);
            SDRCollections.Add(MaterialItems[2], l);

            l = new ObservableCollection<double>();
            l.Add(13.6);
            l.Add(21.0);
            SDRCollections.Add(MaterialItems[3], l);

            pSelectedSDR = 7.3;
        }

        /// <summary>
        /// A non-null URI is loaded into a BitmapImage between BeginInit and EndInit and assigned
        /// through LogoImage, so LogoImage notifies before LogoUri does. Setting null clears the
        /// image instead.
        /// </summary>
        public Uri LogoUri
        {
            get { return pLogoUri; }
            set
            {
                pLogoUri = value;
                if (value == null)
                {
                    LogoImage = null;
                }
                else
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    bi.UriSource = pLogoUri;
                    bi.EndInit();
                    // Set the image source.
                    LogoImage = bi;
                }
                OnPropertyChanged("LogoUri");
            }
        }

        public BitmapImage LogoImage
        {
            get { return pLogoImage; }
            set
            {
                pLogoImage = value;
                OnPropertyChanged("LogoImage");
            }
        }

        public double LogoWidth
        {
            get { return pLogoWidth; }
            set
            {
                pLogoWidth = value;
                OnPropertyChanged("LogoWidth");
            }
        }

        public double LogoHeight
        {
            get { return pLogoHeight; }
            set
            {
                pLogoHeight = value;
                OnPropertyChanged("LogoHeight");
            }
        }

        /// <summary>
        /// Date and Time of the test
        /// </summary>
        public DateTime TestDateTime
        {
            get { return pTestDateTime; }
            set
            {
                pTestDateTime = value;
                OnPropertyChanged("TestDateTime");
            }
        }

        /// <summary>
        /// Postcode and City of the Test
        /// </summary>
        public string TestLocation
        {
            get { return pTestLocation; }
            set
            {
                pTestLocation = value;
                OnPropertyChanged("TestLocation");
            }
        }

        /// <summary>
        /// Street of the test
        /// </summary>
        public string Street
        {
            get { return pStreet; }
            set
            {
                pStreet = value;
                OnPropertyChanged("Street");
            }
        }

        /// <summary>
        /// Company
        /// </summary>
        public string Company
        {
            get { return pCompany; }
            set
            {
                pCompany = value;
                OnPropertyChanged("Company");
            }
        }

        /// <summary>
        /// Executer of the Test
        /// </summary>
        public string Executer
        {
            get { return pExecuter; }
            set
            {
                pExecuter = value;
                OnPropertyChanged("Executer");
            }
        }

        /// <summary>
        /// Temperature of the pipe in °C
        /// </summary>
        public double Temperature
        {
            get { return pTemperature; }
            set
            {
                pTemperature = value;
                OnPropertyChanged("Temperature");
            }
        }

        /// <summary>
        /// Pressture Level used for the test
        /// Index of PressureItems
        /// </summary>
        public int PressureLevel
        {
            get { return pPressureLevel; }
            set
            {
                pPressureLevel = value;
                OnPropertyChanged("PressureLevel");
            }
        }

        public ObservableCollection<PipeInfo> PipeInfoDataTable { get; private set; }

        public ObservableCollection<Weather> WeatherItems { get; private set; }

        /// <summary>
        /// Returns Weather.None for any index outside the list. The index &lt; 0 test
        /// short-circuits first, so the initial -1 also works before WeatherItems exists.
        /// </summary>
        public Weather SelectedWeather
        {
            get
            {
                if ((SelectedWeatherIndex < 0) || (SelectedWeatherIndex >= WeatherItems.Count))
                {
                    return Weather.None;
                }
                return WeatherItems[SelectedWeatherIndex];
            }
        }

        /// <summary>
        /// Only values at or above the list size are rejected. A negative index is stored as given,
        /// and SelectedWeather then reports Weather.None.
        /// </summary>
        public int SelectedWeatherIndex
        {
            get { return pSelectedWeatherIndex; }
            set
            {
                if (value >= WeatherItems.Count)
                    throw new ArgumentOutOfRangeException("SelectedWeatherIndex", value, "Der Wert liegt außerhalb des gültigen Wertebereichs.");

                pSelectedWeatherIndex = value;
                OnPropertyChanged("SelectedWeatherIndex");
            }
        }


        /// <summary>
        /// Outside Diameters
        /// </summary>
        public ObservableCollection<double?> DiameterItems { get; private set; }

        /// <summary>
        /// Preasure to end the test
        /// </summary>
        public ObservableCollection<double> STPItems { get; private set; }
        /// <summary>
        /// Logs the old and new value before storing; the value is not checked against STPItems.
        /// </summary>
        public double SelectedSTP
        {
            get { return pSelectedSTP; }
            set
            {
                Debug.WriteLine(string.Format("STP geändert von {0} nach {1}", pSelectedSTP, value));
                pSelectedSTP = value;
                OnPropertyChanged("SelectedSTP");
            }
        }

        /// <summary>
        /// Keyed by material name; CreatePipeInfoDataTable adds one entry per material.
        /// </summary>
        protected Dictionary<string, ObservableCollection<double>> SDRCollections { get; private set; }

        /// <summary>
        /// I/O Diameter Ratio of the pipe under test 
        /// </summary>
        public ObservableCollection<double> SDRItems
        {
            // Returns null while no material is selected. Otherwise it looks up the list by the
            // selected material's name, which CreatePipeInfoDataTable added as a key for each of
            // the four materials.
            get
            {
                if (SelectedMaterialIndex == -1)
                    return null;
                return SDRCollections[MaterialItems[SelectedMaterialIndex]];
            }
        }

        /// <summary>
        /// Every set raises SelectedSDR, even one to the same value, and that makes
        /// W400_2Test_PropertyChanged recompute every pipe's wall thickness.
        /// </summary>
        public double SelectedSDR
        {
            get { return pSelectedSDR; }
            set
            {
                Debug.WriteLine(string.Format("SDR geändert von {0} nach {1}", pSelectedSDR, value));
                pSelectedSDR = value;
                OnPropertyChanged("SelectedSDR");
            }
        }

        /// <summary>
        /// Possible materials for the pipe under test
        /// </summary>
        public ObservableCollection<string> MaterialItems { get; private set; }

        /// <summary>
        /// Rejects indices outside the list and raises nothing when the value is unchanged.
        /// SDRItems is raised before SelectedMaterialIndex so that bound SDR lists refresh for the
        /// new material; SelectedSDR keeps its current value.
        /// </summary>
        public int SelectedMaterialIndex
        {
            get { return pSelectedMaterialIndex; }
            set
            {
                if ((value < 0) || (value >= MaterialItems.Count))
                    throw new ArgumentOutOfRangeException("SelectedMaterialIndex", value, "Der Wert liegt außerhalb des gültigen Wertebereichs.");

                if (value != pSelectedMaterialIndex)
                {
                    pSelectedMaterialIndex = value;
                    OnPropertyChanged("SDRItems");
                    OnPropertyChanged("SelectedMaterialIndex");
                }
            }
        }

        /// <summary>
        /// The index &lt; 0 test short-circuits before MaterialItems is touched. The resulting
        /// empty string matches no material branch in FindVolumePerMeter.
        /// </summary>
        public string SelectedMaterial
        {
            get
            {
                if ((SelectedMaterialIndex < 0) || (SelectedMaterialIndex >= MaterialItems.Count))
                {
                    return string.Empty;
                }
                return MaterialItems[SelectedMaterialIndex];
            }
        }

        /// <summary>
        /// Recomputes each pipe's wall thickness from the current SDR, as the SelectedSDR
        /// notification does, but without changing the SDR.
        /// </summary>
        public void PipeInfoRecalcWallThickness()
        {
            foreach (PipeInfo i in PipeInfoDataTable)
            {
                i.CalculateWallThickness(SelectedSDR);
            }
        }

        /// <summary>
        /// Heading to explain, which pipes are tested
        /// </summary>
        public string Header1
        {
            get { return pHeader1; }
            set { pHeader1 = value; OnPropertyChanged("Header1"); }
        }

        /// <summary>
        /// Headings (Diameters, Wallthickness)  of the pipes under test
        /// </summary>
        public string Header2
        {
            get { return pHeader2; }
            set { pHeader2 = value; OnPropertyChanged("Header2"); }
        }

        /// <summary>
        /// Joins the pipe diameters with " | ", each with one decimal in the current culture, then
        /// appends " mm". Example: pipes of 110 and 160 give "110.0 | 160.0 mm", and an empty list
        /// gives " mm". A null diameter formats as empty text, and because a separator is added
        /// only when the builder is non-empty, a leading null diameter adds no separator.
        /// </summary>
        public string SelectedDiameters
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (PipeInfo i in PipeInfoDataTable)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(" | ");
                    }
                    sb.AppendFormat("{0:f1}", i.Diameter);
                }
                sb.Append(" mm");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Same layout as SelectedDiameters, built from each pipe's WallThickness.
        /// </summary>
        public string SelectedWallThickness
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (PipeInfo i in PipeInfoDataTable)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(" | ");
                    }
                    sb.AppendFormat("{0:f1}", i.WallThickness);
                }
                sb.Append(" mm");
                return sb.ToString();
            }
        }

        public DateTime PT_RelaxePharseDateTime
        {
            get { return this.pPT_RelaxePharseDateTime; }
            set { pPT_RelaxePharseDateTime = value; OnPropertyChanged("PT_RelaxePharseDateTime"); }
        }

        public DateTime PT_T_TestBegin
        {
            get { return this.pPT_T_TestBegin; }
            set { pPT_T_TestBegin = value; OnPropertyChanged("PT_T_TestBegin"); }
        }

        public double PT_P_TestBegin
        {
            get { return this.pPT_P_TestBegin; }
            set { pPT_P_TestBegin = value; OnPropertyChanged("PT_P_TestBegin"); }
        }

        public DateTime PT_T_HoldBegin
        {
            get { return this.pPT_T_HoldBegin; }
            set { pPT_T_HoldBegin = value; OnPropertyChanged("PT_T_HoldBegin"); }
        }

        /// <summary>
        /// The hold pressure drives PT_Result_P_Test, so this setter also raises that value and the
        /// two result properties that compare against it. The object's own handler evaluates each
        /// of these names as it is raised.
        /// </summary>
        public double PT_P_HoldBegin
        {
            get { return this.pPT_P_HoldBegin; }
            set
            {
                this.pPT_P_HoldBegin = value;
                OnPropertyChanged("PT_P_HoldBegin");
                OnPropertyChanged("PT_Result_P_Test");
                OnPropertyChanged("PT_Result_Info");
                OnPropertyChanged("PT_Result_InfoColor");
            }
        }

        public DateTime PT_T_Begin
        {
            get { return this.pPT_T_Begin; }
            set { pPT_T_Begin = value; OnPropertyChanged("PT_T_Begin"); }
        }

        /// <summary>
        /// The begin and end pressures both feed PT_Result_P_BeginEnd, so each of their setters
        /// raises it together with the result text and colour.
        /// </summary>
        public double PT_P_Begin
        {
            get { return this.pPT_P_Begin; }
            set
            {
                this.pPT_P_Begin = value;
                OnPropertyChanged("PT_P_Begin");
                OnPropertyChanged("PT_Result_P_BeginEnd");
                OnPropertyChanged("PT_Result_Info");
                OnPropertyChanged("PT_Result_InfoColor");
            }
        }

        public DateTime PT_T_End
        {
            get { return this.pPT_T_End; }
            set { pPT_T_End = value; OnPropertyChanged("PT_T_End"); }
        }

        public double PT_P_End
        {
            get { return this.pPT_P_End; }
            set
            {
                this.pPT_P_End = value;
                OnPropertyChanged("PT_P_End");
                OnPropertyChanged("PT_Result_P_BeginEnd");
                OnPropertyChanged("PT_Result_Info");
                OnPropertyChanged("PT_Result_InfoColor");
            }
        }

        /// <summary>
        /// Pressure drop from PT_P_Begin to PT_P_End, positive when the pressure fell. Example:
        /// begin 10.0 and end 8.5 give 1.5.
        /// </summary>
        public double PT_Result_P_BeginEnd
        {
            get { return PT_P_Begin - PT_P_End; }
        }

        /// <summary>
        /// The permitted drop is 20 % of the hold-begin pressure; a hold pressure of 10.0 gives
        /// 2.0.
        /// </summary>
        public double PT_Result_P_Test
        {
            get { return PT_P_HoldBegin * 0.2; }
        }

        /// <summary>
        /// Passes only when the drop is strictly below the permitted value. With a hold pressure of
        /// 10.0 (limit 2.0), a drop of 1.5 passes and a drop of exactly 2.0 fails. Both texts are
        /// looked up by key in the language manager.
        /// </summary>
        public string PT_Result_Info
        {
            get
            {
                if (PT_Result_P_BeginEnd < PT_Result_P_Test)
                {
                    return MainWindow.MainLanguageManager["Header_W400_PreTestResult_Success"];
                }
                else
                {
                    return MainWindow.MainLanguageManager["Header_W400_PreTestResult_Error"];
                }
            }
        }

        /// <summary>
        /// Uses the same strict comparison as PT_Result_Info, so text and colour agree for the same
        /// inputs.
        /// </summary>
        public Brush PT_Result_InfoColor
        {
            get
            {
                if (PT_Result_P_BeginEnd < PT_Result_P_Test)
                {
                    return Brushes.DarkGreen;
                }
                else
                {
                    return Brushes.Red;
                }
            }
        }

        #region Pretest PrintStuff
        /// <summary>
        /// The report strings below fill language-manager templates with the stored pre-test times
        /// and pressures; each template decides how its arguments are formatted.
        /// </summary>
        public string PT_RelaxePharseBeginInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_PT_RelaxePharseBegin"], pPT_RelaxePharseDateTime); }
        }
        public string PT_TestPressureBeginInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_PT_TestPressureBegin"], pPT_T_TestBegin); }
        }
        public string PT_HoldBeginInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_PT_HoldTestPressureBegin"], pPT_T_HoldBegin, pPT_P_HoldBegin); }
        }
        public string PT_CalmBeginInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_PT_CalmBegin"], pPT_T_Begin, pPT_P_Begin); }
        }
        public string PT_CalmEndInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_PT_CalmEnd"], pPT_T_End, pPT_P_End); }
        }
        public string PT_ResultFormelInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_PT_Formel"], this.PT_Result_P_BeginEnd, this.PT_Result_P_Test); }
        }
        #endregion

        public double MT_V_TakenAmount
        {
            get { return this.pMT_V_TakenAmount; }
            set
            {
                pMT_V_TakenAmount = value;
                OnPropertyChanged("MT_V_TakenAmount");
            }
        }

        public LineCourse MT_LineCourse
        {
            get
            {
                return this.pMT_LineCourse;
            }
            set
            {
                pMT_LineCourse = value;
                OnPropertyChanged("MT_LineCourse");
            }
        }

        /// <summary>
        /// Read-only. The value comes from Calculate_V_AB through InitializeMainTest and is not
        /// recomputed when the material, SDR or pipes change afterwards.
        /// </summary>
        public double MT_V_Allowed
        {
            get { return this.pMT_V_Allowed; }
        }

        /// <summary>
        /// Read-only. Calculate_P_AB sets it to the table's P_ab for the selection, or to 0.0 when
        /// no row matches.
        /// </summary>
        public double MT_P_Sink
        {
            get { return this.pMT_P_Sink; }
        }

        public DateTime MT_T_BK
        {
            get { return this.pMT_T_BK; }
            set { pMT_T_BK = value; OnPropertyChanged("MT_T_BK"); }
        }

        public double MT_P_BK
        {
            get
            {
                return this.pMT_P_BK;
            }
            set
            {
                pMT_P_BK = value;
                OnPropertyChanged("MT_P_BK");
            }
        }

        public DateTime MT_T_EK
        {
            get { return this.pMT_T_EK; }
            set { pMT_T_EK = value; OnPropertyChanged("MT_T_EK"); }
        }

        public double MT_P_EK
        {
            get
            {
                return this.pMT_P_EK;
            }
            set
            {
                pMT_P_EK = value;
                OnPropertyChanged("MT_P_EK");
            }
        }

        /// <summary>
        /// Pass: PressureSink = true
        /// </summary>
        public bool MT_IsPressureSink
        {
            get { return this.pMT_IsPressureSink; }
            set { pMT_IsPressureSink = value; OnPropertyChanged("MT_IsPressureSink"); }
        }

        #region Hauptest PrintStuff
        /// <summary>
        /// Passes while the pressure sink flag is set. The tightness result below passes while the
        /// taken volume does not exceed the allowed volume; equal values pass.
        /// </summary>
        public string MT_Result_PressureSink_Info
        {
            get
            {
                // Reads the backing flag directly, so the result follows the last value set
                // through MT_IsPressureSink.
                if (pMT_IsPressureSink)
                {
                    return MainWindow.MainLanguageManager["Header_W400_MTR_PressureSink_Success"];
                }
                else
                {
                    return MainWindow.MainLanguageManager["Header_W400_MTR_PressureSink_Error"];
                }
            }
        }

        public Brush MT_Result_PressureSink_InfoColor
        {
            get
            {
                if (pMT_IsPressureSink)
                {
                    return Brushes.DarkGreen;
                }
                else
                {
                    return Brushes.Red;
                }
            }
        }

        /// <summary>
        /// Compares against the allowed volume from the last InitializeMainTest run. Before any run
        /// the allowed volume is 0.0, so any positive taken amount fails. Example: with 90 allowed,
        /// a taken amount of 90.1 fails.
        /// </summary>
        public string MT_Result_Tightness_Info
        {
            get
            {
                if (pMT_V_TakenAmount <= pMT_V_Allowed)
                {
                    return MainWindow.MainLanguageManager["Header_W400_MTR_Tightness_Success"];
                }
                else
                {
                    return MainWindow.MainLanguageManager["Header_W400_MTR_Tightness_Error"];
                }
            }
        }

        public Brush MT_Result_Tightness_InfoColor
        {
            get
            {
                if (pMT_V_TakenAmount <= pMT_V_Allowed)
                {
                    return Brushes.DarkGreen;
                }
                else
                {
                    return Brushes.Red;
                }
            }
        }

        /// <summary>
        /// The PSink and V_Allowed report strings show values computed by InitializeMainTest, so
        /// that method must run before the report is produced.
        /// </summary>
        public string PT_MT_Result_PSinkInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_MT_PSink"], MT_P_Sink); }
        }

        public string PT_MT_Result_TakenAmountInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_MT_TakenAmount"], MT_V_TakenAmount); }
        }
        public string PT_MT_Result_V_AllowedInfo
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_MT_MaxVolume"], MT_V_Allowed); }
        }
        public string PT_MT_Result_ContractionInfo
        {
            // Passes fixed text as the only template argument instead of a stored value.
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_MT_ContractionInfo"], "30 min"); }
        }
        public string PT_MT_Result_PBK_Info
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_MT_PBK_Info"], MT_P_BK, MT_T_BK); }
        }
        public string PT_MT_Result_PEK_Info
        {
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_MT_PEK_Info"], MT_P_EK, MT_T_EK); }
        }
        public string PT_MT_Result_PSink_Contraction_Info
        {
            // Passes two fixed numbers to the template instead of stored test values.
            get { return string.Format(MainWindow.MainLanguageManager["Report_W400_MT_PSinkContraction_Info"], 90.0, 0.25); }
        }
        #endregion

        public static readonly string[] ColumnNames_PressureDefinitions = new string[] { "Definition", "DescriptionDE", "DescriptionEN" };
        #region Private Methods
        /// <summary>
        /// Linear scan that returns the first WaterVolume row whose column 0 exactly equals the
        /// diameter, or null when none does.
        /// </summary>
        private DataRow FindWaterVolume(double diameter)
        {
            foreach (DataRow row in WaterVolume.Rows)
            {
                if ((double)row[0] == diameter)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the WaterVolume column for the material (compared ignoring case) and one of its
        /// two SDR values (compared by exact double equality). It returns the cell only when it
        /// holds a double, so a DBNull cell, an unknown material or SDR, or a diameter not in the
        /// table all give null. Example: PE 100, SDR 11.0 and diameter 110.0 read PE_100_SDR_11
        /// from the 110 row.
        /// </summary>
        private double? FindVolumePerMeter(string material, double sdr, double diameter)
        {
            DataRow row = FindWaterVolume(diameter);
            if (row == null)
            {
                return null;
            }

            if (string.Compare(material, Material_PE80, true) == 0)
            {
                if (sdr == 7.4) // Spezifikation 7,4
                {
                    if (row["PE_80_SDR_7_4"] is double)
                    {
                        return (double)row["PE_80_SDR_7_4"];
                    }
                }
                else if (sdr == 11.0) // Spezifikation 11
                {
                    if (row["PE_80_SDR_11"] is double)
                    {
                        return (double)row["PE_80_SDR_11"];
                    }
                }
            }
            else if (string.Compare(material, Material_PE100, true) == 0)
            {
                if (sdr == 17.0) // Spezifikation 17
                {
                    if (row["PE_100_SDR_17"] is double)
                    {
                        return (double)row["PE_100_SDR_17"];
                    }
                }
                else if (sdr == 11.0) // Spezifikation 11
                {
                    if (row["PE_100_SDR_11"] is double)
                    {
                        return (double)row["PE_100_SDR_11"];
                    }
                }
            }
            else if (string.Compare(material, Material_PEXa, true) == 0)
            {
                if (sdr == 11.0) // Spezifikation 11
                {
                    if (row["PE_Xa_SDR_11"] is double)
                    {
                        return (double)row["PE_Xa_SDR_11"];
                    }
                }
                else if (sdr == 7.4) // Spezifikation 7,4
                {
                    if (row["PE_Xa_SDR_7_4"] is double)
                    {
                        return (double)row["PE_Xa_SDR_7_4"];
                    }
                }
            }
            else if (string.Compare(material, Material_PVCU, true) == 0)
            {
                if (sdr == 21.0) // Spezifikation 21
                {
                    if (row["PVC_U_SDR_21"] is double)
                    {
                        return (double)row["PVC_U_SDR_21"];
                    }
                }
                else if (sdr == 13.6) // Spezifikation 13,6
                {
                    if (row["PVC_U_SDR_13_6"] is double)
                    {
                        return (double)row["PVC_U_SDR_13_6"];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sums the per-metre value times the lay length over the pipes that have both a diameter
        /// and a lay length and a table entry; other pipes add nothing. Example: pipes with 0.5
        /// over 100 m and 0.8 over 50 m give 50 + 40 = 90. An empty list yields 0.0. The sum is
        /// stored and MT_V_Allowed is raised.
        /// </summary>
        private void Calculate_V_AB()
        {
            double v_ab = 0.0;
            foreach (PipeInfo i in PipeInfoDataTable)
            {
                if ((i.Diameter != null) && (i.Laylength != null))
                {
                    double? vol_perm = FindVolumePerMeter(SelectedMaterial, SelectedSDR, (double)i.Diameter);
                    if (vol_perm != null)
                    {
                        Debug.WriteLine(string.Format("{0} {1} D={2}: {3}ml", SelectedMaterial, SelectedSDR, i.Diameter.Value, vol_perm.Value));
                        v_ab += (double)vol_perm * (double)i.Laylength;
                    }
                }
            }

            pMT_V_Allowed = v_ab;
            OnPropertyChanged("MT_V_Allowed");
        }

        /// <summary>
        /// Takes P_ab from the first PressureFallDowns row whose Material equals SelectedMaterial
        /// (case-sensitive) and whose SDR equals SelectedSDR exactly. With no material selected or
        /// no matching row, the sink is set to 0.0. Either way MT_P_Sink is raised.
        /// </summary>
        private void Calculate_P_AB()
        {
            double? v_ab = null;
            if (SelectedMaterialIndex >= 0)
            {
                foreach (DataRow row in PressureFallDowns.Rows)
                {
                    if ((string.Compare((string)row["Material"], SelectedMaterial) == 0) &&
                        ((double)row["SDR"] == SelectedSDR))
                    {
                        v_ab = (double)row["P_ab"];
                        break;
                    }
                }
            }

            if (v_ab != null)
            {
                pMT_P_Sink = (double)v_ab;
            }
            else
            {
                pMT_P_Sink = 0.0;
            }
            OnPropertyChanged("MT_P_Sink");
        }

        /// <summary>
        /// Computes the allowed volume and the pressure sink from the current material, SDR and
        /// pipe list. The two steps are independent of each other, and neither one re-runs by
        /// itself when these inputs change later.
        /// </summary>
        public void InitializeMainTest()
        {
            Calculate_V_AB();
            Calculate_P_AB();
        }
        #endregion

        #region Datatable Methods
        /// <summary>
        /// Attached to each pipe added to the list. A Diameter change recomputes only that pipe's
        /// wall thickness, using the current SDR.
        /// </summary>
        private void PipeInfo_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            Debug.WriteLine(string.Format("PropertyChanged: {0}", e.PropertyName));

            if (string.Compare("Diameter", e.PropertyName) == 0)
            {
                // Diameter has changed
                //  => update Wallthicknesses
                PipeInfo pi = (PipeInfo)sender;
                pi.CalculateWallThickness(SelectedSDR);
            }
        }

        /// <summary>
        /// Keeps pipe subscriptions in step with the list: added pipes get PipeInfo_PropertyChanged
        /// and removed pipes lose it. Other actions, such as Replace or Reset, change no
        /// subscriptions. Any exception inside this handler is caught and not passed on to the code
        /// that changed the collection.
        /// </summary>
        private void PipeInfoDataTable_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                Debug.WriteLine(string.Format("PipeInfoDataTable_CollectionChanged: {0}", e.Action));

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (Object i in e.NewItems)
                        {
                            PipeInfo pi = (PipeInfo)i;
                            pi.PropertyChanged += PipeInfo_PropertyChanged;
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (Object i in e.OldItems)
                        {
                            PipeInfo pi = (PipeInfo)i;
                            pi.PropertyChanged -= PipeInfo_PropertyChanged;
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
