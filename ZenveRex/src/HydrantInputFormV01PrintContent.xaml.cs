/*
 * Holds the printable form of a hydrant report as a WPF Grid. Text and date fields live in
 * dependency properties, while choice and flag values are read from and written to the named radio
 * buttons and check boxes that InitializeComponent creates. Data comes in through one of two
 * UseDataFrom overloads: one copies an on-screen HydrantInputFormV01, the other reads one database
 * row through TELTAVIODataAdapter. Each value is routed through the property setters below. When
 * the grid is loaded, ProgramOptions supplies the logo, its size, the footer lines and the company
 * name, so ProgramOptions must be assigned before the control raises Loaded.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using SK.UserMessage;
using TELTAVIO.Data.V3;
using System.Data;
using System.Windows.Controls;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for HydrantInputFormV01PrintContent.xaml
    /// </summary>
    public partial class HydrantInputFormV01PrintContent : Grid
    {
        /// <summary>
        /// Settings source read by the Loaded handler. It is assigned only through the
        /// ProgramOptions property and stays null until a caller sets it.
        /// </summary>
        private ProgramOptions pProgramOptions;


        /// <summary>
        /// Builds the named child controls from the markup. Every radio-button and check-box backed
        /// property below dereferences those controls, so they can only work once this call has
        /// run.
        /// </summary>
        public HydrantInputFormV01PrintContent()
        {
            InitializeComponent();
        }


        /// \brief Dependency property identifier for page border.
        private static readonly DependencyProperty PageBorder_Property =
            DependencyProperty.Register("PageBorder", typeof(Thickness), typeof(HydrantInputFormV01PrintContent), new PropertyMetadata(new Thickness(80, 40, 40, 40)));


        /// \brief Dependency property identifier for The District.
        /// 
        /// @sa TheDistrict
        public static readonly DependencyProperty TheDistrictProperty =
            DependencyProperty.Register("TheDistrict", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Street with a number.
        /// 
        /// @sa Street
        public static readonly DependencyProperty StreetProperty =
            DependencyProperty.Register("Street", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for customer hint.
        /// 
        /// @sa CustomerHint
        public static readonly DependencyProperty CustomerHintProperty =
            DependencyProperty.Register("CustomerHint", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for ValvesNo.
        /// 
        /// @sa ValvesNo
        public static readonly DependencyProperty ValvesNoProperty =
            DependencyProperty.Register("ValvesNo", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Vent number.
        /// 
        /// @sa SpecialFunction_VentNo
        public static readonly DependencyProperty SpecialFunction_VentNoProperty =
            DependencyProperty.Register("SpecialFunction_VentNo", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Flush number.
        /// 
        /// @sa SpecialFunction_FlushNo
        public static readonly DependencyProperty SpecialFunction_FlushNoProperty =
            DependencyProperty.Register("SpecialFunction_FlushNo", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for installation date.
        /// 
        /// @sa InstallationDate
        public static readonly DependencyProperty InstallationDateProperty =
            DependencyProperty.Register("InstallationDate", typeof(DateTime?), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(default(DateTime?)));


        /// \brief Dependency property identifier for decommissioning date.
        /// 
        /// @sa DateDecommissioning
        public static readonly DependencyProperty DateDecommissioningProperty =
            DependencyProperty.Register("DateDecommissioning", typeof(DateTime?), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(default(DateTime?)));


        /// \brief Dependency property identifier for Next test.
        /// 
        /// @sa NextTest
        public static readonly DependencyProperty NextTestProperty =
            DependencyProperty.Register("NextTest", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Fitting description 1.
        /// 
        /// @sa FittingDescription1
        public static readonly DependencyProperty FittingDescription1Property =
            DependencyProperty.Register("FittingDescription1", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Fitting description 2.
        /// 
        /// @sa FittingDescription2
        public static readonly DependencyProperty FittingDescription2Property =
            DependencyProperty.Register("FittingDescription2", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Written defects report #.
        /// 
        /// @sa WrittenReportOfDefectsNo
        public static readonly DependencyProperty WrittenReportOfDefectsNoProperty =
            DependencyProperty.Register("WrittenReportOfDefectsNo", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Incident report #.
        /// 
        /// @sa WrittenIncidentReportNo
        public static readonly DependencyProperty WrittenIncidentReportNoProperty =
            DependencyProperty.Register("WrittenIncidentReportNo", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for check at date.
        /// 
        /// @sa CheckAtDate
        public static readonly DependencyProperty CheckAtDateProperty =
            DependencyProperty.Register("CheckAtDate", typeof(DateTime?), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(default(DateTime?)));


        /// \brief Dependency property identifier for Tester name stamp.
        /// 
        /// @sa TesterName
        public static readonly DependencyProperty TesterNameProperty =
            DependencyProperty.Register("TesterName", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for Visa stamp.
        /// 
        /// @sa VisaStamp
        public static readonly DependencyProperty VisaStampProperty =
            DependencyProperty.Register("VisaStamp", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for footer information 1.
        /// 
        /// @sa FooterInfo1
        public static readonly DependencyProperty FooterInfo1Property =
            DependencyProperty.Register("FooterInfo1", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for footer information 2.
        /// 
        /// @sa FooterInfo2
        public static readonly DependencyProperty FooterInfo2Property =
            DependencyProperty.Register("FooterInfo2", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for the company name.
        /// 
        /// @sa CompanyName
        public static readonly DependencyProperty CompanyNameProperty =
            DependencyProperty.Register("CompanyName", typeof(string), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(string.Empty));


        /// \brief Dependency property identifier for the logo width.
        /// 
        /// @sa LogoWidth
        public static readonly DependencyProperty LogoWidthProperty =
            DependencyProperty.Register("LogoWidth", typeof(double), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(64.0));


        /// \brief Dependency property identifier for the logo height.
        /// 
        /// @sa LogoHeight
        public static readonly DependencyProperty LogoHeightProperty =
            DependencyProperty.Register("LogoHeight", typeof(double), typeof(HydrantInputFormV01PrintContent),
                new FrameworkPropertyMetadata(64.0));


        /// <summary>
        /// Last URI handed to the LogoUri setter. It is kept apart from the bitmap so the getter
        /// returns exactly what was assigned, including null.
        /// </summary>
        private Uri pLogoUri = null;
        /// <summary>
        /// Bitmap that the LogoUri setter builds from pLogoUri. It is null whenever no logo URI is
        /// set.
        /// </summary>
        private BitmapImage pLogoImage = null;




        #region Program Options
        /// <summary>
        /// Must be assigned before the grid raises Loaded, because the Loaded handler reads
        /// ProgramOptions.Settings without a null check; a missing value ends in the handler's
        /// catch block.
        /// </summary>
        public ProgramOptions ProgramOptions { get => pProgramOptions; set => pProgramOptions = value; }
        #endregion


        #region Properties

        /// <summary>
        /// Wraps the privately held PageBorder_Property identifier. Unless changed, it yields a
        /// Thickness of 80 on the left and 40 on the top, right and bottom, as registered.
        /// </summary>
        public Thickness PageBorder
        {
            get { return (Thickness)GetValue(PageBorder_Property); }
            set { SetValue(PageBorder_Property, value); }
        }


        /// <summary>
        /// The text dependency properties such as this one are registered with string.Empty as
        /// default. Reading one before any data is loaded therefore gives an empty string, not
        /// null.
        /// </summary>
        public string TheDistrict
        {
            get { return (string)GetValue(TheDistrictProperty); }
            set { SetValue(TheDistrictProperty, value); }
        }


        public string Street
        {
            get { return (string)GetValue(StreetProperty); }
            set { SetValue(StreetProperty, value); }
        }


        public string CustomerHint
        {
            get { return (string)GetValue(CustomerHintProperty); }
            set { SetValue(CustomerHintProperty, value); }
        }


        public string ValvesNo
        {
            get { return (string)GetValue(ValvesNoProperty); }
            set { SetValue(ValvesNoProperty, value); }
        }


        /// <summary>
        /// Encodes the plumbing-fixture choice as 1 for the underfloor button, 2 for the
        /// above-floor button and 0 when neither is checked. IsChecked is a nullable bool, so the
        /// HasValue test treats an indeterminate button as unchecked.
        /// </summary>
        public int PlumbingFixtures
        {
            get
            {
                // Buttons are tested in order, so if both were checked the underfloor one would
                // win and 1 would be returned.
                if ((RadioButton_PlumbingFixtures_Underfloor.IsChecked.HasValue) && (RadioButton_PlumbingFixtures_Underfloor.IsChecked.Value))
                {
                    return 1;
                }
                else
                if ((RadioButton_PlumbingFixtures_AboveFloor.IsChecked.HasValue) && (RadioButton_PlumbingFixtures_AboveFloor.IsChecked.Value))
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            // The setter code sets only the chosen button to true and does not itself touch the
            // other button.
            set
            {
                switch (value)
                {
                    case 1:
                        RadioButton_PlumbingFixtures_Underfloor.IsChecked = true;
                        break;
                    case 2:
                        RadioButton_PlumbingFixtures_AboveFloor.IsChecked = true;
                        break;
                    // Any value other than 1 or 2, including 0 and negatives, clears both buttons,
                    // so the next read returns 0.
                    default:
                        RadioButton_PlumbingFixtures_Underfloor.IsChecked = false;
                        RadioButton_PlumbingFixtures_AboveFloor.IsChecked = false;
                        break;
                }
            }
        }


        /// <summary>
        /// Maps four manufacturer buttons to 1 through 4.
        /// RadioButton_HydrantForm_Manufacturer_Unknown exists as well, but the getter never tests
        /// it, so a checked Unknown button reads back as 0.
        /// </summary>
        public int Manufacturer
        {
            get
            {
                if ((RadioButton_HydrantForm_Manufacturer_1.IsChecked.HasValue) && (RadioButton_HydrantForm_Manufacturer_1.IsChecked.Value))
                {
                    return 1;
                }
                else
                if ((RadioButton_HydrantForm_Manufacturer_2.IsChecked.HasValue) && (RadioButton_HydrantForm_Manufacturer_2.IsChecked.Value))
                {
                    return 2;
                }
                else
                if ((RadioButton_HydrantForm_Manufacturer_3.IsChecked.HasValue) && (RadioButton_HydrantForm_Manufacturer_3.IsChecked.Value))
                {
                    return 3;
                }
                else
                if ((RadioButton_HydrantForm_Manufacturer_4.IsChecked.HasValue) && (RadioButton_HydrantForm_Manufacturer_4.IsChecked.Value))
                {
                    return 4;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                switch (value)
                {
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
                    // Out-of-range values, 0 included, check the Unknown button instead of
                    // clearing buttons 1 to 4. Setting 7, for example, reads back as 0 as long as
                    // none of buttons 1 to 4 is checked.
                    default:
                        RadioButton_HydrantForm_Manufacturer_Unknown.IsChecked = true;
                        break;
                }
            }
        }


        /// <summary>
        /// Index-coded like PlumbingFixtures: 1 for the GGG button, 2 for PE and 0 for neither; the
        /// setter clears both for any other value.
        /// </summary>
        public int Material
        {
            get
            {
                if ((RadioButton_Material_GGG.IsChecked.HasValue) && (RadioButton_Material_GGG.IsChecked.Value))
                {
                    return 1;
                }
                else
                if ((RadioButton_Material_PE.IsChecked.HasValue) && (RadioButton_Material_PE.IsChecked.Value))
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                switch (value)
                {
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
        /// Unlike the index-coded properties, PN stores the number from the button name itself, 10
        /// or 16, with 0 when neither button is checked. A setter value of 12, say, matches no case
        /// and clears both buttons.
        /// </summary>
        public int PN
        {
            get
            {
                if ((RadioButton_PN10.IsChecked.HasValue) && (RadioButton_PN10.IsChecked.Value))
                {
                    return 10;
                }
                else
                if ((RadioButton_PN16.IsChecked.HasValue) && (RadioButton_PN16.IsChecked.Value))
                {
                    return 16;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                switch (value)
                {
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
        /// Likewise keeps the literal values 80 and 100 taken from the button names. Reading with
        /// both unchecked yields 0, and setting any other number clears both.
        /// </summary>
        public int DN
        {
            get
            {
                if ((RadioButton_DN80.IsChecked.HasValue) && (RadioButton_DN80.IsChecked.Value))
                {
                    return 80;
                }
                else
                if ((RadioButton_DN100.IsChecked.HasValue) && (RadioButton_DN100.IsChecked.Value))
                {
                    return 100;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                switch (value)
                {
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
        /// Index-coded: 1 is the short button, 2 the long one, 0 neither. The default branch clears
        /// both buttons.
        /// </summary>
        public int OverallLength
        {
            get
            {
                if ((RadioButton_OverallLength_Short.IsChecked.HasValue) && (RadioButton_OverallLength_Short.IsChecked.Value))
                {
                    return 1;
                }
                else
                if ((RadioButton_OverallLength_Long.IsChecked.HasValue) && (RadioButton_OverallLength_Long.IsChecked.Value))
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                switch (value)
                {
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
        /// Returns the dimension from the button name, one of fifteen values from 50 to 800.
        /// Buttons are checked from smallest to largest, so the first checked one wins; 0 means
        /// none is checked.
        /// </summary>
        public int LineDimension
        {
            get
            {
                if ((RadioButton_LineDimension_50.IsChecked.HasValue) && (RadioButton_LineDimension_50.IsChecked.Value))
                {
                    return 50;
                }
                else
                if ((RadioButton_LineDimension_80.IsChecked.HasValue) && (RadioButton_LineDimension_80.IsChecked.Value))
                {
                    return 80;
                }
                else
                if ((RadioButton_LineDimension_100.IsChecked.HasValue) && (RadioButton_LineDimension_100.IsChecked.Value))
                {
                    return 100;
                }
                else
                if ((RadioButton_LineDimension_150.IsChecked.HasValue) && (RadioButton_LineDimension_150.IsChecked.Value))
                {
                    return 150;
                }
                else
                if ((RadioButton_LineDimension_200.IsChecked.HasValue) && (RadioButton_LineDimension_200.IsChecked.Value))
                {
                    return 200;
                }
                else
                if ((RadioButton_LineDimension_250.IsChecked.HasValue) && (RadioButton_LineDimension_250.IsChecked.Value))
                {
                    return 250;
                }
                else
                if ((RadioButton_LineDimension_300.IsChecked.HasValue) && (RadioButton_LineDimension_300.IsChecked.Value))
                {
                    return 300;
                }
                else
                if ((RadioButton_LineDimension_350.IsChecked.HasValue) && (RadioButton_LineDimension_350.IsChecked.Value))
                {
                    return 350;
                }
                else
                if ((RadioButton_LineDimension_400.IsChecked.HasValue) && (RadioButton_LineDimension_400.IsChecked.Value))
                {
                    return 400;
                }
                else
                if ((RadioButton_LineDimension_450.IsChecked.HasValue) && (RadioButton_LineDimension_450.IsChecked.Value))
                {
                    return 450;
                }
                else
                if ((RadioButton_LineDimension_500.IsChecked.HasValue) && (RadioButton_LineDimension_500.IsChecked.Value))
                {
                    return 500;
                }
                else
                if ((RadioButton_LineDimension_550.IsChecked.HasValue) && (RadioButton_LineDimension_550.IsChecked.Value))
                {
                    return 550;
                }
                else
                if ((RadioButton_LineDimension_600.IsChecked.HasValue) && (RadioButton_LineDimension_600.IsChecked.Value))
                {
                    return 600;
                }
                else
                if ((RadioButton_LineDimension_700.IsChecked.HasValue) && (RadioButton_LineDimension_700.IsChecked.Value))
                {
                    return 700;
                }
                else
                if ((RadioButton_LineDimension_800.IsChecked.HasValue) && (RadioButton_LineDimension_800.IsChecked.Value))
                {
                    return 800;
                }
                else
                {
                    return 0;
                }
            }
            // Each listed value checks its matching button; for example, 150 checks
            // RadioButton_LineDimension_150.
            set
            {
                switch (value)
                {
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
        /// Free-text number that accompanies the vent flag, bit 0x01 of SpecialFunction. The two
        /// are stored independently, and neither setter changes the other.
        /// </summary>
        public string SpecialFunction_VentNo
        {
            get { return (string)GetValue(SpecialFunction_VentNoProperty); }
            set { SetValue(SpecialFunction_VentNoProperty, value); }
        }


        public string SpecialFunction_FlushNo
        {
            get { return (string)GetValue(SpecialFunction_FlushNoProperty); }
            set { SetValue(SpecialFunction_FlushNoProperty, value); }
        }


        /// <summary>
        /// Packs four check boxes into one byte: 0x01 for CheckBox_Vent, 0x02 for CheckBox_Private,
        /// 0x04 for CheckBox_Flush and 0x08 for CheckBox_WaterWithdrawalRalvatia. With vent and
        /// flush checked, the getter returns 0x01 | 0x04 = 0x05.
        /// </summary>
        public byte SpecialFunction
        {
            get
            {
                // Starts at zero so unchecked or indeterminate boxes contribute no bit.
                byte temp = 0;

                if ((CheckBox_Vent.IsChecked.HasValue) && (CheckBox_Vent.IsChecked.Value))
                {
                    temp |= 0x01;
                }
                if ((CheckBox_Private.IsChecked.HasValue) && (CheckBox_Private.IsChecked.Value))
                {
                    temp |= 0x02;
                }
                if ((CheckBox_Flush.IsChecked.HasValue) && (CheckBox_Flush.IsChecked.Value))
                {
                    temp |= 0x04;
                }
                if ((CheckBox_WaterWithdrawalRalvatia.IsChecked.HasValue) && (CheckBox_WaterWithdrawalRalvatia.IsChecked.Value))
                {
                    temp |= 0x08;
                }
 
                return temp;
            }
            // Each box is set from its own bit, so all four are written on every call. Setting
            // 0x0A checks private and CheckBox_WaterWithdrawalRalvatia, unchecks the other two,
            // and ignores any bits from 0x10 upward.
            set
            {
                CheckBox_Vent.IsChecked = ((value & 0x01) != 0x00);
                CheckBox_Private.IsChecked = ((value & 0x02) != 0x00);
                CheckBox_Flush.IsChecked = ((value & 0x04) != 0x00);
                CheckBox_WaterWithdrawalRalvatia.IsChecked = ((value & 0x08) != 0x00);
            }
        }


        /// <summary>
        /// Nullable so a missing date stays null; the database overload of UseDataFrom maps a
        /// DBNull column to null here.
        /// </summary>
        public DateTime? InstallationDate
        {
            get { return (DateTime?)GetValue(InstallationDateProperty); }
            set { SetValue(InstallationDateProperty, value); }
        }


        public DateTime? DateDecommissioning
        {
            get { return (DateTime?)GetValue(DateDecommissioningProperty); }
            set { SetValue(DateDecommissioningProperty, value); }
        }


        /// <summary>
        /// Held as free text rather than a date, so whatever the source supplies is kept unchanged.
        /// </summary>
        public string NextTest
        {
            get { return (string)GetValue(NextTestProperty); }
            set { SetValue(NextTestProperty, value); }
        }


        public string FittingDescription1
        {
            get { return (string)GetValue(FittingDescription1Property); }
            set { SetValue(FittingDescription1Property, value); }
        }


        public string FittingDescription2
        {
            get { return (string)GetValue(FittingDescription2Property); }
            set { SetValue(FittingDescription2Property, value); }
        }


        /// <summary>
        /// Packs four underfloor check boxes into the low bits of a ushort: 0x0001 dust cover,
        /// 0x0002 function check, 0x0004 emptied and 0x0008 street-cap location. Dust cover plus
        /// emptied reads as 0x0005.
        /// </summary>
        public ushort Underfloor
        {
            get
            {
                ushort temp = 0;

                if ((CheckBox_Underfloor_DustCoverAvailable.IsChecked.HasValue) && (CheckBox_Underfloor_DustCoverAvailable.IsChecked.Value))
                {
                    temp |= 0x0001;
                }
                if ((CheckBox_Underfloor_FunctionCheck.IsChecked.HasValue) && (CheckBox_Underfloor_FunctionCheck.IsChecked.Value))
                {
                    temp |= 0x0002;
                }
                if ((CheckBox_Underfloor_Emptied.IsChecked.HasValue) && (CheckBox_Underfloor_Emptied.IsChecked.Value))
                {
                    temp |= 0x0004;
                }
                if ((CheckBox_Underfloor_LocationOfStreetCap.IsChecked.HasValue) && (CheckBox_Underfloor_LocationOfStreetCap.IsChecked.Value))
                {
                    temp |= 0x0008;
                }
 
                return temp;
            }
            // Writes all four boxes on every call and drops higher bits. Setting 0x0013 therefore
            // checks only dust cover and function check, since 0x0010 matches no box.
            set
            {
                CheckBox_Underfloor_DustCoverAvailable.IsChecked  = ((value & 0x0001) != 0x0000);
                CheckBox_Underfloor_FunctionCheck.IsChecked       = ((value & 0x0002) != 0x0000);
                CheckBox_Underfloor_Emptied.IsChecked             = ((value & 0x0004) != 0x0000);
                CheckBox_Underfloor_LocationOfStreetCap.IsChecked = ((value & 0x0008) != 0x0000);
            }
        }


        /// <summary>
        /// Same scheme with three boxes: 0x0001 Fallmantel, 0x0002 function check and 0x0004
        /// sealable lid. All three checked reads as 0x0007.
        /// </summary>
        public ushort AboveFloor
        {
            get
            {
                ushort temp = 0;

                if ((CheckBox_AboveFloor_Fallmantel.IsChecked.HasValue) && (CheckBox_AboveFloor_Fallmantel.IsChecked.Value))
                {
                    temp |= 0x0001;
                }
                if ((CheckBox_AboveFloor_FunctionCheck.IsChecked.HasValue) && (CheckBox_AboveFloor_FunctionCheck.IsChecked.Value))
                {
                    temp |= 0x0002;
                }
                if ((CheckBox_AboveFloor_SealableLid.IsChecked.HasValue) && (CheckBox_AboveFloor_SealableLid.IsChecked.Value))
                {
                    temp |= 0x0004;
                }
 
                return temp;
            }
            // Only the three low bits count. For instance, 0x000A checks just the function-check
            // box, because bit 0x0008 has no box here.
            set
            {
                CheckBox_AboveFloor_Fallmantel.IsChecked    = ((value & 0x0001) != 0x0000);
                CheckBox_AboveFloor_FunctionCheck.IsChecked = ((value & 0x0002) != 0x0000);
                CheckBox_AboveFloor_SealableLid.IsChecked   = ((value & 0x0004) != 0x0000);
            }
        }


        /// <summary>
        /// Index-coded: 1 for the fixed-defect button, 2 for not resolved and 0 when neither is
        /// checked. The setter clears both for any other value.
        /// </summary>
        public int Defect
        {
            get
            {
                if ((RadioButton_FixedDefect.IsChecked.HasValue) && (RadioButton_FixedDefect.IsChecked.Value))
                {
                    return 1;
                }
                else
                if ((RadioButton_NotResolvedDefect.IsChecked.HasValue) && (RadioButton_NotResolvedDefect.IsChecked.Value))
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                switch (value)
                {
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
        /// Stores the cycle length from the button name, 1, 4 or 8, rather than an index. A stored
        /// 2 or 3 therefore matches no case and clears all three buttons.
        /// </summary>
        public int TestCycle
        {
            get
            {
                if ((RadioButton_TestCycle1Year.IsChecked.HasValue) && (RadioButton_TestCycle1Year.IsChecked.Value))
                {
                    return 1;
                }
                else
                if ((RadioButton_TestCycle4Year.IsChecked.HasValue) && (RadioButton_TestCycle4Year.IsChecked.Value))
                {
                    return 4;
                }
                else
                if ((RadioButton_TestCycle8Year.IsChecked.HasValue) && (RadioButton_TestCycle8Year.IsChecked.Value))
                {
                    return 8;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                switch (value)
                {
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
        /// Number text paired with bit 0x0001 of OtherSteps. As with the vent number, setting one
        /// does not change the other.
        /// </summary>
        public string WrittenReportOfDefectsNo
        {
            get { return (string)GetValue(WrittenReportOfDefectsNoProperty); }
            set { SetValue(WrittenReportOfDefectsNoProperty, value); }
        }


        public string WrittenIncidentReportNo
        {
            get { return (string)GetValue(WrittenIncidentReportNoProperty); }
            set { SetValue(WrittenIncidentReportNoProperty, value); }
        }


        /// <summary>
        /// Bit set of four boxes: 0x0001 written defects report, 0x0002 written incident report,
        /// 0x0004 written signs order and 0x0008 network correction. Both written reports ticked
        /// reads as 0x0003.
        /// </summary>
        public ushort OtherSteps
        {
            get
            {
                ushort temp = 0;

                if ((CheckBox_WrittenReportOfDefects.IsChecked.HasValue) && (CheckBox_WrittenReportOfDefects.IsChecked.Value))
                {
                    temp |= 0x0001;
                }
                if ((CheckBox_WrittenIncidentReport.IsChecked.HasValue) && (CheckBox_WrittenIncidentReport.IsChecked.Value))
                {
                    temp |= 0x0002;
                }
                if ((CheckBox_WrittenSignsOrder.IsChecked.HasValue) && (CheckBox_WrittenSignsOrder.IsChecked.Value))
                {
                    temp |= 0x0004;
                }
                if ((CheckBox_NetworkCorrection.IsChecked.HasValue) && (CheckBox_NetworkCorrection.IsChecked.Value))
                {
                    temp |= 0x0008;
                }
 
                return temp;
            }
            // Every box is rewritten from its bit, so setting 0 unchecks all four.
            set
            {
                CheckBox_WrittenReportOfDefects.IsChecked = ((value & 0x0001) != 0x0000);
                CheckBox_WrittenIncidentReport.IsChecked  = ((value & 0x0002) != 0x0000);
                CheckBox_WrittenSignsOrder.IsChecked      = ((value & 0x0004) != 0x0000);
                CheckBox_NetworkCorrection.IsChecked      = ((value & 0x0008) != 0x0000);
            }
        }


        /// <summary>
        /// Null when no check date is known; the database overload maps DBNull to null before
        /// assigning here.
        /// </summary>
        public DateTime? CheckAtDate
        {
            get { return (DateTime?)GetValue(CheckAtDateProperty); }
            set { SetValue(CheckAtDateProperty, value); }
        }


        public string TesterName
        {
            get { return (string)GetValue(TesterNameProperty); }
            set { SetValue(TesterNameProperty, value); }
        }


        public string VisaStamp
        {
            get { return (string)GetValue(VisaStampProperty); }
            set { SetValue(VisaStampProperty, value); }
        }



        /// <summary>
        /// Filled by the Loaded handler from the hydrant-report settings and also copied by the
        /// form overload of UseDataFrom. Whichever of the two runs last decides the value.
        /// </summary>
        public string FooterInfo1
        {
            get { return (string)GetValue(FooterInfo1Property); }
            set { SetValue(FooterInfo1Property, value); }
        }


        public string FooterInfo2
        {
            get { return (string)GetValue(FooterInfo2Property); }
            set { SetValue(FooterInfo2Property, value); }
        }


        /// <summary>
        /// Only the Loaded handler assigns this; neither UseDataFrom overload copies a company
        /// name.
        /// </summary>
        public string CompanyName
        {
            get { return (string)GetValue(CompanyNameProperty); }
            set { SetValue(CompanyNameProperty, value); }
        }


        /// <summary>
        /// Setting the URI also rebuilds LogoImage, so changing the logo through this property
        /// keeps the URI and the bitmap in step.
        /// </summary>
        public Uri LogoUri
        {
            get
            {
                return pLogoUri;
            }
            set
            {
                pLogoUri = value;
                // A null URI clears the image instead of building a bitmap.
                if (value == null)
                {
                    LogoImage = null;
                }
                else
                {
                    // BitmapImage takes UriSource only inside a BeginInit/EndInit pair. EndInit
                    // completes initialization from the URI, and any exception it raises
                    // propagates to the caller of this setter.
                    BitmapImage tempLogo = new BitmapImage();
                    tempLogo.BeginInit();
                    tempLogo.UriSource = pLogoUri;
                    tempLogo.EndInit();
                    LogoImage = tempLogo;
                }
            }
        }


        /// <summary>
        /// A plain field-backed property that raises no change notification. For this reason the
        /// Loaded handler copies it into Image_Logo.Source by hand.
        /// </summary>
        public BitmapImage LogoImage
        {
            get
            {
                return pLogoImage;
            }
            set
            {
                pLogoImage = value;
            }
        }


        /// <summary>
        /// Registered default is 64. The Loaded handler replaces it with a width from the settings,
        /// and UseDataFrom copies the source form's width.
        /// </summary>
        public double LogoWidth
        {
            get { return (double)GetValue(LogoWidthProperty); }
            set { SetValue(LogoWidthProperty, value); }
        }


        public double LogoHeight
        {
            get { return (double)GetValue(LogoHeightProperty); }
            set { SetValue(LogoHeightProperty, value); }
        }
        #endregion


        #region Data binding

        /// <summary>
        /// Copies every field from an input form onto this print layout, each through the setters
        /// above. Integer and bit codes are turned back into checked radio buttons and check boxes,
        /// so a code the setters do not know clears or skips its controls. CompanyName is not
        /// copied.
        /// </summary>
        public void UseDataFrom(HydrantInputFormV01 Source)
        {
            this.TheDistrict               = Source.TheDistrict;
            this.Street                    = Source.Street;
            this.CustomerHint              = Source.CustomerHint;
            this.ValvesNo                  = Source.ValvesNo;
            // From here on, values pass through the control-backed setters, which depend on the
            // controls created in the constructor.
            this.PlumbingFixtures          = Source.PlumbingFixtures;
            this.Manufacturer              = Source.Manufacturer;
            this.Material                  = Source.Material;
            this.PN                        = Source.PN;
            this.DN                        = Source.DN;
            this.OverallLength             = Source.OverallLength;
            this.LineDimension             = Source.LineDimension;
            this.SpecialFunction           = Source.SpecialFunction;
            this.SpecialFunction_VentNo    = Source.SpecialFunction_VentNo;
            this.SpecialFunction_FlushNo   = Source.SpecialFunction_FlushNo;
            this.InstallationDate          = Source.InstallationDate;
            this.DateDecommissioning       = Source.DateDecommissioning;
            this.NextTest                  = Source.NextTest;
            this.Underfloor                = Source.Underfloor;
            this.AboveFloor                = Source.AboveFloor;
            this.Defect                    = Source.Defect;
            this.TestCycle                 = Source.TestCycle;
            this.FittingDescription1       = Source.FittingDescription1;
            this.FittingDescription2       = Source.FittingDescription2;
            this.WrittenReportOfDefectsNo  = Source.WrittenReportOfDefectsNo;
            this.WrittenIncidentReportNo   = Source.WrittenIncidentReportNo;
            this.OtherSteps                = Source.OtherSteps;
            this.CheckAtDate               = Source.CheckAtDate;
            this.TesterName                = Source.TesterName;
            this.VisaStamp                 = Source.VisaStamp;
            this.FooterInfo1               = Source.FooterInfo1;
            this.FooterInfo2               = Source.FooterInfo2;
            this.LogoWidth                 = Source.LogoWidth;
            this.LogoHeight                = Source.LogoHeight;
            // Assigned last. Its setter builds a new bitmap from the URI, or clears LogoImage when
            // Source.LogoUri is null.
            this.LogoUri                   = Source.LogoUri;
        }


        /// <summary>
        /// Fills the form from the hydrant report row that SelectHydrantReport returns for
        /// recordID. Each value is unboxed with a cast that must match the column's stored type
        /// exactly, and only the three date columns are tested for DBNull. Logo, footer and company
        /// fields are left untouched.
        /// </summary>
        public void UseDataFrom(TELTAVIODataAdapter dataAdapter, ulong recordID)
        {
            DataRow hydrantReportRow = dataAdapter.SelectHydrantReport(recordID);
            this.TheDistrict               = (string)hydrantReportRow["HR_TheDistrict"];
            // Street is read from a column named plainly Street, while the other fields use the
            // HR_ prefix.
            this.Street                    = (string)hydrantReportRow["Street"];
            this.CustomerHint              = (string)hydrantReportRow["HR_CustomerHint"];
            this.ValvesNo                  = (string)hydrantReportRow["HR_ValvesNo"];
            // Unboxes to short and then widens to int. A column value of 2, for example, checks
            // the above-floor button through the PlumbingFixtures setter.
            this.PlumbingFixtures          = (short)hydrantReportRow["HR_PlumbingFixtures"];
            this.Manufacturer              = (short)hydrantReportRow["HR_Manufacturer"];
            this.Material                  = (short)hydrantReportRow["HR_Material"];
            this.PN                        = (short)hydrantReportRow["HR_PN"];
            this.DN                        = (short)hydrantReportRow["HR_DN"];
            this.OverallLength             = (short)hydrantReportRow["HR_OverallLength"];
            this.LineDimension             = (short)hydrantReportRow["HR_LineDimension"];
            // HR_SpecialFunction must be stored as a byte. Its bits go straight to the four
            // special-function check boxes, so 0x04 checks only CheckBox_Flush.
            this.SpecialFunction           = (byte)hydrantReportRow["HR_SpecialFunction"];
            this.SpecialFunction_VentNo    = (string)hydrantReportRow["HR_SpecialFunction_VentNo"];
            this.SpecialFunction_FlushNo   = (string)hydrantReportRow["HR_SpecialFunction_FlushNo"];
            // Dates may be absent: a DBNull value becomes null instead of reaching the DateTime
            // unboxing, which would throw InvalidCastException.
            if (hydrantReportRow["HR_InstallationDate"] is DBNull)
            {
                this.InstallationDate      = null;
            }
            else
            {
                this.InstallationDate      = (DateTime)hydrantReportRow["HR_InstallationDate"];
            }
            if (hydrantReportRow["HR_DateDecommissioning"] is DBNull)
            {
                this.DateDecommissioning   = null;
            }
            else
            {
                this.DateDecommissioning   = (DateTime)hydrantReportRow["HR_DateDecommissioning"];
            }
            this.NextTest                  = (string)hydrantReportRow["HR_NextTest"];
            // Unboxed as ushort, so the column must hold UInt16 values. A stored 0x0003 checks
            // dust cover and function check.
            this.Underfloor                = (ushort)hydrantReportRow["HR_Underfloor"];
            this.AboveFloor                = (ushort)hydrantReportRow["HR_AboveFloor"];
            this.Defect                    = (short)hydrantReportRow["HR_Defect"];
            // TestCycle expects the raw cycle value 1, 4 or 8 in the column; any other number
            // clears the cycle buttons.
            this.TestCycle                 = (short)hydrantReportRow["HR_TestCycle"];
            this.FittingDescription1       = (string)hydrantReportRow["HR_FittingDescription1"];
            this.FittingDescription2       = (string)hydrantReportRow["HR_FittingDescription2"];
            this.WrittenReportOfDefectsNo  = (string)hydrantReportRow["HR_WrittenReportOfDefectsNo"];
            this.WrittenIncidentReportNo   = (string)hydrantReportRow["HR_WrittenIncidentReportNo"];
            // The row's OtherSteps bits drive the four other-steps boxes; 0x0008 alone checks only
            // network correction.
            this.OtherSteps                = (ushort)hydrantReportRow["HR_OtherSteps"];
            if (hydrantReportRow["HR_CheckAtDate"] is DBNull)
            {
                this.CheckAtDate           = null;
            }
            else
            {
                this.CheckAtDate           = (DateTime)hydrantReportRow["HR_CheckAtDate"];
            }
            this.TesterName                = (string)hydrantReportRow["HR_TesterName"];
            this.VisaStamp                 = (string)hydrantReportRow["HR_VisaStamp"];
        }
        #endregion


        /// <summary>
        /// Runs when the grid is loaded and applies report settings. It uses the hydrant-report
        /// logo if one is configured and the default logo otherwise, then sets the footer lines and
        /// company name. Finally it pushes the logo image and size into Image_Logo. Any exception,
        /// such as from a null ProgramOptions or a malformed path, is logged rather than rethrown.
        /// </summary>
        private void Grid_HydrantMeasureReport_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Records whether the hydrant-report settings supplied a logo path, which decides
                // whether the default logo is tried.
                bool loaded = false;

                // Every branch ends with LogoUri set from the settings or set to null. A logo
                // copied earlier by UseDataFrom therefore does not survive this handler.
                if (string.IsNullOrEmpty(ProgramOptions.Settings.HydrantReport.LogoPath))
                {
                    this.LogoUri = null;
                }
                else
                {
                    loaded = true;
                    // UriKind.Absolute makes the Uri constructor throw UriFormatException for a
                    // relative path. That skips everything below and ends in the catch block.
                    this.LogoUri = new Uri(ProgramOptions.Settings.HydrantReport.LogoPath, UriKind.Absolute);
                }
                // The hydrant-report size is applied even when no hydrant-report logo path is set.
                // It is kept unless the default logo below replaces it.
                this.LogoWidth  = ProgramOptions.Settings.HydrantReport.LogoSize.Width;
                this.LogoHeight = ProgramOptions.Settings.HydrantReport.LogoSize.Height;

                if (!loaded)
                {
                    // The default logo and its own size are used only when the hydrant-report path
                    // was empty. Its size then overrides the width and height set just above.
                    if (!string.IsNullOrEmpty(ProgramOptions.Settings.DefaultLogoPath))
                    {
                        loaded = true;
                        this.LogoUri = new Uri(ProgramOptions.Settings.DefaultLogoPath, UriKind.Absolute);
                        this.LogoWidth = ProgramOptions.Settings.DefaultlogoSize.Width;
                        this.LogoHeight = ProgramOptions.Settings.DefaultlogoSize.Height;
                    }
                }
                // Footer and company text always come from the hydrant-report settings, whichever
                // logo was chosen.
                this.FooterInfo1  = ProgramOptions.Settings.HydrantReport.Info1;
                this.FooterInfo2  = ProgramOptions.Settings.HydrantReport.Info2;
                this.CompanyName  = ProgramOptions.Settings.HydrantReport.Company;

                // With no logo configured, LogoImage is null here, so the image control gets no
                // source while still taking the configured width and height.
                Image_Logo.Source = this.LogoImage;
                Image_Logo.Width = this.LogoWidth;
                Image_Logo.Height = this.LogoHeight;
            }
            catch (Exception ex)
            {
                // Logs the error under a fixed label string together with the message and
                // exception. The handler then returns normally, keeping whatever values were
                // assigned before the failure.
                SK.UserMessage.UserMessages.ErrorLog(
                    "HydrantInputFormV01PrintContent.Window_Loaded",
                    ex.Message,
                    ex);
            }
        }
    }
}
