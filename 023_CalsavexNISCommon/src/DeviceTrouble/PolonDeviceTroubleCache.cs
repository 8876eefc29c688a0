/*
 * Trouble cache for one device that holds active trouble strings, adding each at most once while
 * holding the shared mutex.
 */
using System.Collections.Generic;
using System.Text;
using Calsavex.NIS.Common.Essential;
namespace Calsavex.NIS.Common.DeviceTrouble
{
	[System.Serializable]
	public class PolonDeviceTroubleCache : BaseTroubleCache
	{
		public PolonDeviceTroubleCache(long id)
		{
			deviceId = id;
		}

		/// <summary>
		/// A new empty list per call, so no possible trouble types are offered.
		/// </summary>
		public override List<string> GetPossibleTroubleTypes()
		{
			return new List<string>();
		}

		public override string display()
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string item in ActiveTroubleType)
			{
				stringBuilder.AppendLine(item);
			}
			return stringBuilder.ToString();
		}

		public override void setTrouble(string value)
		{
			lock (mutex)
			{
				if (!ActiveTroubleType.Contains(value))
				{
					ActiveTroubleType.Add(value);
				}
			}
		}

		public override void setTroubleOnServer(string value)
		{
			lock (mutex)
			{
				if (!ActiveTroubleType.Contains(value))
				{
					ActiveTroubleType.Add(value);
					// The add packet goes out only when the value was new; a repeat changes
					// nothing and notifies no one.
					sendNotificationToClients(generatePacket(UpdateTroubleAction.add, value));
				}
			}
		}
	}
}
