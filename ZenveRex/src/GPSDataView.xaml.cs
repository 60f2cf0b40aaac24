/*
 * Shows the start and stop GPS fixes of a record and opens them on web maps. The caller sets
 * Start_GPGGA and Stop_GPGGA before showing the window, and the XAML binds its fields to them.
 * Clicking a map label hands that fix's latitude and longitude to ShowMap_GoogleMap or
 * ShowMap_MapQuest. Each of these turns degrees and minutes into a signed decimal-degree string,
 * builds a query URL and passes it to Process.Start. Errors inside the copy handler and the map
 * methods are shown through UserMessages instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELTAVIO.Data.NMEA;
using SK.UserMessage;

namespace ZenveRex
{
    public partial class GPSDataViewWindow : Window
    {
        /// <summary>
        /// The property is registered without a change callback, so setting it only stores the
        /// value for bindings and for the map handlers to read later.
        /// </summary>
        public static readonly DependencyProperty Start_GPGGAProperty =
            DependencyProperty.Register("Start_GPGGA", typeof (GPGGAData), typeof (GPSDataViewWindow),
                                        new FrameworkPropertyMetadata((PropertyChangedCallback) null));

        public static readonly DependencyProperty Stop_GPGGAProperty =
            DependencyProperty.Register("Stop_GPGGA", typeof (GPGGAData), typeof (GPSDataViewWindow),
                                        new FrameworkPropertyMetadata((PropertyChangedCallback) null));


        public GPSDataViewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The map label handlers read this property when clicked, so it must hold a fix with
        /// latitude and longitude values by then.
        /// </summary>
        public GPGGAData Start_GPGGA
        {
            set { SetValue(Start_GPGGAProperty, value); }
            get { return (GPGGAData) GetValue(Start_GPGGAProperty); }
        }

        public GPGGAData Stop_GPGGA
        {
            set { SetValue(Stop_GPGGAProperty, value); }
            get { return (GPGGAData) GetValue(Stop_GPGGAProperty); }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title comes from the language manager by key, so it follows the chosen UI
            // language each time the window loads.
            Title = MainWindow.MainLanguageManager["Title_GPSView"];
        }

        private void Button_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each copy button's Tag must reference the TextBox it copies. A Tag that is not a
                // TextBox fails the cast and is reported instead of thrown. The whole text is
                // selected and then copied, so the text stays selected afterwards.
                var senderMC = (Button) sender;
                var tb = (TextBox) senderMC.Tag;
                tb.SelectAll();
                tb.Copy();
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Builds decimal degrees as text rather than by arithmetic. For example, Grad 48 and
        /// Minutes 30 with orientation 'N' gives 30/60 = 0.5, which prints as "0.5" (or "0,5" in
        /// cultures that use a comma). Removing the separator gives "05", stripping the leading
        /// zero gives "5", and the result is "48.5".
        /// </summary>
        private void ShowMap_GoogleMap(CoordinateValue posLat, CoordinateValue posLon)
        {
            try
            {
                // Convert.ToString follows the current culture, so both '.' and ',' are stripped
                // to get bare digits whatever the decimal separator is.
                var strLat = Convert.ToString(posLat.Grad).Replace(".", "").Replace(",", "");
                var strLatMin = Convert.ToString(posLat.Minutes/60d).Replace(".", "").Replace(",", "");
                // Cutting the string to 15 characters caps how many fraction digits reach the URL.
                if (strLatMin.Length > 15)
                    strLatMin = strLatMin.Substring(0, 15);
                // Only one leading zero is dropped, which keeps the place value right. For
                // example, Minutes 3 gives 0.05, then "005", then "05", so the result is 48.05.
                // With Minutes 0 the string is "0" and is kept, which gives "48.0".
                if (strLatMin.Length > 1 && strLatMin[0] == '0')
                    strLatMin = strLatMin.Substring(1);
                string strLatResult;
                // Southern latitudes become negative, and any other orientation character stays
                // positive.
                if (posLat.Orientaion == 'S')
                    strLatResult = "-" + strLat + "." + strLatMin;
                else
                    strLatResult = strLat + "." + strLatMin;


                var strLon = Convert.ToString(posLon.Grad).Replace(".", "").Replace(",", "");
                var strLonMin = Convert.ToString(posLon.Minutes/60d).Replace(".", "").Replace(",", "");
                if (strLonMin.Length > 15)
                    strLonMin = strLonMin.Substring(0, 15);
                if (strLonMin.Length > 1 && strLonMin[0] == '0')
                    strLonMin = strLonMin.Substring(1);
                string strLonResult;
                // Western longitudes become negative, and any other orientation character stays
                // positive.
                if (posLon.Orientaion == 'W')
                    strLonResult = "-" + strLon + "." + strLonMin;
                else
                    strLonResult = strLon + "." + strLonMin;

                // The two values go into the map query, with a spaced "+" between them and a
                // URL-encoded label in parentheses (%28/%29).
                var uri = String.Format("https://maps.google.com/maps?q={0},+{1}+%28HyDatLog%29&iwloc=A&hl=de", strLatResult,
                                        strLonResult);

                Process.Start(uri);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        /// <summary>
        /// Each label handler picks the start or stop fix and the map service, so the four handlers
        /// differ only in those two choices.
        /// </summary>
        private void Label_Map_Google_Start_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowMap_GoogleMap(Start_GPGGA.LatitudeValue, Start_GPGGA.LongitudeValue);
        }

        private void Label_Map_Google_Stop_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowMap_GoogleMap(Stop_GPGGA.LatitudeValue, Stop_GPGGA.LongitudeValue);
        }

        /// <summary>
        /// Uses the same degree-to-decimal conversion as ShowMap_GoogleMap. Only the URL differs:
        /// it has a plain comma between the values and a fixed zoom of 15.
        /// </summary>
        private void ShowMap_MapQuest(CoordinateValue posLat, CoordinateValue posLon)
        {
            try
            {
                var strLat = Convert.ToString(posLat.Grad).Replace(".", "").Replace(",", "");
                var strLatMin = Convert.ToString(posLat.Minutes/60d).Replace(".", "").Replace(",", "");
                if (strLatMin.Length > 15)
                    strLatMin = strLatMin.Substring(0, 15);
                if (strLatMin.Length > 1 && strLatMin[0] == '0')
                    strLatMin = strLatMin.Substring(1);
                string strLatResult;
                if (posLat.Orientaion == 'S')
                    strLatResult = "-" + strLat + "." + strLatMin;
                else
                    strLatResult = strLat + "." + strLatMin;


                var strLon = Convert.ToString(posLon.Grad).Replace(".", "").Replace(",", "");
                var strLonMin = Convert.ToString(posLon.Minutes/60d).Replace(".", "").Replace(",", "");
                if (strLonMin.Length > 15)
                    strLonMin = strLonMin.Substring(0, 15);
                if (strLonMin.Length > 1 && strLonMin[0] == '0')
                    strLonMin = strLonMin.Substring(1);
                string strLonResult;
                if (posLon.Orientaion == 'W')
                    strLonResult = "-" + strLon + "." + strLonMin;
                else
                    strLonResult = strLon + "." + strLonMin;

                var uri = String.Format("http://www.mapquest.com/?q={0},{1}&zoom=15", strLatResult,
                                        strLonResult);

                Process.Start(uri);
            }
            catch (Exception ex)
            {
                UserMessages.ShowSystemError(ex);
            }
        }

        private void Label_Map_MapQuest_Start_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowMap_MapQuest(Start_GPGGA.LatitudeValue, Start_GPGGA.LongitudeValue);
        }

        private void Label_Map_MapQuest_Stop_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowMap_MapQuest(Stop_GPGGA.LatitudeValue, Stop_GPGGA.LongitudeValue);
        }
    }
}
