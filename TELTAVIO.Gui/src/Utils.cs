/*
 * Holds one shared LanguageManager, which stays null until some code assigns it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Net.Mail;
using TLM;
using TELTAVIO.Gui;

namespace TELTAVIO.Gui
{
    public static class Utils
    {
        public static LanguageManager LanguageManager = null;
    }
}
