using System.Collections.Generic;
namespace Calsavex.NIS.Common.DeviceTrouble
{
	/// <summary>
	/// The driver-side list of the trouble reports of one device. Update sorts a report into a new
	/// trouble or a restore; the subclass decides what a restore removes, and TroubleChanged tells
	/// the device which trouble descriptions appeared or went.
	/// </summary>
	public abstract class DeviceTroubleStatusCache
	{
		protected List<ITroubleStatus> active = new List<ITroubleStatus>();

		public event TroubleChangedEventHandler TroubleChanged;

		public void Update(ITroubleStatus info)
		{
			lock (active)
			{
				if (info.IsDamageActive)
				{
					HandleNewTrouble(info);
				}
				else
				{
					handleRestoreTrouble(info);
				}
			}
		}

		public void clear()
		{
			lock (active)
			{
				active.Clear();
			}
		}

		/// <summary>
		/// A report not yet on the list is added and announced.
		/// </summary>
		protected virtual void HandleNewTrouble(ITroubleStatus arg)
		{
			if (!checkIfElementIsOnTheList(arg))
			{
				active.Add(arg);
				fireEvent(TroubleAction.add, arg.Description);
			}
		}

		protected abstract void handleRestoreTrouble(ITroubleStatus arg);

		protected bool checkIfElementIsOnTheList(ITroubleStatus status)
		{
			return active.Exists(x => x.IsSimilar(status));
		}

		protected void removeAllRelevantTrouble(ITroubleStatus status)
		{
			active.RemoveAll(x => x.IsSimilar(status));
		}

		protected void fireEvent(TroubleAction action, string value)
		{
			TroubleChanged?.Invoke(this, new TroubleChangedEventArgs() { action = action, value = value });
		}
	}
}
