using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Represents locker.
    /// </summary>
    [System.Serializable]
    public class CaltetoDBLocker : CaltetoDBDoorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBLocker()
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
        /// Is it free assignment locker.
        /// </summary>
        public bool IsFreeAssignment { get; set; }

    }

    /// <summary>
    /// List of lockers.
    /// </summary>
    public class CaltetoDBLockerList : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBLockerList.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBLockerList.Read</RequestName><Params>";
        /// <summary>
        /// Zone membership is off because lockers parse no membership list.
        /// </summary>
        private static string requestCallRest = "<ReturnMembership_Door_Zone>0</ReturnMembership_Door_Zone>" +
                                                "</Params></RequestCall>";
        #endregion

        #region private members
        private List<CaltetoDBLocker> caltetoDBLockerList;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBLockerList()
        {
            caltetoDBLockerList = new List<CaltetoDBLocker>();
        }

        /// <summary>
        /// List of lockers.
        /// </summary>
        public List<CaltetoDBLocker> ListOfLocker
        {
            get { return caltetoDBLockerList; }
            set { caltetoDBLockerList = value; }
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
            // One locker per child of the first node. Every numeric field goes through int.Parse,
            // which throws on empty text, and a missing element throws NullReferenceException.
            foreach (XmlNode xc in xn.FirstChild.ChildNodes)
            {
                CaltetoDBLocker caltetoDBLocker = new CaltetoDBLocker();
                caltetoDBLocker.ExtDoorID = xc["ExtDoorID"].InnerText;
                caltetoDBLocker.Name = xc["Name"].InnerText;
                caltetoDBLocker.Description = xc["Description"].InnerText;
                caltetoDBLocker.GPF1 = xc["GPF1"].InnerText;
                caltetoDBLocker.GPF2 = xc["GPF2"].InnerText;
                caltetoDBLocker.OpenTime = int.Parse(xc["OpenTime"].InnerText);
                caltetoDBLocker.OpenTimeADA = int.Parse(xc["OpenTimeADA"].InnerText);
                caltetoDBLocker.OpeningMode = int.Parse(xc["OpeningMode"].InnerText);
                caltetoDBLocker.TimedPeriodsTableID = int.Parse(xc["TimedPeriodsTableID"].InnerText);
                caltetoDBLocker.AuditOnKeys = int.Parse(xc["AuditOnKeys"].InnerText);
                caltetoDBLocker.UpdateRequired = int.Parse(xc["UpdateRequired"].InnerText);
                caltetoDBLocker.BatteryStatus = int.Parse(xc["BatteryStatus"].InnerText);
                // The wire value is an integer; any nonzero value, not only 1, counts as free
                // assignment.
                caltetoDBLocker.IsFreeAssignment = int.Parse(xc["IsFreeAssignment"].InnerText) != 0;
                ListOfLocker.Add(caltetoDBLocker);
            }

            // Only the exact text "1" in the last child sets EOF; other values leave it as it was.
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
            // A null or empty start ID omits the tag so the first page is returned; the value is
            // XML-escaped.
            if (!string.IsNullOrEmpty(StartigFromDoorID))
            {
                message += "<StartingFromExtDoorID>" + System.Security.SecurityElement.Escape(StartigFromDoorID) + "</StartingFromExtDoorID>";
            }
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>" + requestCallRest;

            return CreateMessage(message);
        }
        
        /// <summary>
        /// Catch all lockers.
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
