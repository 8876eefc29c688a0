using System;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common.Base.DIO
{
    /// <summary>
    /// An input of a remote server, mirrored on the device that is connected to it.
    /// RemotePath is its path on that server, RemoteOwnerId the id of its device there.
    /// </summary>
    [Serializable]
    public class RemoteDI : DI
    {
        public RemoteDI()
        {
        }

        public RemoteDI(IDevice dev, int id) : base(dev, id)
        {
        }

        public string RemotePath { get; set; }
        public int RemoteOwnerId { get; set; }
    }

    /// <summary>
    /// An output of a remote server, switched through the device that is connected to it.
    /// </summary>
    [Serializable]
    public class RemoteDO : DO
    {
        public RemoteDO()
        {
        }

        public RemoteDO(IDevice dev, int id) : base(dev, id)
        {
        }

        public string RemotePath { get; set; }
        public int RemoteOwnerId { get; set; }
    }
}
