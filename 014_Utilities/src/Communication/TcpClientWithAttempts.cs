/*
 * Opens a TCP connection by retrying a bounded number of times, giving each attempt one second to
 * connect.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Utilities.Tools.Logs;

namespace Utilities.Communication
{
    public class TcpClientWithAttempts
    {
        protected string Hostname;
        protected ushort Port;
        protected int MaxAttempts;
        protected TcpClient connection;

        public TcpClientWithAttempts(string hostname, int port, int maxAttempts)
        {
            this.Hostname = hostname;
            // Values above 65535 wrap, so 65536 becomes 0.
            this.Port = (ushort)port;
            this.MaxAttempts = maxAttempts;
        }

        public TcpClient Connect()
        {
                for (int i = 0; i < MaxAttempts; i++)
                {
                    if (TryConnect())
                    {
                        return connection;
                    }
                }
            // With MaxAttempts of zero or less no attempt is made and this throws at once.
            throw new TimeoutException(string.Format("TcpClientWithAttempts.Connect( {0}:{1} ) timed out", Hostname, Port));
        }

        protected bool TryConnect()
        {
            try
            {
                // An IPv6 socket in dual mode can reach both IPv4 and IPv6 hosts.
                var tcp = new TcpClient(AddressFamily.InterNetworkV6);
                tcp.Client.DualMode = true;
                var result = tcp.ConnectAsync(Hostname, Port);
                var cts = new CancellationTokenSource();

                if (result.Wait(1000, cts.Token))
                {
                    connection = tcp;
                    return true;
                }
                // A timed-out attempt pauses 500 ms before the next. Errors such as a refused
                // connection skip the pause, so 3 refused attempts fail almost at once while 3
                // timeouts take about 4.5 s.
                Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("TcpClientWithAttempts.TryConnect :" + ex.Message, ex);
            }
            return false;
        }
    }
}
