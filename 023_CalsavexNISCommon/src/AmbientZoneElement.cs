/*
 * Shows an ambient zone by mapping its state onto one of four image keys under the AmbientZon
 * folder. The states are checked in a fixed priority order on every redraw.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientZoneElement : ImageDeviceElement, IImages
    {
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("busy");
            bitmapEntries.Add("broadcast");
            bitmapEntries.Add("blocked");
        }

        #region constructors

        public AmbientZoneElement() : base()
        {
            ImagePath = "AmbientZon" + "\\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Chains to this(), so the path and folder are set before the zone is stored.
        /// </summary>
        public AmbientZoneElement(AmbientZone ambientZone) : this()
        {
            this.appObject = ambientZone;
        }

        #endregion constructors

        /// <summary>
        /// The checks run in this order: blocked, then State.on, then State.damage, then normal.
        /// State.on maps to the "broadcast" image and State.damage to "busy", so a zone that is
        /// both on and damaged shows "broadcast".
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
                    SetImageSourceAsync(ObtainImage("broadcast"));
                }
                else
                {
                    if (HasActive(State.damage))
                    {
                        SetImageSourceAsync(ObtainImage("busy"));
                    }
                    else
                    {
                        SetImageSourceAsync(ObtainImage("normal"));
                    }
                }
            }
        }
    }
}
