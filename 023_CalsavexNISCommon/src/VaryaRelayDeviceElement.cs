/*
 * Draws a Varya relay built around a VaryaRelay, showing alarm, sabotage, damage, on or normal,
 * whichever of its active states ranks highest.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaRelayDeviceElement : AlarmableElement, IImages
    {
        public VaryaRelayDeviceElement()
        {
            ImagePath = @"VaryaRelay\";
            ImageFolder = "Default";
        }

        public VaryaRelayDeviceElement(VaryaRelay exp)
            : this()
        {
            appObject = exp;
        }
        
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("on");
            bitmapEntries.Add("sabotage");
        }

        /// <summary>
        /// The order is alarm, sabotage, damage or flmError, on, else the normal key fetched
        /// directly. A relay that is on with flmError shows damage. Tamper is not among the states
        /// tested.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                    if (HasActive(State.sabotage))
                    {
                        SetImageSourceAsync(ObtainImage("sabotage"));
                    }
                    else
                    {
                        // flmError is drawn as damage.
                        if (HasActive(State.damage) || HasActive(State.flmError))
                        {
                            SetImageSourceAsync(ObtainImage("damage"));
                        }
                        else
                        {
                            if (HasActive(State.on))
                            {
                                SetImageSourceAsync(ObtainImage("on"));
                            }
                            else
                                SetImageSourceAsync(ObtainImage("normal"));
                        }
                    }
            }
        }
    }
}
