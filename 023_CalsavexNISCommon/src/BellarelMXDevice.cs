/*
 * Defines the MX device family. BellarelMXDevice sets NetworkType to SdmIpcc in its node
 * constructor and declares no diagnostics of its own. The MX5000, MX7000 and ZN subclasses each
 * supply their own diagnostics list, and BellarelDevice turns that list into damage strings and
 * trouble handling.
 */
using System;
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using Logs.Enum;

namespace Calsavex.NIS.Common
    {
    /// <summary>
    /// With no diagnostics of its own, this device's damage string list holds only CONNECTION, and
    /// no sabotage entry is added.
    /// </summary>
    [Serializable]
    public class BellarelMXDevice : BellarelDevice
        {
        public BellarelMXDevice() : base()
            {

            }
        public BellarelMXDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
            {
            // The parameterless constructor leaves NetworkType unset.
            NetworkType = (int)Bellarel.Enums.eBellarelNetworkType.SdmIpcc;
            }
        }
    [Serializable]
    public class BellarelMX5000Device : BellarelMXDevice
        {
        public BellarelMX5000Device() : base()
            {
            }
        public BellarelMX5000Device(long parentId, BellarelDeviceNode n) : base(parentId, n)
            {

            }
        /// <summary>
        /// Four entries, followed by the inherited list, which is empty because BellarelMXDevice
        /// does not override PossibleDiagnostics. The resulting damage strings are CONNECTION,
        /// SECURITY_MODE_CHANGED, SABOTAGE, then the other three.
        /// </summary>
        public override List<PossibleDamageElement> PossibleDiagnostics
            {
            get
                {
                var dPossibleDamages = new List<PossibleDamageElement>
                    {
                    new PossibleDamageElement(BellarelTrouble.SECURITY_MODE_CHANGED, BellarelDescriptionEnum.ONLY_BELLAREL),
                    new PossibleDamageElement(BellarelTrouble.RELAY2_NOT_CONFIGURED, BellarelDescriptionEnum.IPCC, 1),
                    new PossibleDamageElement(BellarelTrouble.PLC_NOT_CONFIGURED, BellarelDescriptionEnum.IPCC, 2),
                    new PossibleDamageElement(BellarelTrouble.EPROM_NOT_CONFIGURED, BellarelDescriptionEnum.IPCC, 3),
                    };
                dPossibleDamages.AddRange(base.PossibleDiagnostics);
                return dPossibleDamages;
                }
            }
        }

    [Serializable]
    public class BellarelMX7000Device : BellarelMXDevice
        {
        public BellarelMX7000Device() : base()
            {
            }
        public BellarelMX7000Device(long parentId, BellarelDeviceNode n) : base(parentId, n)
            {

            }
        /// <summary>
        /// Same four troubles as the MX5000, but RELAY2_NOT_CONFIGURED comes first. SABOTAGE is
        /// therefore placed after it in the generated damage strings.
        /// </summary>
        public override List<PossibleDamageElement> PossibleDiagnostics
            {
            get
                {
                var dPossibleDamages = new List<PossibleDamageElement>
                    {
                    new PossibleDamageElement(BellarelTrouble.RELAY2_NOT_CONFIGURED, BellarelDescriptionEnum.IPCC, 1),
                    new PossibleDamageElement(BellarelTrouble.SECURITY_MODE_CHANGED, BellarelDescriptionEnum.ONLY_BELLAREL),
                    new PossibleDamageElement(BellarelTrouble.PLC_NOT_CONFIGURED, BellarelDescriptionEnum.IPCC, 2),
                    new PossibleDamageElement(BellarelTrouble.EPROM_NOT_CONFIGURED, BellarelDescriptionEnum.IPCC, 3),
                    };
                dPossibleDamages.AddRange(base.PossibleDiagnostics);
                return dPossibleDamages;
                }
            }
        }

    [Serializable]
    public class BellarelMXZNDevice : BellarelMXDevice
        {
        public BellarelMXZNDevice() : base()
            {
            }
        public BellarelMXZNDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
            {

            }
        /// <summary>
        /// Two entries. This gives the four damage strings CONNECTION, SYNCHRONIZATION_ERROR,
        /// SABOTAGE and SECURITY_MODE_CHANGED.
        /// </summary>
        public override List<PossibleDamageElement> PossibleDiagnostics
            {
            get
                {
                var dPossibleDamages = new List<PossibleDamageElement>
                    {
                    new PossibleDamageElement(BellarelTrouble.SYNCHRONIZATION_ERROR, BellarelDescriptionEnum.IPCC, 1),
                    new PossibleDamageElement(BellarelTrouble.SECURITY_MODE_CHANGED, BellarelDescriptionEnum.ONLY_BELLAREL),
                    };
                dPossibleDamages.AddRange(base.PossibleDiagnostics);
                return dPossibleDamages;
                }
            }
        }
    }
