/*
 * Ties the SSH client to the message queue worker: shell data from AscomSSH is pushed into
 * AscomQueueWorker, and consumers reach its MessageReceived event through the public _queueWorker
 * field. SSH errors and password expiry are re-raised as this class's own events. Connect starts
 * the worker only after a successful SSH connect, and Disconnect stops it only after a disconnect
 * without error.
 */
using Renci.SshNet.Common;
using System;
using System.Text;
using Ascom.Communication;
using Ascom.EventArgs;
using Ascom.Xmls;
using Ascom.Logger;
using Ascom.Ascom;

namespace Ascom.Ascom
{
    //Main class for service
    public class AscomService
    {
        AscomSSH _client;
        public AscomQueueWorker _queueWorker;

        public event EventHandler<global::Ascom.EventArgs.ExceptionEventArgs> ErrorReceive;
        public event EventHandler<AuthenticationPasswordChangeEventArgs> PasswordExpired;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="ip">IP address</param>
        /// <param name="port">Port</param>
        /// <param name="login">SSH Login</param>
        /// <param name="decryptedPassword">SSH Password</param>
        /// <param name="timeSpan">SSH keep-alive interval</param>
        public AscomService(string ip, int port, string login, string decryptedPassword, TimeSpan timeSpan)
        {
            // Handlers are attached before Connect because SSHBase copies OnShellDataReceived into
            // the shell stream at connect time, so a handler added later would not receive data.
            _client = new AscomSSH(ip, port, login, decryptedPassword, timeSpan);
            _client.OnShellDataReceived += OnDataReceived;
            _client.OnException += OnException;
            _client.OnPasswordExpired += OnPasswordExpired;
            // The worker decodes text with the SSH connection's encoding.
            _queueWorker = new AscomQueueWorker(_client.ClientConnectionInfo.Encoding);
        }

        void OnPasswordExpired(object sender, AuthenticationPasswordChangeEventArgs e)
        {
            PasswordExpired?.Invoke(this, e);
        }


        /// <summary>
        /// Connect to SSH
        /// </summary>
        /// <returns>Response with information</returns>
        public SSHResponsePacket Connect()
        {
            // _queueWorker is public and can be set to null from outside; this check reports that
            // case.
            if (_queueWorker == null)
                    return new SSHResponsePacket() { HasError = true, ErrorMessage = "Cannot initialize message queue" };

            SSHResponsePacket res = _client.Connect();
            
            if(res.HasError)
            {
                // On failure the flag is cleared without the thread ever starting, so a later
                // successful Connect can still start it.
                _queueWorker.StopTemporary();
                return res;
            }
            // A worker thread can start only once, so a second successful Connect on the same
            // service throws from Thread.Start.
            _queueWorker.Start();

            return res;
        }

        /// <summary>
        /// Disconnect from SSH
        /// </summary>
        /// <returns>Response</returns>
        public SSHResponsePacket Disconnect()
        {
            // With no client, only the worker is stopped, and the call still counts as a success.
            if (_client == null)
            {
                if (_queueWorker != null)
                    _queueWorker.Stop();
                return new SSHResponsePacket() { HasError = false, ErrorMessage = "Client already is null" };
            }

            SSHResponsePacket res = _client.Disconnect();
            
            if(!res.HasError && _queueWorker != null)
                _queueWorker.Stop();
            return res;
        }

        /// <summary>
        /// Runs on SSH.NET's thread. Null data is logged and not queued, but an empty array is
        /// queued.
        /// </summary>
        void OnDataReceived(object sender, Renci.SshNet.Common.ShellDataEventArgs e)
        {
            byte[] data = e.Data;
            if (data != null)
            {
                _queueWorker.AddData(data);
            }
            else
            {
                AscomLogger.Instance.Information($"Receive empty data");
            }
        }

        void OnException(object sender,Renci.SshNet.Common.ExceptionEventArgs e)
        {
            // Creating the wrapper also logs the error, because ExceptionEventArgs logs in its
            // constructor.
            ErrorReceive?.Invoke(this, new global::Ascom.EventArgs.ExceptionEventArgs(e.Exception.Message, e.Exception));
        }
    }
}
