/*
 * Reads length-prefixed frames from a stream one byte at a time. A frame is a 4-byte header whose
 * bytes 2 and 3 hold the payload length, followed by that many payload bytes. Reading stops as
 * soon as the byte count matches, so any bytes after the frame stay in the stream for the next
 * call.
 */
using Bellarel.Common;
using System;

namespace Bellarel.Comunication
{
    using System.Collections.Generic;
    using System.IO;

    internal class BellarelNetworkStream
    {
        /// <summary>
        /// Static, so every instance shares one lock, and only one frame read runs at a time across
        /// all of them.
        /// </summary>
        protected static object syncRoot = new object();
        private IBellarelLogger Logger;

        private Stream networkStream;

        internal BellarelNetworkStream(Stream _networkStream, IBellarelLogger l)
        {
            Logger = l;
            this.networkStream = _networkStream;
        }

        internal bool readUntilEndFrame(out byte[] result)
        {
            lock (syncRoot)
            {
                List<byte> list = new List<byte>();
                int buffer = 0;
                result = null;
                while (buffer >= 0)
                {
                    try
                    {
                        buffer = this.networkStream.ReadByte();
                    }
                    catch (Exception ex)
                    {
                        Logger?.Error("readUntilEndFrame", new BellarelExceptionEventArgs(ex, ""));
                        buffer = -1;
                    }

                    if (buffer >= 0)
                    {
                        list.Add((byte)buffer);
                        if (list.Count < 4)
                        {
                            continue;
                        }

                        List<byte> listBytes = new List<byte> { list[2], list[3] };

                        // BitConverter uses the machine's byte order. On little-endian hardware,
                        // header bytes {_,_,3,0} give 3, so reading ends after 7 bytes.
                        int expectedDataLength = BitConverter.ToInt16(listBytes.ToArray(), 0);
                        if (expectedDataLength < 0)
                        {
                            return false;
                        }

                        if (list.Count - 4 != expectedDataLength)
                        {
                            continue;
                        }

                        break;
                    }

                    return false;
                }

                result = list.ToArray();
                return true;
            }
        }
    }
}
