/*
 * Displays a Polon ACR4001 device as an alarmable image element, with its pictures taken from
 * FireACR\Default. Its redraw uses a five-step state priority that ends in the normal image.
 */
using System;


using DorsaTor.Essential;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireACRElement : AlarmableElement, IImages
    {
        public FireACRElement()
        {
            ImagePath = @"FireACR\";
            ImageFolder = "Default";
        }

        public FireACRElement(PolonACR4001 polonACR4001)
            : this()
        {
            appObject = polonACR4001;
        }

        /// <summary>
        /// Registers the image keys for the states that RedrawAction selects, plus noCom.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("test");
            bitmapEntries.Add("techAlarm");
            bitmapEntries.Add("normal");
        }

        /// <summary>
        /// Priority runs alarm, techAlarm, bypass, damage, test, then normal. For example, an
        /// element in both technical alarm and test shows the techAlarm image.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.techAlarm))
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
            else if (HasActive(State.test))
            {
                 SetImageSourceAsync(ObtainImage("test"));
            }
            else
            {
                 SetImageSourceAsync(NormalImage);
            }
        }
    }
}
