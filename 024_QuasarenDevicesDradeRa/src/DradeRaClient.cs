using System;
using Quasaren.Common.Enums;
using Quasaren.Common.Net;

namespace Quasaren.Devices.DradeRa
{
    /// <summary>
    /// A remote server taken in client mode: its streams are client streams
    /// (<see cref="QuasarenStreamOnClient"/>) that follow the state the server reports.
    /// </summary>
    [Serializable]
    public class DradeRaClient : DradeRa
    {
        /// <summary>
        /// Starts with an empty stream list, so that the streams can be updated (as a subclass
        /// does in its constructor) before the server has sent its list.
        /// </summary>
        public DradeRaClient()
            : base(null, DeviceType.QuasarenClient)
        {
            StreamListFromServer = new ServerDeviceList();
        }

        /// <summary>
        /// Streams that nothing watches are stopped instead of paused.
        /// </summary>
        public bool ReleaseUnusedStreams { get; set; }

        /// <summary>
        /// Streams that nothing needs are not played.
        /// </summary>
        public static bool StreamDisconnectMode { get; set; }

        protected override QuasarenStream CreateChannel(int i)
        {
            return new QuasarenStreamOnClient(this, i);
        }
    }
}
