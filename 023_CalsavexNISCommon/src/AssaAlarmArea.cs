/*
 * Represents an alarm area that sits between an AssaAlarmSystem parent and AssaAlarmSection
 * children. It finds its parent by AlarmSystemId, identifies itself by AreaId plus AlarmSystemId,
 * and forwards commands up the ParentId chain to the owning AssaServer. Disconnect pushes state
 * changes through the shared Kernel instance, first to each section and then to the area itself.
 */
using System.Collections.Generic;
using System.Linq;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class AssaAlarmArea : SystemElem, IHasChildrenToChangeParentId
    {
        /// <summary>
        /// Not serialized; the constructor sets it to an empty sequence, and the child helpers
        /// below iterate it.
        /// </summary>
        [System.NonSerialized]
        private IEnumerable<AssaAlarmSection> _sections;

        #region Constructors

        public AssaAlarmArea()
        {
            _sections = Enumerable.Empty<AssaAlarmSection>();
        }
        #endregion

        #region Properties

        public long AlarmSystemId { get; set; }


        public long AreaId { get; set; }

        #endregion

        /// <summary>
        /// Picks the first AssaAlarmSystem whose SystemId equals this AlarmSystemId, so
        /// AlarmSystemId 5 picks the first system with SystemId 5. A null or empty list, or no
        /// match, gives null.
        /// </summary>
        public override AppObject GetNewParent(IEnumerable<AppObject> objects)
        {
            if (objects == null)
                return null;

            if (!objects.Any())
                return null;

            return objects.OfType<AssaAlarmSystem>().Where(x => x.SystemId == this.AlarmSystemId).FirstOrDefault();
        }

        /// <summary>
        /// Builds a new list on each read, with armed and alarm ahead of the base states.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var states = new List<State> { State.armed, State.alarm };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var logTypes = new List<LogType>
                {
                    LogType.SURVEILLANCE_AREA_DISARMED,
                    LogType.SURVEILLANCE_AREA_ARMED,
                    LogType.SURVEILLANCE_AREA_ALARM_RESET,
                    LogType.SURVEILLANCE_PARTIAL_ARMING
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
        /// <summary>
        /// Allocates a new array of the five area orders on every access.
        /// </summary>
        public override IEnumerable<Order> PossibleOrders => new[] { new Order(OrderKind.arm), new Order(OrderKind.ArmWithPrealarm), new Order(OrderKind.disarm), new Order(OrderKind.MuteSiren), new Order(OrderKind.Reset) };

        internal IEnumerable<AssaAlarmSection> Sections => _sections;

        /// <summary>
        /// Copies nothing unless the source is an AssaAlarmArea; the base copy runs before the two
        /// ids are taken over.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            if (anotherAppObject is null) return;
            if (!(anotherAppObject is AssaAlarmArea another)) return;
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            AlarmSystemId = another.AlarmSystemId;
            AreaId = another.AreaId;
        }

        /// <summary>
        /// Identity rests on AreaId and AlarmSystemId only, so area 2 on system 5 matches any other
        /// area 2 on system 5, whatever its Id or Name.
        /// </summary>
        public override bool IsTheSame(AppObject other)
        {
            if (!(other is AssaAlarmArea userZone))
                return false;

            return AreaId == userZone.AreaId && AlarmSystemId == userZone.AlarmSystemId;
        }

        /// <summary>
        /// Unlike CopyPropertiesFromAnother, this skips the base copy and sets Name and ParentId
        /// directly along with both ids.
        /// </summary>
        internal override void CopyPropFromObject(AppObject device)
        {
            if (!(device is AssaAlarmArea bellarelZone))
                return;

            Name = bellarelZone.Name;
            AlarmSystemId = bellarelZone.AlarmSystemId;
            AreaId = bellarelZone.AreaId;
            ParentId = bellarelZone.ParentId;
        }

        /// <summary>
        /// Walks ParentId twice, from area to alarm system to server, and returns without acting if
        /// either lookup misses or finds the wrong type.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (!(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId) is AssaAlarmSystem parentAlarmSystem))
                return;

            if (!(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(parentAlarmSystem.ParentId) is AssaServer parentServer))
                return;

            parentServer.Execute(parentAlarmSystem, this, order);
        }

        /// <summary>
        /// Sections are disconnected first, and then this area's connected, alarm and armed states
        /// are set false.
        /// </summary>
        internal void Disconnect()
        {
            this.DisconnectChildren();
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.armed, false);
        }

        private void ConnectChildren()
        {
            foreach (AssaAlarmSection n in Sections)
                n.Connect();
        }
        private void DisconnectChildren()
        {
            foreach (AssaAlarmSection n in Sections)
                n.Disconnect();
        }
        private void ArmChildren()
        {
            foreach (AssaAlarmSection n in Sections)
                n.Arm();
        }
        private void DisarmChildren()
        {
            foreach (AssaAlarmSection n in Sections)
                n.Disarm();
        }
    }
}
