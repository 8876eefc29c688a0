/*
 * Picks the picture for an ASSA controller from its active states and keeps its bound object
 * current when a changed object with the same Id arrives. The image files come from the
 * "AssaController\" path and "Default" folder, and InitImages registers the keys that RedrawAction
 * asks for.
 */
using System;

namespace Calsavex.NIS.Common
{
        [Serializable]
    public class AssaControllerElement : ImageDeviceElement, IImages
    {     
        /// <summary>
        /// Checks run in priority order and stop at the first match, so sabotage wins over damage,
        /// and "normal" is shown only when neither is active.
        /// </summary>
        protected override void RedrawAction()
        {
            if (this.HasActive(State.sabotage))
            {
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
                return;
            }
            if (this.HasActive(State.damage))
            {
                this.SetImageSourceAsync(this.ObtainImage("damage"));
                return;
            }

            this.SetImageSourceAsync(this.ObtainImage("normal"));
        }

        public AssaControllerElement()
            :base()
        {
            this.ImagePath = @"AssaController\";
            this.ImageFolder = "Default";            
        }

        protected override void InitImages()
        {
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("sabotage");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("damage");
        }

        #region Implements inherited IAppObjectHandler
        /// <summary>
        /// The stored object is replaced only when its Id equals the incoming one. A null argument
        /// or another device's update is ignored.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob != null)
            {
                if (this._AppObject?.Id == ob.Id)
                {
                    this._AppObject = ob;
                }
            }
        }
        #endregion

        public AssaControllerElement(Calsavex.NIS.Common.AssaController controler)
        : this()
        {
            this.appObject = controler;
        }
    }
}
