/*
 * Shows a linear fire element as an image that follows its active states. The constructors set the
 * image folder and attach the element, and InitImages registers the keys that ObtainImage can ask
 * for. NormalImage is mapped to the "off" image and AlarmImage to "fireAlarm".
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
    public class FireLinearElement : AlarmableElement, IImages
    {
        public FireLinearElement()
        {
            ImagePath = "FireLinear\\";
            ImageFolder = "Default";
        }
        public FireLinearElement(PolonLinearElement polonLinearElement) : this()
        {
            appObject = polonLinearElement;
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("fireAlarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("test");
            bitmapEntries.Add("on");
            bitmapEntries.Add("off");
            bitmapEntries.Add("techAlarm");
            bitmapEntries.Add("damageUnmask");
        }
        /// <summary>
        /// The idle picture is "off", so an element with no active state looks switched off rather
        /// than normal.
        /// </summary>
        protected override BitmapImage NormalImage => ObtainImage("off");
        protected override BitmapImage AlarmImage => ObtainImage("fireAlarm");
        /// <summary>
        /// The first active state in this order wins: alarm, techAlarm, bypass, damage,
        /// damageUnmask, on, test. An element that is both on and in test shows "on". With none
        /// active it shows "off".
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }else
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
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
