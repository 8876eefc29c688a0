/*
 * Base class for KaDe outputs that links each output to a controller through ContId. It offers on
 * and off orders but does not override DoCommand itself.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeOutputBase : Output, ILogicalChild
    {
        public long ContId { get; set; }

        public KaDeOutputBase()
        {
        }

        /// <summary>
        /// nb goes to the base Output constructor, and Nb is then set again from the same value.
        /// </summary>
        public KaDeOutputBase(string name, long parentId, long contId, int nb)
            : base(name, nb, parentId)
        {
            this.ContId = contId;
            this.Nb = nb;
        }

        /// <summary>
        /// Alias for ContId used through ILogicalChild. Its logical parent type is
        /// KaDeControlerBase.
        /// </summary>
        public long LogicalParentID
        {
            get
            {
                return this.ContId;
            }
            set
            {
                this.ContId = value;
            }
        }

        public Type TypeofParent
        {
            get { return typeof(KaDeControlerBase); }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                        {
                                new Order(OrderKind.turnOn),
                                new Order(OrderKind.turnOff)
                        };
            }
        }
    }
}
