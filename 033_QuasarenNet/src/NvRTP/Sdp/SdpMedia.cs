using System.Collections.Generic;
using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Media class contains also a list of fields that 
    /// belong to the media.
    /// </summary>
    public class SdpMedia : BaseField
    {
        #region Variables

        /// <summary>
        /// An m= line plus the fields that followed it. SdpMessage.Parse fills SubFields with every
        /// field up to the next m= line, and ToString writes them after the media line in the same
        /// order.
        /// </summary>
        private string media;
        private readonly List<string> fmtList;
        private string port;
        private readonly List<BaseField> subList;
        private string transport;

        #endregion

        #region Constructor

        /// <summary>
        /// The SDP Media constructor.
        /// </summary>
        public SdpMedia()
        {
            fmtList = new List<string>();
            subList = new List<BaseField>();

            FieldType = FieldTypes.Media;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the media type.
        /// </summary>
        public string Media
        {
            get
            {
                return this.media;
            }

            set
            {
                media = value;
            }
        }

        /// <summary>
        /// Gets the media format types.
        /// </summary>
        public List<string> MediaFormats
        {
            get
            {
                return fmtList;
            }
        }

        /// <summary>
        /// Gets or sets the port used for the stream.
        /// </summary>
        public string Port
        {
            get
            {
                return this.port;
            }

            set
            {
                port = value;
            }
        }

        /// <summary>
        /// Gets the list of fields for the media description.
        /// </summary>
        public List<BaseField> SubFields
        {
            get
            {
                return subList;
            }
        }

        /// <summary>
        /// Gets or sets the transport protocol of the stream.
        /// </summary>
        public string Transport
        {
            get
            {
                return this.transport;
            }

            set
            {
                transport = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Search for an SDP attribute key in the Media description fields.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <returns>The attribute if the key is found, null if not.</returns>
        public SdpAttribute FindAttribute(string key)
        {
            // Returns the first attribute whose key matches exactly. Other field types are
            // skipped.
            SdpAttribute lSdpAtt = null;

            foreach (BaseField field in subList)
            {
                if (FieldTypes.Attribute != field.FieldType) continue;

                lSdpAtt = (SdpAttribute)field;

                if (lSdpAtt.KeyValue.Key == key) return lSdpAtt;
            }

            return null;
        }

        /// <summary>
        /// Trimms all the media string to seperate medias for attribute with
        /// the specified key.
        /// </summary>
        /// <param name="key">The key of the attribute, the last attribute
        /// before the trimming will be located in the last media part.</param>
        /// <returns>Array of Media or null if none found.</returns>
        public SdpMedia[] Trimm(string key)
        {
            // Splits the sub-fields into one media per attribute with this key. Each piece is a
            // clone of this media with its sub-fields cleared. It then receives the matching
            // attribute and every field after it, up to the next match. Fields before the first
            // match are left out. The pieces share the field objects with this media rather than
            // copies. With no match, the result is an empty array.
            List<SdpMedia> lMediaList = new List<SdpMedia>();
            int currentIndex = -1;
            SdpMedia lMedia = null;

            foreach (BaseField field in subList)
            {
                if (FieldTypes.Attribute == field.FieldType && ((SdpAttribute)field).KeyValue.Key == key)
                {
                    currentIndex++;
                    // Clone copies every sub-field only for Clear to drop them. The values from
                    // the media line itself are what is kept.
                    lMedia = (SdpMedia)Clone();
                    lMedia.SubFields.Clear();
                    lMediaList.Add(lMedia);
                }

                if (currentIndex > -1)
                    lMediaList[currentIndex].SubFields.Add(field);
            }

            return lMediaList.ToArray();
        }

        /// <summary>
        /// Search for RTP Map attribute for the specified RTP Format.
        /// </summary>
        /// <param name="mediaFormat">RTP Format.</param>
        /// <returns>The attribute if found, null if not.</returns>
        public SdpAttribute FindRtpMap(string mediaFormat)
        {
            // Value holds only the text before the first space, so "rtpmap:96 H264/90000" is found
            // with mediaFormat "96".
            SdpAttribute lSdpAtt = null;

            foreach (BaseField field in subList)
            {
                if (FieldTypes.Attribute != field.FieldType) continue;

                lSdpAtt = (SdpAttribute)field;

                if (!lSdpAtt.IsProperty && lSdpAtt.KeyValue.Key == "rtpmap" && lSdpAtt.KeyValue.Value == mediaFormat) return lSdpAtt;
            }

            return null;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Parse the the Media field string.
        /// </summary>
        /// <param name="stringToParse">The string to parse.</param>
        /// <returns>True if the string is in the correct format.</returns>
        public override bool Parse(string stringToParse)
        {
            // For "video 0 RTP/AVP 96 97", Media is "video", Port is "0", Transport is "RTP/AVP",
            // and the formats are "96" and "97". Formats are appended to the existing list. Two
            // spaces in a row add an empty format.
            string mediaFormat = null;

            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            int offset = 0;

            Media = ParserHelper.NextStringByToken(s, ref offset, " ");

            Port = ParserHelper.NextStringByToken(s, ref offset, " ");

            Transport = ParserHelper.NextStringByToken(s, ref offset, " ");

            while (offset < s.Length)
            {
                mediaFormat = ParserHelper.NextStringByToken(s, ref offset, " ");

                MediaFormats.Add(mediaFormat);
            }

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP media.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            int count;
            BaseField field = null;

            StringBuilder ltmpString = new StringBuilder("");
            ltmpString.AppendFormat("m={0} {1} {2}",
                Media, Port, Transport);

            count = MediaFormats.Count;
            for (int i = 0; i < count; i++)
            {
                ltmpString.AppendFormat(" {0}", MediaFormats[i]);
            }

            ltmpString.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);

            foreach (BaseField baseChildField in SubFields)
            {
                field = baseChildField;
                ltmpString.Append(field.ToString());
            }

            return ltmpString.ToString();
        }

        /// <summary>
        /// Clone this portion.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Clone this portion
            SdpMedia sdpm = new SdpMedia();

            // Format strings are immutable, so sharing them is enough. Sub-fields are cloned
            // through their own Clone, so the copy can be edited separately.
            sdpm.Media = this.media;
            sdpm.Port = this.port;
            sdpm.Transport = this.transport;

            sdpm.MediaFormats.AddRange(MediaFormats);
            foreach (BaseField field in SubFields)
                sdpm.SubFields.Add((BaseField)field.Clone());

            return sdpm;
        }
        #endregion
    }
}
