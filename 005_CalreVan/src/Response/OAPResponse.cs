/*
 * Root OAP-response envelope that mirrors OAPRequest. When EncryptionAlgorithm is above zero, the
 * encryption attribute is written and Header, Status and Body are dropped; at zero or below, those
 * elements are written and the attribute is omitted. Data appears only when EncryptedData is
 * non-empty, and ProtocolVersion round-trips through the version attribute.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CalreVan.Interfaces;

namespace CalreVan.Response
{
    [Serializable]
    [XmlRoot("OAP-response", Namespace = "")]
    public class OAPResponse : IOAPXMLPackage, IOAPContentXML
    {
        private string requestId = string.Empty;
        private OAPProtocolVersion vers;

        /// <summary>
        /// GeneratedDate is set to local time at creation and is never serialized.
        /// </summary>
        public OAPResponse()
        {
            GeneratedDate = DateTime.Now;
        }

        [XmlIgnore]
        [DefaultValue(OAPMessageSource.Unknown)]
        public OAPMessageSource Source { get; set; }

        [XmlAttribute("id")]
        public string RequestId {
            get => requestId;
            // Lowercases on set, so null must not be assigned; a value like "AB12" is stored as
            // "ab12".
            set => requestId = value.ToLower();
        }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlIgnore]
        public OAPProtocolVersion ProtocolVersion {
            // Parsed from the Version string rather than from the vers field.
            get => GetVersion();
            set {
                vers = value;
                SetVersion();
            }
        }

        [XmlElement("Data")]
        public string EncryptedData { get; set; }

        [XmlAttribute("provider")]
        public string Provider { get; set; }

        // Should be zero in response
        [XmlAttribute("encryption")]
        public int EncryptionAlgorithm { get; set; }

        [XmlIgnore]
        public string ContentXml { get; set; }

        [XmlElement("Status", typeof(ResponseStatus))]
        public ResponseStatus ResponseStatus { get; set; }

        [XmlElement("Header")]
        public OAPHeaderBase Header { get; set; }

        [XmlElement("Body")]
        public OAPBodyBase Body { get; set; }

        [XmlIgnore]
        public OAPMessageAction Action { get; set; }

        [XmlIgnore]
        public DateTime GeneratedDate { get; set; }

        public OAPProtocolVersion GetVersion()
        {
            var result = OAPProtocolVersion.Unknown;

            if (Version != null && !string.IsNullOrEmpty(Version))
            {
                // Only the exact text "4.0" maps to V4; unlike the request, "4" gives Unknown
                // here.
                if (Version=="4.0")
                    result = OAPProtocolVersion.V4;
                else
                    result = OAPProtocolVersion.Unknown;
            }
            return result;
        }

        public void SetVersion()
        {
            // V4 writes "4.0"; any other value writes "0", which GetVersion then reads back as
            // Unknown.
            var versionText = "0";
            if (vers==OAPProtocolVersion.V4)
                versionText = "4.0";

            Version = versionText;
        }

        public bool ShouldSerializeEncryptedData()
        {
            return !string.IsNullOrEmpty(EncryptedData);
        }

        public bool ShouldSerializeHeader()
        {
            return EncryptionAlgorithm <= 0;
        }
        public bool ShouldSerializeResponseStatus()
        {
            return EncryptionAlgorithm <= 0;
        }
        public bool ShouldSerializeBody()
        {
            return EncryptionAlgorithm <= 0;
        }

        /// <summary>
        /// With the usual zero, this returns false, so the encryption attribute is left out of the
        /// response.
        /// </summary>
        public bool ShouldSerializeEncryptionAlgorithm()
        {
            return EncryptionAlgorithm > 0;
        }
    }
}
