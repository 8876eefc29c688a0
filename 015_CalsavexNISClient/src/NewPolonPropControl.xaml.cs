/*
 * Collects settings for a new Polon central through the embedded polonPropControl, filling in
 * defaults for the name, COM port, baud rate and central type. NewDevices returns the resulting
 * _Polon object, if there is one.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewPolonPropControl.xaml
    /// </summary>
    public partial class NewPolonPropControl : UserControlWithValidationInfo, INewDevice
    {
       

        private List<AppObject> appObjects;

        public NewPolonPropControl(int firstFreeCom, List<AppObject> appObjects)
            : this(firstFreeCom)
        {
            this.appObjects = appObjects;
            // Checks the entered name against the existing objects. This step and
            // InitializeConnection run after the one-argument constructor has set the defaults.
            polonPropControl.nTextBoxName.validation = new AppObjectNameValidation(-1L, appObjects);
            polonPropControl.InitializeConnection(appObjects);
        }

        public NewPolonPropControl(int firstFreeCom)
        {
            InitializeComponent();
            polonPropControl.nTextBoxName.Value = "Polon";
            polonPropControl.nUpDownCom.Value = firstFreeCom;
            polonPropControl.nComboBoxBoundRate.SelectedIndex = 2;
            polonPropControl.nComboBoxCentType.SelectedIndex = 0;
            setBinding(polonPropControl.nTextBoxName);

        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> list = new List<AppObject>();

                // An empty list means the inner control has produced no Polon object.
                if (polonPropControl._Polon != null)
                {
                    list.Add(polonPropControl._Polon);
                }
                return list;
            }
        }
    }
}
