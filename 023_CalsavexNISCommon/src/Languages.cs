using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Translation;

namespace Utilities.Multilanguage
{
    /// <summary>
    /// The user interface languages. The texts of a language are in "Lang\code.lang" beside the
    /// program (code: pl, en, ...); loading one makes it the table of Translation.dictionary.
    /// </summary>
    public static class Languages
    {
        private static readonly Dictionary<LanguageName, string> s_names = new Dictionary<LanguageName, string>
        {
            { LanguageName.pl, "Polish" },
            { LanguageName.en, "English" },
            { LanguageName.ru, "Russian" },
            { LanguageName.tr, "Turkish" },
            { LanguageName.ro, "Romanian" },
            { LanguageName.de, "German" },
            { LanguageName.pt, "Portuguese" },
            { LanguageName.hu, "Hungarian" },
            { LanguageName.il, "Hebrew" },
            { LanguageName.ar, "Arabic" },
        };

        private static string LangDirectory => AppDomain.CurrentDomain.BaseDirectory + @"Lang\";

        /// <summary>
        /// The language set in the server settings.
        /// </summary>
        public static void LoadCurrentLanguage()
        {
            Load(SingletonServerSetting.Instance.Language);
        }

        /// <summary>
        /// Loads the texts of the language (English for Others); a missing file leaves the
        /// current table as it is and returns false.
        /// </summary>
        public static bool Load(LanguageName language)
        {
            var translations = Loader.Load<TranslationDictionary>(FileName(language));
            if (translations == null)
            {
                LogsTools.AddLogToFile("Languages: no texts for " + Code(language) + " in " + LangDirectory);
                return false;
            }
            dictionary.Instance.SetTranslations(translations);
            return true;
        }

        public static string FileName(LanguageName language)
        {
            return LangDirectory + Code(language) + ".lang";
        }

        /// <summary>
        /// The two-letter name of the language (en for Others).
        /// </summary>
        public static string Code(LanguageName language)
        {
            return (language == LanguageName.Others ? LanguageName.en : language).ToString();
        }

        /// <summary>
        /// The translated names of the languages offered to the user.
        /// </summary>
        public static IEnumerable<string> Translations => s_names.Keys.Select(GetTranslation);

        public static string GetTranslation(LanguageName language)
        {
            string name;
            return s_names.TryGetValue(language == LanguageName.Others ? LanguageName.en : language, out name)
                ? dictionary.Instance[name] : language.ToString();
        }

        public static LanguageName GetEnum(string translation)
        {
            return s_names.Keys.FirstOrDefault(language => GetTranslation(language) == translation);
        }
    }
}
