namespace Calsavex.NIS.Common.ClientSide
{
    public static class ClientInfo
    {
        /// <summary>
        /// Process-wide static field. It holds TorlarenClient (0) until assigned.
        /// </summary>
        public static ClientType AppClientType;
    }
}
