/*
 * Shows an alarm system as one of two AssaAlarmSystem icons: Normal.png while the connected state
 * is active, and Unknown.png otherwise. Only these two keys are registered, so no alarm picture
 * exists for this element.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
    public class AssaAlarmSystemElement : ImageDeviceElement, IImages
    {
        public AssaAlarmSystemElement()
        {
            ImagePath = "AssaAlarmSystem\\";
            ImageFolder = "Default";
        }
        public AssaAlarmSystemElement(AssaAlarmSystem system) : this()
        {
            appObject = system;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom", "Unknown.png");
            bitmapEntries.Add("normal", "Normal.png");
        }
        /// <summary>
        /// Replaces the held system only for a non-null update whose Id equals the current one's.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob != null)
            {
                if (_AppObject?.Id == ob.Id)
                {
                    _AppObject = ob;
                }
            }
        }
        protected override void RedrawAction()
        {
            if (HasActive(State.connected))
            {
                SetImageSourceAsync(ObtainImage("normal"));
                return;
            }
            SetImageSourceAsync(ObtainImage("noCom"));          
        }
    }
}
