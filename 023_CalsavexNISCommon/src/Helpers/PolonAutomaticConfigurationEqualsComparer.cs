using System;
using System.Collections;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential;
namespace Calsavex.NIS.Common.Helpers
{
	/// <summary>
	/// Compares Polon 6000 objects by their configuration fields rather than by reference; a single
	/// shared instance is exposed.
	/// </summary>
	public class PolonAutomaticConfigurationEqualsComparer : IEqualityComparer<AppObject>, IEqualityComparer
	{
		private static PolonAutomaticConfigurationEqualsComparer _instance;

		public static PolonAutomaticConfigurationEqualsComparer Instance => _instance;

		static PolonAutomaticConfigurationEqualsComparer()
		{
			_instance = new PolonAutomaticConfigurationEqualsComparer();
		}

		/// <summary>
		/// Returns false when the types do not match in any branch below, and also when x or y is
		/// null.
		/// </summary>
		public bool Equals(AppObject x, AppObject y)
		{
			bool result = false;
			// Zones match on number alone; their names may differ.
			if (x is Polon6000Zone && y is Polon6000Zone)
			{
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
				Polon6000CentralModule obj = (Polon6000CentralModule)x;
				Polon6000CentralModule polon6000CentralModule = (Polon6000CentralModule)y;
				if (obj.Nb == polon6000CentralModule.Nb && obj.DeviceType == polon6000CentralModule.DeviceType && obj.Name == polon6000CentralModule.Name)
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
				Polon6000Input obj2 = (Polon6000Input)x;
				Polon6000Input polon6000Input = (Polon6000Input)y;
				if (obj2.Nb == polon6000Input.Nb && obj2.InpNb == polon6000Input.InpNb && obj2.LoopNb == polon6000Input.LoopNb && obj2.IOType == polon6000Input.IOType && polon6000Input.MaxNb == obj2.MaxNb && obj2.DeviceType == polon6000Input.DeviceType && obj2.ZoneNb == polon6000Input.ZoneNb && obj2.Name == polon6000Input.Name)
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
				Polon6000Output obj3 = (Polon6000Output)x;
				Polon6000Output polon6000Output = (Polon6000Output)y;
				if (obj3.Nb == polon6000Output.Nb && obj3.OutNb == polon6000Output.OutNb && obj3.LoopNb == polon6000Output.LoopNb && obj3.IOType == polon6000Output.IOType && obj3.MaxNb == polon6000Output.MaxNb && obj3.DeviceType == polon6000Output.DeviceType && obj3.Name == polon6000Output.Name)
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
				if (x is Polon6000AddressedLine && y is Polon6000AddressedLine)
				{
					Polon6000AddressedLine obj4 = (Polon6000AddressedLine)x;
					Polon6000AddressedLine polon6000AddressedLine = (Polon6000AddressedLine)y;
					if (obj4.DeviceType == polon6000AddressedLine.DeviceType && obj4.Nb == polon6000AddressedLine.Nb && obj4.ModuleNumber == polon6000AddressedLine.ModuleNumber && obj4.AddressedLineTypeNumber == polon6000AddressedLine.AddressedLineTypeNumber && obj4.replaceDetection == polon6000AddressedLine.replaceDetection && obj4.LineNumber == polon6000AddressedLine.LineNumber && obj4.Name == polon6000AddressedLine.Name)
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
					Polon6000ConventionalLine obj5 = (Polon6000ConventionalLine)x;
					Polon6000ConventionalLine polon6000ConventionalLine = (Polon6000ConventionalLine)y;
					if (obj5.DeviceType == polon6000ConventionalLine.DeviceType && obj5.Nb == polon6000ConventionalLine.Nb && obj5.ModuleNumber == polon6000ConventionalLine.ModuleNumber && obj5.IsActive == polon6000ConventionalLine.IsActive && obj5.IsPrereset == polon6000ConventionalLine.IsPrereset && obj5.LineNumber == polon6000ConventionalLine.LineNumber && obj5.Name == polon6000ConventionalLine.Name)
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
				Polon6000BaseLinearElement obj6 = (Polon6000BaseLinearElement)x;
				Polon6000BaseLinearElement polon6000BaseLinearElement = (Polon6000BaseLinearElement)y;
				if (obj6.Nb == polon6000BaseLinearElement.Nb && polon6000BaseLinearElement.LoopNb == obj6.LoopNb && obj6.DeviceType == polon6000BaseLinearElement.DeviceType && obj6.Name == polon6000BaseLinearElement.Name)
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
				Polon6000 obj7 = (Polon6000)x;
				Polon6000 polon = (Polon6000)y;
				if (obj7.IP == polon.IP && obj7.Port == polon.Port)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// A null x gives false even when y is null too. Non-Polon objects use their own Equals.
		/// </summary>
		public bool Equals(object x, object y)
		{
			if (x == null)
			{
				return false;
			}
			if (x is Torlaren.Integrations.Polon.P6000.IPolon6000Element && y is Torlaren.Integrations.Polon.P6000.IPolon6000Element)
			{
				return Equals((AppObject)x, (AppObject)y);
			}
			return x.Equals(y);
		}

		/// <summary>
		/// Hashes do not follow Equals: objects this comparer treats as equal may hash differently,
		/// so dictionary and hash-set lookups can miss matches.
		/// </summary>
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
