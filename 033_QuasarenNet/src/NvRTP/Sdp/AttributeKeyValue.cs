using System;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// A Key-Value pair class for attribute.
    /// </summary>
    public class AttributeKeyValue : ICloneable
    {
        #region Variables

        /// <summary>
        /// One key and its value as plain strings. The two-argument constructor stores whatever it
        /// is given, including null. The default constructor starts both at empty strings.
        /// </summary>
        private string key;
        private string value;

        #endregion

        #region Constructor

        /// <summary>
        /// The key-value constructor.
        /// </summary>
        /// <param name="key">Key of the attribute.</param>
        /// <param name="val">Value of the attribute.</param>
        public AttributeKeyValue(string key, string val = null)
        {
            this.key = key;
            this.value = val;
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public AttributeKeyValue()
        {
            Key = "";
            Value = "";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the key of the attribute.
        /// </summary>
        public string Key
        {
            get
            {
                return this.key;
            }

            set
            {
                key = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the attribute.
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }

        #endregion

        #region ICloneable implementation

        /// <summary>
        /// Clone all the element of the Attribute.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Strings are immutable, so copying the references is enough to make the copy
            // independent of this instance.
            AttributeKeyValue att = new AttributeKeyValue();

            att.Key = this.key;
            att.Value = this.value;

            return att;
        }
        #endregion
    }
}
