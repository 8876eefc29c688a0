/*
 * Shows a Kantech partition as an image that follows its active states. The constructors set the
 * image folder and attach the partition. NormalImage is the "unarmed" image.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using Translation;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KantechPartitionElement : AlarmableElement, IImages
    {
        public KantechPartitionElement()
        {
            ImagePath = "KantechPartition\\";
            ImageFolder = "Default";
        }
        public KantechPartitionElement(KantechPartition partition) : this()
        {
            appObject = partition;
        }
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("unarmed");
            bitmapEntries.Add("entry");
            bitmapEntries.Add("exit");
        }
        protected override BitmapImage NormalImage => ObtainImage("unarmed");

        /// <summary>
        /// Entry and exit delays are checked before alarm, so a partition counting down an entry
        /// delay shows "entry" even if alarm is also active. After those come alarm and armed, and
        /// "unarmed" when nothing is active.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.entryDelay))
            {
                SetImageSourceAsync(ObtainImage("entry"));
            }
            else if (HasActive(State.exitDelay))
            {
                SetImageSourceAsync(ObtainImage("exit"));
            }
            else if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
