/*
 * Declares an input element type made up only of constructors that forward to Polon6000Input. Most
 * of them then choose LogicalParentID. The passed parent or logical parent is retained only when
 * WorkMode is 3. Every other mode swaps in the base's ParentId. Overloads reading an XmlPolonInput
 * convert its Mode into WorkMode beforehand, so the configured mode rules the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Logs.Enum;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class PolonInputUCS4000_6000 : Polon6000Input, INotLicensed
	{
		public PolonInputUCS4000_6000()
		{
		}

		/// <summary>
		/// LogicalParentID is not set here, so the base constructor's value stays.
		/// </summary>
		public PolonInputUCS4000_6000(string name, int nb, long parentId, int loopNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
			: base(name, nb, parentId, loopNb, zoneNb, ioType, config6000ElemModbus)
		{
		}

		public PolonInputUCS4000_6000(string name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
			: base(name, nb, parentId, loopNb, inpNb, zoneNb, ioType, config6000ElemModbus)
		{
			LogicalParentID = parentId;
			// The WorkMode checked here is the one the base constructor left, because this
			// overload has no mode argument.
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputUCS4000_6000(string name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus, long logicalParentId)
			: base(name, nb, parentId, loopNb, inpNb, zoneNb, ioType, config6000ElemModbus)
		{
			LogicalParentID = logicalParentId;
			// Example: logicalParentId 21 in mode 3 is kept. In mode 1 it is replaced by ParentId.
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputUCS4000_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, XmlPolonInput xml)
			: base(name, nb, parentId, loopNb, ioType, xml)
		{
			LogicalParentID = parentId;
			// Set before the switch so that the mode stored in XML decides whether the parent
			// survives.
			base.WorkMode = Convert.ToInt32(xml.Mode);
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputUCS4000_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, XmlPolonInput xml, long logicalParentId)
			: base(name, nb, parentId, loopNb, ioType, xml)
		{
			LogicalParentID = logicalParentId;
			base.WorkMode = Convert.ToInt32(xml.Mode);
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}
	}
}
