/*
 * Maps a detector's active states to a single picture by walking a fixed priority list; the first
 * active state wins, and several states can share one picture. The constructors set the image
 * folder and can attach the detector. InitImages registers the keys that RedrawAction asks
 * ObtainImage for, and the chosen bitmap goes to SetImageSourceAsync.
 */
namespace Calsavex.NIS.Common
{
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Utility class for detector FLG element.
    /// </summary>
    [System.Serializable]
    public class ObvariaDetectorFLGDeviceElement : AlarmableElement, IImages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaDetectorFLGDeviceElement"/> class.
        /// </summary>
        public ObvariaDetectorFLGDeviceElement()
        {
            // These run after the base constructor, so they take effect over any value the base
            // constructor assigns.
            this.ImagePath = @"Obvaria\ObvariaDetectorFLG\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaDetectorFLGDeviceElement"/> class.
        /// </summary>
        /// <param name="detector">Detector that this element holds.</param>
        public ObvariaDetectorFLGDeviceElement(ObvariaDetector detector)
            : this()
        {
            // Chaining to the parameterless constructor sets the image folder before the detector
            // is stored.
            this.appObject = detector;
        }

        /// <summary>
        /// Gets normal image.
        /// </summary>
        protected override BitmapImage NormalImage
        {
            get { return this.ObtainImage("normal"); }
        }

        /// <summary>
        /// Initializes bitmap entries.
        /// </summary>
        protected override void InitImages()
        {
            // Keys must match the strings RedrawAction passes to ObtainImage exactly, including
            // case.
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("alarm");
            this.bitmapEntries.Add("armed");
            this.bitmapEntries.Add("motion");
            this.bitmapEntries.Add("synchronized");
            this.bitmapEntries.Add("overvoltage");
            this.bitmapEntries.Add("undervoltage");
            this.bitmapEntries.Add("wrongSerialNumber");
            this.bitmapEntries.Add("open");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("sabotage");
            this.bitmapEntries.Add("damage");
        }

        /// <summary>
        /// Redraws with current state.
        /// </summary>
        protected override void RedrawAction()
        {
            // The order sets priority: alarm, then fault states, sabotage, motion, open, armed,
            // the voltage faults, serial number and synchronisation. For example, a detector that
            // is both armed and open shows 'open'.
            if (this.HasActive(State.alarm))
            {
                this.SetImageSourceAsync(this.AlarmImage);
            }
            else if (this.HasActive(State.damage) || this.HasActive(State.transmitionError) || this.HasActive(State.flmError))
            {
                // Damage, transmitionError and flmError all share the damage picture.
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else if (this.HasActive(State.sabotage) || this.HasActive(State.tamper))
            {
                // Sabotage and tamper share one picture.
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
            }
            else if (this.HasActive(State.violation))
            {
                // A violation is drawn with the 'motion' picture.
                this.SetImageSourceAsync(this.ObtainImage("motion"));
            }
            else if (this.HasActive(State.open))
            {
                this.SetImageSourceAsync(this.ObtainImage("open"));
            }
            else if (this.HasActive(State.armed))
            {
                this.SetImageSourceAsync(this.ObtainImage("armed"));
            }
            else if (this.HasActive(State.overvoltage))
            {
                this.SetImageSourceAsync(this.ObtainImage("overvoltage"));
            }
            else if (this.HasActive(State.undervoltage))
            {
                this.SetImageSourceAsync(this.ObtainImage("undervoltage"));
            }
            else if (this.HasActive(State.wrongSerialNumber))
            {
                this.SetImageSourceAsync(this.ObtainImage("wrongSerialNumber"));
            }
            else if (this.HasActive(State.synchronized))
            {
                this.SetImageSourceAsync(this.ObtainImage("synchronized"));
            }
            else
            {
                // No listed state is active, so the 'normal' key is read through NormalImage.
                this.SetImageSourceAsync(this.NormalImage);
            }
        }
    }
}
