/*
 * Overrides PossibleDiagnostics for one BellarelSilverDevice type, returning a list of trouble
 * entries built from code on each read. The entries are the same as those of
 * BellarelSilverFlexZone20 and BellarelSilverFlexZone4. Unnumbered Trouble and Warning entries
 * come first, then StatusTrouble entries that use the numbers 1 through 43, six of them through
 * four-number lists. Both constructors pass straight to the base, leaving all state there.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Marked for runtime serialization. No fields are added here, so only the base type's state is
    /// serialized.
    /// </summary>
    [Serializable]
    public class BellarelSilverFlexZone60 : BellarelSilverDevice
    {
        #region static

        /// <summary>
        /// Public parameterless constructor, required by XmlSerializer to create the object before
        /// setting its properties.
        /// </summary>
        public BellarelSilverFlexZone60()
        {
        }

        /// <summary>
        /// Gives the parent id and the device node to the base constructor and does nothing
        /// further.
        /// </summary>
        public BellarelSilverFlexZone60(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
        }

        #endregion //static

        #region BellarelDevice

        /// <summary>
        /// XmlIgnore leaves this list out of XML output. It is recomputed from code and cannot be
        /// set back on read.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            // Builds a separate list per call, so a caller modifying the returned list cannot
            // alter what the next call returns.
            get
            {
                // Each StatusTrouble number from 1 to 43 is used exactly once. The six SVA and SVH
                // entries share the range 19 to 42 by stepping six: SVAValue3P has 21, 27, 33 and
                // 39, and SVHValue1P has 23, 29, 35 and 41. HVFTargetSpeeds comes next at 43. The
                // unnumbered block repeats some troubles that appear again with numbers, such as
                // ImageSizeFeet as a Warning and as StatusTrouble 11.
                return new List<PossibleDamageElement>
                {
                    new PossibleDamageElement(BellarelTrouble.ControllerBoardCommunicationFailed, BellarelDescriptionEnum.Trouble),
                    new PossibleDamageElement(BellarelTrouble.NetworkCommunicationFailure, BellarelDescriptionEnum.Trouble),
                    new PossibleDamageElement(BellarelTrouble.CannotBeAddedToArmedZone, BellarelDescriptionEnum.Trouble),
                    new PossibleDamageElement(BellarelTrouble.FanctionalityRestrictedDueToLEDBrightnessConfiguration, BellarelDescriptionEnum.Trouble),
                    new PossibleDamageElement(BellarelTrouble.NoHumanTargetDetected, BellarelDescriptionEnum.Trouble),
                    new PossibleDamageElement(BellarelTrouble.FIRMWARE_DEVICE_INCOMPATIBLE, BellarelDescriptionEnum.Warning),
                    new PossibleDamageElement(BellarelTrouble.ImageSizePixels, BellarelDescriptionEnum.Warning),
                    new PossibleDamageElement(BellarelTrouble.ImageSizeFeet, BellarelDescriptionEnum.Warning),
                    new PossibleDamageElement(BellarelTrouble.VIDEO_NO_MULTICAST_RECEIVED, BellarelDescriptionEnum.Warning),

                    new PossibleDamageElement(BellarelTrouble.NoHumanTargetDetected, BellarelDescriptionEnum.StatusTrouble, 1),
                    new PossibleDamageElement(BellarelTrouble.ReferenceRegions1, BellarelDescriptionEnum.StatusTrouble, 2),
                    new PossibleDamageElement(BellarelTrouble.ReferenceRegions2, BellarelDescriptionEnum.StatusTrouble, 3),
                    new PossibleDamageElement(BellarelTrouble.DiagnosticActive, BellarelDescriptionEnum.StatusTrouble, 4),
                    new PossibleDamageElement(BellarelTrouble.IncomingHumanTarget1, BellarelDescriptionEnum.StatusTrouble, 5),
                    new PossibleDamageElement(BellarelTrouble.IncomingHumanTarget2, BellarelDescriptionEnum.StatusTrouble, 6),
                    new PossibleDamageElement(BellarelTrouble.SpatialDetectionRegionCurtailedToViewCoverage, BellarelDescriptionEnum.StatusTrouble, 7),
                    new PossibleDamageElement(BellarelTrouble.ObstrutctedViewTimer, BellarelDescriptionEnum.StatusTrouble, 8),
                    new PossibleDamageElement(BellarelTrouble.DetectionZoneNumber, BellarelDescriptionEnum.StatusTrouble, 9),
                    new PossibleDamageElement(BellarelTrouble.ImageSizePixels, BellarelDescriptionEnum.StatusTrouble, 10),
                    new PossibleDamageElement(BellarelTrouble.ImageSizeFeet, BellarelDescriptionEnum.StatusTrouble, 11),
                    new PossibleDamageElement(BellarelTrouble.ViewTooCludddyDisableDays, BellarelDescriptionEnum.StatusTrouble, 12),
                    new PossibleDamageElement(BellarelTrouble.ViewCoverage1, BellarelDescriptionEnum.StatusTrouble, 13),
                    new PossibleDamageElement(BellarelTrouble.ViewCoverage2, BellarelDescriptionEnum.StatusTrouble, 14),
                    new PossibleDamageElement(BellarelTrouble.ViewCoverage3, BellarelDescriptionEnum.StatusTrouble, 15),
                    new PossibleDamageElement(BellarelTrouble.ViewCoverage4, BellarelDescriptionEnum.StatusTrouble, 16),
                    new PossibleDamageElement(BellarelTrouble.THRESHOLD_P, BellarelDescriptionEnum.StatusTrouble, 17),
                    new PossibleDamageElement(BellarelTrouble.THRESHOLD_NP, BellarelDescriptionEnum.StatusTrouble, 18),
                    new PossibleDamageElement(BellarelTrouble.SVAValue1P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 19, 25, 31, 37 }),
                    new PossibleDamageElement(BellarelTrouble.SVAValue2P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 20, 26, 32, 38 }),
                    new PossibleDamageElement(BellarelTrouble.SVAValue3P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 21, 27, 33, 39 }),
                    new PossibleDamageElement(BellarelTrouble.SVAValue4P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 22, 28, 34, 40 }),
                    new PossibleDamageElement(BellarelTrouble.SVHValue1P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 23, 29, 35, 41 }),
                    new PossibleDamageElement(BellarelTrouble.SVHValue2P, BellarelDescriptionEnum.StatusTrouble, new List<int> { 24, 30, 36, 42 }),
                    new PossibleDamageElement(BellarelTrouble.HVFTargetSpeeds, BellarelDescriptionEnum.StatusTrouble, 43)
                };
            }
        }

        #endregion BellarelDevice
    }
}
