/*
 * Builds a CaltetoDBUser.AssignNewMobileKey request call that carries only an external user ID,
 * and turns an error reply into text. GetRequestXML produces the framed message, and SetXML sets
 * CaltetoCode only when the reply is an error.
 */
using System.Text;
using System.Xml;

using Calteto.Messages;

namespace Calteto.Encoder.CaltetoDBUser
{
    internal class AssignNewMobileKey : Msg
    {
        #region CONSTANTS

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBUser.AssignNewMobileKey</RequestName><Params>";
        private static string requestCallRest = "</Params></RequestCall>";
        
        private const string requestName = "CaltetoDBUser.AssignNewMobileKey";

        #endregion CONSTANTS
        public AssignNewMobileKey(string extUserID)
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
        /// A first child other than ExtUserID means the reply carries Code and Message.
        /// CaltetoCode stays null when the key was assigned.
        /// </summary>
        public override void SetXML(XmlNode xn)
        {
            if (xn.FirstChild.Name != "ExtUserID")
            {
                CaltetoCode = "Calteto Error Code: ";
                // Example: Code 7 and Message Failed give CaltetoCode = Calteto Error Code: 7,
                // "Failed".
                CaltetoCode += xn["Code"].InnerText + ", \"";
                CaltetoCode += xn["Message"].InnerText + "\"";
            }
        }

        public override string GetRequestXML()
        {
            string requestxml = requestCall;
            // The ID is escaped so that characters such as & or < become entities. An empty ID
            // still produces an empty ExtUserID element, because this element is not optional.
            requestxml += "<ExtUserID>" + System.Security.SecurityElement.Escape(ExtUserID) + "</ExtUserID>";
            requestxml += requestCallRest;
            // The returned text is the declaration plus body, preceded by the byte-length header
            // built in Msg.
            return CreateMessage(requestxml);
        }
        #endregion OVERRIDES
    }
}
