using System;
using System.Net.Sockets;

using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Structs;
using Quasaren.Common.Base.DIO;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// A single client connection; IsDead marks a session that should be closed.
    /// </summary>
    public interface IServerSession
    {
        /// <summary>
        /// Used to spot a session that has gone silent.
        /// </summary>
        DateTime LastRecivingFrame { get; }
        bool IsDead { get; }
        DateTime ConnectionStamp { get; } //time when s was connected
        TcpClient TcpClient { get; }
        long SendTotal { get; } //send.total
        long ReciveTotal { get; } //recive.total
        void CloseSession();
        /// <summary>
        /// The Send methods push one kind of update to this client each.
        /// </summary>
        void SendEvent(CurrentLog log);
        void SendPosUpdate();
        void SendActionCountersListUpdate(object o);
        void SendPosTextUpdate(object o);
        void SendAnalyticsUpdate(object o);
        void SendThermalUpdate(object o);
        void SendActionCountersValueUpdate(object o);
        void SendIOStateChange(DIO io);
        /// <summary>
        /// Account of the logged-in client; its rights limit what is sent.
        /// </summary>
        User User { get; }
        string ClientType { get; }
    }

    /// <summary>
    /// Dodatkowo video
    /// </summary>
    public interface IVideoSession : IServerSession
    {
        /// <summary>
        /// Camera whose stream this session sends.
        /// </summary>
        Quasaren.Common.Interfaces.Devices.ICamera Camera { get; }
        
        /// <summary>
        /// URL pod którym jest udostepniony strumieñ
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Ile ramek (wideo) zosta³o wys³anych do klienta
        /// w obrêbie sesji
        /// </summary>
        int FramesSent { get; }        
    }
}
