/*
 * Lets the user create a new text mark for a chart or edit an existing one. A caller sets either
 * EditTextMark (edit mode) or MarkTime (create mode) before the window loads. On load, an edited
 * mark's axis reference, font settings, colour, text, orientation and time are copied into the
 * controls. On OK, the control values are written either to a new ChartTextMarkItem exposed
 * through TextMark or, in place, to EditTextMark, and the dialog result becomes true. Two switch
 * methods translate between the axis combo box index and ChartMarkAxisReference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELTAVIO.Devices;
using System.Windows.Media.Effects;
using SK.UserMessage;
using System.Collections.ObjectModel;
using TELTAVIO.Gui.Chart;

namespace TELTAVIO.Gui.Chart
{
   /// <summary>
   /// Positions 0–4 match the items of ComboBox_YAxisRefrence through
   /// ConvertToChartMarkAxisReference and ConvertToChartMarkAxisReferenceIndex, so reordering
   /// members means changing both switches.
   /// </summary>
   public enum ChartMarkAxisReference
   {
      Percent = 0 ,
      Presure ,
      Temperature ,
      Pulse ,
      Flow ,
   }

   public enum ChartMarkOrientation
   {
      LeftBottom = 0 ,
      RightBottom ,
      BottomLeft ,
      BottomCenter ,
      BottomRight ,
      TopLeft ,
      TopCenter ,
      TopRight ,
   }
}

namespace TELTAVIO.Gui
{
   public partial class ChartTextMarkWindow : Window
   {
      public ChartTextMarkWindow()
      {
         // Created before InitializeComponent because the property raises no change notification,
         // so it must already be set when the XAML content is built.
         this.FontSizeItems = new ObservableCollection<double>();

         this.InitializeComponent();

         // A null EditTextMark is what selects create mode in both the Loaded and OK handlers.
         this.EditTextMark = null;
         this.TextMark = null;

         // Added after InitializeComponent; the ObservableCollection notifies any bound list of
         // each addition. The values are 6, then 8 to 16 in steps of 1, then 18 to 58 in steps of
         // 2. The OK handler unboxes the selected size as a double.
         this.FontSizeItems.Add(6);
         this.FontSizeItems.Add(8);
         this.FontSizeItems.Add(9);
         this.FontSizeItems.Add(10);
         this.FontSizeItems.Add(11);
         this.FontSizeItems.Add(12);
         this.FontSizeItems.Add(13);
         this.FontSizeItems.Add(14);
         this.FontSizeItems.Add(15);
         this.FontSizeItems.Add(16);
         this.FontSizeItems.Add(18);
         this.FontSizeItems.Add(20);
         this.FontSizeItems.Add(22);
         this.FontSizeItems.Add(24);
         this.FontSizeItems.Add(26);
         this.FontSizeItems.Add(28);
         this.FontSizeItems.Add(30);
         this.FontSizeItems.Add(32);
         this.FontSizeItems.Add(34);
         this.FontSizeItems.Add(36);
         this.FontSizeItems.Add(38);
         this.FontSizeItems.Add(40);
         this.FontSizeItems.Add(42);
         this.FontSizeItems.Add(44);
         this.FontSizeItems.Add(46);
         this.FontSizeItems.Add(48);
         this.FontSizeItems.Add(50);
         this.FontSizeItems.Add(52);
         this.FontSizeItems.Add(54);
         this.FontSizeItems.Add(56);
         this.FontSizeItems.Add(58);
      }

      /// <summary>
      /// When set before the window loads, OK changes this item in place and TextMark stays null.
      /// </summary>
      public ChartTextMarkItem EditTextMark
      {
         get;
         set;
      }
      /// <summary>
      /// Assigned only by OK in create mode; null after Cancel or in edit mode.
      /// </summary>
      public ChartTextMarkItem TextMark
      {
         get;
         private set;
      }

      /// <summary>
      /// In edit mode it is overwritten from EditTextMark.Time on load. OK copies it only into a
      /// new mark and never writes it back to an edited one.
      /// </summary>
      public DateTime MarkTime
      {
         get;
         set;
      }

      public ObservableCollection<double> FontSizeItems
      {
         get;
         private set;
      }

      public ChartMarkOrientation  MarkOrientation
      {
         get { return (ChartMarkOrientation)GetValue(MarkOrientation_Property); }
         set { SetValue(MarkOrientation_Property, value); }
      }
      public static readonly DependencyProperty MarkOrientation_Property = DependencyProperty.Register("MarkOrientation", typeof(ChartMarkOrientation), typeof(ChartTextMarkWindow), new FrameworkPropertyMetadata(ChartMarkOrientation.BottomCenter));

      #region Private function 

      private void ChartMarkWindow1_Loaded(object sender, RoutedEventArgs e)
      {
         if (EditTextMark != null)
         {
            // The index method returns -1 for a value outside the five members, which leaves the
            // combo box with no selection.
            this.ComboBox_YAxisRefrence.SelectedIndex = ConvertToChartMarkAxisReferenceIndex(this.EditTextMark.AxisReference);
            this.TextBox_MarkText.FontFamily = this.EditTextMark.FontFamily;
            this.TextBox_MarkText.FontSize = this.EditTextMark.FontSize;
            this.TextBox_MarkText.FontWeight = this.EditTextMark.FontWeight;
            this.TextBox_MarkText.FontStyle = this.EditTextMark.FontStyle;
            this.TextBox_MarkText.Foreground = this.EditTextMark.Foreground;
            this.TextBox_MarkText.Text = this.EditTextMark.Text;
            this.MarkOrientation = this.EditTextMark.Orientation;
            this.MarkTime = this.EditTextMark.Time;
         }

         // Runs in both modes. If the caller never set MarkTime, this shows DateTime's default
         // value.
         this.TextBlock_MarkTime.Text = this.MarkTime.ToString();
      }

      /// <summary>
      /// Any index other than 0–4 falls back to Percent, including -1 for an empty selection.
      /// </summary>
      private ChartMarkAxisReference ConvertToChartMarkAxisReference(int index)
      {
         switch (index)
         {
            case 0:
               return ChartMarkAxisReference.Percent;

            case 1:
               return ChartMarkAxisReference.Presure;

            case 2:
               return ChartMarkAxisReference.Temperature;

            case 3:
               return ChartMarkAxisReference.Pulse;

            case 4:
               return ChartMarkAxisReference.Flow;

            default:
               return ChartMarkAxisReference.Percent;
         }
      }

      private static int ConvertToChartMarkAxisReferenceIndex(ChartMarkAxisReference value)
      {
         switch (value)
         {
            case ChartMarkAxisReference.Percent:
               return 0;

            case ChartMarkAxisReference.Presure:
               return 1;

            case ChartMarkAxisReference.Temperature:
               return 2;

            case ChartMarkAxisReference.Pulse:
               return 3;

            case ChartMarkAxisReference.Flow:
               return 4;
         }

         return -1;
      }
      #endregion

      #region 
      private void Button_OK_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            ChartTextMarkItem mark;
            if (this.EditTextMark == null)
            {
               // Only a new mark receives the time; an edited mark keeps its own.
               this.TextMark = new ChartTextMarkItem();
               this.TextMark.Time = this.MarkTime;
               mark = this.TextMark;
            }
            else
            {
               mark = this.EditTextMark;
            }

            mark.AxisReference = this.ConvertToChartMarkAxisReference(this.ComboBox_YAxisRefrence.SelectedIndex);
            // With no font size selected, unboxing null throws. In edit mode, the axis reference
            // and font family assigned just before keep their new values.
            mark.FontFamily = (FontFamily)this.ComboBox_FontName.SelectedItem;
            mark.FontSize = (double)this.ComboBox_FontSize.SelectedItem;
            // Weight, style and colour are read back from the text box, whatever other controls
            // have set on it, not from a selector.
            mark.FontWeight = this.TextBox_MarkText.FontWeight;
            mark.FontStyle = this.TextBox_MarkText.FontStyle;
            mark.Foreground = this.TextBox_MarkText.Foreground;
            mark.Text = this.TextBox_MarkText.Text;
            mark.Orientation = this.MarkOrientation;

            // Setting DialogResult closes a window shown with ShowDialog.
            this.DialogResult = true;
         }
         catch (Exception ex)
         {
            // DialogResult stays unset here, so the dialog stays open for another attempt.
            UserMessages.ShowSystemError(ex);
         }
      }

      private void Button_Cancel_Click(object sender, RoutedEventArgs e)
      {
         // No mark is created or changed on this path.
         this.DialogResult = false;
      }

      #endregion 
   }
}
