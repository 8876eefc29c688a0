using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB.Users
{
    /// <summary>
    /// Inserts user.
    /// </summary>
    public class CaltetoDBUserInsert : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBUser.Insert";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBUser.Insert</RequestName><Params>";
        private static string requestCallRest = "</Params></RequestCall>";
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBUserInsert()
        {
        }

        /// <summary>
        /// Name of the request.
        /// </summary>
        public override string RequestName
        {
            get { return requestName; }
        }

        /// <summary>
        /// Returns message from XmlNode.
        /// </summary>
        /// <param name="xn">Xml Node.</param>
        public override void SetXML(XmlNode xn)
        {
            // A successful reply begins with ExtUserID; any other first child is treated as an
            // error element with Code and Message children. If those children are missing, this
            // throws. On success CaltetoCode is left as it was, so a reused instance can keep an
            // older error.
            if (xn.FirstChild.Name != "ExtUserID")
            {
                string result = "Calteto Error Code: ";
                result += xn["Code"].InnerText + ", \"";
                result += xn["Message"].InnerText + "\"";
                CaltetoCode = result;
            }
        }
        /// <summary>
        /// Returns message of the request.
        /// </summary>
        /// <returns>Xml string.</returns>
        public override string GetRequestXML()
        {
            string message = requestCall;
            // The user object is serialized in place between the Params tags.
            message += this.ObjectToXmlString(User);
            message += requestCallRest;

            return CreateMessage(message);
        }

        /// <summary>
        /// The user to insert; its serialized form makes up the whole parameter block.
        /// </summary>
        public CaltetoDBUser User { get; set; }
        /// <summary>
        /// Holds the formatted error text, e.g. code 5 with message "x" gives: Calteto Error Code: 5,
        /// "x".
        /// </summary>
        public string CaltetoCode { get; set; }
    }

    /// <summary>
    /// Deletes user.
    /// </summary>
    public class CaltetoDBUserDelete : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBUser.Delete";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBUser.Delete</RequestName><Params>";
        private static string requestCallRest = "</Params></RequestCall>";
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBUserDelete()
        {
        }

        /// <summary>
        /// Name of the request.
        /// </summary>
        public override string RequestName
        {
            get { return requestName; }
        }

        /// <summary>
        /// Returns message from XmlNode.
        /// </summary>
        /// <param name="xn">Xml Node.</param>
        public override void SetXML(XmlNode xn)
        {
            // As with insert, a first child other than ExtUserID means an error; CaltetoCode is left
            // unchanged on success.
            if (xn.FirstChild.Name != "ExtUserID")
            {
                string result = "Calteto Error Code: ";
                result += xn["Code"].InnerText + ", \"";
                result += xn["Message"].InnerText + "\"";
                CaltetoCode = result;
            }
        }
        /// <summary>
        /// Returns message of the request.
        /// </summary>
        /// <returns>Xml string.</returns>
        public override string GetRequestXML()
        {
            string message = requestCall;
            // The only parameter the delete sends is the user's external ID.
            message += XmlElem("ExtUserID", System.Security.SecurityElement.Escape(ExtUserID));
            message += requestCallRest;

            return CreateMessage(message);
        }

        public string ExtUserID { get; set; }
        public string CaltetoCode { get; set; }
    }
}
