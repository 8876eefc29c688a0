/*
 * Builds a CaltetoDBUser.CancelKey request call for one external user ID and turns an error reply
 * into text. The caller constructs it and sends the result of GetRequestXML, then hands the reply
 * node to SetXML, which writes CaltetoCode.
 */
using System.Text;
using System.Xml;

using Calteto.Messages;

namespace Calteto.Encoder.CaltetoDBUser
{
    internal class CancelKey : Msg
    {
        #region CONSTANTS

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBUser.CancelKey</RequestName><Params>";
        private static string requestCallRest = "</Params></RequestCall>";
        
        private const string requestName = "CaltetoDBUser.CancelKey";

        #endregion CONSTANTS
        public CancelKey(string extUserID)
        {
            ExtUserID = extUserID;
        }
        #region VARIABLES
        public string ExtUserID { get; private set; }
        public string CaltetoCode { get; private set; }
        #endregion VARIABLES

        #region OVERRIDES
        public override string RequestName { get { return requestName; } }

        /// <summary>
        /// Error replies replace ExtUserID with Code and Message. CaltetoCode is set only in that
        /// case.
        /// </summary>
        public override void SetXML(XmlNode xn)
        {
            if (xn.FirstChild.Name != "ExtUserID")
            {
                CaltetoCode = "Calteto Error Code: ";
                // Example: Code 3 and Message Not found give CaltetoCode = Calteto Error Code: 3,
                // "Not found".
                CaltetoCode += xn["Code"].InnerText + ", \"";
                CaltetoCode += xn["Message"].InnerText + "\"";
            }
        }

        public override string GetRequestXML()
        {
            string requestxml = requestCall;
            // Escape turns <, >, &, " and ' into entities, so the ID is sent as element text
            // without breaking the XML. An empty ID still gives an empty element.
            requestxml += "<ExtUserID>" + System.Security.SecurityElement.Escape(ExtUserID) + "</ExtUserID>";
            requestxml += requestCallRest;
            return CreateMessage(requestxml);
        }
        #endregion OVERRIDES
    }
}
