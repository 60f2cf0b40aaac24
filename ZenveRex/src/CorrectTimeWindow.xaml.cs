/*
 * Modal dialog that computes a time correction in milliseconds for one data record. The caller
 * sets DataAdapter and SelectedRecord before showing it, because loading reads the record's
 * StartTime through the adapter. The user chooses a tab. One tab takes a new start time and uses
 * the difference to the stored one. The other takes a span and a sign. After DialogResult is true,
 * the caller reads TimeDifference. TimeDiff is a dependency property whose last value is kept in a
 * static field shared by all instances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Data;
using TELTAVIO.Data.V3;
using System.Diagnostics;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for CorrectTimeWindow.xaml
    /// </summary>
    public partial class CorrectTimeWindow : System.Windows.Window
    {
        #region Private ...

        /// <summary>
        /// Static, so it outlives each dialog and is shared by every instance; coercion falls back
        /// to it.
        /// </summary>
        private static TimeSpan LastTimeSpan = new TimeSpan(0);

        /// <summary>
        /// Assigned by the caller; Window_Loaded dereferences it, so it must be set before the
        /// window loads.
        /// </summary>
        private TELTAVIODataAdapter pDataAdapter;
        /// <summary>
        /// Result in milliseconds, signed; it stays 0 unless OK succeeds.
        /// </summary>
        private double           pTimeDifference  = 0;
        private ulong?           pSelectedRecord  = null;
        /// <summary>
        /// Row fetched on load; the start-time tab compares against its StartTime column.
        /// </summary>
        private DataRow          pRecordRow       = null;
        #endregion //Private

        #region Constructor
        public CorrectTimeWindow()
        {
            InitializeComponent();
            Title = MainWindow.MainLanguageManager["Header_CorrectTime"];
        }
        #endregion //Constructor


        #region Properties
        //******************************************************************************
        // Property: TimeDiff
        //******************************************************************************
        public static readonly DependencyProperty TimeDiffProperty = DependencyProperty.Register(
            "TimeDiff", typeof(TimeSpan), typeof(CorrectTimeWindow), new PropertyMetadata(new TimeSpan(0),
                                                                        OnTimeDiffChanged,
                                                                        OnTimeDiffCoerceValue),
                                                                        OnTimeDiffValueValidate);

        /// <summary>
        /// Bound from the time-span input of the difference tab; changes pass through validation,
        /// coercion and OnTimeDiffChanged.
        /// </summary>
        public TimeSpan TimeDiff
        {

            get
            {
                return (TimeSpan)GetValue(TimeDiffProperty);
            }
            set
            {
                SetValue(TimeDiffProperty, value);
            }
        }

        /// <summary>
        /// Copies each accepted new value into the static LastTimeSpan; any exception is swallowed
        /// so a change never fails here.
        /// </summary>
        private static void OnTimeDiffChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                CorrectTimeWindow instance = (CorrectTimeWindow)d;
                LastTimeSpan = instance.TimeDiff;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// A value that cannot be unboxed as TimeSpan, such as null (which validation lets
        /// through), is replaced by the last stored span.
        /// </summary>
        private static object OnTimeDiffCoerceValue(DependencyObject d, object value)
        {
            CorrectTimeWindow instance = (CorrectTimeWindow)d;
            TimeSpan smoothLevelValue;
            try
            {
                smoothLevelValue = (TimeSpan)value;
            }
            catch (Exception)
            {
                smoothLevelValue = LastTimeSpan;
            }
            return smoothLevelValue;
        }

        /// <summary>
        /// Validates a potential new value prior to setting the value.
        /// </summary>
        /// <param name="value">The potential new value.</param>
        /// <returns>True if the value is of the correct type; otherwise false.</returns>
        private static bool OnTimeDiffValueValidate(object value)
        {
            // Null passes validation so that coercion can substitute LastTimeSpan for it.
            if (value == null)
                return true;
            try
            {
                TimeSpan ts = (TimeSpan)value;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        //*********************************************************
        // Property: SelectedRecord
        //*********************************************************
        public ulong? SelectedRecord
        {
            get
            {
                return pSelectedRecord;
            }
            set
            {
                pSelectedRecord = value;
            }
        }
        //*********************************************************
        // Property: DataAdapter
        //*********************************************************
        public TELTAVIODataAdapter DataAdapter
        {
            get { return pDataAdapter; }
            set { pDataAdapter = value; }
        }
        //*********************************************************
        // Property: TimeDifference
        //*********************************************************
        public double TimeDifference
        {
            get
            {
                return pTimeDifference;
            }
        }
        #endregion
        #region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SelectedRecord.Value throws when no record was set; the exception is not caught
            // here.
            pRecordRow = this.DataAdapter.SelectOneRecord(this.SelectedRecord.Value);
            DateTimePicker_StartTime.Value = (DateTime)pRecordRow["StartTime"];
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((System.Windows.Controls.TabItem)TabControl_CorrectKind.SelectedItem == this.TabItem_StartTime)
                {
                    DateTime startTime = (DateTime)pRecordRow["StartTime"];
                    // If the stored time is 10:00:00 and the picker shows 10:00:05, the result is
                    // 5000 ms; an empty picker throws, and the catch below shows the error and
                    // leaves the dialog open.
                    TimeSpan timeDiff = DateTimePicker_StartTime.Value.Value - startTime;
                    pTimeDifference = timeDiff.TotalMilliseconds;
                }
                else if ((System.Windows.Controls.TabItem)TabControl_CorrectKind.SelectedItem == this.TabItem_TimeDiff)
                {
                    // The selected sign item's Tag is converted to an Int32 multiplier; with Tag
                    // "-1" and a span of 1:30 the result is -90000 ms.
                    pTimeDifference = this.TimeDiff.TotalMilliseconds * Convert.ToInt32(((ComboBoxItem)this.ComboBox_TimeDiff_Sign.SelectedItem).Tag);
                }

                else
                {
                    // Reported through the catch below, so the dialog stays open without a result.
                    throw new Exception("Es ist keine Korrekturart ausgewählt.");
                }
                // Setting DialogResult closes a window shown with ShowDialog; it throws otherwise,
                // which the catch reports.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_Abbrechen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// The pattern is not anchored, so IsMatch is true when the text contains at least one
        /// digit or colon anywhere.
        /// </summary>
        private static bool IsValidTimeSpan(string text)
        {
            Regex regex = new Regex("[0-9\\:]+");
            return regex.IsMatch(text);
        }

        private void TextBox_TimeDiff_Time_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled discards the typed text before it reaches the box.
            e.Handled = !IsValidTimeSpan(e.Text);
        }
        #endregion
    }
}
