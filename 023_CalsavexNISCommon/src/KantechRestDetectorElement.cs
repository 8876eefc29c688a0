/*
 * Shows a detector as an icon from the KantechRestDetector image set. Each of the normal, alarm
 * and on pictures has two variants, chosen by whether the monitored state is active. RedrawAction
 * picks alarm, then on, then normal, and the overridden image properties switch to the monitored
 * variant. DevChanged only takes updates that are KantechRestDetector instances for the same
 * object.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
	public class KantechRestDetectorElement : AlarmableElement,IImages
    {
        public KantechRestDetectorElement()
        {
            ImagePath = "KantechRestDetector\\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// The update is accepted only when it is a KantechRestDetector, an object is already held,
        /// the Ids match and IsTheSame agrees; otherwise the held object stays.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            var device = ob as KantechRestDetector;
            if(device != null && _AppObject!= null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }

        public KantechRestDetectorElement(Detector detector) : this() 
        {
            appObject = detector;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("alarmMonit", "alarm_monit.png");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("normalMonit", "normal_monit.png");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("on");
            bitmapEntries.Add("onMonit", "on_monit.png");
        }
        /// <summary>
        /// Read on every image lookup, so a change in the monitored state switches variants at the
        /// next redraw.
        /// </summary>
        private bool IsMonitored
        { 
            get 
            {
                return HasActive(State.monitored);
            }
        }
        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        { 
            get
            {
                if(IsMonitored)
                {
                    return ObtainImage("normalMonit");
                }
                return base.NormalImage;
            }
        }
        protected override System.Windows.Media.Imaging.BitmapImage AlarmImage
        {
            get
            {
                if (IsMonitored)
                {
                    return ObtainImage("alarmMonit");
                }
                return base.AlarmImage;
            }
        }

        /// <summary>
        /// Not an override: it plays for the on state the role that NormalImage and AlarmImage
        /// play. For example, an on, monitored detector shows on_monit.png.
        /// </summary>
        protected System.Windows.Media.Imaging.BitmapImage ActiveImage 
        {
            get
            {
                if (IsMonitored)
                {
                    return ObtainImage("onMonit");
                }
                return ObtainImage("on");
            }
        }
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
                return;
            }
            if (HasActive(State.on))
            {
                SetImageSourceAsync(ActiveImage);
                return;
            }
            SetImageSourceAsync(NormalImage);
        }
    }
}
