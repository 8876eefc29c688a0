namespace Calsavex.NIS.Common
{
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Class that represents floor location.
    /// </summary>
    [System.Serializable]
    public class AscomNismFloorDeviceElement : AscomNismLocationDeviceElement, IImages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismFloorDeviceElement"/> class.
        /// </summary>
        public AscomNismFloorDeviceElement()
        {
            // Floors use their own picture folder but the same state order as a generic location.
            this.ImagePath = @"Ascom\NISM\Floor\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismFloorDeviceElement"/> class.
        /// </summary>
        /// <param name="loc">Location service.</param>
        public AscomNismFloorDeviceElement(AscomNismFloor loc)
            : this()
        {
            this.appObject = loc;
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
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("alarm");
            this.bitmapEntries.Add("damage");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("techAlarm");
            this.bitmapEntries.Add("service");
        }

        /// <summary>
        /// Gets image that underlines alarm state.
        /// </summary>
        protected override BitmapImage AlarmImage
        {
            get
            {
                // This passes through to the base picture, so floors use the generic alarm
                // picture.
                return base.AlarmImage;
            }
        }

        /// <summary>
        /// Redraws with current state.
        /// </summary>
        protected override void RedrawAction()
        {
            // Alarm outranks damage, which outranks technical alarm, which outranks service.
            if (this.HasActive(State.alarm))
            {
                this.SetImageSourceAsync(this.AlarmImage);
            }
            else if (this.HasActive(State.damage))
            {
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else if (this.HasActive(State.techAlarm))
            {
                this.SetImageSourceAsync(this.ObtainImage("techAlarm"));
            }
            else if (this.HasActive(State.service))
            {
                this.SetImageSourceAsync(this.ObtainImage("service"));
            }
            else
            {
                this.SetImageSourceAsync(this.NormalImage);
            }
        }
    }
}
