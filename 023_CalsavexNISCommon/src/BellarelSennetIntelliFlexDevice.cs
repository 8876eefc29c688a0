/*
 * Defines the IntelliFlex device on a Sennet network; when it is built from a node, it gets
 * NetworkType 5 from BellarelSennetDevice. Its diagnostics getter builds a device-specific list
 * and then appends whatever the base class reports, so the result combines both lists with its own
 * entries first.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSennetIntelliFlexDevice : BellarelSennetDevice
    {
        /// <summary>
        /// Does not run BellarelSennetDevice's node constructor, so this path does not set
        /// NetworkType to 5.
        /// </summary>
        public BellarelSennetIntelliFlexDevice() { }

        public BellarelSennetIntelliFlexDevice(long parentId, BellarelDeviceNode n)
            : base(parentId, n)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Sensor-module indices 1 to 3 carry Device2LostTelegrams, SystemError and
                // CommunicationLoss. SystemError is listed again under Tamper, so the trouble code
                // alone does not pick out a single entry.
                var res = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.Device2LostTelegrams, BellarelDescriptionEnum.SensorModule, 1),
                    new PossibleDamageElement(BellarelTrouble.SystemError, BellarelDescriptionEnum.SensorModule, 2),
                    new PossibleDamageElement(BellarelTrouble.CommunicationLoss, BellarelDescriptionEnum.SensorModule, 3),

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
                // Base entries go after the device's own. AddRange removes no duplicates, so any
                // entry the base also returns appears twice.
                res.AddRange(base.PossibleDiagnostics);
                return res;
            }
        }
    }
}
