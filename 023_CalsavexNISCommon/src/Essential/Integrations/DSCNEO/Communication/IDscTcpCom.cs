/*
 * Declares the TCP side of DSC NEO communication: an identifier check, setup from a
 * DSCNetworkStream and a session-opening FrameDSCPanel, and an activity query.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public interface IDscTcpCom
    {
        bool checkIIN(string iin);
        void InitByNetworkStrem(DSCNetworkStream networkStream, FrameDSCPanel openSessionObejct);
        bool DscNeoIsActive();
    }
}
