/*
 * Represents an alarm section, the lowest level under an AssaAlarmArea, identified by SectionId
 * plus AlarmSystemId. It locates its parent area by AlarmSystemId and AreaId and sends shunt and
 * unshunt orders through the area and the alarm system to the owning AssaServer. Connect,
 * Disconnect, Arm and Disarm only set states on the shared Kernel instance, and AssaAlarmArea
 * calls them for its sections.
 */
using System.Collections.Generic;
using System.Linq;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class AssaAlarmSection : SystemElem
    {
        #region Constructors
        public AssaAlarmSection() { }
        #endregion
        #region Properties

        public long AlarmSystemId { get; set; }


        public long AreaId { get; set; }

        public long SectionId { get; set; }


        #endregion


        /// <summary>
        /// Builds a new list on each read: armed, sabotage and alarm, followed by the base states.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var states = new List<State> { State.armed, State.sabotage, State.alarm };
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
                    LogType.SURVEILLANCE_AREA_ALARM_RESET,
                    LogType.SURVEILLANCE_PARTIAL_ARMING,
                    LogType.SURVEILLANCE_INPUT_FORCED_OPEN,
                    LogType.SURVEILLANCE_INPUT_RESTORED,
                    LogType.SURVEILLANCE_INPUT_SHUNTED,
                    LogType.SURVEILLANCE_INPUT_UNSHUNTED
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        /// <summary>
        /// Only the two input shunting orders are offered, in a new array on each access.
        /// </summary>
        public override IEnumerable<Order> PossibleOrders => new[] { new Order(OrderKind.unshuntinput), new Order(OrderKind.shuntinput)};

        /// <summary>
        /// AreaId is not part of identity: section 3 on system 5 matches section 3 on system 5
        /// whatever area either one records.
        /// </summary>
        public override bool IsTheSame(AppObject other)
        {
            if (!(other is AssaAlarmSection userSection))
                return false;
            return SectionId == userSection.SectionId && AlarmSystemId == userSection.AlarmSystemId;
        }

        /// <summary>
        /// Returns without copying if the source is null or of another type; otherwise the base
        /// copy runs, followed by all three ids.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            if (anotherAppObject is null) return;
            if (!(anotherAppObject is AssaAlarmSection another)) return;
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            AlarmSystemId = another.AlarmSystemId;
            AreaId = another.AreaId;
            SectionId = another.SectionId;
        }

        /// <summary>
        /// Matches both AlarmSystemId and AreaId, the same pair AssaAlarmArea uses for its
        /// identity. A null or empty list, or no match, gives null.
        /// </summary>
        public override AppObject GetNewParent(IEnumerable<AppObject> objects)
        {
            if (objects == null)
                return null;

            if (!objects.Any())
                return null;

            return objects.OfType<AssaAlarmArea>().Where(x => x.AlarmSystemId == this.AlarmSystemId && x.AreaId == this.AreaId).FirstOrDefault();
        }

        /// <summary>
        /// Sets Name, the three ids and ParentId straight from the source without the base copy;
        /// other types are ignored.
        /// </summary>
        internal override void CopyPropFromObject(AppObject ob)
        {
            if (!(ob is AssaAlarmSection bellarelSection))
                return;

            Name = bellarelSection.Name;
            AlarmSystemId = bellarelSection.AlarmSystemId;
            AreaId = bellarelSection.AreaId;
            SectionId = bellarelSection.SectionId;
            ParentId = bellarelSection.ParentId;
        }

        internal void Connect()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, true);
        }

        /// <summary>
        /// Clears connected, armed, alarm and sabotage, with one SetState call each.
        /// </summary>
        internal void Disconnect()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.armed, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.sabotage, false);
        }

        internal void Arm()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.armed, true);
        }

        internal void Disarm()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.armed, false);
        }

        /// <summary>
        /// Climbs three ParentId links, from section to area to alarm system to server, and does
        /// nothing if any link is missing or of the wrong type. The server receives all three
        /// objects along with the order.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (!(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId) is AssaAlarmArea parentAlarmArea))
                return;

            if (!(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(parentAlarmArea.ParentId) is AssaAlarmSystem parentAlarmSystem))
                return;

            if (!(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(parentAlarmSystem.ParentId) is AssaServer parentServer))
                return;

            parentServer.Execute(parentAlarmSystem, parentAlarmArea, this, order);
        }
    }
}
