/*
 * Shows a door as an icon from the CaltetoDoor image set. RedrawAction picks it from the alarm,
 * open-too-long, offline, emergency, open, sabotage and initializing states. InitImages registers
 * nine keys. Most are registered by name alone, while close names closed.png explicitly and serves
 * as the normal picture.
 */
using Calsavex.NIS.Common.Essential.Visualization;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
    public class CaltetoDoorElement : AlarmableElement, IImages
    {
        public CaltetoDoorElement()
        {
            ImagePath = "CaltetoDoor\\";
            ImageFolder = "Default";
        }
        public CaltetoDoorElement(CaltetoDoor door) : this()
        {
            appObject = door;
        }
        /// <summary>
        /// The closed picture is the normal one, so a door with none of the checked states shows
        /// closed.
        /// </summary>
        protected override BitmapImage NormalImage { get { return ObtainImage("close"); } }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("init");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("open");
            bitmapEntries.Add("openTooLong");
            bitmapEntries.Add("close", "closed.png");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("lockedClosed");
            bitmapEntries.Add("lockedOpened");
        }
        /// <summary>
        /// Order matters because the first match wins. Alarm and open-too-long outrank offline, so
        /// a door in alarm shows the alarm picture even when offline. Emergency open outranks plain
        /// open, and sabotage uses the damage picture.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
                return;
            }
            if (HasActive(State.openToLong))
            {
                SetImageSourceAsync(ObtainImage("openTooLong"));
                return;
            }
            if (HasActive(State.offline))
            {
                SetImageSourceAsync(ObtainImage("noCom"));
                return;
            }
            if (HasActive(State.emergency_open))
            {
                SetImageSourceAsync(ObtainImage("lockedOpened"));
                return;
            }
            if (HasActive(State.open))
            {
                SetImageSourceAsync(ObtainImage("open"));
                return;
            }
            if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
                return;
            }
            if (HasActive(State.emergency_close))
            {
                SetImageSourceAsync(ObtainImage("lockedClosed"));
                return;
            }
            if (HasActive(State.initializing))
            {
                SetImageSourceAsync(ObtainImage("init"));
                return;
            }
            SetImageSourceAsync(NormalImage);
        }
    }
}
