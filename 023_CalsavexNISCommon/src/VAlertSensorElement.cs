/*
 * Shows a sensor with the Detector image set, switching between the alarm picture and NormalImage
 * on the alarm state alone.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
    public class VAlertSensorElement : AlarmableElement, IImages
    {
        public VAlertSensorElement()
        {
            // Uses the shared Detector folder rather than one of its own, so the registered noCom,
            // normal and alarm keys must exist there.
            ImagePath = "Detector\\";
            ImageFolder = "Default";
        }

        public VAlertSensorElement(VAlertSensor sensor) : this()
        {
            appObject = sensor;
        }
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(ObtainImage("alarm"));
                return;
            }
            SetImageSourceAsync(NormalImage);
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("alarm");
        }        
    }
}
