/*
 * Displays a Polon 6000 input and returns it as a new device unless a matching input already
 * exists. The type combo holds a single translated ControlInput entry, which is selected when the
 * input's IOType is ControlInput. The zone panel appears only for WorkMode 3. The work-mode text
 * is filled once from a helper description. Name edits replace " - " with two spaces, and an empty
 * name is reset to a translated default when focus leaves the box. NewDevices rejects the input
 * when appObjects already holds one with the same parent, loop number and IOType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using Calsavex.PELSALIA.Client.Devices.PolonFactory.P6000;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for Polon6000InputPropControl.xaml
    /// </summary>
    public partial class Polon6000InputPropControl : UserControl, INewDevice
    {
        /// <summary>
        /// The field has the same name as its type, so the constructor uses this. to tell it apart
        /// from the parameter.
        /// </summary>
        private Polon6000Input Polon6000Input;
        private List<AppObject> appObjects;

        /// <summary>
        /// Field initializers run before the constructor body, so this translated string exists
        /// when it is added to the combo; OnSetType selects the entry by the same string.
        /// </summary>
        private string sControlInput = Translation.dictionary.Instance[PolonIOType.ControlInput.ToString()];

        public Polon6000InputPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxName.IsEnabled = true;

            nComboType.Title = Translation.dictionary.Instance["Type"];

            nComboType.IsEnabled = false;

            nUpDownLoop.Title = Translation.dictionary.Instance["Loop number"];
            nUpDownLoop.IsEnabled = false;

            nTextBoxWorkMode.Title = Translation.dictionary.Instance["Work mode"];
            nTextBoxWorkMode.IsEnabled = false;

            nTextBoxZone.Title = Translation.dictionary.Instance["Zone number"];
            nTextBoxZone.IsEnabled = false;

            // This is the combo's only item, so ControlInput is the only type it can show.
            nComboType.Items.Add(sControlInput);
        }

        public Polon6000InputPropControl(Polon6000Input Polon6000Input, List<AppObject> appObjects) : this()
        {
            this.DataContext = Polon6000Input;
            this.Polon6000Input = Polon6000Input;
            this.appObjects = appObjects;

            // Only WorkMode 3 shows the zone panel; every other value collapses it.
            if (Polon6000Input.WorkMode != 3)
            {
                spZone.Visibility = Visibility.Collapsed;
            }
            else
            {
                spZone.Visibility = Visibility.Visible;
            }

            OnSetType();


            // The work-mode text is assigned directly from the helper rather than bound, so it
            // reflects WorkMode as it was at construction.
            nTextBoxWorkMode.Value = Polon6000DeviceConfigurationHelper.GetInputStateDescription(Polon6000Input.WorkMode);
        }

        /// <summary>
        /// Selects the ControlInput entry only for that IOType; SPDet is collapsed on every call
        /// regardless of type.
        /// </summary>
        private void OnSetType()
        {
            if (Polon6000Input.IOType == PolonIOType.ControlInput)
            {
                NComboBox.SelectItem(nComboType, sControlInput);
            }

            SPDet.Visibility = Visibility.Collapsed;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A match needs the same ParentId, the same LoopNb and the same IOType. For
                // example, another ControlInput on loop 2 of the same parent blocks a new
                // ControlInput on loop 2, while one on loop 3 does not.
                if (appObjects.Cast<AppObject>().Where(ob => ob is Polon6000Input && ((Polon6000Input)ob).ParentId == Polon6000Input.ParentId && ((Polon6000Input)ob).LoopNb == Polon6000Input.LoopNb && ((Polon6000Input)ob).IOType == Polon6000Input.IOType).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Input already exists"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);

                    return null;
                }
                return new List<AppObject>() { Polon6000Input };
            }
        }

        private void nComboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSetType();
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Replaces each " - " with two spaces, so "Door - East" becomes "Door  East".
            if (nTextBoxName.Value.Contains(" - "))
            {
                string val = nTextBoxName.Value.Replace(" - ", "  ");
                nTextBoxName.Value = val;
            }
        }

        private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Empty or whitespace-only names are replaced with the translated "Input" default, and
            // the user is told.
            if (String.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                nTextBoxName.Value = Translation.dictionary.Instance["Input"];
                MessageWindow.Show(Translation.dictionary.Instance["Name of the input is empty. Default name will be set."], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
            }
        }
    }
}
