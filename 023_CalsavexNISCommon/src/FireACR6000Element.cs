/*
 * Displays a Polon ACR4001/6000 device as an alarmable image element, with its pictures taken from
 * FireACR6000\Default. DevChanged swaps in a fresh device object when the Id matches. GetToolTip
 * builds a translated, multi-line description from the device's loop, element and zone numbers and
 * its device type. RedrawAction maps the device's active states to one image using a fixed
 * priority order.
 */
using System;
using System.Windows.Controls;

using DorsaTor.Essential;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireACR6000Element : AlarmableElement, IImages
    {
        public FireACR6000Element()
        {
            ImagePath = @"FireACR6000\";
            ImageFolder = "Default";
        }

        public FireACR6000Element(PolonACR4001_6000 polonACR4001_6000)
            : this()
        {
            appObject = polonACR4001_6000;
        }

        /// <summary>
        /// Unlike the controller element, this method does not call the base. A new object replaces
        /// the current one only if it is a PolonACR4001_6000 with the same Id and a device is
        /// already bound.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if(ob is PolonACR4001_6000 && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }
        /// <summary>
        /// Each state that RedrawAction can choose is registered here as an image key, along with
        /// noCom.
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
        /// Falls back to the base tooltip when no device is bound. Otherwise the labels are
        /// translated, and the zone and device-type lines are optional. For example, a device named
        /// "D1" on loop 2, element 15, zone 0 with an empty device type yields just three lines:
        /// name, loop number 2 and element number 15. A zone of 3 would add a fourth line.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if(_AppObject != null)
            {
                string toolTipText = "";
                toolTipText = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + System.Environment.NewLine
                    + dictionary.Instance["Loop number"] + ": " + ((PolonACR4001_6000)_AppObject).LoopNb.ToString() + System.Environment.NewLine
                    + dictionary.Instance["Element number"] + ": " + ((PolonACR4001_6000)_AppObject).Nb.ToString();
                // Zone 0 or below counts as no zone, so that line is left out.
                if(((PolonACR4001_6000)_AppObject).ZoneNb > 0)
                {
                    toolTipText += System.Environment.NewLine
                        + dictionary.Instance["Zone number"] + ": " + ((PolonACR4001_6000)_AppObject).ZoneNb.ToString();
                }
                if (!String.IsNullOrEmpty(((PolonACR4001_6000)_AppObject).DeviceType))
                {
                    toolTipText += System.Environment.NewLine
                        + dictionary.Instance["Element"] + ": " + ((PolonACR4001_6000)_AppObject).DeviceType;
                }

                return ZonesHelper.GetToolTip(toolTipText);
            }

            return base.GetToolTip();
        }

        /// <summary>
        /// Priority runs alarm, deviceOn, bypass, damage, deviceDamage, service, replace, test,
        /// then normal. Only the first active state is shown, so a device that is both bypassed and
        /// damaged shows the bypass image.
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
