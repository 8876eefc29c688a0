/*
 * Turns lock events into kernel states through Kernel.Instance.SetState. SetStatus dispatches on
 * the runtime type of the enum it receives and routes to SetConnected or SetDoorStatus, a null
 * enum triggering a refresh from the door's cached online values. SetConnected also resets those
 * cached values to -1 when an online door disconnects, which SetDoorStatus later reads as a full
 * reset. The SetOffline overloads mark a door or locker offline and force it connected.
 */
using Calsavex.NIS.Common;
using System;
using Calteto.Enums;
using Translation;
using Logs;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Translates lock events into kernel states for a CaltetoDoor and logs connect and disconnect
    /// transitions.
    /// </summary>
    internal class CaltetoStatusManager
    {
        public CaltetoStatusManager() { }
       
        /// <summary>
        /// A null enum means a full refresh. Connection is applied first, then, for online doors
        /// only, tamper and door status are re-read from the cached OnlineDoor values. Objects that
        /// are not CaltetoDoor are ignored.
        /// </summary>
        public void SetStatus(object o, Enum en, bool value)
        {
            if (o is CaltetoDoor)
            {
                CaltetoDoor sd = o as CaltetoDoor;
                // Type patterns match on the runtime type of en; a null en reaches only the null
                // case, and an enum of any other type matches no case and changes nothing.
                switch (en)
                {
                    case null:
                        SetConnected(sd, value);
                        if (!sd.Door.OfflineDoor)
                        {
                            // Tamper comes from the cached COVER_OPEN value, not from value, which
                            // in this case only drives the connection.
                            Kernel.Instance.SetState(sd, State.sabotage, sd.Door.OnlineDoor.TamperStatus == TamperStatus.COVER_OPEN);
                            SetDoorStatus(sd, sd.Door.OnlineDoor.DoorStatus);
                        }
                        break;
                    // For a communication event, value is the connected flag; the enum's own value
                    // is not read.
                    case CommunicationStatus commStatus:
                        SetConnected(sd, value);
                        break;
                    case DoorStatus doorStatus:
                        SetDoorStatus(sd, doorStatus);
                        break;
                    case TamperStatus tamperStatus:
                        // Likewise value directly sets sabotage, and the tamper value itself is
                        // not read.
                        Kernel.Instance.SetState(sd, State.sabotage, value);
                        break;
                }
            }
        }

        public void SetConnected(CaltetoDoor sd, bool value)
        {
            // Captured before SetState so a change can be detected below.
            bool prev = sd.IsConnected;
            Kernel.Instance.SetState(sd, State.connected, value);
            // When an online door disconnects, the cached statuses are set to -1, unless the
            // object's exact type is CaltetoLocker. A later full refresh reads those values:
            // tamper -1 is not COVER_OPEN, so sabotage clears, and door status -1 hits the reset
            // case in SetDoorStatus.
            if (sd.Door != null && sd.Door.OnlineDoor != null && sd.GetType() != typeof(CaltetoLocker) && !value && !sd.Door.OfflineDoor)
            {
                sd.Door.OnlineDoor.CommStatus = (CommunicationStatus)(-1);
                sd.Door.OnlineDoor.BatteryStatus = (BatteryStatus)(-1);
                sd.Door.OnlineDoor.DoorStatus = (DoorStatus)(-1);
                sd.Door.OnlineDoor.TamperStatus = (TamperStatus)(-1);
            }
            // Logs only on an actual change and never while offline is active, so repeated calls
            // with the same value add no entries.
            if (prev != value && !sd.HasActive(State.offline))
            {
                if (!value)
                    Kernel.Instance.AddLog(new DeviceLog(LogType.LOG_COMMUNICATION_FAULT, sd, sd.Name, dictionary.Instance["Communication fault (disconnected)"], DateTime.Now, true));
                else
                    Kernel.Instance.AddLog(new DeviceLog(LogType.LOG_COMMUNICATION_RESTORATION, sd, sd.Name, dictionary.Instance["Communication fault restored (connected)"], DateTime.Now, true));
            }
        }

        public void SetOffline(CaltetoDoor sd, bool value)
        {
            // Offline is set before SetConnected runs, so SetConnected's offline check sees the
            // new state. Clearing offline leaves the connected state as it is.
            Kernel.Instance.SetState(sd, State.offline, value);
            if (value)
                SetConnected(sd, true);
        }

        public void SetOffline(CaltetoLocker sl, bool value)
        {
            // The locker overload sets connected directly: no cache reset and no communication
            // log.
            Kernel.Instance.SetState(sl, State.offline, value);
            if (value)
                Kernel.Instance.SetState(sl, State.connected, value);
        }

        /// <summary>
        /// Maps one door status to the open, closed, alarm and related kernel flags; flags a case
        /// does not name keep their value, and a status with no case changes nothing.
        /// </summary>
        private void SetDoorStatus(CaltetoDoor sd, DoorStatus ds)
        {
            switch (ds)
            {
                case DoorStatus.DOOR_OPENED:
                    Kernel.Instance.SetState(sd, State.open, true);
                    Kernel.Instance.SetState(sd, State.closed, false);
                    // Stale openToLong and alarm are cleared only when GetStateValue shows them
                    // set.
                    if (Tools.IntToBool(sd.GetStateValue(State.openToLong)))
                        Kernel.Instance.SetState(sd, State.openToLong, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.alarm)))
                        Kernel.Instance.SetState(sd, State.alarm, false);
                    break;
                // A close also ends initializing and both emergency states, each cleared only if
                // set.
                case DoorStatus.DOOR_CLOSED:
                    Kernel.Instance.SetState(sd, State.closed, true);
                    Kernel.Instance.SetState(sd, State.open, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.openToLong)))
                        Kernel.Instance.SetState(sd, State.openToLong, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.alarm)))
                        Kernel.Instance.SetState(sd, State.alarm, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.initializing)))
                        Kernel.Instance.SetState(sd, State.initializing, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.emergency_open)))
                        Kernel.Instance.SetState(sd, State.emergency_open, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.emergency_close)))
                        Kernel.Instance.SetState(sd, State.emergency_close, false);
                    break;
                // Open is dropped in favour of openToLong; closed is left untouched.
                case DoorStatus.DOOR_OPENED_TOO_LONG:
                    Kernel.Instance.SetState(sd, State.open, false);
                    Kernel.Instance.SetState(sd, State.openToLong, true);
                    break;
                // A forced opening raises alarm as well as open.
                case DoorStatus.DOOR_FORCED_OPEN:
                    Kernel.Instance.SetState(sd, State.alarm, true);
                    Kernel.Instance.SetState(sd, State.open, true);
                    Kernel.Instance.SetState(sd, State.closed, false);
                    break;
                // Only sets initializing; DOOR_CLOSED is the case that clears it.
                case DoorStatus.DOOR_INITIALIZING:
                    Kernel.Instance.SetState(sd, State.initializing, true);
                    break;
                // -1 is the value SetConnected writes on disconnect; it clears open, closed, alarm
                // and openToLong but leaves initializing and both emergency states.
                case (DoorStatus)(-1):
                    Kernel.Instance.SetState(sd, State.open, false);
                    Kernel.Instance.SetState(sd, State.closed, false);
                    Kernel.Instance.SetState(sd, State.alarm, false);
                    Kernel.Instance.SetState(sd, State.openToLong, false);
                    break;
                // The two privilege cases mirror each other: each sets its own emergency state,
                // clears open and closed, and clears the other emergency state if set.
                case DoorStatus.DOOR_OPENED_BY_PRIVILEGE:
                    Kernel.Instance.SetState(sd, State.emergency_open, true);
                    Kernel.Instance.SetState(sd, State.closed, false);
                    Kernel.Instance.SetState(sd, State.open, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.emergency_close)))
                        Kernel.Instance.SetState(sd, State.emergency_close, false);
                    break;
                case DoorStatus.DOOR_BLOCKED_BY_PRIVILEGE:
                    Kernel.Instance.SetState(sd, State.emergency_close, true);
                    Kernel.Instance.SetState(sd, State.closed, false);
                    Kernel.Instance.SetState(sd, State.open, false);
                    if (Tools.IntToBool(sd.GetStateValue(State.emergency_open)))
                        Kernel.Instance.SetState(sd, State.emergency_open, false);
                    break;
            }
        }
    }
}
