using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    /// <summary>
    /// Delivery response body. Address, Storage_Address, Code and Voices are left out when empty.
    /// </summary>
    [Serializable()]
    public class Status : OAPServiceBody
    {
        public Status() { }

        /// <summary>
        /// Address of the application which should receive this response. This value was
        /// either be set by the application sending the request message or by the UOAP.
        /// Otherwise this information element can be omitted.
        /// </summary>        
        [XmlElement("Address")]
        public string Address { get; set; }

        /// <summary>
        /// Current IP address of the Sender of the original Message. This value should be fill in
        /// by the UOAP upon receiving the message to ensure a correct addressing of the response.
        /// </summary>        
        [XmlElement("Storage_Address")]
        public string Storage_Address { get; set; }

        /// <summary>
        /// Value of the response (e.g. success, error, etc).
        /// </summary>        
        [XmlElement("Code")]
        public String Code { get; set; }
        /// <summary>
        /// Parsed form of Code. It is null when Code is empty or does not parse.
        /// </summary>
        public StatusCode? CodeEnum
        {
            get{
                if (!String.IsNullOrEmpty(this.Code))
                {
                    StatusCode status = StatusCode.present;
                    // Enum.TryParse also accepts numeric strings, so a value such as "7" parses
                    // even when no named member has that value.
                    if (Enum.TryParse<StatusCode>(this.Code, out status))
                    {
                        return status;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Should be the ID-number of the subscriber in whose area the message was last
        /// activated. This function only applies to tone-numeric and inter- active-radio
        /// pagers. This information element is either omitted in case the response was
        /// unsuccessful or if the UOAP was unable to determine the status. Additionally if
        /// this information element is omitted, the pager status is should be this
        /// information element is omitted, the pager status is considered
        /// <code>Unknown</code>
        /// </summary>       
        [XmlElement("UserID")]
        public Object UserId { get; set; }


        /// <summary>
        /// Voice(s) waiting (e.g. number, address, time, etc)
        /// </summary>        
        [XmlElement("Voice")]
        public System.Collections.Generic.List<StatusVoice> Voices { get; set; }

        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLResponseStatus;


        public Boolean ShouldSerializeAddress() => (!String.IsNullOrEmpty(Address));
        public Boolean ShouldSerializeStorage_Address() => (!String.IsNullOrEmpty(Storage_Address));


        /// <summary>
        /// Code is written only when it parses. Text that is set but cannot be parsed is dropped
        /// from the output.
        /// </summary>
        public Boolean ShouldSerializeCode() => (CodeEnum.HasValue);
        public Boolean ShouldSerializeVoices() =>
           this.Voices == null ? false :
           this.Voices.Count > 0;
    }

    /// <summary>
    /// One waiting voice item, given by its ID and type.
    /// </summary>
    public class StatusVoice
    {
        public StatusVoice() { }
        [XmlElement("ID")]
        public String ID { get; set; }
        [XmlElement("Type")]
        public String Type { get; set; }
    }
}
