/*
 * Defines the VOE device types. BellarelVOEDevice sets NetworkType to VoeIpcc in its node
 * constructor and has no diagnostics of its own. BellarelVOEIPCCDevice inherits that network type
 * and adds five diagnostics for the base class to use.
 */
using System;
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Common.Nodes;
using Bellarel.Enums;
namespace Calsavex.NIS.Common
    {
    /// <summary>
    /// Without diagnostics, only CONNECTION appears in its damage strings.
    /// </summary>
    [Serializable]
    public class BellarelVOEDevice : BellarelDevice
        {
        public BellarelVOEDevice() : base()
            {
            }

        public BellarelVOEDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
            {
            NetworkType = (int)Bellarel.Enums.eBellarelNetworkType.VoeIpcc;
            }
        }

    [Serializable]
    public class BellarelVOEIPCCDevice : BellarelVOEDevice
        {
        public BellarelVOEIPCCDevice() : base()
            {
            }
        public BellarelVOEIPCCDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
            {
            }

        /// <summary>
        /// The trailing numbers are 1 to 4. SECURITY_MODE_CHANGED uses ONLY_BELLAREL and has no
        /// number.
        /// </summary>
        public override List<PossibleDamageElement> PossibleDiagnostics
            {
            get
                {
                var dPossibleDamages = new List<PossibleDamageElement>
                    {
                    new PossibleDamageElement(BellarelTrouble.SECURITY_MODE_CHANGED, BellarelDescriptionEnum.ONLY_BELLAREL),
                    new PossibleDamageElement(BellarelTrouble.INTERNAL_ERROR, BellarelDescriptionEnum.IPCC, 1),
                    new PossibleDamageElement(BellarelTrouble.CAMERA_CONNECTION, BellarelDescriptionEnum.IPCC, 2),
                    new PossibleDamageElement(BellarelTrouble.CAMERA, BellarelDescriptionEnum.IPCC, 3),
                    new PossibleDamageElement(BellarelTrouble.TRELLIS_CONNECTION, BellarelDescriptionEnum.IPCC, 4),
                    };
                // The inherited list is empty, so the damage strings are CONNECTION,
                // SECURITY_MODE_CHANGED, SABOTAGE, then the four IPCC troubles.
                dPossibleDamages.AddRange(base.PossibleDiagnostics);
                return dPossibleDamages;
                }
            }
        }
    }
