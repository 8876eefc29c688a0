/*
 * Defines the contract each Galaxy transport implements: connect, close, disconnect permanently,
 * send a request or a pair of requests and read the replies, and log in with a password.
 * Implementations report panel events through TriggerGalaxyEvent and report connection loss
 * through the Disconnect callback.
 */
using System;
namespace Calsavex.NIS.Common.Essential.Integrations.Galaxy.Communication
{
    public abstract class GalaxyModuleBase
    {
        public abstract void SetConnection();
        public abstract void PermanentlyDisconnect();
        public abstract void CloseConnection();
        public abstract byte[] SendAndReadByMainChannel(byte[] request, int sequenceDelay= 0);
        public abstract Tuple<byte[], byte[]> SendAndReadByMainChannel(byte[] request1, byte[] request2, int sequenceDelay);
        public abstract short checkConnection(string Password);


        public event EventHandler<GalaxyEventArgs> EventTriggered;
        /// <summary>
        /// Raises EventTriggered with a null sender; nothing happens when no handler is attached.
        /// </summary>
        public void TriggerGalaxyEvent(GalaxyEventData ev)
        {
            if (EventTriggered != null)
                EventTriggered(null, new GalaxyEventArgs { MyEvent = ev });
        }

        /// <summary>
        /// Callback that the transports invoke on connection errors; it is assigned by the owner of
        /// the module.
        /// </summary>
        public Action Disconnect { get; set; }
    }

    public class GalaxyEventArgs : EventArgs
    {
        public GalaxyEventData MyEvent { get; set; }
    }

    public class GalaxyEventData
    {
        public byte[] Data { get; set; }
        public byte[] Description { get; set; }
    }
}
