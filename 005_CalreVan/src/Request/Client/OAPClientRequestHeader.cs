using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CalreVan.Request.Client
{
    /// <summary>
    /// Header of a client request; the callee id is written as the To element.
    /// </summary>
    [Serializable]
    [XmlRoot("Header")]
    public class OAPClientRequestHeader : OAPHeaderBase
    {
        private string
            callId = string.Empty; // Called ID (0), this is set after a successful login, and SenderNumber is set to Called ID.

        /// <summary>
        /// Starts the id at "0", which serialisation treats as unset.
        /// </summary>
        public OAPClientRequestHeader()
        {
            if (string.IsNullOrEmpty(CallID))
                CallID = "0";
        }

        public OAPClientRequestHeader(int port) : this()
        {
            Port = port;
        }
        
        [XmlElement("To")]
        [DefaultValue("0")] // Called ID, from server, sender number (kind of local extension number)
        public string CallID {
            get => callId;
            set {
                callId = value;
                // Every assignment also replaces SenderNumber, so the two always stay equal.
                SenderNumber = value; // Sets SenderNumber to CalledID, (kind of local extension number)
            }
        }
        
        [XmlElement("IP")]
        public string AddressIP { get; set; }


        public bool ShouldSerializeCallID()
        {
            // The default "0" and empty ids are left out of the XML.
            return !string.IsNullOrEmpty(CallID) && CallID != "0";
        }

        public bool ShouldSerializeAddressIP()
        {
            return !string.IsNullOrEmpty(AddressIP);
        }
    }
}
