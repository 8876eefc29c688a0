/*
 * SaikContainer is a serializable SaikDeviceChild that differs from its base only by offering no
 * orders.
 */
using Calsavex.NIS.Common.Collections;
using IntegrationsCommunication.REST.Saik.JsonDto;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common.Saik
{
    [Serializable]
    public class SaikContainer: SaikDeviceChild
    {
        /// <summary>
        /// Returns a new empty list on each call. XmlIgnore keeps XmlSerializer from writing this
        /// property.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get { return new List<Order>(); }
        }

        public SaikContainer()
            : base()
        {
        }

        public SaikContainer(string name, long parent, SaikJsonKeyItem it)
            : base(name, parent, it)
        {
        }
    }
}
