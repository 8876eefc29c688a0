/*
 * Connection request frame carrying only the header and session ID, with no payload.
 */
namespace NorroTor.Messages
{
    using NorroTor.Enums;

    public class ConnectionRequest : AmbientBuilidFrame
    {
        public override MessageFlag MessageType => MessageFlag.RequestConnection;

        protected override byte[] MessageData => null;
    }
}
