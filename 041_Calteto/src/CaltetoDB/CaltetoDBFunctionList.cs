using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Functions.
    /// </summary>
    [System.Serializable]
    public class CaltetoDBFunction
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBFunction()
        {
            DoorFunctions = new List<string>();
            UserFunctions = new List<string>();
        }

        /// <summary>
        /// Function identifiers.
        /// </summary>
        public int FunctionID { get; set; }
        /// <summary>
        /// Name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Door list functions.
        /// </summary>
        public List<string> DoorFunctions { get; set; }
        /// <summary>
        /// Users list functions.
        /// </summary>
        public List<string> UserFunctions { get; set; }
    }

    /// <summary>
    /// List of functions.
    /// </summary>
    public class CaltetoDBFunctionList : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBFunctionList.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBFunctionList.Read</RequestName><Params>";
        /// <summary>
        /// Both flags are sent as 1 because SetXML always walks the door and user membership lists;
        /// with either set to 0 the indexer returns null and SetXML throws.
        /// </summary>
        private static string requestCallRest = "<ReturnMembership_Door_Function>1</ReturnMembership_Door_Function>" +
                                                "<ReturnAccessPermission_User_Function>1</ReturnAccessPermission_User_Function>"+
                                                "</Params></RequestCall>";
        #endregion

        #region private members
        private List<CaltetoDBFunction> caltetoDBFunctionList;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBFunctionList()
        {
            caltetoDBFunctionList = new List<CaltetoDBFunction>();
        }

        /// <summary>
        /// List of functions.
        /// </summary>
        public List<CaltetoDBFunction> ListOfFunctions
        {
            get { return caltetoDBFunctionList; }
            set { caltetoDBFunctionList = value; }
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
            // Each child of the first node is one function record; an empty first node leaves the
            // list unchanged. A missing element makes the indexer return null and throws
            // NullReferenceException, and a non-numeric FunctionID makes int.Parse throw
            // FormatException, so a page can be half applied.
            foreach (XmlNode xc in xn.FirstChild.ChildNodes)
            {
                CaltetoDBFunction caltetoDBFunction = new CaltetoDBFunction();
                caltetoDBFunction.FunctionID = int.Parse(xc["FunctionID"].InnerText);
                caltetoDBFunction.Name = xc["Name"].InnerText;
                caltetoDBFunction.Description = xc["Description"].InnerText;
                foreach (XmlNode xm in xc["CaltetoDB.MembershipList.Door_Function"].ChildNodes)
                {
                    caltetoDBFunction.DoorFunctions.Add(xm["ExtDoorID"].InnerText);
                }
                foreach (XmlNode xm in xc["CaltetoDB.AccessPermissionList.User_Function"].ChildNodes)
                {
                    caltetoDBFunction.UserFunctions.Add(xm["ExtUserID"].InnerText);
                }
                // Records are appended, not replaced, so reusing one instance across pages gathers
                // every page into the same list.
                ListOfFunctions.Add(caltetoDBFunction);
            }

            // The last child of the reply is read as the end-of-data flag, and only the exact text
            // "1" sets EOF. EOF is never reset here, so a finished reader stays finished.
            if (xn.LastChild.InnerText == "1")
            {
                EOF = true;
            }
        }
        /// <summary>
        /// Returns message of the request.
        /// </summary>
        /// <returns>Xml string.</returns>
        public override string GetRequestXML()
        {
            string message = requestCall;
            // The start tag is left out when the ID is null or empty, so the first page starts
            // from the beginning. The value is XML-escaped, so characters such as < or & in it
            // cannot break the request XML.
            if (!string.IsNullOrEmpty(StartigFromFunctionID))
            {
                message += "<StartingFromFunctionID>" + System.Security.SecurityElement.Escape(StartigFromFunctionID) + "</StartingFromFunctionID>";
            }
            // MaxCount is always sent, even when it is 0, and the rest of the parameters must
            // follow it before the closing tags.
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>" + requestCallRest;

            return CreateMessage(message);
        }
        
        /// <summary>
        /// Catch all functions.
        /// </summary>
        public int MaxCount { get; set; }
        /// <summary>
        /// Function identifiers.
        /// </summary>
        public string StartigFromFunctionID { get; set; }
        /// <summary>
        /// Has all records already returned.
        /// </summary>
        public bool EOF { get; private set; }
    }
}
