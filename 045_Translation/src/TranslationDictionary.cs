/*
 * Stores translations as StringValuePair entries keyed by their own Key, and lets callers
 * enumerate them as pairs. Add refuses duplicate keys, while the string indexer lets a caller read
 * with a fallback and write with an upsert. A lookup of a missing key never fails; it simply
 * echoes the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Translation
{
    [Serializable]
    public class TranslationDictionary : IEnumerable<StringValuePair>
    {
        private Dictionary<string, StringValuePair> list;

        public TranslationDictionary()
        {
            list = new Dictionary<string, StringValuePair>();
        }

        public void Add(object obj)
        {
            StringValuePair item = obj as StringValuePair;
            Add(item.Key, item.Value);
        }

        public void Add(string key, string value)
        {
            // A duplicate is rejected with a plain Exception before Dictionary.Add runs; the
            // indexer setter avoids this path for keys that already exist.
            if (list.ContainsKey(key))
            {
                throw new Exception($"Duplicated key: '{key}'");
            }
            list.Add(key, new StringValuePair(key, value));
        }

        public bool Remove(string key)
        {
            return list.Remove(key);
        }

        public bool ContainsKey(string key)
        {
            return list.ContainsKey(key);
        }

        public IEnumerator<StringValuePair> GetEnumerator()
        {
            // Yields the stored pairs in the inner Dictionary's value order, not sorted by key.
            return list.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get { return list.Count; }
        }

        private class StringComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return x.CompareTo(y);
            }
        }

        public string this[string key]
        {
            get
            {
                // A missing key falls back to the key itself, e.g. this["Save"] returns "Save"
                // when no pair is stored.
                string value = key;
                StringValuePair s;
                if (list.TryGetValue(key, out s))
                {
                    value = s.Value;
                }
                return value;
            }
            set {
                StringValuePair s;
                // An existing pair is changed in place, so Count stays the same; only a new key
                // goes through Add.
                if (list.TryGetValue(key, out s))
                {
                   s.Value = value;
                    return;
                }
                Add(key, value);
            }
        }

    }
}
