// Plain stand-in for the video device manager of the client's player library (NMediaElement),
// which is not to be had. It keeps, per NIS object id, one video device of the project's own
// video code: a QUASAREN video server reached with a DradeRa client. Devices are connected when
// added and their cameras found by path. It connects no RTSP source: 039's RTSP licence count
// (RtspDev.DoConnect) sees only the devices of Root.BaseQuasarenRoot, which the client does not
// set, so a source connected here would pass it.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Devices.DradeRa;

namespace Calsavex.Video.Devices
{
    public sealed class DeviceManager
    {
        private static readonly DeviceManager instance = new DeviceManager();
        private readonly ConcurrentDictionary<long, IDevice> devices = new ConcurrentDictionary<long, IDevice>();

        private DeviceManager()
        {
        }

        public static DeviceManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Adds (or replaces) the QUASAREN video server of the given object and starts keeping it
        /// connected. The buffer argument is not used by this stand-in.
        /// </summary>
        public bool AddDradeRa(string address, string login, string password, int port, int rtspPort, int playbackPort, int buffer, long id, bool videoOnDemand)
        {
            var client = new DradeRaClient
            {
                Enabled = true,
                Login = login,
                Password = password,
                Address = new AddressIP(address),
                QuasarenPort = port,
                RtspPort = rtspPort,
                QuasarenPlaybackPort = playbackPort,
                VideoOnDemand = videoOnDemand
            };
            Replace(id, client);
            client.WatchDogStart();
            return true;
        }

        /// <summary>
        /// An RTSP source is never added (see the top of this file).
        /// </summary>
        public bool AddRtspDevice(string address, string login, string password, long id)
        {
            return false;
        }

        public bool ContainsDevice(long id)
        {
            return devices.ContainsKey(id);
        }

        public IDevice GetDevice(long id)
        {
            IDevice device;
            return devices.TryGetValue(id, out device) ? device : null;
        }

        /// <summary>
        /// The camera of the object's device with the given path.
        /// </summary>
        public ICamera GetCamera(long id, string path)
        {
            return GetDevice(id)?.GetCameraByPath(path);
        }

        public ReturnCode DisconnectDevice(long id)
        {
            var device = GetDevice(id) as IDeviceIP;
            return device == null ? ReturnCode.Error : device.Disconnect();
        }

        public void RemoveDevice(long id)
        {
            IDevice device;
            devices.TryRemove(id, out device);
        }

        /// <summary>
        /// Disconnects and forgets every device.
        /// </summary>
        public void Clean()
        {
            foreach (long id in devices.Keys.ToList())
            {
                DisconnectDevice(id);
                RemoveDevice(id);
            }
        }

        private void Replace(long id, IDevice device)
        {
            if (ContainsDevice(id))
            {
                DisconnectDevice(id);
            }
            devices[id] = device;
        }
    }
}
