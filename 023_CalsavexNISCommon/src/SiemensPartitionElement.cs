/*
 * Map element for a partition that shows alarm, full arming, part set A or part set B by that
 * priority, and the unarmed image otherwise.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Windows.Media.Imaging;

    [Serializable]
    public class SiemensPartitionElement : AlarmableElement, IImages
    {
        public SiemensPartitionElement()
        {
            ImagePath = @"SiemensPartition\";
            ImageFolder = "Default";
        }

        public SiemensPartitionElement(Partition partition) : this()
        {
            appObject = partition;
        }

        #region Override Methods
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("unarmed");
            bitmapEntries.Add("partSetA");
            bitmapEntries.Add("partSetB");
        }

        /// <summary>
        /// With no listed state active the partition is shown as unarmed, not with the base normal
        /// image.
        /// </summary>
        protected override BitmapImage NormalImage => ObtainImage("unarmed");

        protected override void RedrawAction()
        {
            // Alarm comes first, so a partition that is armed and in alarm shows the alarm image.
            if (HasActive(State.alarm)) { SetImageSourceAsync(AlarmImage); return; }
            if (HasActive(State.armed)) { SetImageSourceAsync(ObtainImage("armed")); return; }
            if (HasActive(State.partSetA)) { SetImageSourceAsync(ObtainImage("partSetA")); return; }
            if (HasActive(State.partSetB)) { SetImageSourceAsync(ObtainImage("partSetB")); return; }
            SetImageSourceAsync(NormalImage);
        }
        #endregion
    }
}
