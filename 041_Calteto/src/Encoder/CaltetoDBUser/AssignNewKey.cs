/*
 * Builds an Encoder.CaltetoDBUser.AssignNewKey request call for one external user ID, with
 * optional encoder, timeout and ROM-code parameters, and reads the reply into an error text. The
 * caller fills the properties through a constructor and sends what GetRequestXML returns. The
 * reply node then goes to SetXML, which writes CaltetoCode and nothing else.
 */
using System;
using System.Text;
using System.Xml;

using Calteto.Messages;

namespace Calteto.Encoder.CaltetoDBUser
{
    internal class AssignNewKey : Msg
    {
        #region CONSTANTS

        private static string requestCall = "<RequestCall><RequestName>Encoder.CaltetoDBUser.AssignNewKey</RequestName><Params>";
        private static string requestCallRest = "</Params></RequestCall>";
        
        private const string requestName = "Encoder.CaltetoDBUser.AssignNewKey";

        #endregion CONSTANTS
        /// <summary>
        /// Timeout and ReturnROMCode stay 0 with this constructor, so GetRequestXML leaves both
        /// elements out.
        /// </summary>
        public AssignNewKey(string extUserID, string encoderID)
        {
            ExtUserID = extUserID;
            EncoderID = encoderID;
        }
        public AssignNewKey(string extUserID, string encoderID, int timeout, int returnROMCode)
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
        /// A reply whose first child is not ExtUserID is treated as an error holding Code and
        /// Message elements. On success CaltetoCode stays null.
        /// </summary>
        public override void SetXML(XmlNode xn)
        {
            if (xn.FirstChild.Name != "ExtUserID")
            {
                CaltetoCode = "Calteto Error Code: ";
                // Example: Code 12 and Message Busy give CaltetoCode = Calteto Error Code: 12,
                // "Busy".
                CaltetoCode += xn["Code"].InnerText + ", \"";
                CaltetoCode += xn["Message"].InnerText + "\"";
            }
        }

        public override string GetRequestXML()
        {
            string requestxml = requestCall;
            // ExtUserID is written unconditionally. Escape replaces <, >, &, " and ' with
            // entities, so an ID such as A&B goes out as A&amp;B and cannot break the XML.
            requestxml += "<ExtUserID>" + System.Security.SecurityElement.Escape(ExtUserID) + "</ExtUserID>";
            if (!String.IsNullOrEmpty(EncoderID))
                requestxml += "<EncoderID>" + System.Security.SecurityElement.Escape(EncoderID) + "</EncoderID>";
            // Zero or negative values omit the element. For example, Timeout 30 with ReturnROMCode
            // 0 adds only <Timeout>30</Timeout>.
            if (Timeout > 0)
                requestxml += "<Timeout>" + Timeout + "</Timeout>";
            if (ReturnROMCode > 0)
                requestxml += "<ReturnROMCode>" + ReturnROMCode + "</ReturnROMCode>";
            requestxml += requestCallRest;
            // CreateMessage puts the XML declaration and the byte-length header in front of the
            // request call.
            return CreateMessage(requestxml);
        }
        #endregion OVERRIDES
    }
}
