/*
 * Property editor for a Stentofon central, edited through name, IP and port fields. The Central
 * getter is the one way out: both name and IP must be non-blank and the IP must pass
 * validateAddressIP. It then either builds a new Common.Stentofon or copies the fields onto the
 * existing one through SetProp. NewDevices wraps that result in a list. Names are checked by
 * AppObjectNameValidation against the given objects, using -1 for a new central or the edited
 * central's Id.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.CustomValidation;
using System.Collections.Generic;
using System.Windows;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for stentofonpropcontrol.xaml
    /// </summary>
    public partial class StentofonPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Null until assigned through Central or first built by its getter.
        /// </summary>
        Common.Stentofon central;

        public StentofonPropControl()
        {
            InitializeComponent();
            setBinding(nTextBoxName);
        }

        public StentofonPropControl(List<Common.AppObject> appObjects, long id = -1)
            : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(id, appObjects);          
        }

        public StentofonPropControl(Common.Stentofon central, List<Common.AppObject> appObjects)
            : this(appObjects, central.Id)
        {
            this.Central = central;
        }

        public Common.Stentofon Central
        {
            get
            {
                // Blank name or IP shows "Set all fields" and returns null. An invalid IP returns
                // null with no message from this getter.
                if (FieldsAreSet == true)
                {
                    if (validateAddressIP(nTextBoxIP.Value) == true)
                    {
                        if (central == null)
                        {
                            // Only the first valid read creates the object. Later reads update the
                            // same instance in place.
                            central = new Common.Stentofon(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value);
                        }
                        else
                            SetProp();
                        return central;
                    }
                    else
                        return null;
                }
                else
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                return null;
            }
            set
            {
                // value must be non-null, because its IP and Port are read right after.
                central = value;
                this.DataContext = value;
                nTextBoxIP.Value = central.IP;
                nUpDownPort.Value = central.Port;
            }
        }

        public bool FieldsAreSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value) && !string.IsNullOrWhiteSpace(nTextBoxIP.Value);
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> ret = new List<AppObject>();
                // If the first read is non-null, the getter runs again and returns the same
                // instance. An unfilled or invalid panel gives an empty list.
                if (Central != null)
                    ret.Add(Central);
                return ret;
            }
        }
        public void SetProp()
        {
            // Called only once central exists, from the getter or after Central was assigned.
            central.Name = nTextBoxName.Value;
            central.IP = nTextBoxIP.Value;
            central.Port = (int)nUpDownPort.Value;
        }

    }

}
