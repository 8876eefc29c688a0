/*
 * Simulated output on a LAN controller, built on TinyControlOutput. DoCommand looks up the parent
 * by ParentId. It acts only if the parent is a LANControllerCentral and this output is connected,
 * and turns turnOn, turnOff and Switch into set or switch calls carrying this output's Id. Log
 * types extend the base set without the hardware-communication-loss type.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerOutputSim : TinyControlOutput,ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public List<StateValueDouble> ListStateValueDouble { get; set; }

        public LANControllerOutputSim() : base() { }

        public LANControllerOutputSim(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
            ListStateValueDouble = new List<StateValueDouble>();
        }
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The added types come first; List.Remove then drops only the first
                // communication-loss entry taken from the base list.
                List<LogType> list = new List<LogType>() {
                        LogType.trouble, LogType.sabotage,
                        LogType.troubleEnDefaut
                    };

                list.AddRange(base.PossibleLogTypes);
                list.Remove(LogType.lossOfHardwareCommunicationWithTheControlPanel);

                return list;

            }

        }

        internal override void DoCommand(Order order)
        {
            var texecom = SingletonBase<AppObjects>.Instance.GetAppObjectById(this.ParentId);
            // Orders are silently dropped when the parent is of another type or IsConnected is
            // false.
            if (texecom is LANControllerCentral && IsConnected)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        (texecom as LANControllerCentral).SetOutputOnDevice( Id, true);
                        break;

                    case OrderKind.turnOff:
                        (texecom as LANControllerCentral).SetOutputOnDevice(Id, false);
                        break;
                    case OrderKind.Switch:
                        bool currentVal = false;
                        // The switch target is the inverse of the current on state. If on equals
                        // BoolToInt(true), false is sent; any other stored value sends true.
                        if (States[State.on] == Tools.BoolToInt(true))
                        {
                            currentVal = true;
                        }
                        (texecom as LANControllerCentral).SwitchOutputOnDevice(Id, !currentVal);
                        break;

                    // Any other order kind is ignored.
                    default:
                        break;
                }
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Equal only for the exact same runtime type and Id.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
    }
}
