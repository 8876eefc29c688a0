/*
 * Server-side header whose From value is copied into SenderNumber on every set. From is written
 * only when it is neither empty nor "0", and MAC only when it is non-empty.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CalreVan.Request
{
    [Serializable]
    [XmlRoot("Header")]
    public class OAPServerHeader : OAPHeaderBase
    {
        public OAPServerHeader()
        {
            // The field starts empty, so this always sets CallID, and therefore SenderNumber, to
            // "0".
            if (string.IsNullOrEmpty(CallID))
                CallID = "0";
        }

        /// <summary>
        /// Does not run the parameterless constructor, so CallID stays empty and SenderNumber is
        /// not set here.
        /// </summary>
        public OAPServerHeader(int port)
        {
            Port = port;
        }
        
        [XmlElement("From")]
        [DefaultValue("0")]
        public  string CallID
        {
            get => callId;
            set
            {
                callId = value;
                SenderNumber = value;
            }
        }
        
        [XmlElement("MAC")]
        public string MAC { get; set; }


        public bool ShouldSerializeCallID()
        {
            return !string.IsNullOrEmpty(CallID) && CallID != "0";
        }

        public bool ShouldSerializeMAC()
        {
            return !string.IsNullOrEmpty(MAC);
        }

        private string
            callId = string.Empty; // Called ID (0), this is set after a successful login, and SenderNumber is set to Called ID.
    }
}
