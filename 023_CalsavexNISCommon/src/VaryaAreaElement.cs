/*
 * Draws a Varya area built around a VaryaArea. Each redraw chooses exactly one image from the
 * area's active states by a fixed priority, with noCom registered alongside the pictures that
 * RedrawAction selects.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaAreaElement : AlarmableElement, IImages
    {
        public VaryaAreaElement()
        {
            ImagePath = @"VaryaArea\";
            ImageFolder = "Default";
        }

        public VaryaAreaElement(VaryaArea exp)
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
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("sabotage");
        }

        /// <summary>
        /// Priority is alarm, violation, armed, damage, sabotage or tamper, then normal. Violation
        /// reuses AlarmImage, so the two states look the same. Because armed comes before damage,
        /// an armed area with damage shows armed.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {                
                if (HasActive(State.violation))
                {
                    SetImageSourceAsync(AlarmImage);
                }
                else
                {

                    if (HasActive(State.armed))
                    {
                        SetImageSourceAsync(ObtainImage("armed"));
                    }
                    else
                    {
                        if (HasActive(State.damage))
                        {
                            SetImageSourceAsync(ObtainImage("damage"));
                        }
                        else
                        {

                            // Sabotage and tamper both map to the single sabotage picture.
                            if (HasActive(State.sabotage) || HasActive(State.tamper))
                            {
                                SetImageSourceAsync(ObtainImage("sabotage"));
                            }
                            else
                                SetImageSourceAsync(NormalImage);
                        }
                    }
                }
            }
        }
    }
}
