using System;
using System.Collections.Generic;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP message, holding a list of SDP fields.
    /// </summary>
    public class SdpMessage : IDisposable
    {

        #region Variables

        /// <summary>
        /// The full description as an ordered list of top-level fields. Fields after an m= line
        /// live in that media's SubFields, not here.
        /// </summary>
        private List<BaseField> fields;

        #endregion

        #region Constructor

        /// <summary>
        /// The SDP Message constructor.
        /// </summary>
        public SdpMessage()
        {
            fields = new List<BaseField>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a list of the SDP fields.
        /// </summary>
        public List<BaseField> Fields
        {
            get
            {
                return fields;
            }

            set
            {
                fields = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Search for a field with the specified type.
        /// </summary>
        /// <param name="t">Type of field.</param>
        /// <returns>Field class if found, null if not.</returns>
        public BaseField FindField(FieldTypes t)
        {
            // Returns the first top-level field of the type. Fields inside a media are not
            // searched.
            foreach (BaseField field in Fields)
            {
                if (field.FieldType == t)
                    return field;
            }

            return null;
        }

        /// <summary>
        /// Search for an SDP attribute key.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <returns>The attribute if the key is found, null if not.</returns>
        public SdpAttribute FindAttribute(string key)
        {
            // Only top-level attributes are searched. Attributes that follow an m= line are in
            // that media's SubFields.
            SdpAttribute retAtt = null;

            foreach (BaseField field in Fields)
            {
                if (FieldTypes.Attribute != field.FieldType) continue;

                retAtt = (SdpAttribute)field;

                if (retAtt.KeyValue.Key == key)
                {
                    return retAtt;
                }
            }

            return null;
        }

        /// <summary>
        /// Search for a media definition by the media type.
        /// </summary>
        /// <param name="mediaType">The type to search for.</param>
        /// <returns>The SdpMedia for the match media type.</returns>
        public SdpMedia FindMedia(string mediaType)
        {
            // Matches the media type exactly and returns the first hit.
            SdpMedia retMedia = null;

            foreach (BaseField field in Fields)
            {
                if (FieldTypes.Media != field.FieldType) continue;

                retMedia = (SdpMedia)field;

                if (retMedia.Media == mediaType)
                {
                    return retMedia;
                }
            }

            return null;
        }
        #endregion

        #region Helper Function
        /// <summary>
        /// Gets the type of the SDP field by the starting character of the line.
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        private Type GetTypeByFieldName(char f)
        {
            // Any other first letter returns null, and Parse drops the line.
            switch (f)
            {
                case 'a': return typeof(SdpAttribute);
                case 'b': return typeof(SdpBandwidth);
                case 'c': return typeof(SdpConnection);
                case 'e': return typeof(SdpEmail);
                case 'i': return typeof(SdpInfo);
                case 'm': return typeof(SdpMedia);
                case 'o': return typeof(SdpOrigin);
                case 'p': return typeof(SdpPhone);
                case 's': return typeof(SdpSession);
                case 't': return typeof(SdpTime);
                case 'u': return typeof(SdpUri);
                case 'v': return typeof(SdpVersion);
            }

            return null;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Gets a message in SDP format, with all the fields returned by Fields property.
        /// </summary>
        /// <param name="stringToParse"></param>
        /// <returns></returns>
        public bool Parse(string stringToParse)
        {
            // Lines are split on LF and trimmed, which also removes the CR. A truly empty line
            // ends parsing, and the rest of the text is ignored. A blank "\r" line trims to empty
            // and is only skipped. Fields are appended to the existing list. A null string throws
            // when its length is read.
            BaseField field = null;
            string fieldLine = "";
            bool isMediaField = false;
			Type fieldType = null;
			SdpMedia parentMediaField = null;
            int offset = 0;

            // Split parsed string to lines tolkening with CRLF
            while (true)
            {
                fieldType = null;

                if (offset >= stringToParse.Length)
                {
                    return true;
                }

                // Extract the line
                fieldLine = ParserHelper.NextStringByToken(stringToParse, ref offset, ParserHelper.LineFeed);
                if ((null == fieldLine) || (0 == fieldLine.Length))
                {
                    return true;
                }

                fieldLine = fieldLine.Trim();

                //Get the type of the field by its line SDP attribute
                if (fieldLine.Length > 0)
                    fieldType = GetTypeByFieldName(fieldLine[0]);

                if (null == fieldType)
                {
                    continue;
                }

                // Create new instance of the field, put in the field list and parse its data
                field = (BaseField)Activator.CreateInstance(fieldType);

                // The first two characters, such as "v=", are dropped before parsing. A shorter
                // line still yields a field with its default values, and that field is added like
                // any other.
                if (2 <= fieldLine.Length)
                {
                    bool parseResult = field.Parse(fieldLine.Substring(2));
                }

                // Jump to next media if needed
                if (isMediaField && field.FieldType == FieldTypes.Media)
                {
                    // A new m= line closes the previous media, so it goes to the top level rather
                    // than into the previous media.
                    isMediaField = false;
                }

                if (false == isMediaField)
                {
                    Fields.Add(field);
                }
                else
                {
                    // Add field to the parent media
                    parentMediaField.SubFields.Add(field);
                }
				
                // This check runs after adding, so the m= field itself is top-level and only the
                // lines after it become its sub-fields.
                if (FieldTypes.Media == field.FieldType)
                {
                    isMediaField = true;
                    parentMediaField = (SdpMedia)field;
                }
            }  // End of while loop

        }

        /// <summary>
        /// Gets the message string to be sent ("as is").
        /// </summary>
        /// <returns>A string that hold the complete SDP message packet.</returns>
        public override string ToString()
        {
            // Fields are written in list order, and each media writes its own sub-fields after its
            // m= line. Null entries are skipped.
            BaseField field = null;
            string ret = "";

            foreach (BaseField sdpField in Fields)
            {
                field = sdpField;

                if (field != null)
                {
                    ret += field.ToString();
                }
            }

            return ret;
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Dispose the SDP message object.
        /// </summary>
        public void Dispose()
        {
            // Nothing is held to release, and the fields themselves are not disposed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the SDP message object.
        /// </summary>
        /// <param name="dispoing">Dispose if true.</param>
        protected virtual void Dispose(bool dispoing)
        {

        }
        #endregion
    }
}
