using System;
using System.Collections.Generic;
using System.Linq;
using Quasaren.Common.Base.DIO;

namespace Quasaren.Common.Net
{
    /// <summary>
    /// Whether a stream of a remote server records (see IRemoteRecorder).
    /// </summary>
    [Serializable]
    public class RecordInfo
    {
        public bool IsRecord { get; set; }
        /// <summary>
        /// First and last recorded moment of the stream.
        /// </summary>
        public DateTime RecordFrom { get; set; }
        public DateTime RecordTo { get; set; }
    }

    /// <summary>
    /// The streams a server offers to a client, with the server's version and panic state.
    /// </summary>
    [Serializable]
    public class ServerDeviceList
    {
        public int NMSid { get; set; }
        public bool IsPanic { get; set; }
        public int QuasarenVersion { get; set; }
        public int QuasarenSubVersion { get; set; }
        public int RevisionNr { get; set; }
        public List<ServerStreamInfo> StreamsInfo { get; set; } = new List<ServerStreamInfo>();

        public ServerStreamInfo GetCameraInfo(int quasarenId)
        {
            return StreamsInfo?.FirstOrDefault(s => s.QUASARENId == quasarenId);
        }

        /// <summary>
        /// The info of the stream a client mirrors, found by its path.
        /// </summary>
        public ServerStreamInfo GetCameraInfo(Interfaces.Devices.IP.IRtspCamera camera)
        {
            return StreamsInfo?.FirstOrDefault(s => s.Path == camera.Path);
        }
    }

    /// <summary>
    /// A digital input or output a server offers to a client.
    /// </summary>
    [Serializable]
    public class ServerIOInfo
    {
        public int Id { get; set; }
        public int QUASARENId { get; set; }
        public int OwnerQUASARENId { get; set; }
        public string Path { get; set; } = "";
        public string Description { get; set; } = "";
        public DIOType Type { get; set; }
        public bool Value { get; set; }
    }

    [Serializable]
    public class ServerIOList
    {
        public List<ServerIOInfo> ListIOInfo { get; set; } = new List<ServerIOInfo>();
    }
}
