/*
 * Lets the user set up a new Kantech device. The constructor builds the XAML and seeds the
 * embedded kantechPropControl with defaults: name, empty login and password, tag, CentType and
 * both periods. It then binds the name box. NewDevices wraps the control's Server in a list. The
 * list-taking constructor runs that setup first and then checks the name against the existing app
 * objects.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using Calsavex.NIS.Client.CustomValidation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewKantechProp.xaml
    /// </summary>
    public partial class NewKantechPropControl : UserControlWithValidationInfo, INewDevice
    {
        /// <summary>
        /// Calls the parameterless constructor first, so the defaults and binding are in place
        /// before the name validation is swapped in.
        /// </summary>
        public NewKantechPropControl(List<AppObject> appObjects) : this()
        {
            // dodje iz main view-a, validacija imena
            kantechPropControl.nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);

        }

        public NewKantechPropControl()
        {
            InitializeComponent();

            // Unlike the KaDe control, the description label is left blank here.
            labelDesc.Text = "";

            kantechPropControl.nTextBoxName.Value = "Kantech";
            kantechPropControl.nTextBoxLogin.Value = "";
            kantechPropControl.nTextBoxPassword.Value = "";
            kantechPropControl.nTextBoxTag.Value = "2"; //Default tag value for discovery
            kantechPropControl.nComboBoxCentType.SelectedValue = "7.1.02"; //Default CentType for discovery
            // Event and state periods both start at 50, given as text values.
            kantechPropControl.nTextBoxEventPeriod.Value = "50";
            kantechPropControl.nTextBoxStatePeriod.Value = "50";
            setBinding(kantechPropControl.nTextBoxName);

            // Writes the current hasError value to the console once setup is done.
            System.Console.WriteLine("NewKantechProp " + hasError);
        }

        /// <summary>
        /// Method gets a list of control
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> ds = new List<AppObject>();

                // A new list is made on every get, so callers get zero devices when Server is null
                // and one otherwise.
                if (kantechPropControl.Server != null)
                    ds.Add(kantechPropControl.Server);

                return ds;
            }
        }
    }
}
