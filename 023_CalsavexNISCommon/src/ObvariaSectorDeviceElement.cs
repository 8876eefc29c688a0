namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Device element used for displaying Obvaria sectors on floor plan.
    /// </summary>
    [System.Serializable]
    public class ObvariaSectorDeviceElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaSectorDeviceElement"/> class.
        /// </summary>
        public ObvariaSectorDeviceElement()
        {
            this.ImagePath = @"Obvaria\ObvariaSector\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaSectorDeviceElement"/> class.
        /// </summary>
        /// <param name="exp">Obvaria sector object.</param>
        public ObvariaSectorDeviceElement(ObvariaSector exp)
            : this()
        {
            this.appObject = exp;
        }

        /// <summary>
        /// Initializes bitmap entries.
        /// </summary>
        protected override void InitImages()
        {
            // Sectors have only two pictures, chosen from the connected state alone.
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("normal");
        }

        /// <summary>
        /// Redraw when state changes.
        /// </summary>
        protected override void RedrawAction()
        {
            // A sector is drawn as "noCom" whenever connected is inactive, including when no state
            // has arrived yet.
            if (!this.HasActive(State.connected))
            {
                this.SetImageSourceAsync(this.ObtainImage("noCom"));
            }
            else
            {
                this.SetImageSourceAsync(this.ObtainImage("normal"));
            }
        }
    }
}
