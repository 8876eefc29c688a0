using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Represents hotel room.
    /// </summary>
    [System.Serializable]
    public class CaltetoDBHotelRoom : CaltetoDBDoorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBHotelRoom()
        {
        }

        /// <summary>
        /// External identifier of the parent hotel suite.
        /// </summary>
        public string ExtParentHotelSuiteID { get; set; }
    }

    /// <summary>
    /// List of hotel rooms.
    /// </summary>
    public class CaltetoDBHotelRoomList : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBHotelRoomList.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBHotelRoomList.Read</RequestName><Params>";
        /// <summary>
        /// Zone membership is turned off because the room parser never reads it.
        /// </summary>
        private static string requestCallRest = "<ReturnMembership_Door_Zone>0</ReturnMembership_Door_Zone>" +
                                                "</Params></RequestCall>";
        #endregion

        #region private members
        private List<CaltetoDBHotelRoom> caltetoDBHotelRoomList;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBHotelRoomList()
        {
            caltetoDBHotelRoomList = new List<CaltetoDBHotelRoom>();
        }

        /// <summary>
        /// List of HotelRooms.
        /// </summary>
        public List<CaltetoDBHotelRoom> ListOfHotelRoom
        {
            get { return caltetoDBHotelRoomList; }
            set { caltetoDBHotelRoomList = value; }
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
            // One room per child of the first node. The int.Parse calls throw FormatException on
            // an empty or non-numeric field, and a missing element throws NullReferenceException.
            foreach (XmlNode xc in xn.FirstChild.ChildNodes)
            {
                CaltetoDBHotelRoom caltetoDBHotelRoom = new CaltetoDBHotelRoom();
                caltetoDBHotelRoom.ExtDoorID = xc["ExtDoorID"].InnerText;
                caltetoDBHotelRoom.Name = xc["Name"].InnerText;
                caltetoDBHotelRoom.Description = xc["Description"].InnerText;
                caltetoDBHotelRoom.GPF1 = xc["GPF1"].InnerText;
                caltetoDBHotelRoom.GPF2 = xc["GPF2"].InnerText;
                caltetoDBHotelRoom.OpenTime = int.Parse(xc["OpenTime"].InnerText);
                caltetoDBHotelRoom.OpenTimeADA = int.Parse(xc["OpenTimeADA"].InnerText);
                caltetoDBHotelRoom.AuditOnKeys = int.Parse(xc["AuditOnKeys"].InnerText);
                caltetoDBHotelRoom.UpdateRequired = int.Parse(xc["UpdateRequired"].InnerText);
                caltetoDBHotelRoom.BatteryStatus = int.Parse(xc["BatteryStatus"].InnerText);
                // Unlike the other door lists, rooms also read their parent suite ID, so this
                // element must be present in each record.
                caltetoDBHotelRoom.ExtParentHotelSuiteID = xc["ExtParentHotelSuiteID"].InnerText;
                ListOfHotelRoom.Add(caltetoDBHotelRoom);
            }

            // Only the exact text "1" in the reply's last child sets EOF; any other value leaves
            // it as it was, because it is never cleared here.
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
            // With no start ID, the start tag is left out and the listing begins at the first
            // room. The ID is inserted XML-escaped.
            if (!string.IsNullOrEmpty(StartigFromDoorID))
            {
                message += "<StartingFromExtDoorID>" + System.Security.SecurityElement.Escape(StartigFromDoorID) + "</StartingFromExtDoorID>";
            }
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>" + requestCallRest;

            return CreateMessage(message);
        }
        
        /// <summary>
        /// Catch all hotelrooms.
        /// </summary>
        public int MaxCount { get; set; }
        /// <summary>
        /// Last ID.
        /// </summary>
        public string StartigFromDoorID { get; set; }
        /// <summary>
        /// Has all records already returned.
        /// </summary>
        public bool EOF { get; private set; }
    }
}
