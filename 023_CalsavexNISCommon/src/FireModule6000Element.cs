/*
 * Shows a fire central module on a synoptic by choosing between a damage image and a normal image
 * according to the module's state.
 */
using Calsavex.NIS.Common.Essential;
using System.Xml.Serialization;
using Utilities.Enums;
using System;
using System.Security.Cryptography;
using DorsaTor.Essential;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Represents visual appearance of a central control unit on synoptics
    /// </summary>
    [Serializable()]
    public class FireModule6000Element : ImageDeviceElement, IImages
    {

        protected override void RedrawAction()
        {
            // Damage wins over every other state; anything else, including no active state, shows
            // the normal image.
            if (this.HasActive(State.damage))
            {
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else
            {
                this.SetImageSourceAsync(this.ObtainImage("normal"));
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
        }

        public FireModule6000Element() : base()
        {
            // Image names registered in InitImages are looked up under this path and folder.
            this.ImagePath = "FireModule6000\\";
            this.ImageFolder = "Default";
        }

        public override void DevChanged(AppObject ob)
        {
            // The held object is replaced only by an object of the matching type with the same Id;
            // if no object is held, updates are ignored.
            if (ob is Polon6000CentralModule && this._AppObject != null && this._AppObject.Id == ob.Id)
            {
                this._AppObject = ob;
            }
        }

        public FireModule6000Element(Polon6000CentralModule polon6000CentralModule)
            : this()
        {
            appObject = polon6000CentralModule;
        }
    }
}
