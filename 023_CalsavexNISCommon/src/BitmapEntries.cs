using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using DorsaTor.CachedBitmapImages;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Storage and management of the images-files
    /// </summary>
    internal class BitmapEntries
    {
        private string fullPath;
        private Dictionary<string, ImageBitmapEntry> entries;
        private BitmapImage noImage;

        /// <summary>
        /// Initial function
        /// </summary>
        /// <param name="fullPath">Folder path with image files</param>
        internal BitmapEntries(string fullPath)
        {
            // Duplicate keys make Add throw, so each key may be registered only once.
            entries = new Dictionary<string, ImageBitmapEntry>();
            this.fullPath = fullPath;
            // Fallback returned for keys that were never registered.
            noImage = CachedBitmapImages.FromUri("NisCommon", "none");
        }

        /// <summary>
        /// Returns the image asociated with the given key
        /// </summary>
        /// <param name="key">Key of the image</param>
        /// <returns>File Image</returns>
        internal BitmapImage ObtainImage(string key)
        {
            if (entries.ContainsKey(key))
            {
                return entries[key].Image;
            }

            return noImage;
        }

        /// <summary>
        /// Adds a new image file into the system
        /// </summary>
        /// <param name="key">Key to asociate the file</param>
        internal void Add(string key)
        {
            // The file name defaults to key + ".png", for example "on" becomes "on.png".
            Add(key, String.Format("{0}.png", key));
        }

        /// <summary>
        /// Adds a new image file into the system
        /// </summary>
        /// <param name="key">Key to asociate the file</param>
        /// <param name="filename">File ful name</param>
        internal void Add(string key, string filename)
        {
            entries.Add(key, new ImageBitmapEntry(filename, fullPath));
        }

        /// <summary>
        /// Flag that indicates whether all files were loaded correctly
        /// </summary>
        internal bool AllLoaded
        {
            get
            {
                // True for an empty set as well, since All holds on no entries.
                return entries.All(x => x.Value.IsFileExists);
            }
        }

        /// <summary>
        /// Hashtable that contains the location of all the files
        /// </summary>
        internal Hashtable ImagesNames
        {
            get
            {
                // A new table is built on each read; duplicate keys cannot occur because the
                // dictionary keys are unique.
                Hashtable table = new Hashtable();
                foreach (var entry in entries)
                {
                    table.Add(entry.Key, entry.Value.FileName);
                }

                return table;
            }
        }
    }
}
