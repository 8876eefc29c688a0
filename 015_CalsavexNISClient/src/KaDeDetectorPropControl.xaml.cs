/*
 * Edits a detector's name and number and writes each change straight into the detector object.
 * NewDevices rejects the detector when another one under the same parent already has its number,
 * and otherwise returns it alone in a list.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class KaDeDetectorPropControl : UserControl, INewDevice
    {
        private KaDeDetectorBase _Detector
        {
            set
            {
                this.DataContext = value;
                detector = value;
                nTextBoxName.Value = detector.Name;
                nUpDownNb.Value = detector.DetectorNb;

                // A detector that already has a nonzero number keeps it; only a detector that
                // starts at 0 can have its number edited.
                if (detector.DetectorNb != 0) nUpDownNb.IsEnabled = false;
            }
        }

        public KaDeDetectorPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
        }

        private KaDeDetectorBase detector;
        private List<AppObject> devices;

        public KaDeDetectorPropControl(KaDeDetectorBase detector, List<AppObject> devices)
            : this()
        {
            _Detector = detector;
            this.devices = devices;
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            detector.Name = nTextBoxName.Value;
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            detector.DetectorNb = (int)nUpDownNb.Value;
        }

        #region INewDevice Members

        public List<AppObject> NewDevices
        {
            get
            {
                // Example: if a detector numbered 3 under the same ParentId is already in the
                // list, a new detector numbered 3 gets a message and null. Number 4 is returned
                // alone in a list.
                if (devices.Cast<AppObject>()
                    .Where(ob => ob is KaDeDetectorBase && ((KaDeDetectorBase)ob).ParentId == detector.ParentId &&
                        ((KaDeDetectorBase)ob).DetectorNb == detector.DetectorNb).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"],
                        System.Windows.MessageBoxButton.OK);
                    return null;
                }
                return new List<AppObject> { detector };
            }
        }
        #endregion
    }
}
