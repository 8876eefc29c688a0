/*
 * Shows an ambient server with two possible images from the AmbientServer folder: "damage" while
 * State.damage is active, otherwise "normal".
 */
namespace Calsavex.NIS.Common
{
    using System;

    [Serializable]
    public class AmbientServerElement : ImageDeviceElement, IImages
    {
        protected override void InitImages()
        {
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("damage");
        }

        public AmbientServerElement()
        {
            this.ImagePath = "AmbientServer\\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the image path is in place before the
        /// server is stored.
        /// </summary>
        public AmbientServerElement(AmbientServer ambientServer) : this()
        {
            this.appObject = ambientServer;
        }

        protected override void RedrawAction()
        {
            if (base.HasActive(State.damage))
            {
                base.SetImageSourceAsync(ObtainImage("damage"));
            }
            else
            {
                base.SetImageSourceAsync(ObtainImage("normal"));
            }
        }
    }
}
