/*
 * An information dialog whose only logic is to close with a true DialogResult when Close is
 * clicked.
 */
using System.Windows;

namespace ZenveRex {
    /// <summary>
    /// InfoG469Window.xaml に対する相互作用ロジック
    /// </summary>
    public partial class InfoG469Window : Window {
        public InfoG469Window() {
            InitializeComponent();
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }
    }
}
