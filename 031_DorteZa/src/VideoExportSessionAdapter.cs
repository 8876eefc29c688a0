using Quasaren.Common.Interfaces;

namespace DorteZa
{
    /// <summary>
    /// Presents a playback stream read for an export as an export session of the owning device
    /// session.
    /// </summary>
    public class VideoExportSessionAdapter : VideoSessionAdapter<PlaybackStream>, IVideoExportSession
    {
        public VideoExportSessionAdapter(PlaybackStream ps, Quasaren.Net.QuasarenServer.QuasarenServer_Engine.DradeRaSession owner) : base(ps, owner)
        {
        }

        public override void CloseSession()
        {
            Session.Close();
            Owner.SendPlaybackClosed(Session.PathId);
        }
    }
}
