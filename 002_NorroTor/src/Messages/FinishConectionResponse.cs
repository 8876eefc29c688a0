/*
 * Checks an incoming finish-connection acknowledgement against the expected frame passed to the
 * constructor.
 */
namespace NorroTor.Messages
{
    using NorroTor.Enums;

    public class FinishConectionResponse : AmbientBuilidFrame
    {
        public override MessageFlag MessageType => MessageFlag.FinishConnectionAck;

        protected override byte[] MessageData { get; }

        public FinishConectionResponse(byte[] data)
        {
            MessageData = data;
        }

        /// <summary>
        /// The type byte must match first. Then both frames must have equal length and identical
        /// bytes everywhere except offset 4, the message type, which is skipped.
        /// </summary>
        public override bool DecodeResponseFrame(byte[] responseData)
        {
            if (this.DecodeResponseFrameBase(responseData) != null)
            {
                if (this.MessageData.Length != responseData.Length)
                {
                    return false;
                }

                for (int i = 0; i < responseData.Length; i++)
                {
                    if (i != 4)
                    {
                        if (this.MessageData[i] != responseData[i])
                        {
                            return false;
                        }
                    }

                }

                return true;
            }

            return false;
        }
    }
}
