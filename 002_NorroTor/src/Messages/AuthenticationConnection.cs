/*
 * Builds the authentication frame, whose payload is login text taken from LoginData followed by
 * one zero byte.
 */
namespace NorroTor.Messages
{
    using NorroTor.Enums;

    public class AuthenticationConnection : AmbientBuilidFrame
    {
        public override MessageFlag MessageType => MessageFlag.RequestAuthentication;

        private LoginData LoginData { get; }

        public AuthenticationConnection(LoginData loginData)
        {
            this.LoginData = loginData;
        }

        /// <summary>
        /// With Security set, the text is login, slash, password and the security string with no
        /// separator, so "a", "b", "c" gives "a/bc". With only a login it is "a/b". With neither,
        /// the text is empty and the payload is the single zero byte.
        /// </summary>
        protected override byte[] MessageData
        {
            get
            {
                string dataPackets = "";

                if (!string.IsNullOrEmpty(this.LoginData.Security))
                {
                   dataPackets = this.LoginData.Login + "/" + this.LoginData.Password + this.LoginData.Security;
                }
                else if (!string.IsNullOrEmpty(this.LoginData.Login))
                {
                   dataPackets = this.LoginData.Login + "/" + this.LoginData.Password;
                }

                byte[] buffer = this.Tools.ConverterStringToBytes(dataPackets);
                int bufferLenght = buffer.Length;
                byte[] loginPacket = new byte[buffer.Length + 1];

                for (int i = 0; i < bufferLenght; i++)
                {
                    loginPacket[i] = buffer[i];
                }

                loginPacket[buffer.Length] = 0;

                return loginPacket;
            }
        }
    }
}
