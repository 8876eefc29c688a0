/*
 * Edits one SiemensDetector in a WPF form: the private _Detector setter copies the detector's
 * name, partition and number into the input controls, and each change handler writes the edited
 * value straight back into that same object. The devices list is only read, by checkElements and
 * NewDevices, to count detectors that share the edited detector's parent and number.
 */
namespace Calsavex.NIS.Client
{
    using Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Calsavex.NIS.Common;
    using Translation;

    /// <summary>
    /// Interaction logic for SiemensDetectorPropControl.xaml
    /// </summary>
    public partial class SiemensDetectorPropControl : UserControl,INewDevice
    {
        /// <summary>
        /// The object being edited; the handlers change it directly, so edits reach the caller's
        /// instance without a save step. Only the two-argument constructor assigns it.
        /// </summary>
        private SiemensDetector detector;

        private SiemensDetector _Detector
        {
            set
            {
                this.detector = value;
                this.nTextBoxName.Value = detector.Name;
                this.nUpDownPartitionNb.Value = this.detector.PartitionNb;
                this.nUpDownNb.Value = this.detector.DetectorNb;

            }
        }

        private List<AppObject> devices;

        public SiemensDetectorPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = dictionary.Instance["Name"];
            nUpDownPartitionNb.Title = dictionary.Instance["Partition"];
            nUpDownNb.Title = dictionary.Instance["Number"];
            fullSet.Content = dictionary.Instance["Full set"];
            partSetA.Content = dictionary.Instance["partSetA"];
            partSetB.Content = dictionary.Instance["partSetB"];
        }

        public SiemensDetectorPropControl(SiemensDetector detector, List<AppObject> devices) : this()
        {
            this._Detector = detector;
            this.DataContext = detector;
            this.devices = devices;
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.detector.Name = this.nTextBoxName.Value;
        }

        private void nUpDownPartitionNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            this.detector.PartitionNb = (int)this.nUpDownPartitionNb.Value;
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            this.detector.DetectorNb = (int)this.nUpDownNb.Value;
        }

        public bool checkElements()
        {
            // Only a detector whose parent in devices is a Siemens is checked; a missing parent
            // makes FirstOrDefault return null, which fails the is test, so the method returns
            // true.
            if (this.devices.Where(k => k.Id == detector.ParentId).FirstOrDefault() is Calsavex.NIS.Common.Siemens)
            {
                // Passes only when exactly one detector in devices has this ParentId and
                // DetectorNb, so the edited detector may itself be in the list; e.g. two detectors
                // under parent 5 both numbered 3 give a count of 2 and false.
                if (this.devices.Cast<AppObject>().Where(ob => ob is SiemensDetector && (ob as SiemensDetector).ParentId == this.detector.ParentId && (ob as SiemensDetector).DetectorNb == this.detector.DetectorNb).Count() == 1)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Unlike checkElements, any match rejects, so the detector must not already be in
                // devices; on a clash the user is warned and null is returned instead of a list.
                if (this.devices.Cast<AppObject>().Where(ob => ob is SiemensDetector && (ob as SiemensDetector).ParentId == this.detector.ParentId && (ob as SiemensDetector).DetectorNb == this.detector.DetectorNb).Any())
                {
                    MessageWindow.Show(dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK);
                    return null;
                }
                return new List<AppObject>() { this.detector };
            }
        }
    }
}
