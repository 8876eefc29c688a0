/*
 * Shows a group of phones as an image element on the plan. It registers only the noCom and normal
 * images and draws the normal one on redraw. When the bound object is a UnitePhoneGroup, the
 * tooltip shows the group's name and number. DevChanged swaps in updated copies of the same object
 * and rebuilds that tooltip on the dispatcher.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента группы телефонных аппаратов модуля Ascom
    /// </summary>
    [Serializable]
    public class AscomUnitePhoneGroupDeviceElement : AlarmableElement, IImages
    {
        public AscomUnitePhoneGroupDeviceElement() : base()
        {
            ImagePath = "Ascom\\Unite\\PhoneGroup\\";
            ImageFolder = "Default";
        }

        public AscomUnitePhoneGroupDeviceElement(UnitePhoneGroup s) : this()
        {
            appObject = s;
        }

        protected override void InitImages()
        {
            // Only these two keys are registered, so ObtainImage is asked for "normal" alone.
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
        }

        protected override ToolTip GetToolTip()
        {
            // Without a bound UnitePhoneGroup the tooltip holds only the translated "Name" label.
            string UnitePhoneGroupToolTip = dictionary.Instance["Name"];

            if (_AppObject != null)
            {
                UnitePhoneGroup phoneGroup = _AppObject as UnitePhoneGroup;
                if (phoneGroup != null)
                {
                    UnitePhoneGroupToolTip = dictionary.Instance["Name"] + ": " + _AppObject.Name + Environment.NewLine +
                                             dictionary.Instance["Phone number"] + ":" + phoneGroup.PhoneNumber;
                }
            }

            return ZonesHelper.GetToolTip(UnitePhoneGroupToolTip);
        }

        public override void DevChanged(AppObject ob)
        {
            // The Id test means an update for a different object leaves this element untouched,
            // and a null bound object blocks any update.
            if (_AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
                if (_AppObject != null && WPFElement != null)
                {
                    Tools.DispatcherBeginInvoke(() => { WPFElement.ToolTip = GetToolTip(); }, DispatcherPriority.Normal);
                }
            }
        }

        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }
    }
}
