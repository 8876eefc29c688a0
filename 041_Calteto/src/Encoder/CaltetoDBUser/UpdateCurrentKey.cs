/*
 * Builds an Encoder.CaltetoDBUser.UpdateCurrentKey request call for one external user ID,
 * optionally naming the encoder, a timeout and a ROM-code setting, and reads the reply into an
 * error text. The properties are set once by a constructor and GetRequestXML turns them into the
 * framed message. SetXML then receives the reply node and fills CaltetoCode only for an error.
 */
using System;
using System.Text;
using System.Xml;

using Calteto.Messages;

namespace Calteto.Encoder.CaltetoDBUser
{
    internal class UpdateCurrentKey : Msg
    {
        #region CONSTANTS

        private static string requestCall = "<RequestCall><RequestName>Encoder.CaltetoDBUser.UpdateCurrentKey</RequestName><Params>";
        private static string requestCallRest = "</Params></RequestCall>";
        
        private const string requestName = "Encoder.CaltetoDBUser.UpdateCurrentKey";

        #endregion CONSTANTS
        /// <summary>
        /// With this constructor Timeout and ReturnROMCode keep the value 0, so neither element is
        /// sent.
        /// </summary>
        public UpdateCurrentKey(string extUserID, string encoderID)
        {
            ExtUserID = extUserID;
            EncoderID = encoderID;
        }
        public UpdateCurrentKey(string extUserID, string encoderID, int timeout, int returnROMCode)
            : this(extUserID, encoderID)
        {
            Timeout = timeout;
            ReturnROMCode = returnROMCode;
        }
        #region VARIABLES
        public string ExtUserID { get; private set; }
        public string EncoderID { get; private set; }
        public int Timeout { get; private set; }
        public int ReturnROMCode { get; private set; }
        
        public string CaltetoCode { get; private set; }
        #endregion VARIABLES

        #region OVERRIDES
        public override string RequestName { get { return requestName; } }

        /// <summary>
        /// A first child that is not ExtUserID means an error reply with Code and Message. A
        /// successful update leaves CaltetoCode null.
        /// </summary>
        public override void SetXML(XmlNode xn)
        {
            if (xn.FirstChild.Name != "ExtUserID")
            {
                CaltetoCode = "Calteto Error Code: ";
                // Example: Code 5 and Message Timeout give CaltetoCode = Calteto Error Code: 5,
                // "Timeout".
                CaltetoCode += xn["Code"].InnerText + ", \"";
                CaltetoCode += xn["Message"].InnerText + "\"";
            }
        }

        public override string GetRequestXML()
        {
            string requestxml = requestCall;
            // ExtUserID is written unconditionally and escaped, so an ID such as A<B goes out as
            // A&lt;B.
            requestxml += "<ExtUserID>" + System.Security.SecurityElement.Escape(ExtUserID) + "</ExtUserID>";
            // A null or empty EncoderID leaves the element out entirely rather than sending an
            // empty one.
            if (!String.IsNullOrEmpty(EncoderID))
                requestxml += "<EncoderID>" + System.Security.SecurityElement.Escape(EncoderID) + "</EncoderID>";
            // Values of 0 or below are left out. For example, Timeout 0 with ReturnROMCode 1 adds
            // only <ReturnROMCode>1</ReturnROMCode>.
            if (Timeout > 0)
                requestxml += "<Timeout>" + Timeout + "</Timeout>";
            if (ReturnROMCode > 0)
                requestxml += "<ReturnROMCode>" + ReturnROMCode + "</ReturnROMCode>";
            requestxml += requestCallRest;
            // CreateMessage frames the body with the declaration and its byte-length header.
            return CreateMessage(requestxml);
        }
        #endregion OVERRIDES
    }
}
