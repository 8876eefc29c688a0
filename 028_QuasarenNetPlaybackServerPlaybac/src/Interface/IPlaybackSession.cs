using System;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command;

namespace Quasaren.Net.PlaybackServer.PlaybackServer_Common.Interface
{
    /// <summary>
    /// Server side of one playback connection, as seen by the rest of the server.
    /// </summary>
    public interface IPlaybackSession : IVideoSession, IServerSession
    {
        /// <summary>
        /// Отправка команды от сервера клиенту
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns>true - команда отправлена клиенту, false - не отправлена</returns>
        bool SendCommand(Command.Command cmd);

        /// <summary>
        /// отправка исходных данных от сервера клиенту
        /// </summary>
        /// <param name="data">первичные данные для отправки</param>
        /// <returns>true - отправлены , false - не отправлены</returns>
        bool SendSourceData(byte[] data);

        /// <summary>
        /// Логин пользователя, залогинившегося через эту сессию
        /// </summary>
        string Login { get; }
        /// <summary>
        /// Залогинен ли пользователь
        /// </summary>
        bool IsLogged { get; }

        DateTime LastSetStartStamp { get; }
    }

    /// <summary>
    /// Handler owned by one session: it receives decoded commands and video data and supplies login
    /// state. The session disposes it when it closes.
    /// </summary>
    public interface IRecivePlayback
    {
        /// <summary>
        /// The return value becomes the result of NewPlayBackData.
        /// </summary>
        bool NewCommand(Command.Command cmd);
        bool NewSourceData(byte[] data);
        /// <summary>
        /// Called from the session constructor before listening starts.
        /// </summary>
        void SetSession(PlaybackSession session);
        /// <summary>
        /// Called from the listener thread once the stream is readable and the client is connected,
        /// before any frame is read.
        /// </summary>
        bool NewConnection();
        bool Dispose();

        /// <summary>
        /// Логин пользователя, залогинившегося через эту сессию
        /// </summary>
        string Login { get; set; }
        /// <summary>
        /// Залогинен ли пользователь
        /// </summary>
        bool IsLogged { get; set; }

        DateTime LastSetStartStamp { get; }

        string SelectPath { get; }

        Common.Base.Accounts.User User { get; }
        ICamera LiveStream { get; }
    }
}
