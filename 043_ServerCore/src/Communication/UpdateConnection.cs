using System;
using System.Net.Sockets;

using Utilities;
using Utilities.Communication;

namespace Server.Core.Communication
{
    /// <summary>
    /// A station on the update port (Kernel.UpdatingPort), the server side of UpdaterConnection:
    /// with no login and no encryption, each request gets its answer (HandlingMessages.AnswerUpdate)
    /// until the station closes the connection or asks something else.
    /// </summary>
    internal class UpdateConnection : ConnectionBase
    {
        internal void Serve(TcpClient tcp)
        {
            try
            {
                InitStream(new TcpStream(tcp));
                // The station may ask its operator before it downloads: no read timeout here.
                tcp.ReceiveTimeout = 0;
                Message request;
                while ((request = ReadMessageUnecrypted()) != null)
                {
                    Message answer = HandlingMessages.AnswerUpdate(request);
                    if (answer == null || !SendMessageUnencrypted(answer))
                        break;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("UpdateConnection.Serve", ex);
            }
            finally
            {
                tcp.Close();
            }
        }

        protected override void Disconnect()
        {
        }

        protected override IHandleMessage ObtainMessagesHandling()
        {
            return null;
        }
    }
}
