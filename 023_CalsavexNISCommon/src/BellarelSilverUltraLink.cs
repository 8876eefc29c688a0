/*
 * Describes the BellarelSilverUltraLink device model, which adds to BellarelSilverDevice a fault
 * table of fifteen entries. Beside the shared general and Pt troubles it lists six sensor
 * troubles, and three of them use the List<int> overload to tie one trouble to two positions.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;


namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Serializable device model. The attribute is declared here because it is not inherited.
    /// </summary>
    [Serializable]
    public class BellarelSilverUltraLink : BellarelSilverDevice
    {
        /// <summary>
        /// Parameterless constructor for XmlSerializer; only the base constructor runs.
        /// </summary>
        public BellarelSilverUltraLink()
        {
        }

        /// <summary>
        /// Forwards parentId and n to the base constructor unchanged.
        /// </summary>
        public BellarelSilverUltraLink(long parentId, BellarelDeviceNode n)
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
            // XmlSerializer ignores this property, and a new list is built on every read, so the
            // caller may change the returned list freely.
            get
            {
                // Sensor positions 1 to 9 are each covered once. IOE2 holds 1 and 7, IOE3 holds 2
                // and 8, and SS22 holds 4 and 9, while SW1, SIG1 and SIG2 hold only 3, 5 and 6. So
                // a question for position 7 leads to IOE2, the same trouble as position 1.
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
					#region Sensor
						new PossibleDamageElement(BellarelTrouble.IOE2  ,BellarelDescriptionEnum.Sensor ,new List<int>{1, 7} ),
						new PossibleDamageElement(BellarelTrouble.IOE3  ,BellarelDescriptionEnum.Sensor ,new List<int>{2, 8} ),
						new PossibleDamageElement(BellarelTrouble.SW1   ,BellarelDescriptionEnum.Sensor ,3  ),
						new PossibleDamageElement(BellarelTrouble.SS22  ,BellarelDescriptionEnum.Sensor ,new List<int>{4, 9} ),
						new PossibleDamageElement(BellarelTrouble.SIG1  ,BellarelDescriptionEnum.Sensor ,5  ),
						new PossibleDamageElement(BellarelTrouble.SIG2  ,BellarelDescriptionEnum.Sensor ,6  ),
					#endregion
                };
            }
        }
    }
}
