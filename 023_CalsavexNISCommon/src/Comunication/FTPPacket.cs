/*
 * Defines FTP result packets: a base with an error flag and message, one subclass that adds a text
 * result and one that adds the path of a downloaded file.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class FTPPacket
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }

        public FTPPacket()
        {
        }
    }

    [Serializable]
    public class FTPInfoPacket : FTPPacket
    {
        public string Text { get; set; }

        public FTPInfoPacket()
        {
        }
    }

    [Serializable]
    public class FTPDownloadFilePacket : FTPPacket
    {
        public string DownloadFilePath { get; set; }

        public FTPDownloadFilePacket()
        {
        }
    }
}
