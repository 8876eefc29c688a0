/*
 * Edits an existing keypad of a Galaxy panel: its number, with the panel address derived from that
 * number shown beside it. The constructor loads the keypad into the fields and finds the parent
 * Galaxy in the device list. The number handler and NewDevices both use that parent to check the
 * address range. NewDevices hands the keypad back only after a duplicate check and the range
 * check.
 */
using System.Windows.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for GalaxyKeypadPropControl.xaml
    /// </summary>
    public partial class GalaxyKeypadPropControl : UserControl, INewDevice
    {
        #region Zmienne

        private GalaxyKeypad keypad;
        private List<AppObject> devices;
        private Galaxy parent;

        #endregion

        #region Konstr

        public GalaxyKeypadPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            GalaxyNumber.Title = Translation.dictionary.Instance["Address"];
        }

        public GalaxyKeypadPropControl(GalaxyKeypad keypad, List<AppObject> devices, bool isEditingAvaible) : this()
        {
            _Keypad = keypad;
            DataContext = keypad;
            this.devices = devices;
            // First throws if no device in the list has the keypad's ParentId, and the as cast
            // yields null if that device is not a Galaxy.
            parent = devices.First(x => x.Id == keypad.ParentId) as Galaxy;
            nUpDownNb.IsEnabled = isEditingAvaible;
        }

        #endregion

        #region Properties

        private GalaxyKeypad _Keypad
        {
            set
            {
                keypad = value;
                nTextBoxName.Value = keypad.Name;
                nUpDownNb.Value = keypad.KeypadNb;
            }
        }

        #endregion

        /// <summary>
        /// The number is stored on the keypad before any check, so a value below 1 is kept but
        /// skips the address and range update.
        /// </summary>
        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            var nb = (int)nUpDownNb.Value;
            keypad.KeypadNb = nb;
            if (nb >= 1)
            {
                var ga = GalaxyTool.ConvertKeypadNbToGalaxyNb(nb);
                GalaxyNumber.Value = ga;
                info.Content = (parent.IsKeypadAvaible(ga)) ? "" : Translation.dictionary.Instance["Element out of range"];
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A clash is any keypad in the list under the same parent with the same number.
                if (devices.ConvertAll(o => o as AppObject).Exists(ob => (ob is GalaxyKeypad) && (((GalaxyKeypad)ob).ParentId == keypad.ParentId) && ((GalaxyKeypad)ob).KeypadNb == keypad.KeypadNb))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
                    return null;
                }
                if (!parent.IsKeypadAvaible(GalaxyTool.ConvertKeypadNbToGalaxyNb(keypad.KeypadNb)))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element out of range"]);
                    return null;
                }
                return new List<AppObject>() { keypad };
            }
        }
    }
}
