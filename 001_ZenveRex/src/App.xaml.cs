using System.Windows;

using System.Windows.Threading;
using SK.Controls.Tools.Dispatcher;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
