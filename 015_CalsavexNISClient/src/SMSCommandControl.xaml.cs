/*
 * A WPF user control that edits an SMS-sending command reaction: phone number, message, COM port
 * and baud rate, with labels taken from a translation dictionary. The NewCommandReaction setter
 * loads a SendSMSReaction into the fields and hands it to the embedded controlCommandReaction. The
 * getter writes the fields back into that object, or a new one if none was set, passes it through
 * controlCommandReaction and returns the result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for SMSCommandControl.xaml
    /// </summary>
    public partial class SMSCommandControl : UserControl, INewCommandReaction
    {
        SendSMSReaction commandReaction;

        public SMSCommandControl()
        {
            InitializeComponent();

            this.nTextBoxPhone.Title = Translation.dictionary.Instance["Phone number"];
            this.labelMessage.Content = Translation.dictionary.Instance["Message"];
            this.labelModem.Content = Translation.dictionary.Instance["Modem settings"];
            this.nUpDownCom.Title = Translation.dictionary.Instance["COM"];
            // The COM port number is limited to 1 through 1000.
            this.nUpDownCom.Min = 1;
            this.nUpDownCom.Max = 1000;
            this.nComboBoxBoundRate.Title = Translation.dictionary.Instance["Baud rate"];

            FillBoundRateCombo();
        }

        public SMSCommandControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }

        void FillBoundRateCombo()
        {
            nComboBoxBoundRate.Items.Clear();
            foreach(int rate in Enum.GetValues(typeof(Baudrate)))
            {
                // Only enum values above 1 are listed, as their numeric text, which GetBaudRate
                // turns back into a Baudrate.
                if(rate > 1)
                    nComboBoxBoundRate.Items.Add(rate.ToString());
            }
        }

        #region INewCommandReaction Members

        public CommandReaction NewCommandReaction
        {
            get
            {
                if(commandReaction == null)
                {
                    commandReaction = new SendSMSReaction();
                }
                commandReaction.Phone = nTextBoxPhone.Value;
                commandReaction.ComNb = (int)nUpDownCom.Value;
                commandReaction.Message = textBoxMessage.Text;
                commandReaction.Rate = this.GetBaudRate;

                this.controlCommandReaction.NewCommandReaction = this.commandReaction;
                // The object the embedded control returns replaces the field; if it is not a
                // SendSMSReaction, the cast gives null and the next get creates a fresh one.
                commandReaction = this.controlCommandReaction.NewCommandReaction as SendSMSReaction;

                return commandReaction;
            }
            set
            {
                commandReaction = value as SendSMSReaction;
                nTextBoxPhone.Value = commandReaction.Phone;
                nUpDownCom.Value = commandReaction.ComNb;
                textBoxMessage.Text = commandReaction.Message;
                // Selects by numeric string so it matches the items FillBoundRateCombo added; for
                // example, a rate of 9600 selects "9600".
                Controls.NComboBox.SelectItem(nComboBoxBoundRate, ((int)commandReaction.Rate).ToString());

                this.controlCommandReaction.NewCommandReaction = this.commandReaction;
                this.controlCommandReaction.SetControls();
            }
        }

        public bool IsPhoneNumberEmpty()
        {
            var isEmpty = true;
            // A number made only of whitespace counts as empty.
            if (!string.IsNullOrWhiteSpace(this.nTextBoxPhone.Value))
                isEmpty = false;

            return isEmpty;
        }

        #endregion

        /// <summary>
        /// With nothing selected, SelectedValue is null and null is passed to the converter.
        /// </summary>
        public Baudrate GetBaudRate => Tools.StringToBoundRate(nComboBoxBoundRate.SelectedValue as String);
    }
}
