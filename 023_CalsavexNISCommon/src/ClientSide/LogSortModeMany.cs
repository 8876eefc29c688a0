/*
 * Compares two objects by a list of named fields or properties found through reflection. The
 * fields are tried in order until one tells the objects apart. SortField pairs a member name with
 * a direction, which defaults to Descending. Each name is looked up on the runtime type of both
 * objects, ignoring case and including non-public and static members.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common;

using Seldelor.Utilities.Logger;

namespace Calsavex.NIS.Common.ClientSide
{
	public class SortField
	{
		public String Property { get; set; }
		public ListSortDirection Direction { get; set; }
		public SortField(string propertyName, ListSortDirection? d)
		{
			Property = propertyName;
			Direction = d ?? ListSortDirection.Descending;
		}
	}
	public class LogSortModeMany : IComparer
	{
		private const BindingFlags MemberBindingFlags = BindingFlags.IgnoreCase | BindingFlags.Instance |
		BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		private const MemberTypes MemberBindingTypes = MemberTypes.Field | MemberTypes.Property;
		private const int ComparerEqual = 0;
		public ILogger Logger { get; set; }

		/// <summary>
		/// The constructor that takes a list keeps the caller's list itself, so ClearAll and
		/// AddSortField change that same list.
		/// </summary>
		private List<SortField> PropertiesToSort = new List<SortField>();
		public LogSortModeMany(List<SortField> propertiesToSort, ILogger l = null) 
		{ 
			this.PropertiesToSort = propertiesToSort;
			this.Logger = l;
		}

		public void ClearAll()
		{
			PropertiesToSort.Clear();
		}


		public LogSortModeMany(ILogger l = null)
		{
			this.Logger = l;
		}

		public void AddSortField(SortField f)
		{
			// A field is skipped only if the same name with the same direction is already listed.
			// The same name with the other direction is added as a separate entry.
			SortField existing = (from x in PropertiesToSort where x.Property == f.Property && x.Direction == f.Direction
						   select x).FirstOrDefault();

			if (existing == null)
			{
				PropertiesToSort.Add(f);				
			}
		}

		private bool CanCompare(Log x, Log y) 
		{
			if (x == null || y == null)
				return false;
			return true;
		}
		public virtual int Compare(object X, object Y)
		{
			int result = 0;
			try
			{
				object ObjX;
				object ObjY;
				foreach (var f in this.PropertiesToSort)
				{
					ObjX = X;
					ObjY = Y;
					MemberInfo[] xMembers =
						 ObjX.GetType().GetMember(f.Property, MemberTypes.Field |
												   MemberTypes.Property, MemberBindingFlags);
					MemberInfo[] yMembers =
						 ObjY.GetType().GetMember(f.Property, MemberTypes.Field |
												   MemberTypes.Property, MemberBindingFlags);
					if (xMembers == null)
					{
						result = 0;
						this.Logger?.Information("Member X of property: " + f.Property + " is null");

						break;
					}
					if (yMembers == null)
					{
						result = 0;
						this.Logger?.Information("Member Y of property: " + f.Property + " is null");

						break;
					}
					
					if (xMembers.Length != 0 && yMembers.Length != 0)
					{
						// Only the first matching member is read, and a property is read with no
						// index arguments.
						ObjX = (xMembers[0].MemberType == MemberTypes.Property ?
								((PropertyInfo)xMembers[0]).GetValue(ObjX,null) : ((FieldInfo)xMembers[0]).GetValue(ObjX));
						ObjY = (yMembers[0].MemberType == MemberTypes.Property ?
								((PropertyInfo)yMembers[0]).GetValue(ObjY,null) : ((FieldInfo)yMembers[0]).GetValue(ObjY));

						IComparable icY = ObjY as IComparable;
						IComparable icX = ObjX as IComparable;

						// Both values must implement IComparable. Otherwise this field leaves
						// result at 0, since any earlier field that reached here compared equal.
						if (icY != null && icX != null)
						{
							if (f.Direction == ListSortDirection.Descending)
							{
								result = icY.CompareTo(icX);
							}
							else
							{
								result = icX.CompareTo(icY);
							}
						}
						else
						{
							if (icY == null)
							{
								this.Logger?.Information("ic1 is null, property: " + f.Property);
							}
							if (icX == null)
							{

								this.Logger?.Information("ic2 is null, property: " + f.Property);
							}
						}
						// The first field with a non-zero result decides, and equal values fall
						// through to the next field. With fields (Priority ascending, Date
						// descending), logs of equal priority are then ordered newest first.
						if (result != 0)
						{							
							break;
						}
					}
					else
					{
						if (xMembers != null)
						{
							this.Logger?.Information("member X length is 0, property: " + f.Property);
						}
						if (yMembers != null)
						{
							this.Logger?.Information("member Y length is 0, property: " + f.Property);
						}

						result = 0;
					}
				}
			}
			catch (Exception ex)
			{				
				// Any exception, such as CompareTo on values of different types, makes the pair
				// compare equal.
				result = 0;
				if(this.Logger != null)
				{
					this.Logger.Error("LogSortModeMany ComparsionError: ", ex);				
				}
			}
			return result;
		}
	}
}
