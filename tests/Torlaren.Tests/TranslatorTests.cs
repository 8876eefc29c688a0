using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Calsavex.NIS.Common;
using Translation;
using Translator;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// T1: the translator's dictionaries over a folder of .lang files (en.lang and one language).
    /// </summary>
    public class TranslatorTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "translator-" + Guid.NewGuid().ToString("N"));

        public TranslatorTests()
        {
            Directory.CreateDirectory(_dir);
            Write("en", ("Zone", "Zone"), ("Door", "Door"), ("Alarm", "Alarm"));
            Write("pl", ("Zone", "Strefa"), ("Gone", "Usunięty"), ("Door", "Door"));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void OpeningRewritesTheFileSortedWithOnlyTheKeysOfEnglish()
        {
            var pl = new JoinedDictionary(_dir, "PL");

            Assert.Equal(new[] { "Alarm=Alarm", "Door=Door", "Zone=Strefa" }, Read("pl"));
            Assert.Equal(new[] { "Alarm", "Door" }, pl.Rows.Where(r => r.IsUntranslated).Select(r => r.Key));
        }

        [Fact]
        public void EditedKeyAddedAndKeyRemovedAreSavedInEveryFile()
        {
            var all = Open("EN", "PL");
            all.ChangeCurrent("PL");
            all.Current.Rows.Single(r => r.Key == "Door").Val2 = "Drzwi";
            all.Current.Save();

            all.AddKey("Camera", "Camera");
            Assert.Equal(new[] { "Alarm=Alarm", "Camera=Camera", "Door=Door", "Zone=Zone" }, Read("en"));
            Assert.Equal(new[] { "Alarm=Alarm", "Camera=Camera", "Door=Drzwi", "Zone=Strefa" }, Read("pl"));

            all.ChangeCurrent("PL");
            all.RemoveKey(all.Current.Rows.ToList().FindIndex(r => r.Key == "Alarm"));
            Assert.Equal(new[] { "Camera=Camera", "Door=Door", "Zone=Zone" }, Read("en"));
            Assert.Equal(new[] { "Camera=Camera", "Door=Drzwi", "Zone=Strefa" }, Read("pl"));
        }

        /// <summary>
        /// What Dictionaries' constructor does with the language list; that constructor takes the WPF combo box's
        /// items, which cannot load under Mono.
        /// </summary>
        private Dictionaries Open(params string[] languages)
        {
            var all = (Dictionaries)FormatterServices.GetUninitializedObject(typeof(Dictionaries));
            typeof(Dictionaries).GetField("dictionaries", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(all, languages.ToDictionary(l => l, l => new JoinedDictionary(_dir, l)));
            return all;
        }

        private void Write(string language, params (string Key, string Value)[] pairs)
        {
            var dictionary = new TranslationDictionary();
            foreach (var pair in pairs)
            {
                dictionary.Add(pair.Key, pair.Value);
            }
            Assert.True(Loader.Save(Path.Combine(_dir, language + ".lang"), dictionary));
        }

        private IEnumerable<string> Read(string language)
        {
            return Loader.Load<TranslationDictionary>(Path.Combine(_dir, language + ".lang")).Select(p => p.Key + "=" + p.Value);
        }
    }
}
