/*
 * Receives UDP datagrams from panels on a shared local port and queues them for the com whose
 * panel sent them, and writes to a panel through a connected UdpClient. DSCUdpPortManager keeps
 * the list of registered coms and receives datagrams while any of them has an active panel. It
 * extracts the integration number of each datagram and passes the whole datagram to every com with
 * that IIN. DSCUdpStream turns those datagrams into a byte queue, which readUntilEndFrame cuts
 * back into frames.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DSCUdpPortManager
    {
        object forLock = new object();
        private List<IDscUdpCom> activeUdpComs = new List<IDscUdpCom>();

        public int Port { get; private set; }

        public DSCUdpPortManager(int port)
        {
            this.Port = port;
        }

        public void AddCondition(IDscUdpCom com)
        {
            lock (forLock)
            {
                activeUdpComs.Add(com);
            }
        }

        internal void remove(IDscUdpCom com)
        {
            lock (forLock)
            {
                activeUdpComs.Remove(com);
            }
        }

        public bool isWorking { get; private set; }


        protected object syncRoot = new object();

        private bool CheckCondition()
        {
            lock (forLock)
            {
                bool result = false;

                foreach (var element in activeUdpComs)
                {
                    if (element.DscNeoIsActive())
                    {
                        result = true;
                        break;
                    }
                }


                return result;
            }
        }

        public void Listing()
        {
            // Only one thread per manager runs the receive loop; a second caller fails TryEnter
            // and returns at once. The finally block releases the monitor and clears isWorking
            // however the loop ends.
            if (!isWorking && System.Threading.Monitor.TryEnter(this))

            {
                try
                {
                if (!isWorking)
                {
                    UdpClient udpClient = new UdpClient(Port);
                    // Any address and port are accepted, and Receive overwrites remoteEP with the
                    // sender of each datagram.
                    var remoteEP = new IPEndPoint(IPAddress.Any, Port);
                    // With a 5 s receive timeout, Receive throws when nothing arrives. The loop
                    // therefore checks CheckCondition again at least every 5 s and stops once no
                    // panel is active.
                    udpClient.Client.ReceiveTimeout = 5000;
                    udpClient.Client.SendTimeout = 5000;
                    isWorking = true;
                    while (this.CheckCondition())
                    {
                        try
                        {
                            byte[] data = udpClient.Receive(ref remoteEP);

                            lock (syncRoot)
                            {
                                string iin = DSCTools.GetIIN(data);

                                foreach (var element in activeUdpComs)
                                {
                                    if (element.checkIIN(iin))
                                    {
                                        element.GetReadedFrame(data);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure, including the receive timeout, replaces the socket with
                            // a new one on the same port. isWorking drops to false here while the
                            // loop goes on, but the monitor still keeps other callers out.
                            udpClient.Close();

                            isWorking = false;
                            udpClient = new UdpClient(Port);
                            udpClient.Client.ReceiveTimeout = 5000;
                            udpClient.Client.SendTimeout = 5000;
                        }
                    }
                    udpClient.Close();
                }
                }
                finally
                {
                isWorking = false;
                System.Threading.Monitor.Exit(this);
                }
            }
        }
    }

    public class DSCUdpStream : DSCStreamBase
    {
        /// <summary>
        /// This client is used only for sending; incoming bytes come from the port manager through
        /// GetReadedFrame.
        /// </summary>
        UdpClient client;
        ConcurrentQueue<byte> cq = new ConcurrentQueue<byte>();
        public DSCUdpStream(UdpClient _client)
        {
            this.client = _client;
        }

        public override bool Write(byte[] msg)
        {
            try
            {
                client.Send(msg, msg.Length);
                return true;
            }
            catch (Exception e)
            {

                DisplayEngine.WriteLog($"^^^^^Write {msg.getStingValueFromArray()}" + e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Appends each byte of a datagram to the queue in order. It holds the static lock shared
        /// with readUntilEndFrame, so a read cannot run in the middle of a datagram.
        /// </summary>
        public void GetReadedFrame(byte[] data)
        {
            lock (syncRoot)
            {
                foreach (byte ubyte in data)
                {
                    cq.Enqueue(ubyte);
                }
            }
        }

        public override bool readUntilEndFrame(out byte[] result)
        {
            lock (syncRoot)
            {
                List<byte> list = new List<byte>();
                int readedByte = 0;
                result = null;
                bool isReadedPrefix = false;
                bool isReadedSufix = false;
                // Dequeues until both a prefix byte and a suffix byte have been taken, and bytes
                // after the suffix stay queued for the next call. If the queue empties first,
                // false is returned and the bytes taken so far are dropped, since list is local.
                // Example: a queue holding one full frame and the first half of another gives the
                // frame on the first call, then false on the second, and that half is lost.
                while (readedByte >= 0 && (isReadedPrefix == false || isReadedSufix == false))
                {
                    try
                    {
                        byte b;
                        if (cq.TryDequeue(out b))
                        {
                            readedByte = b;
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

                return true;
            }
        }
    }
}
