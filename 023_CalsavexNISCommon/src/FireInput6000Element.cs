/*
 * Shows a 6000-series fire input as an image that follows its active states, with a tooltip built
 * from the input's name and work mode. The constructors set the image folder and attach the input.
 * InitImages registers the image keys that ObtainImage can later ask for. DevChanged swaps in a
 * fresh copy of the same input, so the tooltip reads current WorkMode and ZoneNb values.
 * RedrawAction picks one image by a fixed order of state checks. GetInputStateDescription is
 * public and static, so it can also be used without an element.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using Translation;
using System.Windows;
using System.Windows.Controls;
using Logs;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireInput6000Element : AlarmableElement, IImages
    {
        public FireInput6000Element()
        {            
            ImagePath = "FireInput6000\\";
            ImageFolder = "Default";
        }
        public FireInput6000Element(Polon6000Input polon6000Input) : this()
        {
            appObject = polon6000Input;
        }
        /// <summary>
        /// Replaces the attached object only when the update is a Polon6000Input with the same Id.
        /// Updates for other objects, or arriving while nothing is attached, are ignored.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is Polon6000Input && _AppObject != null && _AppObject.Id==ob.Id)
            {
                _AppObject = ob;
            }
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("fireAlarm");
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
        /// Builds a name line, then a work-mode line. With no attached object it returns a tooltip
        /// built from an empty string.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                return ZonesHelper.GetToolTip(dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + Environment.NewLine +
                    dictionary.Instance["Work mode"] + ": " + GetInputStateDescription(((Polon6000Input)_AppObject).WorkMode) + GetZoneText());
            }

            return ZonesHelper.GetToolTip("");
        }
        /// <summary>
        /// Adds a line only when WorkMode is 3. For example, ZoneNb 5 gives a new line, the
        /// translated "Zone number", then ": 5". Any other mode gives an empty string, so the
        /// tooltip ends at the work-mode line.
        /// </summary>
        private string GetZoneText()
        {
            string s = "";
            if (_AppObject!=null && ((Polon6000Input)_AppObject).WorkMode == 3)
            {
                s = Environment.NewLine + dictionary.Instance["Zone number"] + ": " + ((Polon6000Input)_AppObject).ZoneNb.ToString();
            }
            return s;
        }
        /// <summary>
        /// Maps work modes 0 to 3 to translated texts; any other value gives an empty string.
        /// </summary>
        public static string GetInputStateDescription(int val)
        {

            string s = "";
            if (val == 0)
            {
                s = dictionary.Instance["Inactive Input"];
            }
            else if (val == 1)
            {
                s = dictionary.Instance["Activation control"];
            }
            else if (val == 2)
            {
                s = dictionary.Instance["State control"];
            }
            else if (val == 3)
            {
                s = dictionary.Instance["Fire alarm"];
            }
            return s;
        }
        protected override BitmapImage AlarmImage => ObtainImage("fireAlarm");
        /// <summary>
        /// The first active state in this order wins: alarm, deviceOn, bypass, damage,
        /// deviceDamage, service, replace, test. An input in both alarm and bypass shows the alarm
        /// image. With none active it shows NormalImage.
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
