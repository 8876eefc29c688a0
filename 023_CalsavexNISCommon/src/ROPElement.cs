/*
 * Draws a PolonROP device as one state picture taken from the ROP folder under the FireDetector
 * path, chosen by a fixed priority with the normal picture as the fallback.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ROPElement : AlarmableElement, IImages
    {
        public ROPElement()
            : base()
        {
            ImagePath = "FireDetector\\";
            ImageFolder = "ROP";
        }

        public ROPElement(PolonROP polonROP)
            : this()
        {
            // The device supplies the active states that RedrawAction tests.
            appObject = polonROP;
        }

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

        protected override void RedrawAction()
        {
            // Priority is alarm, techAlarm, bypass, damage, test; e.g. a device in test with
            // damage active shows damage, because the damage check comes first.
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
