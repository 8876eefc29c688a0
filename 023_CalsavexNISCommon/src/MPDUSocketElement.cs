/*
 * Shows an MPDU socket as an image from the MPDUSocket folder. RedrawAction always requests the
 * connected image, and the second constructor attaches a CommonSystem object.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class MPDUSocketElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            SetImageSourceAsync(ObtainImage("connected"));
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("connected");
        }

        public MPDUSocketElement() : base()
        {
            ImagePath = @"MPDUSocket\";
            ImageFolder = "Default";
        }

        public MPDUSocketElement(CommonSystem central)
            : this()
        {
            appObject = central;
        }
    }
}
