using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quasaren.Globalizator
{
    /// <summary>
    /// Root of a .nlang file: the texts of one language, keyed by their dotted path
    /// ("Form1.panel1.button1", "Device.text_Name"). String fields and control texts are kept in
    /// two lists. A key asked for the first time is added with its default text, so saving the
    /// file lists every text the application showed.
    /// </summary>
    [Serializable]
    [XmlRoot("Translation")]
    public class Translation
    {
        /// <summary>
        /// One entry of the file: its key and the Data it holds.
        /// </summary>
        [Serializable]
        public class Item : Data
        {
            [XmlAttribute("key")]
            public string key;
        }

        [XmlArray("Strings"), XmlArrayItem("Item")]
        public List<Item> Strings = new List<Item>();

        [XmlArray("Controls"), XmlArrayItem("Item")]
        public List<Item> Controls = new List<Item>();

        /// <summary>
        /// Language prefix of the file this translation came from; set by the loader.
        /// </summary>
        [XmlIgnore]
        public string Lang { get; set; } = "";

        /// <summary>
        /// Returns the translated text of key, or defaultText when the key has no text. An unknown
        /// key is added with defaultText as both source and text.
        /// </summary>
        public string GetText(string key, string defaultText, bool isString)
        {
            List<Item> list = isString ? Strings : Controls;
            lock (this)
            {
                Item item = list.Find(i => i.key == key);
                if (item == null)
                {
                    item = new Item { key = key, source_text = defaultText ?? "", text = defaultText ?? "" };
                    list.Add(item);
                }
                return string.IsNullOrEmpty(item.text) ? defaultText : item.text;
            }
        }
    }
}
