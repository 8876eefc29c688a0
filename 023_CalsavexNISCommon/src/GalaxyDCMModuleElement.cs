/*
 * Shows a GalaxyDCMModule on a synoptic, picking one image from the module's active states in a
 * fixed order.
 */
using Calsavex.NIS.Common.Essential;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Represents visual appearance of a central control unit on synoptics
    /// </summary>
    [Serializable()]
    public class GalaxyDCMModuleElement : AlarmableElement, IImages
    {
        public GalaxyDCMModuleElement() : base()
        {
            this.ImagePath = "GalaxyDCMModule\\";
            this.ImageFolder = "Default";
        }

        public GalaxyDCMModuleElement(GalaxyDCMModule module) : this()
        {
            this.appObject = module;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("normal");
            // RedrawAction fetches the sabotage and damage images by these names.
            bitmapEntries.Add("damage");
            bitmapEntries.Add("sabotage");
        }

        protected override void RedrawAction()
        {
            // States are checked in priority order: alarm, then sabotage, then damage. The first
            // active one decides, so a module in both alarm and damage shows the alarm image.
            if (this.HasActive(State.alarm))
            {
                // The alarm and normal images come from the inherited AlarmableElement properties
                // rather than from ObtainImage.
                this.SetImageSourceAsync(AlarmImage);
            }
            else if (this.HasActive(State.sabotage))
            {
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
            }
            else if (this.HasActive(State.damage))
            {
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else
            {
                this.SetImageSourceAsync(NormalImage);
            }
        }
    }
}
