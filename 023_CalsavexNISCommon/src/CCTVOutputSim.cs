/*
 * Simulated CCTV output whose turn-on and turn-off orders are not applied directly but sent to the
 * parent CCTVCentral, which sets the on state for this output's Id. It offers exactly those two
 * orders and adds output log types while removing forced. Two objects count as the same only when
 * runtime type and Id match.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]	
    public class CCTVOutputSim : Output, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public System.Collections.Generic.List<StateValueDouble> ListStateValueDouble { get; set; }

        /// <summary>
        /// Parameterless constructor for serializers. It leaves ListStateValueDouble null.
        /// </summary>
        public CCTVOutputSim()
        {
            
        }

        public CCTVOutputSim(string name, int nb, long parentId) : base(name, nb, parentId)
        {
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var list = new System.Collections.Generic.List<Logs.Enum.LogType>()
                {
                    Logs.Enum.LogType.key_Pressed,
                    Logs.Enum.LogType.stateAtStart,
                    Logs.Enum.LogType.outputActivated,
                    Logs.Enum.LogType.outputNotActive
                };
                list.AddRange(base.PossibleLogTypes);
                // Forced is dropped after the merge, so base log types cannot bring it back.
                list.Remove(Logs.Enum.LogType.forced);
                return list;
            }
        }

        internal override void DoCommand(Order order)
        {
            // The parent is looked up by ParentId on every call. If it is missing or not a
            // CCTVCentral, the order is dropped silently, as are order kinds other than turnOn and
            // turnOff.
            AppObject controler = SingletonAppObjects.Instance.GetAppObjectById(ParentId);
            if (controler is CCTVCentral)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        ((CCTVCentral)controler).TurnOnPort(Id);
                        break;
                    case OrderKind.turnOff:
                        ((CCTVCentral)controler).TurnOffPort(Id);
                        break;
                }
            } 

        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Base orders are not included.
                return new System.Collections.Generic.List<Order> { new Order(OrderKind.turnOff), new Order(OrderKind.turnOn) };
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
    }
}
