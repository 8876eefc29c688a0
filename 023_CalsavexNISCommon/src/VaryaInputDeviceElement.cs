/*
 * Draws a Varya input built around a VaryaInput, showing alarm, sabotage, damage, on or normal,
 * whichever of its active states ranks highest.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaInputDeviceElement : AlarmableElement, IImages
    {
        public VaryaInputDeviceElement()
        {
            ImagePath = @"VaryaInput\";
            ImageFolder = "Default";
        }

        public VaryaInputDeviceElement(VaryaInput exp)
            : this()
        {
            appObject = exp;
        }

        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        {
            get { return ObtainImage("normal"); }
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
        /// The order is alarm, sabotage, damage or flmError, then on. An input that is on and
        /// damaged shows damage. Only State.sabotage selects the sabotage picture here, because
        /// tamper is not tested.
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
                        // flmError is drawn with the damage picture.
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
                                SetImageSourceAsync(NormalImage);
                        }
                    }
            }
        }
    }
}
