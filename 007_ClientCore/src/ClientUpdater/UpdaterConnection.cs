/*
 * Connects over TCP to a server's updating port and exchanges unencrypted request and reply
 * messages with it, both to list the update files in a server folder and to download one file part
 * by part into a local path. The constructor connects and initializes the stream, so a new
 * instance is ready for either call. DownloadFile closes the stream when it returns, and also when
 * writing a part fails.
 */
using Calsavex.NIS.Common.Comunication;
using System;
using System.Collections.Generic;
using System.Net;
using Utilities.Communication;

namespace Client.Core.ClientUpdater
{
    internal class UpdaterConnection : ConnectionBase
    {
        internal UpdaterConnection(IPAddress serverIp) : base()
        {
            var client = new TcpClientWithAttempts(serverIp.ToString(), (int)Calsavex.NIS.Common.Kernel.UpdatingPort, 1);

            var stream = new TcpStream(client.Connect());
            InitStream(stream);
        }

        internal List<string> ObtainUpdateFilesNames(string myfolderonserver)
        {
            Message message = new Message(MessageType.ObtainFile, myfolderonserver);
            Message messageReceived = SendAndReadUnecrypted(message);
            if (messageReceived != null)
            {
                // A reply whose value is not a string list yields null here, while no reply at all
                // yields an empty list.
                return messageReceived.Value as List<string>;
            }
            return new List<string>();
        }

        internal void DownloadFile(string folderOnServer, string fileName, string temporaryFullPath)
        {
            PartFileTransferReqest transferReqest = new PartFileTransferReqest();
            transferReqest.fileName = fileName;
            transferReqest.filePath = folderOnServer;
            Message message = new Message(MessageType.PartFileTransfer, transferReqest);
            Message messageReceived = SendAndReadUnecrypted(message);
            bool completed = false;

            // Each reply carries one part and each new request raises filePart by one, so a file
            // sent as three parts takes three requests, the third answered with Last.
            while (messageReceived != null)
            {
                PartFileTransfer transfer = messageReceived.Value as PartFileTransfer;
                // Any other status ends the loop with completed still false, which leads to the
                // IOException below.
                if (transfer.status != FileTransferStatus.Ok && transfer.status != FileTransferStatus.Last)
                {
                    break;
                }
                try
                {
                    // Bytes are appended, so anything already at the temporary path stays in front
                    // of the downloaded data.
                    Calsavex.NIS.Common.Tools.AppendAllBytes(temporaryFullPath, transfer.buffer);
                }
                catch (Exception exc)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("UpdaterConnection.DownloadFile AppendAllBytes", exc);
                    CloseTcpStream();
                    throw;
                }
                if (transfer.status == FileTransferStatus.Last)
                {
                    completed = true;
                    break;
                }
                transferReqest.filePart++;
                message = new Message(MessageType.PartFileTransfer, transferReqest);
                messageReceived = SendAndReadUnecrypted(message);
            }
            CloseTcpStream();
            // A missing reply or a failure status both arrive here without the Last part.
            if (!completed)
                throw new System.IO.IOException("Update download of " + fileName + " ended before its last part");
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
