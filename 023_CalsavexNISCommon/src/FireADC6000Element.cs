/*
 * Displays a Polon ADC4001/6000 device as an alarmable image element, with its pictures taken from
 * FireADC6000\Default. A device update is adopted only when its type and Id match. The tooltip
 * lists the translated name, loop and element numbers, and adds zone and device type when present.
 * The redraw maps active states to a single image by a fixed priority.
 */
using System;
using System.Windows.Controls;

using DorsaTor.Essential;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireADC6000Element : AlarmableElement, IImages
    {
        public FireADC6000Element()
        {
            ImagePath = @"FireADC6000\";
            ImageFolder = "Default";
        }

        public FireADC6000Element(PolonADC4001_6000 polonADC4001_6000)
            : this()
        {
            appObject = polonADC4001_6000;
        }

        /// <summary>
        /// The base is not called. The bound object is replaced only by a PolonADC4001_6000 with
        /// the same Id, and only when one is already bound.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is PolonADC4001_6000 && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }
        /// <summary>
        /// Image keys registered here cover every state RedrawAction can choose, plus noCom.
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
            bitmapEntries.Add("service");
            bitmapEntries.Add("deviceDamage");
        }

        /// <summary>
        /// Without a bound device the base tooltip is used. Otherwise three lines are always
        /// present: name, loop number and element number. A zone line is added only for ZoneNb
        /// above 0, and an "Element" line only for a non-empty DeviceType. ZonesHelper wraps the
        /// finished text in a ToolTip.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                string toolTipText = "";
                toolTipText = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + System.Environment.NewLine
                    + dictionary.Instance["Loop number"] + ": " + ((PolonADC4001_6000)_AppObject).LoopNb.ToString() + System.Environment.NewLine
                    + dictionary.Instance["Element number"] + ": " + ((PolonADC4001_6000)_AppObject).Nb.ToString();
                if (((PolonADC4001_6000)_AppObject).ZoneNb > 0)
                {
                    toolTipText += System.Environment.NewLine
                        + dictionary.Instance["Zone number"] + ": " + ((PolonADC4001_6000)_AppObject).ZoneNb.ToString();
                }
                if (!String.IsNullOrEmpty(((PolonADC4001_6000)_AppObject).DeviceType))
                {
                    toolTipText += System.Environment.NewLine
                        + dictionary.Instance["Element"] + ": " + ((PolonADC4001_6000)_AppObject).DeviceType;
                }

                return ZonesHelper.GetToolTip(toolTipText);
            }

            return base.GetToolTip();
        }

        /// <summary>
        /// Priority runs alarm, deviceOn, bypass, damage, deviceDamage, service, replace, test,
        /// then normal. The first active state wins, so an element in both service and test shows
        /// the service image.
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
