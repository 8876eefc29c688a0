/*
 * Sets up a property panel for a new device. It defaults the name and limits the prefix and
 * user-code password boxes to digits, both when typing and when pasting. It also binds hasError to
 * the name box, and NewDevices hands back the panel's Central object if there is one.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Text.RegularExpressions;

namespace Calsavex.NIS.Client
{
    public partial class NewIntegraPropControl : UserControlWithValidationInfo, INewDevice
    {

        /// <summary>
        /// Chains to the parameterless constructor first, so the name box exists before its
        /// validator is replaced.
        /// </summary>
        public NewIntegraPropControl(List<AppObject> appObjects) : this()
        {
            integraPropControl.nTextBoxName.validation = new AppObjectNameValidation(-1L, appObjects);
        }

        public NewIntegraPropControl() : base() {
            InitializeComponent();
            integraPropControl.nTextBoxName.Value = "Satel";

            integraPropControl.nPasswordPrefix.textBox_Value.PreviewTextInput += TextBox_Value_PreviewTextInput;
            integraPropControl.nPasswordUserCode.textBox_Value.PreviewTextInput += TextBox_Value_PreviewTextInput;
            integraPropControl.nPasswordPrefix.textBox_Value.PreviewTextInput += TextBox_Value_PreviewTextInput;
            // Typed text and pasted text arrive through different routes, so pasting needs its own
            // handler.
            DataObject.AddPastingHandler(integraPropControl.nPasswordPrefix.textBox_Value, OnPasteCommand);

            integraPropControl.nPasswordUserCode.textBox_Value.PreviewTextInput += TextBox_Value_PreviewTextInput;
            DataObject.AddPastingHandler(integraPropControl.nPasswordUserCode.textBox_Value, OnPasteCommand);

            setBinding(integraPropControl.nTextBoxName);
        }
        private void OnPasteCommand(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                // A non-text clipboard gives null here, the loop then throws, and the catch
                // cancels the paste. An empty string skips the loop and is allowed.
                String isText = e.DataObject.GetData(typeof(string)) as string;
                bool containsLetter = true;
                foreach (var ch in isText)
                {
                    if (!Char.IsNumber(ch))
                    {
                        containsLetter = false;
                        break;
                    }
                }
                // containsLetter turns false at the first non-numeric character, so pasting "12a4"
                // is cancelled.
                if (!containsLetter)
                {
                    e.CancelCommand();
                }
            }
            catch (Exception)
            {
                e.CancelCommand();
            }
        }

        private void TextBox_Value_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Marking the event handled drops the keystroke before it reaches the box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            // Matches any non-digit, so "7" is allowed and "7a" is rejected.
            Regex regex = new Regex("[^0-9]+");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Builds a new list on each call: empty when Central is null, otherwise holding one item.
        /// </summary>
        public List<AppObject> NewDevices {
            get {
                var appObjList = new List<AppObject>();
                if(integraPropControl.Central != null)
                    appObjList.Add(integraPropControl.Central);
                return appObjList;
            }
        }
    }
}
