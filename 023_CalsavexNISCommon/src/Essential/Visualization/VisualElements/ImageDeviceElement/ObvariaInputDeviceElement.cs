/*
 * Shows an Obvaria input device by picking one image from its active states, looking images up by
 * name under the path and folder set in the constructor. InitImages registers the names that
 * ObtainImage can later fetch, and RedrawAction chooses which one to display.
 */
using System;
using System.Windows.Media.Imaging;
namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.ImageDeviceElement
{
    [Serializable]
    public class ObvariaInputDeviceElement : AlarmableElement, IImages
    {
        public ObvariaInputDeviceElement()
        {
            // Images are looked up under the Obvaria\ObvariaInput\ subfolder, in the Default folder.
            ImagePath = "Obvaria" + "\\" + "ObvariaInput" + "\\";
            ImageFolder = "Default";
        }
        /// <summary>
        /// Chains to the default constructor so the image location is set before the device object
        /// is stored.
        /// </summary>
        public ObvariaInputDeviceElement(ObvariaInput exp)
            : this()
        {
            appObject = exp;
        }

        protected override BitmapImage NormalImage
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
        /// The checks run in priority order: alarm, then sabotage, then damage or flmError, then
        /// on, then normal. A device that is both in alarm and on therefore shows the alarm image.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else if (HasActive(State.damage) || HasActive(State.flmError))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }

            else if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);

            }
        }
    }
}
