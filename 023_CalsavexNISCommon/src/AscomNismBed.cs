/*
 * Defines a bed as a leaf location (IsLast is true) that adds medical and assistance calls to the
 * alarm, damage, tech-alarm and service states of the base location. GetPossiblePairState lists
 * which sets of states may be active together, and PossibleStates and PossibleLogTypes put the
 * bed's entries ahead of the base lists. DoCommand lets the base handle alarm, tech-alarm and
 * service orders first, then clears the bed's own calls through Kernel.Instance.SetState. A bed
 * has no children, so its orders change only its own state.
 */
using System;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AscomNismBed : AscomNismLocation
    {
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to recreate a bed.
        /// </summary>
        public AscomNismBed(){ }

        /// <summary>
        /// Each inner list is a set of states that can be active together, and every set starts
        /// with State.connected. Three alarm sets come first, then the base sets in their own
        /// order, then 7 presence, service and tech-alarm sets and 11 sets each for medicalCall and
        /// assistenceCall, so the result holds 32 entries plus the base count.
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

            // Medical call sets pair the call with each presence alone and with both. They then
            // pair it with techAlarm or service, each alone, with one presence or with both.
            list.Add(new List<State> { State.connected, State.medicalCall, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall, State.assistencePresence, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.techAlarm });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.techAlarm, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.techAlarm, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.techAlarm, State.staffPresence, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.service });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.service, State.staffPresence });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.service, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.medicalCall,  State.service, State.staffPresence, State.assistencePresence });
            
            // The assistance call block repeats the medical call block entry for entry.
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

        /// <summary>
        /// Внутренняя, неклассифицированная
        /// </summary>
        public AscomNismBed(string name, Int64 parentId) : base(name, parentId) { }

        /// <summary>
        /// True marks a bed as an end of the location tree, as for the toilet; the base location
        /// returns false.
        /// </summary>
        public override bool IsLast { get { return true; } }

        public override IEnumerable<State> PossibleStates
            {
                get
                {
                    // The two call states come first and the base list follows, which adds alarm,
                    // damage, techAlarm and service after its own base states.
                    var possibleStates = new List<State> { State.medicalCall, State.assistenceCall };
                    possibleStates.AddRange(base.PossibleStates);
                    return possibleStates;
                }
            }

        #region AscomNismObject
        /// <summary>
        /// Сырые комманды
        /// </summary>
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A bed offers no orders and returns a new empty list without calling the base.
                return new List<Order>();
            }
        }
        internal override void DoCommand(Order order)
        {
            // A null order returns before the base sees it.
            if (order == null) { return; }
            // The base runs first, so clearAlarm, eraseTechAlarm and turnOffService still work on
            // a bed; the switch below then handles the two kinds the base does not.
            base.DoCommand(order);
            switch (order.Kind)
            {
                case OrderKind.turnOffAssistenceCall:
                    // Only the bed's own call is cleared. A room's turnOff orders also reach each
                    // bed through the room's SetStateOnChildren.
                    Kernel.Instance.SetState(this, State.assistenceCall, false);
                    break;
                case OrderKind.turnOffMedicalCall:
                    Kernel.Instance.SetState(this, State.medicalCall, false);
                    break;
            }
        }

        #region  // Logs
        /// <summary>
        /// Журналы
        /// </summary>
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Call and presence set/restore log types come before the base list, which appends
                // the location-wide types.
                var possibleLogTypes = new List<LogType> { LogType.EventMedicalCallSet,LogType.EventMedicalCallRestore,LogType.EventAssistenceCallSet ,LogType.EventAssistenceCallRestore ,LogType.EventStaffPresenceOn,LogType.EventStaffPresenceOff ,LogType.EventAssPresenceOn,LogType.EventAssPresenceOff};
                possibleLogTypes.AddRange(base.PossibleLogTypes);
                return possibleLogTypes;
            }
        }
            #endregion

        #endregion
    }
}
