/*
 * Reads and writes panel frames over one accepted TCP connection, as the stream used once a panel
 * has connected to a listening port. readUntilEndFrame takes only bytes the socket has already
 * buffered, so it never waits for data. A frame that arrives in pieces is built up over several
 * calls in pendingFrame and the two pending flags. It is handed out once both a prefix byte and a
 * suffix byte have been seen, and every read holds the base class's static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DSCNetworkStream: DSCStreamBase
    {
        private NetworkStream networkStream;
        /// <summary>
        /// Bytes of the frame being assembled. The list survives failed reads and is replaced by a
        /// fresh one once a complete frame is returned.
        /// </summary>
        private List<byte> pendingFrame = new List<byte>();
        /// <summary>
        /// Whether the frame in pendingFrame has already shown its prefix byte, and on the next
        /// field its suffix byte. Both are saved when a read runs out of data and cleared after a
        /// complete frame.
        /// </summary>
        private bool pendingPrefix = false;
        private bool pendingSufix = false;
        public DSCNetworkStream(NetworkStream _networkStream)
        {
            networkStream = _networkStream;
        }

        /// <summary>
        /// Returns false as soon as no byte is buffered. A frame split across TCP segments
        /// therefore fails for now; its bytes read so far are kept and the frame is completed on a later call.
        /// </summary>
        public override bool readUntilEndFrame(out byte[] result)
        {
            lock (syncRoot)
            {
                List<byte> list = pendingFrame;
                int readedByte = 0;
                result = null;
                bool isReadedPrefix = pendingPrefix;
                bool isReadedSufix = pendingSufix;
                // Every byte read is kept, so any bytes before the prefix also become part of the
                // frame. The markers count in either order.
                while (readedByte >= 0 && (isReadedPrefix == false || isReadedSufix == false))
                {
                    try
                    {
                        if (networkStream.DataAvailable)
                        {
                            readedByte = networkStream.ReadByte();
                        }
                        else
                        {
                            // An exception from ReadByte, such as the 500 ms read timeout the TCP
                            // manager sets, is treated the same as an empty buffer.
                            readedByte = -1;
                        }
                    }
                    catch (Exception)
                    {
                        readedByte = -1;
                    }
                    if (readedByte >= 0)
                    {
                        list.Add((byte)readedByte);

                        if (readedByte == DSCTools.prefixFrame)
                        {
                            isReadedPrefix = true;
                            continue;
                        }

                        if (readedByte == DSCTools.suffixFrame)
                        {
                            isReadedSufix = true;
                            continue;
                        }
                    }
                    else
                    {
                        // Saving progress lets the next call resume the same frame instead of
                        // starting over.
                        pendingPrefix = isReadedPrefix;
                        pendingSufix = isReadedSufix;
                        return false;
                    }
                }
                result = list.ToArray();
                pendingFrame = new List<byte>();
                pendingPrefix = false;
                pendingSufix = false;
                DisplayEngine.WriteLog($"^^^^^Readed msg {result.getStingValueFromArray()}");
                DisplayEngine.WriteLog2($"r: {result.getStingValueFromArray()}");
                return true;
            }
        }

        public override bool Write(byte[] msg)
        {
            try
            {
                networkStream.Write(msg, 0, msg.Length);
                return true;
            }
            catch (Exception e)
            {

                DisplayEngine.WriteLog($"Write(byte[] msg) " + e.ToString());
            }
            // Reached only when the write threw, because the success path has already returned.
            DisplayEngine.WriteLog($"^^^^^Write msg {msg.getStingValueFromArray()}");
            return false;
        }

        public override void CloseInterface()
        {
            try
            {
                networkStream.Close();
            }
            catch (Exception exc)
            {

                DisplayEngine.WriteLog($"Write(byte[] msg) " + exc.ToString());
            }
        }
    }
}
