/*
 * Represents the VPRU CCC variant, inheriting the Serial setup and reporting the base diagnostics
 * plus an active monitoring fault and a second zone entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelCCCVPRUDevice : BellarelCCCDevice
    {
        /// <summary>
        /// Parameterless form for XML deserialization; sets no network type.
        /// </summary>
        public BellarelCCCVPRUDevice() : base() { }

        /// <summary>
        /// Chains to BellarelCCCDevice, which sets NetworkType to Serial.
        /// </summary>
        public BellarelCCCVPRUDevice(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n)
        {
        }

        /// <summary>
        /// Computed, so neither serialized nor compared.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Nine entries: the base seven plus T_Active_monitoring_fault in D_Common, placed
                // before T_NONE, and T_Input_RFL_fault as a second D_CCC_Zone entry with third
                // argument 2, after the zone entry with 1.
                return new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Power_fault, Bellarel.Enums.BellarelDescriptionEnum.D_Common),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Battery_fault, Bellarel.Enums.BellarelDescriptionEnum.D_Common),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Active_monitoring_fault, Bellarel.Enums.BellarelDescriptionEnum.D_Common),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_NONE, Bellarel.Enums.BellarelDescriptionEnum.D_Common),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_System_power_failure, Bellarel.Enums.BellarelDescriptionEnum.D_CCC),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Alarm_memory_overflow, Bellarel.Enums.BellarelDescriptionEnum.D_CCC),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Calibration_error, Bellarel.Enums.BellarelDescriptionEnum.D_CCC),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_NONE, Bellarel.Enums.BellarelDescriptionEnum.D_CCC_Zone, 1),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.T_Input_RFL_fault, Bellarel.Enums.BellarelDescriptionEnum.D_CCC_Zone, 2)
                };
            }
        }
    }
}
