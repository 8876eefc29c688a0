/*
 * Defines the network controller on a Sennet network. It declares that it accepts no orders and
 * reports a controller-specific diagnostic list followed by the base class's list. Both properties
 * build new collections on every read.
 */
using System;
using System.Collections.Generic;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSennetNetworkControllerDevice : BellarelSennetDevice
    {
        /// <summary>
        /// Returns an empty list, never null, so callers can enumerate it without a check; each
        /// read allocates a new list.
        /// </summary>
        public override IEnumerable<Order> PossibleOrders => new List<Order>();

        /// <summary>
        /// Skips the node constructor chain, so this path does not set NetworkType to 5.
        /// </summary>
        public BellarelSennetNetworkControllerDevice()
        {
        }

        public BellarelSennetNetworkControllerDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Adds SensorSignalBelowTolerance as sensor-module index 4, after the same three
                // indexed entries the LTU device lists. SystemError appears under both
                // SensorModule and Tamper.
                var res = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.Device1LostTelegrams, BellarelDescriptionEnum.SensorModule, 1),
                    new PossibleDamageElement(BellarelTrouble.Device2LostTelegrams, BellarelDescriptionEnum.SensorModule, 2),
                    new PossibleDamageElement(BellarelTrouble.SystemError, BellarelDescriptionEnum.SensorModule, 3),
                    new PossibleDamageElement(BellarelTrouble.SensorSignalBelowTolerance, BellarelDescriptionEnum.SensorModule, 4),
                    new PossibleDamageElement(BellarelTrouble.HardwareEnclosureIsOpen, BellarelDescriptionEnum.Tamper),
                    new PossibleDamageElement(BellarelTrouble.HardwareEnclosureHasBeenOpen, BellarelDescriptionEnum.Tamper),
                    new PossibleDamageElement(BellarelTrouble.MeshSecurityDeviceRemoved, BellarelDescriptionEnum.Tamper),
                    new PossibleDamageElement(BellarelTrouble.MeshSecurityDeviceRemovedWhenArmed, BellarelDescriptionEnum.Tamper),
                    new PossibleDamageElement(BellarelTrouble.SystemError, BellarelDescriptionEnum.Tamper),
                    new PossibleDamageElement(BellarelTrouble.HardwareTemperatureTooHigh, BellarelDescriptionEnum.Battery),
                    new PossibleDamageElement(BellarelTrouble.HardwareLowBattery2H, BellarelDescriptionEnum.Battery),
                    new PossibleDamageElement(BellarelTrouble.HardwareLowBattery8H, BellarelDescriptionEnum.Battery),
                    new PossibleDamageElement(BellarelTrouble.HardwareBatteryFailureWarning, BellarelDescriptionEnum.Battery),
                };
                // Base entries are appended after these without any de-duplication.
                res.AddRange(base.PossibleDiagnostics);
                return res;
            }
        }
    }
}
