/*
 * Defines the Perimitrax SM device on a Sennet network, with NetworkType 5 set through
 * BellarelSennetDevice's node constructor. It has the longest sensor-module catalogue of the
 * Sennet types here, with nine indexed entries. These are followed by the common Tamper and
 * Battery entries and then by the base class's diagnostics.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSennetPerimitraxSMDevice : BellarelSennetDevice
    {
        /// <summary>
        /// Does not chain to the node constructor, so NetworkType keeps its default instead of 5.
        /// </summary>
        public BellarelSennetPerimitraxSMDevice() { }

        public BellarelSennetPerimitraxSMDevice(long parentId, BellarelDeviceNode n)
            : base(parentId, n)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Indices 1 to 4 hold Device1LostTelegrams, Device2LostTelegrams, SystemError and
                // Device4LostTelegrams. PoeLostR1 to PoeLostR5 fill indices 5 to 9, so PoeLostRn
                // sits at n + 4; for example, PoeLostR3 is at 7. SystemError at index 3 is listed
                // again under Tamper with no index.
                var res = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.Device1LostTelegrams, BellarelDescriptionEnum.SensorModule, 1),
                    new PossibleDamageElement(BellarelTrouble.Device2LostTelegrams, BellarelDescriptionEnum.SensorModule, 2),
                    new PossibleDamageElement(BellarelTrouble.SystemError, BellarelDescriptionEnum.SensorModule, 3),
                    new PossibleDamageElement(BellarelTrouble.Device4LostTelegrams, BellarelDescriptionEnum.SensorModule, 4),
                    new PossibleDamageElement(BellarelTrouble.PoeLostR1, BellarelDescriptionEnum.SensorModule, 5),
                    new PossibleDamageElement(BellarelTrouble.PoeLostR2, BellarelDescriptionEnum.SensorModule, 6),
                    new PossibleDamageElement(BellarelTrouble.PoeLostR3, BellarelDescriptionEnum.SensorModule, 7),
                    new PossibleDamageElement(BellarelTrouble.PoeLostR4, BellarelDescriptionEnum.SensorModule, 8),
                    new PossibleDamageElement(BellarelTrouble.PoeLostR5, BellarelDescriptionEnum.SensorModule, 9),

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
                // The base list comes last and is merged without de-duplication. The returned list
                // is new on every read, so changing it affects no other caller.
                res.AddRange(base.PossibleDiagnostics);
                return res;
            }
        }
    }
}
