/*
 * Defines the LTU device on a Sennet network; its node constructor gets NetworkType 5 from
 * BellarelSennetDevice. Its diagnostics are a fixed device list followed by the base class's list,
 * rebuilt on every read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSennetLTUDevice : BellarelSennetDevice
    {
        /// <summary>
        /// Bypasses the node constructor chain, so NetworkType is not set to 5 on this path.
        /// </summary>
        public BellarelSennetLTUDevice() { }

        public BellarelSennetLTUDevice(long parentId, BellarelDeviceNode n)
            : base(parentId, n)
        {

        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Sensor-module indices 1, 2 and 3 map to Device1LostTelegrams,
                // Device2LostTelegrams and SystemError, while the Tamper and Battery entries carry
                // no index. SystemError is listed under both SensorModule and Tamper.
                var res = new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.Device1LostTelegrams, BellarelDescriptionEnum.SensorModule, 1),
                    new PossibleDamageElement(BellarelTrouble.Device2LostTelegrams, BellarelDescriptionEnum.SensorModule, 2),
                    new PossibleDamageElement(BellarelTrouble.SystemError, BellarelDescriptionEnum.SensorModule, 3),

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
                // Appending after the local entries puts the base diagnostics last, and nothing is
                // de-duplicated. Because each read builds a new list, a caller cannot alter what
                // later reads return.
                res.AddRange(base.PossibleDiagnostics);
                return res;
            }
        }
    }
}
