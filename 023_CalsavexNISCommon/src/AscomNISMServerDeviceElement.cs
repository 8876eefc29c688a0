/*
 * Shows the NISM central server as an image from the Ascom\NISM\Central folder. It reuses
 * FireCentralElement but replaces its image keys, its alarm image and its redraw order.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AscomNISMServerDeviceElement : FireCentralElement
    {
        #region constructors

        public AscomNISMServerDeviceElement() : base()
        {
            ImagePath = "Ascom\\NISM\\Central" + "\\";
            ImageFolder = "Default";
        }

        public AscomNISMServerDeviceElement(AscomNismServer s) : this()
        {
            this.appObject = s;
        }

        #endregion constructors

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("damage");
        }

        protected override System.Windows.Media.Imaging.BitmapImage AlarmImage
        {
            get
            {
                return ObtainImage("alarm");
            }
        }

        /// <summary>
        /// Acts only when an object is already held and ob has the same Id, so updates for other
        /// devices are ignored. In that case ob must be non-null, because its Id is read. Only the
        /// tooltip is refreshed, through Tools.DispatcherBeginInvoke at Normal priority.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (this._AppObject != null && this._AppObject.Id == ob.Id)
            {
                _AppObject = ob;
                if (_AppObject != null && WPFElement != null)
                {
                    Tools.DispatcherBeginInvoke(() =>
                    {
                        WPFElement.ToolTip = GetToolTip();
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// Alarm outranks damage. Otherwise NormalImage is shown, which this class does not
        /// override.
        /// </summary>
        protected override void RedrawAction()
        {
            var hasAlarm = HasActive(State.alarm);

            if (hasAlarm)
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                if (HasActive(State.damage))
                {
                    SetImageSourceAsync(ObtainImage("damage"));
                }
                else
                {
                    SetImageSourceAsync(NormalImage);
                }
            }
        }
    }
}
