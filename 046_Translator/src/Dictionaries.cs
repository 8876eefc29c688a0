/*
 * Keeps one JoinedDictionary per language name from the language list, all reading the same
 * directory, and tracks which one is current. Adding or removing a key edits the EN dictionary and
 * saves it. Then every dictionary is refreshed and saved again, so each language file follows the
 * English key set.
 */
using System;
using System.Collections.Generic;

namespace Translator
{
    class Dictionaries
    {
        Dictionary<string, JoinedDictionary> dictionaries;
        internal JoinedDictionary Current { get; private set; }

        /// <summary>
        /// Names are used as the list holds them, and MainWindow adds them upper-case. Building
        /// each JoinedDictionary reloads, sorts and rewrites its file.
        /// </summary>
        internal Dictionaries(string path, System.Windows.Controls.ItemCollection langs)
        {
            dictionaries = new Dictionary<string, JoinedDictionary>();
            JoinedDictionary en = new JoinedDictionary(path, "EN");
            foreach (var item in langs)
            {
                string langName = item.ToString();
                if (langName.Equals("EN"))
                {
                    dictionaries.Add("EN", en);
                }
                else
                {
                    JoinedDictionary dict = new JoinedDictionary(path, langName);
                    dictionaries.Add(langName, dict);
                }
            }
        }

        internal void ChangeCurrent(string langName)
        {
            Current = dictionaries[langName];
            Current.Refresh();
        }

        internal void AddKey(string key, string engTranslation)
        {
            var toAdd = new TranslationRow(key, engTranslation, engTranslation);
            // Reloading EN from disk first drops any unsaved in-memory state it had.
            if (Current != dictionaries["EN"])
                dictionaries["EN"].Refresh();
            dictionaries["EN"].Add(toAdd);
            dictionaries["EN"].Sort();
            ReloadAll();
        }

        internal void RemoveKey(int index)
        {
            if (Current != dictionaries["EN"])
                dictionaries["EN"].Refresh();
            // The index is a position in the current dictionary's rows but is applied to EN. Both
            // lists must therefore be in the same order, which holds because each is rebuilt from
            // the same en.lang entries.
            dictionaries["EN"].RemoveAt(index);
            ReloadAll();
        }

        private void ReloadAll()
        {
            // EN is saved first so the refreshes below read the new English key set.
            dictionaries["EN"].Save();
            foreach (var item in dictionaries.Values)
            {
                item.Refresh();
                item.Save();
            }
        }
    }
}
