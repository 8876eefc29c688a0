/*
 * Requests one part of a file by name, path and part number; the parameterless constructor sets
 * the file type to System, and the other constructor takes it as an argument.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class PartFileTransferReqest
    {
        public string fileName { get; set; }
        public string filePath { get; set; }
        public int filePart { get; set; }
        public FileType FType { get; set; }
        public PartFileTransferReqest() {
            FType = FileType.System;
        }
        public PartFileTransferReqest(FileType t)
        {
            FType = t;
        }
    }
}
