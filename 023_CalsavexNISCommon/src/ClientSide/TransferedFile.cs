/*
 * Holds a file's bytes in memory so they can be serialized and written out under the application's
 * base directory. A buffer method fills the bytes and FileLength from a file, a PNG encoder or a
 * memory stream. A save method then writes them through SaveAs or SaveAudioFileOnClient, and
 * numbered saves return a new id or -1 on failure. Image decodes the same bytes as a bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Utilities;

namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// Serializable covers the private buffer and length, so the bytes travel with the object.
    /// </summary>
    [Serializable]
    public class TransferedFile
    {
        private byte[] buffer;
        private long fileLength;

        public string FileName { get; set; }
        public long FileLength { get { return fileLength; } }

        public void BufferFromFile(string path)
        {
            using (FileStream fsSource = new FileStream(path,
                FileMode.Open, FileAccess.Read))
            {
                // The length is taken from the source file, and the whole file is then copied into
                // the buffer.
                fileLength = fsSource.Length;
                var memStream = new MemoryStream();
                fsSource.CopyTo(memStream);
                buffer = memStream.ToArray();
                memStream.Close();
            }
        }
        public void BufferFromImage(PngBitmapEncoder pngImage)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                pngImage.Save(memStream);
                fileLength = memStream.Length;
                buffer = memStream.ToArray();
            }
        }
        public void BufferFromMemoryStream(MemoryStream stream)
        {
            // The using disposes the caller's stream, so it must not be used afterwards. ToArray
            // copies all bytes whatever the stream position.
            using (stream)
            {
                fileLength = stream.Length;
                buffer = stream.ToArray();
            }
        }

        public long SaveFile()
        {
            // The file name is a fresh id from Kernel, so SaveAs's overwrite cannot replace an
            // earlier panel image. On failure -1 is returned and the id is discarded.
            var new_id = Kernel.GetNewId();
            var path = "Panels\\" + new_id.ToString() + ".png";
            if (SaveAs(path))
                return new_id;
            else
                return -1;
        }
        public long SaveAudioFile()
        {
            var new_id = Kernel.GetNewId();
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\"))
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Audio\\");
            // The extension comes from FileName, so an id of 42 and FileName "a.mp3" give
            // "Audio\42.mp3".
            var extension= Path.GetExtension(FileName);
            var path = "Audio\\" + new_id.ToString()+ extension;
            if (SaveAs(path))
                return new_id;
            else
                return -1;
        }
        public long SavePhotoFile()
        {
            // Returns 0 on success instead of an id, because the name is fixed and each save
            // overwrites Photo.jpg.
            var name = "Photo.jpg";
            if (SaveAs(name))
                return 0;
            else
                return -1;
        }
        public bool SaveAudioFileOnClient(string path)
        {
            try
            {
                if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\"))
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Audio\\");
                DirTools.TryCreateDirectory(Path.GetDirectoryName(path));
                // CreateNew throws when the file already exists, so the caller must delete an old
                // copy first. The exception is logged and false is returned.
                var stream = new FileStream(path, FileMode.CreateNew);
                stream.Write(buffer, 0, buffer.Count());
                stream.Close();
                return true;

            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Cannot save audio" + path + " on client ", ex);
            }
            return false;
        }
        public bool SaveAs(string path)
        {
            try
            {
                // Every segment before the last is treated as a folder under the base directory
                // and created if missing. "Audio\12.wav" creates only "Audio\". Any exception,
                // including a null buffer, gives false.
                var dir = path.Split('\\');
                var pathDir = AppDomain.CurrentDomain.BaseDirectory;
                for (int i = 0; i < dir.Count() - 1; i++)
                {
                    pathDir += dir[i] + "\\";
                    if (!Directory.Exists(pathDir))
                        Directory.CreateDirectory(pathDir);
                }
                // FileMode.Create replaces an existing file with the same path.
                var stream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + path, FileMode.Create);
                stream.Write(buffer, 0, buffer.Count());
                stream.Close();
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Tworzy plik z paczki danych typu FileData w folderze BackupLoad - przebieg i tworzenie foledrów tam gdzie trzeba :-)
        /// </summary>
        /// <returns>czy zadziałało czy nie</returns>
        public bool SaveBackup()
        {
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "BackupLoad\\"))
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "BackupLoad\\");
            var path = "BackupLoad\\" + FileName;
            // FileName is only accepted if the resolved path stays under BackupLoad; "..\x.txt"
            // resolves beside BackupLoad and is rejected with false.
            if (!IsInsideFolder(AppDomain.CurrentDomain.BaseDirectory + "BackupLoad\\", AppDomain.CurrentDomain.BaseDirectory + path))
                return false;
            return SaveAs(path);
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                var fullFolder = Path.GetFullPath(folder);
                var fullPath = Path.GetFullPath(path);
                // Both paths are made absolute first, so ".." segments are resolved before the
                // prefix comparison, which ignores case.
                return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Od buffera do bitmapy :P
        /// </summary>
        public Bitmap Image
        {
            get
            {
                // Returns null and logs when the bytes are not a decodable image.
                var mem = new MemoryStream(buffer);
                Bitmap image = null;
                try
                {
                    image = new Bitmap(mem);
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("TransfaredFile.Image", ex);
                }
                return image;
            }
        }
        public Proportions ProportionsOfImage
        {
            get
            {
                var img = Image;
                return new Proportions(img.Width, img.Height);
            }
        }
    }
}
