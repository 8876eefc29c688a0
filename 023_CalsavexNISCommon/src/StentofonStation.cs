/*
 * Represents an intercom station built from a station state message and identified by node and
 * physical number rather than by Id. The connection manager matches incoming messages with Is,
 * records call requests through GotCallRequest and sets CallingTo, which GetStringStates appends
 * to the active-call state text. DoCommand forwards a makeCall order to the owning Stentofon
 * device with this station's directory number and node. The logical parent is the node, exposed
 * through LogicalParentID and TypeofParent.
 */
namespace Calsavex.NIS.Common
{
    using IntegrationsCommunication.Stentofon;
    using Logs;
    using Logs.Enum;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Intercom Station
    /// </summary>
    [Serializable]
    public class StentofonStation : SystemElem, ILogicalChild
    {
        #region .ctor

        /// <summary>
        /// Creating the list here lets GotCallRequest work on instances built through this
        /// constructor, since CallRequests is left out of XML.
        /// </summary>
        public StentofonStation()
        {
            CallRequests = new List<StentofonCallRequest>();
        }

        public StentofonStation(
            global::Stentofon.AlphaCom.AlphaNet.Messages.StationState stationState,
            long parentId
            ) : base(string.Empty, parentId)
        {
            // DigitString must be a decimal number within int range, or Convert.ToInt32 throws.
            // Example: "8120014" with display text "Desk" gives DirectoryNumber 8120014 and Name
            // "Desk (8120014)".
            DirectoryNumber = Convert.ToInt32(stationState.DirectoryNumber.DigitString);
            Name = $"{stationState.DisplayText} ({DirectoryNumber})";
            Node = stationState.DirectoryNumber.Node;
            PhysicalNumber = stationState.PhysicalNumber;
            CallRequests = new List<StentofonCallRequest>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// E.g. 8120014
        /// </summary>
        public int DirectoryNumber { get; set; }

        /// <summary>
        /// Number of node, 1 or 2
        /// </summary>
        public int Node { get; set; }

        /// <summary>
        /// E.g. 1201 or 1202
        /// </summary>
        public int PhysicalNumber { get; set; }

        /// <summary>
        /// The logical parent Id is the node number, not the node object's Id. The setter narrows
        /// long to int.
        /// </summary>
        [XmlIgnore]
        public long LogicalParentID
        {
            get { return Node; }
            set { Node = (int)value; }
        }

        public Type TypeofParent
        {
            get { return typeof(StentofonNode); }
        }

        #endregion

        #region Method

        /// <summary>
        /// The directory number is not compared; only node and physical number decide the match.
        /// </summary>
        internal bool Is(global::Stentofon.AlphaCom.AlphaNet.Messages.StationState stationState)
        {
            return stationState != null &&
                NodeAndPhysicalNumberAreEqual(
                    stationState.DirectoryNumber.Node,
                    stationState.PhysicalNumber);
        }

        public override string ToString()
        {
            return $"{DirectoryNumber} {Name}";
        }

        /// <summary>
        /// Uses the same node and physical number key as Is; objects of any other type never match.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            if (objectToCompare is StentofonStation)
            {
                var inputObj = objectToCompare as StentofonStation;
                return NodeAndPhysicalNumberAreEqual(inputObj.Node, inputObj.PhysicalNumber);
            }
            return false;
        }

        private bool NodeAndPhysicalNumberAreEqual(int nodeNb, int physicalNb)
        {
            return nodeNb == Node && physicalNb == PhysicalNumber;
        }

        /// <summary>
        /// Only DirectoryNumber is added to the base copy. Node and PhysicalNumber, which identify
        /// the station, are not copied here.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            if (anotherAppObject is StentofonStation)
            {
                DirectoryNumber = (anotherAppObject as StentofonStation).DirectoryNumber;
            }
        }
        #endregion

        #region IAppObject

        /// <summary>
        /// The owning device is looked up by Id in the application collection. Only makeCall orders
        /// are acted on, and any other order kind is ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            var deviceId = this.FindDeviceId(AppObjects.Instance.Collection);
            var stentofon = AppObjects.Instance.GetAppObjectById(deviceId) as Stentofon;
            if (stentofon != null && order.Kind == OrderKind.makeCall)
            {
                stentofon.MakeCall(DirectoryNumber, Node, (order as StentofonCallOrder).Parametr);
            }            
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> state = new List<State>
                {
                    State.busy,
                    State.activeCall
                };
                // busy and activeCall are listed ahead of the states inherited from the base
                // class.
                state.AddRange(base.PossibleStates);
                return state;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            // makeCall is the only order offered, built for this station's Id.
            get { return new List<Order> { new StentofonCallOrder(OrderKind.makeCall, Id) }; }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                return new List<LogType>(base.PossibleLogTypes)
                {
                    LogType.Stentofon_CallStarted,
                    LogType.Stentofon_CallEnded,
                    LogType.Disconnected,
                    LogType.Connected
                };
            }
        }

        #endregion

        #region CallRequest

        [XmlIgnore]
        internal List<StentofonCallRequest> CallRequests { get; set; }

        /// <summary>
        /// A removal drops every request with a matching Id, while an addition does not check for
        /// duplicates.
        /// </summary>
        internal void GotCallRequest(StentofonCallRequest callRequest, bool isRemoving)
        {
            if (isRemoving)
            {
                CallRequests.RemoveAll(x => x.Id == callRequest.Id);
            }
            else
            {
                CallRequests.Add(callRequest);
            }
        }

        #endregion

        #region Hashing

        /// <summary>
        /// Appends name of person with whom station is connected to the state name
        /// </summary>
        /// <returns></returns>
        public override string GetStringStates()
        {
            var res = base.GetStringStates();

            // The calling partner is inserted after the last occurrence of the translated state
            // text. Example: with a translation "Call", the text "On, Call" and CallingTo "Desk
            // (102)", the result is "On, Call: Desk (102)".
            if (States[State.activeCall] == 1)
            {
                var stateActiveCall = Translation.dictionary.Instance[State.activeCall.ToString()];
                var idx = res.LastIndexOf(stateActiveCall);
                if (idx >= 0)
                {
                    res = res.Insert(idx + stateActiveCall.Length, $": {CallingTo}");
                }
            }

            return res;
        }

        /// <summary>
        /// Holds the other station's name during a call and is set to an empty string when the call
        /// ends.
        /// </summary>
        [XmlIgnore]
        internal string CallingTo { get; set; }

        #endregion
    }
}
