/*
 * Holds the fields of a command result and keeps each image as a Base64 string for XML, with
 * byte-array views that decode on read and encode on write. The back, front and general images all
 * follow this pattern. ImageBufferData, CommandSent and JOResult are marked XmlIgnore, so
 * XmlSerializer leaves them out.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Xml.Serialization;

namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
    public class CustomComandResult
    {
        public CustomComandResult()
        {
        }

        #region Properties

        [XmlElement("BackImageBuffer")]
        public string BackImageBuffer { get; set; }
        [XmlElement("FrontImageBuffer")]
        public string FrontImageBuffer { get; set; }
        /// <summary>
        /// Decodes BackImageBuffer on every get, so each read allocates a new array. A null string
        /// gives null, and text that is not valid Base64 throws FormatException.
        /// </summary>
        public byte[] BackImageBufferData
        {
            get
            {
                if (BackImageBuffer != null)
                {
                    return Convert.FromBase64String(BackImageBuffer);
                }
                return null;
            }
            set
            {
                // Stores the bytes as Base64 text. Convert.ToBase64String throws
                // ArgumentNullException for null, so this setter cannot clear the string.
                BackImageBuffer = Convert.ToBase64String(value);
            }
        }
        /// <summary>
        /// Applies the same decode and encode rules as BackImageBufferData, over FrontImageBuffer.
        /// </summary>
        public byte[] FrontImageBufferData
        {
            get
            {
                if (FrontImageBuffer != null)
                {
                    return Convert.FromBase64String(FrontImageBuffer);
                }
                return null;
            }
            set
            {
                FrontImageBuffer = Convert.ToBase64String(value);
            }
        }

        public string HID { get; set; }
        public int ResultCode { get; set; }
        public string ErrorVisible { get; set; }

        public string ErrorMessage { get; set; }
        public int BackSize { get; set; }
        public string BackOrientation { get; set; }
        public int FrontSize { get; set; }
        public StringBuilder ResultBuffer { get; set; }
        public string FrontOrientation { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string PictureVersion { get; set; }
        public string PictureType { get; set; }
        public int ImageLength { get; set; }
        [XmlElement("ImageBuffer")]
        public string ImageBuffer { get; set; }
        /// <summary>
        /// Only the ImageBuffer string is serialized. For example, bytes {1,2,3} are stored as
        /// "AQID" and decode back to the same three bytes.
        /// </summary>
        [XmlIgnore]
        public byte[] ImageBufferData
        {
            get
            {
                if (ImageBuffer != null)
                {
                    return Convert.FromBase64String(ImageBuffer);
                }
                return null;
            }
            set
            {
                ImageBuffer = Convert.ToBase64String(value);
            }
        }


        public string SecondaryErrorText { get; set; }
        public string PrimaryErrorText { get; set; }
        [XmlIgnore]
        public string CommandSent { get; set; }

        public string ImageRatio { get; set; }

        /// <summary>
        /// XmlIgnore keeps this Json.NET object out of XML, so XmlSerializer never fills it.
        /// </summary>
        [XmlIgnore]
        public JObject JOResult { get; set; }

        #endregion
    }
}
