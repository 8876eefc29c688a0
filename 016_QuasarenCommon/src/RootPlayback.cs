using Quasaren.Common.Interfaces;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// The playback server (Root.PlayBackServer): it also takes playback and export sessions
    /// that another server's connection hands over to it, within its session limit.
    /// </summary>
    public interface IPlaybackServer : IServer
    {
        bool InjectExternalSession(IServerSession session);
    }
}

namespace Quasaren.Common
{
    public static partial class Root
    {
        /// <summary>
        /// The playback server; null while it is not made.
        /// </summary>
        public static IPlaybackServer PlayBackServer { get; set; }
    }
}
