using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Represents hotel suite.
    /// </summary>
    [System.Serializable]
    public class CaltetoDBHotelSuite : CaltetoDBDoorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBHotelSuite()
        {
        }
    }

    /// <summary>
    /// List of hotel suites.
    /// </summary>
    public class CaltetoDBHotelSuiteList : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBHotelSuiteList.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBHotelSuiteList.Read</RequestName><Params>";
        /// <summary>
        /// Zone membership is off because it is never parsed for suites.
        /// </summary>
        private static string requestCallRest = "<ReturnMembership_Door_Zone>0</ReturnMembership_Door_Zone>" +
                                                "</Params></RequestCall>";
        #endregion

        #region private members
        private List<CaltetoDBHotelSuite> caltetoDBHotelSuiteList;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBHotelSuiteList()
        {
            caltetoDBHotelSuiteList = new List<CaltetoDBHotelSuite>();
        }

        /// <summary>
        /// List of HotelSuites.
        /// </summary>
        public List<CaltetoDBHotelSuite> ListOfHotelSuite
        {
            get { return caltetoDBHotelSuiteList; }
            set { caltetoDBHotelSuiteList = value; }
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
            // One suite per child of the first node; empty or non-numeric numeric fields make
            // int.Parse throw, and a missing element throws NullReferenceException.
            foreach (XmlNode xc in xn.FirstChild.ChildNodes)
            {
                CaltetoDBHotelSuite caltetoDBHotelSuite = new CaltetoDBHotelSuite();
                caltetoDBHotelSuite.ExtDoorID = xc["ExtDoorID"].InnerText;
                caltetoDBHotelSuite.Name = xc["Name"].InnerText;
                caltetoDBHotelSuite.Description = xc["Description"].InnerText;
                caltetoDBHotelSuite.GPF1 = xc["GPF1"].InnerText;
                caltetoDBHotelSuite.GPF2 = xc["GPF2"].InnerText;
                caltetoDBHotelSuite.OpenTime = int.Parse(xc["OpenTime"].InnerText);
                caltetoDBHotelSuite.OpenTimeADA = int.Parse(xc["OpenTimeADA"].InnerText);
                caltetoDBHotelSuite.AuditOnKeys = int.Parse(xc["AuditOnKeys"].InnerText);
                caltetoDBHotelSuite.UpdateRequired = int.Parse(xc["UpdateRequired"].InnerText);
                caltetoDBHotelSuite.BatteryStatus = int.Parse(xc["BatteryStatus"].InnerText);
                // Appends to the existing list, so one instance gathers every page it reads.
                ListOfHotelSuite.Add(caltetoDBHotelSuite);
            }

            // The last child is the end flag; only "1" sets EOF, and nothing here sets it back to
            // false.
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
            // The start tag is omitted for a null or empty ID; the value is written XML-escaped.
            if (!string.IsNullOrEmpty(StartigFromDoorID))
            {
                message += "<StartingFromExtDoorID>" + System.Security.SecurityElement.Escape(StartigFromDoorID) + "</StartingFromExtDoorID>";
            }
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>" + requestCallRest;

            return CreateMessage(message);
        }
        
        /// <summary>
        /// Catch all hotelsiutes.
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
