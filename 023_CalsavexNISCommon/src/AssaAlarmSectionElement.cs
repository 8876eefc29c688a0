/*
 * Shows an alarm section as an icon from the AssaAlarmSection image set. RedrawAction picks the
 * icon from the section's states, using the five keys that InitImages registers. DevChanged
 * rebinds the element when an update for the same Id arrives.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
    public class AssaAlarmSectionElement : AlarmableElement, IImages
    {
        public AssaAlarmSectionElement()
        {
            ImagePath = "AssaAlarmSection\\";
            ImageFolder = "Default";
        }
        public AssaAlarmSectionElement(AssaAlarmSection section) : this()
        {
            appObject = section;
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom", "Unknown.png");
            bitmapEntries.Add("normal", "Normal.png");
            bitmapEntries.Add("armed", "Armed.png");
            // The sabotage key maps to Tamper.png, and every key RedrawAction asks for has an
            // entry here.
            bitmapEntries.Add("sabotage", "Tamper.png");
            bitmapEntries.Add("alarm", "Alarm.png");
        }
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
        /// <summary>
        /// The first match wins, in the order noCom, alarm, sabotage, armed, normal. So an armed
        /// section that is tampered shows sabotage, and one in alarm and tampered shows alarm.
        /// </summary>
        protected override void RedrawAction()
        {
            if (!HasActive(State.connected))
            {
                SetImageSourceAsync(ObtainImage("noCom"));
                return;
            }
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(ObtainImage("alarm"));
                return;
            }
            if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
                return;
            }
            if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
                return;
            }
            SetImageSourceAsync(ObtainImage("normal"));
        }
    }
}
