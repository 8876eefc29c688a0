/*
 * Adds a central id to the FTP text information packet.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class FTPInfoPolon6000Packet : FTPInfoPacket
    {
        public long CentralId { get; set; }

        public FTPInfoPolon6000Packet()
        {
        }
    }
}
