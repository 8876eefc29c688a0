/*
 * Edits the name and number of a multi detector and shows its partitions as read-only text. Event
 * handlers write name and number changes straight into the detector object. That object is
 * therefore already changed before NewDevices is read. NewDevices refuses the detector when the
 * device list already holds a DetectorMulti with the same ParentId and DetectorNb.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class DetectorMultiPropControl : UserControl, INewDevice
    {
        private DetectorMulti detector;
        private List<AppObject> devices;

        private DetectorMulti Detector
        {
            set
            {
                // The field is assigned before the boxes are filled, so any change handler fired
                // by these assignments already has a detector to write into.
                this.detector = value;
                this.nTextBoxName.Value = detector.Name;
                // Partitions 1, 3 and 4 show as "1, 3, 4".
                this.nPartitionsLabel.Text = String.Join(", ", detector.Partitions);
                this.nUpDownNb.Value = detector.DetectorNb;
            }
        }

        public DetectorMultiPropControl()
        {
            InitializeComponent();

            this.nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            this.nPartitionsLabel.Title = Translation.dictionary.Instance["Areas"];
            this.nUpDownNb.Title = Translation.dictionary.Instance["Number"];
        }

        public DetectorMultiPropControl(DetectorMulti detector, List<AppObject> devices) : this()
        {
            this.Detector = detector;
            DataContext = detector;
            this.devices = devices;
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            detector.Name = nTextBoxName.Value;
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            // The cast drops any fractional part of the up-down value.
            detector.DetectorNb = (int)nUpDownNb.Value;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // The key is parent plus number: another DetectorMulti under the same parent with
                // DetectorNb 5 blocks this one if it also has 5. A clash gives null, not an empty
                // list.
                if (devices.Cast<AppObject>().Where(ob => (ob is DetectorMulti) && ((DetectorMulti)ob).ParentId == detector.ParentId && ((DetectorMulti)ob).DetectorNb == detector.DetectorNb).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], System.Windows.MessageBoxButton.OK);
                    return null;
                }

                return new List<AppObject> { detector };

            }
        }
    }
}
