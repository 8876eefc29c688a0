/*
 * Shows a partition as an icon from the KantechRestPartition image set, where the unarmed picture
 * serves as the normal one. RedrawAction checks the entry and exit delays before alarm and armed.
 * DevChanged accepts only KantechRestPartition updates for the held object.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
    [System.Serializable()]
    public class KantechRestPartitionElement : AlarmableElement, IImages
    {
        public KantechRestPartitionElement()
        {
            ImagePath = "KantechRestPartition\\";
            ImageFolder = "Default";
        }
        public KantechRestPartitionElement(KantechRestPartition partition) : this()
        {
            appObject = partition;
        }
        /// <summary>
        /// Keeps the held object unless the update is a KantechRestPartition with the same Id that
        /// IsTheSame also matches.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            var device = ob as KantechRestPartition;
            if (device != null && _AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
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
        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        { 
            get 
            {
                return ObtainImage("unarmed");
            }
        }
        /// <summary>
        /// The delays outrank everything, so a partition with entryDelay active shows entry even
        /// while alarm is active. With no checked state active, it shows unarmed.
        /// </summary>
        protected override void RedrawAction()
        {           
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
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
                return;
            }           
            if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
                return;
            }
            SetImageSourceAsync(NormalImage);
        }
    }
}
