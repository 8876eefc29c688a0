/*
 * Defines a toilet as a leaf location (IsLast is true) with the same states, log types and state
 * combinations as a room, including ForcedOpen. Unlike the room, its DoCommand clears calls,
 * presence and forced-open only on itself, after letting the base clear alarm, tech-alarm and
 * service. Nothing is passed on, though a room's orders reach each toilet that the room's
 * RoomToilets lookup returns.
 */
using System;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Туалет для больных, не классифицированный
    /// </summary>
    [Serializable]
    public class AscomNismToilet : AscomNismLocation
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to recreate a toilet.
        /// </summary>
        public AscomNismToilet() {}
        public AscomNismToilet(string name, Int64 parentId) : base(name, parentId) { }

        /// <summary>
        /// Marks the toilet as an end of the location tree, as for the bed; the base location
        /// returns false.
        /// </summary>
        public override bool IsLast { get { return true; } }

        #region // Logs
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // These are the same ten types as the room, in the same order, ahead of the base
                // location types.
                var possibleLogTypes = new List<LogType>
                {
                LogType.EventMedicalCallSet,
                LogType.EventMedicalCallRestore,

                LogType.EventAssistenceCallSet, 
                LogType.EventAssistenceCallRestore, 
                LogType.EventStaffPresenceOn,
                LogType.EventStaffPresenceOff,
                LogType.EventAssPresenceOn,
                LogType.EventAssPresenceOff,
                LogType.EventExternalDoorRestore,
                LogType.EventExternalDoorForce
                };
                possibleLogTypes.AddRange(base.PossibleLogTypes);
                return possibleLogTypes;
            }
        }
        #endregion
        #region // States
        /// <summary>
        /// Each inner list names states that can be active together, always led by State.connected.
        /// Three alarm sets come first, then the base sets in their own order, then 7 presence,
        /// service and tech-alarm sets and 11 sets each for medicalCall and assistenceCall, giving
        /// 32 entries plus the base count.
        /// </summary>
        public override IEnumerable<List<State>> GetPossiblePairState()
        {
            var list = new List<List<State>>();
            //  список возможных комбинаций
            //общие для всех TRUE || FALSE
            list.Add(new List<State> { State.connected, State.alarm, State.staffPresence });
            list.Add(new List<State> { State.connected, State.alarm, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.alarm, State.assistencePresence, State.staffPresence });

            //вызовы || отсутствия || присутствия
            foreach (var item in base.GetPossiblePairState())
            {
                list.Add(item);
            }
            list.Add(new List<State> { State.connected, State.assistencePresence, State.staffPresence });
            list.Add(new List<State> { State.connected, State.service, State.staffPresence });
            list.Add(new List<State> { State.connected, State.service, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.service, State.assistencePresence, State.staffPresence });
            list.Add(new List<State> { State.connected, State.techAlarm, State.staffPresence });
            list.Add(new List<State> { State.connected, State.techAlarm, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.techAlarm, State.assistencePresence, State.staffPresence });

            // Medical call sets pair the call with each presence and with both, then with
            // techAlarm or service, each alone, with one presence or with both.
            list.Add(new List<State> { State.connected, State.medicalCall, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.assistencePresence, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.techAlarm });
            list.Add(new List<State> { State.connected, State.medicalCall, State.techAlarm, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.techAlarm, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.techAlarm, State.staffPresence, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.service });
            list.Add(new List<State> { State.connected, State.medicalCall, State.service, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.service, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.service, State.staffPresence, State.assistencePresence });

            // Assistance call sets repeat the medical call pattern entry for entry.
            list.Add(new List<State> { State.connected, State.assistenceCall, State.staffPresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.assistencePresence, State.staffPresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.techAlarm });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.techAlarm, State.staffPresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.techAlarm, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.techAlarm, State.staffPresence, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.service });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.service, State.staffPresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.service, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.assistenceCall, State.service, State.staffPresence, State.assistencePresence });
            return list;
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Five toilet states come before the base list; ForcedOpen is the state that
                // resetForce clears below.
                var possibleStates = new List<State> { State.staffPresence, State.medicalCall, State.assistencePresence, State.assistenceCall ,State.ForcedOpen };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }
        #endregion

        #region AscomNismObject
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A toilet offers no orders and returns a new empty list without calling the base.
                return new List<Order>();
            }
        }
        internal override void DoCommand(Order order)
        {
            // A null order returns before the base sees it.
            if (order == null) { return; }
            // The base runs first for clearAlarm, eraseTechAlarm and turnOffService; kinds outside
            // both switches are ignored.
            base.DoCommand(order);
            switch (order.Kind)
            {
                case OrderKind.turnOffAssistenceCall:
                    // Each case clears one state on this toilet only. Example:
                    // turnOffStaffPresence sets staffPresence false on the toilet and leaves its
                    // room and the beds as they are.
                    Kernel.Instance.SetState(this, State.assistenceCall, false);
                    break;
                case OrderKind.turnOffMedicalCall:
                    Kernel.Instance.SetState(this, State.medicalCall, false);
                    break;
                case OrderKind.turnOffassistencePresence:
                    Kernel.Instance.SetState(this, State.assistencePresence, false);
                    break;
                case OrderKind.turnOffStaffPresence:
                    Kernel.Instance.SetState(this, State.staffPresence, false);
                    break;
                case OrderKind.resetForce:
                    // ForcedOpen on a toilet is also set false when its room handles resetForce,
                    // since the room sends it to every toilet its lookup finds.
                    Kernel.Instance.SetState(this, State.ForcedOpen, false);
                    break;
            }
        }
        #endregion
    }
}
