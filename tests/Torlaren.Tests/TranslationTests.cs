using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Translation;
using Xunit;

namespace Torlaren.Tests
{
    public class TranslationTests
    {
        [Fact]
        public void DictionaryGivesTheTranslationAndTheKeyWhereItHasNone()
        {
            var table = new TranslationDictionary();
            table.Add("Yes", "Tak");
            dictionary.Instance.SetTranslations(table);
            try
            {
                Assert.Equal("Tak", dictionary.Instance["Yes"]);
                Assert.Equal("No", dictionary.Instance["No"]);
            }
            finally
            {
                dictionary.Instance.SetTranslations(null);
            }
        }

        [Fact]
        public void TranslationDictionaryKeepsItsEntriesThroughXml()
        {
            var table = new TranslationDictionary();
            table.Add("Door", "Drzwi");
            table.Add("Zone", "Strefa");
            var serializer = new XmlSerializer(typeof(TranslationDictionary));
            var writer = new StringWriter();
            serializer.Serialize(writer, table);

            var read = (TranslationDictionary)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Equal(new[] { "Door=Drzwi", "Zone=Strefa" }, read.Select(p => p.Key + "=" + p.Value).OrderBy(s => s));
        }

        [Fact]
        public void DuplicateKeyThrows()
        {
            var table = new TranslationDictionary();
            table.Add("Door", "Drzwi");
            var e = Assert.Throws<Exception>(() => table.Add("Door", "Brama"));
            Assert.Equal("Duplicated key: 'Door'", e.Message);
            table["Door"] = "Brama";
            Assert.Equal("Brama", table["Door"]);
        }
    }
}
