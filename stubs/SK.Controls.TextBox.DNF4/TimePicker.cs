// Stand-in for the outside library SK.Controls.TextBox.DNF4, written from its callers in
// ZenveRex: a text box whose text is a time of day, read and set as DateTime? SelectedTime.
using System;
using System.Globalization;

namespace SK.Controls.TextBox.DNF4
{
    public class TimePicker : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// The time in the text (current culture's long time, e.g. 14:05:30) on today's date, or
        /// null when the text holds no time. Setting it shows the time of day of the given value.
        /// </summary>
        public DateTime? SelectedTime
        {
            get
            {
                DateTime time;
                if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out time))
                    return DateTime.Today.Add(time.TimeOfDay);
                return null;
            }
            set { Text = value.HasValue ? value.Value.ToString("T", CultureInfo.CurrentCulture) : string.Empty; }
        }
    }
}
