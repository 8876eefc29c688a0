/*
 * Event argument types raised by the service. ExceptionEventArgs carries an error text and an
 * exception and logs the error when it is created; MessageEventArgs carries one decoded message.
 */
using Ascom.Logger;
using Renci.SshNet.Common;
using System;

namespace Ascom.EventArgs
{
    /// <summary>
    /// Class is AscomService EventArgs
    /// Used like event to handling exceptions
    /// </summary>
    public class ExceptionEventArgs : System.EventArgs
    {

        private readonly string _exception;
        private System.Exception exceptionError;

        public string DisconnectResult { get; private set; }
        public System.Exception ErrorException
        {
            get { return exceptionError; }
        }


        /// <summary>
        /// DisconnectResult is the SSH disconnect reason for an SshConnectionException, an empty
        /// string for any other exception, and null when no exception is given. The log line adds
        /// the reason only when it is non-empty.
        /// </summary>
        public ExceptionEventArgs(string exception, System.Exception ex = null)
        {
            _exception = exception;

            if (ex != null)
            {

                exceptionError = ex;
                if (ex is SshConnectionException sshException)
                {
                    DisconnectResult = sshException.DisconnectReason.ToString();
                }
                else
                {
                    DisconnectResult = "";
                }
            }

            AscomLogger.Instance.Error($"AscomService OnException {(!String.IsNullOrEmpty(DisconnectResult) ? DisconnectResult : "")}", ErrorException);
        }


        /// <summary>
        /// Returns the text passed to the constructor, not the exception object.
        /// </summary>
        public string Exception
        {
            get { return _exception; }
        }
    }

    /// <summary>
    /// Custom Ascom Message event
    /// </summary>
    public class MessageEventArgs : System.EventArgs
    {
        private readonly Communication.ISSHMessage _message;

        public MessageEventArgs(Communication.ISSHMessage xmlString)
        {
            _message = xmlString;
        }

        public Communication.ISSHMessage Message
        {
            get { return _message; }
        }

    }
}
