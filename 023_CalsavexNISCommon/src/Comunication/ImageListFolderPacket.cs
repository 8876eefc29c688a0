/*
 * Names an image folder and whether it exists in the default folder; the parameterless constructor
 * sets an empty name and false, and the other constructor defaults the flag to false.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class ImageListFolderPacket
    {
        public bool ExistOnDefaultFolder { get; set; }
        public string ImageFolderName { get; set; }
        public ImageListFolderPacket()
        {
            ImageFolderName = "";
            ExistOnDefaultFolder = false;
        }
        public ImageListFolderPacket(string img, bool exists = false)
        {
            this.ImageFolderName = img;
            this.ExistOnDefaultFolder = exists;
        }
    }
}
