using System;
using System.Collections.Generic;
using System.Linq;
using TELTAVIO.Gui;
using System.Windows;

namespace ZenveRex.NormTests.G469
{
    /// <summary>
    /// Provides access to all data that are required to perform, document and evaluate a norm test on a pipe based on the German G 469 (Dec. 2010).
    /// </summary>
    public class G469Test
    {
        /// <summary>
        /// the database index of the test to save the results of the test to
        /// </summary>
        private ulong _RecordID;

        /// <summary>
        /// the begin point of time of a long-term measurement that includes a norm test
        /// </summary>
        private DateTime pMeassureBegin;
        /// <summary>
        /// the end point of time of a long-term measurement that includes a norm test
        /// </summary>
        private DateTime pMeassureEnd;

        /// <summary>
        /// the point of time when the strength test is planned to begin; is empty if the test is not scheduled
        /// </summary>
        private DateTime pStrengthTestEnd;
        /// <summary>
        /// the point of time when the contraction time is planned to begin; is empty if the test is not scheduled
        /// </summary>
        private DateTime pContractionTimeEnd;
        /// <summary>
        /// the point of time when the leak testing time is planned to begin; is empty if the test is not scheduled
        /// </summary>
        private DateTime pLeakTestingTimeEnd;

        /// <summary>
        /// logo image displayed on the page header
        /// </summary>
        private Uri _HeadLine_LogoPath;
        /// <summary>
        /// max size of logo image displayed on the page header
        /// </summary>
        private Size _HeadLine_LogoSize;
        /// <summary>
        /// address of the customer for printing
        /// </summary>
        private string _HeadLine_Address1;
        /// <summary>
        /// address of the customer for printing
        /// </summary>
        private string _HeadLine_Address2;

        /// <summary>
        /// the date and time when the test took place
        /// </summary>
        private DateTime _TestDateTime;

        /// <summary>
        /// method of norm test (related to the pipe diameter)
        /// </summary>
        private G469TestType pSelectedTestType = G469TestType.MainPipe;
        /// <summary>
        /// index of the diameter of the pipe the norm test has been applied to (in values as defined in ZenveRex.NormTests.G469.G469Test.PipeDiameters)
        /// </summary>
        private int pSelectedPipeDiameterIndex = -1;
        /// <summary>
        /// the length of the pipe the norm test has been applied to (in metres)
        /// </summary>
        private float pSelectedTestLenghth = 0;
        /// <summary>
        /// the location (address) of the pipe the test has been applied to
        /// </summary>
        private string _TestLocation;
        /// <summary>
        /// the street address of the customer
        /// </summary>
        private string _Street;
        /// <summary>
        /// the customer's company name
        /// </summary>
        private string _Company;
        /// <summary>
        /// the name of the person that has performed the norm test
        /// </summary>
        private string _ExecuterName;
        /// <summary>
        /// the customer's order number to reference / identify
        /// </summary>
        private string _OrderNumber;

        /// <summary>
        /// the chart containing the trends of monitored devices for the test (optional)
        /// </summary>
        private LineChart _Chart;

        /// <summary>
        /// Initializes a new norm test using the G469-2010 method.
        /// </summary>
        public G469Test()
        {
            this.Initialize();
        }

        /// <summary>
        /// the database index of the test to save the results of the test to
        /// </summary>
        public ulong RecordID
        {
            get
            {
                return this._RecordID;
            }
            set
            {
                this._RecordID = value;
            }
        }

        /// <summary>
        /// logo image displayed on the page header
        /// </summary>
        public Uri HeadLine_LogoPath
        {
            get
            {
                return this._HeadLine_LogoPath;
            }
            set
            {
                this._HeadLine_LogoPath = value;
            }
        }

        /// <summary>
        /// max size of logo image displayed on the page header
        /// </summary>
        public Size HeadLine_LogoSize
        {
            get
            {
                return this._HeadLine_LogoSize;
            }
            set
            {
                this._HeadLine_LogoSize = value;
            }
        }

        /// <summary>
        /// address of the customer for printing
        /// </summary>
        public string HeadLine_Address1
        {
            get
            {
                return this._HeadLine_Address1;
            }
            set
            {
                this._HeadLine_Address1 = value;
            }
        }

        /// <summary>
        /// address of the customer for printing
        /// </summary>
        public string HeadLine_Address2
        {
            get
            {
                return this._HeadLine_Address2;
            }
            set
            {
                this._HeadLine_Address2 = value;
            }
        }

        /// <summary>
        /// the date and time when the test took place
        /// </summary>
        public DateTime TestDateTime
        {
            get
            {
                return this._TestDateTime;
            }
            set
            {
                this._TestDateTime = value;
            }
        }

        /// <summary>
        /// method of norm test (related to the pipe diameter)
        /// </summary>
        public G469TestType SelectedTestType
        {
            get
            {
                return this.pSelectedTestType;
            }
            set
            {
                this.pSelectedTestType = value;
                // The list of allowed diameters depends on the test type, so it is rebuilt on
                // every set. The selected diameter index is kept, so it may then point to another
                // diameter or lie outside the new list, in which case SelectedPipeDiameter returns
                // null.
                this.RefreshSelectedTestType();
            }
        }

        /// <summary>
        /// the localization key text for the SelectedTestType
        /// </summary>
        public TextDataItem SelectedTestTypeText
        {
            get
            {
                TextDataItem value = null;
                switch (this.SelectedTestType)
                {
                    // The indexes 0 and 1 depend on the order of TestTypes. Reordering that array
                    // changes the text shown here.
                    case G469TestType.MainPipe:
                        value = G469Test.TestTypes[0];
                        break;
                    case G469TestType.HouseConnection:
                        value = G469Test.TestTypes[1];
                        break;
                }
                return value;
            }
        }

        /// <summary>
        /// pipe diameters (in mm) to test the norm on
        /// </summary>
        public float[] PipeDiameters
        {
            get;
            private set;
        }

        /// <summary>
        /// pipe diameter (in mm) the required norm test has been applied to
        /// </summary>
        public float? SelectedPipeDiameter
        {
            get
            {
                // A negative index means no diameter is selected. An index past the end can remain
                // after the test type has changed.
                if (this.PipeDiameters == null || this.pSelectedPipeDiameterIndex < 0 || this.pSelectedPipeDiameterIndex >= this.PipeDiameters.Length)
                {
                    return null;
                }
                else
                {
                    return this.PipeDiameters[this.pSelectedPipeDiameterIndex];
                }
            }
            set
            {
                if (value.HasValue)
                {
                    // The value must equal a table diameter exactly, such as 63 or 110. Until
                    // SelectedTestType has been set, PipeDiameters is empty, so any non-null value
                    // throws here.
                    int index = Array.IndexOf(this.PipeDiameters, (float)value);
                    if (index < 0)
                        throw new Exception(string.Format("Der Rohrdurchmesser {0}mm ist unzulässig.", value.Value));
                    this.pSelectedPipeDiameterIndex = index;
                }
                else
                {
                    // Null clears the selection, and the time lookups then return zeros.
                    this.pSelectedPipeDiameterIndex = -1;
                }
            }
        }

        /// <summary>
        /// length (in metres) of the pipe the required norm test has been applied to
        /// </summary>
        public float SelectedTestLength
        {
            get
            {
                return this.pSelectedTestLenghth;
            }
            set
            {
                this.pSelectedTestLenghth = value;
            }
        }

        /// <summary>
        /// the location (address) of the pipe the test has been applied to
        /// </summary>
        public string TestLocation
        {
            get
            {
                return this._TestLocation;
            }
            set
            {
                this._TestLocation = value;
            }
        }

        /// <summary>
        /// the street address of the customer
        /// </summary>
        public string Street
        {
            get
            {
                return this._Street;
            }
            set
            {
                this._Street = value;
            }
        }

        /// <summary>
        /// the customer's company name
        /// </summary>
        public string Company
        {
            get
            {
                return this._Company;
            }
            set
            {
                this._Company = value;
            }
        }

        /// <summary>
        /// the name of the person that has performed the norm test
        /// </summary>
        public string ExecuterName
        {
            get
            {
                return this._ExecuterName;
            }
            set
            {
                this._ExecuterName = value;
            }
        }

        /// <summary>
        /// the customer's order number to reference / identify
        /// </summary>
        public string OrderNumber
        {
            get
            {
                return this._OrderNumber;
            }
            set
            {
                this._OrderNumber = value;
            }
        }

        /// <summary>
        /// the volume of power that is necessary to bring the required test result
        /// </summary>
        public SingleRange PowerVolume
        {
            get
            {
                return this.GetPowerVolume();
            }
        }

        /// <summary>
        /// the chart containing the trends of monitored devices for the test (optional)
        /// </summary>
        public LineChart Chart
        {
            get
            {
                return this._Chart;
            }
            set
            {
                this._Chart = value;
            }
        }

        /// <summary>
        /// the begin point of time of a long-term measurement that includes a norm test
        /// </summary>
        public DateTime MeassureBegin
        {
            get
            {
                return this.pMeassureBegin;
            }
            set
            {
                this.pMeassureBegin = value;
            }
        }

        /// <summary>
        /// the end point of time of a long-term measurement that includes a norm test
        /// </summary>
        public DateTime MeassureEnd
        {
            get
            {
                return this.pMeassureEnd;
            }
            set
            {
                this.pMeassureEnd = value;
            }
        }

        /// <summary>
        /// the begin point of time of the strength test during the measurement; is empty if the test is not scheduled
        /// </summary>
        public DateTime StrengthTestBegin
        {
            get
            {
                return this.pStrengthTestEnd;
            }
            set
            {
                this.pStrengthTestEnd = value;
            }
        }

        /// <summary>
        /// the begin point of time of the contraction time during the measurement; is empty if the test is not scheduled
        /// </summary>
        public DateTime ContractionTimeBegin
        {
            get
            {
                return this.pContractionTimeEnd;
            }
            set
            {
                this.pContractionTimeEnd = value;
            }
        }

        /// <summary>
        /// the begin point of time of the leak testing time during the measurement; is empty if the test is not scheduled
        /// </summary>
        public DateTime LeakTestingTimeBegin
        {
            get
            {
                return this.pLeakTestingTimeEnd;
            }
            set
            {
                this.pLeakTestingTimeEnd = value;
            }
        }

        public SingleRange GetPowerVolume()
        {
            // Returns the first main-pipe row whose diameter matches and whose length range
            // contains the selected length. For any other test type, or when no row matches or no
            // diameter is selected, the result is null.
            if (this.SelectedPipeDiameter.HasValue)
            {
                switch (this.SelectedTestType)
                {
                    case G469TestType.MainPipe:
                        foreach (MainPipeTestTimeRow testTimeRow in G469Test.TestTimes_MainPipe)
                        {
                            if (testTimeRow.Diameter == this.SelectedPipeDiameter.Value && testTimeRow.MaximumTestLength.IsInRange(this.SelectedTestLength))
                            {
                                return testTimeRow.PowerVolume;
                            }
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the required durations of the three phases, in minutes. The first matching row
        /// wins, so the length ranges of one diameter must not overlap. All outputs stay 0 when
        /// nothing matches.
        /// </summary>
        public void GetTestTimes(out float strengthTestTime, out float contractionTime, out float leakTestingTime)
        {
            strengthTestTime = 0;
            contractionTime = 0;
            leakTestingTime = 0;

            if (this.SelectedPipeDiameter.HasValue)
            {
                switch (this.SelectedTestType)
                {
                    case G469TestType.MainPipe:
                        foreach (MainPipeTestTimeRow testTimeRow in G469Test.TestTimes_MainPipe)
                        {
                            if (testTimeRow.Diameter == this.SelectedPipeDiameter.Value && testTimeRow.MaximumTestLength.IsInRange(this.SelectedTestLength))
                            {
                                // Main-pipe table values are in hours and are converted to
                                // minutes. For example, the 110 mm row for 151 to 470 m (1, 2, 3)
                                // gives 60, 120 and 180 minutes.
                                strengthTestTime = testTimeRow.StrengthTest * 60;
                                contractionTime = testTimeRow.ContractionTime * 60;
                                leakTestingTime = testTimeRow.LeakTesting * 60;
                                return;
                            }
                        }
                        break;
                    case G469TestType.HouseConnection:
                        foreach (HouseConnectionTestTimeRow testTimeRow in G469Test.TestTimes_HouseConnection)
                        {
                            if (testTimeRow.Diameter == this.SelectedPipeDiameter.Value && testTimeRow.MaximumTestLength.IsInRange(this.SelectedTestLength))
                            {
                                // House-connection table values are already in minutes. For
                                // example, 63 mm below 50 m gives 15, 30 and 45.
                                strengthTestTime = testTimeRow.StrengthTest;
                                contractionTime = testTimeRow.ContractionTime;
                                leakTestingTime = testTimeRow.LeakTesting;
                                return;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Checks that the required phases fit, in order, inside the measured interval: strength
        /// test, then contraction time, then leak test. Phases may touch, and each one may end
        /// exactly where the next begins. It stops at the first failure, so at most one
        /// localization key is returned.
        /// </summary>
        public Boolean Check(out String[] errorDescriptions)
        {
            List<String> errorStrings = new List<String>();
            try
            {
                float strengthTestTime, contractionTime, leakTestingTime;
                // Zero durations, when no table row matches, reduce each phase to its begin time,
                // so only the order and the bounds of the begin times are checked.
                this.GetTestTimes(out strengthTestTime, out contractionTime, out leakTestingTime);

                DateTime leakTestingTime_End = this.LeakTestingTimeBegin.AddMinutes(leakTestingTime);
                DateTime contractionTimeBegin_End = this.ContractionTimeBegin.AddMinutes(contractionTime);
                DateTime strengthTestTimeEnd = this.StrengthTestBegin.AddMinutes(strengthTestTime);

                if (this.LeakTestingTimeBegin < this.MeassureBegin || leakTestingTime_End > this.MeassureEnd)
                {
                    errorStrings.AddRange(new String[] { "G469_Result_LeakTestingIncomplete" });
                    return false;
                }
                // Contraction must be finished before the leak test starts.
                if (contractionTimeBegin_End > this.LeakTestingTimeBegin)
                {
                    errorStrings.AddRange(new String[] { "G469_Result_LeakTestingMustAfterContraction" });
                    return false;
                }
                if (this.ContractionTimeBegin < this.MeassureBegin || contractionTimeBegin_End > this.MeassureEnd)
                {
                    errorStrings.AddRange(new String[] { "G469_Result_ContractionTimeIncomplete" });
                    return false;
                }
                // The strength test must be finished before contraction starts.
                if (strengthTestTimeEnd > this.ContractionTimeBegin)
                {
                    errorStrings.AddRange(new String[] { "G469_Result_ContractionMustAfterStrengthTest" });
                    return false;
                }
                if (this.StrengthTestBegin < this.MeassureBegin || strengthTestTimeEnd > this.MeassureEnd)
                {
                    errorStrings.AddRange(new String[] { "G469_Result_StrengthTestIncomplete" });
                    return false;
                }
            }
            finally
            {
                // Runs on every return and on exceptions, so the out parameter is always assigned.
                // It is empty when the check passes.
                errorDescriptions = errorStrings.ToArray();
            }
            return true;
        }

        #region fields

        /// <summary>
        /// values of available pipe diameters to select for the norm test
        /// </summary>
        public static readonly MainPipeTestTimeRow[] TestTimes_MainPipe = new MainPipeTestTimeRow[]{
            new MainPipeTestTimeRow(63, new SingleRange(51, 480), new SingleRange(100 * 10e-4f, 1000 * 10e-4f), 1,  2, 1),
            new MainPipeTestTimeRow(63, new SingleRange(481, 1440), new SingleRange(1000 * 10e-4f, 3000 * 10e-4f), 1,  2, 3),

            new MainPipeTestTimeRow(110, new SingleRange(  0, true, 150, false), new SingleRange(0, true, 1000 * 10e-4f, false), 1,  2, 1), 
            new MainPipeTestTimeRow(110, new SingleRange(151, 470),  new SingleRange(1000 * 10e-4f, 3000 * 10e-4f),  1,  2,   3), 
            new MainPipeTestTimeRow(110, new SingleRange(471, 940),  new SingleRange(3000 * 10e-4f, 6000 * 10e-4f),  1,  2,   6), 
            new MainPipeTestTimeRow(110, new SingleRange(941, 1880), new SingleRange(6000 * 10e-4f, 12000 * 10e-4f), 1,  2,  12), 
            new MainPipeTestTimeRow(110, new SingleRange(1881, 3770), new SingleRange(12000 * 10e-4f, 24000 * 10e-4f), 1,  2,  24), 
            
            new MainPipeTestTimeRow(160, new SingleRange(  0, true,   70, false), new SingleRange(0, true, 1000 * 10e-4f, false), 1,  2, 1), 
            new MainPipeTestTimeRow(160, new SingleRange( 71,  220), new SingleRange(1000 * 10e-4f, 3000 * 10e-4f),  1,  2,   3), 
            new MainPipeTestTimeRow(160, new SingleRange(221,  440), new SingleRange(3000 * 10e-4f, 6000 * 10e-4f),  1,  2,   6), 
            new MainPipeTestTimeRow(160, new SingleRange(441,  890), new SingleRange(6000 * 10e-4f, 12000 * 10e-4f), 1,  2,  12), 
            new MainPipeTestTimeRow(160, new SingleRange(891, 1780), new SingleRange(12000 * 10e-4f, 24000 * 10e-4f), 1,  2,  24), 
            
            new MainPipeTestTimeRow(225, new SingleRange(  0, true,   30, false), new SingleRange(0, true, 1000 * 10e-4f, false), 1,  2, 1), 
            new MainPipeTestTimeRow(225, new SingleRange( 31,  110), new SingleRange(1000 * 10e-4f, 3000 * 10e-4f),  1,  2,   3), 
            new MainPipeTestTimeRow(225, new SingleRange(111,  220), new SingleRange(3000 * 10e-4f, 6000 * 10e-4f),  1,  2,   6), 
            new MainPipeTestTimeRow(225, new SingleRange(221,  450), new SingleRange(6000 * 10e-4f, 12000 * 10e-4f), 1,  2,  12), 
            new MainPipeTestTimeRow(225, new SingleRange(451,  900), new SingleRange(12000 * 10e-4f, 24000 * 10e-4f), 1,  2,  24) 
        };
        /// <summary>
        /// values of available pipe diameters to select for the norm test
        /// </summary>
        public static readonly HouseConnectionTestTimeRow[] TestTimes_HouseConnection = new HouseConnectionTestTimeRow[]{
            new HouseConnectionTestTimeRow(32, new SingleRange(  0, true, 30, false), 15,  5, 30),
            new HouseConnectionTestTimeRow(32, new SingleRange( 30, false, 200, false), 15,  30, 45),
            new HouseConnectionTestTimeRow(63, new SingleRange(  0, true, 50, false), 15,  30, 45),
            new HouseConnectionTestTimeRow(63, new SingleRange( 50, false, 200, false), 60,  120, 60)
        };        
        /// <summary>
        /// values of available norm test types to select
        /// </summary>
        public static readonly TextDataItem[] TestTypes = new TextDataItem[]
        {
			new TextDataItem("Header_G469_Type_MainPipe", G469TestType.MainPipe),
			new TextDataItem("Header_G469_Type_HouseConnection",G469TestType.HouseConnection),
		};

        #endregion

        #region private stuff

        /// <summary>
        /// Initializes this instance with sensible default values.
        /// </summary>
        private void Initialize()
        {
            // PipeDiameters starts empty rather than null, so lookups and IndexOf never see null
            // before a test type is set.
            this.TestDateTime = DateTime.Now;
            this.PipeDiameters = new float[0];
        }

        /// <summary>
        /// Refresh the values of PipeDiameters, since they can vary with different values of SelectedTestType.
        /// </summary>
        private void RefreshSelectedTestType()
        {
            int index;
            switch (this.SelectedTestType)
            {
                case G469TestType.MainPipe:
                    // 1. Find all different diameter values
                    IEnumerable<IGrouping<float, MainPipeTestTimeRow>> grouped = G469Test.TestTimes_MainPipe.GroupBy(item => item.Diameter).Select(dg => dg);
                    // GroupBy keeps the order in which each key first appears, so the diameters
                    // follow the table order: 63, 110, 160 and 225 for main pipes.
                    this.PipeDiameters = new float[grouped.Count()];

                    // 2. Retrieve the filtered diameter (column) values
                    index = 0;
                    foreach (IGrouping<float, MainPipeTestTimeRow> data in grouped)
                    {
                        this.PipeDiameters[index] = data.Key;
                        index++;
                    }
                    break;
                case G469TestType.HouseConnection:
                    // 1. Find all different diameter values
                    IEnumerable<IGrouping<float, HouseConnectionTestTimeRow>> groupedData = G469Test.TestTimes_HouseConnection.GroupBy(item => item.Diameter).Select(dg => dg);
                    // This gives 32 and 63 for house connections.
                    this.PipeDiameters = new float[groupedData.Count()];

                    // 2. Retrieve the filtered diameter (column) values
                    index = 0;
                    foreach (IGrouping<float, HouseConnectionTestTimeRow> data in groupedData)
                    {
                        this.PipeDiameters[index] = data.Key;
                        index++;
                    }
                    break;
                default:
                    // Unknown test types get no diameters, so no diameter can be selected.
                    this.PipeDiameters = new float[0];
                    break;
            }
        }

        #endregion private stuff
    }
}
