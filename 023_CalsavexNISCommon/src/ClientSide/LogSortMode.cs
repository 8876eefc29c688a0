/*
 * Orders Log objects for a non-generic sort by one field, chosen by SortType, in the configured
 * direction. The direction defaults to Descending when the settings give none.
 */
using System;
using System.Collections;
using System.ComponentModel;

using Calsavex.NIS.Common;

namespace Calsavex.NIS.Common.ClientSide
{
	public class LogSortMode : IComparer
	{
		public EnumLogField SortType { get; set; }
		public ListSortDirection Direction { get; set; }
		public bool? AscendingExecutionDate { get; set; }
		public LogSortMode(AlarmBarSortSettings set)
		{
			this.SortType = set.SortType;
			this.AscendingExecutionDate = set.AscendingExecutionDate;
			this.Direction = set.Direction ?? ListSortDirection.Descending;
		}

		private bool CanCompare(Log x, Log y)
		{
			if (x == null || y == null)
				return false;
			return true;
		}
		public virtual int Compare(object objX, object ObjY)
		{
			int result = 0;
			try
			{
				Log x = objX as Log;
				Log y = ObjY as Log;
				// If either argument is null or not a Log, the result is -1, whatever the order of
				// the arguments.
				if (!CanCompare(x, y))
					return -1;

				// A SortType other than these three cases leaves result at 0, so all logs compare
				// equal.
				switch (this.SortType)
				{
					case EnumLogField.ExecutionDate:
						result = this.CompareByExecutionDate(x, y, this.Direction);
						break;

					case EnumLogField.Type:
						result = this.CompareByType(x, y, this.Direction);
						break;

					case EnumLogField.Priority:
						result = this.CompareByPriority(x, y, this.Direction);
						break;
				}
			}
			catch (Exception ex)
			{
				// Any exception also makes the pair compare equal instead of stopping the sort.
				result = 0;
			}
			return result;
		}
		private int CompareByPriority(Log x, Log y, ListSortDirection dir)
		{
			int result = 0;
			if (dir == ListSortDirection.Ascending)
			{
				// Priorities are ordered as text by a culture-sensitive comparison, so "10" sorts
				// before "9".
				result = string.Compare(x.Priority, y.Priority);
			}
			else if (dir == ListSortDirection.Descending)
			{
				result = string.Compare(y.Priority, x.Priority);
			}
			return result;
		}
		private int CompareByExecutionDate(Log x, Log y, ListSortDirection dir)
		{
			int result = 0;
			// Ascending puts earlier dates first, so x later than y gives 1. Descending swaps the
			// signs, and equal dates give 0 either way.
			if (dir == ListSortDirection.Ascending)
			{
				if (x.ExecutionDate > y.ExecutionDate)
				{
					result = 1;
					return result;
				}
				if (x.ExecutionDate < y.ExecutionDate)
				{
					result = -1;
					return result;
				}
			}
			else if (dir == ListSortDirection.Descending)
			{
				if (x.ExecutionDate < y.ExecutionDate)
				{
					result = 1;
					return result;
				}
				if (x.ExecutionDate > y.ExecutionDate)
				{
					result = -1;
					return result;
				}
			}
			return result;
		}
		private int CompareByRegisteredDate(Log x, Log y, ListSortDirection dir)
		{
			int result = 0;
			if (dir == ListSortDirection.Ascending)
			{
				if (x.RegisteredDate > y.RegisteredDate)
				{
					result = 1;
					return result;
				}
				if (x.RegisteredDate < y.RegisteredDate)
				{
					result = -1;
					return result;
				}
			}
			else if (dir == ListSortDirection.Descending)
			{
				if (x.RegisteredDate < y.RegisteredDate)
				{
					result = 1;
					return result;
				}
				if (x.RegisteredDate > y.RegisteredDate)
				{
					result = -1;
					return result;
				}
			}
			return result;
		}
		private int CompareByType(Log x, Log y, ListSortDirection dir)
		{
			int result = 0;
			if (dir == ListSortDirection.Ascending)
			{
				// Types are ordered by their enum names as text, not by underlying value.
				result = string.Compare(x.LType.ToString(), y.LType.ToString());
			}
			else if (dir == ListSortDirection.Descending)
			{
				result = string.Compare(y.LType.ToString(), x.LType.ToString());
			}
			return result;
		}
	}
}
