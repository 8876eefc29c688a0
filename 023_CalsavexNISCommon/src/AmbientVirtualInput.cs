/*
 * Represents a virtual input on an ambient server as a numbered Input and lists the orders, states
 * and log types it offers. It turns turnOn, turnOff and Switch orders into calls on the owning
 * AmbientServer. That server is found two levels up the object tree: first the input's parent,
 * then that parent's parent. If either lookup fails, commands are dropped without effect.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using NorroTor.Interfaces;

using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientVirtualInput : Input, IAmbientElem
    {
        public string NameAmbient { get; set; }
        public UInt32 ParentIdAmbient { get; set; }
        public UInt32 IdAmbient { get; set; }
        public AmbientVirtualInput() : base() { }
        /// <summary>
        /// IdAmbient and ParentIdAmbient both receive idAmbient. SetConnectedState(true) runs last,
        /// so an input built this way starts connected; the parameterless constructor does not do
        /// this.
        /// </summary>
        public AmbientVirtualInput(string name, long parentId, int nb, UInt32 idAmbient) : base(name, nb, parentId)
        {
            this.NameAmbient = name;
            this.IdAmbient = idAmbient;
            this.ParentIdAmbient = idAmbient;

            this.SetConnectedState(true);
        }
        public AmbientServer Server 
        {
            get 
            {
                // The parent must be a SystemElem whose ParentId leads to an AmbientServer; any
                // other shape yields null.
                var parent = AppObjects.Instance.GetAppObjectById(this.ParentId) as SystemElem;
                if (parent != null)
                {
                    return AppObjects.Instance.GetAppObjectById(parent.ParentId) as AmbientServer;
                }
                return null;
            }
        }
        public override int MaxNb 
        {
            get
            {
                // int.MaxValue leaves the input number with no practical upper bound.
                return int.MaxValue;
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Only turnOn and turnOff are offered here, although DoCommand also accepts
                // Switch.
                return new List<Order>()
                {
                    new Order (OrderKind.turnOn),
                    new Order (OrderKind.turnOff)
                };
            }
        }
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var res = new List<State>
                {
                    State.on
                };
                res.AddRange(base.PossibleStates);

                return res;
            }
        }
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType>
                {
                    LogType.turnOnState,
                    LogType.turnOffState
                };
                res.AddRange(base.PossibleLogTypes);

                return res;
            }
        }
        internal override void DoCommand(Order order)
        {
            // Server is resolved again inside each case, so every order costs one more walk up the
            // tree. Order kinds other than the three listed fall through with no effect.
            if (Server != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn: Server.TurnOnVirtualInput(this.IdAmbient); break;
                    case OrderKind.turnOff: Server.TurnOffVirtualInput(this.IdAmbient); break;
                    case OrderKind.Switch: Server.SwitchVirtualInput(this.IdAmbient); break;
                }
            }
        }
    }
}
