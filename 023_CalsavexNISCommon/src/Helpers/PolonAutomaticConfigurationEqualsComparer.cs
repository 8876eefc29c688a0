/*
 * Compares Polon 6000 configuration objects by their configuration properties rather than by
 * reference, through one shared instance made in the static constructor. The AppObject overload
 * picks the first type branch that both arguments fit and compares that type's fields; the object
 * overload routes Polon elements into it and leaves other objects to their own Equals. Hash codes
 * come from each object's own GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential;
namespace Calsavex.NIS.Common.Helpers
{
	public class PolonAutomaticConfigurationEqualsComparer : IEqualityComparer<AppObject>, IEqualityComparer
	{
		private static PolonAutomaticConfigurationEqualsComparer _instance;

		public static PolonAutomaticConfigurationEqualsComparer Instance => _instance;

		/// <summary>
		/// Runs once before first use of the type, so Instance is never null.
		/// </summary>
		static PolonAutomaticConfigurationEqualsComparer()
		{
			_instance = new PolonAutomaticConfigurationEqualsComparer();
		}

		/// <summary>
		/// Branches are tried in order, so if one listed type derives from another, the earlier
		/// branch decides. Nulls fail every is test, so two nulls compare unequal.
		/// </summary>
		public bool Equals(AppObject x, AppObject y)
		{
			bool result = false;
			if (x is Polon6000Zone && y is Polon6000Zone)
			{
				// Zones match on Nb alone; their names are not compared.
				if (((Polon6000Zone)x).Nb == ((Polon6000Zone)y).Nb)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (x is Polon6000CentralModule && y is Polon6000CentralModule)
			{
				Polon6000CentralModule xModule = (Polon6000CentralModule)x;
				Polon6000CentralModule yModule = (Polon6000CentralModule)y;
				if (xModule.Nb == yModule.Nb && xModule.DeviceType == yModule.DeviceType && xModule.Name == yModule.Name)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (x is Polon6000Input && y is Polon6000Input)
			{
				Polon6000Input xInput = (Polon6000Input)x;
				Polon6000Input yInput = (Polon6000Input)y;
				if (xInput.Nb == yInput.Nb && xInput.InpNb == yInput.InpNb && xInput.LoopNb == yInput.LoopNb && xInput.IOType == yInput.IOType && yInput.MaxNb == xInput.MaxNb && xInput.DeviceType == yInput.DeviceType && xInput.ZoneNb == yInput.ZoneNb && xInput.Name == yInput.Name)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (x is Polon6000Output && y is Polon6000Output)
			{
				Polon6000Output xOutput = (Polon6000Output)x;
				Polon6000Output yOutput = (Polon6000Output)y;
				if (xOutput.Nb == yOutput.Nb && xOutput.OutNb == yOutput.OutNb && xOutput.LoopNb == yOutput.LoopNb && xOutput.IOType == yOutput.IOType && xOutput.MaxNb == yOutput.MaxNb && xOutput.DeviceType == yOutput.DeviceType && xOutput.Name == yOutput.Name)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (x is Polon6000Line && y is Polon6000Line)
			{
				// Two lines that are not both addressed or both conventional match neither inner
				// test and stay unequal.
				if (x is Polon6000AddressedLine && y is Polon6000AddressedLine)
				{
					Polon6000AddressedLine xLine = (Polon6000AddressedLine)x;
					Polon6000AddressedLine yLine = (Polon6000AddressedLine)y;
					if (xLine.DeviceType == yLine.DeviceType && xLine.Nb == yLine.Nb && xLine.ModuleNumber == yLine.ModuleNumber && xLine.AddressedLineTypeNumber == yLine.AddressedLineTypeNumber && xLine.replaceDetection == yLine.replaceDetection && xLine.LineNumber == yLine.LineNumber && xLine.Name == yLine.Name)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
				else if (x is Polon6000ConventionalLine && y is Polon6000ConventionalLine)
				{
					Polon6000ConventionalLine xLine = (Polon6000ConventionalLine)x;
					Polon6000ConventionalLine yLine = (Polon6000ConventionalLine)y;
					if (xLine.DeviceType == yLine.DeviceType && xLine.Nb == yLine.Nb && xLine.ModuleNumber == yLine.ModuleNumber && xLine.IsActive == yLine.IsActive && xLine.IsPrereset == yLine.IsPrereset && xLine.LineNumber == yLine.LineNumber && xLine.Name == yLine.Name)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			else if (x is Polon6000BaseLinearElement && y is Polon6000BaseLinearElement)
			{
				Polon6000BaseLinearElement xElement = (Polon6000BaseLinearElement)x;
				Polon6000BaseLinearElement yElement = (Polon6000BaseLinearElement)y;
				// A pair that are both Polon6000Line never reaches this branch, since the line
				// branch comes first.
				if (xElement.Nb == yElement.Nb && yElement.LoopNb == xElement.LoopNb && xElement.DeviceType == yElement.DeviceType && xElement.Name == yElement.Name)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (x is Polon6000 && y is Polon6000)
			{
				Polon6000 xPolon = (Polon6000)x;
				Polon6000 yPolon = (Polon6000)y;
				// Panels match on IP and Port only, so two entries at the same endpoint count as
				// equal whatever their names.
				if (xPolon.IP == yPolon.IP && xPolon.Port == yPolon.Port)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			// Mixed types, such as a zone against an input, reach no branch and return false.
			return result;
		}

		public bool Equals(object x, object y)
		{
			// A null x is unequal to everything, including a null y.
			if (x == null)
			{
				return false;
			}
			// When only one side is a Polon element, or neither is, x's own Equals decides.
			if (x is Torlaren.Integrations.Polon.P6000.IPolon6000Element && y is Torlaren.Integrations.Polon.P6000.IPolon6000Element)
			{
				return Equals((AppObject)x, (AppObject)y);
			}
			return x.Equals(y);
		}

		public int GetHashCode(AppObject obj)
		{
			return obj.GetHashCode();
		}

		public int GetHashCode(object obj)
		{
			return obj == null ? 0 : obj.GetHashCode();
		}
	}
}
