/*
 * Supplies the possible diagnostics for one BellarelSilverDevice type, building the list step by
 * step on every read of PossibleDiagnostics. Fixed Trouble and Warning entries come first. Next
 * come StatusTrouble entries numbered 1 to 9, then two loops that fill 10 to 109, two threshold
 * entries, and six entries with four numbers each. In all the getter returns 126 entries, whose
 * StatusTrouble numbers run from 1 to 135 without gaps.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSilverLM1000 : BellarelSilverDevice
    {
        #region static

        /// <summary>
        /// Parameterless constructor, public so that XmlSerializer can create the object.
        /// </summary>
        public BellarelSilverLM1000()
        {
        }

        /// <summary>
        /// Forwards the parent id and the device node to the base constructor and adds nothing.
        /// </summary>
        public BellarelSilverLM1000(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
        }

        #endregion //static

        #region BellarelDevice

        /// <summary>
        /// XmlIgnore keeps this code-built list out of the XML, and there is no setter to restore
        /// it.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // A fresh list is built per read, so callers may change the result without
                // affecting anyone else.
                var diagnostics = new List<PossibleDamageElement>();
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.ControllerBoardCommunicationFailed, BellarelDescriptionEnum.Trouble));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.NetworkCommunicationFailure, BellarelDescriptionEnum.Trouble));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.CannotBeAddedToArmedZone, BellarelDescriptionEnum.Trouble));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.FanctionalityRestrictedDueToLEDBrightnessConfiguration, BellarelDescriptionEnum.Trouble));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.NoHumanTargetDetected, BellarelDescriptionEnum.Trouble));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.FIRMWARE_DEVICE_INCOMPATIBLE, BellarelDescriptionEnum.Warning));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.ImageSizePixels, BellarelDescriptionEnum.Warning));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.ImageSizeFeet, BellarelDescriptionEnum.Warning));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.VIDEO_NO_MULTICAST_RECEIVED, BellarelDescriptionEnum.Warning));

                // Numbered StatusTrouble entries start here at 1. NoHumanTargetDetected also has
                // an unnumbered Trouble entry above.
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.NoHumanTargetDetected, BellarelDescriptionEnum.StatusTrouble, 1));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.ReferenceRegions1, BellarelDescriptionEnum.StatusTrouble, 2));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.ReferenceRegions2, BellarelDescriptionEnum.StatusTrouble, 3));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.DETECTION_ZONE_OBSTRUCTED, BellarelDescriptionEnum.StatusTrouble, 4));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.HVFTargetSpeeds, BellarelDescriptionEnum.StatusTrouble, 5));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.IncomingHumanTarget1, BellarelDescriptionEnum.StatusTrouble, 6));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.IncomingHumanTarget2, BellarelDescriptionEnum.StatusTrouble, 7));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.EnterExitZonesOverlap, BellarelDescriptionEnum.StatusTrouble, 8));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.DetectionZoneNumber, BellarelDescriptionEnum.StatusTrouble, 9));

                // Even numbers from 10 to 108 go to TargetSpeedSlow: (108 - 10) / 2 + 1 gives 50
                // entries.
                for (int i = 10; i <= 108; i += 2)
                {
                    diagnostics.Add(new PossibleDamageElement(BellarelTrouble.TargetSpeedSlow, BellarelDescriptionEnum.StatusTrouble, i));
                }

                // Odd numbers from 11 to 109 go to TargetSpeedFast, also 50 entries, so each slow
                // number n pairs with the fast number n + 1, for example 10 with 11. All slow
                // entries are added before any fast one, so the list order differs from the number
                // order.
                for (int i = 11; i <= 109; i += 2)
                {
                    diagnostics.Add(new PossibleDamageElement(BellarelTrouble.TargetSpeedFast, BellarelDescriptionEnum.StatusTrouble, i));
                }

                // Fixed numbers resume at 110, directly after the last loop value, 109.
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.THRESHOLD_P, BellarelDescriptionEnum.StatusTrouble, 110));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.THRESHOLD_NP, BellarelDescriptionEnum.StatusTrouble, 111));

                // The six SVA and SVH entries interleave with a step of six. SVAValue1P gets 112
                // plus 6 times 0 to 3, giving 112, 118, 124 and 130, and the six lists together
                // cover 112 through 135 once each.
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.SVAValue1P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 112, 118, 124, 130 }));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.SVAValue2P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 113, 119, 125, 131 }));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.SVAValue3P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 114, 120, 126, 132 }));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.SVAValue4P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 115, 121, 127, 133 }));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.SVHValue1P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 116, 122, 128, 134 }));
                diagnostics.Add(new PossibleDamageElement(BellarelTrouble.SVHValue2P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 117, 123, 129, 135 }));

                return diagnostics;
            }
        }

        #endregion BellarelDevice
    }
}
