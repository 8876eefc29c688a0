/*
 * Shows a panel picture chosen by BitmapId. The picture is read from the Panels folder, or fetched
 * from the server when absent. The decoded image is cached in a field, and Redraw pushes it onto a
 * WPF Image on the UI thread. Setting BitmapId, loading and leaving edit mode all reload the
 * picture.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using DorsaTor.CachedBitmapImages;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PictureElement : VisualElement
    {
        /// <summary>
        /// Every assignment reloads the file and redraws straight away.
        /// </summary>
        [UserPropertyDescription("Picture")]
        public long BitmapId
        {
            get
            {
                return bitmapId;
            }
            set
            {
                bitmapId = value;
                ReloadBitmap();
            }
        }

        private long bitmapId;

        /// <summary>
        /// Not serialized. LoadBitmap rebuilds it, and it keeps its previous value if no file can
        /// be found.
        /// </summary>
        [NonSerialized]
        private BitmapImage image;

        public PictureElement()
        {
        }

        [XmlIgnore]
        public Image MyImage
        {
            get
            {
                return WPFElement as Image;
            }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            WPFElement = new Image();
            base.Init(initParameters);
        }

        public override void OnLoad()
        {
            ReloadBitmap();
        }

        internal override void DetachEdit()
        {
            base.DetachEdit();
            // Reloading after edit decodes the picture again at the current Width and Height.
            ReloadBitmap();
        }
        private void ReloadBitmap()
        {
            LoadBitmap();
            Redraw();
        }


        private void LoadBitmap()
        {
            // Negative ids load nothing.
            if (BitmapId >= 0)
            {
                // Example: BitmapId 42 reads "Panels\\42.png" under the base directory.
                string path = AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + BitmapId.ToString() + ".png";
                if (File.Exists(path))
                {
                    // The decode size comes from the element's Width and Height with the client's
                    // render factor cut to an int.
                    DecodeSize ds = new DecodeSize(Width, Height, (int)ClientSide.ClientSide.Instance.RenderFactor);
                    image = CachedBitmapImages.FromFile(path, ds);
                }
                else
                {
                    if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Panels\\"))
                    {
                        Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Panels\\");
                    }

                    // The method loads again only when the server fetch reports success. Otherwise
                    // the image stays as it was.
                    if (Panel.TryToGetFileFromServer("Panels\\" + BitmapId.ToString() + ".png"))
                    {
                        LoadBitmap();
                    }
                }
            }
        }
        protected override void SetDefaultScale()
        {
            originalScaleY = 200 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1;
        }
        /// <summary>
        /// Unlike ImageDeviceElement, this uses the synchronous Invoke, so a background caller
        /// waits until the UI thread has set the source.
        /// </summary>
        private void SetImageSourceAsync(BitmapImage img)
        {
            if (MyImage != null)
            {
                if (MyImage.Dispatcher.CheckAccess())
                {
                    MyImage.Source = img;
                }
                else
                {
                    MyImage.Dispatcher.Invoke(DispatcherPriority.Normal, new DelSetImageSourceAsync(SetImageSourceAsync), img);
                }
            }
        }

        private delegate void DelSetImageSourceAsync(BitmapImage image);

        /// <summary>
        /// Shows only the cached image, which may be null.
        /// </summary>
        public override void Redraw()
        {
            SetImageSourceAsync(image);
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", TranslatedTypeName, SequenceNumber);
        }

    }
}
