/*
 * Tracks the state of one thermal alarm type from per-frame detections, optionally per area.
 * SetSet moves the event between start, continue and stop; Timestamp holds the time of the latest
 * positive frame and is DateTime.MinValue while idle. When areasSupport is set, ThermalAreas keeps
 * the latest detection time per area, and the event ends only once every area has stopped.
 * IsTimeOut and IsAnalyticDetected judge staleness from Timestamp with 10 s and 1 s windows.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base.Motion
{
	[Serializable]
	public struct ThermalAnalytics
	{
		public ThermalEventType type;
		/// <summary>
		/// Excluded from binary serialization; the ThermalAreas getter creates it on first read.
		/// </summary>
		[NonSerialized]
		private Dictionary<int, DateTime> thermalAreas;
		[XmlIgnore]
		public Dictionary<int, DateTime> ThermalAreas
		{
			get
			{
				if (thermalAreas == null)
					thermalAreas = new Dictionary<int, DateTime>();
				return thermalAreas;
			}
			set { thermalAreas = value; }
		}
		[NonSerialized]
		private DateTime timestamp;
		[XmlIgnore]
		public DateTime Timestamp
		{
			get { return timestamp; }
			// Every assignment, including the reset to MinValue on stop, writes the event name and
			// value to the console.
			set { Console.WriteLine(Name + " " + value.ToString()); timestamp = value; }
		}

		[XmlIgnore]
		[NonSerialized]
		public DateTime timestampEventStopped;
		public bool areasSupport;
		public bool IsRecorded;

		public string Name
		{
			get
			{
				switch (type)
				{
					case ThermalEventType.TemperatureWarning:
						return StaticTexts.text_temperatureWarning;
					case ThermalEventType.TemperatureAlarm:
						return StaticTexts.text_temperatureAlarm;
					case ThermalEventType.DiffWarning:
						return StaticTexts.text_diffWarning;
					case ThermalEventType.DiffAlarm:
						return StaticTexts.text_diffAlarm;
					case ThermalEventType.BodyTemperatureAlarm:
						return StaticTexts.text_bodyTemperatureAlarm;
					default:
						return "";
				}
			}
		}

		public EventsState SetSet(bool IsOnFrame, int Area)
		{
			if (IsOnFrame)
			{
				if (Timestamp == DateTime.MinValue)
				{
					Start(Area);
					return EventsState.Start;
				}
				else
				{
					Continue(Area);
					return EventsState.Continues;
				}
			}
			else
			{
				if (Timestamp != DateTime.MinValue)
				{
					Stop(Area);
					return EventsState.Stop;
				}
				else
					return EventsState.None;
			}
		}

		public bool IsAnalyticDetected
		{
			get
			{
				// An active event counts as detected; otherwise a detection still counts while
				// Time.IsTimeout reports under 1 s since Timestamp.
				if (IsEventContinues)
					return true;
				else
					return IsInDurationTime;
			}
		}

		private bool IsInDurationTime
		{
			get
			{
				double duration = 1; //[s]
				if (!Static.Time.IsTimeout(duration, Timestamp))
					return true;
				else
					return false;
			}
		}

		public bool IsEventContinues
		{
			get
			{
				return Timestamp != DateTime.MinValue;
			}
		}

		/// <summary>
		/// True only when the event is active and this area is in ThermalAreas.
		/// </summary>
		public bool IsEventContinuesWithArea(int Area)
		{
			bool ret = Timestamp != DateTime.MinValue;
			if (ThermalAreas.ContainsKey(Area))
				return ret;
			else
				return false;
		}

		public bool IsTimeOut()
		{
			double stopEventTimeout = 10; //In seconds
			if (Timestamp != DateTime.MinValue)
				if (Static.Time.IsTimeout(stopEventTimeout, Timestamp))
					return true;
			return false;
		}

		private void Start(int Area)
		{
			Timestamp = DateTime.Now;
			if (areasSupport)
				ThermalAreas[Area] = DateTime.Now;
		}

		private void Continue(int Area)
		{
			Timestamp = DateTime.Now;
			if (areasSupport)
				ThermalAreas[Area] = DateTime.Now;

		}

		private void Stop(int Area)
		{
			if (areasSupport)
			{
				// -1000 stops all areas: the dictionary is cleared, the Remove then does nothing,
				// the count is 0 and Timestamp is reset.
				if (Area == -1000)
					ThermalAreas.Clear();
				ThermalAreas.Remove(Area);
				if (ThermalAreas.Count == 0)
					Timestamp = DateTime.MinValue;
			}
			else
				Timestamp = DateTime.MinValue;
		}

		public override string ToString()
		{
			if (Name == "")
				return "Empty analytics";
			else
				return Name;
		}
	}
}
