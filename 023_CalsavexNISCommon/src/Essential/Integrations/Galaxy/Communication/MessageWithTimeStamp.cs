/*
 * Wraps a byte message together with the local time at which it was wrapped.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.Galaxy.Communication
{
    /// <summary>
	/// Стандартная обертка для сообщений
	/// </summary>
	public class MessageWithTimeStamp
    {
        public MessageWithTimeStamp(byte[] message)
        {
            // The array reference is stored as it is, so later changes to the caller's array show
            // through Data.
            Data = message;
            // DateTime.Now is local time, so Created reflects the machine's clock and time zone
            // when the message was created.
            Created = DateTime.Now;
        }

        public byte[] Data { get; private set; }
        public DateTime Created { get; private set; }
    }
}
