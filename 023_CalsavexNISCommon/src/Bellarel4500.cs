/*
 * Describes two device models, BellarelSilverXFieldLT and BellarelSilverXField, that differ from
 * the BellarelSilverDevice base only in the fault table each returns through PossibleDiagnostics.
 * Both tables hold the same 27 entries in the same order: five general troubles with an empty
 * description, then four Pt troubles, then eighteen sensor troubles, each tied to one position
 * from 1 to 18. Each class writes its table out separately, so a change to one does not reach the
 * other. Neither class declares fields, so any state comes from the base.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Serializable device model whose only addition is its fixed fault table.
	/// SerializableAttribute is not inherited, so the mark has to sit on this type itself.
	/// </summary>
	[Serializable]
	public class BellarelSilverXFieldLT : BellarelSilverDevice
    {
		/// <summary>
		/// Public parameterless constructor, which XmlSerializer requires to create the object when
		/// reading XML; it runs the base parameterless constructor and sets nothing else.
		/// </summary>
		public BellarelSilverXFieldLT()
		{
		}

		/// <summary>
		/// Forwards the parent id and the device node unchanged to the base constructor and adds no
		/// state, so whatever the base does with them applies here as is.
		/// </summary>
		public BellarelSilverXFieldLT(long parentId, BellarelDeviceNode n)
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
            // XmlIgnore keeps XmlSerializer from writing or reading this property. The getter
            // builds a fresh list on each read, so two reads return different list objects, and a
            // caller that adds or removes entries changes only its own copy.
            get
            {
                // Entries run as general troubles, then Pt troubles, then sensors by rising
                // position. IOE1 appears twice, first with an empty description and again as
                // sensor position 1, so a search by trouble code alone meets two matches. The list
                // has 27 entries in all.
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
						new PossibleDamageElement(BellarelTrouble.IOE1 	,BellarelDescriptionEnum.Sensor ,1 ),
						new PossibleDamageElement(BellarelTrouble.IOE2 	,BellarelDescriptionEnum.Sensor ,2 ),
						new PossibleDamageElement(BellarelTrouble.IOE3 	,BellarelDescriptionEnum.Sensor ,3 ),
						new PossibleDamageElement(BellarelTrouble.IOE4 	,BellarelDescriptionEnum.Sensor ,4 ),
						new PossibleDamageElement(BellarelTrouble.IOE5 	,BellarelDescriptionEnum.Sensor ,5 ),
						new PossibleDamageElement(BellarelTrouble.SS21 	,BellarelDescriptionEnum.Sensor ,6 ),
						new PossibleDamageElement(BellarelTrouble.SS22 	,BellarelDescriptionEnum.Sensor ,7 ),
						new PossibleDamageElement(BellarelTrouble.SS23 	,BellarelDescriptionEnum.Sensor ,8 ),
						new PossibleDamageElement(BellarelTrouble.SS31 	,BellarelDescriptionEnum.Sensor ,9 ),
						new PossibleDamageElement(BellarelTrouble.SS32 	,BellarelDescriptionEnum.Sensor ,10),
						new PossibleDamageElement(BellarelTrouble.SS33 	,BellarelDescriptionEnum.Sensor ,11),
						new PossibleDamageElement(BellarelTrouble.IOE3x1 ,BellarelDescriptionEnum.Sensor ,12),
						new PossibleDamageElement(BellarelTrouble.IOE3x2 ,BellarelDescriptionEnum.Sensor ,13),
						new PossibleDamageElement(BellarelTrouble.IOE3x3 ,BellarelDescriptionEnum.Sensor ,14),
						new PossibleDamageElement(BellarelTrouble.IOE3x4 ,BellarelDescriptionEnum.Sensor ,15),
						new PossibleDamageElement(BellarelTrouble.IOE3x5 ,BellarelDescriptionEnum.Sensor ,16),
						new PossibleDamageElement(BellarelTrouble.IOE4x1 ,BellarelDescriptionEnum.Sensor ,17),
						new PossibleDamageElement(BellarelTrouble.IOE4x2 ,BellarelDescriptionEnum.Sensor ,18),
					#endregion
                };
            }
        }
	}


	/// <summary>
	/// Model of this device, with the same fault table as BellarelSilverXFieldLT: general and Pt
	/// faults plus sensor positions 1 to 18.
	/// </summary>
	[Serializable]
	public class BellarelSilverXField : BellarelSilverDevice
	{
		/// <summary>
		/// Parameterless constructor for XmlSerializer and other creation by reflection; it only
		/// runs the base constructor.
		/// </summary>
		public BellarelSilverXField()
		{
		}

		/// <summary>
		/// Passes parentId and n straight to the base constructor; no state of its own is set.
		/// </summary>
		public BellarelSilverXField(long parentId, BellarelDeviceNode n)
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
			// A new list is built on every read. Keep the table in step with BellarelSilverXFieldLT
			// if the two are meant to match.
			get
			{
				// Same layout as the LT table: five empty-description entries, four Pt entries,
				// and sensors 1 to 18 in rising order, 27 in all. A caller asking about sensor 13,
				// for example, finds IOE3x2.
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
						new PossibleDamageElement(BellarelTrouble.IOE1	,BellarelDescriptionEnum.Sensor ,1 ),
						new PossibleDamageElement(BellarelTrouble.IOE2	,BellarelDescriptionEnum.Sensor ,2 ),
						new PossibleDamageElement(BellarelTrouble.IOE3	,BellarelDescriptionEnum.Sensor ,3 ),
						new PossibleDamageElement(BellarelTrouble.IOE4	,BellarelDescriptionEnum.Sensor ,4 ),
						new PossibleDamageElement(BellarelTrouble.IOE5	,BellarelDescriptionEnum.Sensor ,5 ),
						new PossibleDamageElement(BellarelTrouble.SS21	,BellarelDescriptionEnum.Sensor ,6 ),
						new PossibleDamageElement(BellarelTrouble.SS22	,BellarelDescriptionEnum.Sensor ,7 ),
						new PossibleDamageElement(BellarelTrouble.SS23	,BellarelDescriptionEnum.Sensor ,8 ),
						new PossibleDamageElement(BellarelTrouble.SS31	,BellarelDescriptionEnum.Sensor ,9 ),
						new PossibleDamageElement(BellarelTrouble.SS32	,BellarelDescriptionEnum.Sensor ,10),
						new PossibleDamageElement(BellarelTrouble.SS33	,BellarelDescriptionEnum.Sensor ,11),
						new PossibleDamageElement(BellarelTrouble.IOE3x1	,BellarelDescriptionEnum.Sensor ,12),
						new PossibleDamageElement(BellarelTrouble.IOE3x2	,BellarelDescriptionEnum.Sensor ,13),
						new PossibleDamageElement(BellarelTrouble.IOE3x3	,BellarelDescriptionEnum.Sensor ,14),
						new PossibleDamageElement(BellarelTrouble.IOE3x4	,BellarelDescriptionEnum.Sensor ,15),
						new PossibleDamageElement(BellarelTrouble.IOE3x5	,BellarelDescriptionEnum.Sensor ,16),
						new PossibleDamageElement(BellarelTrouble.IOE4x1 ,BellarelDescriptionEnum.Sensor ,17),
						new PossibleDamageElement(BellarelTrouble.IOE4x2 ,BellarelDescriptionEnum.Sensor ,18),
					#endregion
				};
			}
		}
	}
}
