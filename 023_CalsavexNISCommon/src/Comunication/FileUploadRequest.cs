/*
 * Carries a local file's bytes and an optional write time to a path relative to the application
 * directory; CreateResponse resolves that path and passes both to FileUploadResponse, which writes
 * the file.
 */
using System;
using System.IO;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class FileUploadRequest : FileRequestBase
    {
        /// <summary>
        /// Without a write time, WriteTime stays default and the written file keeps the time of the
        /// write.
        /// </summary>
        public FileUploadRequest(string localPath, string remotePath) : base(remotePath)
        {
            Initialize(localPath);
        }

        public FileUploadRequest(string localPath, string remotePath, DateTime writeTime) : base(remotePath)
        {
            WriteTime = writeTime;
            Initialize(localPath);
        }

        public DateTime WriteTime { get; private set; }
        public byte[] Data { get; private set; }

        void Initialize(string localPath)
        {
            // The file is read when the request is built, so the request holds its full contents;
            // if the local file is missing, File.Open throws and no request is created.
            using (FileStream fs = File.Open(localPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Data = new byte[fs.Length];
                fs.Read(Data, 0, Data.Length);
            }
        }

        public override FileResponseBase CreateResponse()
        {
            return new FileUploadResponse(ResolveInBaseDirectory(FilePath), Data, WriteTime);
        }

        private static string ResolveInBaseDirectory(string relativePath)
        {
            string baseDirectory = Path.GetFullPath(System.AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }
            // This uses the same check as the download request: a rooted path or ".." that leaves
            // the base directory throws UnauthorizedAccessException before anything is written.
            string fullPath = Path.GetFullPath(Path.Combine(baseDirectory, relativePath));
            if (!fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested path is outside the application directory.");
            }
            return fullPath;
        }

    }
}
