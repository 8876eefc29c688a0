using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Represents Location obj.
    /// </summary>
    [System.Serializable]
    public class CaltetoDBLocation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBLocation()
        {
            DoorLocations = new List<string>();
            UserLocations = new List<string>();
        }

        /// <summary>
        /// Location identifier.
        /// </summary>
        public int LocationID { get; set; }
        /// <summary>
        /// Name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Door list function.
        /// </summary>
        public List<string> DoorLocations { get; set; }
        /// <summary>
        /// Users list function.
        /// </summary>
        public List<string> UserLocations { get; set; }
    }

    /// <summary>
    /// List of locations.
    /// </summary>
    public class CaltetoDBLocationList : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBLocationList.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBLocationList.Read</RequestName><Params>";
        /// <summary>
        /// Both membership flags are 1 because SetXML always reads both lists; sending 0 for either
        /// would make parsing fail.
        /// </summary>
        private static string requestCallRest = "<ReturnMembership_Door_Location>1</ReturnMembership_Door_Location>" +
                                                "<ReturnAccessPermission_User_Location>1</ReturnAccessPermission_User_Location>"+
                                                "</Params></RequestCall>";
        #endregion

        #region private members
        private List<CaltetoDBLocation> caltetoDBLocationList;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBLocationList()
        {
            caltetoDBLocationList = new List<CaltetoDBLocation>();
        }

        /// <summary>
        /// List of locations.
        /// </summary>
        public List<CaltetoDBLocation> ListOfLocations
        {
            get { return caltetoDBLocationList; }
            set { caltetoDBLocationList = value; }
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
            // Each child of the first node is one location. The door and user membership elements
            // must exist, or the indexer yields null and the foreach throws.
            foreach (XmlNode xc in xn.FirstChild.ChildNodes)
            {
                CaltetoDBLocation caltetoDBLocation = new CaltetoDBLocation();
                caltetoDBLocation.LocationID = int.Parse(xc["LocationID"].InnerText);
                caltetoDBLocation.Name = xc["Name"].InnerText;
                caltetoDBLocation.Description = xc["Description"].InnerText;
                foreach (XmlNode xm in xc["CaltetoDB.MembershipList.Door_Location"].ChildNodes)
                {
                    caltetoDBLocation.DoorLocations.Add(xm["ExtDoorID"].InnerText);
                }
                foreach (XmlNode xm in xc["CaltetoDB.AccessPermissionList.User_Location"].ChildNodes)
                {
                    caltetoDBLocation.UserLocations.Add(xm["ExtUserID"].InnerText);
                }
                // Results are added to the existing list rather than replacing it, so pages build
                // up in one list.
                ListOfLocations.Add(caltetoDBLocation);
            }

            // Only the exact text "1" in the last child marks the end of data; EOF stays true once
            // it is set.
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
            // Without a start ID, the tag is dropped and reading starts from the beginning. The ID
            // is concatenated XML-escaped.
            if (!string.IsNullOrEmpty(StartigFromLocationID))
            {
                message += "<StartingFromLocationID>" + System.Security.SecurityElement.Escape(StartigFromLocationID) + "</StartingFromLocationID>";
            }
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>" + requestCallRest;

            return CreateMessage(message);
        }
        
        /// <summary>
        /// Catch all locations.
        /// </summary>
        public int MaxCount { get; set; }
        /// <summary>
        /// Last ID.
        /// </summary>
        public string StartigFromLocationID { get; set; }
        /// <summary>
        /// Has all records already returned.
        /// </summary>
        public bool EOF { get; private set; }
    }
}
