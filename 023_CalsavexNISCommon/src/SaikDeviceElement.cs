/*
 * Shows a Saik device as a green image, either open or closed, or a red image for alarm. The
 * tooltip gives the device's name and type description.
 */
using Calsavex.NIS.Common.Saik;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikDeviceElement : AlarmableElement, IImages
    {
        protected override BitmapImage AlarmImage
        {
            get { return ObtainImage("alarm"); }
        }

        /// <summary>
        /// The open state picks opened; otherwise connected is used.
        /// </summary>
        protected override BitmapImage NormalImage
        {
            get
            {
                if (HasActive(State.open))
                {
                    return ObtainImage("opened");
                }

                return ObtainImage("connected");
            }
        }

        public SaikDeviceElement()
            : base()
        {
            ImagePath = @"Saik\Device\";
            ImageFolder = "Default";
        }

        public SaikDeviceElement(SaikDevice d)
            : this()
        {
            _AppObject = d;
        }

        /// <summary>
        /// Chooses only between opened and connected, based on the open state.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.open))
            {
                SetImageSourceAsync(ObtainImage("opened"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("connected"));
            }
        }

        /// <summary>
        /// Casts the held object to SaikDevice, so any other type throws InvalidCastException. With
        /// nothing held, the base tooltip is used.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                return ZonesHelper.GetToolTip(Translation.dictionary.Instance["Name"] + ": " + _AppObject.Name + Environment.NewLine +
                    Translation.dictionary.Instance["Type"] + ": " + ((SaikDevice)_AppObject).DeviceTypeDescription);
            }
            else
            {
                return base.GetToolTip();
            }
        }

        /// <summary>
        /// Device keys map to differently named files: connected to green, opened to greenOpen, and
        /// alarm to red.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("connected", "green.png");
            bitmapEntries.Add("opened", "greenOpen.png");
            bitmapEntries.Add("alarm", "red.png");
        }
    }
}
