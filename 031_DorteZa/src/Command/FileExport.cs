/*
 * Data shapes for downloading an exported file in chunks and for deleting one. A download request
 * carries a file name, a byte offset and a chunk size, and the response returns the bytes read at
 * that offset. A remove response reports Success, which defaults to false.
 */
using Quasaren.Common.Static;
using System;

namespace DorteZa.Command
{
    [Serializable]
    public class ExportDataDownload
    {
        public string FileName { get; set; }
        public long Offset { get; set; } = 0;
    }

    [Serializable]
    public class ExportDataDownloadRequest : ExportDataDownload
    {
        public int Size { get; set; }
    }

    [Serializable]
    public class ExportDataDownloadResponse : ExportDataDownload
    {
        public byte[] Data;
    }

    [Serializable]
    public class ExportDataRemove
    {
        public string Folder { get; set; }
        public string FileName { get; set; }
    }

    [Serializable]
    public class ExportDataRemoveRequest : ExportDataRemove
    {
        public ExportDataRemoveRequest(string filename, string folder = null)
        {
            FileName = filename;
            Folder = folder;
        }
    }

    [Serializable]
    public class ExportDataRemoveResponse : ExportDataRemove
    {
        public bool Success { get; set; } = false;
    }
    
}
