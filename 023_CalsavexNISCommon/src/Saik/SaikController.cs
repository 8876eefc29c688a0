using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Saik kontroler
    /// </summary>
    [Serializable]
    public class SaikController: SaikDevice
    {
        /// <summary>
        ///  Mogucne akcije
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            // Always empty, so the controller offers no open commands even though it inherits
            // DoCommand.
            get { return new List<Order>(); }
        }

        /// <summary>
        /// Prazni konstruktor
        /// </summary>
        public SaikController()
            : base()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parentId"></param>
        /// <param name="it"></param>
        public SaikController(string name, long parentId, SaikJsonDeviceItem it)
            : base(name, parentId, it)
        {
        }
    }
}
