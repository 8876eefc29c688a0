/*
 * Holds a named image with its file name and bitmap. It supplies a cached placeholder when no
 * bitmap is set, and compares items field by field.
 */
using System;
using System.Windows.Media.Imaging;
using DorsaTor.CachedBitmapImages;

namespace Calsavex.NIS.Client
{
    public class ImageItem : IComparable
    {
        public ImageItem()
        {
            Replace = false;
        }

        public bool Replace { get; set; }

        public String Name
        {
            get { return name; }
        }
        private String name;
        public String Filename { get; set; }

        public BitmapImage Bitmap
        {
            get { return bitmap; }
            set { bitmap = value; }
        }
        private BitmapImage bitmap;

        public ImageItem(string name, string file, BitmapImage bitmap)
        {
            this.name = name;
            Filename = file;
            this.bitmap = bitmap;
        }

        public BitmapImage GetBitmap
        {
            get
            {
                if (bitmap != null)
                    return bitmap;

                // With no bitmap, returns the image CachedBitmapImages gives for "Client" and
                // "none", so callers get a placeholder instead of null.
                return CachedBitmapImages.FromUri("Client", "none");
            }
        }

        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                ImageItem item = obj as ImageItem;

                if (item != null)
                {
                    // Gives 1 when the name, file name or bitmap reference differs, and 0
                    // otherwise. A null or non-ImageItem argument also gives 0, so the result
                    // marks a difference and not an order.
                    if (Name != item.Name || Filename != item.Filename ||
                        Bitmap != item.Bitmap)
                        return 1;
                }
            }
            return 0;
        }
    }

}
