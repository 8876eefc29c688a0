/*
 * Shows a command output as a single fixed image: the constructors set the image folder,
 * InitImages registers two image keys, and RedrawAction always shows the "off" image without
 * checking any state.
 */
using System;
using System.Xml.Serialization;
using Translation;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CommandOutputElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            SetImageSourceAsync(ObtainImage("off"));
        }

        public CommandOutputElement()
        {
            ImagePath = "Output\\";
            ImageFolder = "Default";
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("off");
        }

        public CommandOutputElement(SystemElem output) : this()
        {
            appObject = output;
        }
    }
}
