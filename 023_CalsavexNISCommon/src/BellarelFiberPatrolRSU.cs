/*
 * Declares the FiberPatrol RSU device type. It adds nothing to BellarelFiberPatrolDevice except a
 * fixed catalogue of the diagnostics the device can report. The catalogue maps each trouble code
 * to a description category and, for sensor-module entries, to an integer index. All construction
 * state comes from the base class.
 */
using System;
using System.Collections.Generic;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelFiberPatrolRSU : BellarelFiberPatrolDevice
    {
        /// <summary>
        /// Keeps every field at its base default, and gives XmlSerializer the public parameterless
        /// constructor it needs to create instances.
        /// </summary>
        public BellarelFiberPatrolRSU() { }

        public BellarelFiberPatrolRSU(long parentId, BellarelDeviceNode n)
            : base(parentId, n)
        {
        }

        /// <summary>
        /// Each read builds a fresh list, so callers may change it without affecting later reads,
        /// and the list does not include base.PossibleDiagnostics. XmlIgnore keeps it out of XML
        /// output. HardwareTemperatureTooHigh is listed twice, once under Tamper and once under
        /// Battery. Zone faults map CardFaultedZoneN to SensorModule with index N; for example,
        /// CardFaultedZone7 gets 7.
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
