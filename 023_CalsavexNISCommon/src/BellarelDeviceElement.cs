using System;
using System.Windows.Controls;
using Translation;
using System.Windows;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Map element for a perimeter device; picks one icon per redraw from alarm, damage, tamper or
    /// normal state.
    /// </summary>
    [Serializable]
    public class BellarelDeviceElement : AlarmableElement, IImages
    {
        public BellarelDeviceElement()
        {
            ImagePath = @"Bellarel\BellarelDevice\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// The detector becomes the bound app object; the tooltip later casts it to BellarelDevice.
        /// </summary>
        public BellarelDeviceElement(BellarelDevice detector)
            : this()
        {
            appObject = detector;
        }

        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        {
            get { return ObtainImage("normal"); }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("tamper");
        }

        /// <summary>
        /// Adopts the newer object only when it is a BellarelDevice with the same Id that IsTheSame
        /// accepts, so the tooltip cast stays valid.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            base.DevChanged(ob);

            if (ob is BellarelDevice && _AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// An unbound element gets an empty tooltip rather than failing on the cast.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                // DeviceType is cast to the Bellarel enum only to look up its description text.
                return ZonesHelper.GetToolTip(_AppObject.Name + Environment.NewLine +
                        Texts.DeviceAddress + ": " + ((BellarelDevice)_AppObject).DeviceAddress.ToString() + Environment.NewLine +
                        Texts.Type + ": " + EnumHelper.Description((Bellarel.Enums.BellarelDeviceType)((BellarelDevice)_AppObject).DeviceType));
            }
            return ZonesHelper.GetToolTip("");
        }

        /// <summary>
        /// Order sets priority: alarm wins over damage, damage over tamper, and normal shows only
        /// when none is active.
        /// </summary>
        protected override void RedrawAction()
        {            
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                if (HasActive(State.damage))
                {
                    SetImageSourceAsync(ObtainImage("damage"));
                }
                else if (HasActive(State.tamper))
                {
                    SetImageSourceAsync(ObtainImage("tamper"));
                }
                else
                    SetImageSourceAsync(NormalImage);
            }
        }
    }
}
