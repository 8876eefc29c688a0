/*
 * PWM output of the controller. SetValue stores the duty locally, while DoCommand sends turn-on,
 * turn-off and duty orders to the parent controller found by ParentId.
 */
using System;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4PWMOutput : PWMOutput
    {
       
        public LanControllerV4PWMOutput()
        {
        }

        public LanControllerV4PWMOutput(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
        }

        public override void SetValue ( double value )
            {
            // Sets Duty directly, without going through DoCommand or the parent controller.
            Duty = value;
            }

        public override string DefaultNameDictionaryKey
        {
            get { return "PWMOutput"; }
        }

        public override int MaxNb
        {
            get { return 3; }
        }

        internal override void DoCommand(Order order)
        {
            AppObject parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (parent is LanControllerV4)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        (parent as LanControllerV4).SetPWMOutputOnDevice(Nb, true);
                        break;
                    case OrderKind.turnOff:
                        (parent as LanControllerV4).SetPWMOutputOnDevice(Nb, false);
                        break;
                    // The order is read as a NumericOrder, and its Value is forwarded as the duty
                    // for this output's Nb; other kinds are ignored.
                    case OrderKind.setDuty:
                        (parent as LanControllerV4).SetPWMDutyOnDevice(Nb, (order as NumericOrder).Value);
                        break;
                }
            }
        }
    }
}
