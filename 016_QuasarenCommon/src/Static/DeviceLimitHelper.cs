/*
 * Enforces a limit on RTSP-generic and web devices that implement IDeviceIP, and on their counted
 * camera streams. A stream counts when it is not a division stream and its mode is not
 * NotUsedStream. IsRtspLimitReached checks both counts against the same limit.
 * StopRtspStreamsWithoutLicense stops the streams past the limit and disconnects the devices past
 * it, keeping the order of the device list given.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Forms.NBase_GUI.Forms;
using System.Collections.Generic;
using System.Linq;
using CameraState = Quasaren.Common.Enums.Devices.ECameraState;

namespace Quasaren.Common.Static
{
    public static class DeviceLimitHelper
    {
        public static bool IsRtspLimitReached(int limit, List<IDevice> allDevices)
        {
            var rtspList = GetRtspDevices(allDevices);
            // The >= test means reaching the limit exactly already counts: with limit 4, three
            // devices holding four counted streams return true.
            if (rtspList.Count >= limit || GetRtspStreamsWhichShouldBeLimited(rtspList).Count >= limit)
                return true;
            return false;
        }
        public static void ShowLimitMessage() => NMessageBox.ShowF(StaticTexts.text_PleaseUpgradeQuasarenKey);
        public static void StopRtspStreamsWithoutLicense(System.Action<ICamera> stopStreamsAsync, int limit, List<IDevice> allDevices)
        {
            var rtspList = GetRtspDevices(allDevices);
            var rtspStreams = GetRtspStreamsWhichShouldBeLimited(rtspList);
            // With limit 2 and five counted streams, the streams at indexes 2 to 4 that are not
            // disconnected are passed to the callback; the cast holds because the filter keeps
            // only ICamera channels.
            rtspStreams
                .Skip(limit)
                .Where(ch => (ch as ICamera).State != CameraState.Disconnected)
                .ToList()
                .ForEach(ch => stopStreamsAsync((ch as ICamera)));
            DisconnectDevicesOverTheLimit(limit, rtspList);
        }
        private static List<IChannel> GetRtspStreamsWhichShouldBeLimited(List<IDeviceIP> devices)
        {
            var rtspStreams = devices
                .SelectMany(d => d.Channels)
                .Where(ch => ch is ICamera && !((ch as ICamera).IsDivisionStream) && (ch as ICamera).CameraStreamMode != CameraStreamMode.NotUsedStream)
                .ToList();
            return rtspStreams;
        }
        private static List<IDeviceIP> GetRtspDevices(List<IDevice> allDevices)
        {
            List<IDeviceIP> devices = new List<IDeviceIP>();
            foreach (var device in allDevices)
                if ((device.Type == DeviceType.RtspGeneric || device.Type == DeviceType.WebDevice) && device is IDeviceIP)
                    devices.Add((IDeviceIP)device);
            return devices;
        }
        private static void DisconnectDevicesOverTheLimit(int limit, List<IDeviceIP> rtspList)
        {
            if (rtspList.Count > limit)
            {
                // With limit 3 and five devices, devices at indexes 3 and 4 are disconnected if
                // connected, whatever their stream count.
                for (int i = limit; i <= rtspList.Count - 1; i++)
                    if (rtspList[i].IsConnected)
                        rtspList[i].Disconnect();
            }
        }
    }
}
