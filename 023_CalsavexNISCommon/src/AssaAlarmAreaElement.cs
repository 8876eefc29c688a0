/*
 * Shows an alarm area as an icon from the AssaAlarmArea image set, chosen from the connection,
 * alarm and armed states of the wrapped area. InitImages registers four image keys. RedrawAction
 * picks one of them by state priority. DevChanged swaps in a newer copy of the same area when one
 * arrives.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
    public class AssaAlarmAreaElement : AlarmableElement, IImages
    {
        public AssaAlarmAreaElement()
        {
            ImagePath = "AssaAlarmArea\\";
            ImageFolder = "Default";
        }

        public AssaAlarmAreaElement(AssaAlarmArea area) : this()
        {
            appObject = area;
        }

        /// <summary>
        /// Checks run in priority order and the first match wins: lost connection beats alarm, and
        /// alarm beats armed. For example, a disconnected area that is in alarm still shows noCom.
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
            if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
                return;
            }
            SetImageSourceAsync(ObtainImage("normal"));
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
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom", "Unknown.png");           
            bitmapEntries.Add("normal", "Disarmed.png");
            bitmapEntries.Add("armed", "Armed.png");
            bitmapEntries.Add("alarm", "Alarm.png");
        }
    }
}
