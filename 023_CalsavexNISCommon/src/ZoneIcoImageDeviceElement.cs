/*
 * Zone icon that shows the alarm image while its object has the alarm state active, and the off
 * image otherwise. The constructor sets ImagePath to ZoneIco and ImageFolder to Default.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ZoneIcoImageDeviceElement : ImageDeviceElement
    {
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(ObtainImage("alarm"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("off"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("off");
        }


        public ZoneIcoImageDeviceElement()
        {
            ImagePath = "ZoneIco\\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Each typed constructor first runs the parameterless one to set the image path and
        /// folder, then binds the given zone as appObject.
        /// </summary>
        public ZoneIcoImageDeviceElement(PolonZone zone)
            : this()
        {
            appObject = zone;
        }

        public ZoneIcoImageDeviceElement(ListecZone zone)
            : this()
        {
            appObject = zone;
        }

        public ZoneIcoImageDeviceElement(CDGZone zone)
            : this()
        {
            appObject = zone;
        }
    }
}
