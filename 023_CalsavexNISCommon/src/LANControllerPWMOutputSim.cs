/*
 * A simulated PWM output that forwards orders to its parent controller. Turn on, turn off and set
 * duty orders go to the parent, looked up by ParentId in the global AppObjects. If the parent is
 * not a LANControllerCentral, or the order is of another kind, nothing happens. It adds dutyCycle
 * to the base log types and treats another element as the same only when the runtime type and Id
 * both match.
 */
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class LANControllerPWMOutputSim : PWMOutput, ISimulator, INotLicensed
    {
        #region new XmlIgnore

        [XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        #endregion //new XmlIgnore

        #region NoXmlIgnore

        /// <summary>
        /// Only the named constructor creates this list; the parameterless one leaves it null.
        /// </summary>
        public List<StateValueDouble> ListStateValueDouble { get; set; }

        #endregion //NoXmlIgnore

        #region cTor
        public LANControllerPWMOutputSim()
        {
        }

        public LANControllerPWMOutputSim(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
            ListStateValueDouble = new List<StateValueDouble>();
        }
        #endregion //cTor

        #region IOrderable Members
        internal override void DoCommand(Order order)
        {
            // The parent is looked up again on every command rather than cached.
            var parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (parent is LANControllerCentral)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        ((LANControllerCentral)parent).SetOutputOnDevice(Id, true);
                        break;
                    case OrderKind.turnOff:
                        ((LANControllerCentral)parent).SetOutputOnDevice(Id, false);
                        break;
                    case OrderKind.setDuty:
                        ((LANControllerCentral)parent).SetPWMDutyOnDevice(this, (order as NumericOrder).Value);
                        break;
                }
            }
        }
        #endregion //IOrderable Members

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var types = new List<LogType> { LogType.dutyCycle };
                types.AddRange(base.PossibleLogTypes);
                return types;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // An exact runtime-type match is required, so a subclass instance with the same Id
            // does not match.
            return objectToCompare.GetType() == GetType() && objectToCompare.Id == Id;
        }
    }
}
