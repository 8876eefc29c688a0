/*
 * Shows a linear loop element's properties in a form and lets the user change its device type
 * before it is added. The two-argument constructor binds the form to the element, keeps the list
 * of existing objects and selects the combo entry that matches the element's runtime type through
 * OnSetType. Changing the combo replaces the stored element with a new instance of the chosen
 * type, keeping its name, number, parent and loop. Reading NewDevices writes the form values back
 * into the current element. It rejects the element when another linear element already has the
 * same parent, loop and number, and otherwise returns it together with its generated IO objects.
 */
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для PolonLinearPropControl.xaml
    /// </summary>
    public partial class PolonLinearPropControl : UserControl, INewDevice
    {
        /// <summary>
        /// Display strings are looked up once per instance. The same strings fill the combo and are
        /// compared in the selection handler, so the two sides match only through these fields. If
        /// two keys translated to the same text, the first branch that tests that text would always
        /// win.
        /// </summary>
        private string sEKS = Translation.dictionary.Instance[PolonIOType.EKS.ToString()];
        private string sEWS = Translation.dictionary.Instance[PolonIOType.EWS.ToString()];
        private string sEWK = Translation.dictionary.Instance[PolonIOType.EWK.ToString()];
        private string sSAL = Translation.dictionary.Instance[PolonIOType.SAL.ToString()];
        private string sSAW = Translation.dictionary.Instance["SAW-6006"];
        private string sSAW6001 = Translation.dictionary.Instance["SAW-6001"];
        private string sSAB = Translation.dictionary.Instance["SAB-6006"];
        private string sPZB = Translation.dictionary.Instance["PZB-6000"];
        private string sSAB6001 = Translation.dictionary.Instance["SAB-6001"];
        private string sSAB3001 = Translation.dictionary.Instance["SAB-3001"];
        private string sSAB3006 = Translation.dictionary.Instance["SAB-3006"];
        private string sSAW3001 = Translation.dictionary.Instance["SAW-3001"];
        private string sSAW3006 = Translation.dictionary.Instance["SAW-3006"];
        private string sUCS4000 = Translation.dictionary.Instance[PolonIOType.UCS4000.ToString()];
        private string sUCS6000 = Translation.dictionary.Instance[PolonIOType.UCS6000.ToString()];

        /// <summary>
        /// The element being edited. It is replaced by a new object whenever the type changes, so
        /// the instance passed to the constructor may not be the one NewDevices returns.
        /// </summary>
        private PolonLinearElement polonLinearElement;
        /// <summary>
        /// Existing objects searched for a clashing loop address. Both this field and the element
        /// stay null when only the parameterless constructor runs, so NewDevices needs the
        /// two-argument constructor.
        /// </summary>
        private List<AppObject> appObjects;

        public PolonLinearPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxName.IsEnabled = false;
            nComboType.Title = Translation.dictionary.Instance["Type"];
            nComboType.IsEnabled = false;
            nUpDownLoop.Title = Translation.dictionary.Instance["Loop number"];
            nUpDownLoop.IsEnabled = false;
            nUpDownElem.Title = Translation.dictionary.Instance["Element number"];
            nUpDownElem.IsEnabled = false;

            // The order of these Add calls sets the order shown in the list. It is independent of
            // the order of the tests in OnSetType and in the selection handler.
            nComboType.Items.Add(sEKS);
            nComboType.Items.Add(sSAW);
            nComboType.Items.Add(sSAW6001);
            nComboType.Items.Add(sSAB);
            nComboType.Items.Add(sSAB6001);
            nComboType.Items.Add(sEWS);
            nComboType.Items.Add(sEWK);
            nComboType.Items.Add(sSAL);
            nComboType.Items.Add(sUCS4000);
            nComboType.Items.Add(sUCS6000);
            nComboType.Items.Add(sSAB3001);
            nComboType.Items.Add(sSAB3006);
            nComboType.Items.Add(sSAW3001);
            nComboType.Items.Add(sSAW3006);
            nComboType.Items.Add(sPZB);
        }

        public PolonLinearPropControl(PolonLinearElement polonLinearElement, List<AppObject> appObjects) : this()
        {
            DataContext = polonLinearElement;
            this.polonLinearElement = polonLinearElement;
            this.appObjects = appObjects;
            // Selection runs after the element is stored, so the SelectionChanged it raises sees a
            // set element. As the first selection it has no removed items, so the handler returns
            // early and the element is kept.
            OnSetType();
        }

        private void OnSetType()
        {
            // The type tests run in order and the first match wins, so a derived type must be
            // tested before its base. An element of none of these types leaves the combo
            // unselected.
            if (polonLinearElement is PolonEKS4001)
                NComboBox.SelectItem(nComboType, sEKS);
            else if (polonLinearElement is PolonEWS4001)
                NComboBox.SelectItem(nComboType, sEWS);
            else if (polonLinearElement is PolonEWK4001)
                NComboBox.SelectItem(nComboType, sEWK);
            else if (polonLinearElement is PolonSAL4001)
                NComboBox.SelectItem(nComboType, sSAL);
            else if (polonLinearElement is PolonUCS4000)
                NComboBox.SelectItem(nComboType, sUCS4000);
            else if (polonLinearElement is PolonUCS6000)
                NComboBox.SelectItem(nComboType, sUCS6000);
            else if (polonLinearElement is PolonSAW6006_4000)
                NComboBox.SelectItem(nComboType, sSAW);
            else if (polonLinearElement is PolonSAW6001_4000)
                NComboBox.SelectItem(nComboType, sSAW6001);
            else if (polonLinearElement is PolonSAB6006_4000)
                NComboBox.SelectItem(nComboType, sSAB);
            else if (polonLinearElement is PolonSAB6001_4000)
                NComboBox.SelectItem(nComboType, sSAB6001);
            else if (polonLinearElement is PolonSAB3001_4000)
                NComboBox.SelectItem(nComboType, sSAB3001);
            else if (polonLinearElement is PolonSAB3006_4000)
                NComboBox.SelectItem(nComboType, sSAB3006);
            else if (polonLinearElement is PolonSAW3001_4000)
                NComboBox.SelectItem(nComboType, sSAW3001);
            else if (polonLinearElement is PolonSAW3006_4000)
                NComboBox.SelectItem(nComboType, sSAW3006);
            else if (polonLinearElement is PolonPZB6000_4000)
                NComboBox.SelectItem(nComboType, sPZB);
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // The form values are copied into the element before the check, so the duplicate
                // test uses what the user entered.
                polonLinearElement.Name = nTextBoxName.Value;
                polonLinearElement.LoopNb = (int)nUpDownLoop.Value;
                polonLinearElement.Nb = (int)nUpDownElem.Value;

                // A clash is any linear element in appObjects with the same ParentId, LoopNb and
                // Nb. For example, parent 3, loop 1, number 12 is refused if such an element is
                // already in the list. In that case the getter returns null rather than throwing,
                // so callers must handle null.
                if (appObjects.Cast<AppObject>()
                    .Where(ob => ob is PolonLinearElement && ((PolonLinearElement)ob).ParentId == polonLinearElement.ParentId &&
                                ((PolonLinearElement)ob).LoopNb == polonLinearElement.LoopNb && ((PolonLinearElement)ob).Nb == polonLinearElement.Nb)
                    .Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Linear element already exists"], MessageBoxButton.OK);
                    return null;
                }

                // The element comes first in the result, followed by whatever GenerateIO builds
                // for it.
                List<AppObject> devices = new List<AppObject>()
                {
                    polonLinearElement,
                };
                devices.AddRange(polonLinearElement.GenerateIO(polonLinearElement));
                return devices;
            }
        }

        private void nComboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection only shows the element's own type (OnSetType); the element stays.
            if (e.RemovedItems.Count == 0)
                return;
            // SelectedValue is the display string itself, because the items were added as plain
            // strings.
            string s = nComboType.SelectedValue.ToString();

            // Each branch builds a fresh object of the chosen type and passes only Name, Nb,
            // ParentId and LoopNb from the current element to its constructor. If s matches none
            // of the strings, the current element is kept unchanged.
            if (s == sEKS)
                polonLinearElement = new PolonEKS4001(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sEWS)
                polonLinearElement = new PolonEWS4001(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sEWK)
                polonLinearElement = new PolonEWK4001(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAL)
                polonLinearElement = new PolonSAL4001(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sUCS4000)
                polonLinearElement = new PolonUCS4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sUCS6000)
                polonLinearElement = new PolonUCS6000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAW)
                polonLinearElement = new PolonSAW6006_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAW6001)
                polonLinearElement = new PolonSAW6001_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAB)
                polonLinearElement = new PolonSAB6006_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAB6001)
                polonLinearElement = new PolonSAB6001_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAB3001)
                polonLinearElement = new PolonSAB3001_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAB3006)
                polonLinearElement = new PolonSAB3006_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAW3001)
                polonLinearElement = new PolonSAW3001_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sSAW3006)
                polonLinearElement = new PolonSAW3006_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);
            else if (s == sPZB)
                polonLinearElement = new PolonPZB6000_4000(polonLinearElement.Name, polonLinearElement.Nb, polonLinearElement.ParentId, polonLinearElement.LoopNb);

            // Re-selects the combo entry for the new element's type, which is the entry just
            // chosen, so the combo stays in step with the stored element.
            OnSetType();
        }
    }
}
