using System;

namespace Translation
{
    /// <summary>
    /// One entry of a translation table: the key and its translated text.
    /// </summary>
    [Serializable]
    public class StringValuePair
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public StringValuePair()
        {
        }

        public StringValuePair(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
