/*
 * Declares an input element type whose only members are constructors layered over Polon6000Input.
 * Most overloads then fix LogicalParentID. The passed parent or logical parent stays only if
 * WorkMode equals 3. Otherwise it is reset to the base's ParentId. When an XmlPolonInput is given,
 * its Mode is converted and stored as WorkMode first, so the stored configuration decides the
 * outcome.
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
	public class PolonInputEKS_6000 : Polon6000Input, INotLicensed
	{
		public PolonInputEKS_6000()
		{
		}

		/// <summary>
		/// This overload assigns no LogicalParentID, so the base constructor's value remains.
		/// </summary>
		public PolonInputEKS_6000(string name, int nb, long parentId, int loopNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
			: base(name, nb, parentId, loopNb, zoneNb, ioType, config6000ElemModbus)
		{
		}

		public PolonInputEKS_6000(string name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
			: base(name, nb, parentId, loopNb, inpNb, zoneNb, ioType, config6000ElemModbus)
		{
			LogicalParentID = parentId;
			// Relies on the WorkMode set by the base constructor, because no mode is passed in.
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputEKS_6000(string name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus, long logicalParentId)
			: base(name, nb, parentId, loopNb, inpNb, zoneNb, ioType, config6000ElemModbus)
		{
			LogicalParentID = logicalParentId;
			// Example: logicalParentId 15 with WorkMode 3 is kept as 15. With WorkMode 2 it is
			// replaced by ParentId.
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputEKS_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, XmlPolonInput xml)
			: base(name, nb, parentId, loopNb, ioType, xml)
		{
			LogicalParentID = parentId;
			// The mode must be stored before the switch for the XML value to take effect.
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

		public PolonInputEKS_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, XmlPolonInput xml, long logicalParentId)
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
