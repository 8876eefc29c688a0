/*
 * Draws a Polon6000ROP device as one picture chosen by state priority, and builds a tooltip from
 * its name, loop, element, zone and device-type data. DevChanged keeps the held device current
 * when an updated copy with the same Id arrives, so later tooltips show its new values. When no
 * device is held, the tooltip falls back to the base one.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ROP6000Element : AlarmableTestableElement, IImages
    {
        public ROP6000Element()
            : base()
        {
            ImagePath = "ROP6000\\";
            ImageFolder = "Default";
        }

        public ROP6000Element(Polon6000ROP polon6000ROP)
            : this()
        {
            appObject = polon6000ROP;
        }

        public override void DevChanged(AppObject ob)
        {
            // Ignores updates for other device types, and does nothing while no device is held or
            // the Id differs.
            if (ob is Polon6000ROP && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }

        protected override System.Windows.Controls.ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                var toolTipText = "";
                // Name, loop number and element number are always included, each label passed
                // through the translation dictionary and the lines joined with
                // Environment.NewLine.
                toolTipText = Translation.dictionary.Instance[Translation.Texts.Name] + ": " + _AppObject.Name + Environment.NewLine +
                              Translation.dictionary.Instance["Loop number"] + ": " + ((Polon6000ROP)_AppObject).LoopNb.ToString() + Environment.NewLine +
                              Translation.dictionary.Instance["Element number"] + ": " + ((Polon6000ROP)_AppObject).Nb.ToString();
                
                // Zero means no zone; e.g. ZoneNb 0 omits the zone line, while ZoneNb 3 appends a
                // translated "Zone number: 3" line.
                if (((Polon6000ROP)_AppObject).ZoneNb > 0)
                {
                    toolTipText += Environment.NewLine + Translation.dictionary.Instance["Zone number"] + ": " + ((Polon6000ROP)_AppObject).ZoneNb.ToString();
                }
                // A null or empty device type omits the element line.
                if (!string.IsNullOrEmpty(((Polon6000ROP)_AppObject).DeviceType))
                {
                    toolTipText += Environment.NewLine + Translation.dictionary.Instance["Element"] + ": " + ((Polon6000ROP)_AppObject).DeviceType;
                }
                // ZonesHelper turns the finished text into the ToolTip control.
                return ZonesHelper.GetToolTip(toolTipText);
            }
            else
            {
                return base.GetToolTip();
            }
        }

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

        protected override void RedrawAction()
        {
            // First match wins: alarm, deviceOn, bypass, damage, deviceDamage, service, replace,
            // test; e.g. a bypassed device that is also damaged shows bypass.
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
