/*
 * Declares the FiberPatrol SU device type. Construction and state stay in
 * BellarelFiberPatrolDevice, and this class only supplies its own diagnostic catalogue. That
 * catalogue matches the RSU device's entry for entry: four Tamper and Battery entries followed by
 * ten indexed sensor-module zone faults.
 */
using System;
using System.Collections.Generic;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelFiberPatrolSU : BellarelFiberPatrolDevice
    {
        /// <summary>
        /// Keeps base defaults and provides the public no-argument constructor that XmlSerializer
        /// requires.
        /// </summary>
        public BellarelFiberPatrolSU() { }

        public BellarelFiberPatrolSU(long parentId, BellarelDeviceNode n)
            : base(parentId, n)
        {
        }

        /// <summary>
        /// Rebuilt on every read and never merged with base.PossibleDiagnostics; XmlIgnore leaves
        /// it out of serialized XML. Each CardFaultedZoneN gets SensorModule index N, so the
        /// indices run from 1 to 10. HardwareTemperatureTooHigh appears under both Tamper and
        /// Battery.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics =>
            new List<PossibleDamageElement>()
        {
            new PossibleDamageElement(BellarelTrouble.HardwareTemperatureTooHigh, BellarelDescriptionEnum.Tamper),
            new PossibleDamageElement(BellarelTrouble.MeshSecurityDeviceRemoved, BellarelDescriptionEnum.Tamper),
            new PossibleDamageElement(BellarelTrouble.MeshSecurityDeviceRemovedWhenArmed, BellarelDescriptionEnum.Tamper),

            new PossibleDamageElement(BellarelTrouble.HardwareTemperatureTooHigh, BellarelDescriptionEnum.Battery),

            new PossibleDamageElement(BellarelTrouble.CardFaultedZone1, BellarelDescriptionEnum.SensorModule, 1),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone2, BellarelDescriptionEnum.SensorModule, 2),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone3, BellarelDescriptionEnum.SensorModule, 3),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone4, BellarelDescriptionEnum.SensorModule, 4),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone5, BellarelDescriptionEnum.SensorModule, 5),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone6, BellarelDescriptionEnum.SensorModule, 6),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone7, BellarelDescriptionEnum.SensorModule, 7),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone8, BellarelDescriptionEnum.SensorModule, 8),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone9, BellarelDescriptionEnum.SensorModule, 9),
            new PossibleDamageElement(BellarelTrouble.CardFaultedZone10, BellarelDescriptionEnum.SensorModule, 10),
        };
    }
}
