/*
 * Shows a partition as one image picked from its state. RedrawAction checks the states in a fixed
 * order of priority, and NormalImage stands for the unarmed picture.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PartitionElement : AlarmableElement, IImages
    {
        public PartitionElement()
        {
            ImagePath = "Partition\\";
            ImageFolder = "Default";
        }

        public PartitionElement(Partition partition)
            : this()
        {
            appObject = partition;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("unarmed");
            // This key uses an explicit file name, notready.png, which differs from the key's
            // spelling.
            bitmapEntries.Add("notReady", "notready.png");
            bitmapEntries.Add("entry");
            bitmapEntries.Add("exit");
            bitmapEntries.Add("bypass");
        }

        protected override BitmapImage NormalImage
        {
            get
            {
                // The unarmed picture serves as the normal image, so anything that reads
                // NormalImage gets unarmed.
                return ObtainImage("unarmed");
            }
        }

        protected override void RedrawAction()
        {
            // The order is entry delay, exit delay, not ready, alarm, bypass, armed, then unarmed.
            // An armed partition in alarm shows the alarm image. During an entry delay even an
            // alarm shows the entry image.
            if (HasActive(State.entryDelay))
            {
                SetImageSourceAsync(ObtainImage("entry"));
                return;
            }
            if (HasActive(State.exitDelay))
            {
                SetImageSourceAsync(ObtainImage("exit"));
                return;
            }
            if (HasActive(State.notReady))
            {
                SetImageSourceAsync(ObtainImage("notReady"));
                return;
            }
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
                return;
            }
            if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
                return;
            }
            if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
                return;
            }
        }
    }
}
