/*
 * Wraps a TorlarenServerState value; the parameterless constructor leaves the value at its
 * default.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class ServerStatePacket
    {
        public TorlarenServerState ServerState { get; set; }
        public ServerStatePacket() : base()
        {

        }
        public ServerStatePacket(TorlarenServerState s) : base()
        {
            ServerState = s;
        }
    }
}
