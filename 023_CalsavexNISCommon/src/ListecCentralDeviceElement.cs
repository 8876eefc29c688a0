/*
 * Draws a Listec central panel as an image chosen from its active states, with variants for the
 * max-only and alternative alarm threshold flags. RedrawAction picks the state family by a fixed
 * priority. AlarmImage, PreAlarmImage and NormalImage then choose the variant, and every key they
 * pass to ObtainImage is registered in InitImages. DevChanged keeps the stored central current,
 * and the tooltip adds its temperature measurement period.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ListecCentralDeviceElement : CentralElement
    {
        /// <summary>
        /// Images are looked up under this path and folder. The ListecCentral constructor chains
        /// here, so both constructors share these settings.
        /// </summary>
        public ListecCentralDeviceElement()
        {
            ImagePath = @"Listec\Central\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Both flags are read from the element's active states on every access and are not cached.
        /// </summary>
        public bool IsMaxOnly { get { return HasActive(State.maxOnlyAlarmThreshold); } }
        public bool IsAlternative { get { return HasActive(State.alternativeAlarmThreshold); } }

        public ListecCentralDeviceElement(ListecCentral c)
            : this()
        {
            appObject = c;
        }

        /// <summary>
        /// Returns the first possible order of the requested kind, or the default value when none
        /// matches.
        /// </summary>
        public override Order ObtainOrder(OrderKind kindOfOrder)
        {
            return PossibleOrders.FirstOrDefault(x => x.Kind == kindOfOrder);
        }

        /// <summary>
        /// Single-argument entries register a key alone; two-argument entries map a key to a named
        /// file. Renaming a key here requires the same change where the image properties request
        /// it.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("preAlarm");
            bitmapEntries.Add("techAlarm");
            bitmapEntries.Add("service");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("MaxOnlyAlarm", "alarmMaxOnly.png");
            bitmapEntries.Add("AlternativeMaxOnlyAlarm", "alarmAlternativeMaxOnly.png");
            bitmapEntries.Add("AlternativeAlarm", "alarmAlternative.png");
            bitmapEntries.Add("MaxOnly", "normalMaxOnly.png");
            bitmapEntries.Add("AlternativeMaxOnly", "normalAlternativeMaxOnly.png");
            bitmapEntries.Add("Alternative", "normalAlternative.png");
            bitmapEntries.Add("MaxOnlyPreAlarm", "preAlarmMaxOnly.png");
            bitmapEntries.Add("AlternativeMaxOnlyPreAlarm", "preAlarmAlternativeMaxOnly.png");
            bitmapEntries.Add("AlternativePreAlarm", "preAlarmAlternative.png");
            bitmapEntries.Add("initializing");
        }

        /// <summary>
        /// After the base handling, swaps in the new object only when it is a ListecCentral with
        /// the same Id as the one already held.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            base.DevChanged(ob);
            if (ob is ListecCentral && _AppObject != null && _AppObject.Id == ob.Id )
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// The max-only variants apply only when a max or differential alarm is active. A plain
        /// alarm with max-only set falls through to the alternative or plain image. For example,
        /// max-only and alternative set with only State.alarm active gives AlternativeAlarm.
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
                    return ObtainImage("normal");
                }

            }
        }
        /// <summary>
        /// Makes the same choice as AlarmImage, using the max and differential pre-alarms in place
        /// of the alarms.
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
        /// Priority from the top: any alarm, service, damage, any pre-alarm, initializing or not
        /// configured, technical alarm, then normal. So a central in both damage and pre-alarm
        /// shows the damage image.
        /// </summary>
        protected override void RedrawAction()
        {
            
            if (HasActive(State.alarm) ||
				HasActive(State.maxAlarm) ||
				HasActive(State.differentialAlarm)) // differential alarm
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.service))
            {
                SetImageSourceAsync(ObtainImage("service"));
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
            else if (HasActive(State.initializing) ||
                    HasActive(State.notConfigured))
            {
                SetImageSourceAsync(ObtainImage("initializing"));
            }
            else if (HasActive(State.techAlarm))
            {
                SetImageSourceAsync(ObtainImage("techAlarm"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }

        /// <summary>
        /// Starts from the name and, for a ListecCentral, appends on a new line the translated
        /// period label, the unit and TemperaturePeriod.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            string basicDescription = _AppObject.Name;
            ListecCentral central = _AppObject as ListecCentral;
            if (central != null)
            {
                basicDescription += System.Environment.NewLine + Translation.dictionary.Instance["Temperature measurement period"] + " " +
                    Translation.dictionary.Instance["(sec.)"] + " " + central.TemperaturePeriod.ToString();
            }
            return ZonesHelper.GetToolTip(basicDescription);
        }
    }
}
