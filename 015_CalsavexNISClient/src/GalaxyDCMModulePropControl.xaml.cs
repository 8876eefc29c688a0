/*
 * Edits a Galaxy DCM module: its name, group (PartitionNb) and module number, and shows the Galaxy
 * address derived from that number. The constructor finds the parent Galaxy in the device list and
 * caps the group up-down at the parent's MaxGroup. A number change writes into the module,
 * converts it through GalaxyProtocol.galaxyModule, and shows a warning if the parent reports that
 * address as unavailable. NewDevices repeats the checks before returning the module: a duplicate
 * number under the same parent, and availability.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class GalaxyDCMModulePropControl : UserControl, INewDevice
    {
        private GalaxyDCMModule module;
        private List<AppObject> devices;
        /// <summary>
        /// Found once in the constructor and reused by both availability checks.
        /// </summary>
        private Galaxy parent;

        private GalaxyDCMModule _Module
        {
            set
            {
                this.module = value;
                this.nTextBoxName.Value = module.Name;
                this.nUpDownPartitionNb.Value = module.PartitionNb;
                this.nUpDownNb.Value = module.ModuleNb;
            }
        }

        public GalaxyDCMModulePropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownPartitionNb.Title = Translation.dictionary.Instance["Group"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            GalaxyNumber.Title = Translation.dictionary.Instance["Address"];
        }

        public GalaxyDCMModulePropControl(GalaxyDCMModule module, List<AppObject> devices, bool nUpDownNbControlIsEnable) : this()
        {
            this._Module = module;
            DataContext = module;
            this.devices = devices;
            // The caller decides whether the module number can be edited.
            nUpDownNb.IsEnabled = nUpDownNbControlIsEnable;
            // The list must contain an element with the module's ParentId; First throws otherwise,
            // and the as cast gives null if that element is not a Galaxy.
            parent = devices.First(x => x.Id == module.ParentId) as Galaxy;
            nUpDownPartitionNb.Max = parent.GalaxyInfoSystem.MaxGroup;
        }

        private void nUpDownPartitionNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            module.PartitionNb = (int)nUpDownPartitionNb.Value;
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            int value = (int)nUpDownNb.Value;
            module.ModuleNb = value;
            // Values below 1 still update the module but skip the conversion, so the address box
            // and warning keep their previous content.
            if (value >= 1)
            {
                int galaxyModuleNb = GalaxyProtocol.galaxyModule(value);
                GalaxyNumber.Value = galaxyModuleNb;
                // An empty label means the address is available.
                info.Content = parent.IsModuleAvaible(galaxyModuleNb) ? "" : Translation.dictionary.Instance["Element out of range"];
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Duplicates are judged by module number under the same parent, not by the
                // converted address.
                if (devices.Cast<AppObject>().Where(ob => (ob is GalaxyDCMModule) && ((GalaxyDCMModule)ob).ParentId == module.ParentId && ((GalaxyDCMModule)ob).ModuleNb == module.ModuleNb).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], System.Windows.MessageBoxButton.OK);
                    return null;
                }

                // Checked again because the label is only a warning and is not refreshed for
                // numbers below 1.
                if (!this.parent.IsModuleAvaible(GalaxyProtocol.galaxyModule(this.module.ModuleNb)))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element out of range"], System.Windows.MessageBoxButton.OK);
                    return null;
                }

                return new List<AppObject> { module };
            }
        }
    }
}
