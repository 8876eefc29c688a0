/*
 * Shows a signalling device of several Polon models as one image type. The overloaded constructors
 * each chain to the parameterless one, which sets the image folder, and then attach the given
 * device. RedrawAction shows "bypass", "damage", "on" or "test" by priority, and "off" otherwise.
 */
using System;
using System.Xml.Serialization;
using Translation;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireSignallingElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// The first active state in this order wins: bypass, damage, on, test. A bypassed device
        /// that is also on shows "bypass". With none active it shows "off".
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
            }
            else if (HasActive(State.test))
            {
                SetImageSourceAsync(ObtainImage("test"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("off"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("test");
            bitmapEntries.Add("on");
            bitmapEntries.Add("off");
        }

        public FireSignallingElement()
        {
            ImagePath = "FireSignalling\\";
            ImageFolder = "Default";
        }
        /// <summary>
        /// Each model-specific constructor runs this() first, so ImagePath and ImageFolder are set
        /// before the device is stored in appObject.
        /// </summary>
        public FireSignallingElement(PolonSAL4001 polonSAL4001Element) : this()
        {
            appObject = polonSAL4001Element;
        }

        public FireSignallingElement(PolonSAW6006_4000 polonSAW6006_4000Element) : this()
        {
            appObject = polonSAW6006_4000Element;
        }

        public FireSignallingElement(PolonSAW6001_4000 polonSAW6001_4000Element) : this()
        {
            appObject = polonSAW6001_4000Element;
        }

        public FireSignallingElement(PolonSAB6006_4000 polonSAW6006_4000Element) : this()
        {
            appObject = polonSAW6006_4000Element;
        }

        public FireSignallingElement(PolonSAB6001_4000 polonSAW6001_4000Element) : this()
        {
            appObject = polonSAW6001_4000Element;
        }

        public FireSignallingElement(PolonSAB3001_4000 polonSAB3001_4000Element) : this()
        {
            appObject = polonSAB3001_4000Element;
        }

        public FireSignallingElement(PolonSAB3006_4000 polonSAB3006_4000Element) : this()
        {
            appObject = polonSAB3006_4000Element;
        }

        public FireSignallingElement(PolonSAW3001_4000 polonSAW3001_4000Element) : this()
        {
            appObject = polonSAW3001_4000Element;
        }
        public FireSignallingElement(PolonSAW3006_4000 polonSAW3006_4000Element) : this()
        {
            appObject = polonSAW3006_4000Element;
        }
    }
}
