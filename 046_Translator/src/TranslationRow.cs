/*
 * One grid row: a key with Val1 and Val2, which JoinedDictionary fills with the English text and
 * the current language's text.
 */
using System;
using System.Linq;

namespace Translator
{
    class TranslationRow
    {
        public string Key { get; set; }
        public string Val1 { get; set; }
        public string Val2 { get; set; }

        internal TranslationRow(string k, string v1, string v2)
        {
            Key = k;
            Val1 = v1;
            Val2 = v2;
        }

        internal bool IsMatched(string text)
        {
            // Case-insensitive substring search over all three fields; e.g. "sav" matches key
            // "Save".
            string lower = text.ToLower();
            return Key.ToLower().Contains(lower) || Val1.ToLower().Contains(lower) || Val2.ToLower().Contains(lower);
        }

        /// <summary>
        /// Exact equality, so a row whose Val2 fell back to the English text counts as
        /// untranslated.
        /// </summary>
        internal bool IsUntranslated => Val1.Equals(Val2);
    }
}
