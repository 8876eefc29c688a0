/*
 * Shows an MPDU socket input, built around an MPDUSocketInput, with three pictures chosen from its
 * connected and on states.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class MPDUSocketInputElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// Without State.connected the input shows noCom even when on is active. Connected with on
        /// shows open, and connected alone shows connected.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.connected))
            {
                if (HasActive(State.on))
                    SetImageSourceAsync(ObtainImage("open"));
                else
                    SetImageSourceAsync(ObtainImage("connected"));
            }
            else
                SetImageSourceAsync(ObtainImage("noCom"));
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            // The connected key is registered with the file normal.png.
            bitmapEntries.Add("connected", "normal.png");
            bitmapEntries.Add("open", "open.png");            
        }

        public MPDUSocketInputElement()
            : base()
        {
            ImagePath = @"MPDUSocketInput\";
            ImageFolder = "Default";
        }

        public MPDUSocketInputElement(MPDUSocketInput l)
            : this()
        {
            appObject = l;
        }       
    }
}
