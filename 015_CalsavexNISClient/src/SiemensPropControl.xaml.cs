/*
 * Builds or edits a Siemens central from a form holding name, port, panel ID, RCD ID and password
 * length. Assigning Central fills the controls from an existing object; reading Central creates a
 * new Siemens from the control values on the first read, or copies the controls into the existing
 * one through SetProp. NewDevices wraps that read, and the constructors that take appObjects
 * attach name validation to the name box.
 */
namespace Calsavex.NIS.Client
{
    using Controls;
    using CustomValidation;
    using System.Collections.Generic;
    using System.Windows.Controls;    
    using Calsavex.NIS.Common;
    using Translation;

    /// <summary>
    /// Interaction logic for SiemensPropControl.xaml
    /// </summary>
    public partial class SiemensPropControl : UserControlWithValidationInfo, ISetProp,INewDevice
    {
        private Siemens _central;

        public SiemensPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = dictionary.Instance["Name"];
            nUpDownPort.Title = dictionary.Instance["Port"];
            nUpDownPanelId.Title = dictionary.Instance["Panel ID"];
            nUpDownRCDId.Title = dictionary.Instance["RCD ID"];

            // Defaults for a new central; the Central setter overwrites them when an existing
            // object is loaded.
            nUpDownPort.Value = 100;
            nUpDownRCDId.Value = 99;
            nUpDownPanelId.Value = 1001;
            nUpDownPasswordLenght.Value = 4;
            nUpDownPasswordLenght.Title = dictionary.Instance["Password length"];

            this.setBinding(nTextBoxName);
        }

       
        public SiemensPropControl(Siemens central)
            : this()
        {
            this.Central = central;
        }
       
        public SiemensPropControl(Siemens central,List<AppObject> appObjects)
            :this(central)
        {
            // Validation gets the edited central's Id, while the constructor for a new central
            // passes -1.
            this.nTextBoxName.validation = new AppObjectNameValidation(central.Id, appObjects);
        }

        public SiemensPropControl(List<AppObject> appObjects)
            : this()
        {
            this.nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public bool AllSet
        {
            get
            {
                // Only the name is checked; a name of only whitespace counts as empty.
                return !string.IsNullOrWhiteSpace(this.nTextBoxName.Value);
            }
        }

        public Siemens Central
        {
            get
            {
                if (this.AllSet)
                {
                    // The first successful read creates and caches the object, so later reads
                    // return the same instance updated from the controls.
                    if (this._central == null)
                    {
                        _central = new Siemens(this.nTextBoxName.Value, (int)this.nUpDownPort.Value, (uint)this.nUpDownPanelId.Value, (uint)this.nUpDownRCDId.Value,(int)nUpDownPasswordLenght.Value);
                    }
                    else
                    {
                        SetProp();
                    }
                    return _central;
                }
                // A blank name shows a warning and yields null, which NewDevices turns into an
                // empty list.
                MessageWindow.Show(dictionary.Instance["Set all fields"], System.Windows.MessageBoxButton.OK);
                return null;
            }
            set
            {
                DataContext = value;
                _central = value;
                this.nTextBoxName.Value = _central.Name;
                this.nUpDownPort.Value = _central.port;
                this.nUpDownPanelId.Value = _central.panelId;
                this.nUpDownRCDId.Value = _central.rcdId;
                this.nUpDownPasswordLenght.Value = _central.passwordLenght;
            }
        }

        /// <summary>
        /// Requires _central to be set already, by the Central setter or an earlier read; it
        /// overwrites every stored property from the controls.
        /// </summary>
        public void SetProp()
        {
            this._central.Name = this.nTextBoxName.Value;
            this._central.port = (int)this.nUpDownPort.Value;
            this._central.panelId = (uint)this.nUpDownPanelId.Value;
            this._central.rcdId = (uint)this.nUpDownRCDId.Value;
            this._central.passwordLenght = (int)this.nUpDownPasswordLenght.Value;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                var output = new List<AppObject>();
                // With a blank name only this read runs, so the warning appears once; otherwise
                // the second read calls SetProp again on the cached central.
                if (this.Central != null)
                {
                    output.Add(this.Central);
                }
                return output;
            }
        }
    }
}
