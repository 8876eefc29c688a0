/*
 * Holds a login and an already encoded password; the constructor is internal, so only this
 * assembly can create one.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class LoginPacket
    {
        public string Login { get; private set; }
        public string EncodedPass { get; private set; }
        internal LoginPacket(string login, string encodedPass)
        {
            this.Login = login;
            this.EncodedPass = encodedPass;
        }
    }
}
