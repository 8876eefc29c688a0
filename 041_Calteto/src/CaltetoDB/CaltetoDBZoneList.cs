using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Represents zone.
    /// </summary>
    [System.Serializable]
    public class CaltetoDBZone
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBZone()
        {
            ListOfDoors = new List<string>();    
        }
        /// <summary>
        /// External identifier of the zone.
        /// </summary>
        public string ExtZoneID { get; set; }
        /// <summary>
        /// Name of the zone.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Is zone low.
        /// </summary>
        public bool IsLow { get; set; }
        /// <summary>
        /// Is free assigned.
        /// </summary>
        public bool IsFreeAssignment { get; set; }
        /// <summary>
        /// 0 IF IsFreeAssignment=false.
        /// </summary>
        public int FreeAssignmentGroup { get; set; }
        /// <summary>
        /// List of doors.
        /// </summary>
        public List<string> ListOfDoors { get; set; }
    }

    /// <summary>
    /// List of zones.
    /// </summary>
    public class CaltetoDBZoneList : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBZoneList.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBZoneList.Read</RequestName><Params>";
        /// <summary>
        /// Set to 1 because SetXML always walks the door membership list of each zone.
        /// </summary>
        private static string requestCallRest = "<ReturnMembership_Door_Zone>1</ReturnMembership_Door_Zone>" +
                                                "</Params></RequestCall>";
        #endregion

        #region private members
        private List<CaltetoDBZone> caltetoDBZoneList;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBZoneList()
        {
            caltetoDBZoneList = new List<CaltetoDBZone>();
        }

        /// <summary>
        /// List of zones.
        /// </summary>
        public List<CaltetoDBZone> ListOfZone
        {
            get { return caltetoDBZoneList; }
            set { caltetoDBZoneList = value; }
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
            // One zone per child of the first node. The door membership element must be present,
            // or the indexer returns null and the inner loop throws.
            foreach (XmlNode xc in xn.FirstChild.ChildNodes)
            {
                CaltetoDBZone caltetoDBZone = new CaltetoDBZone();
                caltetoDBZone.ExtZoneID = xc["ExtZoneID"].InnerText;
                caltetoDBZone.Name = xc["Name"].InnerText;
                caltetoDBZone.Description = xc["Description"].InnerText;
                // Both flags arrive as integers; any nonzero value maps to true.
                caltetoDBZone.IsLow = int.Parse(xc["IsLow"].InnerText) != 0;
                caltetoDBZone.IsFreeAssignment = int.Parse(xc["IsFreeAssignment"].InnerText) != 0;
                // Parsed as it comes, with nothing checked against IsFreeAssignment; the property
                // comment says it is 0 when free assignment is off.
                caltetoDBZone.FreeAssignmentGroup = int.Parse(xc["FreeAssignmentGroup"].InnerText);
                foreach (XmlNode xm in xc["CaltetoDB.MembershipList.Door_Zone"].ChildNodes)
                {
                    caltetoDBZone.ListOfDoors.Add(xm["ExtDoorID"].InnerText);
                }
                ListOfZone.Add(caltetoDBZone);
            }

            // Only the exact text "1" in the last child sets EOF, and EOF is never cleared.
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
            // The start tag is left out for a null or empty ID; the value is inserted XML-escaped.
            if (!string.IsNullOrEmpty(StartigFromZoneID))
            {
                message += "<StartingFromExtZoneID>" + System.Security.SecurityElement.Escape(StartigFromZoneID) + "</StartingFromExtZoneID>";
            }
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>" + requestCallRest;

            return CreateMessage(message);
        }
        
        /// <summary>
        /// Catch all zones.
        /// </summary>
        public int MaxCount { get; set; }
        /// <summary>
        /// Last ID.
        /// </summary>
        public string StartigFromZoneID { get; set; }
        /// <summary>
        /// Has all records already returned.
        /// </summary>
        public bool EOF { get; private set; }
    }
}
