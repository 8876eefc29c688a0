/*
 * Displays a Polon ADC4001 device as an alarmable image element, with its pictures taken from
 * FireADC\Default. Its redraw chooses one image by a fixed state priority.
 */
using System;


using DorsaTor.Essential;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireADCElement : AlarmableElement, IImages
    {
        public FireADCElement()
        {
            ImagePath = @"FireADC\";
            ImageFolder = "Default";
        }

        public FireADCElement(PolonADC4001 polonADC4001)
            : this()
        {
            appObject = polonADC4001;
        }

        /// <summary>
        /// Registers the image keys for the states used in RedrawAction, plus noCom.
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
        /// Priority runs alarm, techAlarm, bypass, damage, test, then normal. A bypassed element
        /// that is also damaged therefore shows the bypass image.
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
