using System.IO;
using System.Windows.Media.Imaging;
using DorsaTor.CachedBitmapImages;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Image data
    /// </summary>
    internal class ImageBitmapEntry
    {
        private BitmapImage image;
        private string fileName; 
        private bool fileExists; 

        /// <summary>
        /// Initial function
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="fullPath">Full path</param>
        internal ImageBitmapEntry(string fileName, string fullPath)
        {
            this.fileName = fileName;
            // Plain concatenation, so fullPath must end with a directory separator.
            var file = fullPath + fileName;
            if (File.Exists(file))
            {
                // A missing file falls back to the "none" image and leaves fileExists false, which
                // BitmapEntries.AllLoaded reports.
                image = CachedBitmapImages.FromFile(file);
                fileExists = true;
            }
            else
            {
                image = CachedBitmapImages.FromUri("NisCommon", "none");
            }
        }

        /// <summary>
        /// Image
        /// </summary>
        internal BitmapImage Image
        {
            get
            {
                return image;
            }
        }

        /// <summary>
        /// Image name
        /// </summary>
        internal string FileName
        {
            get
            {
                return fileName;
            }
        }

        /// <summary>
        /// Flag that indicates wether a file exists
        /// </summary>
        internal bool IsFileExists
        {
            get
            {
                return fileExists;
            }
        }
    }
}
