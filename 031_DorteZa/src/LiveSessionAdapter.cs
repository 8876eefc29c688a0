/*
 * Wraps a LiveStream and the DradeRaSession that owns it as a video session that DradeRaSession
 * hands to the RTSP server; closing the adapter calls Close on the base class's Session.
 */
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Net.QuasarenServer.QuasarenServer_Engine;
using Quasaren.Net.NvRTP.Rtp;
using DorteZa;
using DorteZa.Command;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace DorteZa
{
    public class LiveSessionAdapter : VideoSessionAdapter<LiveStream>, IVideoSession
    {
        public LiveSessionAdapter(LiveStream ps, DradeRaSession owner) : base(ps, owner) { }

        public override void CloseSession()
        {
            Session.Close();
        }
    }

}
