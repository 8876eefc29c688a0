using System;

namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// One piece of a file sent in parts; status marks whether it is the start, middle or end
    /// piece.
    /// </summary>
    [Serializable]
    public class PartFileTransfer
    {
        public byte[] buffer { get; set; }// data

        public long length { get; set; } //max size

        public string fileName { get; set; }

        public string filePath { get; set; } //relative path

        public int filePart { get; set; } //file part transfered

        public FileTransferStatus status { get; set; } // satus : start , middle, end

        public FileType FType { get; set; }
        public PartFileTransfer() { }
    }
}
