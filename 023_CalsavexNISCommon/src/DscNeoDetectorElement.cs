/*
 * Detector element whose images come from the DscNeoDetector path in the Default folder.
 * RedrawAction picks one registered image from the active states and hands it to the blinking base
 * class, which shows it as the base image.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class DscNeoDetectorElement : AlarmableElement, IImages
    {
        
        public DscNeoDetectorElement()
        {
            ImagePath = @"DscNeoDetector\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the image path and folder are set before the
        /// detector is stored.
        /// </summary>
        public DscNeoDetectorElement(AppObject detector) : this()
        {
            appObject = detector;
        }

        /// <summary>
        /// Names registered here are the keys later passed to ObtainImage, including the alarm and
        /// normal images that the base class blinks between.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("violation");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("masked");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("resistance");
            bitmapEntries.Add("test");
        }

        protected override void RedrawAction()
        {
            // States are checked in order and the first active one wins. With both alarm and armed
            // active, the alarm image is shown; with bypass active, every other state is hidden.
            // Going through AlarmImage and NormalImage lets subclasses override those two
            // pictures.
            if (HasActive(State.bypass))
            { SetImageSourceAsync(ObtainImage("bypass")); }
            else if (HasActive(State.sabotage))
            { SetImageSourceAsync(ObtainImage("sabotage")); }
            else if (HasActive(State.masked))
            { SetImageSourceAsync(ObtainImage("masked")); }
            else if (HasActive(State.damage))
            { SetImageSourceAsync(ObtainImage("damage")); }
            else if (HasActive(State.resistance))
            { SetImageSourceAsync(ObtainImage("resistance")); }
            else if (HasActive(State.violation))
            { SetImageSourceAsync(ObtainImage("violation")); }
            else if (HasActive(State.alarm))
            { SetImageSourceAsync(AlarmImage); }
            else if (HasActive(State.armed))
            { SetImageSourceAsync(ObtainImage("armed")); }
            else if (HasActive(State.test))
            { SetImageSourceAsync(ObtainImage("test")); }
            else
            { SetImageSourceAsync(NormalImage); }
        }
    }
}
