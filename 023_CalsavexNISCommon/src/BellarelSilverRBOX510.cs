/*
 * Describes the BellarelSilverRBOX510 device model, whose only addition to BellarelSilverDevice is
 * a nine-entry fault table with the same entries as the MPS4100 one.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The [Serializable] mark is needed on this type itself, because the attribute does not pass
    /// down from the base.
    /// </summary>
    [Serializable]
    public class BellarelSilverRBOX510 : BellarelSilverDevice
    {

        /// <summary>
        /// Public parameterless constructor for XmlSerializer; it only runs the base one.
        /// </summary>
        public BellarelSilverRBOX510()
        {
        }

        /// <summary>
        /// Passes parentId and n through to the base constructor and keeps no state of its own.
        /// </summary>
        public BellarelSilverRBOX510(long parentId, BellarelDeviceNode n)
            : base(parentId, n)
        {
        }

        /// <summary>
        /// Possible devices damage.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            // XmlSerializer neither writes nor reads this property, and each read returns a
            // freshly built list.
            get
            {
                // General troubles with an empty description come first, then the four Pt
                // troubles. There are no sensor entries, so nothing here has a position.
                return new List<PossibleDamageElement>()
                {
                    #region Empty Description
						new PossibleDamageElement(BellarelTrouble.INTERNAL  ,BellarelDescriptionEnum.EmptyDescription),
						new PossibleDamageElement(BellarelTrouble.LOCATION  ,BellarelDescriptionEnum.EmptyDescription),
						new PossibleDamageElement(BellarelTrouble.MANDATORY ,BellarelDescriptionEnum.EmptyDescription),
						new PossibleDamageElement(BellarelTrouble.OTHER     ,BellarelDescriptionEnum.EmptyDescription),
						new PossibleDamageElement(BellarelTrouble.IOE1      ,BellarelDescriptionEnum.EmptyDescription),
                    #endregion
                    #region Pt
						new PossibleDamageElement(BellarelTrouble.MAND_PT    ,BellarelDescriptionEnum.Pt),
						new PossibleDamageElement(BellarelTrouble.PT_VALID   ,BellarelDescriptionEnum.Pt),
						new PossibleDamageElement(BellarelTrouble.PT_NOT_ZER ,BellarelDescriptionEnum.Pt),
						new PossibleDamageElement(BellarelTrouble.RS485VIOL  ,BellarelDescriptionEnum.Pt),
                    #endregion
                };
            }
        }
    }
}
