/*
 * Selects whether a target is given as an IP or a domain, with a Description on each choice.
 */
using System.ComponentModel;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    public enum KantechConnectBy
    {
        [Description("IP")]
        IP = 0,
        [Description("Domain")]
        Domain = 1
    }
}
