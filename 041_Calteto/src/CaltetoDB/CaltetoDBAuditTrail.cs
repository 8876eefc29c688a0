using Calteto.Messages;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Calteto.CaltetoDB
{
    #region CaltetoDBAuditTrail
    /// <summary>
    /// Reads one page of audit trail events. MaxCount is fixed at construction, so a different page
    /// size needs a new instance.
    /// </summary>
    public class CaltetoDBAuditTrail : Msg
    {
        #region CONSTs
        private const string requestName = "CaltetoDBAuditTrail.Read";

        private static string requestCall = "<RequestCall><RequestName>CaltetoDBAuditTrail.Read</RequestName><Params>";
        private static string requestCallRest = @"</Params></RequestCall>";
        #endregion

        #region CTOR
        public CaltetoDBAuditTrail(int maxCount)
        {
            MaxCount = maxCount;
            EventsList = new List<CaltetoDBAuditTrailEvent>();
        }
        #endregion

        #region PROPs
        public List<CaltetoDBAuditTrailEvent> EventsList { get; private set; }
        #endregion

        #region overrides
        // name of message
        public override string RequestName
        {
            get { return requestName; }
        }

        // extract data from messages
        public override void SetXML(XmlNode xn)
        {
            // Events are appended, then one copy of the starting event may be removed, so the list
            // holds only events after the start point.
            CaltetoDBAuditTrailEvent lastCaltetoDBAuditTrailEvent;
            foreach (XmlNode doorNode in xn.FirstChild.ChildNodes)
            {
                CaltetoDBAuditTrailEvent caltetoDBAuditTrailEvent = new CaltetoDBAuditTrailEvent();
                caltetoDBAuditTrailEvent.EventID = int.Parse(doorNode["EventID"].InnerText);
                // DateTime.Parse uses the current culture, so the accepted text depends on the
                // machine's locale. The returned DateTime keeps the Unspecified kind even when
                // ShowTimeInUTC was requested.
                caltetoDBAuditTrailEvent.EventDateTime = DateTime.Parse(doorNode["EventDateTime"].InnerText);
                caltetoDBAuditTrailEvent.Operation = int.Parse(doorNode["Operation"].InnerText);
                caltetoDBAuditTrailEvent.IsExit = int.Parse(doorNode["IsExit"].InnerText);
                caltetoDBAuditTrailEvent.DoorID = doorNode["DoorID"].InnerText;
                caltetoDBAuditTrailEvent.SubjectType = int.Parse(doorNode["SubjectType"].InnerText);
                caltetoDBAuditTrailEvent.SubjectID = doorNode["SubjectID"].InnerText;
                EventsList.Add(caltetoDBAuditTrailEvent);
            }
            //this bit is because of the way this message is built in xml. starting node is the last we reuest
            //so if this is grater than 1 we cant return this node
            lastCaltetoDBAuditTrailEvent = EventsList.Find(x => { return x.EventID == StartingFromEventID; });
            // The reply repeats the starting event, which the caller already has, so it is
            // dropped. With MaxCount of 1, that one event may be the whole page, so it is kept.
            // Example: start 100, MaxCount 10, reply 100..109 gives 101..109.
            if (lastCaltetoDBAuditTrailEvent != null && (MaxCount > 1))
            {
                EventsList.Remove(lastCaltetoDBAuditTrailEvent);
            }
        }


        // insert additionall info into top level tag
        public override string GetRequestXML()
        {
            string message = requestCall;
            message += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>";
            // An event ID of 0 means the start tag is left out and the trail is read from its
            // beginning.
            if (StartingFromEventID != 0)
            {
                message += "<StartingFromEventID>" + StartingFromEventID.ToString() + "</StartingFromEventID>";
            }
            if (!String.IsNullOrEmpty(FilterExpression))
            {
                message += "<FilterExpression>" + System.Security.SecurityElement.Escape(FilterExpression) + "</FilterExpression>";
            }
            // Both ID format values are always sent, 0 included.
            message += "<ShowDoorIDAs>" + ShowDoorIDAs.ToString() + "</ShowDoorIDAs>";
            message += "<ShowUserIDAs>" + ShowUserIDAs.ToString() + "</ShowUserIDAs>";
            if (DescendingOrder)
            {
                // Sent as the number 1 rather than the bool text.
                message += "<DescendingOrder>" + 1.ToString() + "</DescendingOrder>";
            }
            if (ShowTimeInUTC)
            {
                // Unlike DescendingOrder, this writes bool.ToString(), so the element text is
                // "True".
                message += "<ShowTimeInUTC>" + ShowTimeInUTC.ToString() + "</ShowTimeInUTC>";
            }

            message += requestCallRest;

            return CreateMessage(message);
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Catch number of events.
        /// </summary>
        public int MaxCount { get; private set; }
        /// <summary>
        /// Last ID.
        /// </summary>
        public int StartingFromEventID { get; set; }
        /// <summary>
        /// Filter expression for the audit trail.
        /// </summary>
        public string FilterExpression { get; set; }
        /// <summary>
        /// Show doorID format. Use constants
        /// </summary>
        public int ShowDoorIDAs { get; set; }
        /// <summary>
        /// Show userID format. Use constants
        /// </summary>
        public int ShowUserIDAs { get; set; }
        /// <summary>
        /// Descending order.
        /// </summary>
        public bool DescendingOrder { get; set; }
        /// <summary>
        /// Show time as UTC.
        /// </summary>
        public bool ShowTimeInUTC { get; set; }
        #endregion
    }
    #endregion
}
