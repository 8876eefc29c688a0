/*
 * Tracks handshake progress with one flag per sent or received step: open session, its ACK, the
 * simple ACKs, request access and its ACK, and finally hasConnection. It also keeps the outgoing
 * open-session and request-access frames.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class StatusConnection
    {
        public bool receivedOpenSession { get; set; }
        public bool sendAckOnOpenSession { get; set; }
        public bool receivedSimpleAck1 { get; set; }
        public bool sendOpenSession { get; set; }
        public bool receivedAckOnOpenSession { get; set; }
        public bool sendSimpleAck1 { get; set; }
        public bool receivedRequestAccess { get; set; }
        public bool sendAckOnRequestAccess { get; set; }
        public bool receivedSimpleAck2 { get; set; }
        public bool sendRequestAccess { get; set; }
        public bool receivedAckOnRequestAccess { get; set; }
        public bool hasConnection { get; set; }


        public FrameDSCPc sendOpenSessionFramePAcket { get; set; }
        public FrameDSCPc requestAccessFrameFromPc { get; set; }
        public void GetOpenSession()
        {
            // A new open-session request restarts the handshake: all flags are cleared before the
            // first one is set.
            ResetAll();
            receivedOpenSession = true;
        }

        /// <summary>
        /// The two stored frames are not cleared here.
        /// </summary>
        public void ResetAll()
        {
            receivedOpenSession = false;
            sendAckOnOpenSession = false;
            receivedSimpleAck1 = false;
            sendOpenSession = false;
            receivedAckOnOpenSession = false;
            sendSimpleAck1 = false;
            receivedRequestAccess = false;
            sendAckOnRequestAccess = false;
            receivedSimpleAck2 = false;
            sendRequestAccess = false;
            receivedAckOnRequestAccess = false;
            hasConnection = false;
        }
    }
}
