// Stand-in for the outside library SK.UserMessage, written from its callers in ZenveRex and
// TELTAVIO.Gui: WPF message boxes for information, questions, input and system errors, and an
// error log file that keeps only the last MaximumLogs entries. Built without WPF (net10.0, for the
// action files that the tests compile by link) it holds the error log alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
#if WINDOWS
using System.Windows;
#endif

namespace SK.UserMessage
{
#if WINDOWS
    public enum UserMessageResult
    {
        Yes,
        No
    }
#endif

    public static class UserMessages
    {
        // Every log entry starts with a line that begins with this mark.
        private const string EntryMark = "#### ";
        private static readonly object logLock = new object();

        public static bool EnabledErrorLog { get; set; }
        public static string ErrorLogFilename { get; set; }
        public static int MaximumLogs { get; set; } = 200;
        public static bool WriteDebugOutput { get; set; }

#if WINDOWS
        private enum Kind { Info, Question, InputError, SystemError }

        public static bool ShowWindowTopmost { get; set; }
        public static bool WriteSystemErrorsToErrorLog { get; set; }

        public static void ShowInfo(string message)
        {
            ShowInfo("Information", message);
        }

        public static void ShowInfo(string caption, string message)
        {
            Show(message, caption, Kind.Info);
        }

        public static UserMessageResult ShowQuestion(string message)
        {
            return Show(message, "Frage", Kind.Question) ? UserMessageResult.Yes : UserMessageResult.No;
        }

        public static void ShowInputError(string message)
        {
            Show(message, "Eingabefehler", Kind.InputError);
        }

        public static void ShowInputError(string message, Exception ex)
        {
            ShowInputError(ex == null ? message : message + Environment.NewLine + Environment.NewLine + ex.Message);
        }

        public static void ShowSystemError(Exception ex)
        {
            ShowSystemError(ex.Message, ex);
        }

        public static void ShowSystemError(string message)
        {
            ShowSystemError(message, (string)null);
        }

        public static void ShowSystemError(string message, Exception ex)
        {
            if (WriteSystemErrorsToErrorLog)
                ErrorLog("SystemError", message, ex);
            Show(ex == null || ex.Message == message ? message : message + Environment.NewLine + Environment.NewLine + ex.Message,
                "Systemfehler", Kind.SystemError);
        }

        public static void ShowSystemError(string message, string details)
        {
            string text = string.IsNullOrEmpty(details) ? message : message + Environment.NewLine + Environment.NewLine + details;
            if (WriteSystemErrorsToErrorLog)
                ErrorLog("SystemError", text);
            Show(text, "Systemfehler", Kind.SystemError);
        }

        /// <summary>Shows the message; true when a question was answered Yes.</summary>
        private static bool Show(string message, string caption, Kind kind)
        {
            MessageBoxImage image = kind == Kind.Question ? MessageBoxImage.Question : kind == Kind.InputError ? MessageBoxImage.Warning
                : kind == Kind.SystemError ? MessageBoxImage.Error : MessageBoxImage.Information;
            // WPF offers no topmost flag of its own; a box on the default desktop is shown above all windows.
            return MessageBox.Show(message, caption, kind == Kind.Question ? MessageBoxButton.YesNo : MessageBoxButton.OK, image, MessageBoxResult.None,
                ShowWindowTopmost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None) == MessageBoxResult.Yes;
        }
#endif

        /// <summary>
        /// Appends an entry to the error log file; when the file then holds more than MaximumLogs
        /// entries, the oldest ones are dropped.
        /// </summary>
        public static void ErrorLog(string source, string text, Exception ex = null)
        {
            StringBuilder entry = new StringBuilder();
            entry.AppendLine(EntryMark + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + source);
            entry.AppendLine(text);
            if (ex != null)
                entry.AppendLine(ex.ToString());

            if (WriteDebugOutput)
                System.Diagnostics.Debug.Write(entry.ToString());
            if (!EnabledErrorLog || string.IsNullOrEmpty(ErrorLogFilename))
                return;

            try
            {
                lock (logLock)
                {
                    List<string> entries = new List<string>();
                    if (File.Exists(ErrorLogFilename))
                    {
                        foreach (string old in File.ReadAllText(ErrorLogFilename, Encoding.UTF8).Split(new string[] { EntryMark }, StringSplitOptions.RemoveEmptyEntries))
                            entries.Add(EntryMark + old);
                    }
                    entries.Add(entry.ToString());
                    if (MaximumLogs > 0 && entries.Count > MaximumLogs)
                        entries.RemoveRange(0, entries.Count - MaximumLogs);
                    File.WriteAllText(ErrorLogFilename, string.Concat(entries), Encoding.UTF8);
                }
            }
            catch (Exception logEx)
            {
                // The log is called from catch blocks; a failing log must not raise a new error there.
                System.Diagnostics.Debug.WriteLine("ErrorLog: " + logEx.Message);
            }
        }
    }
}
