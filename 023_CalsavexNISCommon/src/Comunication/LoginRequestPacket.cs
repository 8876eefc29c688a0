/*
 * Extends the login packet with the encryption currently selected in EncryptionSettings, this
 * client's type and the kernel version.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using Calsavex.NIS.Common.Encryption;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class LoginRequestPacket : LoginPacket
    {
        public EncryptionBase encryption { get; private set; }
        public ClientType ClientType { get; private set; }
        /// <summary>
        ///     Torlaren Kernel Version Number
        /// </summary>
        public string Version { get; private set; }

        internal LoginRequestPacket(string login, string encodedPass) : base(login, encodedPass)
        {
            // All three values are read once, in the constructor.
            this.encryption = EncryptionSettings.Instance.actualEncryption;
            this.ClientType = ClientInfo.AppClientType;
            Version = Kernel.Version;
        }
    }
}
