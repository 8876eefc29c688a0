using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Saik alarm device koji se koristi za proveru potrage
    /// </summary>
    [Serializable]
    public class SaikAlarmStation : SaikDevice
    {
        /// <summary>
        ///  Mogucne akcije
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            // Always empty, so the alarm station offers no commands, including the openDoor that
            // SaikDevice.DoCommand handles.
            get { return new List<Order>(); }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public SaikAlarmStation()
            : base()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parentId"></param>
        /// <param name="it"></param>
        public SaikAlarmStation(string name, long parentId, SaikJsonDeviceItem it)
            : base(name, parentId, it)
        {
        }
    }
}
