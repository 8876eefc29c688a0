/*
 * Shows a Listec zone as an image chosen from its active states, with max-only and alternative
 * threshold variants for the alarm, pre-alarm and normal images. RedrawAction chooses which state
 * family wins, and AlarmImage, PreAlarmImage and NormalImage then apply the IsMaxOnly and
 * IsAlternative flags. InitImages registers each key these use. DevChanged keeps the held zone
 * current, and the tooltip shows its name and number.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ListecZoneElement : AlarmableElement, IImages, IShowValue
    {
        /// <summary>
        /// Image path and folder for the zone pictures; the ListecZone constructor chains here.
        /// </summary>
        public ListecZoneElement()
        {
            ImagePath = @"Listec\Zone\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Evaluated from the active states on every read.
        /// </summary>
        public bool IsMaxOnly { get { return HasActive(State.maxOnlyAlarmThreshold); } }
        public bool IsAlternative { get { return HasActive(State.alternativeAlarmThreshold); } }

        public ListecZoneElement (ListecZone detector)
            : this()
        {
            appObject = detector;
        }

        /// <summary>
        /// Only a max or differential alarm triggers the max-only variants. Example: max-only set,
        /// differentialAlarm active and alternative not set gives MaxOnlyAlarm; with alternative
        /// also set it gives AlternativeMaxOnlyAlarm.
        /// </summary>
        protected override BitmapImage AlarmImage
        {
            get
            {
                if ((IsMaxOnly && (HasActive(State.maxAlarm)) && IsAlternative) ||
                    (IsMaxOnly && (HasActive(State.differentialAlarm)) && IsAlternative))
                {
                    return ObtainImage("AlternativeMaxOnlyAlarm");
                }
                else if ((IsMaxOnly && (HasActive(State.maxAlarm))) ||
                    (IsMaxOnly && (HasActive(State.differentialAlarm))))
                {
                    return ObtainImage("MaxOnlyAlarm");
                }
                else if (IsAlternative) 
                {
                    return ObtainImage("AlternativeAlarm");
                }
                else
                {
                    return ObtainImage("alarm");
                }
            }
        }
        /// <summary>
        /// Chosen from the flags only: both set give AlternativeMaxOnly, and one set gives MaxOnly
        /// or Alternative.
        /// </summary>
        protected override BitmapImage NormalImage 
        {
            get 
            {
                if (IsMaxOnly && IsAlternative)
                {
                    return ObtainImage("AlternativeMaxOnly");
                }
                else if (IsMaxOnly)
                {
                    return ObtainImage("MaxOnly");
                }
                else if (IsAlternative)
                {
                    return ObtainImage("Alternative");
                }
                else
                {
                    // With neither flag set, the plain normal image is returned.
                    return ObtainImage("normal");
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as AlarmImage using the pre-alarm states. A plain preAlarm with
        /// max-only set therefore falls back to AlternativePreAlarm or preAlarm.
        /// </summary>
        protected BitmapImage PreAlarmImage
        {
            get
            {
                if ((IsMaxOnly && (HasActive(State.maxPrealarm)) && IsAlternative) ||
                    (IsMaxOnly && (HasActive(State.differentialPreAlarm)) && IsAlternative))
                {
                    return ObtainImage("AlternativeMaxOnlyPreAlarm");
                }
                else if ((IsMaxOnly && (HasActive(State.maxPrealarm))) ||
                    (IsMaxOnly && (HasActive(State.differentialPreAlarm))))
                {
                    return ObtainImage("MaxOnlyPreAlarm");
                }
                else if (IsAlternative) 
                {
                    return ObtainImage("AlternativePreAlarm");
                }
                else
                {
                    return ObtainImage("preAlarm");
                }
            }
        }

        /// <summary>
        /// Each key requested by the image properties and by RedrawAction must appear here.
        /// Two-argument entries name their file explicitly.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("MaxOnlyAlarm", "alarmMaxOnly.png");
            bitmapEntries.Add("AlternativeMaxOnlyAlarm", "alarmAlternativeMaxOnly.png");
            bitmapEntries.Add("AlternativeAlarm", "alarmAlternative.png");
            bitmapEntries.Add("MaxOnly", "normalMaxOnly.png");
            bitmapEntries.Add("AlternativeMaxOnly", "normalAlternativeMaxOnly.png");
            bitmapEntries.Add("Alternative", "normalAlternative.png");
            bitmapEntries.Add("MaxOnlyPreAlarm", "preAlarmMaxOnly.png");
            bitmapEntries.Add("AlternativeMaxOnlyPreAlarm", "preAlarmAlternativeMaxOnly.png");
            bitmapEntries.Add("AlternativePreAlarm", "preAlarmAlternative.png");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("preAlarm");
            bitmapEntries.Add("service");
        }

        /// <summary>
        /// Without a ListecZone, only the translated Name label is shown.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            string basicDescription = Translation.dictionary.Instance["Name"];

            if (_AppObject != null)
            {
                ListecZone detector = _AppObject as ListecZone;
                if (detector != null)
                {
                    basicDescription = Translation.dictionary.Instance["Name"] + ": " + _AppObject.Name +
                        Environment.NewLine + Translation.dictionary.Instance["Number"] + ":" + detector.Nb;
                }
            }
            return ZonesHelper.GetToolTip(basicDescription);
        }

        /// <summary>
        /// Accepts the update only for a ListecZone with the held Id that IsTheSame confirms.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            base.DevChanged(ob);
            if (ob is ListecZone && _AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// Overlapping states resolve top-down: alarms, service, bypass, damage, pre-alarms, then
        /// normal. A zone in both service and alarm shows the alarm image.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm) ||
                        HasActive(State.maxAlarm) ||
                        HasActive(State.differentialAlarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.service))
            {
                SetImageSourceAsync(ObtainImage("service"));
            }
            else if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.preAlarm) ||
				HasActive(State.maxPrealarm) ||
				HasActive(State.differentialPreAlarm))
            {
                SetImageSourceAsync(PreAlarmImage);
            }
            else 
            {
                SetImageSourceAsync(NormalImage);
            }
        }

    }
}
