/*
 * Declares an input element type built on Polon6000Input. Its constructors forward their arguments
 * to the base, and most then settle LogicalParentID. A supplied parent or logical parent survives
 * only when WorkMode is 3. In any other mode it is replaced by the base's ParentId. The two state
 * and log-type properties return the base lists unchanged, but each call copies them into a new
 * list. There are three XML overloads: two differ only in whether the XmlPolonInput or the
 * PolonIOType comes first, and both behave alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Logs.Enum;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class PolonInputEKS4001_6000 : Polon6000Input, INotLicensed
	{
		/// <summary>
		/// Each read builds a fresh List holding exactly the base's states in the base's order.
		/// Adding to or removing from the returned list therefore never changes what the base
		/// reports. XmlIgnore keeps the property out of XML output.
		/// </summary>
		[IgnorePropertyOnComparasion]
		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				List<State> list = new List<State>();
				list.AddRange(base.PossibleStates);
				return list;
			}
		}

		/// <summary>
		/// Works like PossibleStates: it copies base.PossibleLogTypes into a new list on every
		/// call, so the contents match the base.
		/// </summary>
		[IgnorePropertyOnComparasion]
		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				List<LogType> list = new List<LogType>();
				list.AddRange(base.PossibleLogTypes);
				return list;
			}
		}

		public PolonInputEKS4001_6000()
		{
		}

		/// <summary>
		/// Does not touch LogicalParentID, leaving the value the base constructor gives it.
		/// </summary>
		public PolonInputEKS4001_6000(string name, int nb, long parentId, int loopNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
			: base(name, nb, parentId, loopNb, zoneNb, ioType, config6000ElemModbus)
		{
		}

		public PolonInputEKS4001_6000(string name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
			: base(name, nb, parentId, loopNb, inpNb, zoneNb, ioType, config6000ElemModbus)
		{
			LogicalParentID = parentId;
			// WorkMode comes from the base constructor here, since no mode argument exists in this
			// overload.
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputEKS4001_6000(string name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus, long logicalParentId)
			: base(name, nb, parentId, loopNb, inpNb, zoneNb, ioType, config6000ElemModbus)
		{
			LogicalParentID = logicalParentId;
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputEKS4001_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, XmlPolonInput XmlElementInput, long logicalParentId)
			: base(name, nb, parentId, loopNb, ioType, XmlElementInput)
		{
			LogicalParentID = logicalParentId;
			// WorkMode is taken from the XML Mode before the switch, so a stored mode of 3 is what
			// keeps logicalParentId.
			base.WorkMode = Convert.ToInt32(XmlElementInput.Mode);
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		public PolonInputEKS4001_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, XmlPolonInput XmlElementInput)
			: base(name, nb, parentId, loopNb, ioType, XmlElementInput)
		{
			LogicalParentID = parentId;
			base.WorkMode = Convert.ToInt32(XmlElementInput.Mode);
			switch (base.WorkMode)
			{
				case 3:
					break;
				default:
					LogicalParentID = ParentId;
					break;
			}
		}

		/// <summary>
		/// Same steps as the overload above. Only the order of the XmlPolonInput and PolonIOType
		/// parameters differs, and the base receives them in its usual order.
		/// </summary>
		public PolonInputEKS4001_6000(string name, int nb, long parentId, int loopNb, XmlPolonInput XmlElementInput, PolonIOType ioType)
			: base(name, nb, parentId, loopNb, ioType, XmlElementInput)
		{
			LogicalParentID = parentId;
			base.WorkMode = Convert.ToInt32(XmlElementInput.Mode);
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
