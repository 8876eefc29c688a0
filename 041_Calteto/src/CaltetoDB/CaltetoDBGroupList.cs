/*
 * Request and reply handler for reading user groups one page at a time. GetRequestXML builds the
 * request from the optional starting group ID and MaxCount, with all three return flags set to 0.
 * SetXML turns each reply node into a CaltetoDBGroup and decides EOF.
 * CaltetoServer.GetCaltetoUserGroups sends the same instance repeatedly through SendAndRead, so
 * pages pile up in one list.
 */
using System.Collections.Generic;
using System.Xml;

namespace Calteto.CaltetoDB
{
    public class CaltetoDBGroupList : Messages.Msg
    {
        private const string requestName = "CaltetoDBGroupList.Read";
        private List<CaltetoDBGroup> caltetoDBGroupList;
        /// <summary>
        /// The request is split here so GetRequestXML can put the optional starting ID between this
        /// prefix and MaxCount.
        /// </summary>
        private static readonly string requestCall = "<RequestCall><RequestName>CaltetoDBGroupList.Read</RequestName><Params>";
        private static readonly string requestCallRest = "<ReturnAccessPermissions_Group_Door>0</ReturnAccessPermissions_Group_Door><ReturnAccessPermissions_Group_Zone>0</ReturnAccessPermissions_Group_Zone><ReturnMembership_User_Group>0</ReturnMembership_User_Group></Params></RequestCall>";

        public List<CaltetoDBGroup> ListCaltetoDBGroup
        {
            get
            {
                return caltetoDBGroupList;
            }
            set
            {
                caltetoDBGroupList = value;
            }
        }
        override public string RequestName => requestName;
        public int MaxCount
        {
            get;
            set;
        }
        public string StartingFromExtGroupID { get; set; }
        public bool EOF { get; private set; }

        public CaltetoDBGroupList()
            : base()
        {
            caltetoDBGroupList = new List<CaltetoDBGroup>();
        }

        #region IProtocol Members

        public override void SetXML(XmlNode xn)
        {

            // Appends one group per child of the reply's first node to what earlier pages left,
            // because the list is never cleared here; a child without ExtGroupID, Name or
            // Description throws NullReferenceException.
            foreach (XmlNode node in xn.FirstChild.ChildNodes)
            {
                CaltetoDBGroup sdbross = new CaltetoDBGroup();
                sdbross.ExtGroupID = node["ExtGroupID"].InnerText;
                sdbross.Name = node["Name"].InnerText;
                sdbross.Description = node["Description"].InnerText;        
                ListCaltetoDBGroup.Add(sdbross);    
            }
                        
            // MaxCount 1 ends paging after one reply, whatever the reply's last node says.
            if (xn.LastChild.InnerText == "1" || MaxCount == 1)
            {
                EOF = true;
            }
 
        }

        public override string GetRequestXML()
        {
            string message = requestCall;
            if (!string.IsNullOrEmpty(StartingFromExtGroupID))
                message += "<StartingFromExtGroupID>" + System.Security.SecurityElement.Escape(StartingFromExtGroupID) + "</StartingFromExtGroupID>";

            message += "<MaxCount>" + MaxCount + "</MaxCount>";
            message += requestCallRest;
            return CreateMessage(message);
        }

        #endregion
    }
}
