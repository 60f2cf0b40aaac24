/*
 * Holds the chart display settings for one record: for each of six measured quantities (pressure,
 * temperature, pulse, flow, turbidity, conductivity) it keeps an on/off flag, a line color and a
 * description. Both constructors give each quantity the same fixed color and leave every
 * description null. They differ only in whether all flags start true or are passed in.
 * EnabledCount works out how many lines are on from the flags. Assign copies every setting from
 * another instance but keeps this instance's RecordID.
 */
using System;

namespace TELTAVIO.Gui
{
    public class RecordLineState
    {
        /// <summary>
        /// Identifier of the record these settings belong to. Only the constructors write it,
        /// because its setter is private and Assign does not touch it.
        /// </summary>
        private UInt64 pRecordID;
        /// <summary>
        /// There is one flag per quantity, and a false flag leaves that line out of EnabledCount.
        /// </summary>
        private Boolean pIsPreasureEnabled;
        private Boolean pIsTemperatureEnabled;
        private Boolean pIsPulseEnabled;
        private Boolean pIsFlowEnabled;
        private Boolean pIsTurbidityEnabled;
        private Boolean pIsConductivityEnabled;
        /// <summary>
        /// Color and description fields come in pairs, one pair per quantity. Colors get defaults
        /// in the constructors, while descriptions stay null until they are set or copied by
        /// Assign.
        /// </summary>
        private System.Windows.Media.Color pFlowLineColor;
        private String pFlowLineDescription;
        private System.Windows.Media.Color pPressureLineColor;
        private String pPressureLineDescription;
        private System.Windows.Media.Color pPulseLineColor;
        private String pPulseLineDescription;
        private System.Windows.Media.Color pTempertureLineColor;
        private String pTempertureLineDescription;
        private System.Windows.Media.Color pTurbidityLineColor;
        private String pTurbidityLineDescription;
        private System.Windows.Media.Color pConductivityLineColor;
        private String pConductivityLineDescription;

        /// <summary>
        /// Starts with every quantity enabled, so EnabledCount reads 6 right after construction.
        /// </summary>
        public RecordLineState(UInt64 recordID)
        {
            RecordID = recordID;
            IsPreasureEnabled = true;
            IsTemperatureEnabled = true;
            IsPulseEnabled = true;
            IsFlowEnabled = true;
            IsTurbidityEnabled = true;
            IsConductivityEnabled = true;

            // This palette is the same as in the other constructor, so both start with identical
            // colors and the two lists must be changed together.
            PressureLineColor = System.Windows.Media.Colors.Red;
            TempertureLineColor = System.Windows.Media.Colors.Green;
            PulseLineColor = System.Windows.Media.Colors.Black;
            FlowLineColor = System.Windows.Media.Colors.Blue;
            TurbidityLineColor = System.Windows.Media.Colors.DarkViolet;
            ConductivityLineColor = System.Windows.Media.Colors.Orange;

        }
        /// <summary>
        /// Lets the caller choose which quantities start enabled, while taking the same default
        /// colors as the parameterless constructor. For example, passing true, true, true, false,
        /// false, false gives an EnabledCount of 3.
        /// </summary>
        public RecordLineState(UInt64 recordID,
              Boolean isPreasureEnabled,
                            Boolean isTemperatureEnabled,
                            Boolean isPulseEnabled,
                            Boolean isFlowEnabled,
                            Boolean isTurbidityEnabled,
                            Boolean isConductivityEnabled)
        {
            RecordID = recordID;
            IsPreasureEnabled = isPreasureEnabled;
            IsTemperatureEnabled = isTemperatureEnabled;
            IsPulseEnabled = isPulseEnabled;
            IsFlowEnabled = isFlowEnabled;
            IsTurbidityEnabled = isTurbidityEnabled;
            IsConductivityEnabled = isConductivityEnabled;

            PressureLineColor = System.Windows.Media.Colors.Red;
            TempertureLineColor = System.Windows.Media.Colors.Green;
            PulseLineColor = System.Windows.Media.Colors.Black;
            FlowLineColor = System.Windows.Media.Colors.Blue;
            TurbidityLineColor = System.Windows.Media.Colors.DarkViolet;
            ConductivityLineColor = System.Windows.Media.Colors.Orange;
        }
        /// <summary>
        /// Because the setter is private, only the constructors can write RecordID.
        /// </summary>
        public UInt64 RecordID
        {
            get { return pRecordID; }
            private set { pRecordID = value; }
        }
        public Boolean IsPreasureEnabled
        {
            get { return pIsPreasureEnabled; }
            set { pIsPreasureEnabled = value; }
        }

        public Boolean IsTemperatureEnabled
        {
            get { return pIsTemperatureEnabled; }
            set { pIsTemperatureEnabled = value; }
        }

        public Boolean IsPulseEnabled
        {
            get { return pIsPulseEnabled; }
            set { pIsPulseEnabled = value; }
        }

        public Boolean IsFlowEnabled
        {
            get { return pIsFlowEnabled; }
            set { pIsFlowEnabled = value; }
        }

        public Boolean IsTurbidityEnabled
        {
            get { return pIsTurbidityEnabled; }
            set { pIsTurbidityEnabled = value; }
        }

        public Boolean IsConductivityEnabled
        {
            get { return pIsConductivityEnabled; }
            set { pIsConductivityEnabled = value; }
        }

        /// <summary>
        /// Counts the true flags among the six, so the result is always between 0 and 6. It is
        /// recomputed on every read, so it follows later flag changes at once. Example: with
        /// pressure and flow enabled and the rest disabled, it yields 2.
        /// </summary>
        public int EnabledCount
        {
            get
            {
                int count = 0;
                if(IsPreasureEnabled)
                {
                    count++;
                }
                if (IsTemperatureEnabled)
                {
                    count++;
                }
                if (IsPulseEnabled)
                {
                    count++;
                }

                if (IsFlowEnabled)
                {
                    count++;
                }
                if (IsTurbidityEnabled)
                {
                    count++;
                }
                if (IsConductivityEnabled)
                {
                    count++;
                }
                return count;
            }
        }


        /// <summary>
        /// These are plain get/set accessors with no validation or change notification, so any
        /// color or null description is stored as given.
        /// </summary>
        public System.Windows.Media.Color FlowLineColor
        {
            get { return pFlowLineColor; }
            set { pFlowLineColor = value; }
        }

        public String FlowLineDescription
        {
            get { return pFlowLineDescription; }
            set { pFlowLineDescription = value; }
        }

        public System.Windows.Media.Color PressureLineColor
        {
            get { return pPressureLineColor; }
            set { pPressureLineColor = value; }
        }

        public String PressureLineDescription
        {
            get { return pPressureLineDescription; }
            set { pPressureLineDescription = value; }
        }

        public System.Windows.Media.Color PulseLineColor
        {
            get { return pPulseLineColor; }
            set { pPulseLineColor = value; }
        }

        public String PulseLineDescription
        {
            get { return pPulseLineDescription; }
            set { pPulseLineDescription = value; }
        }

        public System.Windows.Media.Color TempertureLineColor
        {
            get { return pTempertureLineColor; }
            set { pTempertureLineColor = value; }
        }

        public String TempertureLineDescription
        {
            get { return pTempertureLineDescription; }
            set { pTempertureLineDescription = value; }
        }

        public System.Windows.Media.Color TurbidityLineColor
        {
            get { return pTurbidityLineColor; }
            set { pTurbidityLineColor = value; }
        }

        public String TurbidityLineDescription
        {
            get { return pTurbidityLineDescription; }
            set { pTurbidityLineDescription = value; }
        }
        public System.Windows.Media.Color ConductivityLineColor
        {
            get { return pConductivityLineColor; }
            set { pConductivityLineColor = value; }
        }

        public String ConductivityLineDescription
        {
            get { return pConductivityLineDescription; }
            set { pConductivityLineDescription = value; }
        }

        /// <summary>
        /// Copies all six flags and all six color/description pairs from other, but not RecordID,
        /// so this instance keeps its own identity while taking on the other's appearance. other
        /// must not be null, or the first read throws a NullReferenceException. Colors are value
        /// structs and strings are immutable, so later changes to other's properties do not reach
        /// this instance.
        /// </summary>
        public void Assign(RecordLineState other)
        {
            IsPreasureEnabled = other.IsPreasureEnabled;
            IsTemperatureEnabled = other.IsTemperatureEnabled;
            IsPulseEnabled = other.IsPulseEnabled;
            IsFlowEnabled = other.IsFlowEnabled;
            IsTurbidityEnabled = other.IsTurbidityEnabled;
            IsConductivityEnabled = other.IsConductivityEnabled;
            // Line color
            PressureLineColor = other.PressureLineColor;
            PressureLineDescription = other.PressureLineDescription;
            TempertureLineColor = other.TempertureLineColor;
            TempertureLineDescription = other.TempertureLineDescription;
            PulseLineColor = other.PulseLineColor;
            PulseLineDescription = other.PulseLineDescription;
            FlowLineColor = other.FlowLineColor;
            FlowLineDescription = other.FlowLineDescription;
            TurbidityLineColor = other.TurbidityLineColor;
            TurbidityLineDescription = other.TurbidityLineDescription;
            ConductivityLineColor = other.ConductivityLineColor;
            ConductivityLineDescription = other.ConductivityLineDescription;
        }
    }
}
