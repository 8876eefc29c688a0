using System.Net.Sockets;
using Quasaren.Common;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Net;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Users;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.RtspServer.Configure;

namespace Quasaren.Net.RtspServer
{
    /// <summary>
    /// The RTSP server that re-streams the cameras (Root.QuasarenRtspServer). It listens on the
    /// configured port (554) through the TCP server base, serves each connection with an
    /// RtspServerSession, and finds a stream by its path among the cameras that are
    /// IRtpMediaSource.
    /// </summary>
    public class RtspServer : Quasaren.Net.Server.Server, IRtspServer
    {
        public const string Realm = "Quasaren";

        public override string ServerType { get { return "RTSP"; } }

        public new RtspServerConfigure Configure { get { return base.Configure as RtspServerConfigure; } }

        protected override ServerConfigure GetDefaultConfig()
        {
            return new RtspServerConfigure();
        }

        protected override IServerSession CreateSession(TcpClient client)
        {
            return new RtspServerSession(this, client);
        }

        /// <summary>
        /// Takes a live session of another server's connection into the session list, unless the
        /// limit is reached.
        /// </summary>
        public bool InjectExternalSession(IVideoSession session)
        {
            lock (this)
            {
                if (session == null || !IsFreeSession)
                    return false;
                AddSession(session, false);
                return true;
            }
        }

        /// <summary>
        /// The enabled stream published under path, or null.
        /// </summary>
        protected internal virtual IRtpMediaSource GetMediaSource(string path)
        {
            IDevicesContainer devices = Root.BaseQuasarenRoot?.Devices;
            return devices?.GetCameraByPath(path) as IRtpMediaSource;
        }

        /// <summary>
        /// The user with these credentials, or null.
        /// </summary>
        protected internal virtual User CheckUser(string userName, string password)
        {
            IUserManager users = Root.BaseQuasarenRoot?.UserManager;
            if (users == null || userName == null || !users.CheckUserLogin(userName, password ?? ""))
                return null;
            return users.GetUserByName(userName);
        }
    }
}
