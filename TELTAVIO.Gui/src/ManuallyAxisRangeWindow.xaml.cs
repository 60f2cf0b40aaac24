/*
 * Modal dialog for entering a date-time range: the caller sets Minimum and Maximum, calls
 * ShowDialog, and reads both back when the result is true.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace TELTAVIO.Gui {
    /// <summary>
    /// Interaction logic for ManuallyAxisRangeWindow.xaml
    /// </summary>
    public partial class ManuallyAxisRangeWindow : Window {

      /// <summary>
      /// Minimum and Maximum are bound two-way to the two pickers in the markup; the caller sets
      /// them before ShowDialog and reads them after.
      /// </summary>
      public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(DateTime), typeof(ManuallyAxisRangeWindow), new FrameworkPropertyMetadata(DateTime.Now));
      /// <summary>
      /// The DateTime.Now default is read once, when the static field is initialised, not each time
      /// a window is created.
      /// </summary>
      public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(DateTime), typeof(ManuallyAxisRangeWindow), new FrameworkPropertyMetadata(DateTime.Now));

      public ManuallyAxisRangeWindow() {
         // A failure while loading the markup is only written to debug output, so construction
         // still returns.
         try {
            InitializeComponent();
         } catch (Exception ex) {
            Debug.WriteLine(String.Format("{0}", ex));
         }
      }


      public DateTime Minimum {
         get {
            return (DateTime)GetValue(MinimumProperty);
         }
         set {
            SetValue(MinimumProperty, value);
         }
      }

      public DateTime Maximum {
         get {
            return (DateTime)GetValue(MaximumProperty);
         }
         set {
            SetValue(MaximumProperty, value);
         }
      }

      private void Button_OK_Click(object sender, RoutedEventArgs e) {
         try {
            // Setting DialogResult closes a window opened with ShowDialog; on a window not shown
            // modally WPF throws InvalidOperationException, which is caught here.
            this.DialogResult = true;
         } catch (Exception ex) {
            System.Diagnostics.Debug.WriteLine(ex.ToString());
         }
      }

      private void Button_Abbrechen_Click(object sender, RoutedEventArgs e) {
         try {
            this.DialogResult = false;
         } catch (Exception ex) {
            System.Diagnostics.Debug.WriteLine(ex.ToString());
         }
      }
   }
}
