/*
 * Pairs an arbitrary data object with a language key, so lists can show localized text while
 * keeping the underlying value. Text is looked up on every read, which means a language change
 * shows on the next read. A failing lookup is written to debug output and shows as empty text.
 */
using System;
using System.Diagnostics;

namespace ZenveRex.NormTests
{
    public class TextDataItem
    {

        public TextDataItem(String languageKey, Object data)
        {
            LanguageKey = languageKey;
            Data = data;
        }

        public String LanguageKey { get; private set; }

        public String Text {
            get
            {
                try
                {
                    return MainWindow.MainLanguageManager[LanguageKey];
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    return String.Empty;
                }
            }

        }
        public Object Data { get; private set; }

        public override String ToString()
        {
            return Text;
        }
    }

}
