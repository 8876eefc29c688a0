/*
 * Decodes a base64 string and writes the bytes to the given path, creating the directory first if
 * needed and overwriting any existing file. Returns false if a file-system error occurs.
 */
using System;
using System.IO;

namespace Quasaren.CalviMex.Modules.FileManager
{
    internal static class ImageFileManger
    {
        internal static bool Save(string filePath, string base64String)
        {
            // This decode sits outside the try, so malformed base64 throws to the caller instead
            // of returning false.
            byte[] imgBytes = Convert.FromBase64String(base64String);
            string dirPath = Path.GetDirectoryName(filePath);
            try
            {
                if (!Directory.Exists(dirPath))
                    Directory.CreateDirectory(dirPath);
                using (var fs =
                    new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    fs.Write(imgBytes, 0, imgBytes.Length);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
