using System.Collections.Generic;
using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP attribute class.
    /// </summary>
    public class SdpAttribute : BaseField
    {
        #region Variables

        /// <summary>
        /// Reads and writes an a= line. The main pair holds the text before the colon as Key and
        /// the text up to the first space as Value. Anything after that is split into ';'-separated
        /// key=value entries in KeyValueList.
        /// </summary>
        private bool isProperty;
        private readonly List<AttributeKeyValue> keyvalueList; // Contains all the attribute key-value pairs
        private AttributeKeyValue kv;

        #endregion

        #region Constructor

        /// <summary>
        /// The SDP attribute constructor.
        /// </summary>
        public SdpAttribute()
        {
            keyvalueList = new List<AttributeKeyValue>();
            FieldType = FieldTypes.Attribute;
            // The getter still reports true until a key is set, because the new KeyValue starts
            // with an empty key.
            IsProperty = false;
            KeyValue = new AttributeKeyValue();

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets if the attribute is a property.
        /// </summary>
        public bool IsProperty
        {
            get {
                // An attribute without a key is always treated as a property.
                if (string.IsNullOrEmpty(KeyValue.Key)) return true;
                return isProperty;
            }

            set
            {
                isProperty = value;
            }
        }

        /// <summary>
        /// Gets or sets the main attribute key-value pair.
        /// </summary>
        public AttributeKeyValue KeyValue
        {
            get { return kv; }
            set { kv = value; }
        }

        /// <summary>
        /// Gets all the attribute key-value pairs.
        /// </summary>
        public List<AttributeKeyValue> KeyValueList
        {
            get { return keyvalueList; }
        }

        /// <summary>
        /// Try to find the specific key for the attribute.
        /// </summary>
        /// <param name="key">The key to search for.</param>
        /// <returns>The key-value if found, null if not</returns>
        public AttributeKeyValue FindKeyValue(string key)
        {
            if (KeyValueList.Count != 0)
            {
                foreach (AttributeKeyValue kv in KeyValueList)
                {
                    if (kv.Key == key) return kv;
                }
            }
            return null;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Parse the the attribute field string.
        /// </summary>
        /// <param name="stringToParse">The string to parse.</param>
        /// <returns>True if the string is in the correct format.</returns>
        public override bool Parse(string stringToParse)
        {
            // For "fmtp:96 packetization-mode=1;profile-level-id=42e01f", Key is "fmtp", Value is
            // "96", and the list gets two entries. Entries are appended, so parsing twice into the
            // same instance accumulates them.
            string SpaceChar = null;
            AttributeKeyValue kv = null;
            string key = null;
            string val = null;

            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            int offset = 0;
            key = ParserHelper.NextStringByToken(s, ref offset, ":");
            KeyValue.Key = key;

            var keyIndex = s.IndexOf(":");

            // A line with no colon keeps its whole text as Key and returns here with the value
            // untouched.
            if (keyIndex + 1 == offset)
            {
                IsProperty = false;
                // A key followed by a colon and nothing else is stored as a property.
                if (offset >= s.Length)
                {
                    IsProperty = true;
                    return true;
                }

                #region Parse attributes values
                SpaceChar = " ";

                // For the crypto key attribute or any other attribute that
                // should start with x- then value query string will
                // de delimited by a carriage return
                if (KeyValue.Key[0] == 'x') SpaceChar = ParserHelper.CarriageReturn;

                KeyValue.Value = ParserHelper.NextStringByToken(s, ref offset, SpaceChar);

                // Parse attributes keys and values list
                while (offset < s.Length)
                {
                    kv = new AttributeKeyValue();
                    key = ParserHelper.NextStringByToken(s, ref offset, "=");
                    val = ParserHelper.NextStringByToken(s, ref offset, ";");

                    // Keys are trimmed so a space after ';' is not kept, and values are kept as
                    // found. An entry with no '=' keeps its text as the key with an empty value.
                    kv.Key = key.Trim();
                    kv.Value = val;
                    keyvalueList.Add(kv);
                }

                #endregion
                return true;
            }
            else return true;
        }

        /// <summary>
        /// Gets the string of the attribute.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For a property, only the value follows "a=". Otherwise the form is key:value, then a
            // space, then the list joined with ';'; a flag such as "sendonly", with an empty value
            // and list, is written as the key alone. Entries with an empty value are written as the
            // key alone, so "rtpmap:96 H264/90000" writes back unchanged.
            StringBuilder ltmpString = new StringBuilder("a=");

            if (IsProperty)
            {
                ltmpString.AppendFormat("{0}{1}", KeyValue.Value, ParserHelper.CarriageReturnLineFeed);
                return ltmpString.ToString();
            }

            ltmpString.AppendFormat(string.IsNullOrEmpty(KeyValue.Value) && KeyValueList.Count == 0 ? "{0}" : "{0}:{1}", KeyValue.Key, KeyValue.Value);

            if (KeyValueList.Count != 0)
            {
                ltmpString.Append(" ");
            }

            var loopCount = 0;
            foreach (AttributeKeyValue kv in KeyValueList)
            {
                loopCount++;
                ltmpString.AppendFormat("{0}", kv.Key);

                if ((kv.Value != null) &&
                    (kv.Value.Length > 0))
                {
                    ltmpString.AppendFormat("={0}", kv.Value);
                }

                if (loopCount < KeyValueList.Count)
                {
                    ltmpString.Append(";");
                }
            }

            ltmpString.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);

            return ltmpString.ToString();

        }

        /// <summary>
        /// Clone all the element of the Attribute.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            SdpAttribute att = new SdpAttribute();

            // Copies the reported value, so an attribute with an empty key clones as a property.
            // List entries are cloned one by one so the copy can be edited separately.
            att.IsProperty = this.IsProperty;
            att.KeyValue = (AttributeKeyValue)this.kv.Clone();
            foreach (AttributeKeyValue kv2 in this.keyvalueList)
                att.KeyValueList.Add((AttributeKeyValue)kv2.Clone());

            return att;
        }
        #endregion
    }
}
