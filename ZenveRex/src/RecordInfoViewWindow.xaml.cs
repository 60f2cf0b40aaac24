/*
 * Read-only dialog that turns raw values from a logger record into localized display text. The
 * caller fills the dependency properties (device row, record row, stop code, download time,
 * version) before the window loads. When it loads, Window_Loaded reads the device type and the
 * record's input code and sets RecordStopInfoText and MeasureChannelsText from
 * MainWindow.MainLanguageManager. Only "HyDatLog" and "PDL" device types get channel text, and
 * only "HyDatLog" gets stop-reason text. Any other type keeps the default stop text and an empty
 * channel text. OK closes the dialog with a true result.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using PELBEZA.ProgressInterface;
using TELTAVIO.Devices;
using TELTAVIO.Data;
using System.Security;
using System.Data;
using SK.UserMessage;

namespace ZenveRex
{
	/// <summary>
	/// Interaktionslogik für RecordInfoViewWindow.xaml
	/// </summary>
	public partial class RecordInfoViewWindow : Window
	{

		public RecordInfoViewWindow()
		{
			this.InitializeComponent();
			// The title comes from the shared language manager, so it follows the language active
			// when the window is built.
			this.Title = MainWindow.MainLanguageManager["Title_RecordInfo"];
		}
		#region Properties

		/// <summary>
		/// Row describing the logger. Its "DeviceType" column selects which decoding Window_Loaded
		/// applies, and a null value skips decoding entirely.
		/// </summary>
		public System.Data.DataRow SelectedDataLoggerDevice
		{
			get { return (System.Data.DataRow)GetValue(SelectedDataLoggerDeviceProperty); }
			set { SetValue(SelectedDataLoggerDeviceProperty, value); }
		}
		private static readonly DependencyProperty SelectedDataLoggerDeviceProperty =
			DependencyProperty.Register("SelectedDataLoggerDevice",
			typeof(System.Data.DataRow), typeof(RecordInfoViewWindow),
			new FrameworkPropertyMetadata((System.Data.DataRow)null));


		public System.Data.DataRow SelectedRecord
		{
			get { return (System.Data.DataRow)GetValue(SelectedRecordProperty); }
			set { SetValue(SelectedRecordProperty, value); }
		}
		private static readonly DependencyProperty SelectedRecordProperty =
			DependencyProperty.Register("SelectedRecord",
			typeof(System.Data.DataRow), typeof(RecordInfoViewWindow),
			new FrameworkPropertyMetadata((System.Data.DataRow)null));

		/// <summary>
		/// Raw stop code of the record. It is only turned into text for "HyDatLog" devices, and it
		/// defaults to 0.
		/// </summary>
		public byte RecordStopInfo
		{
			get { return (byte)GetValue(RecordStopInfoProperty); }
			set { SetValue(RecordStopInfoProperty, value); }
		}
		private static readonly DependencyProperty RecordStopInfoProperty =
			DependencyProperty.Register("RecordStopInfo",
			typeof(byte), typeof(RecordInfoViewWindow),
			new FrameworkPropertyMetadata((byte)0));

		public string RecordStopInfoText
		{
			get { return (string)GetValue(RecordStopInfoTextProperty); }
			set { SetValue(RecordStopInfoTextProperty, value); }
		}
		private static readonly DependencyProperty RecordStopInfoTextProperty =
			DependencyProperty.Register("RecordStopInfoText",
			typeof(string), typeof(RecordInfoViewWindow),
			new FrameworkPropertyMetadata(String.Empty));

		public string MeasureChannelsText
		{
			get { return (string)GetValue(MeasureChannelsTextProperty); }
			set { SetValue(MeasureChannelsTextProperty, value); }
		}
		private static readonly DependencyProperty MeasureChannelsTextProperty =
			DependencyProperty.Register("MeasureChannelsText",
			typeof(string), typeof(RecordInfoViewWindow),
			new FrameworkPropertyMetadata(String.Empty));

		public DateTime? DownloadDateTime
		{
			get { return (DateTime?)GetValue(DownloadDateTimeProperty); }
			set { SetValue(DownloadDateTimeProperty, value); }
		}
		private static readonly DependencyProperty DownloadDateTimeProperty =
			DependencyProperty.Register("DownloadDateTime",
			typeof(DateTime?), typeof(RecordInfoViewWindow),
			new FrameworkPropertyMetadata((DateTime?)null));

		public Version LoggerVersion
		{
			get { return (System.Version)GetValue(LoggerVersionProperty); }
			set { SetValue(LoggerVersionProperty, value); }
		}
		private static readonly DependencyProperty LoggerVersionProperty =
			DependencyProperty.Register("LoggerVersion",
			typeof(System.Version), typeof(RecordInfoViewWindow),
			new FrameworkPropertyMetadata((System.Version)null));

		#endregion

		/// <summary>
		/// Must run after the caller has set the properties, because it reads them once and writes
		/// the derived text properties. Nothing recomputes the text if they change later.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Set first so that a null device, another device type or stop code 0 still shows the
			// "none" text.
			RecordStopInfoText = MainWindow.MainLanguageManager["RecStopInfo_None"];
			if (SelectedDataLoggerDevice != null)
			{
				// The unboxing cast requires the "MeasureInputs" column to hold a boxed byte. A
				// value of any other type throws InvalidCastException.
				byte inputs = (byte)SelectedRecord["MeasureInputs"];

				// The device type match ignores case, so "hydatlog" takes this branch too.
				if (String.Compare((string)SelectedDataLoggerDevice["DeviceType"], "HyDatLog", true) == 0)
				{
					switch (RecordStopInfo)
					{
						case 0:
							// Nothing to show
							break;
						case 1:
							RecordStopInfoText = MainWindow.MainLanguageManager["RecStopInfo_Running"];
							break;
						case 2:
							RecordStopInfoText = MainWindow.MainLanguageManager["RecStopInfo_StopBytOffKey"];
							break;
						case 3:
							RecordStopInfoText = MainWindow.MainLanguageManager["RecStopInfo_StopByMemoryFull"];
							break;
						case 4:
							RecordStopInfoText = MainWindow.MainLanguageManager["RecStopInfo_StopByBatteryEmpty"];
							break;
						default:
							// The key is a format string, and the raw code is put in as argument
							// {0}, for example 7.
							RecordStopInfoText = String.Format(MainWindow.MainLanguageManager["RecStopInfo_Unknown"], RecordStopInfo);
							break;
					}
					// The named cases are exact combinations of the bit flags below. For example,
					// 5 is 0x01|0x04 and 53 (0x35) is 0x01|0x04|0x10|0x20, so each of these gets a
					// single resource text instead of a built one.
					switch (inputs)
					{
						case 0:
							MeasureChannelsText = String.Format(MainWindow.MainLanguageManager["RecInfo_MChannel_Unknown"], inputs);
							break;
						case 5:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_HyDatLog_FP"];
							break;
						case 53:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_HyDatLog_FPTC"];
							break;
						default:
							// Builds the list from the bits, joined by " + ". Conductivity (0x20)
							// is checked before turbidity (0x10). For example, inputs 0x21 gives
							// pressure + conductivity.
							StringBuilder text = new StringBuilder();
							if ((inputs & 0x01) != 0) text.Append(MainWindow.MainLanguageManager["Header_Preasure"]);
							if ((inputs & 0x04) != 0) { text.Append(" + "); text.Append(MainWindow.MainLanguageManager["Header_Flow"]); }
							if ((inputs & 0x20) != 0) { text.Append(" + "); text.Append(MainWindow.MainLanguageManager["Header_Conductivity"]); }
							if ((inputs & 0x10) != 0) { text.Append(" + "); text.Append(MainWindow.MainLanguageManager["Header_Turbidity"]); }
							MeasureChannelsText = text.ToString();
							break;
					}
				}
				else if (String.Compare((string)SelectedDataLoggerDevice["DeviceType"], "PDL", true) == 0)
				{
					// For "PDL" the input value is a plain code from 0 to 6, not a bit mask. Any
					// other value shows the unknown-channel format with the raw number.
					switch (inputs)
					{
						case 0:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_PreDatLog_T"];
							break;
						case 1:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_PreDatLog_P"];
							break;
						case 2:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_PreDatLog_I"];
							break;
						case 3:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_PreDatLog_PT"];
							break;
						case 4:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_PreDatLog_TI"];
							break;
						case 5:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_PreDatLog_PI"];
							break;
						case 6:
							MeasureChannelsText = MainWindow.MainLanguageManager["RecInfo_MChannel_PreDatLog_PTI"];
							break;
						default:
							MeasureChannelsText = String.Format(MainWindow.MainLanguageManager["RecInfo_MChannel_Unknown"], inputs);
							break;
					}

				}
			}

		}

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Setting DialogResult throws if the window was not shown as a dialog. The catch
				// reports that through UserMessages instead of letting it end the handler.
				DialogResult = true;
			}
			catch (Exception ex)
			{
				UserMessages.ShowSystemError(ex.Message, ex);
			}
		}
	}
}
