/*
 * Shows an output as an image element on the plan; its two constructors bind it to either a
 * CDGOutput or a CDGMagOutput. It shows the "on" image while the on state is active and the normal
 * image otherwise.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента выхода модуля CDG.
    /// </summary>
    [Serializable]
    public class CDGOutputElement : ImageDeviceElement, IImages
    {
        public CDGOutputElement():base()
        {
            ImagePath = "CDG\\Output\\";
            ImageFolder = "Default";
        }
        public CDGOutputElement(CDGOutput inp) : this()
        {
            _AppObject = inp;
        }

        public CDGOutputElement(CDGMagOutput inp) : this()
        {
            _AppObject = inp;
        }

        protected override void RedrawAction()
        {
            // Only the on state is looked at here, so alarm or damage states do not change the
            // picture.
            if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("on");
            bitmapEntries.Add("normal");
        }

        public override void DevChanged(AppObject ob)
        {
            // An update with the bound object's Id replaces it and refreshes the tooltip on the
            // dispatcher thread.
            if(_AppObject?.Id == ob.Id)
            {
                _AppObject = ob;
                if (_AppObject != null && WPFElement != null)
                {
                    Tools.DispatcherBeginInvoke(() => { WPFElement.ToolTip = GetToolTip(); }, DispatcherPriority.Normal);
                }
            }
        }
    }
}
