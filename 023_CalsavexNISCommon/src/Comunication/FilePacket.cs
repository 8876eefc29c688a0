/*
 * Pairs a TransferedFile with a file path string; both start as null.
 */
using Calsavex.NIS.Common.ClientSide;
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class FilePacket
    {
        public TransferedFile File { get; set; }
        public string FilePath { get; set; }

        public FilePacket()
        {
        }
    }
}
