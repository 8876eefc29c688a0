/*
 * Reads a whole file into memory with its UTC last write time when constructed; Save writes those
 * bytes to another path, creates the folder if needed and restores the timestamp.
 */
using System;
using System.IO;

namespace Calsavex.NIS.Common.Comunication
{ 
    [Serializable]
    public class FileDownloadResponse : FileResponseBase
    {
        public FileDownloadResponse(string filePath)
        {
            // When the file is missing, Data stays null, WriteTime stays default and Succeeded
            // stays false, and no exception is thrown.
            if (File.Exists(filePath))
            {
                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Data = new byte[fs.Length];
                    fs.Read(Data, 0, Data.Length);
                }
                WriteTime = File.GetLastWriteTimeUtc(filePath);
                Succeeded = true;
            }
        }

        public byte[] Data { get; private set; }
        public DateTime WriteTime { get; private set; }

        public void Save(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath) + "\\";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (FileStream fs = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(Data, 0, Data.Length);
            }
            // A default WriteTime means no time was captured, so the new file keeps the time of
            // this write.
            if (WriteTime != default(DateTime))
            {
                File.SetLastWriteTimeUtc(filePath, WriteTime);
            }
        }
    }
}
