/*
 * Shows a fire output as an image that follows its active states. The constructors set the image
 * folder and attach the output, and InitImages registers the image keys, including "off", which
 * RedrawAction shows when no checked state is active.
 */
using System;
using System.Xml.Serialization;
using Translation;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireOutputElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// The first active state in this order wins: techAlarm, bypass, damage, damageUnmask, on,
        /// test. With none active it shows "off". A technical alarm therefore hides a simultaneous
        /// "on" state.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.techAlarm))
            {
                SetImageSourceAsync(ObtainImage("techAlarm"));
            }
            else if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.damageUnmask))
            {
                SetImageSourceAsync(ObtainImage("damageUnmask"));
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
            bitmapEntries.Add("damageUnmask");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("test");
            bitmapEntries.Add("techAlarm");
            bitmapEntries.Add("on");
            bitmapEntries.Add("off");
        }
        public FireOutputElement()
        {
            ImagePath = "FireOutput\\";
            ImageFolder = "Default";
        }
        public FireOutputElement(PolonOutput polonOutput) : this()
        {
            appObject = polonOutput;
        }
    }
}
