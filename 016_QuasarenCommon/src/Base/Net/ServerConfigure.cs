using System;

namespace Quasaren.Common.Base.Net
{
    /// <summary>
    /// Settings of a server that listens on a TCP port; each server type derives its own.
    /// </summary>
    [Serializable]
    public class ServerConfigure
    {
        protected int port;

        public int Port
        {
            get { return port; }
            set { port = value; }
        }
    }

    /// <summary>
    /// A stream channel a client opens on its connection (see IDClient.AddStreamChanel).
    /// </summary>
    public class StreamChanel
    {
    }
}
