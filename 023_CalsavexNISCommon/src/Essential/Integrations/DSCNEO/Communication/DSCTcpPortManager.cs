/*
 * Accepts TCP connections from panels on one port and routes each one to the registered com that
 * owns it. Coms join and leave through AddCondition and remove. Listing keeps accepting only while
 * at least one registered com reports an active panel. For each new connection it starts a
 * background thread that reads the first frame, takes the integration number from it, and hands
 * the stream and frame to every com whose IIN matches. forLock guards the com list in all of these
 * paths.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DSCTcpPortManager
    {
        private List<IDscTcpCom> activeTcpComs = new List<IDscTcpCom>();
        private ManualResetEvent mre = new ManualResetEvent(false);

        public bool isWorking { get; private set; }

        private object forLock = new object();

        public int Port { get; private set; }

        public DSCTcpPortManager(int port)
        {
            this.Port = port;
        }

        public void AddCondition(IDscTcpCom com)
        {
            lock (forLock)
            {
                activeTcpComs.Add(com);
            }
        }

        internal void remove(IDscTcpCom dSCCommunicationManager)
        {
            lock (forLock)
            {
                activeTcpComs.Remove(dSCCommunicationManager);
            }
        }


        public void Listing()
        {
            // Monitor.TryEnter lets only one thread run the accept loop, and any other caller
            // returns at once instead of waiting. isWorking is checked again inside because a
            // previous listener may have just finished.
            if (!isWorking && Monitor.TryEnter(this))
            {
                if (!isWorking)
                {
                    try
                    {
                        mre.Reset();
                        System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, Port);
                        listener.Start();
                        isWorking = true;
                        mre.Set();
                        // With no registered coms, or none active, the loop ends immediately and
                        // the listener is stopped. Each pass sleeps 100 ms, plus 1000 ms when no
                        // connection is waiting, so a new connection can wait about 1.1 s before
                        // it is accepted.
                        while (this.CheckCondition())
                        {
                            Thread.Sleep(100);

                            if (listener.Pending())
                            {
                                System.Net.Sockets.NetworkStream networkStream = listener.AcceptTcpClient().GetStream();
                                // Timeouts of 500 ms make a blocked read or write on this
                                // connection fail instead of hanging.
                                networkStream.ReadTimeout = 500;
                                networkStream.WriteTimeout = 500;
                                DSCNetworkStream stream = new DSCNetworkStream(networkStream);
                                new Thread(() =>
                                {
                                    Thread.CurrentThread.IsBackground = true;
                                    checkAndSetUpConnection(stream);
                                }).Start();
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }
                        listener.Stop();
                    }
                    catch (Exception e)
                    {
                        DisplayEngine.WriteLog("DSCPortManager.Start " + e.ToString());
                    }
                    finally
                    {
                        // Resetting the flag here lets a later Listing call start again after an
                        // error, or after no com was active.
                        isWorking = false;
                    }
                }


                Monitor.Exit(this);
            }
        }

        private void checkAndSetUpConnection(DSCNetworkStream stream)
        {
            byte[] frame;
            // Only one read is attempted. It returns false if the first frame has not fully
            // arrived yet, and the connection is then not handed to any com.
            if (stream.readUntilEndFrame(out frame))
            {
                DisplayEngine.WriteLog("open session frame 1");
                FrameDSCPanel frameDSC = DSCTools.createFrameFromPanel(frame);
                if (frameDSC != null)
                {
                    string iin = DSCTools.getStringIIN(frameDSC.IntegrationNumber);
                    lock (forLock)
                    {
                        foreach (var activeTcpCom in activeTcpComs)
                        {
                            if (activeTcpCom.checkIIN(iin))
                            {
                                activeTcpCom.InitByNetworkStrem(stream, frameDSC);
                            }
                        }

                    }
                }
            }
        }

        private bool CheckCondition()
        {
            lock (forLock)
            {
                bool result = false;

                foreach (var element in activeTcpComs)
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
    }
}
