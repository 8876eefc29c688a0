/*
 * Shows and edits the properties of a Galaxy RIO module, with its name, line number and RIO
 * number, under its parent Galaxy panel. The two-argument constructor puts the module's values
 * into the fields and finds the parent in the device list. It then limits the RIO number's range
 * from the parent's switch state. When the line or RIO number changes, the module is updated and
 * the display name and full address are rebuilt. NewDevices returns the module unless another
 * module with the same parent, line and RIO number is in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using MessageWindowType = System.Windows.MessageBoxImage;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для GalaxyRIOModulePropControl.xaml
    /// </summary>
    public partial class GalaxyRIOModulePropControl : UserControl, INewDevice
    {
        /// <summary>
        /// The module being edited; the change handlers write to it directly.
        /// </summary>
        GalaxyRioModule rio;
        List<AppObject> devices;
        /// <summary>
        /// The Galaxy panel whose Sw3_8IsOn switch decides the allowed RIO number range.
        /// </summary>
        Galaxy parent;

        /// <summary>
        /// Set-only: it stores the module and copies its fields into the four input controls.
        /// </summary>
        GalaxyRioModule _rio
        {
            set
            {
                rio = value;
                nTextBoxName.Value = rio.Name;
                nUpDownMagistralNb.Value = rio.MagistralNb;
                nUpDownRioNb.Value = rio.RioId;
                nUpDownRioAdressNb.Value = rio.RioNumber;
            }
        }
        #region constuctor
        public GalaxyRIOModulePropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownMagistralNb.Title = Translation.dictionary.Instance["MagistralNumber"];
            nUpDownRioNb.Title = Translation.dictionary.Instance["RioNumber"];
            nUpDownRioNb.Value = 0;
            nUpDownRioAdressNb.Title = Translation.dictionary.Instance["FullRIOAdres"];
        }
        
        /// <summary>
        /// Chains to the parameterless constructor for the titles, then fills the controls from the
        /// module.
        /// </summary>
        public GalaxyRIOModulePropControl(GalaxyRioModule rio, List<AppObject> devices, bool nUpDownNbControlIsEnable)
            : this()
        {
            InitializeComponent();
            _rio = rio;
            DataContext = rio;
            this.devices = devices;
            // First throws if no device has the module's ParentId, and the as cast gives null if
            // that device is not a Galaxy.
            parent = devices.First(x => x.Id == rio.ParentId) as Galaxy;
            nUpDownMagistralNb.IsEnabled = nUpDownNbControlIsEnable;
            nUpDownRioNb.IsEnabled = nUpDownNbControlIsEnable;
            nUpDownRioAdressNb.IsEnabled = false;
            CheckAndSetMinMaxValueForLine();
        }

        private void CheckAndSetMinMaxValueForLine()
        {
            if ((int)nUpDownMagistralNb.Value != 1 && !parent.Sw3_8IsOn)
            {
                nUpDownRioNb.Min = 0;
                nUpDownRioNb.Max = 16;
                return;
            }
            if (!parent.Sw3_8IsOn && nUpDownMagistralNb.Value == 1)
            {
                nUpDownRioNb.Min = 2;
                nUpDownRioNb.Max = 15;
                return;
            }
        }
        #endregion
        #region ISetProp members

        public List<AppObject> NewDevices
        {
            get
            {
                // A match on parent, line and RIO number counts as a duplicate, so an error box is
                // shown and null is returned.
                if (devices.Cast<AppObject>().Where(ob => ob is GalaxyRioModule && ((GalaxyRioModule)ob).ParentId == rio.ParentId && ((GalaxyRioModule)ob).MagistralNb == rio.MagistralNb &&  ((GalaxyRioModule)ob).RioId == rio.RioId).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], System.Windows.MessageBoxButton.OK, MessageWindowType.Error);
                    return null;
                }
                return new List<AppObject>() { rio };
            }

        }

        #endregion

        private void nUpDownMagistralNb_TextChanged(object sender, TextChangedEventArgs e)
        {
            rio.MagistralNb = (int)nUpDownMagistralNb.Value;
            CheckAndSetMinMaxValueForLine();
            // The name is rebuilt from the current values of both fields.
            CreateName((int)nUpDownMagistralNb.Value, (int)nUpDownRioNb.Value);
        }

        private void nUpDownRioNb_TextChanged(object sender, TextChangedEventArgs e)
        {
            rio.RioId = (int)nUpDownRioNb.Value;
            CreateName((int)nUpDownMagistralNb.Value, (int)nUpDownRioNb.Value);
        }

        private void CreateName(int magistralNumber, int rioNumber)
        {
            string secondHalf;
            if (rioNumber < 10)
            {
                secondHalf = "0" + rioNumber.ToString();
            }
            else
            {
                secondHalf = rioNumber.ToString();
            }
            nTextBoxName.Value = Translation.dictionary.Instance["RIO"].ToString() + magistralNumber.ToString() + secondHalf;
            SetRioNumber(magistralNumber, secondHalf);
        }

        /// <summary>
        /// rioText is the already padded two-digit text, so the address is the line digits followed
        /// by those two.
        /// </summary>
        private void SetRioNumber(int magistralNumber, string rioText)
        {
            // Convert.ToInt16 throws OverflowException if the joined digits go above 32767.
            rio.RioNumber = Convert.ToInt16(magistralNumber.ToString() + rioText);
            nUpDownRioAdressNb.Value = Convert.ToDouble(magistralNumber.ToString() + rioText.ToString());
        }
    }
}
