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
        /// <summary>
        /// Chains to the parameterless constructor, so the name box exists before its validation is
        /// set.
        /// </summary>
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
                // Cast to object so this is a plain reference check; with no server the list comes
                // back empty, never null.
                if ((object)junsonPropControl.Server != null)
                {
                    newDevices.Add((AppObject)junsonPropControl.Server);
                }

                return newDevices;
            }
        }

        #endregion NewDevice        
    }
}
