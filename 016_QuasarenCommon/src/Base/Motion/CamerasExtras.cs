/*
 * Turns per-frame detection results into start, continue and stop states for one camera event.
 * SetSet is called once per frame; timestampEventStopped holds the start time while the event is
 * active and DateTime.MinValue while idle, and timestamp holds the time of the latest positive
 * frame. StopIfTimeOut ends an active event once Time.IsTimeout reports 5 s past that latest
 * frame.
 */
using System;
using System.Xml.Serialization;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base.Motion
{
	public class CamerasExtras
	{
		[XmlIgnore]
		public DateTime timestamp;

		[XmlIgnore]
		[NonSerialized]
		public DateTime timestampEventStopped;

		public bool IsEventContinues
		{
			get
			{
				// Reading this property can end the event as a side effect, so a stale event
				// reports false.
				StopIfTimeOut();
				return TimestampEventStopped != DateTime.MinValue;
			}
		}
		public EventsState SetSet(bool IsOnFrame)
		{
			if (IsOnFrame)
			{
				if (TimestampEventStopped == DateTime.MinValue)
				{
					Start();
					return EventsState.Start;
				}
				else
				{
					Continue();
					return EventsState.Continues;
				}
			}
			else
			{
				if (TimestampEventStopped != DateTime.MinValue)
				{
					Stop();
					return EventsState.Stop;
				}
				else
					return EventsState.None;
			}
		}

		public bool StopIfTimeOut()
		{
			double duration = 5; //[s]
			if (TimestampEventStopped != DateTime.MinValue)
				if (Static.Time.IsTimeout(duration, timestamp))
				{
					Stop();
					return true;
				}
			return false;
		}

		private DateTime TimestampEventStopped
		{
			get
			{
				return timestampEventStopped;
			}
			set
			{
				timestampEventStopped = value;
			}
		}

		private void Start()
		{
			timestamp = DateTime.Now;
			// Any value other than DateTime.MinValue marks the event as active.
			TimestampEventStopped = DateTime.Now;
		}

		private void Continue()
		{
			timestamp = DateTime.Now;
		}

		private void Stop()
		{
			TimestampEventStopped = DateTime.MinValue;
		}

		public virtual void Update(string msg) { }
	}
}
