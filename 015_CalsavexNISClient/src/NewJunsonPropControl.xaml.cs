/*
 * Builds the panel for adding a Junson controller: it presets a translated description and the
 * name "Junson", binds the name box for validation, and reports the controller as the new device.
 * The constructor that takes appObjects runs the parameterless one first, then swaps in a name
 * validator that checks against those existing objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Logs;
using Translation;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.CustomValidation;


namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewJunsonPropControl.xaml
    /// </summary>
    public partial class NewJunsonPropControl : UserControlWithValidationInfo, INewDevice
    {
        public NewJunsonPropControl(List<AppObject> appObjects) : this()
        {
            junsonPropControl.nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public NewJunsonPropControl()
        {
            this.InitializeComponent();

            labelDesc.Text = dictionary.Instance["All controllers from LAN will be added automatically"];
            junsonPropControl.nTextBoxName.Value = "Junson";

            setBinding(junsonPropControl.nTextBoxName);
        }


        #region NewDevice

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> newDevices = new List<AppObject>();
                // With no server the list comes back empty, never null.
                if (junsonPropControl.Server != null)
                {
                    // The result holds at most one device, the inner control's Server, and a fresh
                    // list is built on every get.
                    newDevices.Add(junsonPropControl.Server);
                }

                return newDevices;
            }
        }

        #endregion NewDevice        
    }
}
