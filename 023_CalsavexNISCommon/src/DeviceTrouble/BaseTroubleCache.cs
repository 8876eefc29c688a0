using System.Collections.Generic;
using System.Linq;
using Utilities.Communication;
namespace Calsavex.NIS.Common.DeviceTrouble
{
	/// <summary>
	/// The list of active troubles of one device, by description. It travels with the device to
	/// the clients; the *OnServer methods change it on the server and tell the clients, the others
	/// change the local copy only (a client replays the server's packets through them).
	/// </summary>
	[System.Serializable]
	public abstract class BaseTroubleCache
	{
		protected long deviceId;

		[System.NonSerialized]
		private object _mutex;

		protected object mutex
		{
			get
			{
				if (_mutex == null)
				{
					System.Threading.Interlocked.CompareExchange(ref _mutex, new object(), null);
				}
				return _mutex;
			}
		}

		public List<string> ActiveTroubleType { get; } = new List<string>();

		public abstract List<string> GetPossibleTroubleTypes();

		public abstract string display();

		public abstract void setTrouble(string value);

		public abstract void setTroubleOnServer(string value);

		public virtual void unsetTrouble(string value)
		{
			lock (mutex)
			{
				ActiveTroubleType.Remove(value);
			}
		}

		public virtual void unsetTroubleOnServer(string value)
		{
			lock (mutex)
			{
				if (ActiveTroubleType.Remove(value))
				{
					sendNotificationToClients(generatePacket(UpdateTroubleAction.remove, value));
				}
			}
		}

		public virtual void clear()
		{
			lock (mutex)
			{
				ActiveTroubleType.Clear();
			}
		}

		public virtual void clearOnServer()
		{
			lock (mutex)
			{
				ActiveTroubleType.Clear();
				sendNotificationToClients(generatePacket(UpdateTroubleAction.clear, string.Empty));
			}
		}

		public bool IsActive()
		{
			lock (mutex)
			{
				return ActiveTroubleType.Count > 0;
			}
		}

		public bool IsActiveTrouble(string value)
		{
			lock (mutex)
			{
				return ActiveTroubleType.Contains(value);
			}
		}

		protected TroublePacket generatePacket(UpdateTroubleAction action, string value)
		{
			return new TroublePacket(deviceId, action, value);
		}

		protected void sendNotificationToClients(TroublePacket packet)
		{
			Kernel.Instance.Connections.SendToAll(MessageType.MsgTroubleStatus, packet);
		}
	}

	/// <summary>
	/// A trouble cache whose possible trouble types are declared by the device when the cache is
	/// made; the troubles themselves are kept as PolonDeviceTroubleCache keeps them.
	/// </summary>
	[System.Serializable]
	public class DeclaredTroubleCache : PolonDeviceTroubleCache
	{
		private readonly List<string> possibleTroubleTypes;

		public DeclaredTroubleCache(long id, string[] possible)
			: base(id)
		{
			possibleTroubleTypes = new List<string>(possible);
		}

		public override List<string> GetPossibleTroubleTypes()
		{
			return possibleTroubleTypes.ToList();
		}
	}
}
