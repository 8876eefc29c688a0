/*
 * Draws an ASSA door as one of several pictures chosen from its active states, and takes in
 * updated objects that carry the same Id. InitImages maps keys to files. Where only a key is
 * given, the file name is left to the base class. RedrawAction then picks one key per redraw.
 * Alarm-like states take precedence over the plain open/closed and locked/unlocked picture.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaDoorElement: AlarmableElement, IImages
    {
        public AssaDoorElement()
            : base()
        {
            this.ImagePath = @"AssaDoor\";
            this.ImageFolder = "Default";
        }

        public AssaDoorElement(Calsavex.NIS.Common.Door door)
            : this()
        {
            this.appObject = door;
        }

        /// <summary>
        /// The alarm-like states are tested first, in the order ForcedOpen, sabotage, damage, then
        /// openToLong. The first active one decides the image and ends the method. For example, a
        /// door that is both forced open and damaged shows "ForcedOpen".
        /// </summary>
        protected override void RedrawAction()
        {
            if (this.HasActive(State.ForcedOpen))
            {
                this.SetImageSourceAsync(this.ObtainImage("ForcedOpen"));
                return;
            }
            else if (this.HasActive(State.sabotage))
            {
                this.SetImageSourceAsync(this.ObtainImage("sabotage"));
                return;
            }
            else if (this.HasActive(State.damage))
            {
                this.SetImageSourceAsync(this.ObtainImage("damage"));
                return;
            }
            else if (this.HasActive(State.openToLong))
            {
                this.SetImageSourceAsync(this.ObtainImage("openTooLong"));
                return;
            }


            // With no alarm-like state active, the closed and locked flags choose among four
            // images. For example, not closed but locked gives "openLock". The last call is
            // reached only when closed is active and locked is not.
            if ((!this.HasActive(State.closed)) && (this.HasActive(State.locked)))
            {
                this.SetImageSourceAsync(this.ObtainImage("openLock"));
                return;
            }
            if (!this.HasActive(State.closed) && (!this.HasActive(State.locked)))
            {
                this.SetImageSourceAsync(this.ObtainImage("openUnlock"));
                return;
            }
            if (this.HasActive(State.closed) && (this.HasActive(State.locked)))
            {
                this.SetImageSourceAsync(this.ObtainImage("closeLock"));
                return;
            }

            this.SetImageSourceAsync(this.ObtainImage("closeUnlock"));
        }

        #region Implements inherited IAppObjectHandler
        /// <summary>
        /// The door object is swapped only when the incoming object has the same Id. Null input and
        /// updates for other devices leave it unchanged.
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


        protected override void InitImages()
        {
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("openLock", "open_lock.png");
            this.bitmapEntries.Add("openUnlock", "open_unlock.png");
            this.bitmapEntries.Add("openTooLong");
            this.bitmapEntries.Add("closeLock", "closed_lock.png");
            this.bitmapEntries.Add("closeUnlock", "closed_unlock.png");
            this.bitmapEntries.Add("sabotage");
            this.bitmapEntries.Add("damage");
            this.bitmapEntries.Add("ForcedOpen", "ForcedOpen.png");
        }
    }
}
