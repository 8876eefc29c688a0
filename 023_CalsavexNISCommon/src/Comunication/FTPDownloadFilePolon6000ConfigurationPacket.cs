/*
 * Adds a central id to the FTP download packet, which already carries the download path and the
 * error state.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class FTPDownloadFilePolon6000ConfigurationPacket : FTPDownloadFilePacket
    {
        public long CentralId { get; set; }

        public FTPDownloadFilePolon6000ConfigurationPacket()
        {
        }
    }
}
