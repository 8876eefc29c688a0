/*
 * Requests a file by a path relative to the application directory; CreateResponse resolves that
 * path and builds a FileDownloadResponse, which reads the file.
 */
using System;
using System.IO;

namespace Calsavex.NIS.Common.Comunication
{ 
    [Serializable]
    public class FileDownloadRequest : FileRequestBase
    {
        public FileDownloadRequest(string filePath) : base(filePath)
        {
        }

        public override FileResponseBase CreateResponse()
        {
            return new FileDownloadResponse(ResolveInBaseDirectory(FilePath));
        }

        private static string ResolveInBaseDirectory(string relativePath)
        {
            string baseDirectory = Path.GetFullPath(System.AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }
            // Path.Combine returns relativePath unchanged when it is rooted, and GetFullPath
            // collapses "..", so "..\\x.txt" resolves to the parent of the base directory.
            string fullPath = Path.GetFullPath(Path.Combine(baseDirectory, relativePath));
            // Because a separator was appended above, this prefix test rejects a sibling folder
            // such as "App2" when the base is "App".
            if (!fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested path is outside the application directory.");
            }
            return fullPath;
        }
    }
}
