using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    /// <summary>
    /// TCP transport over a stream accepted by DSCTcpPortManager.
    /// </summary>
    public class DSCNetworkStream: DSCStreamBase
    {
        private NetworkStream networkStream;
        public DSCNetworkStream(NetworkStream _networkStream)
        {
            networkStream = _networkStream;
        }

        /// <summary>
        /// Returns false as soon as no byte is buffered. A frame split across TCP segments
        /// therefore fails, and its bytes read so far are lost. The caller is expected to retry.
        /// </summary>
        public override bool readUntilEndFrame(out byte[] result)
        {
            lock (syncRoot)
            {
                List<byte> list = new List<byte>();
                int readedByte = 0;
                result = null;
                bool isReadedPrefix = false;
                bool isReadedSufix = false;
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
                        return false;
                    }
                }
                result = list.ToArray();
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
