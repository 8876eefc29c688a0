/*
 * Exposes one process-wide translation table through the Instance property, which the indexer
 * reads and SetTranslations replaces. The lock guards only fetching Instance and swapping the
 * table.
 */
using System;

namespace Translation
{
    public class dictionary
    {
        private static readonly dictionary singleton;
        private static readonly object lockObj;
        private TranslationDictionary dict;

        /// <summary>
        /// The singleton is built before lockObj is assigned; its constructor only calls
        /// InitTranslations, which takes no lock.
        /// </summary>
        static dictionary()
        {
            singleton = new dictionary();
            lockObj = new object();
        }

        private dictionary()
        {
            InitTranslations();
        }

        public void SetTranslations(TranslationDictionary translations)
        {
            lock (lockObj)
            {
                // A null argument resets to an empty table, so later lookups return their keys
                // unchanged.
                if (translations != null)
                {
                    dict = translations;
                }
                else
                {
                    InitTranslations();
                }
            }
        }

        private void InitTranslations()
        {
            dict = new TranslationDictionary();
        }

        public static dictionary Instance
        {
            get
            {
                lock (lockObj)
                {
                    return singleton;
                }
            }
        }

        public String this[string key]
        {
            get
            {
                // Uses TranslationDictionary's getter, so unknown keys come back as the key
                // itself.
                return dict[key];
            }
        }
    }
}
