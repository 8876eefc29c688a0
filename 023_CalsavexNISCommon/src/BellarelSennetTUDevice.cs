/*
 * Defines the TU device on a Sennet network, with NetworkType 5 set through the node constructor.
 * Its diagnostics getter returns the same entries, in the same order, as the network controller's,
 * followed by the base class's list. Unlike the controller, it keeps the inherited PossibleOrders.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSennetTUDevice : BellarelSennetDevice
    {
        /// <summary>
        /// Avoids the node constructor chain, so NetworkType is not assigned 5 here.
        /// </summary>
        public BellarelSennetTUDevice() { }

        public BellarelSennetTUDevice(long parentId, BellarelDeviceNode n)
            : base(parentId, n)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Sensor-module indices 1 to 4 are Device1LostTelegrams, Device2LostTelegrams,
                // SystemError and SensorSignalBelowTolerance. The Tamper and Battery entries take
                // no index, and SystemError also appears under Tamper.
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
                // Own entries come first and base entries after, with duplicates kept; a fresh
                // list is built on each read.
                res.AddRange(base.PossibleDiagnostics);
                return res;
            }
        }
    }
}
