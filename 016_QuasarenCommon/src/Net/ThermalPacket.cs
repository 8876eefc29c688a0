/*
 * Tracks thermal alarm state per camera and writes thermal device log entries as events start,
 * continue and stop. SetThermal finds the first cam.Thermal entry of the given type and lets its
 * SetSet decide whether the event started, continued or stopped. It then builds a log message from
 * the type's text, the area or object id, and a start or stop suffix. ClearThermal turns an event
 * off with no area, and ExpiredAnalyticsCleaner uses it for timed-out events before sending a
 * ThermalPacket to the server. ThermalPacket itself is the serializable message that carries one
 * event's type, text, start flag, camera id and area.
 */
using Quasaren.Common.Base.Motion;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Static;
using System;
using System.Linq;

namespace Quasaren.Common.Net
{    
    [Serializable]
    public class ThermalPacket
    {
        public ThermalAnalytics[] Thermals;
        public int StreamId;
        public ThermalEventType Type;
        public int analyticsIndex;
        public int Area;
        public bool isStartedFrame;
        public string msg;

        /// <summary>
        /// Thermals and analyticsIndex are not set here and keep their default values.
        /// </summary>
        public ThermalPacket(ThermalEventType type, string _msg, bool _isStartedFrame, int _id, int area)
        {
            Type = type;
            msg = _msg;
            isStartedFrame = _isStartedFrame;
            StreamId = _id;
            Area = area;
        }

        /// <summary>
        /// Passes -1000 as the area so SetThermal takes the no-area message form, with empty
        /// detailed information.
        /// </summary>
        public static void ClearThermal(ICamera cam, IDevice dev, ThermalEventType type)
        {
            SetThermal(false, cam, type, -1000, "", dev);
        }

        public static void SetThermal(bool OnValue, ICamera cam, ThermalEventType type, int areaOrObjectId, string detailedInformation, IDevice dev, bool AddLog = true)
        {
            try
            {
                // If no entry matches the type, index stays -1; the indexer below then throws and
                // the empty catch ends the call with nothing changed or logged.
                int index = -1;                
                for (int cont = 0; cont < cam.Thermal.Count(); cont++)
                {
                    if (cam.Thermal[cont].type == type)
                    {
                        index = cont;
                        break;
                    }
                }

                string detail = "";

                // Known types get their display text; any other type leaves detail empty and
                // replaces the caller's detailed information with a fixed placeholder.
                switch (type)
                {
                    case ThermalEventType.TemperatureWarning:
                        detail = StaticTexts.text_temperatureWarning;
                        break;
                    case ThermalEventType.TemperatureAlarm:
                        detail = StaticTexts.text_temperatureAlarm;
                        break;
                    case ThermalEventType.DiffWarning:
                        detail = StaticTexts.text_diffWarning;
                        break;
                    case ThermalEventType.DiffAlarm:
                        detail = StaticTexts.text_diffAlarm;
                        break;
                    case ThermalEventType.BodyTemperatureAlarm:
                        detail = StaticTexts.text_bodyTemperatureAlarm;
                        break;
                    default:
                        detailedInformation = "-brak-";
                        break;
                }

                // SetSet updates the entry and reports the transition, which alone decides what
                // gets logged.
                EventsState status = cam.Thermal[index].SetSet(OnValue, areaOrObjectId);
                
                // Logging needs a device with channels; the state change above happens either way.
                if (cam.Device.Channels.Count > 0)
                {
                    // Starts are always logged, but stops only for types that take a suffix, so a
                    // body temperature alarm logs its start and not its stop.
                    if (status == EventsState.Start || (status == EventsState.Stop && SupportedStartStopSufix(type)))
                    {
                        string suffix = "";
                        if (SupportedStartStopSufix(type))
                        {
                            switch (status)
                            {
                                case EventsState.Start:
                                    suffix = StaticTexts.text_LogStart;
                                    break;
                                case EventsState.Stop:
                                    suffix = StaticTexts.text_LogStop;
                                    break;
                            }
                        }
                        // A non-empty suffix is wrapped in angle brackets, so a stop text X
                        // becomes <X>.
                        if (suffix != "")
                            suffix = "<" + suffix + ">";
                        // Body temperature alarms log the detail and detailed information with no
                        // area or suffix.
                        if (type == ThermalEventType.BodyTemperatureAlarm)
                        {

                            Log(dev, cam, " " + detail + " " + detailedInformation);
                        }
                        else
                        {
                            // For area 3 this gives a leading space, the detail, a dash, the area
                            // label, 3 and the suffix; negative values such as ClearThermal's
                            // -1000 use the detail, detailed information and suffix instead.
                            if (areaOrObjectId >= 0)
                                Log(dev, cam, string.Format(" {0} - {1} {2} {3}", detail, StaticTexts.text_area, areaOrObjectId, suffix));
                            else
                                Log(dev, cam, detail + " " + detailedInformation + " " + suffix);
                        }
                    }
                    else if (status == EventsState.Continues)
                    {
                        // Continuing events are logged again only for body temperature alarms,
                        // once per call.
                        if (type == ThermalEventType.BodyTemperatureAlarm)
                            Log(dev, cam, " " + detail + " " + detailedInformation);
                    }
                }
            }
            catch (Exception)
            {
            }
        }        

        public static void ExpiredAnalyticsCleaner(ICamera cam, IDevice dev)
        {
            try
            {
                if (cam.Thermal != null)
                {
                    for (int cont = 0; cont < cam.Thermal.Length; cont++)
                    {
                        // Only events still running and past their timeout are cleared, each
                        // followed by a stop packet to the server with area -1000.
                        if (cam.Thermal[cont].IsEventContinues)
                            if (cam.Thermal[cont].IsTimeOut())
                            {
                                ClearThermal(cam, dev, cam.Thermal[cont].type);
                                ThermalPacket pack = new ThermalPacket(cam.Thermal[cont].type, string.Empty, false, cam.QuasarenId, -1000);
                                Root.QuasarenServer.SendThermalUpdate(pack);
                            }
                    }
                }
            }
            catch (Exception)
            {
                // Failures, including a missing server, end the scan and reach only the developer
                // log.
                DeveloperMenager.Log("[ClearThermal] Error");
            }
        }

        /// <summary>
        /// Every thermal message is logged at high priority with the given device as parent.
        /// </summary>
        static void Log(IDevice dev, ICamera cam, string msg)
        {
            Root.LogSystemObject.AddLogDevice(Enums.LogSystem.LogType.deviceThermal, Priority.High,
                Enums.LogSystem.DevTypes.Camera, Enums.LogSystem.Confirm.No, null, dev, cam, msg);
        }

        /// <summary>
        /// Only body temperature alarms skip the start and stop suffix, and with it the stop log
        /// entry.
        /// </summary>
        public static bool SupportedStartStopSufix(ThermalEventType type)
        {
            switch (type)
            {
                case ThermalEventType.BodyTemperatureAlarm:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Writes a six-column row for main-stream cameras, taking the name and IP address from dev
        /// rather than cam.Device, with the temperature label before the message.
        /// </summary>
        static void AddAdditionalLog(ICamera cam, DateTime Date, string msg, IDevice dev)
        {
            if (cam.CameraStreamMode == CameraStreamMode.MainStream)
            {
                string address = "<brak>";

                Interfaces.Devices.IP.IDeviceIP npr = dev as Interfaces.Devices.IP.IDeviceIP;
                if (npr != null) address = npr.Address.ToString();

                if (Root.AdditionalLog != null)
                    Root.AdditionalLog.AddLog(new string[]{
                    Date.ToShortDateString(),
                    Date.ToLongTimeString(),
                    StaticTexts.text_temperature + ": "  + msg + " " ,
                    cam.Name,
                    dev.Name,
                    address});
            }
        }
    }
}
