/*
 * Shows a V1000 input, built around a LANControllerInput, choosing among noCom, connected and open
 * pictures from its connection and on states.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class V1000InputElement : ImageDeviceElement, IImages
    {
        /// <summary>
        /// Connection is tested first, so a disconnected input shows noCom whatever its on state.
        /// When connected, on selects open.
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
            // The connected key loads normal.png, and open loads open.png.
            bitmapEntries.Add("connected", "normal.png");
            bitmapEntries.Add("open", "open.png");            
        }

        public V1000InputElement()
            : base()
        {
            ImagePath = @"V1000Input\";
            ImageFolder = "Default";
        }

        public V1000InputElement(LANControllerInput l)
            : this()
        {
            appObject = l;
        }       
    }
}
