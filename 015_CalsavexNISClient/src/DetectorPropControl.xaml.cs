/*
 * Edits a Detector's name, DSC partition and number, and hands it on as a new device only when no
 * other Detector in the device list shares its parent and number. The _Detector setter loads the
 * detector into the input controls, and each change handler writes its control's value straight
 * back into that same object. The constructor taking a detector must be used, because the
 * handlers, checkElements and NewDevices all read the detector and devices fields.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calsavex.NIS.Client
{
    public partial class DetectorPropControl : UserControl, INewDevice 
    {
        Detector detector;

        Detector _Detector
        {
            set
            {
                // The field is assigned before the controls are filled, because the change
                // handlers below write through it.
                detector = value;
                nTextBoxName.Value = detector.Name;
                nUpDownPartitionNb.Value = detector.PartitionNb;
                nUpDownNb.Value = detector.DetectorNb;
            }
        }

        List<AppObject> devices;

        public DetectorPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownPartitionNb.Title = Translation.dictionary.Instance["DSC Partition"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
        }

        public DetectorPropControl(Detector detector, List<AppObject> devices): this ()
        {
            // Filling the controls runs before devices is stored, so devices is still null at this
            // point.
            _Detector = detector;         
            this.DataContext = detector;
            this.devices = devices;
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            detector.Name = nTextBoxName.Value;
        }

        private void nUpDownPartitionNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            detector.PartitionNb = (int)nUpDownPartitionNb.Value;
        }


        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            detector.DetectorNb = (int)nUpDownNb.Value;
        }

        /// <summary>
        /// Returns false only when the parent is a DSC and the count of Detectors with the same
        /// ParentId and DetectorNb is not exactly one. For example, two detectors numbered 3 under
        /// one DSC give a count of 2 and return false. A parent that is missing from the list makes
        /// FirstOrDefault return null, which is not a DSC, so the result is true.
        /// </summary>
        public bool checkElements()
        {
            Detector d = detector;
            if (devices.Where(k => k.Id == d.ParentId).FirstOrDefault() is DSC)
            {
                if (devices.Cast<AppObject>().Where(ob => ob is Detector && ((Detector)ob).ParentId == detector.ParentId && ((Detector)ob).DetectorNb == detector.DetectorNb).Count() == 1)
                    return true;
                return false;
            }
            return true;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Any single match blocks the detector here, whereas checkElements accepts a count
                // of exactly one.
                if (devices.Cast<AppObject>().Where(ob => ob is Detector && ((Detector)ob).ParentId == detector.ParentId && ((Detector)ob).DetectorNb == detector.DetectorNb).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"],
                       System.Windows.MessageBoxButton.OK, MessageBoxImage.None);
                    // Null signals the refusal to the caller after the message has been shown.
                    return null;
                }
                return new List<AppObject>() { detector };
            }
        }
    }
}
