/*
 * PWM channel of a LANController. Its orders are forwarded to the parent device, which is looked
 * up by ParentId and turns them into HTTP requests.
 */
using System;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerPWMOutput : PWMOutput
    {
        public LANControllerPWMOutput() { }

        public LANControllerPWMOutput(string name, int nb, long parentId) : base(name, nb, parentId) { }

        public override string DefaultNameDictionaryKey
        {
            get
            {
                return "PWMOutput";
            }
        }

        public override int MaxNb
        {
            get
            {
                // Four channels, matching the pwm, pwm1, pwm2 and pwm3 elements the parent reads.
                return 4;
            }
        }

        internal override void DoCommand(Order order)
        {
            AppObject parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);

            // Orders are dropped when the parent is missing or is not a LANController.
            if (parent is LANController)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        (parent as LANController).SetPWMOutputOnDevice(Nb, true);
                        break;
                    case OrderKind.turnOff:
                        (parent as LANController).SetPWMOutputOnDevice(Nb, false);
                        break;
                    case OrderKind.setDuty:
                        (parent as LANController).SetPWMDutyOnDevice(Nb, (order as NumericOrder).Value);
                        break;
                }
            }
        }
    }
}
