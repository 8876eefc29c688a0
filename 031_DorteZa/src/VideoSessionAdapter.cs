/*
 * VideoSessionAdapter presents a SessionStream and its owning DradeRaSession as an IServerSession.
 * Identity and connection data (user, TCP client, client type) come from the owner, while traffic
 * and activity data come from the stream. The adapter counts as dead exactly when its stream is
 * closed. The notification methods in the last region have empty bodies, so this kind of session
 * receives no counter, event, I/O, POS, thermal or analytics updates.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Structs;
using Quasaren.Common.Static;
using Quasaren.Net.QuasarenServer.QuasarenServer_Engine;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Interface;
using DorteZa;
using System;
using System.Net.Sockets;
using System.Runtime.Remoting.Contexts;

namespace DorteZa
{
    public abstract class VideoSessionAdapter<T> : IServerSession where T : SessionStream
    {
        public DateTime ConnectionStamp { get; } = DateTime.Now;
        public abstract void CloseSession();

        public T Session { get; private set; }

        internal DradeRaSession Owner { get; set; }

        public VideoSessionAdapter(T session, DradeRaSession owner)
        {
            Session = session;
            Owner = owner;
        }
        /// <summary>
        /// This is the time of the last client request or Alive call, not the time of a frame.
        /// </summary>
        public DateTime LastRecivingFrame { get => Session.TimestampDataRequest; }
        public virtual bool IsDead { get => Session.IsClosed; }

        public TcpClient TcpClient { get => Owner.TcpClient; }
        /// <summary>
        /// SendTotal is the byte total of frames delivered through NextFrame. ReciveTotal has no
        /// setter or initializer, so it stays 0.
        /// </summary>
        public long SendTotal { get => Session.DataRead; }
        public long ReciveTotal { get; }

        public User User { get => Owner.User; }
        /// <summary>
        /// When the owner has no client type, this falls back to the lower-cased
        /// StaticTexts.text_Mobile.
        /// </summary>
        public string ClientType { get => Owner.ClientType ?? StaticTexts.text_Mobile.ToLower(); }

        public string Path { get => Session.PathId; }
        public int FramesSent { get => Session.FrameCounter; }
        public Quasaren.Common.Interfaces.Devices.ICamera Camera { get => Session.Camera; }

        #region QUASARENUserManagement should not notify client about present logs
        public void SendActionCountersListUpdate(object o)
        {
            
        }

        public void SendActionCountersValueUpdate(object o)
        {
           
        }

        public void SendAnalyticsUpdate(object o)
        {
            
        }

        public void SendEvent(CurrentLog log)
        {
            
        }

        public void SendIOStateChange(DIO io)
        {
            
        }

        public void SendPosTextUpdate(object o)
        {
            
        }

        public void SendPosUpdate()
        {
            
        }

        public void SendThermalUpdate(object o)
        {
            
        }
        #endregion
    }
}
