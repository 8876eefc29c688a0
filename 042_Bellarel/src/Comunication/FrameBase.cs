/*
 * Abstract base for messages: subclasses implement Encode and Decode, while the base stores the
 * message type, defaulting to NM_MT_NULL, and stamps DateAndTime with local time at construction.
 */
using Bellarel.Common;
using Bellarel.Enums;
using System;

namespace Bellarel.Comunication
{
    public abstract class FrameBase
    {
        private IBellarelLogger Logger;

        internal abstract bool Encode();

        internal abstract bool Decode();

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool IsUnexpectedMessage
        {
            get
            {
                return false;
            }
        }

        public DateTime DateAndTime { get; set; }

        public MessageType MessageType { get; set; }

        public FrameBase(IBellarelLogger l, MessageType msg = MessageType.NM_MT_NULL)
        {
            Logger = l;
            MessageType = msg;
            DateAndTime = DateTime.Now;
        }
    }
}
