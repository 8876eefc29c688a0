/*
 * Keeps triggers keyed by id for lookup. On a miss in a client process, it reloads the whole set
 * from the server through MessagesSender and then records ids that are still not found.
 */
namespace Calsavex.NIS.Common.ClientSide
{
	using System.Collections.Generic;
	using System.Linq;

	using DorsaTor.Essential;
	/// <summary>
	/// Process-wide cache of triggers keyed by id; every access that touches the dictionary
	/// takes syncRoot.
	/// </summary>
	public class TriggerCache
	{
		private TriggerCache() 
		{
			this.syncRoot = new object();
			this.cache = new Dictionary<long, Trigger>();
		}

		private static TriggerCache instance = new TriggerCache();
		public static TriggerCache Instance => instance;

		private object syncRoot;
		private Dictionary<long, Trigger> cache;

		public Trigger GetTrigger(long triggerId)
		{
			lock(this.syncRoot)
			{
				// A stored null counts as a hit, so a missing id returns null without refetching
				// until its entry is removed or the cache is reloaded.
				if (this.cache.TryGetValue(triggerId, out Trigger trigger))
				{
					return trigger;
				}

				// A null marker is added only when the reload succeeded. In the server process, or
				// when the server returns no list, null is returned and nothing is stored.
				if (this.FillCache() && !this.cache.TryGetValue(triggerId, out trigger))
				{
					this.cache.Add(triggerId, null);
				}

				return trigger;
			}
		}

		public void Delete(long triggerId)
		{
			lock (this.syncRoot)
			{
				if (this.cache.ContainsKey(triggerId))
				{
					this.cache.Remove(triggerId);
				}
			}
		}

		public void Update(Trigger trigger)
		{
			lock (this.syncRoot)
			{
				if (this.cache.ContainsKey(trigger.Id))
				{
					this.cache[trigger.Id] = trigger;
				}
				else
				{
					this.cache.Add(trigger.Id, trigger);
				}
			}
		}

		/// <summary>
		/// Returns the cached ids that are not in the given list. This reads the dictionary under
		/// syncRoot.
		/// </summary>
		public List<long> GetNotExistedElements(List<long> list)
		{
			List<long> result = new List<long>();

			lock (this.syncRoot)
			{
				result = (from x in this.cache
						  where  !list.Contains(x.Key)
						 select x.Key).ToList();
			}

			return result;
		}

		public void Clear()
		{
			lock (this.syncRoot)
			{
				this.cache.Clear();
			}
		}

		private bool FillCache()
		{
			if (ApplicationType.AmIServer)
			{
				return false;
			}

			List<Trigger> triggers = MessagesSender.Instance.GetTriggers();
			if (triggers == null)
			{
				return false;
			}

			// Replaces the whole cache, dropping entries added by Update and any earlier null
			// markers.
			this.cache.Clear();

			foreach (var trigger in triggers)
			{
				this.cache.Add(trigger.Id, trigger);
			}

			return true;
		}

	}
}
