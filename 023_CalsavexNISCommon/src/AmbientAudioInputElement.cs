/*
 * Shows an ambient audio input as an image that follows its state. It registers its image keys,
 * points ImagePath at the AmbientAudioInput folder, and on each redraw picks one key by a fixed
 * priority.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientAudioInputElement : ImageDeviceElement, IImages
    {
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("on");
            bitmapEntries.Add("blocked");
        }

        #region constructors

        public AmbientAudioInputElement() : base()
        {
            ImagePath = "AmbientAudioInput" + "\\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Chains to this() first, so the image path and folder are set before the input is stored.
        /// </summary>
        public AmbientAudioInputElement(AmbientAudioInput ambientAudioInput) : this()
        {
            this.appObject = ambientAudioInput;
        }

        #endregion constructors

        /// <summary>
        /// Blocked outranks on, so an input that is both blocked and on shows "blocked". With
        /// neither state active it falls back to "normal".
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.Blocked))
            {
                SetImageSourceAsync(ObtainImage("blocked"));
            }
            else
            {
                if (HasActive(State.on))
                {
                    SetImageSourceAsync(ObtainImage("on"));
                }
                else
                {
                    SetImageSourceAsync(ObtainImage("normal"));
                }
            }
        }
    }
}
