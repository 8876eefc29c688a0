/*
 * Shows a LanControllerV4InputDigital as an image element on the plan. It shows noCom while
 * disconnected. When connected, it shows "open" if the on state is active and the normal picture
 * otherwise.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента “дискретный вход” контроллера LANController v4 модуля DS.   
    /// </summary>
    [Serializable]
    public class LanControllerV4InputDigitalElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            // Connection is checked first, so an active on state is not shown while the device is
            // disconnected.
            if (HasActive(State.connected))
            {
                if (HasActive(State.on))
                {
                    SetImageSourceAsync(ObtainImage("open"));
                }
                else
                {
                    SetImageSourceAsync(ObtainImage("connected"));
                }
            }
            else
            {
                SetImageSourceAsync(ObtainImage("noCom"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            // The "connected" key loads normal.png.
            bitmapEntries.Add("connected", "normal.png");
            bitmapEntries.Add("open", "open.png");
        }

        public LanControllerV4InputDigitalElement():base()
        {
            ImagePath = "LanControllerV4InputDigital\\";
            ImageFolder = "Default";
        }

        public LanControllerV4InputDigitalElement(LanControllerV4InputDigital l) : this()
        {
            appObject = l;
        }
    }
}
