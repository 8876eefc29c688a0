/*
 * Shows and edits one controller. The private _Controler setter loads an object into the fields,
 * and the TextChanged handlers write name, IP and port edits straight back into that same object.
 * NewDevices refuses the controller when another controller under the same parent already uses its
 * IP, and otherwise returns it alone in a list.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calsavex.NIS.Client
{
    public partial class KaDeControlerPropControl : UserControl, INewDevice
    {
        /// <summary>
        /// Assigns controler before filling the fields, so any TextChanged raised while filling
        /// writes into the new object.
        /// </summary>
        private KaDeControlerBase _Controler
        {
            set
            {
                this.DataContext = value;
                controler = value;
                nTextBoxName.Value = controler.Name;
                nTextBoxIP.Value = controler.IP;
                nUpDownPortNb.Value = controler.PortNb;

                nTextBoxType.Value = controler.ControlerType;
                nTextBoxVersion.Value = controler.Version;
                nTextBoxDoors.Value = controler.DoorCount.ToString();

            }
        }

        /// <summary>
        /// state enables or disables every field at once, and the editing constructor passes true.
        /// </summary>
        public KaDeControlerPropControl(bool state)
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxName.IsEnabled = state;
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nTextBoxIP.IsEnabled = state;
            nUpDownPortNb.Title = Translation.dictionary.Instance["Port"];
            nUpDownPortNb.IsEnabled = state;
            nTextBoxType.Title = Translation.dictionary.Instance["Type"];
            nTextBoxType.IsEnabled = state;
            nTextBoxVersion.Title = Translation.dictionary.Instance["Version"];
            nTextBoxVersion.IsEnabled = state;
            nTextBoxDoors.Title = Translation.dictionary.Instance["Door count"];
            nTextBoxDoors.IsEnabled = state;
            nTextBoxAddress.Title = Translation.dictionary.Instance["Address"];
            nTextBoxAddress.IsEnabled = state;
        }

        /// <summary>
        /// A controller being added: its fields are editable, and devices is the list searched
        /// for a controller of the same system with the same IP.
        /// </summary>
        public KaDeControlerPropControl(KaDeControlerBase controler, List<AppObject> devices)
            : this(true)
        {
            _Controler = controler;
            this.devices = devices;
        }

        #region INewDevice Members

        public List<AppObject> NewDevices
        {
            get
            {
                if (devices.Cast<AppObject>()
                    .Where(ob => ob is KaDeControlerBase && ((KaDeControlerBase)ob).ParentId == controler.ParentId &&
                        ((KaDeControlerBase)ob).IP == controler.IP).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["IP address already assigned to controler"],
                        System.Windows.MessageBoxButton.OK);
                    return null;
                }
                return new List<AppObject> { controler };
            }
        }
        #endregion

        private KaDeControlerBase controler;
        private List<AppObject> devices;

        private void nUpDownPortNb_TextChanged(object sender, TextChangedEventArgs e)
        {
            controler.PortNb = (int)nUpDownPortNb.Value;
        }

        private void nTextBoxIP_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits go straight into the object, so the duplicate check in NewDevices compares the
            // IP as currently typed.
            controler.IP = nTextBoxIP.Value;
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            controler.Name = nTextBoxName.Value;
        }
    }
}
