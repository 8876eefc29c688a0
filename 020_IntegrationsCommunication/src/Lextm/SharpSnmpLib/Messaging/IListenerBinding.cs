using System.Net;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Listener binding.
    /// </summary>
    public interface IListenerBinding
    {
        /// <summary>
        /// Send a response.
        /// </summary>
        /// <param name="response">TRAP message</param>
        /// <param name="receiver">Receiver endpoint</param>
        void SendResponse(ISnmpMessage response, EndPoint receiver);

        /// <summary>
        /// Endpoint.
        /// </summary>
        IPEndPoint Endpoint { get; }
    }
}
