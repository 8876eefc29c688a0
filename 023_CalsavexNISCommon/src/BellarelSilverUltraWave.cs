/*
 * Describes the BellarelSilverUltraWave device model, which adds to BellarelSilverDevice a fault
 * table of eighteen entries: the shared five general and four Pt troubles plus nine sensor
 * troubles. Seven of the sensor troubles cover two positions through the List<int> overload,
 * pairing positions from 1 to 9 with positions from 10 to 16.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;


namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Serializable device model. The mark sits on this type because it is not inherited.
	/// </summary>
	[Serializable]
	public class BellarelSilverUltraWave : BellarelSilverDevice
	{
		/// <summary>
		/// Parameterless constructor that XmlSerializer needs; it runs only the base constructor.
		/// </summary>
		public BellarelSilverUltraWave()
		{
		}

		/// <summary>
		/// Passes parentId and n unchanged to the base constructor.
		/// </summary>
		public BellarelSilverUltraWave(long parentId, BellarelDeviceNode n)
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
			// Hidden from XmlSerializer, and a fresh list is built on each read.
			get
			{
				// Each position from 1 to 16 appears once. Positions 4 and 5 (IR4, IR5) stand
				// alone, and every other first position pairs with one from 10 to 16, skipping
				// over 4 and 5, so 6 pairs with 13 rather than 15. IOE1 also appears among the
				// empty-description entries.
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
                        new PossibleDamageElement(BellarelTrouble.IOE1 ,BellarelDescriptionEnum.Sensor ,new List<int>{1 ,10}  ),
						new PossibleDamageElement(BellarelTrouble.IOE2 ,BellarelDescriptionEnum.Sensor ,new List<int>{2 ,11}  ),
						new PossibleDamageElement(BellarelTrouble.IOE3 ,BellarelDescriptionEnum.Sensor ,new List<int>{3 ,12}  ),
						new PossibleDamageElement(BellarelTrouble.IR4  ,BellarelDescriptionEnum.Sensor ,4  ),
						new PossibleDamageElement(BellarelTrouble.IR5  ,BellarelDescriptionEnum.Sensor ,5  ),
						new PossibleDamageElement(BellarelTrouble.SW1  ,BellarelDescriptionEnum.Sensor ,new List<int>{6 ,13}  ),
						new PossibleDamageElement(BellarelTrouble.SS22 ,BellarelDescriptionEnum.Sensor ,new List<int>{7 ,14}  ),
						new PossibleDamageElement(BellarelTrouble.SS23 ,BellarelDescriptionEnum.Sensor ,new List<int>{8 ,15}  ),
						new PossibleDamageElement(BellarelTrouble.SS33 ,BellarelDescriptionEnum.Sensor ,new List<int>{9 ,16}  ),
					#endregion
                };
			}
		}
	}
}
