/*
 * Applies incoming analysis detections to a camera's analytics table, writes log entries for
 * start, continue and stop transitions, and sends changes to the server as AnalysisPacket objects.
 * SetAnalyticsState is the entry point. It maps the frame to an Atype and finds the first matching
 * entry in cam.Analytics. It then treats the frame as active or ending, updates that entry through
 * SetStart, Update or SetEnd, and reports whether anything changed. ExpiredAnalyticsCleaner ends
 * timed-out entries by running cleaner frames back through SetAnalyticsState. Log text goes
 * through the AddAnalyticLogDevice overloads and AddAdditionalLog; AddAdditionalLog and the
 * local-camera branch of AddAnalyticLogDevice write only for main-stream cameras.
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
    /// <summary>
    /// Serializable pairing of a detection frame with a camera id, built by SetAnalyticsState and
    /// ExpiredAnalyticsCleaner for the server's SendAnalyticsUpdate.
    /// </summary>
    [Serializable]
    public class AnalysisPacket
    {
        /// <summary>
        /// Holds cam.QuasarenId as passed by the callers in this file.
        /// </summary>
        public int StreamId;
        public AnalysisDetection Frame;

        public AnalysisPacket(AnalysisDetection newFrame, int _id)
        {
            Frame = newFrame;
            StreamId = _id;
        }
    }
    /// <summary>
    /// Holds the analytics state logic as static methods; only PrepareMessage is an instance
    /// member.
    /// </summary>
    public class AnalysisPacketStatic
    {
        /// <summary>
        /// SignalBad gives the continuing-event text and ObjectRemoved the no-object text; any
        /// other type gives an empty string.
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

        /// <summary>Set Analytics State - return true if somethink was changed</summary>
        public static bool SetAnalyticsState(ICamera cam, Quasaren.Common.VssCommon.VideoEvents.Enums.AnalysisDetection frame)
        {
            // Stays false unless an entry turns on, turns off, or takes data while already on; it
            // is also what is returned when an exception is caught.
            bool somethingWasChanged = false;
            try
            {
                int index = -1;

                // Cleaner frames carry the Atype of the entry they end, so they skip the GetAtype
                // mapping used for every other frame.
                Atype analyticsType = frame is VideoAnalyticDetectionEventCleanerCalviMex cleaner ? cleaner.CalviMexAType : Analytics.GetAtype(frame);

                // Only the first entry with a matching type is handled; if none matches, index
                // stays -1 and the call returns false without logging or sending.
                for (int i = 0; i < cam.Analytics.Count(); i++)
                {
                    if (cam.Analytics[i].Type == analyticsType)
                    {
                        index = i;
                        break;
                    }
                }

                if (index != -1)
                {
                    // Frames with data always count as active, cleaner frames as ending, simple
                    // frames as active only for a Start event, and any other frame type as ending;
                    // only IsActiveData is tested below, so NotSupported here just means not
                    // active.
                    VideoDetectionState state;
                    if (frame is VideoAnalyticDetectionEventWithData dataEvent)
                    {
                        if (dataEvent is ThermalFaceVideoDetectionEvent || dataEvent is LprVideoDetectionEvent)
                            state = VideoDetectionState.IsActiveData;
                        else
                        {
                            state = VideoDetectionState.IsActiveData;
                        }
                    }
                    else if (frame is VideoAnalyticDetectionEventCleanerCalviMex)
                    {
                        state = VideoDetectionState.NotSupported;
                    }
                    else if (frame is SimpleAnalysisDetection simpleFrame)
                    {
                        state = simpleFrame.DetectionEventType == SimpleDetectionEventType.Start ? VideoDetectionState.IsActiveData : VideoDetectionState.NotSupported;
                    }
                    else
                    {
                        state = VideoDetectionState.NotSupported;
                    }

                    if (state == VideoDetectionState.IsActiveData) // work with more data
                    {
                        // Off to on: the entry starts with the frame's data, which is null for
                        // frames without data because the as cast yields null.
                        if (!cam.Analytics[index].IsAnalyticOn)
                        {
                            somethingWasChanged = true;

                            cam.Analytics[index].SetStart((frame as VideoAnalyticDetectionEventWithData)?.Data);
                            // Log entries are written only for devices with at least one channel;
                            // the state change above happens either way.
                            if (cam.Device.Channels.Count > 0)
                            {
                                // Analytics that also log a stop get the start text between
                                // description and message.
                                if (cam.Analytics[index].SupportedStopLog)
                                    AddAnalyticLogDevice(cam, cam.Analytics[index].Description +
                                        " " + StaticTexts.text_LogStart + frame.LogMessage);
                                else
                                {
                                    // Face events with an image path are logged with the image at
                                    // high priority; this text uses the entry itself rather than
                                    // its Description.
                                    if (frame is VideoAnalyticDetectionEventWithData dataFrame
                                        && dataFrame.Data is FaceEventData faceEventData
                                        && !string.IsNullOrEmpty(dataFrame.ImagePath))
                                    {
                                        AddAnalyticLogDevice(cam, cam.Analytics[index] + " " + Analytics.ContinuesDescription(analyticsType) +
                                            frame.LogMessage, dataFrame.ImagePath);
                                    }
                                    else
                                    {
                                        AddAnalyticLogDevice(cam, cam.Analytics[index].Description +
                                            " " + frame.LogMessage);
                                    }
                                }
                                // The additional log row is skipped in client mode.
                                if (!Root.IsClientMode)
                                    AddAdditionalLog(cam, cam.Analytics[index].Timestamp, cam.Analytics[index].Description);
                            }
                        }
                        else
                        {
                            // Already on: a continuing event is handled only if the entry supports
                            // continuing logs or the frame is a face data event, and only for
                            // devices with channels.
                            if ((cam.Analytics[index].SupportedContinuesLog || (frame is VideoAnalyticDetectionEventWithData && frame.AnalysisType == AnalysisType.Face))
                                && cam.Device.Channels.Count > 0)
                            {
                                if (cam.Analytics[index].SupportedContinuesEvents || (frame is VideoAnalyticDetectionEventWithData && frame.AnalysisType == AnalysisType.Face))
                                {
                                    // Only data frames mark a change; a simple Start frame on an
                                    // already active entry updates with null and leaves the result
                                    // false, so no packet is sent.
                                    if (frame is VideoAnalyticDetectionEventWithData analytics)
                                    {
                                        cam.Analytics[index].Update(analytics.Data);
                                        somethingWasChanged = true;
                                    }
                                    else
                                        cam.Analytics[index].Update(null);
                                }

                                if (frame is VideoAnalyticDetectionEventWithData dataFrame
                                    && dataFrame.Data is FaceEventData faceEventData
                                    && !string.IsNullOrEmpty(dataFrame.ImagePath))
                                {
                                    AddAnalyticLogDevice(cam, cam.Analytics[index] + " " + Analytics.ContinuesDescription(analyticsType) +
                                        frame.LogMessage, dataFrame.ImagePath);
                                }
                                else
                                {
                                    // Continuing entries without a face image are logged at medium
                                    // priority.
                                    AddAnalyticLogDevice(cam, cam.Analytics[index] + " " + Analytics.ContinuesDescription(analyticsType) +
                                        frame.LogMessage, Priority.Medium);
                                }

                            }
                        }
                    }
                    else
                    {
                        // On to off counts as a change and logs the stop text only where the entry
                        // supports stop logs.
                        if (cam.Analytics[index].IsAnalyticOn)
                        {
                            somethingWasChanged = true;

                            if (cam.Device.Channels.Count > 0)
                            {
                                if (cam.Analytics[index].SupportedStopLog)
                                    AddAnalyticLogDevice(cam, cam.Analytics[index].Description +
                                        " " + StaticTexts.text_LogStop + frame.LogMessage);
                            }
                        }
                        // SetEnd runs for every ending frame, even when the entry was already off.
                        cam.Analytics[index].SetEnd();
                    }
                }
                if (somethingWasChanged)
                {
                    // Division streams still update their table and logs but send no packet; a
                    // null server also skips the send.
                    if (cam.IsDivisionStream == false) // for divisionStream no change Value
                    {
                        AnalysisPacket pack = new AnalysisPacket(frame, cam.QuasarenId);
                        Root.QuasarenServer?.SendAnalyticsUpdate(pack);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the method returns the change flag as it stood when
                // the throw happened.
                Root.LogSystemObject.AddLogException("[AnalyticsPacket] SetAnalyticsTab exception: " + ex.Message);
            }
            return somethingWasChanged;
        }

        /// <summary>
        /// For each entry that is on and timed out, a cleaner frame of that entry's type is run
        /// through SetAnalyticsState to end it, then sent in its own packet, without the
        /// division-stream check used inside SetAnalyticsState.
        /// </summary>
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
                                VideoAnalyticDetectionEventCleanerCalviMex cleanerFrame = new VideoAnalyticDetectionEventCleanerCalviMex(cam.Analytics[cont].Type);
                                SetAnalyticsState(cam, cleanerFrame);
                                AnalysisPacket pack = new AnalysisPacket(cleanerFrame, cam.QuasarenId);
                                Root.QuasarenServer.SendAnalyticsUpdate(pack);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a null server, ends the scan and is written only to the
                // developer log.
                DeveloperMenager.Log("[ClearThermal] Error");
            }
        }
        #region addLog
        /// <summary>
        /// Convenience overloads default to high priority and an empty image path.
        /// </summary>
        static void AddAnalyticLogDevice(ICamera cam, string msg, string imagePath) => AddAnalyticLogDevice(cam, msg, Priority.High, imagePath);
        static void AddAnalyticLogDevice(ICamera cam, string msg) => AddAnalyticLogDevice(cam, msg, Priority.High, "");
        static void AddAnalyticLogDevice(ICamera cam, string msg, Priority priority) => AddAnalyticLogDevice(cam, msg, priority, "");
        static void AddAnalyticLogDevice(ICamera cam, string msg, Priority priority, string imagePath)
        {
            // Local cameras log only when their stream mode is the main stream; other modes write
            // nothing.
            if (cam is IRemoteRecorder == false)
            {
                // local camera
                if (cam.CameraStreamMode == CameraStreamMode.MainStream)
                {
                    DeviceLog info = new DeviceLog()
                    {
                        LogType = Enums.LogSystem.LogType.deviceAnalyticDetection,
                        Priority = priority,
                        DevType = Enums.LogSystem.DevTypes.Camera,
                        Confirm = Enums.LogSystem.Confirm.No,
                        CurrentLogin = null,
                        Parent = cam.Device,
                        QuasarenObj = cam,
                        Note = msg
                    };
                    Root.LogSystemObject.AddDeviceLog(info, imagePath);
                }
            }
            else
            {
                // Remote Camera
                switch (cam.Device.GetType().Name)
                {
                    case "Nvr6kDev":
                        DeviceLog info = new DeviceLog()
                        {
                            LogType = Enums.LogSystem.LogType.deviceAnalyticDetection,
                            Priority = Priority.High,
                            DevType = Enums.LogSystem.DevTypes.NVE,
                            Confirm = Enums.LogSystem.Confirm.No,
                            CurrentLogin = null,
                            Parent = cam.Device,
                            QuasarenObj = cam,
                            Note = msg
                        };
                        // Only the note of the built entry is used: it goes through Root.LogDevice
                        // at medium priority with no image, whatever priority or image path was
                        // passed in.
                        Root.LogDevice(Enums.LogSystem.LogType.deviceAnalyticDetection, Priority.Medium,
                            Enums.LogSystem.Confirm.No, cam.Device, cam, info.Note, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one six-column row for main-stream cameras: short date, long time, message plus
        /// the start text, camera name, device name and IP address.
        /// </summary>
        static void AddAdditionalLog(ICamera cam, DateTime Date, string msg)
        {
            if (cam.CameraStreamMode == CameraStreamMode.MainStream)
            {
                // Devices without an IP interface keep this placeholder in the address column.
                string address = "<brak>";

                Interfaces.Devices.IP.IDeviceIP npr = cam.Device as Interfaces.Devices.IP.IDeviceIP;
                if (npr != null) address = npr.Address.ToString();

                // Skipped when no additional log is configured.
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
        #endregion
    }
}
