/*
 * Map element for a detector: it registers the image names it can show and, on each redraw, picks
 * one image from the detector's active states by a fixed priority, falling back to the normal
 * image when no listed state is active.
 */
namespace Calsavex.NIS.Common
{
    using System;

    [Serializable]
    public class SiemensDetectorElement : AlarmableElement, IImages
    {
        public SiemensDetectorElement()
        {
            ImagePath = @"SiemensDetector\";
            ImageFolder = "Default";
        }

        public SiemensDetectorElement(SiemensDetector detector) : this()
        {
            appObject = detector;
        }

        #region Override Methods
        /// <summary>
        /// Registers the image keys this element offers; the redraw looks images up by these same
        /// keys.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("partSetA");
            bitmapEntries.Add("partSetB");
            bitmapEntries.Add("open");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("fault");
            bitmapEntries.Add("inhibit");
            bitmapEntries.Add("isolate");
            bitmapEntries.Add("masked");
            bitmapEntries.Add("soak");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("offline");
            bitmapEntries.Add("dcsub");
        }

        /// <summary>
        /// The first match wins, so faults and tampering outrank alarm, and alarm outranks arming:
        /// with alarm and open both active, the open image shows.
        /// </summary>
        protected override void RedrawAction()
        {
            // The damage state is shown with the fault image.
            if (HasActive(State.damage)) { SetImageSourceAsync(ObtainImage("fault")); return; }
            if (HasActive(State.sabotage)) { SetImageSourceAsync(ObtainImage("sabotage")); return; }
            if (HasActive(State.dcsub)) { SetImageSourceAsync(ObtainImage("dcsub")); return; }
            if (HasActive(State.offline)) { SetImageSourceAsync(ObtainImage("offline")); return; }
            if (HasActive(State.masked)) { SetImageSourceAsync(ObtainImage("masked")); return; }
            if (HasActive(State.open)) { SetImageSourceAsync(ObtainImage("open")); return; }
            if (HasActive(State.isolate)) { SetImageSourceAsync(ObtainImage("isolate")); return; }
            if (HasActive(State.inhibit)) { SetImageSourceAsync(ObtainImage("inhibit")); return; }
            // Alarm uses the shared AlarmImage rather than a lookup by key.
            if (HasActive(State.alarm)) { SetImageSourceAsync(AlarmImage); return; }
            if (HasActive(State.soak)) { SetImageSourceAsync(ObtainImage("soak")); return; }
            // Full arming is checked before part sets A and B.
            if (HasActive(State.armed)) { SetImageSourceAsync(ObtainImage("armed")); return; }
            if (HasActive(State.partSetA)) { SetImageSourceAsync(ObtainImage("partSetA")); return; }
            if (HasActive(State.partSetB)) { SetImageSourceAsync(ObtainImage("partSetB")); return; }
            // Nothing listed above is active.
            SetImageSourceAsync(NormalImage);
        }
        #endregion
    }
}
