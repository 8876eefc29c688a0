/*
 * Describes a deposit box device that offers two operator actions: opening its door, and releasing
 * a slot picked by number. The number of slots offered comes from the device's current child
 * objects. Both actions are carried out by the DoCommand method it inherits.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Depozitni saik device
    /// </summary>
    [System.Serializable]
    public class SaikDepositorDevice: SaikDevice
    {
        /// <summary>
        /// Mogucne akcije
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A new list is built on every read. The release order's range is given the child
                // count from keysList, so a box with 5 children builds NumericOrder(release, 1, 5,
                // 1).
                return new List<Order>
                {
                    new Order(OrderKind.openDoor),
                    new NumericOrder(OrderKind.release, 1, keysList.Count, 1)
                };
            }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public SaikDepositorDevice()
            : base()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parentId"></param>
        /// <param name="it"></param>
        public SaikDepositorDevice(string name, long parentId, SaikJsonDeviceItem it)
            : base(name, parentId, it)
        {
        }
    }
}
