/*
 * A dialog that edits the address fields of one data row. Assigning SelectedRow copies six string
 * columns into text boxes, and OK writes the boxes back into the same row before closing with
 * true. Cancel closes with false and leaves the row untouched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace ZenveRex
{
    /// <summary>
    /// Interaktionslogik für EditDataLoggerInfoWindow.xaml
    /// </summary>
    public partial class EditDataLoggerInfoWindow : Window
    {
        private DataRow pSelectedRow = null;

        public EditDataLoggerInfoWindow()
        {
            InitializeComponent();
        }

        public System.Data.DataRow SelectedRow
        {
            get { return pSelectedRow; }
            set
            {
                pSelectedRow = value;
                if (pSelectedRow != null)
                {
                    // Each column is cast to string, so a DBNull value throws here and leaves the
                    // remaining boxes unfilled. The device name box shows the Description column.
                    TextBox_DeviceName.Text = (string)pSelectedRow["Description"];
                    TextBox_Company.Text = (string)pSelectedRow["Company"];
                    TextBox_Location.Text = (string)pSelectedRow["Location"];
                    TextBox_Phone.Text = (string)pSelectedRow["Phone"];
                    TextBox_Street.Text = (string)pSelectedRow["Street"];
                    TextBox_ZipCode.Text = (string)pSelectedRow["ZipCode"];
                }
            }
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row assigned, OK still closes the dialog with true but writes nothing.
                if (pSelectedRow != null)
                {
                    pSelectedRow["Description"] = TextBox_DeviceName.Text;
                    pSelectedRow["Company"] = TextBox_Company.Text;
                    pSelectedRow["Location"] = TextBox_Location.Text;
                    pSelectedRow["Phone"] = TextBox_Phone.Text;
                    pSelectedRow["Street"] = TextBox_Street.Text;
                    pSelectedRow["ZipCode"] = TextBox_ZipCode.Text;
                }
                // Setting DialogResult closes the window and makes ShowDialog return this value.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No row column has been changed at this point, so cancelling keeps the row
                // exactly as it was assigned.
                DialogResult = false;
            }
            catch (Exception ex)
            {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }
    }
}
