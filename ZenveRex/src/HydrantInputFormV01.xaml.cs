/*
 * Runs a WPF dialog that collects the data for one hydrant record and edits the hydrant report's
 * logo, footer and company settings. Text and date fields are dependency properties, each
 * registered with a default. Each choice field turns a group of radio buttons into one coded
 * number, and each checkbox group becomes a bit mask; both can also be set, which updates the
 * controls. On Loaded the logo, its size, the footer lines and the company come from
 * ProgramOptions.Settings, and the OK button writes those same values back and closes the dialog.
 * The caller must assign ProgramOptions before the window loads and before OK is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for HydrantInputFormV01.xaml
    /// </summary>
    public partial class HydrantInputFormV01 : Window
    {
        /// <summary>
        /// The choice properties below read and write named controls directly, so they only work
        /// once this constructor has created those controls.
        /// </summary>
        public HydrantInputFormV01()
        {
            // Creates the named radio buttons, checkboxes, numeric boxes and the Image_W400_Logo
            // control from the XAML; every property that touches a control depends on this call.
            InitializeComponent();
        }
        
        #region Construction and Destruction

        /// <summary>
        /// Fills the settings part of the form from ProgramOptions.Settings when the window is
        /// shown. The logo path saved for the hydrant report is tried first. The general default
        /// logo is used only when that path is null or empty. Any exception stops the remaining
        /// steps and is only logged, so one bad path also leaves the footer and company fields
        /// unfilled.
        /// </summary>
        private void Window_Loaded(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try { 
                
                // Set in each branch that assigns a logo path.
                bool loadFromW400Logo = false;

                // Wenden w400Info als hoechste Prioriaet einen eigenen Logo
                if (string.IsNullOrEmpty(this.ProgramOptions.Settings.HydrantReport.LogoPath)) {
                    // Going through the LogoUri setter also sets LogoImage to null, so no earlier
                    // image remains.
                    LogoUri = null;
                } else {
                    // Die Eigenschaft LogoUri erzeugt die Eigenschaft LogoImage
                    loadFromW400Logo = true;
                    // The saved path must be absolute. A relative or malformed path makes the Uri
                    // constructor throw, and the catch below then skips every later step.
                    LogoUri = new Uri(this.ProgramOptions.Settings.HydrantReport.LogoPath, UriKind.Absolute);
                }

                // The report's own sizes are always loaded into the numeric boxes, even when no
                // report logo path exists. The fallback below may replace them.
                LogoWidth  = this.ProgramOptions.Settings.HydrantReport.LogoSize.Width;
                LogoHeight = this.ProgramOptions.Settings.HydrantReport.LogoSize.Height;


                // Keinen eigenen LOGO => Logo aus den default Werten versuchen
                if (!loadFromW400Logo) {
                    // Reached only when the report has no logo of its own. If the default path is
                    // also empty, LogoUri stays null and no image is shown.
                    if (!string.IsNullOrEmpty(this.ProgramOptions.Settings.DefaultLogoPath)) {
                        // Es ist ein Logo angegeben, versuche das Image zu laden.
                        loadFromW400Logo = true;
                        LogoUri = new Uri(this.ProgramOptions.Settings.DefaultLogoPath, UriKind.Absolute);

                        // The default logo brings its own size, which overwrites the report sizes
                        // set above. Example: report size 100x50 and default size 80x40 with no
                        // report path gives 80x40 in the boxes.
                        LogoWidth = this.ProgramOptions.Settings.DefaultlogoSize.Width;
                        LogoHeight = this.ProgramOptions.Settings.DefaultlogoSize.Height;
                    }

                }

                // The footer lines and the company are copied unchanged. Button_OK_Click writes
                // the same three settings back.
                FooterInfo1 = this.ProgramOptions.Settings.HydrantReport.Info1;
                FooterInfo2 = this.ProgramOptions.Settings.HydrantReport.Info2;

                CompanyName = this.ProgramOptions.Settings.HydrantReport.Company;

                // LogoImage is a plain property with no change notification, so the Image control
                // only shows the logo once its Source is assigned here.
                Image_W400_Logo.Source = LogoImage;
                


            } catch (Exception ex) {
                // Errors are logged under this method's name and not shown as a dialog. The window
                // stays open with whatever was filled before the failure.
                SK.UserMessage.UserMessages.ErrorLog("HydrantInputFormV01.Window_Loaded", ex.Message, ex);
            }
        }

        #endregion //Construction and Destruction
        #region Properties

        /// <summary>
        /// Plain property, not a dependency property. Window_Loaded and Button_OK_Click both
        /// dereference it, so a missing assignment surfaces as an exception caught in those
        /// handlers.
        /// </summary>
        public ProgramOptions ProgramOptions { get { return pProgramOptions; } set { pProgramOptions = value; } }
        private ProgramOptions pProgramOptions;

        public string TheDistrict { 
            get {
                return (string)GetValue(TheDistrictProperty);
            }
            set {
                SetValue(TheDistrictProperty, value);
            }
        }
        /// <summary>
        /// Registered with string.Empty as default, so the getter returns an empty string rather
        /// than null until a value is set. The other text properties in this class follow the same
        /// pattern.
        /// </summary>
        public static readonly DependencyProperty TheDistrictProperty = DependencyProperty.Register("TheDistrict", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        public string Street {
            get {
                return (string)GetValue(StreetProperty);
            }
            set {
                SetValue(StreetProperty, value);
            }
        }
        public static readonly DependencyProperty StreetProperty = DependencyProperty.Register("Street", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        public string CustomerHint {
            get {
                return (string)GetValue(CustomerHintProperty);
            }
            set {
                SetValue(CustomerHintProperty, value);
            }
        }
        public static readonly DependencyProperty CustomerHintProperty = DependencyProperty.Register("CustomerHint", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        public string ValvesNo {
            get {
                return (string)GetValue(ValvesNoProperty);
            }
            set {
                SetValue(ValvesNoProperty, value);
            }
        }
        public static readonly DependencyProperty ValvesNoProperty = DependencyProperty.Register("ValvesNo", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));



        /// <summary>
        /// 1 = underfloor
        /// 2 = above floor
        /// 0 = unknown
        /// </summary>
        public short PlumbingFixtures {
            get {
                // The buttons are checked in order and the first checked one wins. An IsChecked of
                // null counts as unchecked because HasValue is tested first. With neither button
                // checked the result is 0.
                if (RadioButton_PlumbingFixtures_Underfloor.IsChecked.HasValue && RadioButton_PlumbingFixtures_Underfloor.IsChecked.Value)  {
                    return 1;
                } else if (RadioButton_PlumbingFixtures_AboveFloor.IsChecked.HasValue && RadioButton_PlumbingFixtures_AboveFloor.IsChecked.Value) {
                    return 2;
                } else
                    return 0;
            }
            set {
                // Only 1 and 2 check a button. Any other value, such as 0 or 5, clears both
                // buttons, so the getter then returns 0.
                switch (value) {
                    case 1:
                        RadioButton_PlumbingFixtures_Underfloor.IsChecked =true;
                        break;
                    case 2:
                        RadioButton_PlumbingFixtures_AboveFloor.IsChecked = true;
                        break;
                    default:
                        RadioButton_PlumbingFixtures_Underfloor.IsChecked = false;
                        RadioButton_PlumbingFixtures_AboveFloor.IsChecked = false;
                        break;
                }
            }
        }


        /// <summary>
        /// 1 = GUT, Dela
        /// 2 = Westmetall
        /// 3 = Hawle
        /// 4 = Mercure
        /// 0 = Unknown
        /// </summary>
        public short Manufacturer { 
            get {
                // Codes 1 to 4 map to the four numbered buttons. A checked Unknown button is not
                // read, so it yields 0, the same result as no button being checked.
                if (RadioButton_HydrantForm_Manufacturer_1.IsChecked.HasValue && RadioButton_HydrantForm_Manufacturer_1.IsChecked.Value)  {
                    return 1;
                } else if (RadioButton_HydrantForm_Manufacturer_2.IsChecked.HasValue && RadioButton_HydrantForm_Manufacturer_2.IsChecked.Value) {
                    return 2;
                } else if (RadioButton_HydrantForm_Manufacturer_3.IsChecked.HasValue && RadioButton_HydrantForm_Manufacturer_3.IsChecked.Value) {
                    return 3;
                } else if (RadioButton_HydrantForm_Manufacturer_4.IsChecked.HasValue && RadioButton_HydrantForm_Manufacturer_4.IsChecked.Value) {
                    return 4;
                } else
                    return 0;
            }
            set {
                switch (value) {
                    case 1:
                        RadioButton_HydrantForm_Manufacturer_1.IsChecked = true;
                        break;
                    case 2:
                        RadioButton_HydrantForm_Manufacturer_2.IsChecked = true;
                        break;
                    case 3:
                        RadioButton_HydrantForm_Manufacturer_3.IsChecked = true;
                        break;
                    case 4:
                        RadioButton_HydrantForm_Manufacturer_4.IsChecked = true;
                        break;
                    default:
                        // Unlike the other choice properties, an unlisted value checks the Unknown
                        // button instead of clearing the group. Example: 0 or 9 both check
                        // Unknown, and the getter then returns 0.
                        RadioButton_HydrantForm_Manufacturer_Unknown.IsChecked = true;
                        break;
                }
            }
        }


        /// <summary>
        /// 1 = GGG
        /// 2 = Polyethylen
        /// 0 = Unknown
        /// </summary>
        public short Material {
            get {
                // Same scheme as PlumbingFixtures: 1 for the GGG button, 2 for the PE button, 0
                // when neither is checked.
                if (RadioButton_Material_GGG.IsChecked.HasValue && RadioButton_Material_GGG.IsChecked.Value)  {
                    return 1;
                } else if (RadioButton_Material_PE.IsChecked.HasValue && RadioButton_Material_PE.IsChecked.Value) {
                    return 2;
                } else
                    return 0;
            }
            set {
                // Values other than 1 and 2 clear both material buttons.
                switch (value) {
                    case 1:
                        RadioButton_Material_GGG.IsChecked = true;
                        break;
                    case 2:
                        RadioButton_Material_PE.IsChecked = true;
                        break;
                    default:
                        RadioButton_Material_GGG.IsChecked = false;
                        RadioButton_Material_PE.IsChecked = false;
                        break;
                }
            }
        }


        /// <summary>
        /// 10 = PN10
        /// 16 = PN16
        /// 0  = unknown
        /// </summary>
        public short PN {
            get {
                // The codes are the pressure numbers themselves, 10 and 16, not positions in the
                // group. Example: only the PN16 button checked gives 16.
                if (RadioButton_PN10.IsChecked.HasValue && RadioButton_PN10.IsChecked.Value)  {
                    return 10;
                } else if (RadioButton_PN16.IsChecked.HasValue && RadioButton_PN16.IsChecked.Value) {
                    return 16;
                } else
                    return 0;
            }
            set {
                // A value such as 25 matches no case and clears both buttons, so the getter then
                // returns 0.
                switch (value) {
                    case 10:
                        RadioButton_PN10.IsChecked = true;
                        break;
                    case 16:
                        RadioButton_PN16.IsChecked = true;
                        break;
                    default:
                        RadioButton_PN10.IsChecked = false;
                        RadioButton_PN16.IsChecked = false;
                        break;
                }
            }
        }


        /// <summary>
        /// 80  = DN80
        /// 100 = DN100
        /// 0   = Unknown
        /// </summary>
        public short DN {
            get {
                // As with PN, the returned code is the DN number itself, 80 or 100, and 0 when
                // neither button is checked.
                if (RadioButton_DN80.IsChecked.HasValue && RadioButton_DN80.IsChecked.Value)  {
                    return 80;
                } else if (RadioButton_DN100.IsChecked.HasValue && RadioButton_DN100.IsChecked.Value) {
                    return 100;
                } else
                    return 0;
            }
            set {
                // Only 80 and 100 select a button. Every other value clears both.
                switch (value) {
                    case 80:
                        RadioButton_DN80.IsChecked = true;
                        break;
                    case 100:
                        RadioButton_DN100.IsChecked = true;
                        break;
                    default:
                        RadioButton_DN80.IsChecked = false;
                        RadioButton_DN100.IsChecked = false;
                        break;
                }
            }
        }


        /// <summary>
        /// 1 = kurz
        /// 2 = lang
        /// 0 = unknown
        /// </summary>
        public short OverallLength {
            get {
                // Short maps to 1 and long to 2, with 0 when neither is checked.
                if (RadioButton_OverallLength_Short.IsChecked.HasValue && RadioButton_OverallLength_Short.IsChecked.Value)  {
                    return 1;
                } else if (RadioButton_OverallLength_Long.IsChecked.HasValue && RadioButton_OverallLength_Long.IsChecked.Value) {
                    return 2;
                } else
                    return 0;
            }
            set {
                // Values other than 1 and 2 clear both length buttons.
                switch (value) {
                    case 1:
                        RadioButton_OverallLength_Short.IsChecked = true;
                        break;
                    case 2:
                        RadioButton_OverallLength_Long.IsChecked = true;
                        break;
                    default:
                        RadioButton_OverallLength_Short.IsChecked = false;
                        RadioButton_OverallLength_Long.IsChecked = false;
                        break;
                }
            }
        }


        /// <summary>
        /// 50,
        /// 80,   
        /// 100,  
        /// 150,  
        /// 200,  
        /// 250,  
        /// 300,  
        /// 350,  
        /// 400,  
        /// 450,  
        /// 500,  
        /// 550,  
        /// 600,  
        /// 700,  
        /// 800,  
        /// ...oder 0 = Unknown
        /// </summary>
        public short LineDimension {
            get {
                // Returns the number of the first checked button, testing from 50 upward to 800.
                // With no button checked the result is 0.
                if (RadioButton_LineDimension_50.IsChecked.HasValue && RadioButton_LineDimension_50.IsChecked.Value)  {
                    return 50;
                } else if (RadioButton_LineDimension_80.IsChecked.HasValue && RadioButton_LineDimension_80.IsChecked.Value) {
                    return 80;
                } else if (RadioButton_LineDimension_100.IsChecked.HasValue && RadioButton_LineDimension_100.IsChecked.Value) {
                    return 100;
                } else if (RadioButton_LineDimension_150.IsChecked.HasValue && RadioButton_LineDimension_150.IsChecked.Value) {
                    return 150;
                } else if (RadioButton_LineDimension_200.IsChecked.HasValue && RadioButton_LineDimension_200.IsChecked.Value) {
                    return 200;
                } else if (RadioButton_LineDimension_250.IsChecked.HasValue && RadioButton_LineDimension_250.IsChecked.Value) {
                    return 250;
                } else if (RadioButton_LineDimension_300.IsChecked.HasValue && RadioButton_LineDimension_300.IsChecked.Value) {
                    return 300;
                } else if (RadioButton_LineDimension_350.IsChecked.HasValue && RadioButton_LineDimension_350.IsChecked.Value) {
                    return 350;
                } else if (RadioButton_LineDimension_400.IsChecked.HasValue && RadioButton_LineDimension_400.IsChecked.Value) {
                    return 400;
                } else if (RadioButton_LineDimension_450.IsChecked.HasValue && RadioButton_LineDimension_450.IsChecked.Value) {
                    return 450;
                } else if (RadioButton_LineDimension_500.IsChecked.HasValue && RadioButton_LineDimension_500.IsChecked.Value) {
                    return 500;
                } else if (RadioButton_LineDimension_550.IsChecked.HasValue && RadioButton_LineDimension_550.IsChecked.Value) {
                    return 550;
                } else if (RadioButton_LineDimension_600.IsChecked.HasValue && RadioButton_LineDimension_600.IsChecked.Value) {
                    return 600;
                } else if (RadioButton_LineDimension_700.IsChecked.HasValue && RadioButton_LineDimension_700.IsChecked.Value) {
                    return 700;
                } else if (RadioButton_LineDimension_800.IsChecked.HasValue && RadioButton_LineDimension_800.IsChecked.Value) {
                    return 800;
                } else
                    return 0;
            }
            set {
                // There is no default case. A value not in the list, 0 included, changes no
                // button, so any earlier selection stays and the getter keeps returning it.
                switch (value) {
                    case 50:
                        RadioButton_LineDimension_50.IsChecked = true;
                        break;
                    case 80:
                        RadioButton_LineDimension_80.IsChecked = true;
                        break;
                    case 100:
                        RadioButton_LineDimension_100.IsChecked = true;
                        break;
                    case 150:
                        RadioButton_LineDimension_150.IsChecked = true;
                        break;
                    case 200:
                        RadioButton_LineDimension_200.IsChecked = true;
                        break;
                    case 250:
                        RadioButton_LineDimension_250.IsChecked = true;
                        break;
                    case 300:
                        RadioButton_LineDimension_300.IsChecked = true;
                        break;
                    case 350:
                        RadioButton_LineDimension_350.IsChecked = true;
                        break;
                    case 400:
                        RadioButton_LineDimension_400.IsChecked = true;
                        break;
                    case 450:
                        RadioButton_LineDimension_450.IsChecked = true;
                        break;
                    case 500:
                        RadioButton_LineDimension_500.IsChecked = true;
                        break;
                    case 550:
                        RadioButton_LineDimension_550.IsChecked = true;
                        break;
                    case 600:
                        RadioButton_LineDimension_600.IsChecked = true;
                        break;
                    case 700:
                        RadioButton_LineDimension_700.IsChecked = true;
                        break;
                    case 800:
                        RadioButton_LineDimension_800.IsChecked = true;
                        break;
                }
            }
            
        }


        /// <summary>
        /// nur wenn specialFuction = 1 (entlueftung)
        /// </summary>
        public string SpecialFunction_VentNo {
            // Stored as free text whatever the SpecialFunction bits say. No code in this class
            // clears it or checks it against the Vent checkbox.
            get {
                return (string)GetValue(SpecialFunction_VentNoProperty);
            }
            set {
                SetValue(SpecialFunction_VentNoProperty, value);
            }
        }
        public static readonly DependencyProperty SpecialFunction_VentNoProperty = DependencyProperty.Register("SpecialFunction_VentNo", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        /// <summary>
        /// nur wenn specialFuction = 4 (spuelung offen)
        /// </summary>
        public string SpecialFunction_FlushNo {
            // Like the vent number, this text is kept independently of the Flush checkbox.
            get {
                return (string)GetValue(SpecialFunction_FlushNoProperty);
            }
            set {
                SetValue(SpecialFunction_FlushNoProperty, value);
            }
        }
        public static readonly DependencyProperty SpecialFunction_FlushNoProperty = DependencyProperty.Register("SpecialFunction_FlushNo", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        /// <summary>
        /// a= Bitmaske (1 = Entlueftung),
        ///          2 = Privatnetz,
        ///          4 = Spuelung offen,
        ///          8 = WWZ Hamm
        /// </summary>
        public byte SpecialFunction {
            get {
                // Starts at 0 and ORs in one bit per checked box, so the result lies between 0 and
                // 15. Example: Vent and Flush checked gives 1 | 4 = 5.
                byte a = 0;

                if (CheckBox_Vent.IsChecked.HasValue && CheckBox_Vent.IsChecked.Value) {
                    a = (byte)(a | 1);
                }

                if (CheckBox_Private.IsChecked.HasValue && CheckBox_Private.IsChecked.Value) {
                    a = (byte)(a | 2);
                }

                if (CheckBox_Flush.IsChecked.HasValue && CheckBox_Flush.IsChecked.Value) {
                    a = (byte)(a | 4);
                }

                if (CheckBox_WaterWithdrawalHamm.IsChecked.HasValue && CheckBox_WaterWithdrawalHamm.IsChecked.Value) {
                    a = (byte)(a | 8);
                }

                return a;
            }
            // Every one of the four boxes is assigned on each set, so earlier states are
            // overwritten. Bits above 8 are ignored. Example: 6 checks Private and Flush and
            // unchecks Vent and Hamm.
            set {

                // 1 = Entlueftung
                CheckBox_Vent.IsChecked = ((value & 1) == 0) ? false : true;

                // 2 = Privatnetz
                CheckBox_Private.IsChecked = ((value & 2) == 0) ? false : true;

                // 4 = Spuelung offen
                CheckBox_Flush.IsChecked = ((value & 4) == 0) ? false : true;

                // 8 = WWZ Hamm
                CheckBox_WaterWithdrawalHamm.IsChecked = ((value & 8) == 0) ? false : true;
            }
        }


        /// <summary>
        /// Nullable date. A null value means no date was entered.
        /// </summary>
        public DateTime? InstallationDate {
            get {
                return (DateTime?)GetValue(InstallationDateProperty);
            }
            set {
                SetValue(InstallationDateProperty, value);
            }
        }
        /// <summary>
        /// The default is null, and the property is registered as DateTime?, so the getter's cast
        /// to DateTime? holds for the default value.
        /// </summary>
        public static readonly DependencyProperty InstallationDateProperty = DependencyProperty.Register("InstallationDate", typeof(DateTime?), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(((DateTime?)(null))));


        /// <summary>
        /// Nullable, like InstallationDate; null stands for no decommissioning date.
        /// </summary>
        public DateTime? DateDecommissioning {
            get {
                return (DateTime?)GetValue(DateDecommissioningProperty);
            }
            set {
                SetValue(DateDecommissioningProperty, value);
            }
        }
        public static readonly DependencyProperty DateDecommissioningProperty = DependencyProperty.Register("DateDecommissioning", typeof(DateTime?), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(((DateTime?)(null))));


        /// <summary>
        /// Held as text, not as a date, so no date check is applied to what is entered.
        /// </summary>
        public string NextTest {
            get {
                return (string)GetValue(NextTestProperty);
            }
            set {
                SetValue(NextTestProperty, value);
            }
        }
        public static readonly DependencyProperty NextTestProperty = DependencyProperty.Register("NextTest", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        public string FittingDescription1 {
            get {
                return (string)GetValue(FittingDescription1Property);
            }
            set {
                SetValue(FittingDescription1Property, value);
            }
        }
        public static readonly DependencyProperty FittingDescription1Property = DependencyProperty.Register("FittingDescription1", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        public string FittingDescription2 {
            get {
                return (string)GetValue(FittingDescription2Property);
            }
            set {
                SetValue(FittingDescription2Property, value);
            }
        }
        public static readonly DependencyProperty FittingDescription2Property = DependencyProperty.Register("FittingDescription2", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// 1= Verschutzkappe vorhanden [CheckBox_Underfloor_DustCoverAvailable]
        /// 2= Funktionspruefung in Ordnung [CheckBox_Underfloor_FunctionCheck]
        /// 4= Schacht entwaessert [CheckBox_Underfloor_Emptied]
        /// 8= Ort der Straßenabdeckung, [CheckBox_Underfloor_LocationOfStreetCap]
        ///     falls verschoben
        /// </summary>
        public ushort Underfloor {
            get {
                // Same bit building as SpecialFunction over four boxes. The largest result is 1 |
                // 2 | 4 | 8 = 15, which fits the intermediate byte casts without loss.
                ushort a = 0;

                if (CheckBox_Underfloor_DustCoverAvailable.IsChecked.HasValue && CheckBox_Underfloor_DustCoverAvailable.IsChecked.Value) {
                    a = (byte)(a | 1);
                }

                if (CheckBox_Underfloor_FunctionCheck.IsChecked.HasValue && CheckBox_Underfloor_FunctionCheck.IsChecked.Value) {
                    a = (byte)(a | 2);
                }

                if (CheckBox_Underfloor_Emptied.IsChecked.HasValue && CheckBox_Underfloor_Emptied.IsChecked.Value) {
                    a = (byte)(a | 4);
                }

                if (CheckBox_Underfloor_LocationOfStreetCap.IsChecked.HasValue && CheckBox_Underfloor_LocationOfStreetCap.IsChecked.Value) {
                    a = (byte)(a | 8);
                }

                return a;
            }
            // All four boxes are always rewritten. Example: 9 checks the dust cover and street cap
            // boxes and unchecks the other two.
            set {

                // 1 = Verschutzkappe vorhanden
                CheckBox_Underfloor_DustCoverAvailable.IsChecked = ((value & 1) == 0) ? false : true;

                // 2 = Funktionspruefung in Ordnung
                CheckBox_Underfloor_FunctionCheck.IsChecked = ((value & 2) == 0) ? false : true;

                // 4 = Schacht entwaessert
                CheckBox_Underfloor_Emptied.IsChecked = ((value & 4) == 0) ? false : true;

                // 8 = Ort der Straßenabdeckung...
                CheckBox_Underfloor_LocationOfStreetCap.IsChecked = ((value & 8) == 0) ? false : true;
            }
        }


        /// <summary>
        /// 1= Fallmantel vorhanden [CheckBox_AboveFloor_Fallmantel]
        /// 2= Funktionspruefung in Ordnung [CheckBox_AboveFloor_FunctionCheck]
        /// 4= Mit absperrbarem Deckel [CheckBox_AboveFloor_SealableLid]
        /// </summary>
        public ushort AboveFloor {
            get {
                // Only three bits are used, so the result is at most 7.
                ushort a = 0;

                if (CheckBox_AboveFloor_Fallmantel.IsChecked.HasValue && CheckBox_AboveFloor_Fallmantel.IsChecked.Value) {
                    a = (byte)(a | 1);
                }

                if (CheckBox_AboveFloor_FunctionCheck.IsChecked.HasValue && CheckBox_AboveFloor_FunctionCheck.IsChecked.Value) {
                    a = (byte)(a | 2);
                }

                if (CheckBox_AboveFloor_SealableLid.IsChecked.HasValue && CheckBox_AboveFloor_SealableLid.IsChecked.Value) {
                    a = (byte)(a | 4);
                }

                return a;
            }
            // Bit 8 and higher are ignored. Example: 3 checks the Fallmantel and function check
            // boxes and unchecks the sealable lid box.
            set {

                // 1= Fallmantel vorhanden
                CheckBox_AboveFloor_Fallmantel.IsChecked = ((value & 1) == 0) ? false : true;

                // 2= Funktionspruefung in Ordnung
                CheckBox_AboveFloor_FunctionCheck.IsChecked = ((value & 2) == 0) ? false : true;

                // 4= Mit absperrbarem Deckel
                CheckBox_AboveFloor_SealableLid.IsChecked = ((value & 4) == 0) ? false : true;
            }
        }

        /// <summary>
        /// 0 = No Value
        /// 1 = Fixed defect
        /// 2 = Not resolved
        /// </summary>
        public short Defect /* Mangel / Defekt */ {
            get {
                // Fixed maps to 1 and not resolved to 2, with 0 when neither is checked. A null
                // IsChecked counts as unchecked.
                if (RadioButton_FixedDefect.IsChecked.HasValue && RadioButton_FixedDefect.IsChecked.Value) {
                    return 1;
                } else if (RadioButton_NotResolvedDefect.IsChecked.HasValue && RadioButton_NotResolvedDefect.IsChecked.Value) {
                    return 2;
                } else {
                    return 0;
                }
            }
            set {
                // Values other than 1 and 2 clear both defect buttons, giving back 0 from the
                // getter.
                switch (value) {
                    case 1:
                        RadioButton_FixedDefect.IsChecked = true;
                        break;
                    case 2:
                        RadioButton_NotResolvedDefect.IsChecked = true;
                        break;
                    default:
                        RadioButton_FixedDefect.IsChecked = false;
                        RadioButton_NotResolvedDefect.IsChecked = false;
                        break;
                }
            }
        }

        /// <summary>
        /// 1/4/8 = jaehrlich / alle 4 jahre / alle 8 jahre von den Radiobuttons
        /// 0 = unbekannt
        /// </summary>
        public short TestCycle {
            get {
                // The codes are the cycle length in years: 1, 4 or 8. Example: the four-year
                // button checked gives 4.
                if (RadioButton_TestCycle1Year.IsChecked.HasValue && RadioButton_TestCycle1Year.IsChecked.Value)  {
                    return 1;
                } else if (RadioButton_TestCycle4Year.IsChecked.HasValue && RadioButton_TestCycle4Year.IsChecked.Value) {
                    return 4;
                } else if (RadioButton_TestCycle8Year.IsChecked.HasValue && RadioButton_TestCycle8Year.IsChecked.Value) {
                    return 8;
                } else
                    return 0;
            }
            set {
                // A value such as 2 or 0 matches no case and clears all three buttons.
                switch (value) {
                    case 1:
                        RadioButton_TestCycle1Year.IsChecked = true;
                        break;
                    case 4:
                        RadioButton_TestCycle4Year.IsChecked = true;
                        break;
                    case 8:
                        RadioButton_TestCycle8Year.IsChecked = true;
                        break;
                    default:
                        RadioButton_TestCycle1Year.IsChecked = false;
                        RadioButton_TestCycle4Year.IsChecked = false;
                        RadioButton_TestCycle8Year.IsChecked = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Mangelbericht Nr
        /// Das System kann nur eins von beiden auswaehlen.
        /// </summary>
        public string WrittenReportOfDefectsNo {
            // Free text. It is not tied in code to the written report bit of OtherSteps.
            get {
                return (string)GetValue(WrittenReportOfDefectsNoProperty);
            }
            set {
                SetValue(WrittenReportOfDefectsNoProperty, value);
            }
        }
        public static readonly DependencyProperty WrittenReportOfDefectsNoProperty = DependencyProperty.Register("WrittenReportOfDefectsNo", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        /// <summary>
        /// Schadensmeldungser Nr
        /// </summary>
        public string WrittenIncidentReportNo {
            // Free text, independent of the incident report checkbox.
            get {
                return (string)GetValue(WrittenIncidentReportNoProperty);
            }
            set {
                SetValue(WrittenIncidentReportNoProperty, value);
            }
        }
        public static readonly DependencyProperty WrittenIncidentReportNoProperty = DependencyProperty.Register("WrittenIncidentReportNo", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        /// <summary>
        /// 1 = schriftlicher Mangelbericht
        /// 2 = Schadensmeldung per Fax
        /// 4 = Beschilderung bestellt
        /// 8 = Nebennetzkorrektur /V4193
        /// </summary>
        public ushort OtherSteps {
            get {
                // Builds a 0 to 15 mask from the four follow-up checkboxes. Example: written
                // report and signs ordered gives 1 | 4 = 5.
                ushort a = 0;

                // Mangelbericht Nr
                if (CheckBox_WrittenReportOfDefects.IsChecked.HasValue && CheckBox_WrittenReportOfDefects.IsChecked.Value) {
                    a = (byte)(a | 1);
                }

                // Schadensmeldung per Fax
                if (CheckBox_WrittenIncidentReport.IsChecked.HasValue && CheckBox_WrittenIncidentReport.IsChecked.Value) {
                    a = (byte)(a | 2);
                }

                // Beschilderung bestellt
                if (CheckBox_WrittenSignsOrder.IsChecked.HasValue && CheckBox_WrittenSignsOrder.IsChecked.Value) {
                    a = (byte)(a | 4);
                }

                // Nebennetzkorrektur /V4193
                if (CheckBox_NetworkCorrection.IsChecked.HasValue && CheckBox_NetworkCorrection.IsChecked.Value) {
                    a = (byte)(a | 8);
                }

                return a;
            }
            // Sets all four follow-up boxes from bits 1, 2, 4 and 8. Example: 10 checks the
            // incident report and network correction boxes only.
            set {

                // 1 = schriftlicher Meldungbericht
                CheckBox_WrittenReportOfDefects.IsChecked = ((value & 1) == 0) ? false : true;

                // 2 = Schadensmeldung per Fax
                CheckBox_WrittenIncidentReport.IsChecked = ((value & 2) == 0) ? false : true;

                // 4 = Beschilderung bestellt
                CheckBox_WrittenSignsOrder.IsChecked = ((value & 4) == 0) ? false : true;

                // 8 = Nebennetzkorrektur /V4193
                CheckBox_NetworkCorrection.IsChecked = ((value & 8) == 0) ? false : true;
            }
        }


        /// <summary>
        /// Nullable check date, null when no date was entered.
        /// </summary>
        public DateTime? CheckAtDate {
            get {
                return (System.DateTime?)GetValue(CheckAtDateProperty);
            }
            set {
                SetValue(CheckAtDateProperty, value);
            }
        }
        public static readonly DependencyProperty CheckAtDateProperty = DependencyProperty.Register("CheckAtDate", typeof(DateTime?), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(((DateTime?)(null))));


        /// <summary>
        /// Free text with an empty default.
        /// </summary>
        public string TesterName {
            get {
                return (string)GetValue(TesterNameProperty);
            }
            set {
                SetValue(TesterNameProperty, value);
            }
        }
        public static readonly DependencyProperty TesterNameProperty = DependencyProperty.Register("TesterName", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));



        /// <summary>
        /// Free text with an empty default.
        /// </summary>
        public string VisaStamp {
            get {
                return (string)GetValue(VisaStampProperty);
            }
            set {
                SetValue(VisaStampProperty, value);
            }
        }
        public static readonly DependencyProperty VisaStampProperty = DependencyProperty.Register("VisaStamp", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        #region FooterInfo

        /// <summary>
        /// Filled from Settings.HydrantReport.Info1 in Window_Loaded and written back in
        /// Button_OK_Click.
        /// </summary>
        public string FooterInfo1 {
            get {
                return (string)GetValue(FooterInfo1Property);
            }
            set {
                SetValue(FooterInfo1Property, value);
            }
        }
        public static readonly DependencyProperty FooterInfo1Property = DependencyProperty.Register("FooterInfo1", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));


        /// <summary>
        /// Same round trip as FooterInfo1, through Info2.
        /// </summary>
        public string FooterInfo2 {
            get {
                return (string)GetValue(FooterInfo2Property);
            }
            set {
                SetValue(FooterInfo2Property, value);
            }
        }
        public static readonly DependencyProperty FooterInfo2Property = DependencyProperty.Register("FooterInfo2", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));

        #endregion //FooterInfo

        #region CompanyName

        /// <summary>
        /// Loaded from and saved to Settings.HydrantReport.Company.
        /// </summary>
        public string CompanyName {
            get {
                return (string)GetValue(CompanyNameProperty);
            }
            set {
                SetValue(CompanyNameProperty, value);
            }
        }
        public static readonly DependencyProperty CompanyNameProperty = DependencyProperty.Register("CompanyName", typeof(string), typeof(HydrantInputFormV01), new FrameworkPropertyMetadata(string.Empty));

        #endregion //CompanyName

        #region Logo

        /// <summary>
        /// Setting this property also rebuilds LogoImage, so the two always describe the same logo.
        /// A null URI means no logo.
        /// </summary>
        public Uri LogoUri {
            get {
                return pLogoUri;
            }
            set {
                // The URI is stored before the image is built, so it holds the new path even if
                // building the image throws.
                pLogoUri = value;

                // Null leaves no image. Button_OK_Click then stores an empty logo path.
                if (value == null) {
                    LogoImage = null;
                } else {
                    // A BitmapImage accepts UriSource only between BeginInit and EndInit. EndInit
                    // applies the source.
                    System.Windows.Media.Imaging.BitmapImage logo = new System.Windows.Media.Imaging.BitmapImage();

                    logo.BeginInit();
                    logo.UriSource = pLogoUri;
                    logo.EndInit();

                    LogoImage = logo;
                }
                

            }
        }
        private Uri pLogoUri = null;

        /// <summary>
        /// Holds the image built by the LogoUri setter. Assigning it does not update
        /// Image_W400_Logo by itself.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage LogoImage {
            get {
                return pLogoImage;
            }
            set {
                pLogoImage = value;
            }
        }
        private System.Windows.Media.Imaging.BitmapImage pLogoImage = null;

        #region LogoWidth

        /// <summary>
        /// The width is kept only in the numeric box, so setting this property is how Window_Loaded
        /// shows the saved width.
        /// </summary>
        public double LogoWidth {
            get {
                return NumericTextBox_W400LogoWidth.Value.Value;
            }
            set {
                NumericTextBox_W400LogoWidth.Value = value;
            }
        } // END: public double LogoWidth

        #endregion //LogoWidth
        #region LogoHeight

        /// <summary>
        /// Kept in its numeric box like LogoWidth, and read by Button_OK_Click through this
        /// property.
        /// </summary>
        public double LogoHeight {
            get {
                return NumericTextBox_W400LogoHeight.Value.Value;
            }
            set {
                NumericTextBox_W400LogoHeight.Value = value;
            }
        } // END: public double LogoHeight

        #endregion //LogoHeight


        /// <summary>
        /// Clears the logo path and image. If OK is pressed afterwards, an empty LogoPath is saved,
        /// so the next Window_Loaded falls back to the default logo.
        /// </summary>
        private void MenuItem_W400_ResetLogo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try { 
                // Wird in W400 LogoUri verwendet und erzeugt das Image in LogoImage
                LogoUri = null;

            } catch (Exception ex) {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }
        private void Button_W400_SelectLogo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Declared outside the try so that the finally block can release the reference.
            Microsoft.Win32.OpenFileDialog openFileDialog1 = null;
            try {

                #region OpenFileDialog-Box

                //
                // DIALOG -Klasse und Optionen erzeugen
                openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

                // Each label is followed by its pattern, giving four filter choices, the last of
                // which matches every file.
                openFileDialog1.Filter = "PNG|*.png|JPEG|*.jpg|Bitmap|*.bmp|Alle Dateien|*.*";

                openFileDialog1.Title = "";

                //
                // Wenn ein Bild vorhanden ist, zu diesem wechseln.
                if (LogoImage != null) {
                    // LogoImage is non-null only when LogoUri was set to a non-null value, so
                    // LocalPath can be read here. The folder and name are preset only if that file
                    // still exists.
                    if (System.IO.File.Exists(this.LogoUri.LocalPath)) {
                        openFileDialog1.InitialDirectory = System.IO.Path.GetDirectoryName(this.LogoUri.LocalPath);
                        openFileDialog1.FileName = System.IO.Path.GetFileName(this.LogoUri.LocalPath);
                    }
                }

                //
                // Dialog bedienen
                bool? result = openFileDialog1.ShowDialog();

                #endregion //OpenFileDialog-Box

                // ShowDialog returns a nullable bool. Only true means a file was chosen, while
                // Cancel or closing the dialog leaves the logo unchanged.
                if (result.HasValue && result.Value) {
                    // OK


                    LogoUri = new Uri(openFileDialog1.FileName, UriKind.Absolute);

                    // Pushes the new image to the Image control, because LogoImage raises no
                    // change notification.
                    Image_W400_Logo.Source = LogoImage;
                }

            } catch (Exception ex) {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            } finally {
                // Releases the reference whether or not the dialog ran without error.
                openFileDialog1 = null;
            }
        }

        #endregion //Logo

        #endregion //Properties



        /// <summary>
        /// Saves only the logo path, the logo size, the footer lines and the company to the
        /// settings. The hydrant fields are not written here and stay readable through their
        /// properties after the dialog closes.
        /// </summary>
        private void Button_OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try { 
                // Both sizes are read from the numeric boxes through LogoWidth and LogoHeight,
                // which take Value.Value and so expect a number in each box. They are read
                // before anything is stored.
                Size logoSize = new Size(LogoWidth, LogoHeight);

                // w400Info als hoechste Prioriaet einen eigenen Logo
                if (LogoUri == null) {
                    // An empty string matches the IsNullOrEmpty test in Window_Loaded, so the next
                    // load uses the default logo.
                    this.ProgramOptions.Settings.HydrantReport.LogoPath = string.Empty;
                } else {
                    // LocalPath turns the file URI back into a plain path, which Window_Loaded
                    // later passes to new Uri with UriKind.Absolute.
                    this.ProgramOptions.Settings.HydrantReport.LogoPath = LogoUri.LocalPath;
                }
                // The size is saved even without a logo path, and Window_Loaded reloads it in that
                // case.
                this.ProgramOptions.Settings.HydrantReport.LogoSize = logoSize;

                // Both footer lines are saved as entered, empty strings included.
                this.ProgramOptions.Settings.HydrantReport.Info1 = FooterInfo1;
                this.ProgramOptions.Settings.HydrantReport.Info2 = FooterInfo2;

                // The company text is saved as entered, like the footer lines.
                this.ProgramOptions.Settings.HydrantReport.Company = CompanyName;

                // Setting DialogResult closes the window and returns true from ShowDialog. It
                // throws when the window was not opened with ShowDialog, and the catch shows
                // that to the user.
                this.DialogResult = true;


            } catch (Exception ex) {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Writes nothing to the settings. Setting DialogResult to false closes the dialog and
        /// makes ShowDialog return false.
        /// </summary>
        private void Button_Abbrechen_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try { 
                // Throws if the window was not opened with ShowDialog.
                this.DialogResult = false;
            } catch (Exception ex) {
                // A failure here only goes to debug output and is not shown to the user.
                System.Diagnostics.Debug.WriteLine(ex.ToString());

            }
        }

        /// <summary>
        /// Shared handler for context menu items whose Tag holds the name of a DatePicker in this
        /// window. It sets that picker to the current date and time.
        /// </summary>
        private void MenuItem_DateNow_Click(object sender, RoutedEventArgs e)
        {
            try { 
                // The cast below uses e.Source rather than sender. If the source is not a
                // MenuItem, the cast throws and the catch logs it.
                if (sender is MenuItem) {
                    MenuItem m1 = (MenuItem)e.Source;

                    // FindName looks the name up in the window's name scope. An unknown name gives
                    // null, and a null Tag fails on ToString; both end in the catch.
                    UIElement uiElement = Window.GetWindow(sender as MenuItem).FindName(m1.Tag.ToString()) as UIElement;

                    ((DatePicker)uiElement).SelectedDate = System.DateTime.Now;
                }

            } catch (Exception ex) {
                SK.UserMessage.UserMessages.ErrorLog("HydrantInputFormV01.MenuItem_DateNow_Click", ex.Message, ex);
            }           
        }

        /// <summary>
        /// Counterpart of MenuItem_DateNow_Click that sets the picker named by the item's Tag to
        /// null.
        /// </summary>
        private void MenuItem_DateClear_Click(object sender, RoutedEventArgs e)
        {
            try { 
                // Only a MenuItem sender is handled; any other sender leaves the pickers
                // unchanged.
                if (sender is MenuItem) {
                    MenuItem m1 = (MenuItem)e.Source;

                    // Resolved the same way as in MenuItem_DateNow_Click, with the same failure
                    // paths into the catch.
                    UIElement uiElement = Window.GetWindow(sender as MenuItem).FindName(m1.Tag.ToString()) as UIElement;

                    ((DatePicker)uiElement).SelectedDate = null;
                }
            } catch (Exception ex) {
                SK.UserMessage.UserMessages.ErrorLog("HydrantInputFormV01.MenuItem_DateNow_Click", ex.Message, ex);
            }
        }
    }
}
