/*
 * Pairs each English entry from en.lang with the same key's value from one other language file in
 * the same directory, as rows the grid can edit. Refresh rebuilds the list from disk, Sort orders
 * it by key, and Save writes only each row's Val2 back to this language's file. The English text
 * in Val1 is never written here. The constructor runs all three, so creating one rewrites its file
 * in sorted order.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;

namespace Translator
{
    class JoinedDictionary
    {
        private string langDir;
        private string langName;

        private List<TranslationRow> translations;
        internal IEnumerable<TranslationRow> Rows => translations.AsEnumerable();
        internal int Count => translations.Count;

        internal JoinedDictionary(string path, string languageName)
        {
            langDir = path;
            // EN becomes en, so the EN instance reads en.lang as both the English and the own
            // file, and writes it back.
            langName = languageName.ToLower();
            Refresh();
            Sort();
            Save();
        }

        internal void Refresh()
        {
            var en = Loader.Load<TranslationDictionary>(FullPath("en"));
            var other = Loader.Load<TranslationDictionary>(FullPath(langName));
            // A new list replaces the old one, so anything bound to the previous Rows must be
            // rebound to see the reload.
            translations = new List<TranslationRow>(en.Count);
            foreach (var keyValue in en)
            {
                string otherValue = other[keyValue.Key];
                // When the lookup returns the key itself, the English text is used instead, which
                // makes the row count as untranslated.
                if (otherValue.Equals(keyValue.Key))
                {
                    otherValue = keyValue.Value;
                }
                Add(new TranslationRow(keyValue.Key, keyValue.Value, otherValue));
            }
        }

        internal void Add(TranslationRow rowToAdd)
        {
            translations.Add(rowToAdd);
        }
        internal void RemoveAt(int index)
        {
            translations.RemoveAt(index);
        }


        /// <summary>
        /// For example, directory Lang and name de give Lang\de.lang.
        /// </summary>
        private string FullPath(string languageName) => string.Format(@"{0}\{1}.lang", langDir, languageName);

        internal void Sort()
        {
            // Keys are ordered with string.CompareTo, which is culture-sensitive.
            translations.Sort((t1, t2) => { return t1.Key.CompareTo(t2.Key); });
        }

        internal void Save()
        {
            TranslationDictionary dict = new TranslationDictionary();
            foreach (var transaltionRow in translations)
            {
                dict.Add(transaltionRow.Key, transaltionRow.Val2);
            }

            Loader.Save<TranslationDictionary>(FullPath(langName), dict);
        }

    }
}
