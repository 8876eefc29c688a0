using Quasaren.Common.Enums;

namespace Quasaren.Common.Base
{
    /// <summary>
    /// Describes information about remote connection, server creates this type and send it to connected client as settings depended on users privileges
    /// </summary>
    public class ClientConnection
    {
        /// <summary>
        /// Has no members, so it carries no connection settings yet.
        /// </summary>
        public ClientConnection()
        {

        }
    }
}
