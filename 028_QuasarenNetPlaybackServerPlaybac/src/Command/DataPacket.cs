/*
 * Declares a type that pairs a byte buffer with a timestamp in private fields.
 */
using System;

namespace Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command
{
    /// <summary>
    /// NOT USED
    /// </summary>
    public class DataPacket
    {
        public DataPacket(byte[] _data, DateTime _stamp)
        {
        }

        private DateTime stamp;
        private byte[] data;

    }
}
