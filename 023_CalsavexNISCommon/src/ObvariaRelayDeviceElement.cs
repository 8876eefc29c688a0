namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class for handling relay element.
    /// </summary>
    [System.Serializable]
    public class ObvariaRelayDeviceElement : AlarmableElement, IImages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaRelayDeviceElement"/> class.
        /// </summary>
        public ObvariaRelayDeviceElement()
        {
            this.ImagePath = @"Obvaria\ObvariaRelay\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaRelayDeviceElement"/> class.
        /// </summary>
        /// <param name="exp">Relay object.</param>
        public ObvariaRelayDeviceElement(ObvariaRelay exp)
            : this()
        {
            this.appObject = exp;
        }

        /// <summary>
        /// Initializes bitmap entries.
        /// </summary>
        protected override void InitImages()
        {
            // A damage picture is registered here, unlike the output, so relay faults can show
            // their own picture.
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("alarm");
            this.bitmapEntries.Add("damage");
            this.bitmapEntries.Add("on");
            this.bitmapEntries.Add("sabotage");
        }

        /// <summary>
        /// Redraws with current state.
        /// </summary>
        protected override void RedrawAction()
        {
            // Alarm goes through the AlarmImage property from the base class instead of a
            // registered name. Sabotage outranks damage, which outranks the on state.
            if (this.HasActive(State.alarm))
            {
                this.SetImageSourceAsync(this.AlarmImage);
            }
            else if (this.HasActive(State.sabotage))
            {
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
            }
            else if (this.HasActive(State.damage) || HasActive(State.flmError))
            {
                // FLM errors share the damage picture.
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else if (this.HasActive(State.on))
            {
                this.SetImageSourceAsync(this.ObtainImage("on"));
            }
            else
            {
                this.SetImageSourceAsync(this.ObtainImage("normal"));
            }
        }
    }
}
