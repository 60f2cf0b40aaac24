using System.Windows;
using System.Windows.Controls;
using TELTAVIO.Devices;

namespace TELTAVIO.Gui.Chart
{
   public enum LineChartType
   {
      Preasure ,
      Temperature ,
      Pulse ,
      Flow ,
      Turbidity ,
      Conductivity 
   }

   /// <summary>
   /// RealTimeFinish is a distinct mode from RealTime, not a flag combined with it.
   /// </summary>
   public enum LineChartMode
   {
      Database ,
      RealTime ,
      RealTimeFinish,
      /// <summary>
      /// The chart of a running real-time measurement; the same mode as RealTime.
      /// </summary>
      OnlineMeasuring = RealTime,
   }
}
