/*
 * Shows a fire input as an image that follows its active states. The constructors set the image
 * folder and attach the input, InitImages registers the image keys that ObtainImage can ask for,
 * and AlarmImage points to the "fireAlarm" image.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using Translation;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireInputElement : AlarmableElement, IImages
    {    
        public FireInputElement()
        {
            ImagePath = "FireInput\\";
            ImageFolder = "Default";
        }
        public FireInputElement(PolonInput polonInput) : this()
        {
            appObject = polonInput;
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("fireAlarm");
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("damageUnmask");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("techAlarm");
            bitmapEntries.Add("normal");
        }
        protected override BitmapImage AlarmImage => ObtainImage("fireAlarm");

        /// <summary>
        /// The first active state in this order wins: alarm, techAlarm, bypass, damage,
        /// damageUnmask. An input in both techAlarm and damage shows techAlarm. With none active it
        /// falls back to NormalImage, which this class does not override.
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
            else if (HasActive(State.damageUnmask))
            {
                SetImageSourceAsync(ObtainImage("damageUnmask"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
