/*
 * Wraps an SSH.NET SshClient with one interactive shell stream. The constructors set a 10-second
 * connection timeout on the given ConnectionInfo and forward the client's error and host-key
 * events. Connect opens the connection plus a shell stream whose DataReceived and ErrorOccurred go
 * to OnShellDataReceived and OnException, and Disconnect closes both. Both methods report failures
 * in an SSHResponsePacket instead of throwing, and they also raise OnException for any exception
 * they catch.
 */
using Renci.SshNet;
using System;
using System.Runtime.CompilerServices;
using Renci.SshNet.Common;
using Ascom.Logger;

namespace Ascom.Communication
{
    /// <summary>
    /// Custom SSH client, upper layer for Renci.SshNet
    /// </summary>
    public class SSHBase
    {
        public static readonly double MinimalMinuteTimeSpanSSHConnection = 3.0;
        /// <summary>
        /// Applied to the ConnectionInfo by both constructors.
        /// </summary>
        public static readonly double DefaultTimeoutSeconds = 10.0;
        public static readonly double DefaultKeepAliveSeconds = 10.0;
        public static readonly int DefaultSSHPort = 22;
        /// <summary>
        /// Null until Connect succeeds; Disconnect closes and clears it.
        /// </summary>
        ShellStream ResultStream;
        /// <summary>
        /// Raised with the SshClient, the shell stream or this object as sender, depending on where
        /// the error came from.
        /// </summary>
        public EventHandler<ExceptionEventArgs> OnException;
        public EventHandler<ShellDataEventArgs> OnShellDataReceived;
        public EventHandler<HostKeyEventArgs> OnHostKeyReceived;
        ConnectionInfo clientConnectionInfo;
        [NonSerialized]
        SshClient client;



        public bool IsConnected => client != null && client.IsConnected;
        public ConnectionInfo ClientConnectionInfo => clientConnectionInfo;


        /// <summary>
        /// SSH Client constructor
        /// </summary>
        /// <param name="conInfo">Connection Info</param>
        /// <param name="keepAlive">Keep-alive interval</param>
        public SSHBase
            (ConnectionInfo conInfo, TimeSpan keepAlive)
        {
            // Overwrites the timeout on the caller's own ConnectionInfo object before the client
            // is built from it.
            conInfo.Timeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds);
            client = new SshClient(conInfo);
            clientConnectionInfo = conInfo;
            // Only this constructor sets a keep-alive interval; the other leaves the library
            // default.
            client.KeepAliveInterval = keepAlive;

            // The forwarding lambdas read OnException and OnHostKeyReceived at raise time, so
            // handlers added later are still reached.
            client.ErrorOccurred += (sender, e) => OnException?.Invoke(sender, e);
            client.HostKeyReceived += (sender, e) => OnHostKeyReceived?.Invoke(sender, e);
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="conInfo">ConnectionInfo class instance</param>
        public SSHBase
            (
                ConnectionInfo conInfo
            )
        {
            conInfo.Timeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds);
            client = new SshClient(conInfo);
            clientConnectionInfo = client.ConnectionInfo;
            client.ErrorOccurred += (sender, e) => OnException?.Invoke(sender, e);
            client.HostKeyReceived += (sender, e) => OnHostKeyReceived?.Invoke(sender, e);
        }

        /// <summary>
        /// Connection methdod
        /// </summary>
        /// <returns>Response packet</returns>
        public SSHResponsePacket Connect()
        {
            SSHResponsePacket response = new SSHResponsePacket();

            try
            {
                response.HasError = false;
                if (client != null)
                {
                    // SshClient.Connect throws on failure, and the catch turns that into an error
                    // packet. The IsConnected check covers a call that returns without a
                    // connection.
                    client.Connect();
                    if (IsConnected)
                    {

                        clientConnectionInfo = client.ConnectionInfo;
                        // Passes the host as the terminal name, zero for columns, rows, width and
                        // height, and a 1024-byte buffer.
                        ResultStream = client.CreateShellStream(client.ConnectionInfo.Host, 0, 0, 0, 0, 1024);


                        // These add the delegates' values as they are at this moment, so handlers
                        // attached to OnShellDataReceived or OnException afterwards are not called
                        // by the stream, and a null field adds nothing.
                        ResultStream.DataReceived += OnShellDataReceived;
                        ResultStream.ErrorOccurred += OnException;

                        AscomLogger.Instance.Information($"SSH client connected");
                    }
                    else
                    {

                        response.HasError = true;
                        response.ErrorMessage = "Client not connected";
                        AscomLogger.Instance.Information($"SSH client not connected");
                    }
                }
                else
                {
                    response.HasError = true;
                    response.ErrorMessage = "Client not initialized";
                    AscomLogger.Instance.Information($"SSH client not initialized");
                }
            }
            catch (Exception ex)
            {
                response.HasError = true;
                response.ErrorMessage = ex.Message;
                // Raised with this object as sender, in addition to the error being reported in
                // the packet.
                OnException?.Invoke(this, new ExceptionEventArgs(ex));
            }

            return response;

        }

        /// <summary>
        /// Disconnect method
        /// </summary>
        /// <returns>Response packet</returns>
        public SSHResponsePacket Disconnect()
        {
            SSHResponsePacket response = new SSHResponsePacket();
            try
            {
                response.HasError = false;
                if (client != null)
                {
                    // The stream is closed and cleared even when the client was already
                    // disconnected.
                    if (IsConnected)
                    {
                        client.Disconnect();
                        AscomLogger.Instance.Information($"SSH client disconnected");
                    }
                    if (ResultStream != null)
                        ResultStream.Close();
                    ResultStream = null;
                }
                else
                {
                    response.HasError = true;
                    response.ErrorMessage = "Client not initialized";
                    AscomLogger.Instance.Information($"SSH client not initialized");
                }
            }
            catch (Exception ex)
            {
                response.HasError = true;
                response.ErrorMessage = ex.Message;
                OnException?.Invoke(this, new ExceptionEventArgs(ex));
            }

            return response;
        }
    }

    /// <summary>
    /// HasError is false by default. ErrorMessage can be set even when HasError is false, as
    /// AscomService.Disconnect does when there is no client.
    /// </summary>
    public class SSHResponsePacket
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }

    }
}
