/*
 * Shows an input as an image element on the plan. It registers seven images and on each redraw
 * shows the one for the highest-priority active state. DevChanged takes updated copies of the
 * bound input and refreshes its tooltip on the dispatcher.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента входа модуля CDG.
    /// </summary>
    [Serializable]
    public class CDGInputElement : AlarmableElement, IImages
    {
        public CDGInputElement():base()
        {
            ImagePath = "CDG\\Input\\";
            ImageFolder = "Default";
        }

        public CDGInputElement(CDGInput inp) : this()
        {
            _AppObject = inp;
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("on");
            bitmapEntries.Add("deviceOn");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("deviceChangeState");
            bitmapEntries.Add("damage");
        }

        protected override void RedrawAction()
        {
            // Priority runs alarm, deviceChangeState, damage, deviceOn, on, then normal. For
            // example, an input with both damage and on active shows the damage image.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.deviceChangeState))
            {
                SetImageSourceAsync(ObtainImage("deviceChangeState"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.deviceOn))
            {
                SetImageSourceAsync(ObtainImage("deviceOn"));
            }
            else if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }

        public override void DevChanged(AppObject ob)
        {
            // The update is ignored unless it carries the bound input's Id. The tooltip then comes
            // from the base GetToolTip, since this class does not override it.
            if (_AppObject?.Id == ob.Id)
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
