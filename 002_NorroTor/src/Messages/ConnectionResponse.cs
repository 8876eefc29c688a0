/*
 * Decodes a connection response frame into an authentication level and the session ID it carries.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class ConnectionResponse : AmbientBuilidFrame
    {
        public override MessageFlag MessageType => MessageFlag.ResponseConnection;

        public AuthenticationType AuthenticationLevel { get; private set; }

        public byte[] SessionID { get; private set; }

        protected override byte[] MessageData { get; }

        public ConnectionResponse(byte[] data)
        {
            this.MessageData = data;
        }

        /// <summary>
        /// A frame of another type sets AuthenticationError instead of reading payload byte 0. The
        /// session ID is copied from offsets 16 to 31 either way, and the method always returns
        /// true.
        /// </summary>
        public override bool DecodeResponseFrame(byte[] responseData)
        {
            List<byte> bufferFrame = this.DecodeResponseFrameBase(responseData);

            if (bufferFrame != null)
            {
                this.AuthenticationLevel = (AuthenticationType)bufferFrame[0];
            }
            else
            {
                this.AuthenticationLevel = AuthenticationType.AuthenticationError;
            }

            this.SessionID = this.GetSessionID(responseData);


            return true;
        }
    }
}
