/*
 * Shows a GalaxyRioModule as an image element on the plan, taking its images from the
 * GalaxyDCMModule folder. It registers alarm, sabotage, damage and normal images and draws one of
 * them by priority.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента RIO модуля Galaxy.
    /// </summary>
    [Serializable]
    public class GalaxyRioElement : AlarmableElement, IImages
    {
        public GalaxyRioElement() : base()
        {
            ImagePath = "GalaxyDCMModule\\";
            ImageFolder = "Default";
        }

        public GalaxyRioElement(GalaxyRioModule module) : this()
        {
            // DevChanged is not overridden here, so updates go through the base class.
            appObject = module;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("sabotage");
        }

        protected override void RedrawAction()
        {
            // Alarm outranks sabotage, which outranks damage; a module with both sabotage and
            // damage shows the sabotage image.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else if (HasActive(State.damage))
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
