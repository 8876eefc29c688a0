/*
 * Adapts the remote file interface to the ClientSide singleton. The synchronous download and
 * upload pass straight through and return its success flag, while both asynchronous versions throw
 * NotSupportedException.
 */
using System;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Helpers;
using System.Threading.Tasks;

namespace Client.Core.Providers
{
    internal class RemoteFileProvider : IRemoteFileProvider
    {
        public bool TryDownloadFile(string localPath, string remotePath, out DateTime writeTime)
        {
            // writeTime is filled in by ClientSide's download. PhotoProvider compares this value
            // with the person's photo time to decide whether the local copy is current.
            return ClientSide.Instance.DownloadFile(localPath, remotePath, out writeTime);
        }

        public Task<bool> TryDownloadFileAsync(string localPath, string remotePath, out DateTime writeTime)
        {
            throw new NotSupportedException();
        }

        public bool TryUploadFile(string localPath, string remotePath, DateTime writeTime)
        {
            return ClientSide.Instance.UploadFile(localPath, remotePath, writeTime);
        }

        public Task<bool> TryUploadFileAsync(string localPath, string remotePath, DateTime writeTime)
        {
            throw new NotSupportedException();
        }
    }
}
