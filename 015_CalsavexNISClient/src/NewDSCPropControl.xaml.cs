/*
 * Builds the form for adding a DSC central and turns it into the objects to add. The constructors
 * fill the embedded dSCPropControl with defaults and can attach a name check against existing
 * objects. NewDevices then reads the central from that inner control and can add generated
 * objects.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewDSCPropControl.xaml
    /// </summary>
    public partial class NewDSCPropControl : UserControlWithValidationInfo, INewDevice
    {
        /// <summary>
        /// Chains to the other constructor first, so the form and its defaults exist before the
        /// name validation that compares against appObjects is attached.
        /// </summary>
        public NewDSCPropControl(int firstFreeCom, List<AppObject> appObjects) : this(firstFreeCom)
        {
            dSCPropControl.nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public NewDSCPropControl(int firstFreeCom)
        {
            InitializeComponent();

            checkBoxAddDefaultSystemElem.Content = Translation.dictionary.Instance["Add default detectors, partitions and command outputs"];

            // Defaults are the name DSC, the passed COM number, the second baud-rate entry, the
            // first central type and the last module in the list.
            dSCPropControl.nTextBoxName.Value = "DSC";
            dSCPropControl.nUpDownCom.Value = firstFreeCom;
            dSCPropControl.nComboBoxBoundRate.SelectedIndex = 1;
            dSCPropControl.nComboBoxCentType.SelectedIndex = 0;
            dSCPropControl.nComboBoxModule.SelectedIndex = dSCPropControl.nComboBoxModule.Items.Count - 1;
            checkBoxAddDefaultSystemElem.IsChecked = true;
            setBinding(dSCPropControl.nTextBoxName);
            
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Returns an empty list when the inner control yields no central. Otherwise the
                // central comes first, and the generated children and PGM objects for its
                // CentralType follow only when the checkbox is ticked.
                List<AppObject> newDevices = new List<AppObject>();

                if (dSCPropControl.Central != null)
                {
                    newDevices.Add(dSCPropControl.Central);

                    if (checkBoxAddDefaultSystemElem.IsChecked.Value)
                    {
                        newDevices.AddRange(dSCPropControl.Central.GenerateChildren(dSCPropControl.Central.CentralType));
                        newDevices.AddRange(dSCPropControl.Central.GeneratePGM(dSCPropControl.Central.CentralType));
                    }
                }

                return newDevices;
            }
        }
    }
}
