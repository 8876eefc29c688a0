using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// QUASAREN output point; turning it on or off is passed to the parent QUASAREN by port number.
    /// </summary>
    [Serializable]
    public class QUASARENOutput : Output, INMSElem
    {
        public int QUASARENId { get; set; }

        public int OwnerQUASARENId { get; set; }

        public string Path { get; set; }

        public QUASARENOutput() : base() { }
        public QUASARENOutput(string name, int nb, long parentId, int quasaRenId, int ownerQUASARENId, string path) : base(name,nb, parentId)
        {
            QUASARENId = quasaRenId;
            OwnerQUASARENId = ownerQUASARENId;
            Path = path;
        }

        internal override void DoCommand(Order order)
        {
            // Commands take effect only when the parent object is an QUASAREN; any other parent, or
            // none, ignores them silently.
            var par = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);


            if (par is QUASAREN)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        (par as QUASAREN).TurnOnPort(Nb);
                        break;
                    case OrderKind.turnOff:
                        (par as QUASAREN).TurnOffPort(Nb);
                        break;
                }
            }
        }


        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order> { new Order(OrderKind.turnOff), new Order(OrderKind.turnOn) };
            }

        }

    }
}
