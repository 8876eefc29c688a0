/*
 * Displays a Polon 6000 fire detector as an alarmable, testable image element, with its pictures
 * taken from FireDetector6000\Default. A device update replaces the bound detector only when its
 * type and Id match. The tooltip gives translated name, loop and element lines, plus zone and
 * device type when set. The redraw picks one image by state priority, which includes two pre-alarm
 * states, smoke and temperature, that the other fire elements lack.
 */
using System;
using System.Windows.Controls;

using DorsaTor.Essential;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireDetector6000Element : AlarmableTestableElement, IImages
    {
        public FireDetector6000Element()
        {
            ImagePath = @"FireDetector6000\";
            ImageFolder = "Default";
        }
        public FireDetector6000Element(Polon6000FireDetector fireDetector)
            : this()
        {
            appObject = fireDetector;
        }

        /// <summary>
        /// The base is not called. A new object is adopted only if it is a Polon6000FireDetector
        /// with the same Id as the detector already bound.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is Polon6000FireDetector && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// Twelve image keys are registered, covering noCom and every state RedrawAction can
        /// choose, including the two pre-alarm variants.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("test");
            bitmapEntries.Add("deviceOn");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("replace");
            bitmapEntries.Add("preAlarmSmoke");
            bitmapEntries.Add("preAlarmTemp");
            bitmapEntries.Add("service");
            bitmapEntries.Add("deviceDamage");
        }

        /// <summary>
        /// When no detector is bound, the base tooltip is returned. Otherwise the lines are joined
        /// with Environment.NewLine. For example, loop 1, element 4, zone 2 and device type "OTD"
        /// gives five lines. With zone 0 and an empty type, only three lines appear.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                string toolTipText = "";
                toolTipText = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + System.Environment.NewLine
                    + dictionary.Instance["Loop number"] + ": " + ((Polon6000FireDetector)_AppObject).LoopNb.ToString() + System.Environment.NewLine
                    + dictionary.Instance["Element number"] + ": " + ((Polon6000FireDetector)_AppObject).Nb.ToString();
                if (((Polon6000FireDetector)_AppObject).ZoneNb > 0)
                {
                    toolTipText += System.Environment.NewLine
                        + dictionary.Instance["Zone number"] + ": " + ((Polon6000FireDetector)_AppObject).ZoneNb.ToString();
                }
                if (!String.IsNullOrEmpty(((Polon6000FireDetector)_AppObject).DeviceType))
                {
                    toolTipText += System.Environment.NewLine
                        + dictionary.Instance["Element"] + ": " + ((Polon6000FireDetector)_AppObject).DeviceType;
                }

                return ZonesHelper.GetToolTip(toolTipText);
            }

            return base.GetToolTip();
        }

        /// <summary>
        /// Priority runs alarm, deviceOn, preAlarmSmoke, preAlarmTemp, bypass, damage,
        /// deviceDamage, service, replace, test, then normal. A smoke pre-alarm therefore hides a
        /// simultaneous temperature pre-alarm or bypass, and any full alarm overrides both.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.deviceOn))
            {
                SetImageSourceAsync(ObtainImage("deviceOn"));
            }
            else if (HasActive(State.preAlarmSmoke))
            {
                SetImageSourceAsync(ObtainImage("preAlarmSmoke"));
            }
            else if (HasActive(State.preAlarmTemp))
            {
                SetImageSourceAsync(ObtainImage("preAlarmTemp"));
            }
            else if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.deviceDamage))
            {
                SetImageSourceAsync(ObtainImage("deviceDamage"));
            }
            else if (HasActive(State.service))
            {
                SetImageSourceAsync(ObtainImage("service"));
            }
            else if (HasActive(State.replace))
            {
                SetImageSourceAsync(ObtainImage("replace"));
            }
            else if (HasActive(State.test))
            {
                SetImageSourceAsync(ObtainImage("test"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
