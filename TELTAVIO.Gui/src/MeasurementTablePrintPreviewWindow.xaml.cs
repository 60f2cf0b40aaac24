/*
 * Provides a print preview window for a measurement table, plus WPF value converters that turn
 * stored values into display text or resources. The window holds a DataTable DataSource and a
 * PageBorder margin, and prepares a print dialog on the local default queue in landscape. The
 * converters format total flow in m³, turbidity in FNU, and flow converted from m³/h into a unit
 * chosen through a static field. Another picks a device image resource from a device type name,
 * and another gives a font size that shrinks as a scale factor grows. None of them converts back;
 * ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Printing;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Drawing.Printing;
using System.Windows.Xps.Serialization;
using System.Windows.Xps.Packaging;
using System.Diagnostics;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Globalization;
using System.Data;
using TELTAVIO.Devices;
using System.Windows.Media.Effects;
using TELTAVIO.Gui.Chart;

namespace TELTAVIO.Gui
{
   public partial class MeasurementTablePrintPreviewWindow : Window
   {
      /// <summary>
      /// DataSource stays null until the caller assigns a table.
      /// </summary>
      public MeasurementTablePrintPreviewWindow()
      {
         this.DataSource = null;

         InitializeComponent();
      }


      public Thickness PageBorder
      {
         get { return (Thickness)GetValue(PageBorder_Property); }
         set { SetValue(PageBorder_Property, value); }
      }

      /// <summary>
      /// The default margins are left 80, top 30, right 20 and bottom 10, in device-independent
      /// units. The field is private, but the property is registered under the name PageBorder.
      /// </summary>
      private static readonly DependencyProperty PageBorder_Property = DependencyProperty.Register("PageBorder", typeof(Thickness), typeof(MeasurementTablePrintPreviewWindow), new FrameworkPropertyMetadata(new Thickness(80, 30, 20, 10)));

      public DataTable DataSource { get; set; }

      private void MeasurementTablePrintPreviewWindow_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {

         }
         catch (Exception ex)
         {
            Debug.WriteLine(string.Format("{0}", ex.ToString()));
            this.Close();
         }
      }
    

      /// <summary>
      /// The dialog opens with the default queue and a landscape ticket preselected; the user can
      /// still change both.
      /// </summary>
      protected void OnPrint(object sender, EventArgs e)
      {
         PrintDialog printDialog = new PrintDialog();

         // Get the default print queue
         printDialog.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();

         // Get the default print ticket
         printDialog.PrintTicket = printDialog.PrintQueue.DefaultPrintTicket;

         // Update the required settings in the print ticket
         printDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;

         bool? dialogRet = printDialog.ShowDialog();
         if ((dialogRet == true) &&  (dialogRet.Value == true))
         {
         }
      }


      private FlowDocument CreateDocument()
      {
         FlowDocument doc = new FlowDocument();



         return doc;
      }

   }
   /// <summary>
   /// Returns 1200 divided by the bound value, so a scale of 100 gives 12, 200 gives 6 and 50 gives
   /// 24. A value that is not a double yields null, and 0 yields positive infinity.
   /// </summary>
   [ValueConversion( typeof(double), typeof(double))]
   public class ViewBoxConstantFontSizeConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (!(value is double) )
            return null;

         double scalefactor = ( double)value;

         return 100/scalefactor * 12;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   [ValueConversion( typeof(uint), typeof(string))]
   public class TotalFlowValueConverter : IValueConverter
   {
      public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
      {
         int precision = 1;

         if ( value == null || value is DBNull )
         {
            return string.Empty;
         }

         if ( (value is string) && string.IsNullOrEmpty((string)value))
         {
            return string.Empty;
         }

         if ( parameter != null )
         {
            // A parameter such as "3" turns the format into F3, so 12.3456 shows as "12.346 m³".
            // Without a parameter it is F1, giving "12.3 m³".
            precision = System.Convert.ToInt32(parameter);
         }

         double temp = System.Convert.ToDouble(value);


         return string.Format("{0:F" + precision + "} m³", temp);
      }

      public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   [ValueConversion(typeof(double), typeof(string))]
   public class TurbidityValueConverter : IValueConverter
   {
      /// <summary>
      /// Static, so changing it affects every instance that has no converter parameter. With 2
      /// places, 0.456 shows as "0.46 FNU".
      /// </summary>
      public static int DefaultDecimalPlaces = 2;

      public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
      {
         int decimalPlaces = DefaultDecimalPlaces;
         string unitName = "FNU";

         if ( value == null || value is DBNull )
         {
            return string.Empty;
         }

         if ( (value is string) && string.IsNullOrEmpty((string)value))
         {
            return string.Empty;
         }


         if ( parameter != null )
         {
            decimalPlaces = System.Convert.ToInt32(parameter);
         }

         double temp = System.Convert.ToDouble(value);

         return string.Format("{0:F" + decimalPlaces + "} " + unitName, temp);
      }

      public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   /// <summary>
   /// Matches "PDL" or "HyDatLog" ignoring case and returns the application resource with the
   /// matching key. Any other value, or a non-string, gives an empty string.
   /// </summary>
   public class DeviceImageConverter : IValueConverter
   {
      public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value is string )
         {
            if (string.Compare((string)value, "PDL", true) == 0 )
            {
               return Application.Current.Resources["Image_Device_PreDatLog"];
            }

            if (string.Compare((string)value, "HyDatLog", true) == 0 )
            {
               return Application.Current.Resources["Image_Device_HyDatLog"];
            }
         }

         return string.Empty;
      }

      public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   [ValueConversion(typeof(double), typeof(string))]
   public class FlowValueConverter : IValueConverter
   {
      /// <summary>
      /// Static and shared by every instance; a change affects only conversions that run
      /// afterwards.
      /// </summary>
      public static FlowUnit Unit = FlowUnit.LiterPerMinute;

      public static int DefaultDecimalPlaces = 1;

      /// <summary>
      /// Multiplying by 1000 gives litres and dividing by 60 gives minutes, so 3 m³/h is 50 l/min.
      /// </summary>
      public static double ConvertCubicMeterPerHourToLiterPerMinute(double value)
      {
         return value * 1000 / 60;
      }

      /// <summary>
      /// 3.6 m³/h is 3600 l/h, which is 1 l/s.
      /// </summary>
      public static double ConvertCubicMeterPerHourToLiterPerSecond(double value)
      {
         return value * 1000 / 3600;
      }

      /// <summary>
      /// The inverse of the l/min conversion, so 50 l/min gives 3 m³/h.
      /// </summary>
      public static double ConvertLiterPerMinuteToCubicMeterPerHour(double value)
      {
         return value / 1000 * 60;
      }

      /// <summary>
      /// 1 l/s gives 3.6 m³/h.
      /// </summary>
      public static double ConvertLiterPerSecondToCubicMeterPerHour(double value)
      {
         return value / 1000 * 3600;
      }

      /// <summary>
      /// The bound value is taken to be in m³/h. For example, 6 with Unit set to LiterPerMinute and
      /// 1 decimal place gives "100.0 l/min".
      /// </summary>
      public object Convert( object value, Type targetType, object parameter, CultureInfo culture)
      {
         int decimalPlaces = DefaultDecimalPlaces;
         string unitName = string.Empty;
         FlowUnit unit = Unit;

         if ( value == null || value is DBNull )
         {
            return string.Empty;
         }

         if ( (value is string) && string.IsNullOrEmpty((string)value))
         {
            return string.Empty;
         }

         if ( parameter != null )
         {
            decimalPlaces = System.Convert.ToInt32(parameter);
         }

         double temp = System.Convert.ToDouble(value);

         // CubicMeterPerHour keeps the value as is. A FlowUnit value outside the three members
         // leaves the value unconverted and the unit name empty.
         switch (unit)
         {
            case FlowUnit.LiterPerSecond:
               unitName = "l/s";
               temp = ConvertCubicMeterPerHourToLiterPerSecond(temp);
               break;

            case FlowUnit.LiterPerMinute:
               unitName = "l/min";
               temp = ConvertCubicMeterPerHourToLiterPerMinute(temp);
               break;

            case FlowUnit.CubicMeterPerHour:
               unitName = "m³/h";
               break;
         }

         return string.Format("{0:F" + decimalPlaces + "} " + unitName, temp);
      }

      public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }

   /// <summary>
   /// The numeric values 0–2 are fixed explicitly from LiterPerSecond onward;
   /// FlowValueConverter.Unit selects among them.
   /// </summary>
   public enum FlowUnit
   {
      LiterPerSecond = 0 ,
      LiterPerMinute ,
      CubicMeterPerHour ,
   }

   public enum PreasureUnit
   {
      Bar = 0 ,
      MilliBar ,
   }
}
