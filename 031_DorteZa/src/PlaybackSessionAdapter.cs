/*
 * Presents a PlaybackStream as a playback-server session. The login and the last video time come
 * from the owner and the stream. CloseSession closes the stream and then tells the owner which
 * path was closed. Both send methods ignore their input and return true.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Interface;
using System;

namespace DorteZa
{
    public class PlaybackSessionAdapter : VideoSessionAdapter<PlaybackStream>, IPlaybackSession, IVideoSession, IServerSession
    {
        public bool IsLogged { get; } = true;

        public PlaybackSessionAdapter(PlaybackStream ps, Quasaren.Net.QuasarenServer.QuasarenServer_Engine.DradeRaSession owner) : base(ps, owner)
        {
        }

        public string Login { get => Owner.User.Name; }
        public DateTime LastSetStartStamp { get => Session.TimeLastVideo; }


        public override void CloseSession()
        {
            Session.Close();
            Owner.SendPlaybackClosed(Session.PathId);
        }
        public bool SendCommand(Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command.Command cmd)
        {
            return true;
        }

        public bool SendSourceData(byte[] data)
        {
        return true;
        }
    }
}
