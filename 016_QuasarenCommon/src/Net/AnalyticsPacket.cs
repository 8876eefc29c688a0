/*
 * Keeps camera analytics in step with AnalyticEventFrame events through AnalyticsPacket, a type
 * marked Obsolete so any use draws a compiler warning. SetAnalyticsTab finds the first analytic
 * entry whose type equals frame.type. It starts that entry on a started frame, updates and logs it
 * while it stays on, and ends it on any other frame; it returns nothing and sends nothing to the
 * server. ExpiredAnalyticsCleaner ends timed-out entries through SetAnalyticsTab and sends each
 * cleaner frame as an AnalyticsPacket. The file also defines
 * VideoAnalyticDetectionEventCleanerCalviMex, the cleaner frame used by AnalysisPacketStatic.
 */
using Quasaren.Common.Base.Motion;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Static;
using System;
using System.Linq;
using Quasaren.Common.VssCommon.VideoEvents.Data;
using Quasaren.Common.VssCommon.VideoEvents.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Structs;

namespace Quasaren.Common.Net
{
    [System.Obsolete("Command use only in version 1.47")]
    [Serializable]
    public class AnalyticsPacket
    {
        /// <summary>
        /// Holds cam.QuasarenId as passed by ExpiredAnalyticsCleaner.
        /// </summary>
        public int StreamId;
        public AnalyticEventFrame Frame;

        public AnalyticsPacket(AnalyticEventFrame frame, int _id)
        {
            Frame = frame;
            StreamId = _id;
        }

        /// <summary>
        /// SignalBad gives the continuing-event text, ObjectRemoved the no-object text, any other
        /// type an empty string.
        /// </summary>
        public string PrepareMessage(Atype type)
        {
            string analyticMessage = "";
            if (type == Atype.SignalBad)
            {
                analyticMessage = StaticTexts.text_LogEventContinoues;
            }
            else if (type == Atype.ObjectRemoved)
            {
                analyticMessage = StaticTexts.text_LogNoObject;
            }

            return analyticMessage;
        }

        public static void SetAnalyticsTab(ICamera cam, AnalyticEventFrame frame)
        {
            try
            {
                int index = -1;

                // If no entry has the frame's type, index stays -1 and the frame is ignored.
                for (int i = 0; i < cam.Analytics.Count(); i++)
                {
                    if (cam.Analytics[i].Type == frame.type)
                    {
                        index = i;
                        break;
                    }
                }

                if (index != -1)
                {
                    if (frame.IsStartedFrame)
                    {
                        // Starting an entry that is off logs it only for devices with channels,
                        // adding the start text when the entry also logs stops.
                        if (!cam.Analytics[index].IsAnalyticOn)
                        {
                            cam.Analytics[index].SetStart(frame.Data);
                            if (cam.Device.Channels.Count > 0)
                            {
                                if (cam.Analytics[index].SupportedStopLog)
                                    AddAnalyticLogDevice(cam, cam.Analytics[index].Description +
                                        " " + StaticTexts.text_LogStart + frame.Message);
                                else
                                    AddAnalyticLogDevice(cam, cam.Analytics[index].Description +
                                        " " + frame.Message);
                                // Client mode skips the additional log row.
                                if (!Root.IsClientMode)
                                    AddAdditionalLog(cam, cam.Analytics[index].Timestamp, cam.Analytics[index].Description);
                            }
                        }
                        else
                        {
                            // An entry already on is updated and logged at medium priority only
                            // when it supports continuing logs and the device has channels; the
                            // data update also needs continuing-event support.
                            if (cam.Analytics[index].SupportedContinuesLog && cam.Device.Channels.Count > 0)
                            {
                                if (cam.Analytics[index].SupportedContinuesEvents)
                                    cam.Analytics[index].Update(frame.Data);
                                AddAnalyticLogDevice(cam, cam.Analytics[index] + " " + Analytics.ContinuesDescription(frame.type) +
                                    frame.Message, Priority.Medium);
                            }
                        }
                    }
                    else
                    {
                        // Non-started frames log a stop only for an entry that was on and supports
                        // stop logs; SetEnd runs in every case.
                        if (cam.Analytics[index].IsAnalyticOn)
                        {
                            if (cam.Device.Channels.Count > 0)
                            {
                                if (cam.Analytics[index].SupportedStopLog)
                                    AddAnalyticLogDevice(cam, cam.Analytics[index].Description +
                                        " " + StaticTexts.text_LogStop + frame.Message);
                            }
                        }
                        cam.Analytics[index].SetEnd();
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are written to the exception log and the call returns normally.
                Root.LogSystemObject.AddLogException("[AnalyticsPacket] SetAnalyticsTab exception: " + ex.Message);
            }
        }

        public static void ExpiredAnalyticsCleaner(ICamera cam, IDevice dev)
        {
            try
            {
                if (cam.Analytics != null)
                {
                    for (int cont = 0; cont < cam.Analytics.Length; cont++)
                    {
                        if (cam.Analytics[cont].IsAnalyticOn)
                        {
                            if (cam.Analytics[cont].IsTimeOut)
                            {
                                // The cleaner frame is tagged with a fixed watchdog text, applied
                                // locally, then sent to the server.
                                var Frame = AnalyticEventCleanerFrame.CreateFrame(cam.Analytics[cont].Type, "[by Analytics WatchDog System]");
                                SetAnalyticsTab(cam, Frame);
                                AnalyticsPacket pack = new AnalyticsPacket(Frame, cam.QuasarenId);
                                Root.QuasarenServer.SendAnalyticsUpdate(pack);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A null server or any other failure ends the scan and is written only to the
                // developer log.
                DeveloperMenager.Log("[ClearThermal] Error");
            }
        }

        /// <summary>
        /// Writes a device log entry, at high priority unless told otherwise, but only for cameras
        /// on the main stream.
        /// </summary>
        static void AddAnalyticLogDevice(ICamera cam, string msg, Priority priority = Priority.High)
        {
            if (cam.CameraStreamMode == CameraStreamMode.MainStream)
                Root.LogSystemObject.AddLogDevice(Enums.LogSystem.LogType.deviceAnalyticDetection, priority,
                Enums.LogSystem.DevTypes.Camera, Enums.LogSystem.Confirm.No, null, cam.Device, cam, msg);
        }

        /// <summary>
        /// Same six-column row as in AnalysisPacketStatic: date, time, message with start text,
        /// camera, device, and IP address or placeholder.
        /// </summary>
        static void AddAdditionalLog(ICamera cam, DateTime Date, string msg)
        {
            if (cam.CameraStreamMode == CameraStreamMode.MainStream)
            {
                string address = "<brak>";

                Interfaces.Devices.IP.IDeviceIP npr = cam.Device as Interfaces.Devices.IP.IDeviceIP;
                if (npr != null) address = npr.Address.ToString();

                if (Root.AdditionalLog != null)
                    Root.AdditionalLog.AddLog(new string[]{
                    Date.ToShortDateString(),
                    Date.ToLongTimeString(),
                    msg + " " + StaticTexts.text_LogStart,
                    cam.Name,
                    cam.Device.Name,
                    address});
            }
        }
    }

    /// <summary>
    /// Cleaner event that carries the analytic's own Atype. The base gets -1 and AnalysisType is
    /// then set from the mapped video type, so SetAnalyticsState can look up the analytic by
    /// CalviMexAType directly.
    /// </summary>
    [Serializable]
    public class VideoAnalyticDetectionEventCleanerCalviMex : VideoAnalyticDetectionEventCleaner
    {
        /// <summary>
        /// Read by SetAnalyticsState in place of Analytics.GetAtype to find the entry to end.
        /// </summary>
        public Atype CalviMexAType;

        public VideoAnalyticDetectionEventCleanerCalviMex(Quasaren.Common.Base.Motion.Atype type)
            : base(AnalysisType.Unknown)
        {
            CalviMexAType = type;
            // Set after the base constructor runs, so the mapped type replaces the Unknown passed
            // to the base.
            this.AnalysisType = Quasaren.Common.Base.Motion.Analytics.GetVideoAnalysisType(type);
        }
    }
}
