namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class for handling output element.
    /// </summary>
    [System.Serializable]
    public class ObvariaOutputDeviceElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaOutputDeviceElement"/> class.
        /// </summary>
        public ObvariaOutputDeviceElement()
        {
            this.ImagePath = @"Obvaria\ObvariaOutput\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaOutputDeviceElement"/> class.
        /// </summary>
        /// <param name="exp">Output object.</param>
        public ObvariaOutputDeviceElement(ObvariaOutput exp)
            : this()
        {
            this.appObject = exp;
        }

        /// <summary>
        /// Initializes bitmap entries.
        /// </summary>
        protected override void InitImages()
        {
            // Only four pictures exist for outputs, so all fault states map to one of them.
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("on");
            this.bitmapEntries.Add("sabotage");
        }

        /// <summary>
        /// Redraws with current state.
        /// </summary>
        protected override void RedrawAction()
        {
            // Sabotage is checked first. Tamper is not checked here, unlike the expander.
            if (this.HasActive(State.sabotage))
            {
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
            }
            else if (this.HasActive(State.damage) || this.HasActive(State.flmError))
            {
                // Damage and FLM errors reuse the sabotage picture, since no damage picture is
                // registered for outputs.
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
            }
            else if (this.HasActive(State.on))
            {
                this.SetImageSourceAsync(this.ObtainImage("on"));
            }
            else
            {
                // The output is drawn as normal when it is neither faulted nor on.
                this.SetImageSourceAsync(this.ObtainImage("normal"));
            }
        }
    }
}
