/*
 * A Bellarel device on the Starcom network type. Its node constructor sets NetworkType, and its
 * diagnostics list declares the troubles the base class turns into damage and tamper handling.
 */
using System;
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
    {
    [Serializable]
    public class BellarelStarcomDevice : BellarelDevice
        {
        public BellarelStarcomDevice() : base()
            {
            }
        public BellarelStarcomDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
            {
            NetworkType = (int)Bellarel.Enums.eBellarelNetworkType.Starcom;
            }
        /// <summary>
        /// Nine entries. Three are STARCOP_NETWORK entries without a number, one is the
        /// ONLY_BELLAREL security mode entry, and five are IPCC entries numbered 1 to 5. With the
        /// empty base list appended, the generated damage strings number eleven: CONNECTION, the
        /// nine descriptions and SABOTAGE.
        /// </summary>
        public override List<PossibleDamageElement> PossibleDiagnostics
            {
            get
                {
                var dPossibleDamages = new List<PossibleDamageElement>
                    {
                    new PossibleDamageElement(BellarelTrouble.SK1_MANIPULATION, BellarelDescriptionEnum.STARCOP_NETWORK),
                    new PossibleDamageElement(BellarelTrouble.SK2_MANIPULATION, BellarelDescriptionEnum.STARCOP_NETWORK),
                    new PossibleDamageElement(BellarelTrouble.UNDEFINED, BellarelDescriptionEnum.STARCOP_NETWORK),
                    new PossibleDamageElement(BellarelTrouble.SECURITY_MODE_CHANGED, BellarelDescriptionEnum.ONLY_BELLAREL),
                    new PossibleDamageElement(BellarelTrouble.DEV_INTERNAL_ERROR, BellarelDescriptionEnum.IPCC, 1),
                    new PossibleDamageElement(BellarelTrouble.CAM_CONNECTION, BellarelDescriptionEnum.IPCC, 2),
                    new PossibleDamageElement(BellarelTrouble.CAM_ERROR, BellarelDescriptionEnum.IPCC, 3),
                    new PossibleDamageElement(BellarelTrouble.TRELLIS_ERROR, BellarelDescriptionEnum.IPCC, 4),
                    new PossibleDamageElement(BellarelTrouble.POWER_FAULT, BellarelDescriptionEnum.IPCC, 5),
                    };
                dPossibleDamages.AddRange(base.PossibleDiagnostics);
                return dPossibleDamages;
                }
            }
        }
    }
