/*
 * Shows a 6000-series fire output as an image that follows its active states. The constructors set
 * the image folder and attach the output, and InitImages registers the keys that ObtainImage can
 * ask for. DevChanged swaps in updated copies of the same output. There is no alarm image, and
 * RedrawAction falls back to "off".
 */
using System;
using System.Xml.Serialization;
using Translation;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireOutput6000Element : ImageDeviceElement, IImages
    {
        /// <summary>
        /// The first active state in this order wins: deviceOn, bypass, damage, deviceDamage,
        /// service, replace, on, test. With none active it shows "off". For example, an output that
        /// is both on and bypassed shows "bypass".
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
            bitmapEntries.Add("replace");
            bitmapEntries.Add("service");
            bitmapEntries.Add("deviceDamage");
            bitmapEntries.Add("on");
            bitmapEntries.Add("off");
        }
        public FireOutput6000Element()
        {
            ImagePath = "FireOutput6000\\";
            ImageFolder = "Default";
        }
        /// <summary>
        /// Replaces the attached object only with a Polon6000Output of the same Id. Other updates
        /// are ignored.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is Polon6000Output && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }
        public FireOutput6000Element(Polon6000Output polon6000Output) : this()
        {
            appObject = polon6000Output;
        }
    }
}
