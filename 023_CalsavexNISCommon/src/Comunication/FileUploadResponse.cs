/*
 * Writes the received bytes when constructed: it creates the folder, replaces any existing file
 * and applies the write time unless it is default.
 */
using System;
using System.IO;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class FileUploadResponse : FileResponseBase
    {
        public FileUploadResponse(string path, byte[] data, DateTime writeTime)
        {
            var directory = Path.GetDirectoryName(path) + "\\";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            using (FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(data, 0, data.Length);
            }
            if (writeTime != default(DateTime))
            {
                File.SetLastWriteTimeUtc(path, writeTime);
            }
            // Succeeded is set only after every step has run; an IO exception leaves the
            // constructor instead.
            Succeeded = true;
        }
    }
}
