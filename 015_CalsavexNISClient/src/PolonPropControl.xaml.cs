/*
 * Edits the name, COM port, baud rate and model type of a Polon control panel, together with its
 * network settings. The _Polon setter loads an existing object into the fields and locks the type.
 * The getter either builds a new object of the selected subclass or writes the fields back through
 * SetProp. The Configuration button and unchecking the network box both first ensure an object
 * exists through SetCentralNetworkIfNull. They then open the PolonNetwork dialog or clear the
 * network fields, and raise PolonTransmissionControlChanged so the owner can react.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Utilities.ExtensionMethods;
using DorsaTor;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for PolonPropControl.xaml
    /// </summary>
    public partial class PolonPropControl : UserControlWithValidationInfo, ISetProp
    {
        private Polon polon;
        /// <summary>
        /// Existing objects passed to the PolonNetwork dialog. They come from the three-argument
        /// constructor or from InitializeConnection.
        /// </summary>
        private List<AppObject> appObjects;

        public Polon _Polon
        {
            get
            {
                if (AllSet)
                {
                    // When nothing was loaded, the first read creates the object from the selected
                    // type. Later reads go through SetProp, so edits made after creation still
                    // reach the object.
                    if (polon == null)
                    {
                        // The combo items are the enum names added by FillCentralTypeCombo, so the
                        // type is matched by name string.
                        if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4100.ToString())
                            polon = new Polon4100(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
                        if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4200.ToString())
                            polon = new Polon4200(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
                        if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4500.ToString())
                            polon = new Polon4500(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
                        if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4900.ToString())
                            polon = new Polon4900(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
                        if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4800.ToString())
                            polon = new Polon4800(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
                    }
                    else
                        SetProp();
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK);
                    return null;
                }
                return polon;

            }
            set
            {
                DataContext = value;
                polon = value;
                nTextBoxName.Value = polon.Name;
                // The transmission section is shown only for panels flagged TransmissionCentral.
                spCentralTransmission.Visibility = !polon.TransmissionCentral ? Visibility.Collapsed : Visibility.Visible;
                nUpDownCom.Value = polon.Com;
                nComboBoxBoundRate.SelectItem(polon.BaudRate.ToString());
                if (polon is Polon4200)
                {
                    nComboBoxCentType.SelectItem(PolonCentralType.Polon4200.ToString());
                }
                else if (polon is Polon4500)
                {
                    nComboBoxCentType.SelectItem(PolonCentralType.Polon4500.ToString());
                }
                else if (polon is Polon4100)
                {
                    nComboBoxCentType.SelectItem(PolonCentralType.Polon4100.ToString());
                }
                else if (polon is Polon4900)
                {
                    nComboBoxCentType.SelectItem(PolonCentralType.Polon4900.ToString());
                }
                else if (polon is Polon4800)
                {
                    nComboBoxCentType.SelectItem(PolonCentralType.Polon4800.ToString());
                }
                // A loaded object's class cannot change, so its type is locked. A new panel keeps
                // the combo enabled so the type can still be chosen.
                nComboBoxCentType.IsEnabled = false;
            }
        }

        public PolonPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownCom.Title = Translation.dictionary.Instance["COM"];
            // The COM port number is limited to 1..1000.
            nUpDownCom.Min = 1;
            nUpDownCom.Max = 1000;
            nComboBoxBoundRate.Title = Translation.dictionary.Instance["Baud rate"];
            FillBoundRateCombo();
            nComboBoxCentType.Title = Translation.dictionary.Instance["Central type"];
            FillCentralTypeCombo();
            nComboBoxCentType.IsReadOnly = true;
            chkNet.Content = Translation.dictionary.Instance["Network control panel"];
            btConfiguration.Content = Translation.dictionary.Instance["Configuration"];
            setBinding(nTextBoxName);

        }

        public PolonPropControl(Polon polon) : this()
        {
             _Polon = polon;
            // A nonzero CentNb marks a panel that belongs to a network, so the network box starts
            // checked.
            chkNet.IsChecked = polon.CentNb == 0 ? false : true;
        }
        public PolonPropControl(Polon polon, List<AppObject> appObjects, EventHandler OnPolonTransmissionChanged) : this(polon)
        {
            this.appObjects = appObjects;
            nTextBoxName.validation = new AppObjectNameValidation(polon.Id, appObjects);
            // The owner's handler is called whenever the dialog or the network box may have
            // changed the transmission flag.
            PolonTransmissionControlChanged += OnPolonTransmissionChanged;
        }
       
        public void InitializeConnection(List<AppObject> appObjects)
        {
            this.appObjects = appObjects;
        }

        private void FillBoundRateCombo()
        {
            nComboBoxBoundRate.Items.Clear();
            nComboBoxBoundRate.Items.Add("2400");
            nComboBoxBoundRate.Items.Add("4800");
            nComboBoxBoundRate.Items.Add("9600");
            nComboBoxBoundRate.Items.Add("19200");
        }
        private void FillCentralTypeCombo()
        {
            nComboBoxCentType.Items.Clear();
            foreach (string name in Enum.GetNames(typeof(PolonCentralType)))
            {
                nComboBoxCentType.Items.Add(name);
            }
        }
       

        private bool AllSet
        {
            get
            {
                // The name, a baud rate and a type are all required.
                return !(String.IsNullOrWhiteSpace(nTextBoxName.Value) ||
                    nComboBoxBoundRate.SelectedIndex == -1 ||
                    nComboBoxCentType.SelectedIndex == -1);
            }
        }

        public void SetProp()
        {
            // polon must already exist. The getter calls this only after the object has been
            // created or loaded.
            polon.Name = nTextBoxName.Value;
            polon.BaudRate = int.Parse(nComboBoxBoundRate.SelectedValue.ToString());
            polon.Com = (int)nUpDownCom.Value;
            // The fallback name goes into the text box only. It reaches polon.Name on the next
            // SetProp call.
            if (String.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                nTextBoxName.Value = "Polon";
                MessageWindow.Show(Translation.dictionary.Instance["Name of the control panel is empty. Default name will be set."], MessageBoxButton.OK);
            }
          
        }
        /// <summary>
        /// Builds a panel from the fields when none exists. polon is passed by ref as the field
        /// itself, so the new object replaces the field. Only 4100, 4500 and 4900 are built here,
        /// which are the types for which the selection handler shows the network section.
        /// </summary>
        private void SetCentralNetworkIfNull(ref Polon polon)
        {
            if (polon == null)
            {
                if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4100.ToString())
                    polon = new Polon4100(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
                else if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4500.ToString())
                    polon = new Polon4500(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
                else if (nComboBoxCentType.SelectedValue.ToString() == PolonCentralType.Polon4900.ToString())
                    polon = new Polon4900(nTextBoxName.Value, (int)nUpDownCom.Value, int.Parse(nComboBoxBoundRate.SelectedValue.ToString()));
            }

        }

        private event EventHandler PolonTransmissionControlChanged;
        private void HideShowChkBoxPermanentConnection()
        {
            PolonTransmissionControlChanged?.Invoke(this, EventArgs.Empty);
        }
        public bool IsTransmissionControl
        {
            get
            {
                // Reads the field directly, so it requires a loaded or created panel.
                return polon.TransmissionCentral;
            }
            
        }

        private void nComboBoxCentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Converts the selected name back to the enum. 4200 and 4800 hide the network section.
            PolonCentralType polonCentral = nComboBoxCentType.SelectedValue.ToString().ToEnum<PolonCentralType>();
            if (polonCentral == PolonCentralType.Polon4200 || polonCentral == PolonCentralType.Polon4800)
                stckNet.Visibility = Visibility.Hidden;
            else
                stckNet.Visibility = Visibility.Visible;

            // The picture is looked up by the enum name of the selected type.
            Photo.Source = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromUri("Client", polonCentral.ToString());
        }

        private void btConfiguration_Click(object sender, RoutedEventArgs e)
        {
            // The dialog works on the object itself, so one must exist first.
            SetCentralNetworkIfNull(ref polon);
            PolonNetwork polonNetwork = new PolonNetwork(polon, appObjects);
            polonNetwork.ShowDialog();
            // Reassigning _Polon reloads the fields and the transmission section from whatever the
            // dialog changed, and then the owner is notified.
            _Polon = polon;
            HideShowChkBoxPermanentConnection();
        }

        private void chkNet_Unchecked(object sender, RoutedEventArgs e)
        {
            SetCentralNetworkIfNull(ref polon);
            // The object is ensured before the question, so it may be created even when the answer
            // is No.
            if (MessageWindow.Show(Translation.dictionary.Instance["All network settings for control panel will be lost. Are you sure you want to continue?"], "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Clearing the network turns the panel into a standalone transmission panel:
                // master, network type and panel number become 0, and the group list is emptied.
                polon.TransmissionCentral = true;
                polon.MasterId = 0;
                polon.NetworkCentralType = 0;
                polon.CentNb = 0;
                polon.CentralGroup = new List<int>();

                spCentralTransmission.Visibility = Visibility.Visible;
                HideShowChkBoxPermanentConnection();
            }
            else
                chkNet.IsChecked = true;
        }

    }
}
