/*
 * Finish-connection request frame made of header and session ID alone, without payload.
 */
namespace NorroTor.Messages
{
    using NorroTor.Enums;

    public class FinishConectionRequest : AmbientBuilidFrame
    {
        public override MessageFlag MessageType => MessageFlag.FinishConnection;

        protected override byte[] MessageData => null;
    }
}
