/*
 * Translates status frames from Bellarel controllers into state changes and log entries for
 * devices, sensors and outputs. Each handler finds its target through the BellarelCentral given to
 * the constructor. Usually it finds the device by address first, then the sensor or output by
 * device address and point number, and most handlers stop when the device is missing or not
 * connected. State changes go through Kernel.Instance.SetState and log entries through
 * Kernel.Instance.AddLog. The private Set* helpers compare the current state first, so a repeated
 * frame adds no duplicate log. Diagnostic and summary frames reach the device's
 * IBellarelDamageDescription through MakeAndSendTroublePacket, and summary flags also drive the
 * Unknown and TamperAlarm trouble cache entries.
 */
using System;
using System.Linq;
using Bellarel.Common;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// This class applies status frames from Bellarel controllers to device, sensor and output
    /// states. Every handler first skips frames with no address and devices that are not found or
    /// not connected, and it logs only state changes.
    /// </summary>
    public class BellarelStateManager
    {
        /// <summary>
        /// Central that holds the device, sensor and output registry; every lookup in this class
        /// goes through it. NonSerialized keeps the field out of binary serialization of this
        /// object.
        /// </summary>
        [NonSerialized]
        private BellarelCentral Server;

        /// <summary>
        /// The central must be supplied here before any frame handler runs, because no handler
        /// checks Server for null.
        /// </summary>
        public BellarelStateManager(BellarelCentral server)
        {
            Server = server;
        }

        /// <summary>
        /// Handles a list of per-device connection flags. Unlike most handlers here, it also acts
        /// on devices that are currently disconnected, because updating that flag is its purpose.
        /// </summary>
        public void OnCommunicationFrame(Bellarel.Comunication.TCPFrame.CommunicationStatusFrame f, BellarelFrameEventArgs e)
        {
            // Elements without a device number are skipped, and the rest of the list still
            // applies.
            foreach (Bellarel.Comunication.TCPFrame.DeviceStatus deviceStatus in f.Elements)
                if (deviceStatus.Number != null)
                {
                    // Devices are looked up by controller number. Objects that are not
                    // BellarelDevice are ignored.
                    AppObject dev = Server.GetBellarelDevice((int)deviceStatus.Number);
                    if (dev != null && dev is BellarelDevice)
                    {
                        if (deviceStatus.IsConnected != null)
                        {
                            // Logging happens only on a real change. A controller that repeats the
                            // same connected flag on every poll therefore adds one entry, not one
                            // per frame.
                            if (dev.IsConnected != (bool)deviceStatus.IsConnected)
                            {
                                dev.SetConnectedState((bool)deviceStatus.IsConnected);
                                Logs.Enum.LogType logType = ((bool)deviceStatus.IsConnected)
                                    ? Logs.Enum.LogType.DEVICE_CONNECTED
                                    : Logs.Enum.LogType.DEVICE_DISCONNECTED;
                                string desc = ((bool)deviceStatus.IsConnected)
                                    ? Translation.dictionary.Instance["Device is connected"]
                                    : Translation.dictionary.Instance["Device is disconnected"];
                                // The entry carries the time reported with the frame event
                                // (e.DateAndTime), not the local clock.
                                Kernel.Instance.AddLog(new DeviceLog(
                                    logType, dev, dev.Name,
                                    desc, e.DateAndTime, true));
                            }
                        }
                        else
                        {
                            // A missing connection flag counts as a disconnect. This branch sets
                            // and logs without comparing against the current state.
                            dev.SetConnectedState(false);
                            Logs.Enum.LogType logType = Logs.Enum.LogType.DEVICE_DISCONNECTED;
                            string desc = Translation.dictionary.Instance["Device is disconnected"];
                            Kernel.Instance.AddLog(new DeviceLog(
                                logType, dev, dev.Name,
                                desc, e.DateAndTime, true));
                        }
                    }
                }
        }

        /// <summary>
        /// Maps the in-use flag of each output point to the damage state. An output that is not in
        /// use is marked damaged, and one back in use has its damage cleared. Each branch reads the
        /// current damage state first, so only transitions are logged.
        /// </summary>
        public void OnControlInUseFrame(Bellarel.Comunication.TCPFrame.ControlInUseFrame f, BellarelFrameEventArgs e)
        {   
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);
                // Status from a controller that is unknown or marked offline leaves all of its
                // points unchanged.
                if (dev != null && dev.IsConnected)
                {
                    foreach (Bellarel.Comunication.TCPFrame.ControlInUseListElement point in f.Elements)
                    {
                        if (point.Number != null)
                        {
                            AppObject output = Server.GetBellarelOutput(
                                (int)f.DeviceAddress, (int)point.Number);
                            if (output != null)
                            {
                                // Any output that appears in an in-use list counts as reachable
                                // and is marked connected before its state is evaluated.
                                if (!output.IsConnected)
                                    output.SetConnectedState(true);

                                if (output.IsConnected)
                                {
                                    // Any value other than true falls to the else branch and marks
                                    // the output damaged.
                                    if (point.IsInUse == true)
                                    {
                                        if (output.HasActive(State.damage))
                                        {
                                            // Example: an output with damage active that is
                                            // reported in use has its damage cleared and logs
                                            // INPUT_DAMAGE_DELETE with the Active output text. If
                                            // it is reported in use again, nothing happens.
                                            Kernel.Instance.SetState(output, State.damage, false);
                                            DeviceLog log = new DeviceLog(
                                                Logs.Enum.LogType.INPUT_DAMAGE_DELETE,
                                                output, output.Name, Translation.dictionary.Instance["Active output"],
                                                 f.DateAndTime, true);
                                            Kernel.Instance.AddLog(log);

                                        }
                                    }
                                    else
                                    {
                                        //inactive
                                        if (!output.HasActive(State.damage))
                                        {
                                            Kernel.Instance.SetState(output, State.damage, true);
                                            DeviceLog log = new DeviceLog(
                                                Logs.Enum.LogType.INPUT_DAMAGE,
                                                output, output.Name, Translation.dictionary.Instance["Inactive output"],
                                                 f.DateAndTime, true);

                                            Kernel.Instance.AddLog(log);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-output status. State arrives as an integer and is converted with Tools.IntToBool
        /// before SetOnInOutput, which does the change check and the logging. A frame without a
        /// point address or state is ignored.
        /// </summary>
        public void OnControlOutputFrame(Bellarel.Comunication.TCPFrame.ControlOutputFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);
                if (dev != null && dev.IsConnected)
                {

                    if (f.PointAddress != null)
                    {
                        AppObject ob = Server.GetBellarelOutput((int)f.DeviceAddress, (int)f.PointAddress);
                        if (ob != null)
                        {
                            // A frame without State leaves the output unchanged, although the
                            // output is still looked up.
                            if (f.State != null)
                                SetOnInOutput(ob, Tools.IntToBool((int)f.State), e.DateAndTime);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Bulk form of OnControlOutputFrame. Each numbered point updates the on state of its
        /// output through SetOnInOutput. Unnumbered or unknown points are skipped, and the other
        /// elements in the same frame still apply.
        /// </summary>
        public void OnControlOutputsFrame(Bellarel.Comunication.TCPFrame.ControlOutputsFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);
                if (dev != null && dev.IsConnected)
                {

                    foreach (Bellarel.Comunication.TCPFrame.PointListElement point in f.Elements)
                    {
                        if (point.Number != null)
                        {
                            AppObject ob = Server.GetBellarelOutput(
                                (int)f.DeviceAddress, (int)point.Number);

                            if (ob != null)
                            {


                                SetOnInOutput(ob, point.IsActive, e.DateAndTime);

                            }
                        }
                    }

                }
            }
        }

        public void OnDescriptionFrameFrame(Bellarel.Comunication.TCPFrame.DescriptionFrame f, BellarelFrameEventArgs e)
        {
        }


        /// <summary>
        /// Single diagnostic alarm. The point address serves as the channel number when the
        /// device's possible diagnostics are matched, so an alarm on a channel that no diagnostic
        /// lists is dropped inside MakeAndSendTroublePacket.
        /// </summary>
        public void OnDiagAlarmFrame(Bellarel.Comunication.TCPFrame.DiagAlarmFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (dev != null && dev.IsConnected)
                {
                    if (f.PointAddress != null)
                    {

                        if (f.AlarmState != null)
                        {
                            // The channel trouble is recorded on the device object, not on a
                            // sensor.
                            MakeAndSendTroublePacket(dev,(bool)f.AlarmState, Bellarel.Enums.BellarelDescriptionEnum.CHANNEL, (int)f.DeviceAddress, (int)f.PointAddress);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// List form of OnDiagAlarmFrame. For each numbered channel, point.Exists decides whether
        /// the trouble is set or unset, and each element is matched on its own.
        /// </summary>
        public void OnDiagAlarmsFrame(Bellarel.Comunication.TCPFrame.DiagAlarmsFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (dev != null && dev.IsConnected)
                {
                    foreach (Bellarel.Comunication.TCPFrame.DiagAlarmListElement point in f.Elements)
                    {
                        if (point.Number != null)
                        {
                           
                            MakeAndSendTroublePacket(dev, point.Exists, Bellarel.Enums.BellarelDescriptionEnum.CHANNEL, (int)f.DeviceAddress, (int)point.Number);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets or clears the fully monitored state. The condition short-circuits: SetState runs
        /// only when the current state differs, and a log is written only when SetState reports
        /// success, so a rejected change leaves no entry. true logs INPUT_BLOCK and false logs
        /// INPUT_UNBLOCK.
        /// </summary>
        private void SetFullMonitoredInput(AppObject input, bool value, DateTime d)
        {
            if (input != null && input.IsConnected &&
                input.HasActive(State.monitored) != value &&
                Kernel.Instance.SetState(input, State.monitored, value))
            {
                Logs.Enum.LogType type = (value)
                    ? Logs.Enum.LogType.INPUT_BLOCK : Logs.Enum.LogType.INPUT_UNBLOCK;

                Log log = new DeviceLog(type,
                    input, input.Name,
                    Log.GetTypeDescription(type),
                    d, true);
                if (log != null)
                    Kernel.Instance.AddLog(log);
            }
        }

        #region Filter Alarm
        public void OnFilterAlarmFrame(Bellarel.Comunication.TCPFrame.FilterAlarmFrame f, BellarelFrameEventArgs e)
        {
        }

        public void OnFilterAlarmsFrame(Bellarel.Comunication.TCPFrame.FilterAlarmListFrame f, BellarelFrameEventArgs e)
        {
        }
        #endregion

        #region PreAlarm
        /// <summary>
        /// Updates the preAlarm state of each sensor. Sensors are found by device id, device
        /// address and point number. A sensor that is not found or not connected is skipped without
        /// affecting the other elements.
        /// </summary>
        public void OnPreAlarmsFrame(Bellarel.Comunication.TCPFrame.PreAlarmsFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);
                if (dev != null && dev.IsConnected)
                {
                    foreach (Bellarel.Comunication.TCPFrame.PreAlarmListElem o in f.Elements)
                    {
                        
                        
                        if (o.Number != null)
                        {
                            AppObject obj = Server.GetBellarelSensor(
                                dev.Id, (int)f.DeviceAddress, (int)o.Number);

                            if (obj != null && obj.IsConnected)
                            {
                                // Same compare-then-set pattern as the helpers. For example, a
                                // sensor already in preAlarm that receives IsPreAlarm true causes
                                // no SetState call and no log.
                                if (obj.HasActive(State.preAlarm) != o.IsPreAlarm &&
                                    Kernel.Instance.SetState(obj, State.preAlarm, o.IsPreAlarm))
                                {
                                    Logs.Enum.LogType type = (o.IsPreAlarm)
                                        ? Logs.Enum.LogType.PRE_ALARM : Logs.Enum.LogType.PRE_ALARM_RESTORE;

                                    DeviceLog log = new DeviceLog(type,
                                        obj, obj.Name,
                                        Log.GetTypeDescription(type),
                                        e.DateAndTime, true);
                                    Kernel.Instance.AddLog(log);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion 

        /// <summary>
        /// Applies the alarm flag to a sensor, and ignores inputs that are not BellarelSensor. With
        /// alarm monitoring on, a raise creates an Alarm entry and sets alarmProgram, and a restore
        /// creates a DeviceLog. With monitoring off, only clearing an already active alarm is
        /// allowed, so a sensor can leave alarm but never enter it.
        /// </summary>
        private void SetAlarmInInput(AppObject input, bool value, DateTime d, string des = "")
        {
            if (input != null && input.IsConnected)
            {
                BellarelSensor sensor = input as BellarelSensor;
                if (sensor != null)
                {
                    if (sensor.IsAlarmMonitored)
                    {
                        if (input.HasActive(State.alarm) != value &&
                            Kernel.Instance.SetState(input, State.alarm, value))
                        {
                            Logs.Enum.LogType type = (value)
                                ? Logs.Enum.LogType.INPUT_ALARM : Logs.Enum.LogType.INPUT_ALARM_RESTORE;

                            Log Log = null;
                            // Example: a raise with des "Location: Side: A" gives the INPUT_ALARM
                            // text followed by a space and that location. An empty des adds
                            // nothing, not even the space.
                            if (value)
                            {
                                //اگر ورودی آلارم داشت آلارم ایجاد میگردد
                                Log = new Alarm(type,
                                    input, input.Name,
                                    Log.GetTypeDescription(type) + ((string.IsNullOrEmpty(des)) ? "" : " " + des),
                                    d, null);
                            }else
                            {
                                //اگر ورودی از آلارم خارج شد لاگ دستگاه ایجاد میگردد  
                                Log = new DeviceLog(type,
                                    input, input.Name,
                                    Log.GetTypeDescription(type) + ((string.IsNullOrEmpty(des)) ? "" : " " + des),
                                    d, true);
                            }
                            if (Log != null)
                                Kernel.Instance.AddLog(Log);

                            // This method sets alarmProgram on a raise and does not clear it on a
                            // restore.
                            if (value)
                            {
                                Kernel.Instance.SetState(input, State.alarmProgram, value);
                            }
                        }
                    }
                    else
                    {
                        //این قسمت برای وقتی است که پایش آلارم فعال نیست ولی در فهرست آلارمها فعالیت
                        //آلارم وجود دارد
                        if (value == false && input.HasActive(State.alarm))
                        {
                            // value is false in this branch, so the type below always resolves to
                            // INPUT_ALARM_RESTORE.
                            if (Kernel.Instance.SetState(input, State.alarm, value))
                            {
                                Logs.Enum.LogType type = (value)
                                    ? Logs.Enum.LogType.INPUT_ALARM : Logs.Enum.LogType.INPUT_ALARM_RESTORE;

                                DeviceLog log = new DeviceLog(type,
                                    input, input.Name,
                                    Log.GetTypeDescription(type) + ((string.IsNullOrEmpty(des)) ? "" : " " + des),
                                    d, true);  
                                if (log != null)
                                    Kernel.Instance.AddLog(log);                                
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Same structure as SetAlarmInInput for the tamper flag. It is gated by
        /// IsSupervisionMonitored and uses the violation state. Both raise and restore are written
        /// as DeviceLog entries, and no program state is set.
        /// </summary>
        private void SetViolationInInput(AppObject input, bool value, DateTime d, string des = "")
        {
            if (input != null && input.IsConnected)
            {
                BellarelSensor sensor = input as BellarelSensor;
                if (sensor != null)
                {
                    if (sensor.IsSupervisionMonitored)
                    {
                        if (input.HasActive(State.violation) != value &&
                            Kernel.Instance.SetState(input, State.violation, value))
                        {
                            Logs.Enum.LogType type = (value)
                                ? Logs.Enum.LogType.INPUT_VIOLATION : Logs.Enum.LogType.INPUT_VIOLATION_RESTORE;

                            DeviceLog log = new DeviceLog(type,
                                input, input.Name, Log.GetTypeDescription(type) + ((string.IsNullOrEmpty(des)) ? "" : " " + des),
                                d, true);
                            Kernel.Instance.AddLog(log);
                        }
                    } 
                    else
                    {
                        //این قسمت برای وقتی است که پایش خراب کاری فعال نیست ولی در فهرست خراب کاریها فعالیت
                        //خرابکاری وجود دارد
                        if (value == false && input.HasActive(State.violation))
                        {
                            // Restore-only path: with supervision monitoring off, an active
                            // violation can be cleared, but a new one is never recorded.
                            if (Kernel.Instance.SetState(input, State.violation, value))
                            {
                                Logs.Enum.LogType type = (value)
                                    ? Logs.Enum.LogType.INPUT_VIOLATION : Logs.Enum.LogType.INPUT_VIOLATION_RESTORE;

                                DeviceLog log = new DeviceLog(type,
                                    input, input.Name, Log.GetTypeDescription(type) + ((string.IsNullOrEmpty(des)) ? "" : " " + des),
                                    d, true);
                                Kernel.Instance.AddLog(log);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs a device whose reported type differs from its configured DeviceType while the
        /// device is disconnected. The first mismatch logs at once through firstConnect. After
        /// that, IsTimeout limits logging to once per 10000 ms of frame time for that device.
        /// </summary>
        internal void OnDeviceTypeFrame(Bellarel.Comunication.TCPFrame.DeviceTypeFrame deviceTypeFrame,
            BellarelFrameEventArgs e)
        {
            foreach (Bellarel.Comunication.TCPFrame.DeviceTypeSimpleElem dev in deviceTypeFrame.Elements)
            {
                if (dev.Number != null)
                {
                    AppObject obj = Server.GetBellarelDevice((int)dev.Number);

                    if (obj != null)
                    {
                        // The direct cast expects the central to return a BellarelDevice for a
                        // device number; tmp below is the same object.
                        if (((BellarelDevice)obj).DeviceType != dev.Type && !obj.IsConnected)
                        {
                            BellarelDevice tmp = obj as BellarelDevice;
                            // Example: if firstConnectDate is t, a frame at t+4 s gives no log. A
                            // frame at t+11 s logs and moves firstConnectDate to t+11 s.
                            if (tmp.firstConnect || IsTimeout(tmp.firstConnectDate, 10000, e.DateAndTime))
                            {
                                // Storing this frame's time restarts the 10 s window from now on.
                                tmp.firstConnectDate = e.DateAndTime;
                                tmp.firstConnect = false;
                                Kernel.Instance.AddLog(
                                    new DeviceLog(Logs.Enum.LogType.UNKNOWN_DEVICE_TYPE,
                                            obj, obj.Name, Translation.dictionary.Instance["Unknown device type"],
                                             e.DateAndTime, true));
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns true when date is more than miliseconds before relativeTo, or when date is later
        /// than relativeTo. The second test means a stored time ahead of the frame time counts as
        /// expired, so a clock that moves backwards cannot hold the window shut. Example: date t,
        /// 10000 ms and relativeTo exactly t+10 s give false, because the comparison is strict.
        /// </summary>
        private bool IsTimeout(DateTime date, int miliseconds, DateTime relativeTo)
        {
            DateTime now = relativeTo;
            if (date.AddMilliseconds(miliseconds) < now || date > now)
                return true;
            return false;
        }

        /// <summary>
        /// Sets the on state of an output and logs OUTPUT_ON or OUTPUT_OFF. Any status received for
        /// an output marks it connected first, as the in-use handler also does.
        /// </summary>
        private void SetOnInOutput(AppObject output, bool value, DateTime d)
        {
            if (output != null)
            {
                if (!output.IsConnected)
                    output.SetConnectedState(true);

                // Example: an output already on that receives true skips SetState and logging.
                // Receiving false calls SetState and logs OUTPUT_OFF only if SetState returns
                // true.
                if (output.IsConnected && output.HasActive(State.on) != value &&
                    Kernel.Instance.SetState(output, State.on, value))
                {
                    Logs.Enum.LogType logType = (value)
                        ? Logs.Enum.LogType.OUTPUT_ON : Logs.Enum.LogType.OUTPUT_OFF;
                    DeviceLog log = new DeviceLog(logType,
                        output, output.Name, Log.GetTypeDescription(logType), d, true);
                    Kernel.Instance.AddLog(log);
                }
            }
        }

        /// <summary>
        /// Builds a readable location suffix from a location item, chosen by loc.Type. Each case
        /// casts loc to its item class with as, so a type code paired with a different item class
        /// leaves the description empty. Unlisted type codes also return an empty string, which
        /// callers append as nothing.
        /// </summary>
        private string GetLocationDescription(Bellarel.Comunication.TCPFrame.Locations.LocationItem loc)
        {
            string description = "";
            switch (loc.Type)
            {
                case 513:
                case 514:
                    {
                        //OmniTRAX Location
                        Bellarel.Comunication.TCPFrame.Locations.OmniTraxLocationItem item =
                            loc as Bellarel.Comunication.TCPFrame.Locations.OmniTraxLocationItem;

                        if (item != null)
                        {
                            // Side 0 is shown as A and any other non-null side as B; a null Meter
                            // leaves the distance value empty. Example: Side 1 and Meter 250 give
                            // "Location: Side: B Distance: 250 m" before translation.
                            description = Translation.dictionary.Instance["Location"] + ": " + 
                                Translation.dictionary.Instance["Side"] + ": " +
                                ((item.Side != null) 
                                    ? ((item.Side == 0) ? "A" : "B")
                                    : Translation.dictionary.Instance["Unknown"]) + " " +
                                Translation.dictionary.Instance["Distance"] + ": " +
                                ((item.Meter != null) 
                                    ? item.Meter + " m" : "");
                        }
                    }
                    break;
                case 523:
                case 525:
                case 527:
                    {
                        //FlexZone Location
                        Bellarel.Comunication.TCPFrame.Locations.FlexLocationItem item =
                            loc as Bellarel.Comunication.TCPFrame.Locations.FlexLocationItem;

                        if (item != null)
                        {
                            // Same format as the case above, built from FlexLocationItem.
                            description = Translation.dictionary.Instance["Location"] + ": " +
                                Translation.dictionary.Instance["Side"] + ": " +
                                ((item.Side != null) ? ((item.Side == 0) ? "A" : "B")
                                : Translation.dictionary.Instance["Unknown"]) + " " +
                                Translation.dictionary.Instance["Distance"] + ": " +
                                ((item.Meter != null) ? 
                                    item.Meter + " m" : "");
                        }
                    }
                    break;
                case 530: //LM1000
                    {
                        Bellarel.Comunication.TCPFrame.Locations.LM1000Location item =
                            loc as Bellarel.Comunication.TCPFrame.Locations.LM1000Location;

                        if (item != null)
                        {
                            // HeadPosition is printed through ToString, with no unit.
                            description = Translation.dictionary.Instance["Location"] + ": " +
                                ((item.HeadPosition != null) ?
                                    item.HeadPosition.ToString() : Translation.dictionary.Instance["Unknown"]);
                        }
                    }
                    break;
                case 1792:
                case 1793:
                    {
                        Bellarel.Comunication.TCPFrame.Locations.FiberPatrolSensorUnitLocation item =
                            loc as Bellarel.Comunication.TCPFrame.Locations.FiberPatrolSensorUnitLocation;

                        if (item != null)
                        {
                            if (item.HasAlarmClassification)
                            {
                                string velocityUnit = "";
                                string unit = "";
                                // Units are chosen only when both Velocity and Unit are present: 0
                                // gives mph and ft, 1 gives kph and m, and any other value leaves
                                // both empty. Without a velocity, position and altitude print with
                                // no unit even if Unit is set.
                                if (item.AlarmClassification.Velocity != null)
                                {
                                    if (item.AlarmClassification.Unit != null)
                                    {
                                        if (item.AlarmClassification.Unit == 0)
                                        {
                                            velocityUnit = "mph";
                                            unit = "ft";
                                        }
                                        else if (item.AlarmClassification.Unit == 1)
                                        {
                                            velocityUnit = "kph";
                                            unit = "m";
                                        }
                                    }
                                }
                                // Position and altitude carry the distance unit; latitude and
                                // longitude print without one. Example: Position 42, Unit 1 and
                                // Velocity 3 give "Location: 42 m" here and "Velocity: 3 kph" in
                                // the classification part.
                                description = Translation.dictionary.Instance["Location"] + ": " +
                                    ((item.Position != null) ?
                                        item.Position.ToString() + " " + unit : Translation.dictionary.Instance["Unknown"]) + " " +
                                        Translation.dictionary.Instance["Latitude"] + ": " +
                                        ((item.Latitude != null) ?
                                            item.Latitude.ToString() : Translation.dictionary.Instance["Unknown"]) + " " +
                                    Translation.dictionary.Instance["Longitude"] + ": " +
                                        ((item.Longitude != null) ?
                                            item.Longitude.ToString() : Translation.dictionary.Instance["Unknown"]) + " " +
                                    Translation.dictionary.Instance["Altitude"] + ": " +
                                    ((item.Altitude != null) ?
                                        item.Altitude + " " + unit : Translation.dictionary.Instance["Unknown"]);

                                // The classification fields follow the position block after a
                                // space. Each missing value prints the translated Unknown text.
                                description += " " +
                                    Translation.dictionary.Instance["Code"] + ": " +
                                    ((item.AlarmClassification.AlarmClassification != null) ?
                                        item.AlarmClassification.AlarmClassification.ToString() : Translation.dictionary.Instance["Unknown"]) + " " +
                                Translation.dictionary.Instance["Magnitude"] + ": " +
                                    ((item.AlarmClassification.Magnitude != null) ?
                                        item.AlarmClassification.Magnitude.ToString() : Translation.dictionary.Instance["Unknown"]) + " " +
                                Translation.dictionary.Instance["Velocity"] + ": " +
                                    ((item.AlarmClassification.Velocity != null) ?
                                        item.AlarmClassification.Velocity + " " + velocityUnit : Translation.dictionary.Instance["Unknown"]);
                            }
                            else
                            {
                                // Without a classification no unit is known, so every value prints
                                // bare.
                                description = Translation.dictionary.Instance["Location"] + ": " +
                                    ((item.Position != null) ?
                                        item.Position.ToString() : Translation.dictionary.Instance["Unknown"]) + " " +
                                        Translation.dictionary.Instance["Latitude"] + ": " +
                                        ((item.Latitude != null) ?
                                            item.Latitude.ToString() : Translation.dictionary.Instance["Unknown"]) + " " +
                                    Translation.dictionary.Instance["Longitude"] + ": " +
                                        ((item.Longitude != null) ?
                                            item.Longitude.ToString() : Translation.dictionary.Instance["Unknown"]) + " " +
                                    Translation.dictionary.Instance["Altitude"] + ": " +
                                    ((item.Altitude != null) ?
                                        item.Altitude.ToString() : Translation.dictionary.Instance["Unknown"]);
                            }
                        }    
                    }
                    break;
                // These two codes produce no description, the same as an unlisted type.
                case 2048: //FridayCommLocation
                case 2049:
                    break;
            }
            return description;
        }

        /// <summary>
        /// Logs the controller database version as an information message. 0 shows the translated
        /// Default text, 65535 shows NoData, and any other value shows its number. A frame without
        /// a version adds no log.
        /// </summary>
        internal void OnDataBaseVersionFrame(Bellarel.Comunication.TCPFrame.DataBaseVersionFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject obj = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (obj != null && obj.IsConnected)
                {
                    string strValue = "";
                    if (f.DataBaseVersion != null)
                    {
                        if (f.DataBaseVersion == 0)
                        {
                            strValue = Translation.dictionary.Instance["Default"];
                        }
                        else if (f.DataBaseVersion == 65535)
                        {
                            strValue = Translation.dictionary.Instance["NoData"];
                        }
                        else
                        {
                            strValue = f.DataBaseVersion.ToString();
                        }
                        Kernel.Instance.AddLog(
                            new DeviceLog(Logs.Enum.LogType.INFORMATION_MESSAGE,
                                obj, obj.Name, Translation.dictionary.Instance["Database version"] + ": " + strValue, f.DateAndTime, true));
                    }
                }
            }
        }

        /// <summary>
        /// Single sensor alarm event, in which one frame updates both the alarm and the tamper
        /// state of the same sensor. The sensor is not checked here, because SetAlarmInInput and
        /// SetViolationInInput return early on null or disconnected inputs.
        /// </summary>
        public void OnSensorAlarmFrame(Bellarel.Comunication.TCPFrame.SensorAlarmFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (dev != null && dev.IsConnected)
                {
                    if (f.SensorAlarmNumber != null)
                    {
                        string locDescription = "";
                        AppObject obj = Server.GetBellarelSensor(
                            dev.Id, (int)f.DeviceAddress, (int)f.SensorAlarmNumber);
                        // The location text is built once and appended to both log descriptions.
                        // Without a location, both entries get only the plain type description.
                        if (f.HasLocation)
                            locDescription = GetLocationDescription(f.LocationItem);
                        SetAlarmInInput(obj, f.IsAlarm, f.DateAndTime, locDescription);
                        SetViolationInInput(obj, f.IsTamper, f.DateAndTime, locDescription);
                    }
                }
            }
        }

        /// <summary>
        /// List form without location. Each numbered element updates alarm and then tamper for its
        /// sensor.
        /// </summary>
        public void OnSensorAlarmsFrame(Bellarel.Comunication.TCPFrame.SensorAlarmListFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (dev != null && dev.IsConnected)
                {
                    foreach (Bellarel.Comunication.TCPFrame.AlarmListElement point in f.Elements)
                    {
                        if (point.Number != null)
                        {
                            AppObject obj = Server.GetBellarelSensor(
                                dev.Id, (int)f.DeviceAddress, (int)point.Number);
                            SetAlarmInInput(obj, point.IsAlarm, f.DateAndTime);
                            SetViolationInInput(obj, point.IsTamper, f.DateAndTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnControlInUseFrame for sensors: damage is set when a sensor is not in use and
        /// cleared when it is. Unlike the output handler, sensors are not marked connected here,
        /// and disconnected ones are skipped.
        /// </summary>
        public void OnSensorInUseFrame(Bellarel.Comunication.TCPFrame.SensorInUseFrame f, 
            BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);
                if (dev != null && dev.IsConnected)
                {
                    foreach (Bellarel.Comunication.TCPFrame.SensorInUseListElement point in f.Elements)
                    {
                        if (point.Number != null)
                        {
                            AppObject input = Server.GetBellarelSensor(
                                dev.Id, (int)f.DeviceAddress, (int)point.Number);

                            if (input != null && input.IsConnected)
                            {
                                if (point.IsInUse == true)
                                {
                                    if (input.HasActive(State.damage))
                                    {
                                        Kernel.Instance.SetState(input, State.damage, false);
                                        DeviceLog log = new DeviceLog(
                                            Logs.Enum.LogType.INPUT_DAMAGE_DELETE,
                                            input, input.Name, Translation.dictionary.Instance["Active input"],
                                             f.DateAndTime, true);
                                        Kernel.Instance.AddLog(log);

                                    }
                                }
                                else
                                {
                                    // Example: a sensor reported not in use in two frames sets
                                    // damage and logs only on the first frame, because the second
                                    // finds damage already active.
                                    if (!input.HasActive(State.damage))
                                    {
                                        Kernel.Instance.SetState(input, State.damage, true);
                                        DeviceLog log = new DeviceLog(
                                            Logs.Enum.LogType.INPUT_DAMAGE,
                                            input, input.Name, Translation.dictionary.Instance["Inactive Input"],
                                             f.DateAndTime, true);

                                        Kernel.Instance.AddLog(log);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies HasTrouble into the deviceDamage state of each sensor. It logs DEVICE_DAMAGE on
        /// set and DEVICE_DAMAGE_DELETE on clear, and only when the state changes and SetState
        /// succeeds.
        /// </summary>
        public void OnSensorTroubleFrame(Bellarel.Comunication.TCPFrame.SensorTroubleFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (dev != null && dev.IsConnected)
                {
                    foreach (Bellarel.Comunication.TCPFrame.SensorTroubleListElem o in f.Elements)
                    {
                        if (o.Number != null)
                        {
                            AppObject obj = Server.GetBellarelSensor(
                                dev.Id, (int)f.DeviceAddress, (int)o.Number);

                            if (obj != null && obj.IsConnected)
                            {
                                if (obj.HasActive(State.deviceDamage) != o.HasTrouble &&
                                    Kernel.Instance.SetState(obj, State.deviceDamage, o.HasTrouble))
                                {
                                    Logs.Enum.LogType logType = (o.HasTrouble)
                                        ? Logs.Enum.LogType.DEVICE_DAMAGE : Logs.Enum.LogType.DEVICE_DAMAGE_DELETE;

                                    DeviceLog log = new DeviceLog(logType,
                                        obj, obj.Name,
                                        Log.GetTypeDescription(logType),
                                        f.DateAndTime, true);
                                    Kernel.Instance.AddLog(log);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs the controller software version against the central itself, not against a device.
        /// Example: Xnum 2, Ynum 1, Znum 0 and Buildnum 57 give "Version: 2.1.0 build:57" with the
        /// label translated.
        /// </summary>
        internal void OnVersionFrame(Bellarel.Comunication.TCPFrame.VersionFrame versionFrame, BellarelFrameEventArgs e)
        {
            if (versionFrame != null)
            {
                string strValue = string.Format(
                    "{0}: {1}.{2}.{3} build:{4}",
                    Translation.dictionary.Instance["Version"], versionFrame.Xnum, versionFrame.Ynum, versionFrame.Znum, versionFrame.Buildnum
                    );
                Kernel.Instance.AddLog(
                    new DeviceLog(Logs.Enum.LogType.INFORMATION_MESSAGE,
                        Server, Server.Name, strValue, e.DateAndTime, true));
            }
        }

        internal void OnStandByFrame(Bellarel.Comunication.TCPFrame.StandByFrame standByFrame, BellarelFrameEventArgs e)
        {
        }

        /// <summary>
        /// Logs whether the redundant server is active. A missing IsActive value is reported as No,
        /// the same as false.
        /// </summary>
        internal void OnMateFrame(Bellarel.Comunication.TCPFrame.MateStatFrame mateStatFrame, BellarelFrameEventArgs e)
        {
            if (mateStatFrame != null)
            {
                string mateActiveStr =
                    (mateStatFrame.IsActive != null)
                    ? ((bool)mateStatFrame.IsActive) ? Translation.dictionary.Instance["Yes"] : Translation.dictionary.Instance["No"]
                    : Translation.dictionary.Instance["No"];
                string strValue = string.Format("{0}: {1}", 
                    Translation.dictionary.Instance["Activity of redundant server"], mateActiveStr);
                Kernel.Instance.AddLog(
                    new DeviceLog(Logs.Enum.LogType.INFORMATION_MESSAGE,
                        Server, Server.Name, strValue, e.DateAndTime, true));
            }
        }

        /// <summary>
        /// Sets monitOnlyAlarm, logging INPUT_ALARM_BLOCK on set and INPUT_ALARM_UNBLOCK on clear.
        /// With insertlog false the state changes silently, which the shunt handlers use when
        /// moving an input to full monitoring.
        /// </summary>
        private void SetMonitorAlarmInput(AppObject input, bool value, DateTime d, bool insertlog = true)
        {
            if (input != null && input.IsConnected &&
                input.HasActive(State.monitOnlyAlarm) != value &&
                Kernel.Instance.SetState(input, State.monitOnlyAlarm, value))
            {
                if (insertlog)
                {
                    Logs.Enum.LogType type = (value)
                        ? Logs.Enum.LogType.INPUT_ALARM_BLOCK : Logs.Enum.LogType.INPUT_ALARM_UNBLOCK;

                    Log Log = new DeviceLog(type,
                        input, input.Name,
                        Log.GetTypeDescription(type),
                        d, true);
                    if (Log != null)
                        Kernel.Instance.AddLog(Log);
                }
            }
        }

        /// <summary>
        /// Counterpart of SetMonitorAlarmInput for monitOnlyViolation, using the violation block
        /// and unblock log types.
        /// </summary>
        private void SetMonitorTamperInput(AppObject input, bool value, DateTime d, bool insertlog = true)
        {
            if (input != null && input.IsConnected &&
                input.HasActive(State.monitOnlyViolation) != value &&
                Kernel.Instance.SetState(input, State.monitOnlyViolation, value))
            {
                if (insertlog)
                {
                    Logs.Enum.LogType type = (value)
                        ? Logs.Enum.LogType.INPUT_VIOLATION_BLOCK : Logs.Enum.LogType.INPUT_VIOLATION_UNBLOCK;

                    Log Log = new DeviceLog(type,
                        input, input.Name,
                        Log.GetTypeDescription(type),
                        d, true);
                    if (Log != null)
                        Kernel.Instance.AddLog(Log);
                }
            }
        }

        /// <summary>
        /// Maps the two disable flags of a shunt frame onto three monitoring states: full
        /// monitoring, alarm only (monitOnlyAlarm) and tamper only (monitOnlyViolation). Each
        /// branch clears the states it does not set, so at most one stays set.
        /// </summary>
        public void OnShuntFrame(Bellarel.Comunication.TCPFrame.ShuntFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);
                if (dev != null && dev.IsConnected)
                {

                    if (f.SensorAlarmNumber != null)
                    {
                        AppObject o = Server.GetBellarelSensor(
                            dev.Id, (int)f.DeviceAddress, (int)f.SensorAlarmNumber);

                        if (o != null && o.IsConnected)
                        {
                            // Alarm enabled and tamper disabled: only the alarm stays monitored.
                            if(f.IsAlarmDisable == false && f.IsTamperDisable == true)
                            {
                                SetFullMonitoredInput(o,false, e.DateAndTime);
                                SetMonitorAlarmInput(o, true, e.DateAndTime);
                                SetMonitorTamperInput(o, false, e.DateAndTime);
                            }
                            else if (f.IsAlarmDisable == true && f.IsTamperDisable == false)
                            {
                                // Tamper enabled and alarm disabled: only the tamper stays
                                // monitored.
                                SetFullMonitoredInput(o, false, e.DateAndTime);
                                SetMonitorAlarmInput(o, false, e.DateAndTime);
                                SetMonitorTamperInput(o, true, e.DateAndTime);

                            }
                            else if (f.IsAlarmDisable == false && f.IsTamperDisable == false)
                            {
                                // Both enabled: the partial states are cleared without logs before
                                // full monitoring is set, so the switch produces at most one log,
                                // from SetFullMonitoredInput, instead of three.
                                SetMonitorAlarmInput(o, false, e.DateAndTime, false);
                                SetMonitorTamperInput(o, false, e.DateAndTime, false);
                                SetFullMonitoredInput(o, true, e.DateAndTime);
                            }
                            else
                            {
                                //مشکل ایست
                                SetFullMonitoredInput(o, false, e.DateAndTime);
                                // Both disabled, or any combination not matched above: this and
                                // the lines around it clear all three states, and each one logs
                                // its own unblock if it was set.
                                SetMonitorAlarmInput(o, false, e.DateAndTime);
                                SetMonitorTamperInput(o, false, e.DateAndTime);
                            }
                        }
                    }


                }
            }
        }

        /// <summary>
        /// List form of OnShuntFrame. Each numbered, connected sensor gets the same four-way
        /// mapping; see OnShuntFrame for the branch rules.
        /// </summary>
        public void OnShuntListFrame(Bellarel.Comunication.TCPFrame.ShuntListFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (dev != null && dev.IsConnected)
                {
                    foreach (Bellarel.Comunication.TCPFrame.ShuntListElement point in f.Elements)
                    {
                        if (point.Number != null)
                        {
                            AppObject o = Server.GetBellarelSensor(dev.Id, (int)f.DeviceAddress, (int)point.Number);

                            if (o != null && o.IsConnected)
                            {
                                if (point.IsAlarmDisable == false && point.IsTamperDisable == true)
                                {
                                    SetFullMonitoredInput(o, false, e.DateAndTime);
                                    SetMonitorAlarmInput(o, true, e.DateAndTime);
                                    SetMonitorTamperInput(o, false, e.DateAndTime);
                                }
                                else if (point.IsAlarmDisable == true && point.IsTamperDisable == false)
                                {
                                    SetFullMonitoredInput(o, false, e.DateAndTime);
                                    SetMonitorAlarmInput(o, false, e.DateAndTime);
                                    SetMonitorTamperInput(o, true, e.DateAndTime);

                                }
                                else if (point.IsAlarmDisable == false && point.IsTamperDisable == false)
                                {
                                    // The same silent clearing before full monitoring as in
                                    // OnShuntFrame.
                                    SetMonitorAlarmInput(o, false, e.DateAndTime, false);
                                    SetMonitorTamperInput(o, false, e.DateAndTime, false);
                                    SetFullMonitoredInput(o, true, e.DateAndTime);
                                }
                                else
                                {
                                    //مشکل ایست
                                    SetFullMonitoredInput(o, false, e.DateAndTime);
                                    SetMonitorAlarmInput(o, false, e.DateAndTime);
                                    SetMonitorTamperInput(o, false, e.DateAndTime);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the damage state of an object and its Unknown trouble cache entry in step; ob must
        /// not be null. Nothing happens when the state already matches. A set writes a Damage entry
        /// and a clear writes a DeviceLog, both stamped with the local clock (DateTime.Now). Then,
        /// if the object implements IDeviceTrouble, the Unknown trouble is set or unset in its
        /// cache.
        /// </summary>
        private void SetUnknownDamageStatus(AppObject ob, bool status, string desc = "")
        {
            if (ob.HasActive(State.damage) != status)
            {
                Kernel.Instance.SetState(ob, State.damage, status);
                if (status == true)
                {
                    Kernel.Instance.AddLog(
                        new Damage(Logs.Enum.LogType.INPUT_DAMAGE,
                            ob, ob.Name, Log.GetTypeDescription(Logs.Enum.LogType.INPUT_DAMAGE) +
                                                    ((string.IsNullOrEmpty(desc) ? "" : " " + desc)),
                            DateTime.Now));
                }
                else
                {
                    Kernel.Instance.AddLog(
                        new DeviceLog(Logs.Enum.LogType.INPUT_DAMAGE_DELETE,
                            ob, ob.Name, Log.GetTypeDescription(Logs.Enum.LogType.INPUT_DAMAGE_DELETE) +
                                                    ((string.IsNullOrEmpty(desc) ? "" : " " + desc)),
                            DateTime.Now, true));
                }
                var DeviceTrouble = ob as Common.DeviceTrouble.IDeviceTrouble;
                if (DeviceTrouble != null)
                {
                    if (status)
                        DeviceTrouble.troubleCahe.setTroubleOnServer(Bellarel.Enums.BellarelTrouble.Unknown.Description());
                    else
                        DeviceTrouble.troubleCahe.unsetTroubleOnServer(Bellarel.Enums.BellarelTrouble.Unknown.Description());
                }
            }
        }

        /// <summary>
        /// Same pattern as SetUnknownDamageStatus for the tamper state and the TamperAlarm trouble.
        /// A set logs INPUT_VIOLATION as a Damage entry, and a clear logs INPUT_VIOLATION_RESTORE.
        /// </summary>
        private void SetUnknownTamperStatus(AppObject ob, bool status, string desc = "")
        {
            if (ob.HasActive(State.tamper) != status)
            {
                Kernel.Instance.SetState(ob, State.tamper, status);
                if (status == true)
                {
                    Kernel.Instance.AddLog(
                        new Damage(Logs.Enum.LogType.INPUT_VIOLATION,
                            ob, ob.Name, Log.GetTypeDescription(Logs.Enum.LogType.INPUT_VIOLATION) +
                                                    ((string.IsNullOrEmpty(desc) ? "" : " " + desc)),
                            DateTime.Now));
                }
                else
                {
                    Kernel.Instance.AddLog(
                        new DeviceLog(Logs.Enum.LogType.INPUT_VIOLATION_RESTORE,
                            ob, ob.Name, Log.GetTypeDescription(Logs.Enum.LogType.INPUT_VIOLATION_RESTORE) +
                                                    ((string.IsNullOrEmpty(desc) ? "" : " " + desc)),
                            DateTime.Now, true));
                }
                var DeviceTrouble = ob as Common.DeviceTrouble.IDeviceTrouble;
                if (DeviceTrouble != null)
                {
                    if (status)
                        DeviceTrouble.troubleCahe.setTroubleOnServer(Bellarel.Enums.BellarelTrouble.TamperAlarm.Description());
                    else
                        DeviceTrouble.troubleCahe.unsetTroubleOnServer(Bellarel.Enums.BellarelTrouble.TamperAlarm.Description());
                }
            }
        }

        /// <summary>
        /// Point-based trouble update. It picks the first possible diagnostic whose DescriptionType
        /// equals descEnum and whose Points include point, then sends one status with that
        /// diagnostic's trouble. Objects without IBellarelDamageDescription, and points that match
        /// no diagnostic, are ignored. Example: channel 3, with diagnostics listing points {1,2}
        /// and {3,4}, sends SetTrouble or UnSetTrouble for the second diagnostic.
        /// </summary>
        private void MakeAndSendTroublePacket(AppObject ob, bool st, Bellarel.Enums.BellarelDescriptionEnum descEnum, int device, int point)
        {
            IBellarelDamageDescription bellarelDamageDescription = ob as IBellarelDamageDescription;
            if (bellarelDamageDescription != null)
            {
                // FirstOrDefault makes the first match win when several diagnostics list the same
                // point.
                var troubleElement = bellarelDamageDescription.PossibleDiagnostics.Where(x => x.DescriptionType == descEnum && x.Points.Contains(point)).FirstOrDefault();
                
                if(troubleElement != null)
                {
                    Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatusInfo info =
                                       new Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatusInfo(
                                           st == true ? Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatus.SetTrouble : Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatus.UnSetTrouble,
                                       descEnum, device, point, troubleElement.Trouble);

                    bellarelDamageDescription.UpdateStatusInfo(info);
                }
            }
        }
        /// <summary>
        /// Trouble-based update for device-wide flags. It picks the first diagnostic with the given
        /// trouble and sends one status per listed point, or a single status with point 0 when the
        /// diagnostic has no point list. Example: Points {5,6} with st true sends two SetTrouble
        /// infos, for points 5 and 6.
        /// </summary>
        private void MakeAndSendTroublePacket(AppObject ob, bool st, Bellarel.Enums.BellarelDescriptionEnum descEnum, int device, Bellarel.Enums.BellarelTrouble trouble)
        {
            IBellarelDamageDescription bellarelDamageDescription = ob as IBellarelDamageDescription;
            if (bellarelDamageDescription != null)
            {
                var troubleElement = bellarelDamageDescription.PossibleDiagnostics.Where(x => x.Trouble == trouble).FirstOrDefault();

                if (troubleElement != null)
                {
                    // Only a null Points list uses point 0; an empty list sends nothing.
                    if(troubleElement.Points != null)
                    {
                        foreach (var p in troubleElement.Points)
                        {
                            Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatusInfo info =
                                new Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatusInfo(
                                    st == true ? Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatus.SetTrouble : Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatus.UnSetTrouble,
                                descEnum, device, p, troubleElement.Trouble);

                            bellarelDamageDescription.UpdateStatusInfo(info);
                        }
                    }
                    else
                    {
                        Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatusInfo info =
                            new Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatusInfo(
                                st == true ? Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatus.SetTrouble : Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatus.UnSetTrouble,
                            descEnum, device, 0, troubleElement.Trouble);

                        bellarelDamageDescription.UpdateStatusInfo(info);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a device's summary flags in two ways. First, each of the five flags is sent as a
        /// device-level trouble through MakeAndSendTroublePacket. Then the four fault flags are
        /// combined into the Unknown damage state, and the tamper flag drives the tamper state.
        /// </summary>
        public void OnSummaryDeviceFrame(Bellarel.Comunication.TCPFrame.SummaryDeviceFrame f, BellarelFrameEventArgs e)
		{
            if (f.DeviceAddress != null)
            {
                AppObject dev = Server.GetBellarelDevice((int)f.DeviceAddress);

                if (dev != null && dev.IsConnected)
                {
                    // The five calls are independent of each other. A flag with no matching
                    // diagnostic on the device is dropped without affecting the others.
                    MakeAndSendTroublePacket(dev, (bool)f.IsCommunicationFail, Bellarel.Enums.BellarelDescriptionEnum.DEVICE, (int)f.DeviceAddress, Bellarel.Enums.BellarelTrouble.CommunicationFail);
                    MakeAndSendTroublePacket(dev, (bool)f.IsAnySiteFault, Bellarel.Enums.BellarelDescriptionEnum.DEVICE, (int)f.DeviceAddress, Bellarel.Enums.BellarelTrouble.AnySiteFault);
                    MakeAndSendTroublePacket(dev, (bool)f.IsAnyCriticalDiagAlarmActive, Bellarel.Enums.BellarelDescriptionEnum.DEVICE, (int)f.DeviceAddress, Bellarel.Enums.BellarelTrouble.AnyCriticalDiagAlarmActive);
                    MakeAndSendTroublePacket(dev, (bool)f.IsAnyWarningDiagAlarmActive, Bellarel.Enums.BellarelDescriptionEnum.DEVICE, (int)f.DeviceAddress, Bellarel.Enums.BellarelTrouble.AnyWarningDiagAlarmActive);
                    MakeAndSendTroublePacket(dev, (bool)f.IsTamperAlarm, Bellarel.Enums.BellarelDescriptionEnum.DEVICE, (int)f.DeviceAddress, Bellarel.Enums.BellarelTrouble.TamperAlarm);

                    // Any one of the four fault flags sets damage, and damage clears only when all
                    // four are false. Example: only IsAnyWarningDiagAlarmActive true still sets
                    // damage.
                    if (f.IsAnyCriticalDiagAlarmActive || f.IsCommunicationFail || f.IsAnySiteFault || f.IsAnyWarningDiagAlarmActive)
                    {
                        SetUnknownDamageStatus(dev, true);
                    }
                    else
                    {
                        SetUnknownDamageStatus(dev, false);
                    }
                    // Tamper is handled apart from damage, so a tamper alarm alone leaves the
                    // Unknown damage state cleared.
                    if (f.IsTamperAlarm)
                    {
                        SetUnknownTamperStatus(dev, true);
                    }
                    else
                    {
                        SetUnknownTamperStatus(dev, false);
                    }
                }
            }
        }
        public void OnSummaryInUseFrame(Bellarel.Comunication.TCPFrame.SummaryInUseFrame f, BellarelFrameEventArgs e)
        {
            if (f.DeviceAddress != null)
            {
                Server.GetBellarelDevice((int)f.DeviceAddress);
            }
        }
    }
}
