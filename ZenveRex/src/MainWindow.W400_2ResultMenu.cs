using Microsoft.Win32;
using SK.UserMessage;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Diagnostics;
using System.CodeDom.Compiler;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Drawing;
using System.Windows.Shell;
using SK.Controls.TextBox.DNF4;
using PELBEZA.ColorPicker;
using System.Drawing.Printing;
using System.Windows.Markup;
using System.Drawing.Imaging;
using System.Windows.Threading;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region W400-2
        #region Dockpanel_Result_Menu
        private void Button_W400_Print_Click(System.Object sender, RoutedEventArgs e)
        {
            try
            {
                W400PrintPreviewWindow printPreview = new W400PrintPreviewWindow();
                printPreview.W400Test = ActualW400_2Test;
                // ShowDialog blocks until the preview window is closed.
                printPreview.ShowDialog();
            }
            catch (Exception ex)
            {
                SK.UserMessage.UserMessages.ShowSystemError(ex);
            }
        }

        #endregion

        private void TabControl_W400_2_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Allgemeine Initalisierung W400.2
                if (TabControl_W400_2.SelectedItem == TabItem_W400_MainTest)
                {
                    // SelectionChanged is a routed event and also bubbles up from nested
                    // selectors, so this can run again while the main tab stays selected. Failures
                    // here are ignored.
                    ActualW400_2Test.InitializeMainTest();
                }
            }
            catch (Exception)
            {
            }
        }




        // Spiegelung der Testeinstellungen auf die Programmeinstellungen
        private void W400_UpdateProgramSettings()
        {
            // Without a current test the program settings keep their previous values.
            if (ActualW400_2Test != null)
            {
                // W400 Tab
                programOptions.Settings.W4002.Location = ActualW400_2Test.TestLocation;
                programOptions.Settings.W4002.Street = ActualW400_2Test.Street;
                programOptions.Settings.W4002.Company = ActualW400_2Test.Company;
                programOptions.Settings.W4002.Executer = ActualW400_2Test.Executer;
                programOptions.Settings.W4002.Address1 = ActualW400_2Test.Header1;
                programOptions.Settings.W4002.Address2 = ActualW400_2Test.Header2;

                programOptions.Settings.W4002.LogoSize = new System.Windows.Size(ActualW400_2Test.LogoWidth, ActualW400_2Test.LogoHeight);

                // Without a logo the stored path is cleared rather than kept from an earlier test.
                if (ActualW400_2Test.LogoUri != null)
                    programOptions.Settings.W4002.LogoPath = ActualW400_2Test.LogoUri.LocalPath;
                else
                    programOptions.Settings.W4002.LogoPath = string.Empty;
            }
        }
        #endregion

        #region Drag Drop and Cut Paste
        /// <summary>
        /// 
        /// Bearbeitung von Drag and Drop
        /// 
        /// </summary>
        /// 
        private void DateTimePicker_DateTime_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Refuse by default, so any data that is missing, not a string or fails to parse,
                // and any exception thrown later in this method, leaves the drop rejected.
                e.Effects = DragDropEffects.None; //zu Beginn zurückweisen

                if (e.Data.GetDataPresent(DataFormats.StringFormat) == true)
                {
                    string s = (string)e.Data.GetData(DataFormats.StringFormat);

                    DateTime DT;
                    double? P;
                    double? GelbStage;
                    double? LGDepth;
                    double? Other;

                    if (TryParseChartDragAndDropValue(s, out DT, out P, out GelbStage, out LGDepth, out Other) == true)
                    {
                        // Setting Handled stops the control's default drag handling from
                        // overriding these effects.
                        e.Effects = DragDropEffects.Move | DragDropEffects.Copy;
                        e.Handled = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged, not shown to the user.
                UserMessages.ErrorLog("DateTimePicker_W400_DateTime_PreviewDragOver", ex.Message, ex);
            }
        }

        private void DateTimePicker_DateTime_PreviewDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Drops on any other kind of control are ignored and left unhandled.
                if (sender is SK.Controls.TextBox.DNF4.DateTimePicker textBox)
                {
                    if (e.Data.GetDataPresent(DataFormats.StringFormat) == true)
                    {
                        string s = (string)e.Data.GetData(DataFormats.StringFormat);

                        DateTime DT;
                        double? P;
                        double? GelbStage;
                        double? LGDepth;
                        double? Other;

                        if (TryParseChartDragAndDropValue(s, out DT, out P, out GelbStage, out LGDepth, out Other) == true)
                        {
                            // Only the time is taken from the dropped value; the other parsed
                            // values are ignored.
                            textBox.Value = DT;
                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessages.ErrorLog("DateTimePicker_W400_DateTime_PreviewDrop", ex.Message, ex);
            }
        }

        private void NumericTextBox_Pressure_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Drag-over reuses the date handler, so any parseable chart string is accepted here
            // even when it carries no pressure. The drop below then leaves the box unchanged and
            // the event unhandled.
            DateTimePicker_DateTime_PreviewDragOver(sender, e);
        }

        private void NumericTextBox_Pressure_PreviewDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (sender is SK.Controls.TextBox.DNF4.NumericTextBox textBox)
                {
                    if (e.Data.GetDataPresent(DataFormats.StringFormat) == true)
                    {
                        string s = (string)e.Data.GetData(DataFormats.StringFormat);

                        DateTime DT;
                        double? P;
                        double? GelbStage;
                        double? LGDepth;
                        double? Other;
                        if (TryParseChartDragAndDropValue(s, out DT, out P, out GelbStage, out LGDepth, out Other) == true)
                        {
                            if (P.HasValue == true)
                            {
                                // Pressure is rounded to four decimals before it is shown, e.g.
                                // 1.234567 becomes 1.2346.
                                textBox.Value = System.Math.Round(P.Value, 4);
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessages.ErrorLog("NumericTextBox_Pressure_PreviewDrop", ex.Message, ex);
            }
        }


        #endregion
    }
}
