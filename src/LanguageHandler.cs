using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LanguageHandler
{
    /// <summary>
    /// Gives the wizard's texts in the selected culture. The English text is both the key and the
    /// fallback: a culture without a table beside the executable, and a text missing from the
    /// table, stay English.
    /// </summary>
    public class LanguageHandler
    {
        private static readonly LanguageHandler instance = new LanguageHandler();
        private CultureInfo selectedCulture = CultureInfo.InvariantCulture;
        private Hashtable translations = new Hashtable();

        public static LanguageHandler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Setting the culture loads Strings.&lt;language&gt;.txt (for example Strings.es.txt) from
        /// the executable's folder: one "English text", tab, "translation" per line, in UTF-8.
        /// </summary>
        public CultureInfo SelectedCulture
        {
            get { return selectedCulture; }
            set
            {
                Hashtable table = new Hashtable();
                string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Strings." + value.TwoLetterISOLanguageName + ".txt");

                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0)
                            table[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
                translations = table;
                selectedCulture = value;
            }
        }

        public string getString(string text)
        {
            string translation = (string)translations[text];
            return translation != null ? translation : text;
        }
    }
}
