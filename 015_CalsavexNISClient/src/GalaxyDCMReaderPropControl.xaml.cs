/*
 * Edits a Galaxy DCM reader: its name, group, reader number, and the Galaxy address computed from
 * the reader's DCM module number and reader number. The constructor looks up the parent Galaxy
 * only to cap the group up-down at its MaxGroup and keeps no reference to it. Handlers write group
 * and number straight into the reader. NewDevices refuses a reader when an existing reader under
 * the same parent already has the same module number and reader number.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class GalaxyDCMReaderPropControl : UserControl, INewDevice
    {
        private List<AppObject> devices;
        private GalaxyDCMReader galaxyDCMReader;

        public GalaxyDCMReaderPropControl()
        {
            InitializeComponent();

            nTextBoxName.textBlock_Title.Content = Translation.dictionary.Instance["Name"];
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownPartitionNb.Title = Translation.dictionary.Instance["Group"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            GalaxyNumber.Title = Translation.dictionary.Instance["Address"];
        }

        /// <summary>
        /// isEnable defaults to false, so the number box stays disabled unless the caller passes
        /// true.
        /// </summary>
        public GalaxyDCMReaderPropControl(GalaxyDCMReader reader, List<AppObject> devices, bool isEnable = false) : this()
        {
            this._galaxyDCMReader = reader;
            DataContext = reader;
            this.devices = devices;
            this.nUpDownNb.IsEnabled = isEnable;

            // Uses the field the setter just assigned. First throws when no device has that
            // ParentId.
            var galaxy = devices.First(x => x.Id == galaxyDCMReader.ParentId) as Galaxy;

            nUpDownPartitionNb.Max = galaxy.GalaxyInfoSystem.MaxGroup;
        }

        private GalaxyDCMReader _galaxyDCMReader
        {
            set
            {
                this.galaxyDCMReader = value;
                this.nTextBoxName.Value = galaxyDCMReader.Name;
                this.nUpDownNb.Value = galaxyDCMReader.ReaderNb;
                this.nUpDownPartitionNb.Value = galaxyDCMReader.PartitionNb;
            }
        }

        private void nUpDownPartitionNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            galaxyDCMReader.PartitionNb = (int)nUpDownPartitionNb.Value;
        }

        /// <summary>
        /// Unlike the module control, there is no lower bound or availability check here, and every
        /// value is converted.
        /// </summary>
        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            int value = (int)nUpDownNb.Value;
            galaxyDCMReader.ReaderNb = value;
            // The address also depends on DcmModuleNb, so reader 2 on two different modules gets
            // two different addresses.
            GalaxyNumber.Value = GalaxyProtocol.galaxyReaderAddress( galaxyDCMReader.DcmModuleNb,  galaxyDCMReader.ReaderNb);
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // The key has three parts: parent, DCM module number and reader number. Reader 2
                // on module 1 and reader 2 on module 3 of the same Galaxy do not clash. A clash
                // returns null.
                if (devices.Cast<AppObject>().Where(reader =>
               (reader is GalaxyDCMReader)
                   && ((GalaxyDCMReader)reader).ParentId == galaxyDCMReader.ParentId
                   && ((GalaxyDCMReader)reader).DcmModuleNb == galaxyDCMReader.DcmModuleNb
                   && ((GalaxyDCMReader)reader).ReaderNb == galaxyDCMReader.ReaderNb).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], System.Windows.MessageBoxButton.OK);
                    return null;
                }

                return new List<AppObject> { galaxyDCMReader };
            }
        }
    }
}
