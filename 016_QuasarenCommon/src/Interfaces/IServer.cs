/*
 * Declares server status and control: the connection count and session list, running state,
 * whether a free session exists, queue length, firewall rule updates, and configuration save and
 * load calls that return bool.
 */
using System.Collections.Generic;

using Quasaren.Common.Base.Net;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Structs;

namespace Quasaren.Common.Interfaces
{
    public interface IServer
    {
        int GetAcctuallyConnectionCount();
        List<IServerSession> GetSessionList();
        bool IsServerRunning();        
        ServerConfigure Configure { get; }
        bool IsFreeSession { get; }
        int InQueue { get; }
        void UpdateFirewallRules();
        bool SaveConfig();
        bool LoadConfig();
    }
}
