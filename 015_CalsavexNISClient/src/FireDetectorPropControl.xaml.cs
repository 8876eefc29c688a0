/*
 * Shows a fire detector's name, loop number and element number read-only, and offers it as a new
 * device only if its address is free. NewDevices scans the supplied device list for another
 * FireDetector with the same parent, element number and loop number. A match shows a message and
 * yields null; otherwise the result is a one-item list holding this detector.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NUpDown = CustomControls.NUpDown;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for FireDetectorPropControl.xaml
    /// </summary>
    public partial class FireDetectorPropControl : UserControl, INewDevice
    {
        private FireDetector fireDetector;
        private List<AppObject> devices;

        public FireDetectorPropControl()
        {
            this.InitializeComponent();

            this.nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            this.nTextBoxName.IsEnabled = false;
            this.nUpDownPartitionNb.Title = Translation.dictionary.Instance["Loop number"];
            this.nUpDownPartitionNb.IsEnabled = false;
            this.nUpDownNb.Title = Translation.dictionary.Instance["Element number"];
            this.nUpDownNb.IsEnabled = false;
        }

        /// <summary>
        /// NewDevices reads both stored fields, so this constructor is needed before that property
        /// is used; the data context feeds the XAML bindings.
        /// </summary>
        public FireDetectorPropControl(FireDetector fireDetector, List<AppObject> devices) : this()
        {
            this.DataContext = fireDetector;
            this.fireDetector = fireDetector;
            this.devices = devices;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // The address is the triple ParentId, Nb and LoopNb; any FireDetector equal on all
                // three counts as a duplicate.
                if (this.devices.Cast<AppObject>().Where(ob => ob is FireDetector && ((FireDetector)ob).ParentId == fireDetector.ParentId && ((FireDetector)ob).Nb == fireDetector.Nb && ((FireDetector)ob).LoopNb == fireDetector.LoopNb).Count() > 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
                    return null;
                }
                else
                {
                    return new List<AppObject>() { fireDetector };
                }
            }
        }
    }
}
