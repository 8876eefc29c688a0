/*
 * Shows a fire TSR device with two pictures: "damage" while the damage state is active, and
 * "normal" in every other case. The constructors set the image folder and attach the device.
 */
using System;
using System.Xml.Serialization;
using Translation;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireTSRElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// Only the damage state is checked, so other active states still show "normal".
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
        }

        public FireTSRElement()
        {
            ImagePath = "FireTSR\\";
            ImageFolder = "Default";
        }

        public FireTSRElement(PolonTSR polonTSR) : this()
        {
            appObject = polonTSR;
        }
    }
}
