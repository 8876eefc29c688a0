/*
 * Lets the user set up a new KaDe device. The constructor builds the XAML, shows a translated
 * description, pre-fills the name "KaDe" and binds the name box. NewDevices then returns whatever
 * Server the embedded kaDePropControl holds. The list-taking constructor also checks the name
 * against the existing app objects.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewKaDeProp.xaml
    /// </summary>
    public partial class NewKaDePropControl : UserControlWithValidationInfo, INewDevice
    {
        /// <summary>
        /// Chains to the parameterless constructor first, so the child controls already exist when
        /// the name box's validation is replaced. The -1 and appObjects go to
        /// AppObjectNameValidation unchanged.
        /// </summary>
        public NewKaDePropControl(List<AppObject> appObjects) : this()
        {
            // dodje iz main view-a, validacija imena
            kaDePropControl.nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public NewKaDePropControl()
        {
            InitializeComponent();

            labelDesc.Text = Translation.dictionary.Instance["All controllers from LAN will be added automatically"];

            kaDePropControl.nTextBoxName.Value = "KaDe";
            setBinding(kaDePropControl.nTextBoxName);
        }

        /// <summary>
        /// Method gets a list of control
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> ds = new List<AppObject>();

                // A fresh list is built on every get. It is empty when the embedded control has no
                // Server, otherwise it holds exactly one entry.
                if (kaDePropControl.Server != null)
                    ds.Add(kaDePropControl.Server);

                return ds;
            }
        }
    }
}
