namespace Calsavex.NIS.Common
{
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Device element that represents building location.
    /// </summary>
    [System.Serializable]
    public class AscomNismBuildingDeviceElement : AscomNismLocationDeviceElement, IImages
    {
        /// <summary>
        /// Gets image that underlines alarm state.
        /// </summary>
        protected override BitmapImage AlarmImage
        {
            // This only passes through to the base picture, so building alarms use the generic
            // alarm picture.
            get
            {
                return base.AlarmImage;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismBuildingDeviceElement"/> class.
        /// </summary>
        public AscomNismBuildingDeviceElement()
        {
            this.ImagePath = @"Ascom\NISM\Building\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismBuildingDeviceElement"/> class.
        /// </summary>
        /// <param name="loc">Building location object.</param>
        public AscomNismBuildingDeviceElement(AscomNismBuilding loc)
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
            // These names match those used by RedrawAction and NormalImage. "alarm" is listed but
            // is drawn via AlarmImage.
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("damage");
            this.bitmapEntries.Add("alarm");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("techAlarm");
            this.bitmapEntries.Add("service");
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
