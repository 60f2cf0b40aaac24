/*
 * Polls a progress state object on a worker thread and turns it into a localized description plus
 * a percentage, which it hands to the window's SetProgressState about four times a second until
 * told to stop. The window starts the poller with one IProgressState, and its concrete type
 * decides how step names map to language keys. The same static LanguageManager is read from that
 * worker thread and from other classes. Also registers the window's dependency properties for
 * real-time values, paging, test protocol data and W400 results. Their registered names are what
 * XAML bindings refer to.
 */
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using TELTAVIO.Data;
using TELTAVIO.Data.NMEA;
using TELTAVIO.Devices;
using ZenveRex.ProgressStates;
using ZenveRex.NormTests.G469;
using TELTAVIO.Data.V3.Core;
using TELTAVIO.Gui;
using Microsoft.Win32;

using PELBEZA.ColorPicker;
using SK.Controls.TextBox.DNF4;
using PELBEZA.ProgressInterface;
using SK.UserMessage;
using TLM;
using System.Runtime.CompilerServices;

namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Types & Inner Classes

        /// <summary>
        /// Wraps a single polling thread. Start stores the state and launches the loop, Stop only
        /// raises a flag, and IsRunning reports whether the loop body is still active.
        /// </summary>
        private class ProgressStateViewerThread
        {
            #region [Construction ...]
            public ProgressStateViewerThread(MainWindow mainWin)
            {
                this.mainWin = mainWin;
            }
            #endregion

            #region member vars and references
            /// <summary>
            /// Target of every SetProgressState call made by the loop.
            /// </summary>
            private MainWindow mainWin;
            private Thread thread_worker;
            /// <summary>
            /// Volatile so the worker sees a Stop issued from another thread without locking. Start
            /// never clears the flag, so after Stop a later Start on the same instance exits its
            /// loop at once; each instance serves a single run.
            /// </summary>
            private volatile Boolean pDoStop = false;
            /// <summary>
            /// Set true by the worker when Run begins and false in its finally block, including
            /// after an exception.
            /// </summary>
            private volatile Boolean pIsRunning = false;
            private IProgressState progressState = null;
            #endregion

            #region Properties...
            public Boolean IsRunning { get { return pIsRunning; } }
            #endregion

            #region [Methods ...]
            /// <summary>
            /// The state is stored before the thread is created so that Run reads it on its first
            /// pass. The instance itself is passed as the thread argument because Run is static.
            /// </summary>
            public void Start(IProgressState progressState)
            {
                this.progressState = progressState;
                thread_worker = new Thread(Run);
                thread_worker.Start(this);
            }
            /// <summary>
            /// Does not wait for the thread. The loop notices the flag after its current pass and
            /// its 250 ms sleep, then reports 100 percent before ending. Poll IsRunning to know
            /// when it has finished.
            /// </summary>
            public void Stop()
            {
                pDoStop = true;
            }
            /// <summary>
            /// Each pass reads the overall percent, picks a description for the current step by the
            /// state's concrete type, and pushes both to the window. The description lives across
            /// passes, so a step with no matching case keeps showing the previous text.
            /// </summary>
            private static void Run(Object t_args)
            {
                ProgressStateViewerThread _me = null;
                IProgressState _progressState = null;
                try
                {
                    String _desc = string.Empty;
                    String _convert_base_desc = string.Empty;
                    String[] _convert_desc = null;
                    String _reorg_base_desc = string.Empty;
                    String[] _reorg_desc = null;
                    Debug.WriteLine("ProgressStateViewerThread.Run Thread gestartet...");
                    _me = (ProgressStateViewerThread)t_args;
                    // Set inside the try so that the finally block can clear it again whatever
                    // happens after the cast.
                    _me.pIsRunning = true;

                    _progressState = _me.progressState;
                    // Both templates expect {0} as the current step and {1} as the step maximum.
                    // For example, step 3 of 10 fills the placeholders with 3 and 10.
                    _convert_base_desc = MainWindow.MainLanguageManager["ProgressInfo_DownloadMeasures"];
                    _reorg_base_desc = MainWindow.MainLanguageManager["ProgressInfo_DownloadBlockData"];
                    while (_me.pDoStop == false)
                    {
                        // Percent comes from the state as a whole, not from the current step, so
                        // it keeps rising across step changes.
                        double _percent = (double) _progressState.ActualStatePercent;

                        // For a download, only the DownloadMeasurements and
                        // DownloadMeasurementData steps get text. Names are compared ignoring
                        // case. The other steps leave the last description in place.
                        if (_progressState is DownloadMeasurementsProgrssState)
                        {
                            if (String.Compare(_progressState.ActualProgressStep.Name, "DownloadMeasurements", true) ==
                                0)
                                _desc = String.Format(_convert_base_desc, _progressState.ActualProgressStep.ActualStep,
                                    _progressState.ActualProgressStep.MaximumStep);
                            else if (String.Compare(_progressState.ActualProgressStep.Name, "DownloadMeasurementData",
                                         true) == 0)
                                _desc = String.Format(_reorg_base_desc, _progressState.ActualProgressStep.ActualStep,
                                    _progressState.ActualProgressStep.MaximumStep);
                        } else
                        if (_progressState is ConvertProgrssState)
                        {
                            // The language lookups run once per run and the results are reused on
                            // later passes. The array is shared with the default-state branch, but
                            // a run polls one object whose type never changes, so only one branch
                            // ever fills it.
                            if (_convert_desc == null)
                            {
                                _convert_desc = new string[]
                                {
                                    MainLanguageManager["Info_Msg_ConvertLoggerData"],
                                    MainLanguageManager["Info_Msg_ConvertRecordData"],
                                    MainLanguageManager["Info_Msg_ConvertPreDatLogData"],
                                    MainLanguageManager["Info_Msg_ConvertHyDatLogData"],
                                    MainLanguageManager["Info_Msg_ConvertDatabase"]
                                };
                            }

                            // Each named conversion step uses its own template with current and
                            // maximum step counts. If no name matches and the state's step number
                            // is 2 or lower, the plain database-conversion message at index 4 is
                            // shown. Otherwise the previous text stays.
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ConvertDataLoggerInfo", true) == 0)
                                _desc = String.Format(_convert_desc[0], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ConvertRecord", true) == 0)
                                _desc = String.Format(_convert_desc[1], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ConvertPreDatLog", true) == 0)
                                _desc = String.Format(_convert_desc[2], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ConvertHyDatLog", true) == 0)
                                _desc = String.Format(_convert_desc[3], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStepNumber <= 2)
                                _desc = _convert_desc[4];
                        }
                        else
                        if (_progressState is DBReorganizeProgrssState)
                        {
                            // Array positions are fixed and the checks below rely on them. Index 8
                            // holds the V1 import message and index 2 the finish message.
                            if (_reorg_desc == null)
                            {
                                _reorg_desc = new string[]
                                {
                                    MainLanguageManager["Info_Msg_DBReorganizeIndexPreDatLog"],
                                    MainLanguageManager["Info_Msg_DBReorganizeIndexHyDatLog"],
                                    MainLanguageManager["Info_Msg_IndexFinish"],
                                    MainLanguageManager["Info_Msg_DBReorganizeLoggerInfo"],
                                    MainLanguageManager["Info_Msg_DBReorganizeRecords"],
                                    MainLanguageManager["Info_Msg_DBReorganizePreDatLog"],
                                    MainLanguageManager["Info_Msg_DBReorganizeHyDatLog"],
                                    MainLanguageManager["Info_Msg_DBReorganizeGPS"],
                                    MainLanguageManager["Info_Msg_DBImportHyDatLogV1Data"]
                                };
                            }

                            // Step names map to template indexes. The Finish step shows its text
                            // without placeholders, and any unmatched step keeps the previous
                            // description.
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "CreatePreDatLogIndex", true) == 0)
                                _desc = String.Format(_reorg_desc[0], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "CreateHyDatLogIndex", true) == 0)
                                _desc = String.Format(_reorg_desc[1], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ImportHyDatLogV1Data", true) == 0)
                                _desc = String.Format(_reorg_desc[8], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "Finish", true) == 0)
                                _desc = _reorg_desc[2];
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ReorganizationDataLoggerInfo", true) == 0)
                                _desc = String.Format(_reorg_desc[3], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ReorganizationRecords", true) == 0)
                                _desc = String.Format(_reorg_desc[4], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ReorganizationPreDatLog", true) == 0)
                                _desc = String.Format(_reorg_desc[5], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ReorganizationHyDatLog", true) == 0)
                                _desc = String.Format(_reorg_desc[6], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                            if (_progressState.ActualProgressStep != null && String.Compare(_progressState.ActualProgressStep.Name, "ReorganizationGPS", true) == 0)
                                _desc = String.Format(_reorg_desc[7], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                        }
                        else
                        if (_progressState is DefaultProgrssState)
                        {
                            // For the generic state, each step's name is itself the language key.
                            // The array is sized by the state's step count when first needed, and
                            // the current index selects the template.
                            int _index = ((DefaultProgrssState)_progressState).ActualProgressStepIndex;
                            if (_convert_desc == null)
                            {
                                _convert_desc = new string[((DefaultProgrssState)_progressState).ProgressStepCount];
                                for (int i = 0; i < _convert_desc.Length; i++)
                                    _convert_desc[i] = MainLanguageManager[((DefaultProgrssState)_progressState).GetProgressStepName(i)];
                            }
                            // An index outside the array, such as -1 before the first step, clears
                            // the description instead of throwing.
                            if (_index >= 0 && _index < _convert_desc.Length)
                                _desc = String.Format(_convert_desc[_index], _progressState.ActualProgressStep.ActualStep,
                                                _progressState.ActualProgressStep.MaximumStep);
                            else
                                _desc = String.Empty;
                        }
                        else
                        if (!String.IsNullOrEmpty(_progressState.InfoMessage)) _desc = _progressState.InfoMessage;

                        // SetProgressState ...
                        _me.mainWin.SetProgressState(_desc, _percent);

                        // Sleep ...warten
                        Thread.Sleep(250);
                    }
                    // Runs only after a normal stop. It leaves the display at 100 percent with no
                    // text. After an exception this final update is skipped.
                    _me.mainWin.SetProgressState(string.Empty, 100d);
                    Debug.WriteLine("ProgressView Ende");
                }
                catch (Exception ex)
                {
                    // Any failure inside the loop, such as a missing language key or a bad format
                    // template, ends polling for good and is only logged.
                    UserMessages.ErrorLog("ProgressView", "Unerwartete Ausnahme", ex);
                }
                finally
                {
                    // Clears IsRunning on every exit path so that callers waiting on it are not
                    // left hanging.
                    if (_me != null) _me.pIsRunning = false;
                }

                // These trace lines run outside the try block, after the running flag has already
                // been cleared.
                if (_progressState != null)
                    Debug.WriteLine(String.Format("[progressState]: Fertig={0}", _progressState.IsFinish));
                if (_me != null)
                    Debug.WriteLine(String.Format("Thread gestoppt = {0}", _me.pDoStop));
                Debug.WriteLine("ProgressStateViewerThread.Run Thread beendet...");
            }
            #endregion
        }

        /// <summary>
        /// Has the same parameters as SetProgressState: a description and a percent value.
        /// </summary>
        private delegate void ChangeProgressStateEventHandler(String description, double valuePercent);
        #endregion

        #region [Dependency Properties ...]
        /// <summary>
        /// WPF requires a default value of exactly the declared type, so the UInt32 cast is needed.
        /// A plain int literal would make the registration throw when the type initializes.
        /// </summary>
        private static readonly DependencyProperty RealTimeMeasurement_Interval_Property = DependencyProperty.Register("RealTimeMeasurement_Interval", typeof(UInt32), typeof(MainWindow), new FrameworkPropertyMetadata((UInt32)2000));
        /// <summary>
        /// The nullable float properties start at 0, not null, so the bound fields show zero until
        /// a real value is set. Assigned values must be float or null, because SetValue rejects
        /// other numeric types.
        /// </summary>
        private static readonly DependencyProperty RTMC_Value_Preasure_Property = DependencyProperty.Register("RTMC_Value_Preasure", typeof(Nullable<float>), typeof(MainWindow), new FrameworkPropertyMetadata((Nullable<float>)0));
        private static readonly DependencyProperty RTMC_Value_Preasure_Unit_Multi_Property = DependencyProperty.Register("RTMC_Value_Preasure_Unit_Multi", typeof(String), typeof(MainWindow), new FrameworkPropertyMetadata(string.Empty));
        private static readonly DependencyProperty RTMC_Value_Temperature_Property = DependencyProperty.Register("RTMC_Value_Temperature", typeof(Nullable<float>), typeof(MainWindow), new FrameworkPropertyMetadata((Nullable<float>)0));
        private static readonly DependencyProperty RTMC_Value_Pulse_Property = DependencyProperty.Register("RTMC_Value_Pulse", typeof(Nullable<UInt32>), typeof(MainWindow), new FrameworkPropertyMetadata((Nullable<UInt32>)0));
        private static readonly DependencyProperty RTMC_Value_Flow_Property = DependencyProperty.Register("RTMC_Value_Flow", typeof(Nullable<float>), typeof(MainWindow), new FrameworkPropertyMetadata((Nullable<float>)0));
        private static readonly DependencyProperty RTMC_Value_Turbidity_Property = DependencyProperty.Register("RTMC_Value_Turbidity", typeof(Nullable<float>), typeof(MainWindow), new FrameworkPropertyMetadata((Nullable<float>)0));
        private static readonly DependencyProperty RTMC_Value_Conductivity_Property = DependencyProperty.Register("RTMC_Value_Conductivity", typeof(Nullable<float>), typeof(MainWindow), new FrameworkPropertyMetadata((Nullable<float>)0));
        /// <summary>
        /// Default is 1000, stored as UInt32 for the same type-matching reason as the real-time
        /// interval.
        /// </summary>
        private static readonly DependencyProperty TCM_Interval_Property = DependencyProperty.Register("TCM_Interval", typeof(UInt32), typeof(MainWindow), new FrameworkPropertyMetadata((UInt32)1000));

        /// <summary>
        /// Public, unlike most of these fields, so that code outside the window can read or set the
        /// total flow sum through it.
        /// </summary>
        public static readonly DependencyProperty TotalFlowSum_Property = DependencyProperty.Register("TotalFlowSum", typeof(float),
           typeof(MainWindow), new FrameworkPropertyMetadata((float)0));
        #endregion

        #region Setup Language
        /// <summary>
        /// Created once per process and shared by every window and helper. It is indexed by
        /// language key and returns the localized text, which callers often use as a format
        /// template.
        /// </summary>
        public readonly static LanguageManager MainLanguageManager = new LanguageManager();
        #endregion

        #region Selected record
        /// <summary>
        /// The record count is UInt64 while its page fields are UInt32. Values passed to SetValue
        /// must match each field's own type exactly.
        /// </summary>
        private static readonly DependencyProperty Record_CountProperty = DependencyProperty.Register("Record_Count", typeof(UInt64), typeof(MainWindow), new FrameworkPropertyMetadata((UInt64)0));
        private static readonly DependencyProperty Selected_Record_PageProperty = DependencyProperty.Register("Selected_Record_Page", typeof(UInt32), typeof(MainWindow), new FrameworkPropertyMetadata((UInt32)0));
        private static readonly DependencyProperty Record_Page_CountProperty = DependencyProperty.Register("Record_Page_Count", typeof(UInt32), typeof(MainWindow), new FrameworkPropertyMetadata((UInt32)0));
        #endregion

        #region Selected devicelog
        private static readonly DependencyProperty Measurement_CountProperty = DependencyProperty.Register("Measurement_Count", typeof(UInt64), typeof(MainWindow), new FrameworkPropertyMetadata((UInt64)0));
        /// <summary>
        /// Unlike the record paging fields, all three measurement paging fields use UInt64.
        /// </summary>
        private static readonly DependencyProperty Selected_Measurement_PageProperty = DependencyProperty.Register("Selected_Measurement_Page", typeof(UInt64), typeof(MainWindow), new FrameworkPropertyMetadata((UInt64)0));
        private static readonly DependencyProperty Measurement_Page_CountProperty = DependencyProperty.Register("Measurement_Page_Count", typeof(UInt64), typeof(MainWindow), new FrameworkPropertyMetadata((UInt64)0));
        #endregion

        #region Other...
        /// <summary>
        /// Starts false. Bindings that show the total flow read this flag.
        /// </summary>
        private static readonly DependencyProperty TotalFlowVisibility_Property = DependencyProperty.Register("TotalFlowVisibility", typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata((bool)false));

        #region G469 - Pruefprotokoll

        /// <summary>
        /// The cast to PropertyChangedCallback selects the metadata overload that takes a change
        /// callback. Passing null there leaves the default value null and adds no change handler.
        /// </summary>
        public static readonly DependencyProperty ActualG469Test_Property = DependencyProperty.Register("ActualG469Test", typeof(G469Test),
            typeof(MainWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// The cast to object selects the default-value overload, and 0f matches the float type
        /// exactly.
        /// </summary>
        public static readonly DependencyProperty G469_TestLength_Property = DependencyProperty.Register("G469_TestLength", typeof(float), typeof(MainWindow), new FrameworkPropertyMetadata((object)0f));

        /// <summary>
        /// Null by default, so a consumer bound to it sees no logo until a Uri is assigned.
        /// </summary>
        private static readonly DependencyProperty G469LogoPath_Property = DependencyProperty.Register("G469LogoPath", typeof(Uri),
            typeof(MainWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        #endregion

        #region W400

        #region MainResult
        /// <summary>
        /// Result text starts empty and its matching colour starts as the shared red brush until a
        /// result is written.
        /// </summary>
        private static readonly DependencyProperty W400_MainTestResult_PressureDrop_Property = DependencyProperty.Register("W400_MainTestResult_PressureDrop", typeof(String), typeof(MainWindow), new FrameworkPropertyMetadata((object)string.Empty));
        /// <summary>
        /// Brushes.Red is a frozen, shared instance, so this default can be read from any thread
        /// but cannot be changed in place.
        /// </summary>
        private static readonly DependencyProperty W400_MainTestResult_PressureDropColor_Property = DependencyProperty.Register("W400_MainTestResult_PressureDropColor", typeof(System.Windows.Media.Brush), typeof(MainWindow), new FrameworkPropertyMetadata((object)Brushes.Red));

        /// <summary>
        /// Same pairing as the pressure-drop result: empty text with a red colour by default.
        /// </summary>
        private static readonly DependencyProperty W400_MainTestResult_Tightness_Property = DependencyProperty.Register("W400_MainTestResult_Tightness", typeof(String), typeof(MainWindow), new FrameworkPropertyMetadata((object)string.Empty));
        private static readonly DependencyProperty W400_MainTestResult_TightnessColor_Property = DependencyProperty.Register("W400_MainTestResult_TightnessColor", typeof(System.Windows.Media.Brush), typeof(MainWindow), new FrameworkPropertyMetadata((object)Brushes.Red));
        #endregion
        #endregion

        #endregion
    }
}
