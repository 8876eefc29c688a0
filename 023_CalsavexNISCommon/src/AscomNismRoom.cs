/*
 * Defines a room as a non-leaf location that carries staff and assistance presence, medical and
 * assistance calls and a forced-open state on top of the base alarm, damage, tech-alarm and
 * service states. Its orders clear a state on the room and then on its beds and toilets, which it
 * finds through AppObjects.Instance by the room's Id. The forced-open reset skips beds.
 * GetPossiblePairState and the log-type and state lists follow the same pattern as in the bed and
 * toilet classes.
 */
using System;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AscomNismRoom : AscomNismLocation
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to recreate a room.
        /// </summary>
        public AscomNismRoom() {}
        public AscomNismRoom(string name, Int64 parentId) : base(name, parentId) { }

        /// <summary>
        /// Gives the same combinations as the bed and toilet: three alarm sets, the base sets, then
        /// 7, 11 and 11 further sets. That is 32 entries plus the base count, each set led by
        /// State.connected.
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
                // Base sets are inserted after the three alarm sets and before the rest, keeping
                // their own order.
                list.Add(item);
            }
            // This set and the six after it combine presence with service or techAlarm, with no
            // call.
            list.Add(new List<State> { State.connected, State.assistencePresence, State.staffPresence });
            list.Add(new List<State> { State.connected, State.service, State.staffPresence });
            list.Add(new List<State> { State.connected, State.service, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.service, State.assistencePresence, State.staffPresence });
            list.Add(new List<State> { State.connected, State.techAlarm, State.staffPresence });
            list.Add(new List<State> { State.connected, State.techAlarm, State.assistencePresence });
            list.Add(new List<State> { State.connected, State.techAlarm, State.assistencePresence, State.staffPresence });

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

        #region  // Logs
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Ten room-level types, including the external door force and restore pair, come
                // before the base list.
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

        /*States*/
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // ForcedOpen appears here and in the toilet list but not in the bed list;
                // SetStateOnChildren likewise never sends it to beds.
                var possibleStates = new List<State>{ State.staffPresence, State.medicalCall,  State.assistencePresence, State.assistenceCall,State.ForcedOpen };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }
        #region AscomNismObject

        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Copies the base list, which is empty for locations, into a new list.
                var possibleOrd = new List<Order>();
                possibleOrd.AddRange(base.PossibleOrders);
                return possibleOrd;
            }
        }

        internal override void DoCommand(Order order)
        {
            // A null order is dropped before any state changes.
            if (order == null) { return; }
            // The base handles clearAlarm, eraseTechAlarm and turnOffService on the room alone;
            // those orders are not passed on to beds or toilets.
            base.DoCommand(order);
            switch (order.Kind)
            {
                case OrderKind.turnOffAssistenceCall:
                    // The room is cleared before its children. Example: turnOffMedicalCall on a
                    // room with two beds and one toilet makes four SetState calls, first the room,
                    // then each bed, then the toilet.
                    Kernel.Instance.SetState(this, State.assistenceCall, false);
                    // SetStateOnChildren passes the same false value to every child it finds.
                    SetStateOnChildren(State.assistenceCall, false);
                    break;
                case OrderKind.turnOffMedicalCall:
                    Kernel.Instance.SetState(this, State.medicalCall, false);
                    SetStateOnChildren(State.medicalCall, false);
                    break;
                case OrderKind.turnOffassistencePresence:
                    Kernel.Instance.SetState(this, State.assistencePresence, false);
                    SetStateOnChildren(State.assistencePresence, false);
                    break;
                case OrderKind.turnOffStaffPresence:
                    Kernel.Instance.SetState(this, State.staffPresence, false);
                    SetStateOnChildren(State.staffPresence, false);
                    break;
                 // Example: resetForce on the same room makes two calls, for the room and the
                 // toilet, because beds are skipped for ForcedOpen.
                 case OrderKind.resetForce:
                    Kernel.Instance.SetState(this, State.ForcedOpen, false);
                    SetStateOnChildren(State.ForcedOpen, false);
                    break;
            }
        }

        /// <summary>
        /// Сбросить состояния у подчинённых обьектов
        /// </summary>
        /// <param name="s"></param>
        /// <param name="val"></param>
        private void SetStateOnChildren(State s, bool val)
        {
            // RoomBeds and RoomToilets call AppObjects.Instance.GetSystemElemsOfType with this
            // room's Id on each access, so each loop works on a fresh list. The ForcedOpen check
            // guards only the bed loop.
            if(s != State.ForcedOpen)
            foreach (var bed in RoomBeds)
            {
                    Kernel.Instance.SetState(bed, s, val);
            }

            // Every state, ForcedOpen included, is sent to each toilet the lookup returns.
            foreach (var toilet in RoomToilets)
            {
                    Kernel.Instance.SetState(toilet, s, val);
            }
        }
        
        /// <summary> 
        /// Все койки этой комнаты
        /// </summary>
        internal List<AscomNismBed> RoomBeds { get { return AppObjects.Instance.GetSystemElemsOfType<AscomNismBed>(this.Id); } }
        /// <summary> 
        /// Все туалеты для больных этой комнаты
        /// </summary>
        internal List<AscomNismToilet> RoomToilets { get { return AppObjects.Instance.GetSystemElemsOfType<AscomNismToilet>(this.Id); } }
        #endregion
    }
}
