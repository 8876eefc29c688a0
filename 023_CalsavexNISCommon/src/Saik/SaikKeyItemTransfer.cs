/*
 * Carries a key's identity together with its employee and timezone permissions. CompareTo does not
 * order items: it returns 1 when either permission list differs and 0 when both match or the other
 * item is null.
 */
using System;
using System.Collections.Generic;
using Seldelor.Utilities.Bindable;
using Logs.Enum;
using Utilities;

namespace Calsavex.NIS.Common.Saik
{
	[Serializable]
	public class SaikKeyItemTransfer :
		BindableBase, IComparable<SaikKeyItemTransfer>
	{
		public long SaikServerId { get; set; }

		public long Id { get; set; }

		public int KeyId { get; set; }

		public long KeyType { get; set; }

		public string Name { get; set; }

		public string ExternalKeyId { get; set; }

		public SaikKeyItemTransfer()
		{
		}

		public SaikKeyItemTransfer(long srvId, long id, int keyId
			, string name, long keyType, string extId)
		{
			SaikServerId = srvId;
			Id = id;
			KeyId = keyId;
			Name = name;
			KeyType = keyType;
			ExternalKeyId = extId;
		}

		public List<SaikPermissionKeyEmployee> AssignedEmployess { get; set; }

		public List<SaikPermissionTimezone> AssignedTimezones { get; set; }

		public int CompareTo(SaikKeyItemTransfer other)
		{
			if (other != null)
				if (CompareEmployees(other.AssignedEmployess) ||
						CompareTimezones(other.AssignedTimezones))
				{
					return 1;
				}

			return 0;
		}

		private bool CompareEmployees(List<SaikPermissionKeyEmployee> assignedEmp)
		{
			var res = false;
			// The lists are compared by position, so the same permissions in a different order
			// count as a change. For example, 2 items against 3 items returns true at once. Both
			// lists must be non-null.
			if (AssignedEmployess.Count != assignedEmp.Count)
			{
				res = true;
			}
			else
				for (var i = 0; i < AssignedEmployess.Count; i++)
					if (AssignedEmployess[i].CompareTo(assignedEmp[i]) == 1)
					{
						res = true;
						break;
					}

			return res;
		}

		private bool CompareTimezones(List<SaikPermissionTimezone> assignedtimezones)
		{
			var res = false;
			if (AssignedTimezones.Count !=
					assignedtimezones.Count)
			{
				res = true;
			}
			else
				for (var i = 0; i < AssignedTimezones.Count; i++)
					if (AssignedTimezones[i].CompareTo(
							assignedtimezones[i]) == 1)
					{
						res = true;
						break;
					}

			return res;
		}
	}
}
