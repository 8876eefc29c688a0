/*
 * Represents a numbered ambient input that can be turned on and off. Server climbs ParentId links
 * through the AppObjects registry to the first CommonSystem, and DoCommand forwards turnOn and
 * turnOff orders to that server using IdAmbient rather than the application Id.
 */
using NorroTor.Interfaces;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientInput : Input, IAmbientElem
    {
        #region IAmbientElem Members
        public string NameAmbient { get; set; }
        public uint ParentIdAmbient { get; set; }
        public uint IdAmbient { get; set; }
        #endregion IAmbientElem Members

        #region Constructors
        public AmbientInput()
        {
        }

        public AmbientInput(string name, int nb, long parentId, uint idAmbient, uint parentIdAmbient) : base(name, nb, parentId)
        {
            NameAmbient = name;
            IdAmbient = idAmbient;
            ParentIdAmbient = parentIdAmbient;
            // Only this constructor marks the input as connected; the parameterless one does not
            // call SetConnectedState.
            SetConnectedState(true);
        }
        #endregion Constructors

        #region Methods
        public AmbientServer Server
        {
            get
            {
                AppObject appObject = AppObjects.Instance.GetAppObjectById(ParentId);

                // The walk stops at null or at a CommonSystem; the result is null when the chain
                // ends without one or when that CommonSystem is not an AmbientServer.
                while (appObject != null && !(appObject is CommonSystem))
                {
                    SystemElem systemElem = appObject as SystemElem;
                    if (systemElem != null) appObject = AppObjects.Instance.GetAppObjectById(systemElem.ParentId);
                }

                return appObject as AmbientServer;
            }
        }

        /// <summary>
        /// No upper limit on the input number.
        /// </summary>
        public override int MaxNb => int.MaxValue;

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders => new List<Order>
        {
            new Order(OrderKind.turnOn),
            new Order(OrderKind.turnOff)
        };

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>
                {
                    State.on
                };
                states.AddRange(base.PossibleStates);

                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>
                {
                    LogType.TurnedOn,
                    LogType.TurnedOff
                };
                logTypes.AddRange(base.PossibleLogTypes);

                return logTypes;
            }
        }

        internal override void DoCommand(Order order)
        {
            // Server is resolved again on each use, so a handled order climbs the chain twice;
            // with no server, or any order other than turnOn or turnOff, nothing happens.
            if (Server != null)
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        Server.TurnOnInput(IdAmbient);
                        break;

                    case OrderKind.turnOff:
                        Server.TurnOffInput(IdAmbient);
                        break;
                }
        }
        #endregion Methods
    }
}
