using Quasaren.Common.Base.Net;
using Quasaren.Common.Base.Accounts;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Web server whose work is unlocked by Open and locked again by Close.
    /// </summary>
    public interface IWWWFunctionServer : IServer
    {
        /// <summary>
        /// Odblokowuje mo¿liwoœci pracy IServer
        /// </summary>
        void Open();
        /// <summary>
        /// Blokuje mo¿liwoœci pracy IServer
        /// </summary>
        void Close();       
    }
}
