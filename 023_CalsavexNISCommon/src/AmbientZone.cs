/*
 * Represents an ambient audio zone. It finds its AmbientServer by walking up the object tree,
 * builds a name-sorted list of audio sources that can play into it, and forwards startAudio and
 * stopAudio orders to that server using the zone's ambient id. Range is computed locally from the
 * shared AppObjects collection, while GetRemoteRange requests such a list through the client-side
 * message sender, keyed by the zone's system Id.
 */
using NorroTor.Interfaces;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientZone : SystemElem, IAmbientElem, IRangeAmbient
    {
        #region IAmbientElem
        public String NameAmbient { get; set; }
        public UInt32 ParentIdAmbient { get; set; }
        public UInt32 IdAmbient { get; set; }
        #endregion

        public AmbientZone() : base() { }
        public AmbientZone(string name, long parentId, UInt32 idAmbient, UInt32 parentIdAmbient) : base(name, parentId)
        {
            NameAmbient = name;
            IdAmbient = idAmbient;
            ParentIdAmbient = parentIdAmbient;
        }
        /// <summary>
        /// Starts at the parent and climbs through SystemElem.ParentId until it reaches a
        /// CommonSystem or an id that resolves to nothing. res is overwritten at every step with
        /// the current ancestor cast to AmbientServer. The value returned is therefore the last
        /// non-null ancestor reached, cast to AmbientServer, or null if that ancestor is not one.
        /// </summary>
        public AmbientServer Server
        {
            get
            {
                var parent = AppObjects.Instance.GetAppObjectById(this.ParentId);
                if (parent != null)
                {
                    var res = AppObjects.Instance.GetAppObjectById(parent.Id) as AmbientServer;
                    while(parent != null && !(parent is CommonSystem))
                    {
                        var elem = parent as SystemElem;
                        if(elem != null)
                        parent = AppObjects.Instance.GetAppObjectById(elem.ParentId);

                        if (parent != null)
                            res = AppObjects.Instance.GetAppObjectById(parent.Id) as AmbientServer;
                    }
                    return res;
                }
                return null;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var res = new List<State>
                {
                    State.Blocked,
                    State.damage,
                    State.on
                };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>()
                {
                    new AmbientRangeSelectedOrder (OrderKind.startAudio),
                    new Order (OrderKind.stopAudio)
                };
            }
        }
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType>
                {
                    LogType.startAudio,
                    LogType.audioStarted,
                    LogType.stopAudio,
                    LogType.audioStopped,
                    LogType.Blocked
                };
                res.AddRange(base.PossibleLogTypes);

                return res;
            }
        }

        /// <summary>
        /// Each entry pairs an ambient id with a display name.
        /// </summary>
        [XmlIgnore]
        public List<Tuple<uint, string>> Range
        {
            get
            {
                var res = new List<Tuple<uint, string> > ();
                // Each access to Server walks the tree again, and the Where filter below does so
                // once per collection element.
                if (Server != null && Server.AudioInputsHidens != null)
                {
                    foreach (var e in Server.AudioInputsHidens)
                    {
                        res.Add(new Tuple<uint, string>(e.IdAmbient, e.NameAmbient));
                    }
                }
                // Adds every AmbientAudioInput whose server Id equals this zone's. When neither
                // side resolves a server, both ?. results are null, null == null holds, and those
                // inputs are included as well.
                foreach (var e in AppObjects.Instance.Collection.OfType<AmbientAudioInput>().Where(x => x.Server?.Id == this.Server?.Id).ToList())
                { 
                    res.Add(new Tuple<uint, string>(e.IdAmbient, e.NameAmbient));
                }
                // Sorted by name with string.CompareTo, which is culture-sensitive. Ids play no
                // part in ordering, and List.Sort is unstable, so entries with equal names have no
                // fixed relative order.
                res.Sort((x, y) => x.Item2.CompareTo(y.Item2));
                return res;
            }
        }
        internal override void DoCommand(Order order)
        {
            if (Server != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.startAudio:

                        // Only an AmbientRangeSelectedOrder carries the chosen source; a plain
                        // startAudio order does nothing.
                        var rangeSelectedOrder = order as AmbientRangeSelectedOrder;

                        if (rangeSelectedOrder != null)
                        {
                            // Takes the first object of any IAmbientElem type whose ambient id
                            // matches. Ids therefore need to be unique across ambient kinds for
                            // the intended source to be picked. The server's hidden inputs are
                            // searched only when nothing in the collection matches.
                            var selectedObject = AppObjects.Instance.Collection.Where(x => (x as IAmbientElem)?.IdAmbient == rangeSelectedOrder.SelectedValueId).FirstOrDefault() as IAmbientElem;
                            if (selectedObject != null)
                            {
                                // The source's ambient id is passed first, then the zone's own.
                                Server.StartAudio(selectedObject.IdAmbient, this.IdAmbient);
                            }
                            else
                            {
                                var aaih = Server.AudioInputsHidens.Where(x => x != null && x.IdAmbient == rangeSelectedOrder.SelectedValueId).FirstOrDefault();
                                if (aaih != null)
                                {
                                    Server.StartAudio(aaih.IdAmbient, this.IdAmbient);
                                }
                            }
                        }
                        break;
                    case OrderKind.stopAudio: Server.StopAudio(this.IdAmbient); break;
                }
            }
        }
        public List<Tuple<uint, string>> GetRemoteRange()
        {
            // The request is keyed by the system Id, not by IdAmbient.
            return Calsavex.NIS.Common.ClientSide.MessagesSender.Instance.GetRangeAmbient(Id);
        }
    }
}
