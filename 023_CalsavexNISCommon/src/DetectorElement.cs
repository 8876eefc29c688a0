/*
 * A map element for a detector that picks one of its registered images from the active states by a
 * fixed priority order, falling back to the normal image.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DetectorElement : AlarmableElement, IImages
    {
        public DetectorElement()
        {
            ImagePath = "Detector\\";
            ImageFolder = @"Default";
        }

        public DetectorElement(AppObject detector)
            : this()
        {
            this.appObject = detector;
        }

        /// <summary>
        /// Lists the image names the redraw relies on.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("open");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("masked");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("resistance");
        }
        /// <summary>
        /// The first active state in this chain decides; e.g. a bypassed detector in alarm shows
        /// the bypass image, and an open detector in alarm shows the open image, since alarm is
        /// checked only after open and violation.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
            }
            else if (HasActive(State.sabotage) || HasActive(State.openToLong))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else if (HasActive(State.masked))
            {
                SetImageSourceAsync(ObtainImage("masked"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.resistance))
            {
                SetImageSourceAsync(ObtainImage("resistance"));
            }
            else if (HasActive(State.open) || HasActive(State.violation))
            {
                SetImageSourceAsync(ObtainImage("open"));
            }
            else if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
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
