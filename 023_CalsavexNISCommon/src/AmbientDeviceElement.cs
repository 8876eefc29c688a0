/*
 * Shows an ambient device as an image chosen from its state, with the images taken from the
 * AmbientDevice folder. The parameterless constructor sets the path, and the typed constructor
 * chains to it before storing the device.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientDeviceElement : ImageDeviceElement, IImages
    {
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("Alarm");
        }

        #region constructors

        public AmbientDeviceElement() : base()
        {
            ImagePath = "AmbientDevice" + "\\";
            ImageFolder = "Default";
        }

        public AmbientDeviceElement(AmbientDevice ambientDevice) : this()
        {
            this.appObject = ambientDevice;
        }

        #endregion constructors

        /// <summary>
        /// Alarm outranks damage, so a device with both states active shows "Alarm". The key is
        /// spelled with a capital A, exactly as it is registered in InitImages.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(ObtainImage("Alarm"));
            }
            else
            {
                if (HasActive(State.damage))
                {
                    SetImageSourceAsync(ObtainImage("damage"));
                }
                else
                {
                    SetImageSourceAsync(ObtainImage("normal"));
                }
            }
        }
    }
}
