/*
 * Shows a 6000-series linear fire element as an image that follows its active states. Its tooltip
 * reports loop, element number and, when present, the zone and device type. The constructors set
 * the image folder and attach the element. DevChanged swaps in updated copies of the same element,
 * so the tooltip reads current values. NormalImage is the "off" image and AlarmImage is the
 * "fireAlarm" image, and RedrawAction chooses between these and the other state images.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using Translation;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireLinear6000Element : AlarmableTestableElement, IImages
    {
        public FireLinear6000Element()
        {
            ImagePath = "FireLinear6000\\";
            ImageFolder = "Default";
        }
        public FireLinear6000Element(Polon6000LinearElement polon6000LinearElement) : this()
        {
            appObject = polon6000LinearElement;
        }
        /// <summary>
        /// Accepts only a Polon6000LinearElement with the same Id as the attached one. Anything
        /// else leaves the attached object unchanged.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is Polon6000LinearElement && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// Always has name, loop number and element number lines, each translated. For example,
        /// loop 2, element 14, zone 3 and an empty DeviceType give four lines, with no "Element"
        /// line.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                string toolTip = "";
                toolTip = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + Environment.NewLine +
                    dictionary.Instance["Loop number"] + ": " + ((Polon6000LinearElement)_AppObject).LoopNb.ToString() + Environment.NewLine +
                    dictionary.Instance["Element number"] + ": " + ((Polon6000LinearElement)_AppObject).Nb.ToString();
                // Zone 0 or below is treated as no zone and left out.
                if(((Polon6000LinearElement)_AppObject).ZoneNb>0)
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Zone number"] + ": " + ((Polon6000LinearElement)_AppObject).ZoneNb.ToString();
                }
                // A null or empty DeviceType adds no line.
                if(!string.IsNullOrEmpty(((Polon6000LinearElement)_AppObject).DeviceType))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Element"] + ": " + ((Polon6000LinearElement)_AppObject).DeviceType;
                }
                return ZonesHelper.GetToolTip(toolTip);
            }
            // With no attached object the base class builds the tooltip.
            return base.GetToolTip();
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("fireAlarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("test");
            bitmapEntries.Add("deviceOn");
            bitmapEntries.Add("off");
            bitmapEntries.Add("replace");
            bitmapEntries.Add("service");
            bitmapEntries.Add("deviceDamage");
        }

        /// <summary>
        /// Without an active state the element shows "off".
        /// </summary>
        protected override BitmapImage NormalImage => ObtainImage("off");
        protected override BitmapImage AlarmImage =>ObtainImage("fireAlarm");

        /// <summary>
        /// The first active state in this order wins: alarm, deviceOn, bypass, damage,
        /// deviceDamage, service, replace, test. Otherwise it shows NormalImage, which is the "off"
        /// image here.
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
                SetImageSourceAsync( NormalImage);
            }
        }
    }
}
