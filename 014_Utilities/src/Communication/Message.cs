/*
 * Carries a message type and payload. A request tagged with a Guid is answered by a copy built
 * with ObtainResponseMessage, which keeps the Guid and marks it as a reply so the reader can route
 * it back.
 */
using System;

namespace Utilities.Communication
{
    [Serializable]
    public class Message
    {
        public Message(MessageType type, object value)
        {
            Type = type;
            Value = value;
        }

        public MessageType Type { get; set; }
        public object Value { get; set; }

        internal bool IsResponse { get; private set; }

        internal Guid IdGuid { get; private set; }

        public string GuidAsString
        {
            get
            {
                return IdGuid.ToString();
            }
        }
        /// <summary>
        /// Each call issues a new Guid, replacing any earlier one.
        /// </summary>
        internal Guid SetGuid()
        {
            IdGuid = Guid.NewGuid();
            return IdGuid;
        }

        public Message ObtainResponseMessage(object response)
        {
            return new Message(this.Type, response)
            {
                IdGuid = IdGuid,
                IsResponse = true
            };
        }

        public override string ToString()
        {
            return String.Format("{0}", Type);
        }
    }
}
