/*
 * Shows a phone as an image element on the plan. It registers normal, alarm and damage images plus
 * several presence-status images, and picks one per redraw by a fixed priority. Its tooltip
 * carries the phone's name and number. DevChanged replaces the bound object when an update with
 * the same Id arrives and rebuilds the tooltip through the dispatcher, because WPF controls may
 * only be touched on their own thread.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента телефонного аппарата модуля Ascom
    /// </summary>
    [Serializable]
    public class AscomUnitePhoneDeviceElement : AlarmableElement, IImages
    {
        public AscomUnitePhoneDeviceElement() : base()
        {
            ImagePath = "Ascom\\Unite\\Phone\\";
            ImageFolder = "Default";
        }

        public AscomUnitePhoneDeviceElement(UnitePhone s) : this()
        {
            appObject = s;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            // Status images name their files explicitly, and key and file differ in places:
            // doNotDisturb loads notDisturb.png and inStorageRack loads inStorage.png.
            bitmapEntries.Add("present", "present.png");
            bitmapEntries.Add("busy", "busy.png");
            bitmapEntries.Add("generalAbsent", "generalAbsent.png");
            bitmapEntries.Add("doNotDisturb", "notDisturb.png");
            bitmapEntries.Add("absent", "absent.png");
            bitmapEntries.Add("onMeeting", "onMeeting.png");
            bitmapEntries.Add("inStorageRack", "inStorage.png");
        }

        protected override ToolTip GetToolTip()
        {
            // Falls back to the bare translated "Name" label when nothing is bound or the bound
            // object is not a UnitePhone.
            string UnitePhoneToolTip = dictionary.Instance["Name"];

            if (_AppObject != null)
            {
                UnitePhone phone = _AppObject as UnitePhone;
                if (phone != null)
                {
                    // Example: a phone named "Desk 1" with number 204 gives two lines, "Name: Desk
                    // 1" and "Phone number:204", with translated labels and no space after the
                    // second colon.
                    UnitePhoneToolTip = dictionary.Instance["Name"] + ": " + _AppObject.Name + Environment.NewLine +
                                        dictionary.Instance["Phone number"] + ":" + phone.PhoneNumber;
                }
            }

            return ZonesHelper.GetToolTip(UnitePhoneToolTip);
        }

        public override void DevChanged(AppObject ob)
        {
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
            // Checks run in the order alarm, damage, then the presence statuses, and the first
            // active state chooses the image. An alarm therefore hides any presence status, and a
            // phone that is both busy and absent shows busy.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.present))
            {
                SetImageSourceAsync(ObtainImage("present"));
            }
            else if (HasActive(State.busy))
            {
                SetImageSourceAsync(ObtainImage("busy"));
            }
            else if (HasActive(State.generalAbsent))
            {
                SetImageSourceAsync(ObtainImage("generalAbsent"));
            }
            else if (HasActive(State.doNotDisturb))
            {
                SetImageSourceAsync(ObtainImage("doNotDisturb"));
            }
            else if (HasActive(State.absent))
            {
                SetImageSourceAsync(ObtainImage("absent"));
            }
            else if (HasActive(State.onMeeting))
            {
                SetImageSourceAsync(ObtainImage("onMeeting"));
            }
            else if (HasActive(State.inStorageRack))
            {
                SetImageSourceAsync(ObtainImage("inStorageRack"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }
    }
}
