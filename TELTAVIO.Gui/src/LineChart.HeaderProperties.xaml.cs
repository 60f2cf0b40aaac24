/*
 * Declares the WPF dependency properties of LineChart that hold its report header, summary figures
 * and live cursor readouts, plus two enums that name mouse modes. Each static field registers one
 * property when the class is first initialized, so every identifier exists before any chart is
 * built. Values are then stored per instance through GetValue and SetValue, or by bindings that
 * look up the registered name string. Only RecordSource and the two x-axis bounds carry change
 * callbacks, which pass edits to handlers in another part of the class; every other property is
 * plain storage that matters only where something reads or binds it.
 */
using TELTAVIO.Data;
using TELTAVIO.Data.NMEA;
using Microsoft.Win32;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Printing;

namespace TELTAVIO.Gui
{
    public partial class LineChart : Grid
    {
        #region public LineChart.GPSStart (DependencyProperty)

        /// <summary>
        /// GPS fix for the start of the log, typed as GPGGAData. Bindings and XAML use the
        /// registered name "HyDatLogGPSStart", not the field name. Registering the same name twice
        /// on LineChart would throw and fail the type's static initialization. The default is null,
        /// so readers must handle a chart with no fix.
        /// </summary>
        public static readonly DependencyProperty HyDatLogGPSStart_Property =
            DependencyProperty.Register("HyDatLogGPSStart",
                                        typeof(GPGGAData),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(null));
        #endregion

        #region public GPGGAData GPSStop (DependencyProperty)

        /// <summary>
        /// Counterpart holding the fix for the end of the log, with the same type and null default
        /// as the start property. Each is set on its own, so a log with only one fix leaves the
        /// other null.
        /// </summary>
        public static readonly DependencyProperty HyDatLogGPSStop_Property = 
            DependencyProperty.Register("HyDatLogGPSStop",
                                        typeof(GPGGAData),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(null));                         
        #endregion



        #region UserControls (Misctool)

        /// <summary>
        /// Total flow is held as ready-made text rather than a number. The empty-string default
        /// lets a bound text element show nothing before a value arrives, without any null
        /// handling.
        /// </summary>
        public static readonly DependencyProperty TotalFlow_Property =
            DependencyProperty.Register("TotalFlow",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty));


        /// <summary>
        /// Start value of a selected pressure difference, typed double? so that null can mean no
        /// selection yet. A plain double would default to 0, which could not be told apart from a
        /// real reading of zero.
        /// </summary>
        public static readonly DependencyProperty SelectedPreasureDiffBegin_Property =
            DependencyProperty.Register("SelectedPreasureDiffBegin",
                                        typeof(double?),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(null));


        /// <summary>
        /// End value of the same selection, also null by default. Begin and end are stored
        /// independently, and neither has a callback, so setting one changes neither the other nor
        /// SelectedPreasureDiff.
        /// </summary>
        public static readonly DependencyProperty SelectedPreasureDiffEnd_Property =
            DependencyProperty.Register("SelectedPreasureDiffEnd",
                                        typeof(double?),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(null));


        /// <summary>
        /// Holds the difference as a separate stored value, and nothing here computes it from begin
        /// and end. A caller that sets begin to 2.5 and end to 4.0 must also store 1.5 (or whatever
        /// sign it uses) here, or the three values disagree.
        /// </summary>
        public static readonly DependencyProperty SelectedPreasureDiff_Property =
            DependencyProperty.Register("SelectedPreasureDiff",
                                        typeof(double?),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(null));

        #endregion
        #region public String ChartTitle (DependencyProperty)

        /// <summary>
        /// The default title text shows until a caller or binding sets ChartTitle. All instances
        /// share this one default string object, which causes no trouble because strings are
        /// immutable.
        /// </summary>
        public static readonly DependencyProperty ChartTitle_Property =
            DependencyProperty.Register("ChartTitle", 
                                        typeof(String), 
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata("Chart Titel"));



        #endregion
        #region public Uri LogoPath (DependencyProperty)
        /// <summary>
        /// Logo location as a Uri. With a null default, an image bound to it has no source until a
        /// path is set.
        /// </summary>
        public static readonly DependencyProperty LogoPath_Property =
            DependencyProperty.Register("LogoPath", 
                                        typeof(Uri), 
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(null));
        #endregion
        #region public LogoWidth (DependencyProperty)
        /// <summary>
        /// The default must be a double literal. 64.0 works, but 64 would be boxed as an int, and
        /// WPF rejects a default whose type does not match the registered type, which would fail
        /// the whole type initialization.
        /// </summary>
        public static readonly DependencyProperty LogoWidth_Property =
            DependencyProperty.Register("LogoWidth",
                                        typeof(double),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(64.0));
        #endregion
        #region public LogoHeight (DependencyProperty)
        /// <summary>
        /// Uses the same 64.0 default as the width, so an unset logo is 64 by 64 units.
        /// </summary>
        public static readonly DependencyProperty LogoHeight_Property =
            DependencyProperty.Register("LogoHeight",
                                        typeof(double),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(64.0));
        #endregion
        #region public MesurementName (DependencyProperty)
        /// <summary>
        /// Measurement name as free text, empty by default so a bound label stays blank until it is
        /// set.
        /// </summary>
        public static readonly DependencyProperty MesurementName_Property =
            DependencyProperty.Register("MesurementName", 
                                        typeof(string), 
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty));
        #endregion
        #region public ExecuteFrom (DependencyProperty)
        /// <summary>
        /// Plain string with an empty default and no callback; a change shows up only where
        /// something binds or reads it.
        /// </summary>
        public static readonly DependencyProperty ExecuteFrom_Property =
            DependencyProperty.Register("ExecuteFrom",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty));
        #endregion
        #region public string ExecuteFor (DependencyProperty)
        /// <summary>
        /// Plain string stored the same way as ExecuteFrom, with no relation between the two
        /// enforced here.
        /// </summary>
        public static readonly DependencyProperty ExecuteFor_Property =
            DependencyProperty.Register("ExecuteFor",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public DateTime MeasureStartTime (DependencyProperty)
        /// <summary>
        /// DateTime.Now is evaluated once, when this static field is initialized. Every LineChart
        /// therefore shares that one default, the moment the type was loaded, not when a chart was
        /// created or a measurement began. Each chart needs an explicit value if the time matters.
        /// </summary>
        public static readonly DependencyProperty MeasureStartTime_Property =
            DependencyProperty.Register("MeasureStartTime",
                                        typeof(DateTime),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(DateTime.Now));
        #endregion
        #region public MeasureStopTime (DependencyProperty)
        /// <summary>
        /// Uses the same one-time default as the start time. On an unset chart the two differ only
        /// by the few ticks between the two field initializers, which gives a span of about zero.
        /// </summary>
        public static readonly DependencyProperty MeasureStopTime_Property =
            DependencyProperty.Register("MeasureStopTime",
                                        typeof(DateTime),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(DateTime.Now));
        #endregion
        #region public string MeasurementCount (DependencyProperty)
        /// <summary>
        /// The count is kept as text, so whoever sets it decides the number format, for example
        /// digit grouping. It is empty by default.
        /// </summary>
        public static readonly DependencyProperty MeasurementCount_Property =
            DependencyProperty.Register("MeasurementCount",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string MeasureInterval (DependencyProperty)
        /// <summary>
        /// Interval kept as preformatted text, like the count, so no unit or parsing is applied
        /// here.
        /// </summary>
        public static readonly DependencyProperty MeasureInterval_Property =
            DependencyProperty.Register("MeasureInterval",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string PreasureMinimum (DependencyProperty)
        /// <summary>
        /// Pressure extremes and their difference are stored as display strings. They are separate
        /// from the nullable numeric selection properties above, and changing one group does not
        /// update the other.
        /// </summary>
        public static readonly DependencyProperty PreasureMinimum_Property =
            DependencyProperty.Register("PreasureMinimum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string PreasureMaximum (DependencyProperty)
        /// <summary>
        /// Text counterpart of the minimum, empty until set.
        /// </summary>
        public static readonly DependencyProperty PreasureMaximum_Property =
            DependencyProperty.Register("PreasureMaximum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string PreasureDiff (DependencyProperty)
        /// <summary>
        /// Summary difference as text. No callback links it to the minimum and maximum strings, so
        /// it must be set alongside them.
        /// </summary>
        public static readonly DependencyProperty PreasureDiff_Property =
            DependencyProperty.Register("PreasureDiff",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string TemperatureMinimum (DependencyProperty)
        /// <summary>
        /// Temperature extremes as text. They are independent of SmallestTemperature and
        /// GreatestTemperature, which hold the same kind of figures as numbers.
        /// </summary>
        public static readonly DependencyProperty TemperatureMinimum_Property =
            DependencyProperty.Register("TemperatureMinimum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string TemperatureMaximum (DependencyProperty)
        /// <summary>
        /// Text maximum, empty by default, and not compared with the minimum anywhere here.
        /// </summary>
        public static readonly DependencyProperty TemperatureMaximum_Property =
            DependencyProperty.Register("TemperatureMaximum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string PulseSum (DependencyProperty)
        /// <summary>
        /// Pulse sum as formatted text; the numeric cursor value is held separately in
        /// MouseOverPulseValue.
        /// </summary>
        public static readonly DependencyProperty PulseSum_Property =
            DependencyProperty.Register("PulseSum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string FlowMinimum (DependencyProperty)
        /// <summary>
        /// Flow extremes as text, separate from the numeric SmallestFlow and GreatestFlow further
        /// down.
        /// </summary>
        public static readonly DependencyProperty FlowMinimum_Property =
            DependencyProperty.Register("FlowMinimum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string FlowMaximum (DependencyProperty)
        /// <summary>
        /// Text maximum for flow, set independently of the minimum.
        /// </summary>
        public static readonly DependencyProperty FlowMaximum_Property =
            DependencyProperty.Register("FlowMaximum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string TurbidityMinimum (DependencyProperty)
        /// <summary>
        /// Turbidity extremes as text, empty by default.
        /// </summary>
        public static readonly DependencyProperty TurbidityMinimum_Property =
            DependencyProperty.Register("TurbidityMinimum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string TurbidityMaximum (DependencyProperty)
        /// <summary>
        /// Text maximum for turbidity, set independently of the minimum.
        /// </summary>
        public static readonly DependencyProperty TurbidityMaximum_Property =
            DependencyProperty.Register("TurbidityMaximum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string ConductivityMinimum (DependencyProperty)
        /// <summary>
        /// Conductivity extremes as text, empty by default.
        /// </summary>
        public static readonly DependencyProperty ConductivityMinimum_Property =
            DependencyProperty.Register("ConductivityMinimum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public string ConductivityMaximum (DependencyProperty)
        /// <summary>
        /// Text maximum for conductivity, set independently of the minimum.
        /// </summary>
        public static readonly DependencyProperty ConductivityMaximum_Property =
            DependencyProperty.Register("ConductivityMaximum",
                                        typeof(string),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(string.Empty)); 
        #endregion
        #region public DataTable RecordSource (DependencyProperty)
        /// <summary>
        /// The data rows behind the chart. Assigning a new DataTable, or null, raises
        /// OnRecordSourceProperty_Changed with the old and new values. Assigning the same instance
        /// again raises nothing, and editing rows inside the current table is not a property
        /// change, so those edits need some other way to refresh.
        /// </summary>
        public static readonly DependencyProperty RecordSource_Property =
            DependencyProperty.Register("RecordSource",
                                        typeof(DataTable),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(null, OnRecordSourceProperty_Changed));
        #endregion

        #region public Nullable<float> XAxis_Minimum (DependencyProperty)
        /// <summary>
        /// Lower x-axis bound as float?, where null means no bound has been set. Plain
        /// PropertyMetadata is enough because only the change callback is needed. The callback
        /// fires only on a real change, for example null to 10, but not 10 to 10.
        /// </summary>
        public static readonly DependencyProperty XAxis_Minimum_Property =
            DependencyProperty.Register("XAxis_Minimum",
                                        typeof(Nullable<float>),
                                        typeof(LineChart),
                                        new PropertyMetadata(null, OnXAxis_MinimumValueChanged));
        #endregion
        #region public Nullable<float> XAxis_Maximum (DependencyProperty)

        /// <summary>
        /// Upper bound with its own callback. The two bounds are set independently and no coerce
        /// callback relates them, so any ordering between them depends on the handlers or the
        /// callers.
        /// </summary>
        public static readonly DependencyProperty XAxis_Maximum_Property =
            DependencyProperty.Register("XAxis_Maximum",
                                        typeof(Nullable<float>),
                                        typeof(LineChart),
                                        new PropertyMetadata(null, OnXAxis_MaximumValueChanged));
        #endregion
        #region public Nullable<double> SmallestFlow (DependencyProperty)
        /// <summary>
        /// Smallest flow as a number. The null default tells "no data" apart from a real zero flow.
        /// </summary>
        public static readonly DependencyProperty SmallestFlow_Property =
            DependencyProperty.Register("SmallestFlow",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region public Nullable<double> GreatestFlow (DependencyProperty)
        /// <summary>
        /// Greatest flow, with a null default, stored independently of the smallest.
        /// </summary>
        public static readonly DependencyProperty GreatestFlow_Property =
            DependencyProperty.Register("GreatestFlow",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region protected Nullable<double> SmallestTemperature (DependencyProperty)
        /// <summary>
        /// Numeric temperature minimum with a null default. The identifier field is public, so
        /// outside code can read and set it through GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty SmallestTemperature_Property =
            DependencyProperty.Register("SmallestTemperature",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region protected Nullable<double> GreatestTemperature (DependencyProperty)
        /// <summary>
        /// Numeric temperature maximum with the same null default and public identifier.
        /// </summary>
        public static readonly DependencyProperty GreatestTemperature_Property =
            DependencyProperty.Register("GreatestTemperature",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region public Nullable<uint> MouseOverXAxisIntervalStep (DependencyProperty) 
        /// <summary>
        /// Cursor position as an x-axis step index. Using uint? rules out negative steps, and null
        /// means no step is held.
        /// </summary>
        public static readonly DependencyProperty MouseOverXAxisIntervalStep_Property =
            DependencyProperty.Register("MouseOverXAxisIntervalStep",
                                        typeof(Nullable<uint>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<uint>)));
        #endregion
        #region MouseOverXAxisValue
        /// <summary>
        /// X-axis value under the pointer, or null when none is recorded.
        /// </summary>
        public static readonly DependencyProperty MouseOverXAxisValue_Property =
            DependencyProperty.Register("MouseOverXAxisValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverYAxisPercentValue
        /// <summary>
        /// Pointer height expressed as a percentage, or null when none is recorded.
        /// </summary>
        public static readonly DependencyProperty MouseOverYAxisPercentValue_Property =
            DependencyProperty.Register("MouseOverYAxisPercentValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region public MouseOverPreasureValue (DependencyProperty)
        /// <summary>
        /// Pressure reading at the pointer. Like the other mouse-over values, it is null until set.
        /// </summary>
        public static readonly DependencyProperty MouseOverPreasureValue_Property =
            DependencyProperty.Register("MouseOverPreasureValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region public MouseOverTemperatureValue (DependencyProperty)
        /// <summary>
        /// Temperature reading at the pointer, null until set.
        /// </summary>
        public static readonly DependencyProperty MouseOverTemperatureValue_Property =
            DependencyProperty.Register("MouseOverTemperatureValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region public MouseOverPulseValue (DependencyProperty)
        /// <summary>
        /// Pulse reading at the pointer, null until set.
        /// </summary>
        public static readonly DependencyProperty MouseOverPulseValue_Property =
            DependencyProperty.Register("MouseOverPulseValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region public MouseOverFlowValue (DependencyProperty)
        
        /// <summary>
        /// Flow reading at the pointer, null until set.
        /// </summary>
        public static readonly DependencyProperty MouseOverFlowValue_Property =
            DependencyProperty.Register("MouseOverFlowValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverXAxisDateTime
        /// <summary>
        /// Pointer x position as a time. DateTime? is used because DateTime itself has no empty
        /// value, so null is the only way to say "no time".
        /// </summary>
        public static readonly DependencyProperty MouseOverXAxisDateTime_Property =
            DependencyProperty.Register("MouseOverXAxisDateTime", typeof(Nullable<DateTime>), typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<DateTime>)));
	    #endregion
	    #region MouseOverPreasureIntervalValue
        /// <summary>
        /// Unlike its neighbours, this identifier field is private. Code outside LineChart cannot
        /// pass it to GetValue or SetValue, although the registered name is still global to the
        /// type.
        /// </summary>
        private static readonly DependencyProperty MouseOverPreasureIntervalValue_Property =
            DependencyProperty.Register("MouseOverPreasureIntervalValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverTemperatureIntervalValue
        /// <summary>
        /// Interval reading for temperature at the pointer, null by default like the other interval
        /// values.
        /// </summary>
        public static readonly DependencyProperty MouseOverTemperatureIntervalValue_Property =
            DependencyProperty.Register("MouseOverTemperatureIntervalValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverPulseValueIntervalvalue
        /// <summary>
        /// Interval reading for pulse at the pointer, null by default.
        /// </summary>
        public static readonly DependencyProperty MouseOverPulseIntervalValue_Property = 
            DependencyProperty.Register("MouseOverPulseIntervalValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverFlowValueIntevalvalue

        /// <summary>
        /// Interval reading for flow at the pointer, null by default.
        /// </summary>
        public static readonly DependencyProperty MouseOverFlowIntervalValue_Property =
            DependencyProperty.Register("MouseOverFlowIntervalValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverTurbidityIntervalValue
        /// <summary>
        /// Interval reading for turbidity at the pointer, null by default.
        /// </summary>
        public static readonly DependencyProperty MouseOverTurbidityIntervalValue_Property =
              DependencyProperty.Register("MouseOverTurbidityIntervalValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverTurbidityValue
        /// <summary>
        /// Turbidity reading at the pointer, null until set.
        /// </summary>
        public static readonly DependencyProperty MouseOverTurbidityValue_Property =
              DependencyProperty.Register("MouseOverTurbidityValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverConductivityIntervalValue
        /// <summary>
        /// Interval reading for conductivity at the pointer, null by default.
        /// </summary>
        public static readonly DependencyProperty MouseOverConductivityIntervalValue_Property =
              DependencyProperty.Register("MouseOverConductivityIntervalValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));
        #endregion
        #region MouseOverConducvityValue
        /// <summary>
        /// Conductivity reading at the pointer, null until set.
        /// </summary>
        public static readonly DependencyProperty MouseOverConductivityValue_Property =
              DependencyProperty.Register("MouseOverConductivityValue",
                                        typeof(Nullable<double>),
                                        typeof(LineChart),
                                        new FrameworkPropertyMetadata(default(Nullable<double>)));     
        #endregion

        /// <summary>
        /// The mouse action under way. None is fixed at 0, so a field of this type starts as None,
        /// and each later member takes the next integer in declaration order.
        /// </summary>
        enum MouseOperationType
        { 
                None = 0,
                /// <summary>
                /// Implicitly 1, with SelectXAxisRangeStop as 2. Inserting a member above here
                /// renumbers every later one, which matters wherever these values are stored or
                /// compared as integers.
                /// </summary>
                SelectXAxisRangeStart,
                SelectXAxisRangeStop,
                /// <summary>
                /// Implicitly 3.
                /// </summary>
                InsertTextMark,
                /// <summary>
                /// The four pressure-difference members take 4 through 7, one for each pairing of
                /// start or stop with down or up.
                /// </summary>
                InsertPresureDiffStart_Down,
                InsertPresureDiffStart_Up,
                InsertPresureDiffStop_Down,
                InsertPresureDiffStop_Up
        }

        /// <summary>
        /// A separate type from MouseOperationType, so its values cannot be mixed with the click
        /// modes without a cast.
        /// </summary>
        enum MouseMoveOperytionType
        { 
                None = 0,
                /// <summary>
                /// Implicitly 1, the only mode besides None.
                /// </summary>
                ShowLineInterval
        }
    }
}
