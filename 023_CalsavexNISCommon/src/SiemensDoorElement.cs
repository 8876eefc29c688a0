/*
 * Map element for a door: it registers door images, some under keys that differ from their file
 * names, and on redraw chooses one from the door's active states, defaulting to the closed image.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Windows.Media.Imaging;

    [Serializable]
    public class SiemensDoorElement : AlarmableElement, IImages
    {
        public SiemensDoorElement()
        {
            ImagePath = @"SiemensDoor\";
            ImageFolder = "Default";
        }

        public SiemensDoorElement(SiemensDoor door) : this()
        {
            appObject = door;
        }

        #region Override Methods
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("open");
            // The two-argument form binds a key to a differently named file.
            bitmapEntries.Add("openToLong", "openTooLong.png");
            bitmapEntries.Add("close", "closed.png");
            bitmapEntries.Add("blocked", "locked.png");
            bitmapEntries.Add("unblocked", "unlocked.png");
            bitmapEntries.Add("dcsub");
            bitmapEntries.Add("access", "cardAccess.png");
        }

        /// <summary>
        /// The idle door shows as closed.
        /// </summary>
        protected override BitmapImage NormalImage => ObtainImage("close");

        protected override void RedrawAction()
        {
            if (HasActive(State.alarm)) { SetImageSourceAsync(AlarmImage); return; }
            // Sabotage reuses the open-too-long image.
            if (HasActive(State.openToLong) || HasActive(State.sabotage)) { SetImageSourceAsync(ObtainImage("openToLong")); return; }
            if (HasActive(State.dcsub)) { SetImageSourceAsync(ObtainImage("dcsub")); return; }
            if (HasActive(State.open)) { SetImageSourceAsync(ObtainImage("open")); return; }
            if (HasActive(State.accessGranted)) { SetImageSourceAsync(ObtainImage("access")); return; }
            // Lock state is shown only when closed is also active; blocked wins over unblocked if
            // both are set, and a lock state without closed falls through to the closed image.
            if (HasActive(State.closed) && HasActive(State.Blocked)) { SetImageSourceAsync(ObtainImage("blocked")); return; }
            if (HasActive(State.closed) && HasActive(State.Unblocked)) { SetImageSourceAsync(ObtainImage("unblocked")); return; }
            SetImageSourceAsync(NormalImage);
        }
        #endregion
    }
}
