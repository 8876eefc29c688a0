/*
 * Gives one device type under BellarelSilverDevice a fixed table of possible diagnostics through
 * the PossibleDiagnostics getter. Each entry pairs a BellarelTrouble value with a description
 * kind. Nine entries are Trouble or Warning with no number, and seven are StatusTrouble entries
 * numbered 1 to 7. Both constructors only hand off to the base, so any other state lives there.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSilverFlexPSSC : BellarelSilverDevice
    {
        #region static

        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs to create the object while
        /// reading XML.
        /// </summary>
        public BellarelSilverFlexPSSC()
        {
        }

        /// <summary>
        /// Passes the parent id and the device node unchanged to the base constructor and adds
        /// nothing of its own.
        /// </summary>
        public BellarelSilverFlexPSSC(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
        }

        #endregion //static

        #region BellarelDevice

        /// <summary>
        /// XmlIgnore keeps this computed list out of the XML, because it is rebuilt from code and
        /// has no setter to read a value back into.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // A new list is built on every read, so a caller that edits the result changes
                // nothing for the next caller. NoHumanTargetDetected appears twice, once as
                // Trouble and once as StatusTrouble number 1.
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
                    new PossibleDamageElement(BellarelTrouble.IncomingHumanTarget1, BellarelDescriptionEnum.StatusTrouble, 4),
                    new PossibleDamageElement(BellarelTrouble.IncomingHumanTarget2, BellarelDescriptionEnum.StatusTrouble, 5),
                    new PossibleDamageElement(BellarelTrouble.ZoneNumber, BellarelDescriptionEnum.StatusTrouble, 6),
                    new PossibleDamageElement(BellarelTrouble.DetectionZoneNumber, BellarelDescriptionEnum.StatusTrouble, 7),
                };
            }
        }

        #endregion BellarelDevice
    }
}
