using System.Net.Sockets;
using System;
using System.Threading;
using System.Collections.Generic;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Listens for client connections on ClientPort and, for each one, opens a new connection to
    /// the server and starts an QuasarenProxyStream between them.
    /// </summary>
    public class RemoteProxyQuasaren
    {
        private TcpListener torlarenClientTcpListener;

        public volatile bool listen;

        private TcpClient torlarenClient;
        private TcpClient quasarenClient;

        private NetworkStream torlarenClientNetworkStream;
        private NetworkStream quasarenStream;

        /// <summary>
        /// Start TcpdIP Listener 
        /// </summary>
        public bool Start()
        {
            try
            {
                // Dual-mode socket: IPv6Any with IPv6Only set to 0 also accepts IPv4 clients,
                // which appear as mapped addresses.
                torlarenClientTcpListener = new TcpListener(System.Net.IPAddress.IPv6Any, ClientPort);
                torlarenClientTcpListener.Server.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IPv6, System.Net.Sockets.SocketOptionName.IPv6Only, 0);
                torlarenClientTcpListener.Start();
              
                // The accept loop only runs while listen is true; it must be set before Start,
                // otherwise the thread exits at once.
                Thread thread = new Thread(new ThreadStart(Action));
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("RemoteProxyQuasaren start", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Закрыть прослушку порта, закрыть активные соединения
        /// </summary>
        public void StopListener()
        {
            try
            {
                // Stopping the listener makes Pending throw inside the accept loop; that is logged
                // and then returns false.
                torlarenClientTcpListener.Stop();

                // The list is shared with the accept thread and with endWorking handlers raised on
                // proxy threads, so it is always changed under this lock.
                lock (this)
                {
                    foreach (QuasarenProxyStream psitem in networkStreamList)
                    {
                        psitem.isAlive = false;
                    }
                }
            }
            catch (Exception e)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("stopListener", e);
            }
        }


        private void Remove(QuasarenProxyStream proxystream)
        {
            lock (this)
            {
                if (proxystream != null)
                    networkStreamList.Remove(proxystream);
            }
        }


        List<QuasarenProxyStream> networkStreamList = new List<QuasarenProxyStream>();

        /// <summary>
        /// Основное тело потока. При установлении связи Torlaren с прокси-программой устанавливает соединение с сервером QUASAREN и 
        /// создается полноценный поток связи типа Netstream
        /// </summary>
        private void Action()
        {
            while (listen)
            {
                bool clientAccepted = SetClientTorlarenConnection();
                // A server connection is attempted only after a client is accepted. If it fails,
                // the accepted client is closed.
                bool quasarenConnected = clientAccepted && SetQUASARENConnection();
                if (clientAccepted && quasarenConnected)
                {
                    // Connections are passed through fields, so this loop must finish with them
                    // before it accepts the next client.
                    QuasarenProxyStream proxyTransfer = new QuasarenProxyStream(torlarenClientNetworkStream, quasarenStream, quasarenClient, torlarenClient);
                    lock (this)
                    {
                        networkStreamList.Add(proxyTransfer);
                    }
                    // The handler is attached after StartExchangeData? No, before it, so a proxy
                    // that ends at once is still removed.
                    proxyTransfer.endWorking += ProxyStreams_endWorking;
                    proxyTransfer.StartExchangeData();
                }
                else if (clientAccepted)
                {
                    torlarenClient.Close();
                }
                System.Threading.Thread.Sleep(100);
            }
        }


        /// <summary>
        /// Обработчик события завершнения активного соединения QuasarenProxyStream
        /// </summary>
        ///<param name="sender"> QuasarenProxyStream </param>
        ///<param name="e">Empty</param>
        private void ProxyStreams_endWorking(object sender, EventArgs e)
        {
            Remove(sender as QuasarenProxyStream);
        }

        /// <summary>
        /// Устанавливает соединение с прослушкой от TORLAREN 
        /// </summary>
        /// <returns>bool</returns>
        private bool SetClientTorlarenConnection()
        {
            bool res = false;
            try
            {
                while (listen)
                {
                    // Polls Pending instead of blocking on accept, so clearing listen stops the
                    // loop within about 100 ms.
                    if (torlarenClientTcpListener.Pending())
                    {
                        torlarenClient = torlarenClientTcpListener.AcceptTcpClient();
                        torlarenClientNetworkStream = torlarenClient.GetStream();
                        return true;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("torlarenClientTcpListener", e);
            }
            return res;
        }

        /// <summary>
        /// Устанавливает соединение с прослушкой QUASAREN
        /// </summary>
        /// <returns>bool</returns>
        private bool SetQUASARENConnection()
        {
            bool res = false;
            try
            {
                quasarenClient = new TcpClient();
                quasarenClient.Connect(QuasarenIP, QuasarenPort);
                quasarenStream = quasarenClient.GetStream();
                res = true;
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("setQUASARENConnection", e);
            }
            return res;
        }

        /// <summary>
        /// Порт Vago
        /// </summary>
        public int ClientPort
        {
            get;
            set;
        }
       /// <summary>
       /// Порт Сервера
       /// </summary>
        public int QuasarenPort
        {
            get;
            set;
        }
        /// <summary>
        /// IP сервера
        /// </summary>
        public string QuasarenIP
        {
            get;
            set;
        }
    }
}
