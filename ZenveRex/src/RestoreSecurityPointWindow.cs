/*
 * Lets the user pick one security point from those reported by the caller's adapter. The list is
 * read when the window loads, and each radio button click stores its Tag as the selection. OK
 * closes with DialogResult true only when a point is selected. The caller must set DataAdapter
 * before showing the window and reads SelectedSecurityPoint afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Diagnostics;

using SK.UserMessage;
using TELTAVIO.Data.V3;
using TELTAVIO.Gui;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for RestoreSecurityPointWindow.xaml
    /// </summary>
    public partial class RestoreSecurityPointWindow : Window
    {
        #region Membern

        /// <summary>
        /// Is the TELTAVIO data adapter.
        /// </summary>
        private TELTAVIODataAdapter myDataAdapter;

        /// <summary>
        /// Contains the selected security point if available.
        /// </summary>
        private string mySelectedSecurityPoint;

        #endregion

        #region Ctor/Dector

        public RestoreSecurityPointWindow()
        {
            this.SecurityPoints = new ObservableCollection<string>();

            // call the designer generated
            InitializeComponent();

            this.DataAdapter = null;
            // The selection starts empty, so OK is refused until a radio button is clicked.
            this.SelectedSecurityPoint = string.Empty;
        }

        #endregion

        #region Public Properties

        public TELTAVIODataAdapter DataAdapter
        {
            get { return myDataAdapter; }
            set { myDataAdapter = value; }
        }

        public ObservableCollection<string> SecurityPoints { get; private set; }

        public string SelectedSecurityPoint
        {
            private set { mySelectedSecurityPoint = value; }
            get { return mySelectedSecurityPoint; }
        }

        #endregion

        #region Eventhandler

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an adapter the list stays empty. With one, the list is cleared and refilled
            // in the order the adapter returns.
            if (this.DataAdapter != null)
            {
                // get the sec points
                string[] secPoints = this.DataAdapter.GetSecurityPoints();

                this.SecurityPoints.Clear();

                foreach (string s in secPoints)
                {
                    this.SecurityPoints.Add(s);
                }
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton btn = (RadioButton)sender;
                // Each radio button's Tag holds the point's name. A non-string Tag makes the cast
                // throw; this only goes to debug output, and the previous selection stays.
                this.SelectedSecurityPoint = (string)btn.Tag;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The UserException is caught just below and shown as a system error, and the
                // window stays open.
                if (string.IsNullOrEmpty(this.SelectedSecurityPoint))
                {
                    throw new UserException(MainWindow.MainLanguageManager["Error_Msg_NoSecurityPointSelected"]);
                }

                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A false result makes the caller skip the restore.
            this.DialogResult = false;
        }

        #endregion

    }
}
