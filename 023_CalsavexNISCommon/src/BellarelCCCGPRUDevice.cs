/*
 * Represents the GPRU CCC variant, which inherits the Serial setup and reports a shorter
 * diagnostic list than the base device.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelCCCGPRUDevice : BellarelCCCDevice
    {

        /// <summary>
        /// Parameterless form for XML deserialization; sets no network type.
        /// </summary>
        public BellarelCCCGPRUDevice() : base() { }

        /// <summary>
        /// Chains to BellarelCCCDevice, which sets NetworkType to Serial.
        /// </summary>
        public BellarelCCCGPRUDevice(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Five entries only: unlike the base list it has neither T_NONE entry, so there is
                // no D_Common placeholder and no D_CCC_Zone entry at all.
                return new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Power_fault, Bellarel.Enums.BellarelDescriptionEnum.D_Common),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Battery_fault, Bellarel.Enums.BellarelDescriptionEnum.D_Common),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_System_power_failure, Bellarel.Enums.BellarelDescriptionEnum.D_CCC),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Alarm_memory_overflow, Bellarel.Enums.BellarelDescriptionEnum.D_CCC),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Calibration_error, Bellarel.Enums.BellarelDescriptionEnum.D_CCC),
                };
            }
        }
    }
}
