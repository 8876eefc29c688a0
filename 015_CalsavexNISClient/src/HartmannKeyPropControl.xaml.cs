/*
 * Edits a HartmannKey's name and number, and returns it as a new device unless another HartmannKey
 * in the device list has the same parent and number. The _hartmannKey setter copies the key into
 * the controls, and the number handler copies edits back into the key. Name edits go through
 * DataContext, because no name handler is shown.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calsavex.NIS.Client
{
    public partial class HartmannKeyPropControl : UserControl, INewDevice
    {
        HartmannKey hartmannKey;
        HartmannKey _hartmannKey
        {
            set
            {
                // The key is stored before the controls are filled, so the number handler already
                // has a target when it runs.
                hartmannKey = value;
                nTextBoxName.Value = hartmannKey.Name;
                nUpDownNb.Value = hartmannKey.HartmannKeyNb;
            }
        }

        List<AppObject> devices;

        public HartmannKeyPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["HartmannNb"];
        }

        public HartmannKeyPropControl(HartmannKey co, List<AppObject> devices): this ()
        {
            _hartmannKey = co;
            // The stored field is used here, which is the same object that was passed in as co.
            this.DataContext = hartmannKey;
            this.devices = devices;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A match requires both ParentId and HartmannKeyNb to be equal. When there is a
                // match, a message is shown and null is returned instead of a list.
                if (devices.Cast<AppObject>().Where(ob => ob is HartmannKey && ((HartmannKey)ob).ParentId == hartmannKey.ParentId && ((HartmannKey)ob).HartmannKeyNb == hartmannKey.HartmannKeyNb).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"],
                       System.Windows.MessageBoxButton.OK, MessageBoxImage.None);
                    return null;
                }
                return new List<AppObject>() { hartmannKey };
            }
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            var t = (int)nUpDownNb.Value;
            hartmannKey.HartmannKeyNb = t;
        }

    }
}
