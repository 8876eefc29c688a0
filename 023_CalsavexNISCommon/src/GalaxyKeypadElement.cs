/*
 * Shows a GalaxyKeypad device on a panel, taking its images from the GalaxyKeypad path and the
 * Default folder set in the constructor.
 */
namespace Calsavex.NIS.Common
{
    using System;

    using Calsavex.NIS.Common.Comunication;

    [Serializable]
    public class GalaxyKeypadElement : AlarmableElement, IImages
    {
        public GalaxyKeypadElement()
        {
            this.ImagePath = "GalaxyKeypad\\";
            this.ImageFolder = "Default";
        }

        public GalaxyKeypadElement(GalaxyKeypad keypad) 
            : this()
        {
            this.appObject = keypad;
        }


        protected override void InitImages()
        {
            // Registers the bitmap names for the base class to load.
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("alarm");
            this.bitmapEntries.Add("normal");
        }

        protected override void RedrawAction()
        {
            // HasActive is false when no device is bound, so an unbound element shows the normal
            // image.
            if (this.HasActive(State.alarm))
            {
                this.SetImageSourceAsync(AlarmImage);
            }
            else
            {
                this.SetImageSourceAsync(NormalImage);
            }
        }
    }
}
