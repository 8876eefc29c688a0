/*
 * Base class for the six location kinds (building, corridor, floor, room, bed, toilet), holding a
 * location name and adding alarm, damage, tech-alarm and service states plus a fixed set of log
 * types to those of SystemElem. Subclasses extend PossibleStates, PossibleLogTypes and DoCommand
 * by calling the base member and adding their own entries. Going offline clears every active state
 * except noLicense through Kernel.Instance.SetState before the base connected-state change runs.
 * DoCommand handles the three orders shared by all locations.
 */
using System;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /*Location AscomNism */
    [Serializable]
    [XmlInclude(typeof(AscomNismBuilding))]
    [XmlInclude(typeof(AscomNismCorridor))]
    [XmlInclude(typeof(AscomNismFloor))]
    [XmlInclude(typeof(AscomNismRoom))]
    [XmlInclude(typeof(AscomNismBed))]
    [XmlInclude(typeof(AscomNismToilet))]
    public class AscomNismLocation : SystemElem, IAscomElement
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; the XmlInclude attributes above let
        /// it read and write the six subclasses wherever a member is typed as this class.
        /// </summary>
        public AscomNismLocation () {}

        /// <summary>
        /// LocationName starts as the same name that is passed to the base constructor.
        /// </summary>
        public AscomNismLocation(string name, Int64 parentId) : base(name, parentId)
        {
            LocationName = name;
        }


        #region IAscomElement

            public string LocationName { get; set; }
            /// <summary>
            /// Left out of XML because it is get-only and fixed per class; the bed and toilet
            /// override it to return true.
            /// </summary>
            [XmlIgnore]
            public virtual bool IsLast { get { return false; } }
        #endregion

        #region System

            /// <summary>
            /// Returns 1 whatever obj is, without looking at it.
            /// </summary>
            public override int CompareTo(object obj) { return 1; }

            /// <summary>
            /// На линии ли обьект, переход в состояние on-line - off-line.
            /// При переходе в состояние off-line все состояния этого обьекта обьявляются неактуальными. 
            /// </summary>
            /// <param name="value">on/off-line (true/false)</param>
            /// <returns>True = выполнено успешно</returns>
            public override bool SetConnectedState(bool value)
            {
                // Only the going-offline case touches states, and a null States collection is
                // skipped. Example: with alarm at 1, noLicense at 1 and service at 0, alarm is set
                // false, noLicense stays and service is left alone, then the base call runs.
                if (!value && States != null)
                {
                    foreach (StateValuePair stateValue in States)
                    {
                        if (stateValue.Key != State.noLicense && stateValue.Value == 1)
                        Kernel.Instance.SetState(this, stateValue.Key, false);
                    }
                }
                // The base change runs after the clearing, for both true and false.
                return base.SetConnectedState(value);  
            }
        #endregion

        #region AppObject

            public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
            {
            }
        #endregion

        #region  // Logs

            /// <summary>
            /// Возможные журналов 
            /// </summary>
            public override IEnumerable<LogType> PossibleLogTypes
            {
                get
                {
                    var possibleLogTypes = new List<LogType>();
                    possibleLogTypes.AddRange(base.PossibleLogTypes);
                    // These 21 log types are appended after the base list, cast from numbers as
                    // they stand.
                    possibleLogTypes.Add((LogType)26);
                    possibleLogTypes.Add((LogType)28);
                    possibleLogTypes.Add((LogType)29);
                    possibleLogTypes.Add((LogType)30);
                    possibleLogTypes.Add((LogType)0);
                    possibleLogTypes.Add((LogType)47);
                    possibleLogTypes.Add((LogType)48);
                    possibleLogTypes.Add((LogType)79);
                    possibleLogTypes.Add((LogType)80);
                    possibleLogTypes.Add((LogType)150);
                    possibleLogTypes.Add((LogType)198);
                    possibleLogTypes.Add((LogType)197);
                    possibleLogTypes.Add((LogType)214);
                    possibleLogTypes.Add((LogType)215);
                    possibleLogTypes.Add((LogType)232);
                    possibleLogTypes.Add((LogType)233);
                    possibleLogTypes.Add((LogType)200);
                    possibleLogTypes.Add((LogType)180);
                    possibleLogTypes.Add((LogType)234);
                    possibleLogTypes.Add((LogType)237);
                    possibleLogTypes.Add((LogType)238);

                    return possibleLogTypes;
                }
            }
        #endregion

        #region AscomNismObject

            public override IEnumerable<Order> PossibleOrders
            {
                get
                {
                    // Locations expose no orders; subclasses either return their own empty list or
                    // copy this one.
                    return new List<Order>();
                }
            }
            internal override void DoCommand(Order order)
            {
                if (order == null) { return; }
                // Kinds not listed fall through untouched; subclasses call this method first and
                // then handle their own kinds.
                switch (order.Kind)
                {
                    case OrderKind.clearAlarm:
                        // CommitAlarm runs before the alarm state is cleared.
                        CommitAlarm();
                        Kernel.Instance.SetState(this, State.alarm, false);
                        break;
                    case OrderKind.eraseTechAlarm:
                        Kernel.Instance.SetState(this, State.techAlarm, false);
                        break;
                    case OrderKind.turnOffService:
                        Kernel.Instance.SetState(this, State.service, false);
                        break;
                }
            }  
        #endregion

        #region States
            public override IEnumerable<State> PossibleStates
            {
                get
                {
                    // The four location states follow the base list; subclasses put their extra
                    // states in front of this whole list.
                    var possibleStates = new List<State>();
                    possibleStates.AddRange(base.PossibleStates);
                    possibleStates.Add(State.alarm);
                    possibleStates.Add(State.damage);
                    possibleStates.Add(State.techAlarm);
                    possibleStates.Add(State.service);
                    return possibleStates;
                }
            }
        #endregion
    }
}
