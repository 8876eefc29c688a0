/*
 * Edits the name, IP address, port, prefix and user code of an IntegraEthn panel in a validated
 * form. Setting Central copies the object into the fields and, for an IntegraEthn, adds digit-only
 * filters for typing and pasting to the prefix and user code boxes. Reading Central requires a
 * name and an IP that passes validateAddressIP, then writes the fields back through SetProp.
 * SetProp builds a new IntegraEthn when no object was supplied and otherwise updates the existing
 * one in place.
 */
using Seldelor.Utilities;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for IntegraPropControl.xaml
    /// </summary>
    public partial class IntegraPropControl : UserControlWithValidationInfo, ISetProp
    {
        /// <summary>
        /// Backing object for Central. It stays null until Central is assigned or SetProp creates a
        /// new panel.
        /// </summary>
        private CommonSystem central;

        public Calsavex.NIS.Common.CommonSystem Central
        {
            get
            {
                if (AllSet)
                {
                    // A failed IP check returns null, just as a missing name does, so callers must
                    // treat null as nothing to save.
                    if (!validateAddressIP(nTextBoxIP.Value))
                        return null;
                    SetProp();
                    return central;
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK);
                    return null;
                }
            }
            set
            {
                // The value becomes both the DataContext and the backing field. It is dereferenced
                // right after, so it must not be null.
                DataContext = value;
                central = value;
                nTextBoxName.Value = central.Name;
                // Only an IntegraEthn gets its IP, port and credentials shown and the digit
                // filters attached. Any other CommonSystem shows only its name.
                if (central is IntegraEthn)
                {
                    nTextBoxIP.Value = ((SystemIP)(central as IntegraEthn)).IP;
                    nUpDownPort.Value = ((SystemIP)(central as IntegraEthn)).Port;
                    nPasswordPrefix.Value = (central as IntegraEthn).DecryptedPrefix;
                    nPasswordUserCode.Value = (central as IntegraEthn).DecryptedUserCode;
                    nPasswordPrefix.textBox_Value.PreviewTextInput += textBox_Value_PreviewTextInput;
                    DataObject.AddPastingHandler(nPasswordPrefix.textBox_Value, new DataObjectPastingEventHandler(OnPasteCommand));
                    nPasswordUserCode.textBox_Value.PreviewTextInput += textBox_Value_PreviewTextInput;
                    DataObject.AddPastingHandler(nPasswordUserCode.textBox_Value, new DataObjectPastingEventHandler(OnPasteCommand));
                }
            }
        }
        /// <summary>
        /// Cancels a paste unless every character of the pasted string is a digit by char.IsNumber:
        /// "1234" passes and "12a4" is cancelled. An empty string passes. A null string, when the
        /// data holds no text, throws in the loop, and the catch cancels the paste.
        /// </summary>
        private void OnPasteCommand(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                string pastedText = e.DataObject.GetData(typeof(string)) as string;

                bool containsChar = true;
                foreach (char c in pastedText)
                {
                    if (!char.IsNumber(c))
                    {
                        containsChar = false;
                        break;
                    }
                }
                if (!containsChar)
                {
                    e.CancelCommand();
                }
            }
            catch (Exception)
            {
                e.CancelCommand();
            }
        }
        private void textBox_Value_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled discards the typed text, so only digits reach the box.
            e.Handled = !IsTextAllowed(e.Text);
        }
        private static bool IsTextAllowed(string text)
        {
            // Any match of a non-digit fails the text, and an empty string passes. Unlike
            // char.IsNumber in OnPasteCommand, the class [^0-9] accepts only ASCII digits.
            Regex regex = new Regex("[^0-9]");
            return !regex.IsMatch(text);
        }
        public IntegraPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nPasswordPrefix.Title = Translation.dictionary.Instance["Prefix"];
            nPasswordUserCode.Title = Translation.dictionary.Instance["User code"];
            // 65535 is the highest TCP port number.
            nUpDownPort.Max = 65535;
            setBinding(nTextBoxName);
        }

        public IntegraPropControl(Calsavex.NIS.Common.CommonSystem central) : this()
        {
            Central = central;
        }

        public IntegraPropControl(Calsavex.NIS.Common.CommonSystem central, List<AppObject> appObjects) : this(central)
        {
            nTextBoxName.validation = new AppObjectNameValidation(central.Id, appObjects);
        }

        public bool AllSet
        {
            get
            {
                // Only the name is required here. The IP is checked separately in the Central
                // getter.
                return !String.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            if (central == null)
            {
                // A new panel gets name, IP and port from the constructor; prefix and user code
                // are set right after it.
                central = new IntegraEthn(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value);
                (central as IntegraEthn).DecryptedUserCode = nPasswordUserCode.Value;
                (central as IntegraEthn).DecryptedPrefix = nPasswordPrefix.Value;
            }
            else
            {
                // An object that is not an IntegraEthn only has its name updated.
                central.Name = nTextBoxName.Value;
                if (central is IntegraEthn)
                {
                    ((SystemIP)(central as IntegraEthn)).IP = nTextBoxIP.Value;
                    ((SystemIP)(central as IntegraEthn)).Port = (int)nUpDownPort.Value;
                    (central as IntegraEthn).DecryptedUserCode = nPasswordUserCode.Value;
                    (central as IntegraEthn).DecryptedPrefix = nPasswordPrefix.Value;
                }
            }
        }
    }
}
