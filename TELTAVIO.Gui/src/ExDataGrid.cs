/*
 * DataGrid subclass whose only member is a constructor that calls the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace TELTAVIO.Gui {
    public class ExDataGrid : DataGrid {
        public ExDataGrid() : base() {
        }
    }
}
