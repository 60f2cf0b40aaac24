/*
 * Modal dialog for a record name: the caller sets RecordName, shows the window modally and reads
 * RecordName back after a true result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security;
using SK.UserMessage;
namespace ZenveRex
{
	/// <summary>
	/// Interaktionslogik für EditRecordWindow.xaml
	/// </summary>
	public partial class EditRecordWindow : Window
	{
		public EditRecordWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Reads and writes the text box directly, so its value is whatever the user typed.
		/// </summary>
		public string RecordName
		{
			get { return TextBox_RecordName.Text; }
			set { TextBox_RecordName.Text = value; }
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes the modal dialog, and ShowDialog then returns true.
			DialogResult = true;
		}
	}
}
