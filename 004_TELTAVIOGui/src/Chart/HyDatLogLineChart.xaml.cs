using System.Windows;
using System.Windows.Controls;
using SK.UserMessage;
using SK.Logging;
using TELTAVIO.Devices;
using SK.Utilities;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization.Charting.Primitives;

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
   }
}
