/*
 * Shows a fire detector as one image picked from its state. The keys registered in InitImages are
 * looked up in the FireDetector folder. RedrawAction picks the first state that matches in a fixed
 * order of priority.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireDetectorElement : AlarmableElement, IImages
    {
        public FireDetectorElement()
        {
            // ImagePath goes first because setting ImageFolder loads the bitmaps from the path
            // that combines both values.
            ImagePath = "FireDetector\\";
            ImageFolder = "Default";
        }

        public FireDetectorElement(FireDetector fireDetector)
            : this()
        {
            appObject = fireDetector;
        }

        protected override void InitImages()
        {
            // Every key Redraw or RedrawAction may request has to be registered here. ObtainImage
            // reads only from bitmapEntries.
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
            // The order is alarm, techAlarm, bypass, damage, test, then normal. For example, a
            // detector with both bypass and damage active shows the bypass image.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.techAlarm))
            {
                SetImageSourceAsync(ObtainImage("techAlarm"));
                return;
            }
            else if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
                return;
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
                return;
            }
            else if (HasActive(State.test))
            {
                SetImageSourceAsync(ObtainImage("test"));
                return;
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
