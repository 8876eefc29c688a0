/*
 * Shows a server device as an image element on the plan. The constructors set the image folder and
 * bind the server object, and InitImages registers the image keys that the redraw may request.
 * RedrawAction chooses one image by state priority. DevChanged swaps in a newer copy of the bound
 * object with the same Id and refreshes the tooltip on the WPF dispatcher.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента Unite-сервера модуля Ascom
    /// </summary>
    [Serializable]
    public class AscomUniteDeviceElement : FireCentralElement, IImages
    {
        public AscomUniteDeviceElement() : base()
        {
            ImagePath = "Ascom\\Unite\\Central\\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Overrides the base alarm image so that it is looked up by the "alarm" key in this
        /// element's own image folder.
        /// </summary>
        protected override BitmapImage AlarmImage => ObtainImage("alarm");

        public AscomUniteDeviceElement(UniteServer s) : this()
        {
            appObject = s;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("damage");
        }

        public override void DevChanged(AppObject ob)
        {
            // Only an update for the object this element is already bound to is taken; updates for
            // any other object, or for an element with nothing bound, are ignored.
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
            // Alarm wins over damage, and with neither active the normal image is shown.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }
    }
}
