/*
 * Holds a text value together with its source text; both start empty, or both take the string
 * passed in.
 */
using System;

namespace Quasaren.Globalizator
{
    [Serializable]
    public class Data
    {

        public string source_text;
        public string text;

        public Data()
        {
            text = "";
            source_text = "";
        }

        public Data(String text)
        {
            this.text = text;
            this.source_text = text;
        }
    }
}
