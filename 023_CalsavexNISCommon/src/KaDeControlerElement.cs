/*
 * Shows a KaDe controller as one fixed image. The constructors set the image folder, and either
 * controller type can be attached. RedrawAction always asks for "normal" and checks no state.
 */
using System;
using System.Xml.Serialization;
using Translation;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeControlerElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            SetImageSourceAsync(ObtainImage("normal"));
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
        }

        public KaDeControlerElement()
        {
            ImagePath = "KaDeControler\\";
            ImageFolder = "Default";
        }
        /// <summary>
        /// Accepts either a KaDeControlerBase or a KaDeControllerConverterTCPIP. Both chain to
        /// this() so the image path is set first.
        /// </summary>
        public KaDeControlerElement(KaDeControlerBase controler) : this()
        {
            appObject = controler;
        }
        public KaDeControlerElement(KaDeControllerConverterTCPIP controller) : this()
        {
            appObject = controller;
        }
    }
}
