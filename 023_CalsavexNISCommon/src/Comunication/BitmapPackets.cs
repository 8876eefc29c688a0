/*
 * Describes a batch of image files to move between image folders: each item pairs a TransferedFile
 * with its image path file name, and the device packet holds the items under a root path with an
 * old folder and an optional new folder.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.IO;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class BitmapTransferedFileItem
    {
        public TransferedFile File { get; set; }
        public string ImagePathFileName { get; set; }
        public BitmapTransferedFileItem() { }
        public BitmapTransferedFileItem(TransferedFile f, string fileName)
        {
            File = f;
            ImagePathFileName = fileName;
        }

    }
    [Serializable]
    public class BitmapDevicePacket
    {
        public List<BitmapTransferedFileItem> Files { get; set; }
        public string ImagePathRoot { get; private set; }
        public string OldFolder { get; private set; }
        public string NewFolder { get; private set; }
        /// <summary>
        /// newfolder defaults to an empty string, not null.
        /// </summary>
        public BitmapDevicePacket(string imagepath, string old, string newfolder = "")
        {
            OldFolder = old;
            ImagePathRoot = imagepath;
            NewFolder = newfolder;
            // Files is always null at this point in a new object, so every packet starts with an
            // empty list that callers then fill.
            if (Files == null)
            {
                Files = new List<BitmapTransferedFileItem>();
            }
        }
    }
}
