/*
 * Treats two access rights as equal when their controller and reader ids match, ignoring all other
 * fields.
 */
using Server.Core.AccessGroups;
using System.Collections.Generic;

namespace Server.Core.Devices.ValbeBex
{
	internal class ValbeBexAccessRightComparer
		: IEqualityComparer<ValbeBexAccessRightCore>
	{
		public bool Equals(ValbeBexAccessRightCore x, ValbeBexAccessRightCore y)
		{
			return x.ControllerId == y.ControllerId
				&& x.ReaderId == y.ReaderId;
		}

		/// <summary>
		/// XOR of both id hashes keeps equal pairs on equal hashes.
		/// </summary>
		public int GetHashCode(ValbeBexAccessRightCore obj)
		{
			return obj.ControllerId.GetHashCode() ^ obj.ReaderId.GetHashCode();
		}
	}
}
