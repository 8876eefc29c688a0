/*
 * Gives each connection-based client type a logged-user object, created at construction and kept
 * out of XML serialization.
 */
using Calsavex.NIS.Common.ClientSide;
using System.Xml.Serialization;
using Utilities.Communication;

namespace Calsavex.NIS.Common
{
    public abstract class ClientCommunicationBase : ConnectionBase
    {
        protected ClientCommunicationBase()
        {
            CurrentLoggedUser = LoggedUser.ObtainNewInstance();
        }

        [XmlIgnore]
        public LoggedUser CurrentLoggedUser { get; private set; }
    }
}
