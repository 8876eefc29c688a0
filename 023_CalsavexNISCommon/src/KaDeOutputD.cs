/*
 * Relay output of a KaDe controller that turns on/off orders into calls on that controller. ContId
 * identifies the controller and also serves as the logical parent id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeOutputD : Output, ILogicalChild
    {
        public long ContId { get; set; }

        public KaDeOutputD() : base() { }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>() { new Order(OrderKind.turnOn), new Order(OrderKind.turnOff) };
            }
        }

        /// <summary>
        /// Looks the controller up by ContId and acts only when it is a KaDeControlerD; otherwise
        /// the order is ignored. turnOn and turnOff map to ToggleOnOutput and ToggleOffOutput with
        /// this output's number.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            KaDeControlerD cont = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ContId) as KaDeControlerD;
            if (cont != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        cont.ToggleOnOutput(this.Nb);
                        break;

                    case OrderKind.turnOff:
                        cont.ToggleOffOutput(this.Nb); ;
                        break;
                }
            }
        }

        public KaDeOutputD(string name, long parentId, long contId, int nb)
            : base(name, nb, parentId)
        {
            ContId = contId;
        }

        #region ILogicalChild Members
        /// <summary>
        /// Reads and writes ContId, so changing the logical parent also changes the controller that
        /// DoCommand sends orders to.
        /// </summary>
        public long LogicalParentID
        {
            get
            {
                return ContId;
            }
            set
            {
                ContId = value;
            }
        }

        public Type TypeofParent
        {
            get { return typeof(KaDeControlerBase); }
        }

        /// <summary>
        /// Users cannot edit the name. KaDeControlerD.AddOutputs copies it from the database row
        /// when it differs.
        /// </summary>
        public override bool NameIsEditable
        {
            get { return false; }
        }
        #endregion
    }
}
