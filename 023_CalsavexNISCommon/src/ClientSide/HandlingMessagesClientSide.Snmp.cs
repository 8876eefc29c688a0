namespace Calsavex.NIS.Common.ClientSide
{
    using Utilities;
    using Utilities.Communication;

    internal partial class HandlingMessagesClientSide
    {
        /// <summary>
        /// The server's SNMP trap listener bindings changed; the console keeps none of them (the
        /// diagnostic window asks for them when it opens), so the change is only written to the
        /// console's log file.
        /// </summary>
        private void UpdateSNMPTrapBindings(Message msg)
        {
            LogsTools.AddLogToFile("SNMP trap forwarders updated on the server");
        }
    }
}
