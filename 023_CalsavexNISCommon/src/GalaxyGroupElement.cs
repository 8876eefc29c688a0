/*
 * Shows a Galaxy group as an image that follows its active states. The constructors set the image
 * folder and attach the group, and InitImages registers the image keys. NormalImage is the
 * "unarmed" image, so a group with no checked state active is drawn as unarmed.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using Translation;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyGroupElement : AlarmableElement, IImages
    {
        public GalaxyGroupElement()
        {
            ImagePath = "GalaxyGroup\\";
            ImageFolder = "Default";
        }
        public GalaxyGroupElement(GalaxyGroup partition) : this()
        {
            appObject = partition;
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("unarmed");
            bitmapEntries.Add("open");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("resistance");
            bitmapEntries.Add("masked");
        }
        /// <summary>
        /// The idle picture is "unarmed", so a group shows as armed only while the armed state is
        /// active.
        /// </summary>
        protected override BitmapImage NormalImage => ObtainImage("unarmed");

        /// <summary>
        /// The first active state in this order wins: alarm, sabotage, damage, masked, resistance,
        /// open, armed. An armed group with an open input shows "open". AlarmImage is not
        /// overridden here and comes from the base class.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.masked))
            {
                SetImageSourceAsync(ObtainImage("masked"));
            }
            else if (HasActive(State.resistance))
            {
                SetImageSourceAsync(ObtainImage("resistance"));
            }
            else if (HasActive(State.open))
            {
                SetImageSourceAsync(ObtainImage("open"));
            }
            else if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
