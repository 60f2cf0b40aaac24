// Stand-in for the outside library TLM, written from its callers in ZenveRex and
// TELTAVIO.Gui: the texts of the program in several languages, read from one language file.
//
// Language file format (UTF-8 text, one entry per line):
//   [de-DE] Deutsch          starts the section of a culture: ISO name, then the name shown to the user
//   Header_Preasure=Druck    a text of that culture: key, '=', text (the first '=' splits; both sides
//                            are trimmed; "\n" in the text stands for a line break)
//   # comment                lines starting with '#' and empty lines are skipped
// SelectedCulture selects a section; the indexer returns the text of the key in that section, or
// the key itself when the section has no such key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace TLM
{
    public class LanguageManager : INotifyPropertyChanged
    {
        private readonly Dictionary<string, Dictionary<string, string>> texts =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private string sourceFile;
        private string selectedCulture;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>ISO name of each culture in the file and the name shown for it.</summary>
        public Dictionary<string, string> CultureDictionary { get; } = new Dictionary<string, string>();

        /// <summary>Path of the language file; setting it loads the file.</summary>
        public string SourceFile
        {
            get { return sourceFile; }
            set
            {
                sourceFile = value;
                texts.Clear();
                CultureDictionary.Clear();
                Dictionary<string, string> section = null;
                foreach (string rawLine in File.ReadAllLines(value))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;
                    if (line.StartsWith("["))
                    {
                        int end = line.IndexOf(']');
                        string iso = line.Substring(1, end - 1).Trim();
                        string name = line.Substring(end + 1).Trim();
                        CultureDictionary[iso] = name.Length > 0 ? name : iso;
                        section = new Dictionary<string, string>();
                        texts[iso] = section;
                    }
                    else if (section != null && line.IndexOf('=') > 0)
                    {
                        int split = line.IndexOf('=');
                        section[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
                    }
                }
                OnPropertyChanged("Item[]");
            }
        }

        /// <summary>ISO name of the culture whose texts the indexer returns, e.g. "de-DE".</summary>
        public string SelectedCulture
        {
            get { return selectedCulture; }
            set
            {
                selectedCulture = value;
                // Bindings to [key] read their texts again.
                OnPropertyChanged("Item[]");
            }
        }

        public string this[string key]
        {
            get
            {
                Dictionary<string, string> section;
                string text;
                if (selectedCulture != null && texts.TryGetValue(selectedCulture, out section) && section.TryGetValue(key, out text))
                    return text;
                return key;
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
