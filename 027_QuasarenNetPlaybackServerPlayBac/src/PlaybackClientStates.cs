/*
 * Enumerations for a playback client's state: one overall client state plus separate sub-states
 * for connection, configuration, data download and playback.
 */
namespace Quasaren.Net.PlaybackServer.PlayBackClient
{
    #region Enums

    public enum StateClient
    {
        notWorking = 1,
        stateConnection = 2,
        stateConfiguration = 3,
        stateDownloadingData = 4,
        stateWaiting = 5
    }

    public enum StateConnection
    {
        disconnected = 1,
        connecting = 2,
        connected = 3
    }

    public enum StateConfiguration
    {
        notConfigured = 1,
        configuring = 2,
        configured = 3
    }

    public enum StateDownloadingData
    {
        doingNothing = 1,
        sendingRequest = 2,
        requestSent = 3,
        downloadingData = 4
    }

    public enum StatePlayback
    {
        play = 1,
        /// <summary>
        /// Unnumbered members continue from play, so stop is 2 and pause is 3.
        /// </summary>
        stop,
        pause
    }

    #endregion
}
