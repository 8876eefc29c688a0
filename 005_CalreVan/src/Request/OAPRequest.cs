/*
 * Root OAP-request envelope, serialized in one of two forms decided by EncryptionAlgorithm. Above
 * zero, it carries the encryption attribute and leaves out Header, Body and ResponseStatus; at
 * zero or below, those elements are written and the attribute is omitted. The version constructor
 * stamps a new id from RequestIdGenerator and sets the version attribute. ProtocolVersion is read
 * back by parsing that attribute. Source, Action, GeneratedDate and ContentXml are kept out of the
 * XML.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CalreVan.Interfaces;
using CalreVan.Response;

namespace CalreVan.Request
{
    [Serializable]
    [XmlRoot("OAP-request", Namespace = "")]
    public class OAPRequest : IOAPXMLPackage, IOAPContentXML
    {
        public OAPRequest()
        {
            GeneratedDate = DateTime.Now;
        }

        public OAPRequest(OAPProtocolVersion v)
            : this()
        {
            RequestId = RequestIdGenerator.GetNewId();
            ProtocolVersion = v;
        }

        [XmlIgnore]
        [DefaultValue(OAPMessageSource.Unknown)]
        public OAPMessageSource Source { get; set; }
        [XmlIgnore]
        private OAPProtocolVersion vers;
        [XmlIgnore]
        public OAPProtocolVersion ProtocolVersion {
            // Reads back from the Version string, not from the stored field, so the result
            // reflects the attribute as parsed.
            get => GetVersion();
            set {
                vers = value;
                SetVersion();
            }
        }
        private string requestId = string.Empty; // Message Identifier, OA-XML
        public OAPHeaderBase Header { get; set; }
        public OAPBodyBase Body { get; set; }
        // OAP-request OPTIONAL
        [XmlAttribute("client")] 
        public string Client { get; set; }
        [XmlAttribute("encryption")]
        public int EncryptionAlgorithm { get; set; }
        [XmlAttribute("version")]
        public string Version { get; set; }
        [XmlAttribute("id")] 
        public string RequestId {
            get => requestId;
            // ToLower is called on the value, so null must not be assigned; e.g. "1A2B0001" is
            // stored as "1a2b0001".
            set => requestId = value.ToLower();
        }
        public ResponseStatus ResponseStatus { get; set; }
        [XmlElement("Data", Namespace = "")] 
        public string EncryptedData { get; set; }
        [XmlIgnore]
        public OAPMessageAction Action { get; set; }
        [XmlIgnore]
        public DateTime GeneratedDate { get; set; }

        public OAPProtocolVersion GetVersion()
        {
            var result = OAPProtocolVersion.Unknown;

            if (Version!=null && !string.IsNullOrEmpty(Version))
            {
                // "4.0" and "4" both map to V4; null, empty or any other text, e.g. "3.0", gives
                // Unknown.
                if (Version=="4.0" || Version == "4")
                    result = OAPProtocolVersion.V4;
                else
                    result = OAPProtocolVersion.Unknown;
            }
            return result;
        }
        public void SetVersion()
        {
            string versionText = "4.0"; // Always output version 4
  
            Version = versionText;
        }
        [XmlIgnore]
        public string ContentXml { get; set; }

        public bool ShouldSerializeData()
        {
            return EncryptionAlgorithm > 0;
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
        public bool ShouldSerializeEncryptionAlgorithm()
        {
            return EncryptionAlgorithm > 0;
        }
    }
}
