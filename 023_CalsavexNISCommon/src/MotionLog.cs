/*
 * A device log that also holds a list of integer zones.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
	public class MotionLog : DeviceLog
	{
		public MotionLog()
		{

		}
		/// <summary>
		/// Null until a caller assigns it, since the constructor leaves it unset.
		/// </summary>
		public List<int> Zones { get; set; }
	}
}
