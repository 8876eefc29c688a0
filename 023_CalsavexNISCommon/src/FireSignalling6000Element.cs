/*
 * Shows a 6000-series signalling element on a loop as an image that follows its active states. The
 * tooltip lists name, loop and element number, and adds the zone and device type when present.
 * Constructors set the image folder and attach the element. DevChanged replaces it with updated
 * copies of the same element, so the tooltip shows current values. RedrawAction falls back to
 * "off" when no checked state is active.
 */
using System;
using System.Xml.Serialization;
using Translation;
using System.Windows;
using System.Windows.Controls;
using Logs;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireSignalling6000Element : ImageDeviceElement, IImages
    {
        /// <summary>
        /// The first active state in this order wins: deviceOn, bypass, damage, deviceDamage,
        /// service, replace, on, test. With none active it shows "off".
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.deviceOn))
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
            else if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
            }
            else if (HasActive(State.test))
            {
                SetImageSourceAsync(ObtainImage("test"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("off"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("test");
            bitmapEntries.Add("deviceOn");
            bitmapEntries.Add("on");
            bitmapEntries.Add("off");
            bitmapEntries.Add("replace");
            bitmapEntries.Add("service");
            bitmapEntries.Add("deviceDamage");
        }
        public FireSignalling6000Element()
        {
            ImagePath = "FireSignalling6000\\";
            ImageFolder = "Default";
        }
        /// <summary>
        /// Reads the attached object through Polon6000BaseLinearElement, the type whose loop,
        /// number, zone and device type fields it needs. For example, loop 1, element 7 and zone 0
        /// give three lines with no zone line.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                string toolTip = "";
                toolTip = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + Environment.NewLine +
                    dictionary.Instance["Loop number"] + ": " + ((Polon6000BaseLinearElement)_AppObject).LoopNb.ToString() + Environment.NewLine +
                    dictionary.Instance["Element number"] + ": " + ((Polon6000BaseLinearElement)_AppObject).Nb.ToString();
                // A zone number of 0 or below is left out of the tooltip.
                if (((Polon6000BaseLinearElement)_AppObject).ZoneNb > 0)
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Zone number"] + ": " + ((Polon6000BaseLinearElement)_AppObject).ZoneNb.ToString();
                }
                if (!string.IsNullOrEmpty(((Polon6000BaseLinearElement)_AppObject).DeviceType))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Element"] + ": " + ((Polon6000BaseLinearElement)_AppObject).DeviceType;
                }
                return ZonesHelper.GetToolTip(toolTip);
            }
            // With nothing attached the base class supplies the tooltip.
            return base.GetToolTip();
        }
        public FireSignalling6000Element(Polon6000LinearElement polon6000LinearElement) : this()
        {
            appObject = polon6000LinearElement;
        }
        /// <summary>
        /// Only a Polon6000LinearElement with the same Id replaces the attached object.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is Polon6000LinearElement && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }
    }
}
