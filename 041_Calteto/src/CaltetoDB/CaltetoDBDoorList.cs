using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Represents door.
    /// </summary>
    [System.Serializable]
    public class CaltetoDBDoor : CaltetoDBDoorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBDoor()
        {
        }
        
        /// <summary>
        /// Opening mode. See the OpeningMode table.
        /// </summary>
        public int OpeningMode { get; set; }

        /// <summary>
        /// External identifier of the timed periods table. 
        /// </summary>
        public int TimedPeriodsTableID { get; set; }

        /// <summary>
        /// External identifier of the automatic changes table. 
        /// </summary>
        public int AutomaticChangesTableID { get; set; }

        /// <summary>
        /// Keypad indicator/reader code of the door (where applicable and enabled). 
        /// </summary>
        public int KeypadCode { get; set; }

        /// <summary>
        /// Indicates that antipassback is enabled for this door (0 or 1). 
        /// </summary>
        public int AntipassbackEnabled { get; set; }

        /// <summary>
        /// Indicates that outward antipassback is enabled for this door (0 or 1). 
        /// </summary>
        public int OutwardAntipassback { get; set; }

    }

    /// <summary>
    /// List of doors.
    /// </summary>
    public class CaltetoDBDoorList : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBDoorList.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBDoorList.Read</RequestName><Params>";
        /// <summary>
        /// All three membership flags are 0 because the door parser reads no membership lists;
        /// turning any of them on would only add data that is ignored.
        /// </summary>
        private static string requestCallRest = "<ReturnMembership_Door_Zone>0</ReturnMembership_Door_Zone>"+
                                                "<ReturnMembership_Door_Location>0</ReturnMembership_Door_Location>"+
                                                "<ReturnMembership_Door_Function>0</ReturnMembership_Door_Function>"+
                                                "</Params></RequestCall>";
        #endregion

        #region private members
        private List<CaltetoDBDoor> caltetoDBDoorList;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBDoorList()
        {
            caltetoDBDoorList = new List<CaltetoDBDoor>();
        }

        /// <summary>
        /// List of doors.
        /// </summary>
        public List<CaltetoDBDoor> ListCaltetoDBDoor
        {
            get { return caltetoDBDoorList; }
            set { caltetoDBDoorList = value; }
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
            // One door per child of the first node. There are sixteen fields, and each must be
            // present, or the indexer returns null and a NullReferenceException follows. The
            // numeric ones must also parse as int, or int.Parse throws.
            foreach (XmlNode xc in xn.FirstChild.ChildNodes)
            {
                CaltetoDBDoor caltetoDoor = new CaltetoDBDoor();
                caltetoDoor.ExtDoorID = xc["ExtDoorID"].InnerText;
                caltetoDoor.Name = xc["Name"].InnerText;
                caltetoDoor.Description = xc["Description"].InnerText;
                caltetoDoor.GPF1 = xc["GPF1"].InnerText;
                caltetoDoor.GPF2 = xc["GPF2"].InnerText;
                caltetoDoor.OpenTime = int.Parse(xc["OpenTime"].InnerText);
                caltetoDoor.OpenTimeADA = int.Parse(xc["OpenTimeADA"].InnerText);
                caltetoDoor.OpeningMode = int.Parse(xc["OpeningMode"].InnerText);
                caltetoDoor.TimedPeriodsTableID = int.Parse(xc["TimedPeriodsTableID"].InnerText);
                caltetoDoor.AutomaticChangesTableID = int.Parse(xc["AutomaticChangesTableID"].InnerText);
                caltetoDoor.KeypadCode = int.Parse(xc["KeypadCode"].InnerText);
                caltetoDoor.AuditOnKeys = int.Parse(xc["AuditOnKeys"].InnerText);
                // The antipassback fields stay raw integers (0 or 1, going by the property
                // comments) rather than being turned into bool as in the zone and locker parsers.
                caltetoDoor.AntipassbackEnabled = int.Parse(xc["AntipassbackEnabled"].InnerText);
                caltetoDoor.OutwardAntipassback = int.Parse(xc["OutwardAntipassback"].InnerText);
                caltetoDoor.UpdateRequired = int.Parse(xc["UpdateRequired"].InnerText);
                caltetoDoor.BatteryStatus = int.Parse(xc["BatteryStatus"].InnerText);
                // Appends, so one instance gathers doors across pages unless the caller replaces
                // the list.
                ListCaltetoDBDoor.Add(caltetoDoor);
            }

            // Only the exact text "1" in the last child marks the end of data; EOF is never reset.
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
            // A null or empty start ID drops the tag so the listing starts at the first door; the
            // value is concatenated XML-escaped.
            if (!string.IsNullOrEmpty(StartigFromDoorID))
            {
                message += "<StartingFromExtDoorID>" + System.Security.SecurityElement.Escape(StartigFromDoorID) + "</StartingFromExtDoorID>";
            }
            // MaxCount is always written, even when it is 0.
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>" + requestCallRest;

            return CreateMessage(message);
        }
        
        /// <summary>
        /// Catch all doors.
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
