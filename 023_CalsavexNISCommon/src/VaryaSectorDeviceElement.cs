/*
 * Draws a Varya sector built around a VaryaSector with only two pictures, chosen by connection
 * state.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaSectorDeviceElement : ImageDeviceElement, IImages
    {
        public VaryaSectorDeviceElement()
        {
            ImagePath = @"VaryaSector\";
            ImageFolder = "Default";
        }

        public VaryaSectorDeviceElement(VaryaSector exp)
            : this()
        {
            appObject = exp;
        }
        
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
        }

        protected override void RedrawAction()
        {
            // Without State.connected the sector shows noCom. Any connected sector shows normal,
            // whatever other states are active.
            if (!HasActive(State.connected))
            {
                SetImageSourceAsync(ObtainImage("noCom"));
            }
            else
            {
                                    SetImageSourceAsync(ObtainImage("normal"));
            }
        }
    }
}
