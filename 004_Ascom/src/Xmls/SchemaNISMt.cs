/*
 * Classes that XmlSerializer fills from the elements DeserializeMessage recognises. Each root
 * class's XmlRoot name equals the element name it is chosen for; attributes map to string
 * properties, except category, which is parsed into AscomCategory. AscomMessageBase holds what
 * they all share, including XmlData, which the serializer ignores and DeserializeXmlElement fills
 * with the element's text. UnexpectedMessage reuses the same base for input that matches none of
 * them.
 */
using Ascom.Communication;
using System;
using System.Xml.Serialization;

namespace Ascom.Xmls
{
    /// <summary>
    /// Adds the raw XML text to the base message interface; DeserializeXmlElement casts every
    /// parsed message to this interface.
    /// </summary>
    public interface IAscomNisMessage : ISSHMessage
    {
        string XmlData { get; set; }
    }

    //Base Message
    public class AscomMessageBase : IAscomNisMessage
    {
        /// <summary>
        /// Read from the time attribute; GetTime expects the format yyyy-MM-dd HH:mm:ss.
        /// </summary>
        [XmlAttribute(AttributeName = "time")]
        public string MessageDateTime { get; set; }
        [XmlAttribute(AttributeName = "tracelogid")]
        public string TraceLogId { get; set; }
        [XmlIgnore]
        public string XmlData { get; set; }
    }

    /// <summary>
    /// Adds the location and device attributes shared by calls, nurse messages, remote cancels and
    /// cards.
    /// </summary>
    public class AscomMessageFromLocation : AscomMessageBase
    {
        [XmlAttribute(AttributeName = "location")]
        public string Location { get; set; }
        [XmlAttribute(AttributeName = "device")]
        public string Device { get; set; }
    }

    /// <summary>
    /// Shared by Call and CallCancel, which differ only in their root element name.
    /// </summary>
    [Serializable]
    public class AscomBaseCallMessage : AscomMessageFromLocation
    {
        [XmlAttribute(AttributeName = "category")]
        public AscomCategory Category { get; set; }
        [XmlAttribute(AttributeName = "device")]
        public string Device { get; set; }
        [XmlAttribute(AttributeName = "eventtext")]
        public string Text { get; set; }
    }

    [Serializable]
    [XmlRoot("Call")]
    public class AscomCallMessage : AscomBaseCallMessage
    {

    }

    [Serializable]
    [XmlRoot("CallCancel")]
    public class AscomCallCancelMessage : AscomBaseCallMessage
    {
        //Message that mean Cancel
    }

    /// <summary>
    /// Shared by NursePresent and NursePresentCancel, which differ only in their root element name.
    /// </summary>
    [Serializable]
    public class AscomNurseBase : AscomMessageFromLocation
    {
        [XmlAttribute(AttributeName = "level")]
        public string Level { get; set; }
        [XmlAttribute(AttributeName = "reference")]
        public string Reference { get; set; }
        [XmlAttribute(AttributeName = "eventtext")]
        public string Text {get;set;}
    }

    [Serializable]
    [XmlRoot("NursePresent")]
    public class AscomNursePresent : AscomNurseBase
    {
    }

    [Serializable]
    [XmlRoot("NursePresentCancel")]
    public class AscomNursePresentCancel : AscomNurseBase
    {

    }

    [Serializable]
    [XmlRoot("RemoteCancel")]
    public class AscomRemoteCancel : AscomMessageFromLocation
    {

    }

    [Serializable]
    [XmlRoot("IM")]
    public class AscomInteractiveMessage : AscomMessageBase
    {
        [XmlAttribute(AttributeName = "callid")]
        public string CallId { get; set; }
    }

    [Serializable]
    [XmlRoot("IMResponse")]
    public class AscomInteractiveMessageResponse : AscomMessageBase
    {
        [XmlAttribute(AttributeName = "callid")]
        public string CallId { get; set; }
        [XmlAttribute(AttributeName = "response")]
        public string Response { get; set; }
        [XmlIgnore]
        public AscomInteractiveMessageResponseType ResponseType {
            // Maps the response text "1" to Accept through "6" to Connected; any other text, empty
            // or null, gives Unknown. Example: response="7" gives Unknown, not Busy, even though
            // Busy is 7.
            get {
                if (!String.IsNullOrEmpty(Response))
                {
                    if (Response == "1") return AscomInteractiveMessageResponseType.Accept;
                    if (Response == "2") return AscomInteractiveMessageResponseType.Reject;
                    if (Response == "3") return AscomInteractiveMessageResponseType.Speech;
                    if (Response == "4") return AscomInteractiveMessageResponseType.Park;
                    if (Response == "5") return AscomInteractiveMessageResponseType.Cancel;
                    if (Response == "6") return AscomInteractiveMessageResponseType.Connected;
                }

                return AscomInteractiveMessageResponseType.Unknown;
                }
        }
    }

    public enum AscomInteractiveMessageResponseType
    {
        Unknown = 0,
        Accept = 1,
        Reject = 2,
        Speech = 3,
        Park = 4,
        Cancel = 5,
        Connected = 6,

        // Responses the server code names with no code among 1 to 6; ResponseType never yields them.
        Busy = 7,
        NotFound = 8,
        OK = 9,
        ADUTimeout = 10,
        ADUBusy = 11,
        NotCorrect = 12
    }

    [Serializable]
    [XmlRoot("Card")]
    public class AscomCard : AscomMessageFromLocation
    {
        [XmlAttribute(AttributeName = "username")]
        public string Username {get;set;}
        [XmlAttribute(AttributeName = "state")]
        public string State { get; set; }
    }

    /// <summary>
    /// Created by DeserializeMessage for text with no element or with an element of an unknown
    /// name. Since no attributes are read, it holds the chunk text in XmlData and the local time of
    /// its creation.
    /// </summary>
    [Serializable]
    public class UnexpectedMessage : AscomMessageBase
    {
        public UnexpectedMessage()
        {
            if (String.IsNullOrEmpty(MessageDateTime))
                MessageDateTime = DateTime.Now.ToString();
        }

        public UnexpectedMessage(string Text): this()
        {
            XmlData = Text;
        }
    }
}
