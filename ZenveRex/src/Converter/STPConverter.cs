/*
 * WPF converter between a double and display text with one decimal place. Convert uses the
 * thread's current culture rather than the culture argument. Null, non-double and NaN values show
 * the localized "Weather_None" text. ConvertBack parses strings, passes doubles through and
 * returns NaN otherwise.
 */
using System;
using ZenveRex;
using System.Windows.Data;
using System.Diagnostics;
using System.Windows;

namespace ZenveRex.Converter
{

  [ValueConversion(typeof(double), typeof(string))]
  public class STPConverter : IValueConverter
  {
 
    #region IValueConverter-Member

    public object Convert(object value, System.Type targettype,
      object parameter, System.Globalization.CultureInfo culture)
    {

      string sResult = string.Empty;

      if(value is double)
      {
        double dVal = (double)value;

        if (!double.IsNaN(dVal))
        {
          // Rounds to one decimal, e.g. 12.36 gives "12.4".
          sResult = string.Format("{0:F1}", dVal);
        }
      }

      if (string.IsNullOrEmpty(sResult))
      {
          sResult = MainWindow.MainLanguageManager["Weather_None"];
      }

      return sResult;
    }


    public object ConvertBack(object value, System.Type targettype,
      object parameter, System.Globalization.CultureInfo culture)
    {
     
      if (value is string)
     {
       try
       {

         string s = (string) value;
         
         double dResult;
         
         // Text that does not parse, such as the "Weather_None" text, falls through to NaN.
         if (double.TryParse(s, out dResult))
         {
           return dResult;
         }
       }
       catch (Exception ex)
       {
           Debug.WriteLine(string.Format("[SDRConverter.ConvertBack]: {0}", ex.ToString() ));
       }
     }

     if (value is double)
     {
       return value;
     }
      return Double.NaN;
    }
    #endregion

  }
}
