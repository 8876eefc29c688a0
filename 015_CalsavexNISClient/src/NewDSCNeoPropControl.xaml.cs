/*
 * Builds or edits a DSC Neo panel from a form covering name, connection module, serial settings
 * (COM port, baud rate, parity, stop bits), IP and UDP ports, user code and integration
 * identifiers. The constructor titles the fields, fills the combo boxes and limits three code
 * fields to digits at typing, key-down and paste. The two list constructors add name, IIN and
 * length validators, passing -1 or the panel's Id to the first two. Reading Central builds a new
 * DSCNEO from the form or copies the form onto the held one through SetProp, and NewDevices wraps
 * that single read in a list. The module combo's index both picks the visible connection panels
 * and gives the stored communication type.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewDSCNeoPropControl.xaml
    /// </summary>
    public partial class NewDSCNeoPropControl : UserControlWithValidationInfo, INewDevice, ISetProp
    {
        private DSCNEO central;

        public NewDSCNeoPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownTcpPort.Title = Translation.dictionary.Instance["Notification port"];
            nUpDownRsPort.Title = Translation.dictionary.Instance["COM"];
            nComboBoxBoudRate.Title = Translation.dictionary.Instance["Baud rate"];
            FillBoudRateCombo();
            // COM port numbers are held within 1 to 1000.
            nUpDownRsPort.Min = 1;
            nUpDownRsPort.Max = 1000;
            nPasswordUserCode.Title = Translation.dictionary.Instance["User code"];
            nTextIntegrationNumber.Title = Translation.dictionary.Instance["IIN"];
            nTextIntegrationAccessCode.Title = Translation.dictionary.Instance["IAC"];
            nComboBoxModule.Title = Translation.dictionary.Instance["Module"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownUdpPollingPort.Title = Translation.dictionary.Instance["Polling port"];
            nUpDownUdpOutgoingPort.Title = Translation.dictionary.Instance["Outgoing port"];
            nComboBoxParity.Title = Translation.dictionary.Instance["Parity"];
            nComboBoxStopBit.Title = Translation.dictionary.Instance["Stop bit"];
            FillDscNeoModuleType();
            FillStopBitCombo();
            FillParityCombo();
            // Only name, IIN and access code are registered with setBinding, matching the three
            // fields that get validators in the list constructors.
            setBinding(nTextBoxName);
            setBinding(nTextIntegrationNumber);
            setBinding(nTextIntegrationAccessCode);

            //Ograniczenie wpisywania tylko cyfr
            nPasswordUserCode.textBox_Value.PreviewTextInput += textBox_Value_PreviewTextInput;
            nPasswordUserCode.textBox_Value.PreviewKeyDown += TextBox_Value_PreviewKeyDown;
            DataObject.AddPastingHandler(nPasswordUserCode.textBox_Value, OnPasteCommand);
            nTextIntegrationNumber.textBox_Value.PreviewTextInput += textBox_Value_PreviewTextInput;
            nTextIntegrationNumber.textBox_Value.PreviewKeyDown += TextBox_Value_PreviewKeyDown;
            DataObject.AddPastingHandler(nTextIntegrationNumber.textBox_Value, OnPasteCommand);
            nTextIntegrationAccessCode.textBox_Value.PreviewTextInput += textBox_Value_PreviewTextInput;
            nTextIntegrationAccessCode.textBox_Value.PreviewKeyDown += TextBox_Value_PreviewKeyDown;
            DataObject.AddPastingHandler(nTextIntegrationAccessCode.textBox_Value, OnPasteCommand);
        }

        /// <summary>
        /// Filling the parity comboBox
        /// </summary>
        private void FillParityCombo()
        {
            // The order None, Even, Odd fixes the indexes, with index 0 (None) as default; items
            // are translated names, so the setter must select them by the same translated text.
            nComboBoxParity.Items.Add(Translation.dictionary.Instance[Parity.None.ToString()]);
            nComboBoxParity.Items.Add(Translation.dictionary.Instance[Parity.Even.ToString()]);
            nComboBoxParity.Items.Add(Translation.dictionary.Instance[Parity.Odd.ToString()]);
            nComboBoxParity.SelectedIndex = 0;
        }

        /// <summary>
        /// Filling the stop bit comboBox
        /// </summary>
        private void FillStopBitCombo()
        {
            nComboBoxStopBit.Items.Add(Translation.dictionary.Instance[StopBits.One.ToString()]);
            nComboBoxStopBit.Items.Add(Translation.dictionary.Instance[StopBits.Two.ToString()]);
            // Selecting by translated text rather than index keeps this in step with how the
            // Central setter picks the stored stop bits.
            NComboBox.SelectItem(nComboBoxStopBit, Translation.dictionary.Instance[StopBits.One.ToString()]);
        }

        /// <summary>
        /// filling the baud rate combobox
        /// </summary>
        private void FillBoudRateCombo()
        {
            // Rates are stored as text, highest first, and read back by Convert.ToInt32; with no
            // selection the null string converts to 0.
            nComboBoxBoudRate.Items.Add(Convert.ToString(115200));
            nComboBoxBoudRate.Items.Add(Convert.ToString(57600));
            nComboBoxBoudRate.Items.Add(Convert.ToString(38400));
            nComboBoxBoudRate.Items.Add(Convert.ToString(19200));
            nComboBoxBoudRate.Items.Add(Convert.ToString(9600));
            nComboBoxBoudRate.SelectedIndex = 0;
        }

        /// <summary>
        /// Filling the module type combobox
        /// </summary>
        private void FillDscNeoModuleType()
        {
            // ReceiverII and ReceiverIII are left out, yet SetProp, Central and the selection
            // handler cast the combo index straight to DscNeoCommunicationType, so the cast is
            // right only while each listed member's enum value equals its position in this list.
            foreach (DscNeoCommunicationType type in Enum.GetValues(typeof(DscNeoCommunicationType)))
                if (type != DscNeoCommunicationType.ReceiverII && type != DscNeoCommunicationType.ReceiverIII)
                    nComboBoxModule.Items.Add(Tools.GetEnumDescription(type));
            nComboBoxModule.SelectedIndex = 0;
        }

        /// <summary>
        /// A WPF TextBox does not pass the space key through PreviewTextInput, so the digit filter
        /// never sees it and spaces are swallowed here at key-down.
        /// </summary>
        private void TextBox_Value_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        public NewDSCNeoPropControl(List<AppObject> appObjects) : this()
        {
            // A new panel is validated with id -1; the edit constructor below passes the panel's
            // own Id instead.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
            nTextIntegrationNumber.validation = new CustomValidation.IINValidation(-1, appObjects, 12);
            nTextIntegrationAccessCode.validation = new CustomValidation.LengthValidation(8);
        }

        public NewDSCNeoPropControl(DSCNEO central, List<AppObject> list) : this()
        {
            // Central is assigned before the validators, so the fields are filled from the panel
            // first.
            Central = central;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(central.Id, list);
            nTextIntegrationNumber.validation = new CustomValidation.IINValidation(central.Id, list, 12);
            nTextIntegrationAccessCode.validation = new CustomValidation.LengthValidation(8);
        }

        public List<AppObject> NewDevices
        {
            get
            {
                var list = new List<AppObject>();
                // One read of Central: a null result (blank name or rejected IP) yields an empty
                // list, not null.
                if (Central != null) list.Add(Central);
                return list;
            }
        }

        /// <summary>
        /// Copies every form field onto the held panel and needs central to be non-null; the
        /// Central getter calls it on each valid read after the first. Parity and stop bits come
        /// back as enum values through NComboBox.GetSelectedEnumVal.
        /// </summary>
        public void SetProp()
        {
            central.Name = nTextBoxName.Value;
            central.CommunicationType = (DscNeoCommunicationType)nComboBoxModule.comboBox.SelectedIndex;
            central.TcpPort = (int)nUpDownTcpPort.Value;
            central.RsPort = (int)nUpDownRsPort.Value;
            central.StopBitsRS = NComboBox.GetSelectedEnumVal<StopBits>(nComboBoxStopBit);
            central.BaudRate = Convert.ToInt32(nComboBoxBoudRate.SelectedValue as string);
            central.PollingPort = (int)nUpDownUdpPollingPort.Value;
            central.OutgoingPort = (int)nUpDownUdpOutgoingPort.Value;
            central.Ip = nTextBoxIP.Value;
            central.DecryptedUserCode = nPasswordUserCode.Value;
            central.IntegrationIdentificationNumber = nTextIntegrationNumber.Value;
            central.IntegrationAccessCode = nTextIntegrationAccessCode.Value;
            central.ParityRs = NComboBox.GetSelectedEnumVal<Parity>(nComboBoxParity);
        }

        public DSCNEO Central
        {
            get
            {
                // AllSet checks only the name, so the other fields may be blank or at their
                // defaults when the panel is built.
                if (AllSet)
                {
                    // Only the Receiver module, which shows both the TCP and UDP panels, has its
                    // IP checked; an invalid IP returns null without building or updating the
                    // panel.
                    if (nComboBoxModule.SelectedIndex == (int)DscNeoCommunicationType.Receiver)
                    {
                        if (!validateAddressIP(nTextBoxIP.Value))
                            return null;
                    }

                    if (central == null)
                    {
                        // The first valid read creates the panel and keeps it, so later reads
                        // return that same instance updated by SetProp.
                        central = new DSCNEO(nTextBoxName.Value, (int)nUpDownTcpPort.Value, (int)nUpDownRsPort.Value,
                        NComboBox.GetSelectedEnumVal<Parity>(nComboBoxParity), NComboBox.GetSelectedEnumVal<StopBits>(nComboBoxStopBit),
                        Convert.ToInt32(nComboBoxBoudRate.SelectedValue as string), nTextIntegrationNumber.Value, nTextIntegrationAccessCode.Value,
                        (DscNeoCommunicationType)nComboBoxModule.SelectedIndex, nTextBoxIP.Value, (int)nUpDownUdpPollingPort.Value, (int)nUpDownUdpOutgoingPort.Value);
                    }
                    else
                    {
                        SetProp();
                    }
                    return central;
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"]);
                    return null;
                }
            }
            set
            {
                // Loading a panel pushes each value into its control; stop bits and parity are
                // chosen by their translated names and baud rate by its number text, so the combos
                // must hold those exact strings. Setting the module index reuses the enum-to-index
                // mapping.
                central = value;
                DataContext = value;
                nTextBoxName.Value = central.Name;
                nUpDownTcpPort.Value = central.TcpPort;
                nUpDownRsPort.Value = central.RsPort;
                NComboBox.SelectItem(nComboBoxStopBit, Translation.dictionary.Instance[central.StopBitsRS.ToString()]);
                nTextBoxIP.Value = central.Ip;
                nUpDownUdpPollingPort.Value = central.PollingPort;
                nUpDownUdpOutgoingPort.Value = central.OutgoingPort;
                nPasswordUserCode.Value = central.DecryptedUserCode;
                nTextIntegrationNumber.Value = central.IntegrationIdentificationNumber;
                nTextIntegrationAccessCode.Value = central.IntegrationAccessCode;
                nComboBoxModule.comboBox.SelectedIndex = (int)central.CommunicationType;
                NComboBox.SelectItem(nComboBoxBoudRate, central.BaudRate.ToString());
                NComboBox.SelectItem(nComboBoxParity, Translation.dictionary.Instance[central.ParityRs.ToString()]);
            }
        }

        public bool AllSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        #region restrict input

        private void textBox_Value_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            // The pattern matches any character outside 0-9, so "12a" is rejected and "123"
            // passes; an empty string has no match and is allowed.
            Regex regex = new Regex("[^0-9]"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void OnPasteCommand(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                // If the clipboard holds no string, text is null and the loop throws, which the
                // catch turns into a cancelled paste.
                string text = e.DataObject.GetData(typeof(string)) as string;
                bool isValid = true;
                foreach (char sign in text)
                {
                    // Char.IsNumber tests the Unicode number category, which is a wider set than
                    // the 0-9 pattern used for typed input.
                    if (!Char.IsNumber(sign))
                    {
                        isValid = false;
                        break;
                    }
                }
                if (!isValid)
                    e.CancelCommand();
            }
            catch (Exception)
            {
                e.CancelCommand();
            }
        }
        #endregion

        private void nComboBoxModule_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection of -1 (nothing chosen) changes nothing, and so does any type not matched
            // below.
            var current = (sender as ComboBox).SelectedIndex;
            if (current >= 0)
            {
                DscNeoCommunicationType dscNeoType = (DscNeoCommunicationType)current;
                if (dscNeoType == DscNeoCommunicationType.rs)
                {
                    stackRs.Visibility = Visibility.Visible;
                    stackTcp.Visibility = Visibility.Collapsed;
                    stackUdp.Visibility = Visibility.Collapsed;
                    // The IP is cleared in serial mode, while the other modes leave it as typed.
                    nTextBoxIP.Value = "";
                }

                if (dscNeoType == DscNeoCommunicationType.ReceiverII)
                {
                    stackTcp.Visibility = Visibility.Visible;
                    stackRs.Visibility = Visibility.Collapsed;
                    stackUdp.Visibility = Visibility.Collapsed;
                }

                if (dscNeoType == DscNeoCommunicationType.ReceiverIII)
                {
                    stackTcp.Visibility = Visibility.Collapsed;
                    stackRs.Visibility = Visibility.Collapsed;
                    stackUdp.Visibility = Visibility.Visible;
                }

                // Receiver is the only type that shows two panels, TCP and UDP at once.
                if (dscNeoType == DscNeoCommunicationType.Receiver)
                {
                    stackTcp.Visibility = Visibility.Visible;
                    stackRs.Visibility = Visibility.Collapsed;
                    stackUdp.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
