/*
 * Shows an expander's condition as one picture, chosen in RedrawAction from the first active state
 * in a fixed priority list and handed to SetImageSourceAsync. It derives from ImageDeviceElement
 * rather than AlarmableElement and has no alarm branch.
 */
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class for handling expander element.
    /// </summary>
    [System.Serializable]
    public class ObvariaExpanderDeviceElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaExpanderDeviceElement"/> class.
        /// </summary>
        public ObvariaExpanderDeviceElement()
        {
            // These run after the base constructor and select the expander image folder.
            this.ImagePath = @"Obvaria\ObvariaExpander\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObvariaExpanderDeviceElement"/> class.
        /// </summary>
        /// <param name="exp">Expander object.</param>
        public ObvariaExpanderDeviceElement(ObvariaExpander exp)
            : this()
        {
            this.appObject = exp;
        }

        /// <summary>
        /// Initializes bitmap entries.
        /// </summary>
        protected override void InitImages()
        {
            // Keys must match the strings RedrawAction uses; the wrong-serial-number picture is
            // registered under the short key 'wrongSN', not the state name.
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("damage");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("sabotage");
            this.bitmapEntries.Add("undervoltage");
            this.bitmapEntries.Add("overvoltage");
            this.bitmapEntries.Add("wrongSN");
        }

        /// <summary>
        /// Redraws with current state.
        /// </summary>
        protected override void RedrawAction()
        {
            // Damage outranks sabotage, which outranks undervoltage, overvoltage and a wrong
            // serial number. An expander with both damage and tamper active shows 'damage'.
            if (this.HasActive(State.damage))
            {
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else if (this.HasActive(State.sabotage) || this.HasActive(State.tamper))
            {
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
            }
            else if (this.HasActive(State.undervoltage))
            {
                this.SetImageSourceAsync(this.ObtainImage("undervoltage"));
            }
            else if (this.HasActive(State.overvoltage))
            {
                this.SetImageSourceAsync(this.ObtainImage("overvoltage"));
            }
            else if (this.HasActive(State.wrongSerialNumber))
            {
                // State.wrongSerialNumber is drawn with the 'wrongSN' key.
                this.SetImageSourceAsync(this.ObtainImage("wrongSN"));
            }
            else
            {
                // The fallback reads the 'normal' key directly rather than through a NormalImage
                // property.
                this.SetImageSourceAsync(this.ObtainImage("normal"));
            }
        }
    }
}
