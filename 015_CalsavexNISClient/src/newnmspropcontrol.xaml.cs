/*
 * Provides the form for adding one new device. The parameterless constructor fills the embedded
 * property control with a default name, ports, proxy ports and credentials, then registers the
 * name box with setBinding. The list-taking constructor runs that first and then assigns a name
 * validator built from the given objects. NewDevices returns the server object the embedded
 * control exposes.
 */
using System.Collections.Generic;
using System.Windows;

using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewQUASARENPropControl.xaml.
    /// </summary>
    public partial class NewQUASARENPropControl : UserControlWithValidationInfo, INewDevice
    {
        public NewQUASARENPropControl(List<AppObject> appObjects)
            : this()
        {            
            // Runs after the chained constructor has set the defaults and the binding; the -1
            // argument is passed as it stands.
            quasaRenPropControl.nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public NewQUASARENPropControl()
        {
            InitializeComponent();
            // The description text is looked up in the translation dictionary, keyed by its
            // English sentence.
            labelDesc.Text = Translation.dictionary.Instance["All streams will be added after first connection"];
            quasaRenPropControl.nTextBoxName.Value = "QUASAREN";
            quasaRenPropControl.nUpDownPort.Value = 555;
            quasaRenPropControl.nUpDownPortInteg.Value = 554;
            quasaRenPropControl.nUpDownPortPlay.Value = 557;
            quasaRenPropControl.nTextBoxLogin.Value = "root";
            quasaRenPropControl.nTextBoxPassword.Value = "pass";

            quasaRenPropControl.nUpDownPortProxy.Value = 355;
            quasaRenPropControl.nUpDownPortIntegProxy.Value = 354;
            quasaRenPropControl.nUpDownPortPlayProxy.Value = 357;

            setBinding(quasaRenPropControl.nTextBoxName);
        }

        public List<AppObject> NewDevices
        {
            get
            {
                var list = new List<AppObject>();
                // Without a server the result is an empty list; otherwise it holds exactly one
                // item.
                if (quasaRenPropControl.Server != null)
                {
                    list.Add(quasaRenPropControl.Server);
                }
                return list;
            }
        }
    }
}
